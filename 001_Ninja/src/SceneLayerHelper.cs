/*
 * Extension method that returns the Ninja.Game component on a scene layer's object.
 */
using UnityEngine;

public static class SceneLayerHelper {
	public static Ninja.Game GameController(this SceneLayer sceneLayer) {
		return sceneLayer.GetComponent<Ninja.Game>();
	}
}
