/*
 * Squashes this object horizontally in a looping ping-pong while it rises 200 units and drifts 50
 * away from local X 0 over half a second, all on unscaled time, then calls onComplete.
 */
using System;
using UnityEngine;

public class GoldEffect : MonoBehaviourEx
{
    public void Execute(Action onComplete)
    {
        LeanTween.scaleX(gameObject, 0.1f, 0.1f).setIgnoreTimeScale(true).setLoopPingPong();
        LeanTween.moveLocalY(gameObject, transform.localPosition.y + 200f, 0.5f).setIgnoreTimeScale(true);
        LeanTween.moveLocalX(gameObject, transform.localPosition.x + Mathf.Sign(transform.localPosition.x) * 50f, 0.5f).setIgnoreTimeScale(true).setOnComplete(onComplete);
    }
}
