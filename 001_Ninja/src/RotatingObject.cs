/*
 * Spins the object a full turn around Z every five seconds while enabled.
 */
using UnityEngine;

public class RotatingObject : MonoBehaviourEx  
{
    public void OnEnable()
    {
        LeanTween.rotateAround(gameObject, Vector3.forward, 360, 5).setRepeat(-1);
    }

    void OnDisable()
    {
        LeanTween.cancel(gameObject);
    }
}
