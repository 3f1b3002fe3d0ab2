/*
 * Shows boss HP as a horizontally clipped bar that stays hidden at full HP. Any other value fades
 * it in over 0.1 s and fades it out after one second, or at once when HP is at or below zero. The
 * tweens ignore time scale.
 */
using UnityEngine;

public class BossProgressBar : MonoBehaviourEx {
    public tk2dSprite progressBarRoot;
    public tk2dClippedSprite progressBarValue;

    public void SetHP(float hp, int maxHP) {
        // Clip width is the HP fraction; for example 30 of 120 shows the left quarter.
        progressBarValue.clipTopRight = new Vector2(hp / maxHP, 1);
        if (hp == maxHP) {
            progressBarRoot.SetAlpha(0);
            progressBarValue.SetAlpha(0);
        } else {
            float delayTime = hp > 0f ? 1f : 0f;
            float effectTime = 0.1f;
            LeanTween.cancel(progressBarRoot.gameObject);
            Tweeners.TweenSpriteAlpha(progressBarRoot, 1f, effectTime).setOnComplete(() => { Tweeners.TweenSpriteAlpha(progressBarRoot, 0f, effectTime).setDelay(delayTime).setIgnoreTimeScale(true); }).setIgnoreTimeScale(true);
            LeanTween.cancel(progressBarValue.gameObject);
            Tweeners.TweenSpriteAlpha(progressBarValue, 1f, effectTime).setOnComplete(() => { Tweeners.TweenSpriteAlpha(progressBarValue, 0f, effectTime).setDelay(delayTime).setIgnoreTimeScale(true); }).setIgnoreTimeScale(true);
        }
    }
}
