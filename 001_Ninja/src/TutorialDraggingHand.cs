/*
 * Keeps a static handle to the dragging-hand window. Show closes any current window, creates a new
 * one through the windows manager with a starter that carries the options, and shows it. Hide
 * attaches a handler before closing, so the handle is cleared once that window has hidden. Options
 * describes the motion as a straight line, a bezier path, or a single still point.
 */
using System;
using UnityEngine;

public static class TutorialDraggingHand
{
    public static TutorialDraggingHandWindow Show(TutorialDraggingHand.Options options)
    {
        TutorialDraggingHand.Hide();
        TutorialDraggingHand.currentWindow = (InstancesManager.WindowsManager.CreateWindow(new TutorialDraggingHandStarter(options), null).View as TutorialDraggingHandWindow);
        TutorialDraggingHand.currentWindow.Show();
        return TutorialDraggingHand.currentWindow;
    }

    public static void Hide()
    {
        if (TutorialDraggingHand.currentWindow != null)
        {
            // The handler is attached before Close so that clearing the handle waits until the
            // window has actually hidden.
            TutorialDraggingHand.currentWindow.OnHideWindow += TutorialDraggingHand.OnHideWindow;
            TutorialDraggingHand.currentWindow.Close();
        }
    }

    private static void OnHideWindow(ViewController obj)
    {
        obj.OnHideWindow -= TutorialDraggingHand.OnHideWindow;
        // Show calls Hide and then stores the new window at once. This check stops the old
        // window's late hide event from clearing the handle to the newer window.
        if (TutorialDraggingHand.currentWindow == obj)
        {
            TutorialDraggingHand.currentWindow = null;
        }
    }
    private static TutorialDraggingHandWindow currentWindow;

    public class Options
    {
        /// <summary>
        /// Describes a straight move from startPoint to endPoint lasting moveTime. When repeatable
        /// is set, the move runs again after pauseTime.
        /// </summary>
        public Options(Vector3 startPoint, Vector3 endPoint, float moveTime, bool repeatable, float pauseTime)
        {
            this.DontMove = false;
            this.StartPoint = startPoint;
            this.EndPoint = endPoint;
            this.MoveTime = moveTime;
            this.Repeatable = repeatable;
            this.PauseTime = pauseTime;
            this.BezierArray = null;
        }

        /// <summary>
        /// Describes a path given as bezier points. The window reads indices 0 to 3, so the array
        /// needs at least four points. StartPoint and EndPoint are left at zero.
        /// </summary>
        public Options(Vector3[] bezierArray, float moveTime, bool repeatable, float pauseTime)
        {
            this.DontMove = false;
            this.StartPoint = Vector3.zero;
            this.EndPoint = Vector3.zero;
            this.MoveTime = moveTime;
            this.Repeatable = repeatable;
            this.PauseTime = pauseTime;
            this.BezierArray = bezierArray;
        }

        /// <summary>
        /// Describes a hand held at one point. StartPoint and EndPoint are equal, and the move
        /// never repeats.
        /// </summary>
        public Options(Vector3 point, float time = 0f)
        {
            this.DontMove = true;
            this.StartPoint = point;
            this.EndPoint = point;
            this.MoveTime = time;
            this.Repeatable = false;
            this.PauseTime = 0f;
            this.BezierArray = null;
        }
        public Vector3 StartPoint;
        public Vector3 EndPoint;
        public float MoveTime;
        public bool Repeatable;
        public float PauseTime;
        public bool DontMove;
        public Vector3[] BezierArray;
    }
}
