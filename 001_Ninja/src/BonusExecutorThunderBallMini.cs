/*
 * Draws the mini thunderbolt icon's charge the same way as the fire ball, as Counter /
 * CurMinCounter capped at 1.
 */
using UnityEngine;

public class BonusExecutorThunderBallMini : BonusExecutorThunderBall {
    protected override void Bonus_OnCounterChanged() {
        // For example, 2/5 gives 0.4, so the icon shows at half alpha with a 0.4 dark fill.
        // Reaching 5/5 makes the icon opaque and hides the overlay.
        var chargeFraction = Mathf.Min(1, bonusThunderbolt.Counter / (float)bonusThunderbolt.CurMinCounter);
        sprite.alpha = chargeFraction == 1 ? 1 : 0.5f;
        blackSprite.fillAmount = chargeFraction;
        blackSprite.gameObject.SetActive(chargeFraction != 1);
    }
}
