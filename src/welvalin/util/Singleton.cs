using UnityEngine;

namespace welvalin.util
{
    /// <summary>
    /// One live component of type T: instance finds it in the scene or, with none, makes one on a new
    /// object that is kept across scene loads.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        _instance = go.AddComponent<T>();
                    }
                }
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null)
                _instance = this as T;
            Initialize();
        }

        protected virtual void Initialize()
        {
        }

        public virtual void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }
    }
}
