/*
 * Deactivates itself on Awake; when clicked, each click adds inc to Time.timeScale.
 */
using UnityEngine;

public class SpeedCheat : MonoBehaviour {
    public float inc;

    void Awake() {
        gameObject.SetActive(false);
    }

    void OnClick() {
        Time.timeScale += inc;
    }
}
