// Stand-in for Unity's assets and Resources: text assets are read from the Resources folder beside the program; art is blank.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        /// <summary>
        /// Every texture reports 8 by 8 here, while Unity gives its real pixel size.
        /// </summary>
        public int width { get; } = 8;
        public int height { get; } = 8;
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; } = new Texture2D();

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // Only the texture is kept; rect, pivot and pixelsPerUnit are ignored.
            return new Sprite { texture = texture };
        }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }

        public void SetTexture(string name, Texture value)
        {
            // Only the _MainTex name reaches mainTexture; any other property name is dropped,
            // where Unity would store it.
            if (name == "_MainTex")
                mainTexture = value;
        }

        public void CopyPropertiesFromMaterial(Material mat) { mainTexture = mat.mainTexture; }
    }

    // Nothing is drawn, so the values set are not kept.
    public class MaterialPropertyBlock
    {
        public void SetColor(int nameID, Color value) { }
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                    ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public class AudioClip : Object
    {
        // A blank clip stands for a track of one minute.
        public float length { get { return 60f; } }
    }

    public class Mesh : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // The curve holds no keys here, where Unity's has one key at each end.
            return new AnimationCurve();
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        // Text: Resources/<path>.<any extension> beside the program, or null. GameObject (and an untyped load
        // with no text file): a blank prefab, out of the scene. A component type: a blank prefab holding it.
        // Other assets: blank.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (loaded.TryGetValue((path, type), out Object found) && found != null)
                return found;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object result = null;
            // Unity returns null for a path with no asset, but here a missing text file under an
            // untyped load, like a GameObject load, still gives a blank prefab.
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = FindFile(path);
                if (file != null)
                    result = new TextAsset(File.ReadAllText(file)) { name = name };
                else if (type == typeof(Object))
                    result = Prefab(name);
            }
            else if (type == typeof(GameObject))
                result = Prefab(name);
            else if (typeof(Component).IsAssignableFrom(type))
                result = Serial.CanAdd(type) ? Prefab(name).Add(type, 0) : null;
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
                result = Serial.Asset(type, name);
            if (result != null)
                loaded[(path, type)] = result;
            return result;
        }

        private static GameObject Prefab(string name)
        {
            return new GameObject(name) { isAsset = true, placeholder = true };
        }

        // The file name is matched without regard to case, as Unity's asset names are.
        private static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir))
                return null;
            foreach (string file in Directory.GetFiles(dir))
            {
                string fileName = Path.GetFileName(file);
                if (fileName.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                    continue;
                if (string.Equals(fileName, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(fileName), name, StringComparison.OrdinalIgnoreCase))
                    return file;
            }
            return null;
        }

        internal static void Clear() { loaded.Clear(); }
    }
}
