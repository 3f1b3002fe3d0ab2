// Stand-in for Unity's Object.Instantiate: a deep copy of the object, its children and components, with references inside the copy redirected.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        public static Object Instantiate(Object original) { return Clone(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, Tuple.Create(position, rotation)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, Tuple.Create(position, rotation)); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        static Object Clone(Object original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> place)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var go = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (go == null)
            {
                // An asset (texture, mesh...): a new one with the same serialized values.
                Object asset = (Object)Serialized.New(original.GetType());
                Serialized.CopyFields(original, asset, map, 0);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            GameObject copy = CopyTree(go, map);
            foreach (var kv in map)
                if (kv.Key is Component && !(kv.Key is Transform))
                {
                    Serialized.CopyFields(kv.Key, kv.Value, map, 0);
                    var b = kv.Key as Behaviour;
                    if (b != null)
                        ((Behaviour)kv.Value).enabled = b.enabled;
                }
            copy.name = go.name + "(Clone)";
            Transform t = copy.transform, from = go.transform;
            if (parent != null)
                t.SetParent(parent, false);
            if (place != null)
            {
                t.position = place.Item1;
                t.rotation = place.Item2;
            }
            else if (parent == null || worldSpace)
            {
                t.position = from.position;
                t.rotation = from.rotation;
            }
            // A copy placed under an object flagged as a template is not launched here. Unity's
            // Instantiate has no template case.
            if (parent == null || !parent.gameObject.template)
                copy.Launch();
            return map[original];
        }

        // The objects and components, silently, with names, tags, layers, active flags and local transforms.
        static GameObject CopyTree(GameObject from, Dictionary<Object, Object> map)
        {
            GameObject to = GameObject.CreateTemplate(from.name);
            map[from] = to;
            map[from.transform] = to.transform;
            to.tag = from.tag;
            to.layer = from.layer;
            to.SetActive(from.activeSelf);
            to.transform.localPosition = from.transform.localPosition;
            to.transform.localRotation = from.transform.localRotation;
            to.transform.localScale = from.transform.localScale;
            foreach (Component c in from.GetComponents<Component>())
                if (!(c is Transform))
                    map[c] = to.AddComponentSilently(c.GetType());
            for (int i = 0; i < from.transform.childCount; i++)
                CopyTree(from.transform.GetChild(i).gameObject, map).transform.SetParent(to.transform, false);
            return to;
        }
    }
}
