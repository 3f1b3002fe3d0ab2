/*
 * Tracks one tutorial message window in a static field. ShowWindow first closes any current
 * window, then creates a new one from the given Options through the windows manager and shows it.
 * It returns that window cast to TutorialMessageWindow, which is null if the cast fails.
 * HideWindow closes the current window and clears the static field once that window's OnHideWindow
 * callback runs.
 */
using UnityEngine;

public static class TutorialMessage
{
    static ViewController currentWindow = null;

    /// <summary>
    /// One constructor anchors the message to an arrow window and the other to a point. The field
    /// left unset stays default, either a null ArrowWindow or a zero Point.
    /// </summary>
    public class Options
    {
        public string MessageId;
        public Vector3 Point;
        public TutorialArrowWindow ArrowWindow;
        public UILabel.Overflow OverflowMethod;
        public int OverflowMaxSize;

        public Options(string messageId, TutorialArrowWindow arrowWindow, UILabel.Overflow overflowMethod, int overflowMaxSize = 0)
        {
            MessageId = messageId;
            ArrowWindow = arrowWindow;
            OverflowMethod = overflowMethod;
            OverflowMaxSize = overflowMaxSize;
        }

        public Options(string messageId, Vector3 point, UILabel.Overflow overflowMethod, int overflowMaxSize = 0)
        {
            MessageId = messageId;
            Point = point;
            OverflowMethod = overflowMethod;
            OverflowMaxSize = overflowMaxSize;
        }
    }

    public static TutorialMessageWindow ShowWindow(Options options)
    {
        HideWindow();
        currentWindow = InstancesManager.WindowsManager.CreateWindow(new TutorialMessageStarter(options)).View;
        currentWindow.Show();
        return currentWindow as TutorialMessageWindow;
    }

    public static void HideWindow()
    {
        if (currentWindow != null)
        {
            currentWindow.OnHideWindow += OnHideWindow;
            currentWindow.Close();
        }
    }

    static void OnHideWindow(ViewController obj)
    {
        currentWindow.OnHideWindow -= OnHideWindow;
        currentWindow = null;
    }
}
