/*
 * At Awake, shifts the object's position by change only when the screen ratio is below 0.5625.
 */
using UnityEngine;

public class IPhoneXMover : MonoBehaviour {

    public Vector3 change;

    void Awake() {
        if (Extensions.GetScreenRatio() >= 0.5625f) {
            return;
        }
        transform.position += change;
    }
}
