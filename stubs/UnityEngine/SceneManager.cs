// Stand-in for UnityEngine.SceneManagement: a load completes on the next frame; the host's sceneBuilder makes the scene's objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        // Stand-in hook, set by the host or a test: called with the scene's name to make its objects.
        public static Action<string> sceneBuilder;

        // Stand-in hook, set by the host: called with each component made on a placeholder (blank scene
        // data), after its placeholders and before its Awake, to add the scene data the host knows.
        public static Action<Component> sceneDataBuilder;

        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation operation)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation();
            pending.Add((sceneName, mode, operation));
            return operation;
        }

        // At the start of the next frame: a single load ends the last scene's objects (not those kept
        // with DontDestroyOnLoad) and restarts timeSinceLevelLoad; then the builder runs and the load is done.
        internal static void CompletePending()
        {
            var loads = pending.ToArray();
            pending.Clear();
            foreach (var load in loads)
            {
                if (load.mode == LoadSceneMode.Single)
                    World.UnloadScene();
                try
                {
                    sceneBuilder?.Invoke(load.name);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                load.operation.progress = 1;
                load.operation.isDone = true;
            }
        }

        internal static void Clear() { pending.Clear(); }
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}
