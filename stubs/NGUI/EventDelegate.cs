// Stand-in for NGUI's EventDelegate: a target behaviour and a method name, called by reflection (any access level),
// or a callback given in code; the lists that buttons and triggers run.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;

        public Parameter() { }

        public Parameter(UnityEngine.Object obj, string field)
        {
            this.obj = obj;
            this.field = field;
        }

        // The object itself, or its field or property named by field.
        public object value
        {
            get
            {
                string name = this.field;
                if (obj == null) return null;
                if (string.IsNullOrEmpty(name)) return obj;
                Type t = obj.GetType();
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) return f.GetValue(obj);
                PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                return p != null ? p.GetValue(obj, null) : null;
            }
        }
    }

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [SerializeField] Parameter[] mParameters;
    [SerializeField] string mComponent;
    public bool oneShot = false;
    [NonSerialized] Callback mCallback;

    public EventDelegate() { }

    public EventDelegate(Callback call) { Set(call); }

    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public MonoBehaviour target
    {
        get
        {
            Resolve();
            return mTarget;
        }
        set
        {
            mTarget = value;
            mComponent = null;
            mCallback = null;
        }
    }

    // The prefab form (DESIGN.md "Prefabs"): "target" names the object, "component" the script on it, "method" the method.
    string component { set { mComponent = value; } }

    string method { set { methodName = value; } }

    void Resolve()
    {
        if (mTarget == null || string.IsNullOrEmpty(mComponent)) return;
        foreach (MonoBehaviour mb in mTarget.GetComponents<MonoBehaviour>())
        {
            if (mb.GetType().Name == mComponent || mb.GetType().FullName == mComponent)
            {
                mTarget = mb;
                mComponent = null;
                return;
            }
        }
    }

    public string methodName
    {
        get { return mMethodName; }
        set
        {
            mMethodName = value;
            mCallback = null;
        }
    }

    public Parameter[] parameters
    {
        get { return mParameters; }
        set { mParameters = value; }
    }

    public void Set(Callback call)
    {
        mCallback = call;
        mComponent = null;
        mTarget = call != null ? call.Target as MonoBehaviour : null;
        mMethodName = call != null ? call.Method.Name : null;
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mComponent = null;
        mMethodName = methodName;
        mCallback = null;
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            // A callback bound to a destroyed behaviour is dead, as in NGUI.
            if (mCallback.Target is MonoBehaviour && mTarget == null) return false;
            mCallback();
            return true;
        }
        Resolve();
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        MethodInfo m = null;
        for (Type t = mTarget.GetType(); t != null && m == null; t = t.BaseType)
        {
            foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (c.Name == mMethodName && !c.IsGenericMethodDefinition) { m = c; break; }
            }
        }
        if (m == null)
        {
            Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
            return false;
        }
        ParameterInfo[] ps = m.GetParameters();
        object[] args = new object[ps.Length];
        for (int i = 0; i < ps.Length; ++i)
        {
            object v = mParameters != null && i < mParameters.Length && mParameters[i] != null ? mParameters[i].value : null;
            Type want = ps[i].ParameterType;
            if (want == typeof(GameObject) && v is Component) v = ((Component)v).gameObject;
            else if (typeof(Component).IsAssignableFrom(want) && v is GameObject) v = ((GameObject)v).GetComponent(want);
            if (v == null && want.IsValueType) v = Activator.CreateInstance(want);
            args[i] = v;
        }
        try { m.Invoke(mTarget, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        return true;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                // Nothing here catches an exception that leaves Execute, such as one thrown by a
                // code callback or by an argument of the wrong type, so it ends this loop and
                // later delegates don't run; NGUI's list Execute catches and logs each one and
                // goes on.
                del.Execute();
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot)
                {
                    list.RemoveAt(i);
                    continue;
                }
            }
            ++i;
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list)
            if (d != null && d.mCallback == callback) return d;
        EventDelegate ed = new EventDelegate(callback);
        ed.oneShot = oneShot;
        list.Add(ed);
        return ed;
    }

    public static void Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return;
        list.Clear();
        if (callback != null) list.Add(new EventDelegate(callback));
    }
}
