// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: messages, coroutines and Invoke driven by EngineHost.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public bool CompareTag(string t) { return go.tag == t; }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { go.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }
    }

    public partial class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb == null || destroyed || !mb.awoken || !go.Live) return;
                if (value) mb.CallEnable(); else mb.CallDisable();
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && go != null && go.Live; } }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void Wake()
        {
            awoken = true;
            EngineHost.behaviours.Add(this);
            Messages.Call(this, "Awake");
        }

        internal void CallEnable() { Messages.Call(this, "OnEnable"); }
        internal void CallDisable() { Messages.Call(this, "OnDisable"); }

        internal void CallStart()
        {
            started = true;
            Messages.Call(this, "Start");
        }

        internal void Forget()
        {
            StopAllCoroutines();
            CancelInvoke();
            EngineHost.behaviours.Remove(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (destroyed || go == null || !go.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (go == null ? "" : go.name) + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            EngineHost.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in EngineHost.coroutines) if (c.owner == this && c.Root == routine) c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineHost.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
        }

        public void Invoke(string methodName, float time) { AddInvoke(methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { AddInvoke(methodName, time, repeatRate); }

        void AddInvoke(string methodName, float time, float repeat)
        {
            // Only the method name is stored; it is looked up by name when the entry comes due. A
            // name with no matching method is then skipped without a message, while Unity logs
            // that the method couldn't be called.
            EngineHost.invokes.Add(new InvokeEntry { target = this, method = methodName, due = Time.time + time, repeat = repeat });
        }

        public void CancelInvoke()
        {
            foreach (InvokeEntry e in EngineHost.invokes) if (ReferenceEquals(e.target, this)) e.cancelled = true;
        }

        public void CancelInvoke(string methodName)
        {
            foreach (InvokeEntry e in EngineHost.invokes)
                if (ReferenceEquals(e.target, this) && e.method == methodName) e.cancelled = true;
        }

        public bool IsInvoking()
        {
            return EngineHost.invokes.Any(e => ReferenceEquals(e.target, this) && !e.cancelled);
        }

        public bool IsInvoking(string methodName)
        {
            return EngineHost.invokes.Any(e => ReferenceEquals(e.target, this) && !e.cancelled && e.method == methodName);
        }
    }
}
