/*
 * Plays a random emo as a chain of tweens: the bubble fades in, the label appears while the bubble
 * wobbles, then the bubble grows and fades out. Each step starts the next from its completion
 * callback, and isShowing blocks new Show calls until the chain ends.
 */
using UnityEngine;

public class Kaomoji : MonoBehaviourEx
{
    public tk2dSprite bubble;
    public tk2dSprite label;
    public float showEffectTime;
    public float quakeEffectTime;
    public int quakeCount;

    public int Lvl;

    protected bool isShowing;
    protected KaomojiSettingsModel settings;

    protected override void Awake()
    {
        base.Awake();

        settings = CurrentGameState.Instance.GetModel<KaomojiSettingsModel>("Settings.KaomojiSettings");
        bubble.gameObject.SetActive(false);
    }

    public void Show(KaomojiSettingsModel.EmoType type)
    {
        if (isShowing) return;
        isShowing = true;

        var emo = settings.GetRandomEmo(type, Lvl);

        // With no emo for this type and level, the flag is cleared so later calls still work.
        if (emo == null)
        {
            isShowing = false;
            return;
        }

        bubble.SetSprite(emo.Bubble);
        label.SetSprite(emo.Label);

        ShowBubble();
    }

    protected void ShowBubble()
    {
        label.gameObject.SetActive(false);
        bubble.gameObject.SetActive(true);

        // Resets the 1.3 scale that HideBubble left behind.
        bubble.transform.localScale = Vector3.one;

        Tweeners.TweenSpriteAlpha(bubble, 0f, 1f, showEffectTime).setIgnoreTimeScale(true).
            setOnComplete(ShowLabel);
    }

    protected void ShowLabel()
    {
        label.gameObject.SetActive(true);
        Tweeners.TweenSpriteAlpha(label, 0f, 1f).setIgnoreTimeScale(true);
        // Half-swing time is quakeEffectTime / 2 / quakeCount, so 1 s with 5 quakes gives 0.1 s.
        LeanTween.rotateAroundLocal(bubble.gameObject, Vector3.forward, 10, quakeEffectTime / 2 / quakeCount).setIgnoreTimeScale(true).
            setLoopPingPong(quakeCount).setOnComplete(HideBubble);
    }

    protected void HideBubble()
    {
        LeanTween.scale(bubble.gameObject, Vector3.one*1.3f, showEffectTime).setIgnoreTimeScale(true);
        Tweeners.TweenSpriteAlpha(bubble, 1f, 0f, showEffectTime).setIgnoreTimeScale(true).
            setOnComplete(OnHiddenBubble);
    }

    protected void OnHiddenBubble()
    {
        bubble.gameObject.SetActive(false);
        isShowing = false;
    }
}
