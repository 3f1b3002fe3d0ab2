/*
 * Draws the mini fire-ball icon's charge from the bonus counter: the icon is half transparent and
 * a dark fill shows the progress until the minimum count is reached.
 */
using UnityEngine;

public class BonusExecutorFireBallMini : BonusExecutorFireBall {
    /// <summary>
    /// Charge is Counter / CurMinCounter, capped at 1. For example, 3/4 gives 0.75, so alpha is 0.5
    /// and the dark fill is 0.75. A count of 6/4 is capped to 1, so the icon is fully opaque and
    /// the dark overlay is hidden.
    /// </summary>
    protected override void Bonus_OnCounterChanged() {
        var chargeFraction = Mathf.Min(1, bonusFireball.Counter / (float)bonusFireball.CurMinCounter);
        sprite.alpha = chargeFraction == 1 ? 1 : 0.5f;
        blackSprite.fillAmount = chargeFraction;
        blackSprite.gameObject.SetActive(chargeFraction != 1);
    }
}
