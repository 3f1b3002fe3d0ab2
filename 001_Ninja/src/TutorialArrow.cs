/*
 * Holds the current tutorial arrow window in a static field. ShowObject first closes any current
 * window, then builds a new one through the windows manager from a TutorialArrowStarter and shows
 * it. The Update methods forward to that window, and HideObject closes it. The field is cleared
 * only when the window reports that it has hidden.
 */
using UnityEngine;
using System;
using ModestTree.Zenject;

public static class TutorialArrow {
    public enum TypeOfDirection { ToLeft, ToRight, ToBottom, ToTop, Invisible };

    public enum Shape { None, Hole, Rect };

    static TutorialArrowWindow currentWindow = null;
    public static TutorialArrowWindow ShowObject(GameObject go, TypeOfDirection direction, string messageId, int messageMaxWidth, bool useArrow = true, bool nonBlocking = true, bool useDarkHole = false,
                                                 float holeSizeCoeff = 1.6f, float tweenTime = 0.5f, float tweenDistanceInPix = 50)
    {
        HideObject();

        // holeSizeCoeff is passed last to match the starter's parameter order. View is cast with
        // as, so a view of another type yields null.
        currentWindow = InstancesManager.WindowsManager.CreateWindow(new TutorialArrowStarter(go, direction, messageId, messageMaxWidth, useArrow, nonBlocking, useDarkHole, tweenTime, tweenDistanceInPix, holeSizeCoeff), null).View as TutorialArrowWindow;
        currentWindow.Show();

        return currentWindow;
    }

    public static void ShowObject(GameObject go)
    {
        // Uses the Invisible direction, an empty message, no arrow, blocking input and no dark
        // hole.
        ShowObject(go, TypeOfDirection.Invisible, string.Empty, 180, false, false, false);
    }

    public static void UpdateBlockedColliders(GameObject go)
    {
        currentWindow.ApplyBlockedColliders();
    }

    public static void UpdateObjectPosition(GameObject go)
    {
        currentWindow.ApplyBlockedPosition();
    }

    public static void UpdateObject(GameObject go)
    {
        currentWindow.ApplyBlockedColliders();
        currentWindow.ApplyBlockedPosition();
    }

    public static void HideObject()
    {
        if(currentWindow != null)
        {
            // Subscribing just before Close lets OnHideWindow detach itself and reset the field
            // once this window has hidden.
            currentWindow.OnHideWindow += OnHideWindow;
            currentWindow.Close();
        }
    }

    static void OnHideWindow(ViewController obj)
    {
        currentWindow.OnHideWindow -= OnHideWindow;
        currentWindow = null;
    }

    /// <summary>
    /// Steps to the following direction and wraps after the last one. For example, Invisible (4) +
    /// 1 = 5, and 5 % 5 = 0 gives ToLeft.
    /// </summary>
    public static TypeOfDirection Next(this TypeOfDirection type)
    {
        int targetType = (int)type + 1;

        int totalValues = Enum.GetValues(typeof(TypeOfDirection)).Length;

        targetType = targetType % totalValues;

        return (TypeOfDirection)targetType;
    }
}
