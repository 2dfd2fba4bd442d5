/*
 * Drives the menu scene. It shows a loading tip, loads a menu scene chosen by the developer and
 * release flags, and runs the "ActionsMenu" boot actions. In developer mode the flow then opens
 * the test menu. Otherwise, after a 0.4 delay, it shows queued mission-completed screens one at a
 * time before refreshing the user and opening the missions screen. The user request races a timer
 * of 5; timerID and cancelTimer let whichever side finishes first suppress the other.
 */
using UnityEngine;
using System.Collections.Generic;
using welvalin.util;
using obsaren;
using obsaren.API;
using obsaren.game;
using obsaren.utils;

namespace welvalin.core {
    public class MenuScene: Scene {
        private LoadSceneBootActions menuSceneLoadingBootactions;

        private uint timerID;
        private bool cancelTimer;

        public MenuScene() {
        }

        public override void OnEnter() {
            if(Core.instance.CheckInitialTip()) {
                Core.instance.UpdateTips(UserDataController.instance.GetRandomTipInitial());
            } else {
                Core.instance.UpdateTips(UserDataController.instance.GetRandomTip());
            }

            // When both flags are true or both are false, neither branch loads a scene, so
            // OnSceneLoaded is not reached from here.
            if(AppLauncher.instance.DeveloperMode && !AppLauncher.instance.ReleaseMode) {
                LoadScene("Launcher_Menu", OnUpdateProgressCallback, false);
            } else if(!AppLauncher.instance.DeveloperMode && AppLauncher.instance.ReleaseMode) {
                LoadScene("Menu", OnUpdateProgressCallback, false);
            }
        }

        public override void OnExit() {
            base.OnExit();
        }

        private void OnUpdateProgressCallback(float progress) {
            Core.instance.UpdateProgress(progress);
        }

        protected override void OnSceneLoaded() {
            menuSceneLoadingBootactions = new LoadSceneBootActions();

            // Developer mode takes the quick-test path to the test menu screen.
            if(AppLauncher.instance.DeveloperMode) {
                menuSceneLoadingBootactions.Init("ActionsMenu", OnActionsDoneOldMenuForQuickTest);
            } else {
                menuSceneLoadingBootactions.Init("ActionsMenu", OnActionsDone);
            }
        }

        private void OnActionsDoneOldMenuForQuickTest() {
            menuSceneLoadingBootactions.Destroy();
            menuSceneLoadingBootactions = null;
            Core.instance.FadeOutLoadingScreen(FadeoutCompleteForOldShit, 0f, 0f);
        }

        private void FadeoutCompleteForOldShit() {
            MenuScreen_test m = Core.instance.screens.GetScreen<MenuScreen_test>();
            m.OpenScreen();
        }

        private void OnActionsDone() {
            menuSceneLoadingBootactions.Destroy();
            menuSceneLoadingBootactions = null;
            // The callback reaches this instance through the context passed as the second
            // argument.
            Core.instance.timer.StartTimerId(0.4f,this, (cacheAction) => {
                (cacheAction.context as MenuScene).ContinueLoadingAfterDelay();
            });
        }

        private void ContinueLoadingAfterDelay() {
            ShowNextMissionComplete();
        }

        /// <summary>
        /// Each MissionCompletedScreen receives this method as its close callback, so each close
        /// dequeues the next id. An id with no mission data ends the chain and goes straight to the
        /// missions screen.
        /// </summary>
        public void ShowNextMissionComplete() {
            if(UserDataController.instance.missionsCompletedIds.Count > 0) {
                MissionCompletedScreen nextScreen = Core.instance.screens.GetScreen<MissionCompletedScreen>();
                int id = UserDataController.instance.missionsCompletedIds.Dequeue();
                MissionDataServer m = UserDataController.instance.GetMission(id);
                if(m != null) {
                    Core.instance.FadeOutLoadingScreen();
                    nextScreen.Init(ShowNextMissionComplete, m);
                    nextScreen.OpenScreen();
                } else {
                    OpenMissionsScreen();
                }
            } else {
                OpenMissionsScreen();
            }
        }

        private void OpenMissionsScreen() {
            // Reset before the timer starts, so a flag left from an earlier run cannot suppress
            // this timeout.
            cancelTimer = false;
            timerID = Core.instance.timer.StartTimerId(5 ,this, (cacheAction) => {
                (cacheAction.context as MenuScene).SkipMissionsForTimeout();
            });
            // Races the timer above; both result callbacks stop the timer and set cancelTimer.
            GetUserHelper.instance.GetUser(OnRefreshUserForNewMissions,OnErrorRefreshingMissions);
        }

        private void OnRefreshUserForNewMissions(UserDataPersistence user) {
            Core.instance.timer.StopTimerWithID(timerID);

            // Also covers a timer callback that is already pending: SkipMissionsForTimeout checks
            // this flag and returns.
            cancelTimer = true;
            MPAnalytics.sendEvent("MenuScene", new Dictionary<string, object>() { { "GetUser", "user ok" } });
            UserDataController.instance.userData = user;
            // Persists the session UUID as JSON under GameConstants.SaveUserSession.
            string sessionData = JsonUtility.ToJson(new BackEndManager.SessionData() { Session_UUID = user.sessionUUID });
            Core.instance.saveLoad.Save(sessionData, GameConstants.SaveUserSession);
            Core.instance.FadeOutLoadingScreen();
            MissionsScreen missions = Core.instance.screens.GetScreen<MissionsScreen>();
            MenuScreen menu = Core.instance.screens.GetScreen<MenuScreen>();
            menu.Init();
            missions.Init(menu.OnClosedScreenOnTop);
            missions.OpenScreen();

        }

        /// <summary>
        /// The error path opens the same screens but leaves the stored user data unchanged.
        /// </summary>
        private void OnErrorRefreshingMissions() {
            Core.instance.timer.StopTimerWithID(timerID);
            cancelTimer = true;
            Core.instance.FadeOutLoadingScreen();
            MissionsScreen missions = Core.instance.screens.GetScreen<MissionsScreen>();
            MenuScreen menu = Core.instance.screens.GetScreen<MenuScreen>();
            menu.Init();
            missions.Init(menu.OnClosedScreenOnTop);
            missions.OpenScreen();
        }

        private void SkipMissionsForTimeout() {
            // This timer has fired, so its id is no longer valid.
            timerID = 0;
            if(cancelTimer) {
                return;
            }
            MPAnalytics.sendEvent("SkipMissionsForTimeout", new Dictionary<string, object>() { { "SkipMissionsForTimeout", "no user" } });
            // On timeout the menu opens directly, without the missions screen.
            Core.instance.FadeOutLoadingScreen();
            MenuScreen menu = Core.instance.screens.GetScreen<MenuScreen>();
            menu.Init();
            menu.OpenScreen();
        }
    }
}
