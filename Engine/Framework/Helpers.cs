using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Random picks for the game; integer upper bounds are exclusive, as in Unity.</summary>
public static class Randomizer
{
    public static float GetRandValue(float min, float max) { return UnityEngine.Random.Range(min, max); }

    public static int GetRandValue(int min, int max) { return UnityEngine.Random.Range(min, max); }

    /// <summary>-1 or +1, each half the time.</summary>
    public static float GetRandOneMinusOne() { return GetRandBool() ? 1f : -1f; }

    public static bool GetRandBool() { return GetRandValue(0, 2) == 1; }

    /// <summary>A random element of the list; the default value when the list is empty.</summary>
    public static T GetRandomElement<T>(List<T> list)
    {
        return list == null || list.Count == 0 ? default(T) : list[GetRandValue(0, list.Count)];
    }
}

public static class IndexFinder
{
    /// <summary>Index of the item in the list, -1 when absent.</summary>
    public static int FindIndex<T>(List<T> list, T item) { return list.IndexOf(item); }
}

public static class GenericTooer
{
    public static List<T> ArrayToList<T>(T[] array) { return array == null ? new List<T>() : new List<T>(array); }
}

public static class CMHelper
{
    /// <summary>The size in screen pixels of a world box of w x h units at depth z, seen by the camera.</summary>
    public static Vector2 returnSizeInPixelsFromUnitsInDepth(Camera cam, float w, float h, float z)
    {
        Vector3 a = cam.WorldToScreenPoint(new Vector3(0f, 0f, z));
        Vector3 b = cam.WorldToScreenPoint(new Vector3(w, h, z));
        return new Vector2(Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
    }
}

public static class LayerHelper
{
    public static void SetLayerRecursive(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
            SetLayerRecursive(child.gameObject, layer);
    }
}

/// <summary>Turns all touch input off and on (NGUI ignores every event while it is off).</summary>
public static class InputHelper
{
    public static void SwitchOFF() { UICamera.ignoreAllEvents = true; }

    public static void SwitchON() { UICamera.ignoreAllEvents = false; }

    /// <summary>Hides the platform's "loading" spinner.</summary>
    public static void HideActivityView() { iOSNativeAPI.hideActivityView(); }
}

/// <summary>
/// Receives the input manager's mouse events for its object and hands them on as Unity's mouse
/// messages, so code can replay a tap on a world object.
/// </summary>
public class InputSink : MonoBehaviour
{
    public enum InputMethod { OnMouseDownFromIM, OnMouseUpAsButtonFromIM }

    public void CallMethod(InputMethod m)
    {
        gameObject.SendMessage(m == InputMethod.OnMouseDownFromIM ? "OnMouseDown" : "OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
    }
}
