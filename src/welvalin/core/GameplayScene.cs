/*
 * Gameplay scene state. On enter it shows a random tip and loads the 4:3 or 16:9 gameplay scene,
 * passing load progress to Core. Once the scene is loaded it runs the ActionsGameplay boot
 * actions, then destroys them, fades out the loading screen and starts the board intro.
 */
using welvalin.util;

namespace welvalin.core
{
    public class GameplayScene : Scene
    {
        private LoadSceneBootActions gameSceneLoadingBoot;

        public GameplayScene()
        {

        }

        public override void OnEnter()
        {
            Core.instance.UpdateTips(UserDataController.instance.GetRandomTip());
            LoadScene(UserDataController.instance.gameModeIs4_3 ? "Gameplay4_3" : "Gameplay16_9", OnUpdateProgressCallback, false);
        }

        private void OnUpdateProgressCallback(float progress)
        {
            Core.instance.UpdateProgress(progress);
        }

        protected override void OnSceneLoaded()
        {
            gameSceneLoadingBoot = new LoadSceneBootActions();
            gameSceneLoadingBoot.Init("ActionsGameplay", OnActionsDone);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        private void OnActionsDone()
        {
            gameSceneLoadingBoot.Destroy();
            // Cleared after Destroy so the finished boot actions are not reused.
            gameSceneLoadingBoot = null;
            Core.instance.FadeOutLoadingScreen();

            BoardController.instance.InitGameIntro();
        }

    }
}
