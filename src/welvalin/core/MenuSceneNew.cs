/*
 * A plain menu scene. It always loads "Menu" and runs the "ActionsMenu" boot actions. When they
 * finish, it destroys them, fades out the loading screen and opens the menu screen once the fade
 * completes.
 */
using UnityEngine;
using welvalin.util;
using obsaren;
using obsaren.API;
using obsaren.game;
using obsaren.utils;
using welvalin.core;

namespace welvalin.core {
    public class MenuSceneNew: Scene {
        private LoadSceneBootActions menuSceneLoadingBootactions;

        public MenuSceneNew() {
        }

        public override void OnEnter() {
            LoadScene("Menu", OnUpdateProgressCallback, false);
        }

        private void OnUpdateProgressCallback(float progress) {
            Core.instance.UpdateProgress(progress);
        }

        protected override void OnSceneLoaded() {
            menuSceneLoadingBootactions = new LoadSceneBootActions();
            menuSceneLoadingBootactions.Init("ActionsMenu", OnActionsDone);
        }

        public override void OnExit() {
            base.OnExit();
        }



        private void OnActionsDone() {
            // Boot actions are destroyed and released before the fade starts.
            menuSceneLoadingBootactions.Destroy();
            menuSceneLoadingBootactions = null;
            Debug.Log("MenuSceneBoot already Completed");
            Core.instance.FadeOutLoadingScreen(FadeoutComplete, 0f, 0f);
        }

        /// <summary>
        /// Runs as the fade-out completion callback, so the menu opens only after the loading
        /// screen is gone.
        /// </summary>
        private void FadeoutComplete() {
            Debug.Log("fade out complete");
            MenuScreen m = Core.instance.screens.GetScreen<MenuScreen>();
            m.OpenScreen();
        }
    }
}
