/*
 * Spins the object a full turn every rotationTime seconds, slides it to moveTo at moveSpeed units
 * per second, snaps it back to moveFrom and repeats; the first slide starts wherever it sits.
 */
using UnityEngine;

/// <summary>
/// Сюрикены на главной странице.
/// </summary>
public class SurikenDecor : MonoBehaviourEx 
{
    #region Variables

    public Transform moveFrom;
    public Transform moveTo;
    public float moveSpeed;
    public float rotationTime = 4f;

    #endregion

    #region MonoBehaviour

    void Start () 
    {
        LeanTween.rotateAroundLocal(this.gameObject, Vector3.forward, -360, rotationTime).setLoopClamp().setIgnoreTimeScale(true);
        MoveTween();
    }

    #endregion

    #region Methods

    private void MoveTween()
    {
        // Duration is distance over speed: 300 units at 100 per second take 3 s.
        float moveTime = (transform.localPosition - moveTo.localPosition).magnitude / moveSpeed;
        LeanTween.moveLocal(this.gameObject, moveTo.localPosition, moveTime).setOnComplete(OnMoveTweenComplete).setIgnoreTimeScale(true);
    }

    private void OnMoveTweenComplete()
    {
        transform.localPosition = moveFrom.localPosition;
        MoveTween();
    }
    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();
        LeanTween.cancel(this.gameObject);
    }
}
