/*
 * Base for game scenes. Subclasses call LoadScene, which runs a coroutine on Core.instance. The
 * coroutine loads the Unity scene asynchronously, reports progress each frame, then calls
 * OnSceneLoaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace welvalin.core
{
    /// <summary>
    /// A game scene: OnEnter starts loading its Unity scene, OnSceneLoaded runs once it is there.
    /// </summary>
    public abstract class Scene
    {
        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        protected virtual void OnSceneLoaded()
        {
        }

        protected void LoadScene(string sceneName, System.Action<float> onProgress, bool additive)
        {
            // The coroutine runs on Core, which persists across loads, so it survives a
            // Single-mode load that unloads the current scene's objects.
            Core.instance.StartCoroutine(Loading(sceneName, onProgress, additive));
        }

        private IEnumerator Loading(string sceneName, System.Action<float> onProgress, bool additive)
        {
            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            while (!operation.isDone)
            {
                if (onProgress != null)
                    onProgress(operation.progress);
                yield return null;
            }
            // The loop exits as soon as isDone is true, without reporting that frame's progress.
            // That is why 1 is sent explicitly here.
            if (onProgress != null)
                onProgress(1);
            OnSceneLoaded();
        }
    }
}
