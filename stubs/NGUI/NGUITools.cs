// Stand-in for NGUI's NGUITools and the parts of NGUIMath the stand-in itself needs: children, activation,
// parent lookups, camera corners, pivot offsets, widget bounds and the spring step.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
        }
        return go;
    }

    // A copy of prefab under parent, at the parent's origin.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        // Detached at once, as NGUI does, so layouts stop counting it before it is gone.
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go != null ? FindInParents<T>(go.transform) : null;
    }

    public static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    // The camera's view corners (bottom-left, top-left, top-right, bottom-right) halfway into its view depth
    // (the stand-in camera's near plane is at 0).
    public static Vector3[] GetWorldCorners(Camera cam)
    {
        float depth = cam.farClipPlane * 0.5f;
        return new[]
        {
            cam.ViewportToWorldPoint(new Vector3(0f, 0f, depth)), cam.ViewportToWorldPoint(new Vector3(0f, 1f, depth)),
            cam.ViewportToWorldPoint(new Vector3(1f, 1f, depth)), cam.ViewportToWorldPoint(new Vector3(1f, 0f, depth))
        };
    }
}

internal static class NGUIMath
{
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = Vector2.zero;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }

    // Bounds of the widgets under content, in relativeTo's space (zero bounds when there are none).
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
    {
        bool set = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
        {
            if (!considerInactive && (!w.enabled || !w.gameObject.activeInHierarchy)) continue;
            foreach (Vector3 wc in w.worldCorners)
            {
                Vector3 v = relativeTo.InverseTransformPoint(wc);
                if (!set)
                {
                    min = max = v;
                    set = true;
                }
                else
                {
                    min = Vector3.Min(min, v);
                    max = Vector3.Max(max, v);
                }
            }
        }
        Bounds b = new Bounds(min, Vector3.zero);
        if (set) b.SetMinMax(min, max);
        return b;
    }

    // Frame-rate independent approach to a target, as NGUI's spring (strength per millisecond step).
    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        float f = 1f - Mathf.Pow(1f - Mathf.Clamp01(0.001f * strength), ms);
        return Vector3.Lerp(from, to, f);
    }

    // Insertion sort: stable, so children that compare equal keep their sibling order.
    public static void StableSort(List<Transform> list, System.Comparison<Transform> cmp)
    {
        for (int i = 1; i < list.Count; ++i)
        {
            Transform t = list[i];
            int j = i - 1;
            while (j >= 0 && cmp(list[j], t) > 0)
            {
                list[j + 1] = list[j];
                --j;
            }
            list[j + 1] = t;
        }
    }
}
