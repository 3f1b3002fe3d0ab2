using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The framework's extension methods on vectors, GameObject, Transform, NGUI rects, tk2d sprites,
/// strings and collections. Some are also called through the class name (Extensions.Z(v, z)).
/// </summary>
public static class Extensions
{
    public static Vector3 X(this Vector3 v, float x) { v.x = x; return v; }

    public static Vector3 Y(this Vector3 v, float y) { v.y = y; return v; }

    public static Vector3 Z(this Vector3 v, float z) { v.z = z; return v; }

    /// <summary>
    /// Projects a world point seen by one camera to the other camera's world space, at the given
    /// depth in front of that camera.
    /// </summary>
    public static Vector3 CamToCam_ConvertPosition(this Vector3 worldPos, Camera from, Camera to, float z = 0f)
    {
        Vector3 screen = from.WorldToScreenPoint(worldPos);
        screen.z = z;
        return to.ScreenToWorldPoint(screen);
    }

    /// <summary>Screen width over height (9:16 is 0.5625).</summary>
    public static float GetScreenRatio()
    {
        return (float)Screen.width / Screen.height;
    }

    /// <summary>The scene layer the object lives in: the nearest SceneLayer on it or a parent.</summary>
    public static SceneLayer SceneLayer(this GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            var layer = t.GetComponent<SceneLayer>();
            if (layer != null)
                return layer;
        }
        return null;
    }

    public static UIWidget UIWidget(this GameObject go) { return go.GetComponent<UIWidget>(); }

    public static UISprite UISprite(this GameObject go) { return go.GetComponent<UISprite>(); }

    public static tk2dBaseSprite Sprite(this GameObject go) { return go.GetComponent<tk2dBaseSprite>(); }

    public static InputSink InputSink(this GameObject go) { return go.GetComponent<InputSink>(); }

    /// <summary>Zeroes the local position and rotation and sets the local scale to one.</summary>
    public static void Reset(this Transform t)
    {
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }

    /// <summary>Puts the transform under a new parent, then resets it there.</summary>
    public static void Reset(this Transform t, Transform newParent)
    {
        t.parent = newParent;
        t.Reset();
    }

    /// <summary>Tells every NGUI widget below the transform that its parent changed.</summary>
    public static void UpdateChildWidgetsParents(this Transform t)
    {
        foreach (var w in t.GetComponentsInChildren<UIWidget>(true))
            w.ParentHasChanged();
    }

    /// <summary>Tells the rect and every rect below it that its parent changed.</summary>
    public static void ParentHasChangedWithChilds(this UIRect rect)
    {
        foreach (var r in rect.GetComponentsInChildren<UIRect>(true))
            r.ParentHasChanged();
    }

    public static void ResetAndUpdateAnchorsRecursively(this UIRect rect)
    {
        foreach (var r in rect.GetComponentsInChildren<UIRect>(true))
            r.ResetAndUpdateAnchors();
    }

    public static void SetAlpha(this tk2dBaseSprite s, float a)
    {
        Color c = s.color;
        c.a = a;
        s.color = c;
    }

    /// <summary>Scales the sprite so that it covers the whole view of its camera.</summary>
    public static void MakeFullScreen(this tk2dSprite s)
    {
        Camera cam = s.viewCamera;
        Vector3 size = s.GetBounds().size;
        if (cam == null || size.x <= 0f || size.y <= 0f)
            return;
        float h = cam.orthographicSize * 2f, w = h * Screen.width / Screen.height;
        float k = Mathf.Max(w / size.x, h / size.y);
        s.scale = new Vector3(s.scale.x * k, s.scale.y * k, s.scale.z);
        s.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, s.transform.position.z);
    }

    static readonly Dictionary<tk2dSpriteCollectionData, UIAtlas> atlases = new Dictionary<tk2dSpriteCollectionData, UIAtlas>();

    /// <summary>The NGUI atlas that shows the sprites of a tk2d collection (one per collection): the UIAtlas the
    /// collection's prefab carries (its sprites' sizes), else a blank one.</summary>
    public static UIAtlas UIAtlas(this tk2dSpriteCollectionData collection)
    {
        if (collection == null)
            return null;
        UIAtlas atlas;
        if (!atlases.TryGetValue(collection, out atlas) || atlas == null)
        {
            atlas = collection.GetComponent<UIAtlas>();
            atlases[collection] = atlas = atlas != null ? atlas : new GameObject(collection.name).AddComponent<UIAtlas>();
        }
        return atlas;
    }

    /// <summary>The number a text holds, 0 when it holds none.</summary>
    public static int TryGetInt(this string s)
    {
        int v;
        return int.TryParse(s, out v) ? v : 0;
    }

    public static T GetRandomElement<T>(this List<T> list)
    {
        return Randomizer.GetRandomElement(list);
    }

    public static Dictionary<K, V> CloneDictionary<K, V>(this Dictionary<K, V> d)
    {
        return d == null ? null : new Dictionary<K, V>(d);
    }

    public static bool DictionaryEqual<K, V>(this Dictionary<K, V> a, Dictionary<K, V> b)
    {
        if (ReferenceEquals(a, b))
            return true;
        if (a == null || b == null || a.Count != b.Count)
            return false;
        V v;
        return a.All(p => b.TryGetValue(p.Key, out v) && EqualityComparer<V>.Default.Equals(p.Value, v));
    }

    public static K[] DictionaryKeysToArray<K, V>(this Dictionary<K, V> d)
    {
        return d.Keys.ToArray();
    }

    public static List<IModelLink> ToModelLinksList<T>(this List<T> list) where T : IModelLink
    {
        return list.Select(x => (IModelLink)x).ToList();
    }

    /// <summary>Index of the item in the list, -1 when absent.</summary>
    public static int FindIndex<T>(this List<T> list, T item)
    {
        return IndexFinder.FindIndex(list, item);
    }
}
