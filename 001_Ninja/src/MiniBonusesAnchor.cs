/*
 * Each frame places this object 70 units above the hero, converted from the hero's scene-layer
 * camera to this object's camera. Local z is set to 0 so the object stays in its UI plane.
 */
using UnityEngine;

public class MiniBonusesAnchor : MonoBehaviour {
    GameObject hero;

    public void Init(GameObject hero) {
        this.hero = hero;
    }

    void Update() {
        // Nothing moves until Init supplies a hero, or after the hero object is destroyed.
        if(hero == null) {
            return;
        }
        Vector3 pointPosition = hero.transform.position;
        pointPosition = hero.transform.position.Y(pointPosition.y + 70).CamToCam_ConvertPosition(hero.SceneLayer().mainCamera, gameObject.SceneLayer().mainCamera, 1);
        transform.position = pointPosition;
        transform.localPosition = transform.localPosition.Z(0);
    }
}
