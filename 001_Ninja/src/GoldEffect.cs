using System;
using UnityEngine;

public class GoldEffect : MonoBehaviourEx
{
    public void Execute(Action onComplete)
    {
        LeanTween.scaleX(base.gameObject, 0.1f, 0.1f).setIgnoreTimeScale(true).setLoopPingPong();
        LeanTween.moveLocalY(base.gameObject, base.transform.localPosition.y + 200f, 0.5f).setIgnoreTimeScale(true);
        LeanTween.moveLocalX(base.gameObject, base.transform.localPosition.x + Mathf.Sign(base.transform.localPosition.x) * 50f, 0.5f).setIgnoreTimeScale(true).setOnComplete(onComplete);
    }
}
