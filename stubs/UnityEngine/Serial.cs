// Stand-in for Unity's serializer: which fields are scene data, blank placeholders for missing scene data, and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serial
    {
        // Placeholder objects nest this deep at most; deeper fields stay null.
        private const int MaxDepth = 3;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> copyCache = new Dictionary<Type, FieldInfo[]>();

        // Instance fields of t and its bases (base first), stopping at the engine's own base classes.
        private static IEnumerable<FieldInfo> AllFields(Type t)
        {
            var levels = new List<FieldInfo[]>();
            for (; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                   && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                levels.Insert(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            foreach (FieldInfo[] level in levels)
                foreach (FieldInfo f in level)
                    yield return f;
        }

        // Unity's rule: public or [SerializeField], not readonly or [NonSerialized], of a type Unity stores.
        internal static FieldInfo[] Fields(Type t)
        {
            lock (fieldCache)
            {
                if (!fieldCache.TryGetValue(t, out FieldInfo[] fields))
                {
                    var list = new List<FieldInfo>();
                    foreach (FieldInfo f in AllFields(t))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            && IsSerializable(f.FieldType, true))
                            list.Add(f);
                    fieldCache[t] = fields = list.ToArray();
                }
                return fields;
            }
        }

        /// <summary>
        /// A generic type counts here only when it is List&lt;T&gt;, unlike Unity since 2020.1,
        /// which also stores fields of generic [Serializable] types such as a custom
        /// Wrapper&lt;int&gt;.
        /// </summary>
        internal static bool IsSerializable(Type t, bool allowObjects)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
                return true;
            if (typeof(Object).IsAssignableFrom(t))
                return allowObjects;
            Type element = t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
            if (element != null)
                return (!t.IsArray || t.GetArrayRank() == 1) && !element.IsArray && !IsList(element) && IsSerializable(element, allowObjects);
            return !t.IsGenericType && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // The fields Instantiate copies: Unity's serialized fields; for the stand-ins' own components
        // (Image, Text, Renderer ...) the state they keep in their private fields.
        private static FieldInfo[] CopiedFields(Type t)
        {
            lock (copyCache)
            {
                if (!copyCache.TryGetValue(t, out FieldInfo[] fields))
                {
                    var list = new List<FieldInfo>(Fields(t));
                    if (t.Assembly == typeof(Object).Assembly)
                        foreach (FieldInfo f in AllFields(t))
                            if (!list.Contains(f) && IsSerializable(f.FieldType, true))
                                list.Add(f);
                    copyCache[t] = fields = list.ToArray();
                }
                return fields;
            }
        }

        internal static bool CanAdd(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
        }

        // The placeholder rule: every serialized field still null gets blank scene data.
        internal static void Fill(object target, GameObject owner, int depth, int nest = 0)
        {
            // Unity leaves an unset GameObject, component or asset reference null, shown as None
            // in the Inspector; making a child object or blank asset for it is this stub's own
            // rule.
            foreach (FieldInfo f in Fields(target.GetType()))
                if (f.GetValue(target) is null)
                {
                    object blank = Blank(f.FieldType, f.Name, owner, depth, nest);
                    if (blank != null)
                        f.SetValue(target, blank);
                }
        }

        private static object Blank(Type t, string name, GameObject owner, int depth, int nest)
        {
            if (t == typeof(GameObject))
                return depth < MaxDepth ? Child(owner, name, depth + 1) : null;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (depth >= MaxDepth || !CanAdd(t))
                    return null;
                GameObject go = Child(owner, name, depth + 1);
                return go.Add(t, depth + 1);
            }
            if (typeof(Object).IsAssignableFrom(t))
                return t.IsAbstract || t == typeof(Object) ? null : Asset(t, name);
            // A [Serializable] class in a scene is never null: Unity makes it, with its own fields filled.
            if (t.IsClass && !t.IsArray && !IsList(t) && t != typeof(string) && nest < MaxDepth && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object o = Activator.CreateInstance(t);
                Fill(o, owner, depth, nest + 1);
                return o;
            }
            // A serialized array or list field left null stays null here, whereas Unity's
            // serializer gives such a field an empty array or list.
            return null;
        }

        internal static Object Asset(Type t, string name)
        {
            var asset = (Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }

        internal static GameObject Child(GameObject owner, string name, int depth)
        {
            var go = new GameObject(name) { placeholder = true, depth = depth };
            go.transform.SetParent(owner.transform, false);
            return go;
        }

        // Instantiate: the copy is built out of the scene, fields copied with references inside the
        // copied tree pointing to the copies, then it enters the scene (Awake, OnEnable).
        internal static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject root = CloneTree(original, null, map);
            root.name = original.name + "(Clone)";
            root.transform.position = original.transform.position;
            root.transform.rotation = original.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component from && !(from is Transform))
                {
                    var to = (Component)pair.Value;
                    foreach (FieldInfo f in CopiedFields(from.GetType()))
                        f.SetValue(to, Copy(f.GetValue(from), map, 0));
                    Fill(to, to.gameObject, to.depth);
                }
            root.isAsset = false;
            World.Refresh(root);
            return root;
        }

        private static GameObject CloneTree(GameObject original, GameObject parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name)
            {
                tag = original.tag, layer = original.layer, placeholder = original.placeholder, depth = original.depth, isAsset = parent is null
            };
            if (!original.activeSelf)
                go.SetActive(false);
            go.transform.CopyValues(original.transform);
            if (!(parent is null))
                go.transform.SetParent(parent.transform, false);
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.components)
                if (!(c is Transform) && !c.destroyed)
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.go = go;
                    copy.depth = c.depth;
                    if (c is Behaviour b)
                        ((Behaviour)copy).SetEnabledQuietly(b.enabled);
                    go.components.Add(copy);
                    map[c] = copy;
                }
            foreach (Transform child in original.transform.children.ToArray())
                CloneTree(child.gameObject, go, map);
            return go;
        }

        // Values are copied as Unity's serializer would: references into the copied tree are remapped,
        // lists, arrays and [Serializable] objects are copied by value.
        private static object Copy(object value, Dictionary<Object, Object> map, int nest)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(Copy(array.GetValue(i), map, nest + 1), i);
                    return newArray;
                case IList list when IsList(value.GetType()):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        newList.Add(Copy(item, map, nest + 1));
                    return newList;
            }
            Type t = value.GetType();
            if (t.IsValueType || nest > 8)
                return t.IsValueType ? value : null;
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            foreach (FieldInfo f in Fields(t))
                f.SetValue(copy, Copy(f.GetValue(value), map, nest + 1));
            return copy;
        }
    }
}
