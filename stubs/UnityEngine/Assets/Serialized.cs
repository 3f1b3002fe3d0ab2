// Stand-in for Unity's serialization rules, shared by the prefab loader and Instantiate: which fields are serialized, and how values are copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialized
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        internal static readonly Assembly Stubs = typeof(Object).Assembly;

        // Serialized fields of a type and its bases (those of the engine's own base classes excepted).
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] found;
            if (cache.TryGetValue(type, out found))
                return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
                        list.Add(f);
            return cache[type] = list.ToArray();
        }

        internal static Type ElementType(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        internal static bool IsPlainClass(Type t)
        {
            return !t.IsValueType && !t.IsAbstract && !t.IsGenericType && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsSerializable(Type t)
        {
            Type e = ElementType(t);
            if (e != null)
                return ElementType(e) == null && IsSerializable(e);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainClass(t)
                || (t.IsValueType && (t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false)));
        }

        internal static object New(Type t)
        {
            return Activator.CreateInstance(t, true);
        }

        // A copy as Unity's serializer makes it: plain classes, arrays and lists by value, engine objects through the map.
        internal static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null plain-class field stays null in this copy, whereas Unity's serializer has no
            // null for such classes and gives back a new instance.
            if (v == null)
                return null;
            var o = v as Object;
            if (o != null)
            {
                Object to;
                return map.TryGetValue(o, out to) ? to : o;
            }
            Type t = v.GetType();
            if (t.IsArray)
            {
                var src = (Array)v;
                Array a = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                    a.SetValue(Copy(src.GetValue(i), map, depth), i);
                return a;
            }
            if (ElementType(t) != null)
            {
                var l = (IList)New(t);
                foreach (object x in (IList)v)
                    l.Add(Copy(x, map, depth));
                return l;
            }
            if (!IsPlainClass(t) || depth > 10)
                return v;
            object n = New(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }
    }
}
