/*
 * A pooled arrow first flies to a target in 0.1 s. It then drifts 50 units up or down over 0.25 s
 * while fading out in the second half, and it returns to its pool when the fade ends.
 */
using UnityEngine;

public class NetArrowItem : PoolMonoBehaviourEx {
	public bool up;
	public UIWidget widget;
	float flyEffectTime = 0.1f;
	float arrowAnimateYDelta = 50;
	float arrowAnimateEffectTime = 0.25f;

	public override void OnPop() {
		base.OnPop();
		// The previous use left the arrow faded out, so its alpha, scale and active state are
		// reset on each reuse.
		gameObject.SetActive(true);
		widget.alpha = 1;
		transform.localScale = Vector3.one;
	}

	public void Move(Vector2 pos) {
		LeanTween.moveX(gameObject, pos.x, flyEffectTime);
		LeanTween.moveY(gameObject, pos.y, flyEffectTime).setOnComplete(AnimateArrow);
	}

	void AnimateArrow() {
		var posY = transform.localPosition.y + arrowAnimateYDelta * (up ? 1 : -1);
		LeanTween.moveLocalY(gameObject, posY, arrowAnimateEffectTime);
		// The fade starts at 0.125 s and lasts 0.125 s, so Push runs just as the drift ends.
		Tweeners.TweenUIWidgetAlpha(widget, 0, arrowAnimateEffectTime / 2).setDelay(arrowAnimateEffectTime / 2).setOnComplete(Push);
	}
}
