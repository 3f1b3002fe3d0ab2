/*
 * Swings the main camera's grandparent object around the Y axis when an arrow key is pressed.
 * Repeated presses in one direction make a larger turn. Once the turn finishes, the object eases
 * back to zero.
 */
using UnityEngine;

public class TestParalax : MonoBehaviourEx
{
    protected override void Awake()
    {
        base.Awake();
        this.cameraAxis = Extensions.SceneLayer(gameObject).mainCamera.transform.parent.parent.gameObject;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            this.ExecuteEffect(-1);
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            this.ExecuteEffect(1);
        }
    }
    public void ExecuteEffect(int val)
    {
        // A press against the current direction restarts the count at zero, so the turn begins
        // anew instead of partly undoing the old one.
        if (Mathf.Sign(val) != Mathf.Sign(this.strength))
        {
            this.strength = 0;
        }
        this.strength += ((val <= 0) ? -1 : 1);
        // The angle is in degrees. With maxEffVal 4 and base 1.5, one press gives 4×1.5 = 6, two
        // give 6+4 = 10, and three give about 12.67, so each extra press adds less.
        float angle = this.getPowSeriesSum(this.maxEffVal, Mathf.Abs(this.strength), 1.5f) * Mathf.Sign(this.strength);
        // Cancelling first drops the running turn and any return tween, so a quick new press
        // retargets from the current angle.
        LeanTween.cancel(this.cameraAxis);
        LeanTween.rotateY(this.cameraAxis, angle, this.effUpTime).setEase(LeanTweenType.easeOutCirc).setOnComplete(delegate ()
        {
            // Resetting here makes the next press start a fresh series.
            this.strength = 0;
            LeanTween.rotateY(this.cameraAxis, 0f, this.effDownTime).setEase(LeanTweenType.easeOutCirc);
        });
    }

    private float getPowSeriesSum(float baseVal, int count, float powBase = 2f)
    {
        float sum = 0f;
        for (int i = 0; i < count; i++)
        {
            // The exponent is i - 1, so the first term is baseVal × powBase rather than baseVal.
            sum += baseVal / Mathf.Pow(powBase, i - 1);
        }
        return sum;
    }
    private GameObject cameraAxis;
    public float dist = 700f;
    public float maxEffVal = 4f;
    public float effUpTime = 0.35f;
    public float effDownTime = 0.21f;
    private int strength;
}
