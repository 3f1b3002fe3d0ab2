// Stand-in for the replies of outside services (server, store, ad network, game service): queued and run on a later frame by a hidden object.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class ServiceCallbacks : MonoBehaviour
{
    static ServiceCallbacks runner;
    readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

    // Runs the reply in the Update of a frame after this one; a fresh world gets a fresh runner.
    public static void Later(Action reply)
    {
        Later(reply, 0f);
    }

    // The same, once the given seconds of unscaled time have passed too (a slower service).
    public static void Later(Action reply, float seconds)
    {
        float due = Time.unscaledTime + seconds;
        if (seconds > 0f)
        {
            Action wait = null;
            wait = () => { if (Time.unscaledTime >= due) reply(); else Later(wait); };
            Later(wait);
            return;
        }
        if (runner == null)
        {
            var go = new GameObject("__ServiceCallbacks__");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<ServiceCallbacks>();
        }
        runner.queue.Add(new KeyValuePair<int, Action>(Time.frameCount, reply));
    }

    void Update()
    {
        var due = queue.FindAll(e => e.Key < Time.frameCount);
        queue.RemoveAll(e => e.Key < Time.frameCount);
        foreach (var e in due)
        {
            try
            {
                e.Value();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }
}
