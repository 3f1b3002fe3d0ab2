using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A layer of the scene (the game world, the GUI) with its own camera. Objects below it belong to
/// it; spawned objects join it through AddNewGameObject.
/// </summary>
public class SceneLayer : MonoBehaviour
{
    public enum LayerType { GUI, World }

    public LayerType style;
    public Camera mainCamera;

    void Awake()
    {
        if (mainCamera == null)
            mainCamera = GetComponentInChildren<Camera>();
        InstancesManager.SceneLayersManager.Add(this);
    }

    /// <summary>Puts the object under this layer (keeping its world place) on the layer's render layer.</summary>
    public void AddNewGameObject(GameObject go)
    {
        AddNewGameObject(gameObject, go);
    }

    public void AddNewGameObject(GameObject parent, GameObject go)
    {
        if (go.transform.parent != parent.transform)
            go.transform.parent = parent.transform;
        LayerHelper.SetLayerRecursive(go, gameObject.layer);
    }
}

/// <summary>Knows the scene's layers and their cameras.</summary>
public class SceneLayersManager
{
    readonly List<SceneLayer> layers = new List<SceneLayer>();

    internal void Add(SceneLayer layer)
    {
        layers.RemoveAll(l => l == null);
        if (!layers.Contains(layer))
            layers.Add(layer);
    }

    List<SceneLayer> Layers
    {
        get { layers.RemoveAll(l => l == null); return layers; }
    }

    /// <summary>The last layer of that kind that joined the scene.</summary>
    public SceneLayer GetLayer(SceneLayer.LayerType type)
    {
        return Layers.FindLast(l => l.style == type);
    }

    /// <summary>The layer drawn on top: the one whose camera has the greatest depth.</summary>
    public SceneLayer TopMostLayer
    {
        get
        {
            SceneLayer top = null;
            foreach (var l in Layers)
                if (top == null || Depth(l) >= Depth(top))
                    top = l;
            return top;
        }
    }

    static float Depth(SceneLayer l) { return l.mainCamera != null ? l.mainCamera.depth : float.MinValue; }

    /// <summary>The game world's camera.</summary>
    public Camera SceneCamera
    {
        get { var l = GetLayer(SceneLayer.LayerType.World); return l != null ? l.mainCamera : null; }
    }

    /// <summary>Gives each layer whose camera is gone the first camera below it.</summary>
    public void RefreshSceneCameras()
    {
        foreach (var l in Layers)
            if (l.mainCamera == null)
                l.mainCamera = l.GetComponentInChildren<Camera>();
    }
}
