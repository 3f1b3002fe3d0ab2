// Stand-in for the Unity player loop: the scene roots, the frame order, message dispatch by reflection.
// Hooks for the other stand-ins in this assembly (internal):
//   EngineHost.PhysicsStep    called once per frame while game time runs, after the FixedUpdate messages (2D triggers,
//                             each frame as DESIGN.md says, so unscaled movers do not pass through each other in slow motion).
//   EngineHost.OnReset        raised by Reset(), so other stand-ins can clear their static state.
//   EngineHost.Post(action)   runs the action at the start of the next frame (messages from "native" code).
//   GameObject.CreateTemplate(name), GameObject.AddComponentSilently(type), GameObject.components,
//   GameObject.Launch()       build a prefab or a copy without messages, then bring it into the scene (Awake/OnEnable).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static Action PhysicsStep;
        internal static event Action OnReset;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static List<Action> posted = new List<Action>();
        static string dataPath;

        public static IEnumerable<GameObject> Roots { get { return roots.Where(g => !g.destroyed).ToArray(); } }

        public static bool QuitCalled { get; internal set; }

        public static string PersistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("NINJA_DATA_PATH");
                    dataPath = string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "PlayerData") : env;
                }
                return dataPath;
            }
            set { dataPath = value; }
        }

        internal static void Post(Action a) { posted.Add(a); }

        public static void SetKey(KeyCode key) { Input.SetKey(key); }

        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Split('/');
            foreach (GameObject root in roots)
            {
                if (root.destroyed || root.name != parts[0]) continue;
                Transform t = root.transform;
                for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        public static void RunFrame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();
            RunPosted();
            CallStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                Time.BeginFixed();
                ForEachLive("FixedUpdate");
                Time.EndFixed();
            }
            if (PhysicsStep != null && Time.deltaTime > 0f) Guard(PhysicsStep);
            CallStarts();
            ForEachLive("Update");
            StepCoroutines(false);
            RunInvokes();
            ForEachLive("LateUpdate");
            Render();
            StepCoroutines(true);
            RunDestroys();
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (GameObject g in roots.ToArray()) g.MarkDestroyedTree();
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            posted.Clear();
            QuitCalled = false;
            Time.Reset();
            Input.EndFrame();
            if (OnReset != null) OnReset();
        }

        public static void Quit()
        {
            QuitCalled = true;
            foreach (MonoBehaviour b in behaviours.ToArray()) if (!b.destroyed) Messages.Call(b, "OnApplicationQuit");
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray()) if (!b.destroyed) Messages.Call(b, "OnApplicationPause", paused);
        }

        static void RunPosted()
        {
            if (posted.Count == 0) return;
            List<Action> now = posted;
            posted = new List<Action>();
            foreach (Action a in now) Guard(a);
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void CallStarts()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.started && !b.destroyed && b.isActiveAndEnabled) b.CallStart();
        }

        static void ForEachLive(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.destroyed || !b.isActiveAndEnabled) continue;
                if (!b.started) b.CallStart();
                if (!b.destroyed && b.isActiveAndEnabled) Messages.Call(b, message);
            }
        }

        // Nothing is drawn; each enabled camera on an active object "renders", so the scripts beside it get OnPostRender.
        static void Render()
        {
            // Only OnPostRender is sent in this stub. Unity also sends OnPreCull and OnPreRender
            // to scripts on a camera, and OnGUI to scripts each frame.
            foreach (Camera c in Camera.allCameras)
                foreach (MonoBehaviour b in c.GetComponents<MonoBehaviour>())
                    if (!b.destroyed && b.isActiveAndEnabled) Messages.Call(b, "OnPostRender");
        }

        static void StepCoroutines(bool endOfFrame)
        {
            Time.inEndPhase = endOfFrame;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { c.done = true; continue; }
                if (c.Ready(endOfFrame)) c.Step();
            }
            Time.inEndPhase = false;
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.target.destroyed) { e.cancelled = true; continue; }
                int guard = 0;
                while (!e.cancelled && Time.time >= e.due && guard++ < 100)
                {
                    if (e.repeat < 0) e.cancelled = true;
                    else e.due += Math.Max(e.repeat, 0.001f);
                    Messages.Call(e.target, e.method);
                }
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        static void RunDestroys()
        {
            int guard = 0;
            while (guard++ < 10)
            {
                var due = pendingDestroys.Where(p => p.Value <= Time.time).ToList();
                if (due.Count == 0) break;
                pendingDestroys.RemoveAll(p => p.Value <= Time.time);
                foreach (var p in due) if (!p.Key.destroyed) Object.DestroyImmediate(p.Key);
            }
        }
    }

    internal class InvokeEntry
    {
        public MonoBehaviour target;
        public string method;
        public float due;
        public float repeat;
        public bool cancelled;
    }

    // Calls Unity messages by name, private ones too, like the engine does.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= argc)
                    .OrderByDescending(m => m.GetParameters().Length).ToList();
                if (ms.Count > 0) found = ms[0];
            }
            cache[key] = found;
            return found;
        }

        // Returns true when the target has the method; exceptions are printed, like Unity does.
        internal static bool Call(MonoBehaviour target, string name, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), name, args.Length);
            if (m == null) return false;
            object[] pass = args.Take(m.GetParameters().Length).ToArray();
            try
            {
                object r = m.Invoke(target, pass);
                IEnumerator routine = r as IEnumerator;
                // In this stub any message whose method returns an IEnumerator is run as a
                // coroutine, Update included. Unity does this only for some messages such as
                // Start, and rejects Update, FixedUpdate and LateUpdate written as coroutines.
                if (routine != null && !target.destroyed) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }
}
