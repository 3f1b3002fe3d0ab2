/*
 * Draws a set of lightning bolts between two transforms with an explosion at the end. The bolts
 * narrow over 0.35 through a tween that rebuilds the line width curve, and the object destroys
 * itself when the tween finishes.
 */
using UnityEngine;
using DigitalRuby.LightningBolt;
using DG.Tweening;

public class Lightings : MonoBehaviourEx {

    public LightningBoltScript[] lightings;

    public GameObject boom;

    public void UpdatePositions(Transform startPos, Transform endPos)
    {
        for (int i = 0; i < lightings.Length; i++)
        {
            lightings[i].StartPosition = startPos.position;

            lightings[i].EndPosition = endPos.position;
        }

        // The boom sits at the end point with z reduced by 1.
        boom.transform.position = endPos.position.Z(endPos.position.z - 1);
        gameObject.SetActive(true);
        LeanTween.value(gameObject, this.UpdateWidth, 0f, 1f, 0.35f).setOnComplete(() => Destroy(gameObject));
    }

    private void UpdateWidth(float val)
    {
        // The width is 0 up to val and rises to 1 at the end of the line, so as val goes from 0 to
        // 1 the visible bolt retreats toward the end point.
        AnimationCurve curve = new AnimationCurve();
        curve.AddKey(val, 0f);
        curve.AddKey(1f, 1f);

        for (int i = 0; i < lightings.Length; i++)
        {
            lightings[i].GetComponent<LineRenderer>().widthCurve = curve;
        }
    }

}
