// Stand-in for UnityEngine.GameObject: name, tag, layer, activity (Awake/OnEnable/OnDisable), components, messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        // A template is not in the scene (a loaded prefab, or a copy being built): it gets no messages.
        internal bool template;
        bool active = true;
        readonly Transform tr;

        /// <summary>
        /// Any string is accepted as a tag in this stub. Unity throws when a tag that is not
        /// defined in the project's tag list is set, and CompareTag logs an error for such a tag.
        /// </summary>
        public string tag { get; set; }
        /// <summary>
        /// Any int is kept as the layer in this stub. Unity only allows layers 0 to 31 and logs an
        /// error for a value outside that range.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        GameObject(string name, bool isTemplate)
        {
            this.name = name;
            tag = "Untagged";
            template = isTemplate;
            tr = new Transform();
            tr.go = this;
            this.components.Add(tr);
            if (!template) EngineHost.roots.Add(this);
        }

        // For the prefab loader: an object outside the scene that gets no messages until Launch().
        internal static GameObject CreateTemplate(string name) { return new GameObject(name, true); }

        // Brings a template hierarchy into the scene: roots list, then Awake/OnEnable where active.
        internal void Launch()
        {
            foreach (GameObject g in SelfAndDescendants()) g.template = false;
            if (tr.parent == null && !EngineHost.roots.Contains(this)) EngineHost.roots.Add(this);
            if (activeInHierarchy) Activate();
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
        }
        internal bool Live { get { return !template && !destroyed && activeInHierarchy; } }

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (template || was == now) return;
            if (now) Activate(); else Deactivate();
        }

        internal void Activate()
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || !activeInHierarchy) continue;
                if (!mb.awoken) mb.Wake();
                if (mb.enabled && !mb.destroyed && activeInHierarchy) mb.CallEnable();
            }
            foreach (Transform child in tr.children.ToArray())
                if (child.gameObject.active && activeInHierarchy) child.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                mb.StopAllCoroutines();
                if (mb.awoken && mb.enabled) mb.CallDisable();
            }
            foreach (Transform child in tr.children.ToArray())
                if (child.gameObject.active) child.gameObject.Deactivate();
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in tr.children.ToArray())
                foreach (GameObject g in child.gameObject.SelfAndDescendants()) yield return g;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = AddComponentSilently(type);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && Live)
            {
                mb.Wake();
                if (mb.enabled && !mb.destroyed && Live) mb.CallEnable();
            }
            return c;
        }

        // For the prefab loader and Instantiate: adds the component (and its required ones) with no messages.
        internal Component AddComponentSilently(Type type)
        {
            if (type == typeof(Transform)) return tr;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponentSilently(need);
            // DisallowMultipleComponent is not checked in this stub, so a second copy of such a
            // component is added anyway. Unity refuses it and returns null.
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.awoken && mb.enabled && Live) mb.CallDisable();
                if (mb.awoken) Messages.Call(mb, "OnDestroy");
                mb.Forget();
            }
            components.Remove(c);
            c.destroyed = true;
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            GameObject[] all = SelfAndDescendants().ToArray();
            bool live = Live;
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && live && g.activeInHierarchy && mb.awoken && mb.enabled && !mb.destroyed) mb.CallDisable();
                }
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.awoken && !mb.destroyed) Messages.Call(mb, "OnDestroy");
                }
            if (tr.parent != null) tr.parent.children.Remove(tr);
            else EngineHost.roots.Remove(this);
            foreach (GameObject g in all) g.MarkDestroyed();
        }

        void MarkDestroyed()
        {
            foreach (Component c in components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.Forget();
                c.destroyed = true;
            }
            destroyed = true;
        }

        internal void MarkDestroyedTree()
        {
            foreach (GameObject g in SelfAndDescendants().ToArray()) g.MarkDestroyed();
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = new List<Object>();
            Collect(found, typeof(T), includeInactive);
            return found.Count > 0 ? (T)(object)found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<Object>();
            Collect(found, typeof(T), includeInactive);
            return found.Cast<T>().ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        internal void Collect(List<Object> found, Type type, bool includeInactive)
        {
            if (destroyed || (!includeInactive && !activeInHierarchy)) return;
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            foreach (Transform child in tr.children.ToArray()) child.gameObject.Collect(found, type, includeInactive);
        }

        // Unity's GameObject.Find: an active object by name, or a path of names from a root.
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                GameObject g = EngineHost.Find(name.TrimStart('/'));
                return g != null && g.activeInHierarchy ? g : null;
            }
            foreach (GameObject root in EngineHost.roots.ToArray())
                foreach (GameObject g in root.SelfAndDescendants())
                    if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (GameObject g in SelfAndDescendants().ToArray()) any |= g.Deliver(methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // Messages reach every script of an active object, disabled scripts too, like Unity.
        bool Deliver(string methodName, object value)
        {
            if (destroyed || !activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed) any |= Messages.Call(mb, methodName, value);
            }
            return any;
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
