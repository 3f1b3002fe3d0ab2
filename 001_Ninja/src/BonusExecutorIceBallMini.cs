/*
 * Draws the mini ice-ball icon's charge from its execute-delay timer rather than from a counter,
 * and marks the icon full when the timer ends.
 */
using UnityEngine;

public class BonusExecutorIceBallMini : BonusExecutorIceBall {
    /// <summary>
    /// When the timer ends, the icon becomes fully opaque, the overlay is hidden and the filled
    /// event is raised.
    /// </summary>
    protected override void ExecuteDelayTimer_OnTimerFinished(Timer timer) {
        sprite.alpha = 1;
        blackSprite.gameObject.SetActive(false);
        RaiseOnFilled();
    }

    protected override void ExecuteDelayTimer_OnTick(Timer timer) {
        // With 1 s remaining of a 4 s ExecuteDelay, the fraction is 0.75. A null timer gives 0,
        // which leaves the icon half transparent with an empty fill.
        var chargeFraction = timer != null ? 1 - timer.RemainingTimeSec / bonusIceball.ExecuteDelay : 0;
        sprite.alpha = chargeFraction == 1 ? 1 : 0.5f;
        blackSprite.fillAmount = chargeFraction;
        blackSprite.gameObject.SetActive(chargeFraction != 1);
    }
}
