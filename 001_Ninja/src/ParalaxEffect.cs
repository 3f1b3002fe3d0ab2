/*
 * Tilts the camera rig around its Y axis on each shot, more for consecutive shots in the same
 * direction, then eases it back to zero.
 */
using UnityEngine;

public class ParalaxEffect : MonoBehaviourEx {
	public float dist = 700;
	public float maxEffVal = 4;
	public float effUpTime = 0.35f;
	public float effDownTime = 0.21f;

	private GameObject cameraAxis;
	private int strength;

	protected override void Awake() {
		base.Awake();

		cameraAxis = gameObject.SceneLayer().mainCamera.transform.parent.parent.gameObject;

		var gc = gameObject.SceneLayer().GameController();

		gc.gun.OnShoot += Gun_OnShoot;
	}

	private void Gun_OnShoot(Shell shell, Ninja.Direction dir, float speed) {
		ExecuteEffect(DirectionHelper.GetSign(dir));
	}

	public void ExecuteEffect(int val) {
		// A shot in the other direction restarts the count.
		if (Mathf.Sign(val) != Mathf.Sign(strength)) {
			strength = 0;
		}

		strength += val > 0 ? 1 : -1;

		// With the defaults, 1, 2 and 3 same-side shots give 6, 10 and about 12.7 degrees. This is
		// because the series starts at baseVal * 1.5.
		var angle = getPowSeriesSum(maxEffVal, Mathf.Abs(strength), 1.5f) * Mathf.Sign(strength);

		LeanTween.cancel(cameraAxis);

		LeanTween.rotateY(cameraAxis, angle, effUpTime).setEase(LeanTweenType.easeOutCirc).setOnComplete(() => {
			// The count resets once the tilt finishes, so only shots within the rise time add up.
			strength = 0;

			LeanTween.rotateY(cameraAxis, 0, effDownTime).setEase(LeanTweenType.easeOutCirc);
		});
	}

	private float getPowSeriesSum(float baseVal, int count, float powBase = 2) {
		var sum = 0f;

		for (int i = 0; i < count; i++) {
			sum += baseVal / Mathf.Pow(powBase, i - 1);
		}

		return sum;
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		var gc = gameObject.SceneLayer().GameController();
		
		if (gc != null) {
			gc.gun.OnShoot -= Gun_OnShoot;
		}
	}
}
