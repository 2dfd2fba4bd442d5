// Stand-in for UnityEngine.GameObject: active state, tag, components and lookups by name and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;      // a prefab-like root kept out of the scene (Resources, clones being built)
        internal bool placeholder;  // made by the placeholder rule: blank scene data
        internal int depth;         // placeholder nesting level
        internal bool keepOnLoad;   // DontDestroyOnLoad
        internal bool dying;
        private bool active = true;

        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        /// <summary>
        /// Every object gets a RectTransform here, unlike Unity, where plain objects get a
        /// Transform and only UI objects a RectTransform.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform, so UI code and 3D code both find what they expect.
            transform = new RectTransform();
            transform.go = this;
            components.Add(transform);
            World.objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        /// <summary>
        /// Stand-in only, for the host building a scene: an object that, like the placeholders, stands
        /// for scene data and gets a blank component when asked for one it lacks.
        /// </summary>
        public static GameObject CreateSceneObject(string name)
        {
            return new GameObject(name) { placeholder = true };
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; ; t = t.parent)
                {
                    if (!t.gameObject.active || t.gameObject.destroyed)
                        return false;
                    if (t.parent is null)
                        return !t.gameObject.isAsset;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            World.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Add(componentType, 0);
        }

        internal Component Add(Type type, int level)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            c.depth = level;
            components.Add(c);
            Serial.Fill(c, this, level);
            if (placeholder)
                SceneManagement.SceneManager.sceneDataBuilder?.Invoke(c);
            if (c is MonoBehaviour mb)
                World.RefreshBehaviour(mb);
            return c;
        }

        internal Component Find(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        // A placeholder asked for a component it lacks gets a blank one.
        internal Component FindOrAdd(Type type)
        {
            Component c = Find(type);
            if (c is null && placeholder && Serial.CanAdd(type))
                c = Add(type, depth);
            return c;
        }

        /// <summary>
        /// On a placeholder a missing component is created and returned here, whereas Unity's
        /// GetComponent never adds one and gives null.
        /// </summary>
        public T GetComponent<T>()
        {
            return (T)(object)FindOrAdd(typeof(T));
        }

        public T GetComponentInChildren<T>()
        {
            Component c = FindInChildren(typeof(T)) ?? FindOrAdd(typeof(T));
            return (T)(object)c;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.parent)
            {
                Component c = t.gameObject.Find(typeof(T));
                if (!(c is null))
                    return (T)(object)c;
            }
            return (T)(object)FindOrAdd(typeof(T));
        }

        // Depth first through this object and its active children, as Unity's default lookups do.
        private Component FindInChildren(Type type)
        {
            Component c = Find(type);
            if (!(c is null))
                return c;
            foreach (Transform child in transform.children)
                if (child.gameObject.active && (c = child.gameObject.FindInChildren(type)) != null)
                    return c;
            return null;
        }

        private static void Collect<T>(GameObject go, List<T> list)
        {
            foreach (Component c in go.components)
                if (c is T t && !c.destroyed)
                    list.Add(t);
            foreach (Transform child in go.transform.children)
                if (child.gameObject.active)
                    Collect(child.gameObject, list);
        }

        public static GameObject Find(string name)
        {
            if (name == "Main Camera")
                Camera.EnsureMain();
            foreach (GameObject go in World.objects)
                if (!go.destroyed && go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws for a tag not
        /// defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in World.objects)
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy)
                    list.Add(go);
            return list.ToArray();
        }
    }
}
