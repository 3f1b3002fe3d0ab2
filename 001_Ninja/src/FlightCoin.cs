/*
 * A pooled coin or crystal that flies in two tweens, first outward to a random offset and then to
 * its parent's origin, and adds Count to the player's gold or crystals when it lands. Init must be
 * called after the coin is placed, since it starts the flight. If the coin is pushed back to the
 * pool before landing, OnPush cancels the tweens and still credits its value. With onlyAnim set,
 * no value is credited.
 */
using UnityEngine;
using System;
using Engine.Source.Components.Gui;

public class FlightCoin : PoolMonoBehaviourEx
{
    public const int minGoldValue = 3;
    public const int maxCoinCount = 100;

    public int minRandomRadius, maxRandomRadius;

    [NonSerialized]
    public int Count;

    [NonSerialized]
    public bool IsCrystals;

    private bool isAnimationEnded;
    private bool onlyAnim;


    public void Init(int count, bool isCrystals = false, bool onlyAnim = false)
    {
        IsCrystals = isCrystals;
        Count = count;
        isAnimationEnded = false;
        this.onlyAnim = onlyAnim;
        FlightRandom();
    }

    private void FlightRandom()
    {
        var delay = Randomizer.GetRandValue(0.01f, 0.1f);
        var time = Randomizer.GetRandValue(0.1f, 0.2f);
        // Each axis offset lies between minRandomRadius and maxRandomRadius and is multiplied by
        // GetRandOneMinusOne.
        Vector3 newPosition = new Vector3(Randomizer.GetRandValue(minRandomRadius, maxRandomRadius) * Randomizer.GetRandOneMinusOne(), Randomizer.GetRandValue(minRandomRadius, maxRandomRadius) * Randomizer.GetRandOneMinusOne());

        LeanTween.moveLocal(gameObject, transform.localPosition + newPosition, time).
        setEase(LeanTweenType.easeOutQuad).setDelay(delay).setOnComplete(
            FlightToTarget
            );
    }

    private void FlightToTarget()
    {
        var delay = Randomizer.GetRandValue(0.05f, 0.1f);
        var time = Randomizer.GetRandValue(0.4f, 0.6f);

        LeanTween.moveLocal(gameObject, Vector3.zero, time).
        setEase(LeanTweenType.easeInQuad).setDelay(delay).setOnComplete(
            EndOfAnimation
            );
    }

    private void EndOfAnimation()
    {
        ApplyCoin();
        // Set before Push so the OnPush call below does not credit the coin a second time.
        isAnimationEnded = true;
        Push();
    }

    void ApplyCoin()
    {
        if (onlyAnim)
            return;

        if (IsCrystals)
            PlayerController.Instance.PlayerInfo.Crystals += Count;
        else
            PlayerController.Instance.PlayerInfo.Gold += Count;

    }

    public override void OnPush()
    {
        base.OnPush();
        LeanTween.cancel(gameObject);
        if (!isAnimationEnded)
        {
            ApplyCoin();
        }
    }
}
