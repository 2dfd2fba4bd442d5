/*
 * A persistent MonoBehaviour that builds the timer, sound and save objects in Awake and exposes
 * itself through the static instance. Update drives the timers once per frame. EnterNewScene calls
 * OnExit on the previous scene, then OnEnter on the new one. The loading screen is a CanvasGroup
 * faded with DOTween: a fade-in activates it before the alpha rises, and a fade-out deactivates it
 * only after the alpha reaches zero.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using welvalin.audio;
using welvalin.ui;
using welvalin.util;

namespace welvalin.core
{
    /// <summary>
    /// The game's core, kept across scenes: timers updated every frame, the current scene's screens,
    /// sound, save files, and the loading screen shown between scenes. Like any static reference, instance
    /// outlives the object: it compares equal to null once destroyed, and what it held stays readable.
    /// </summary>
    public class Core : MonoBehaviour
    {
        public static Core instance { get; private set; }

        public TimerController timer { get; private set; }
        public ScreensController screens { get; set; }
        public SoundManager sound { get; private set; }
        public SaveLoad saveLoad { get; private set; }

        [Header("Loading screen")]
        [SerializeField]
        private CanvasGroup loadingScreen;
        [SerializeField]
        private Text loadingText;
        [SerializeField]
        private Text tipsText;
        [SerializeField]
        private Slider progressBar;
        [SerializeField]
        private float defaultFadeTime = 0.5f;
        [SerializeField]
        private int numberOfTimers = 64;

        private Scene currentScene;
        private bool initialTipShown;

        private void Awake()
        {
            // Each Awake overwrites instance, so a second Core replaces the first here instead of
            // being destroyed.
            instance = this;
            DontDestroyOnLoad(gameObject);
            timer = new TimerController();
            // Awake runs before the first Update, so the timers exist by the time Update calls
            // UpdateTimers.
            timer.InitTimerManager(numberOfTimers);
            timer.isActive = true;
            sound = new SoundManager();
            saveLoad = new SaveLoad();
        }

        private void Update()
        {
            timer.UpdateTimers();
        }

        public void EnterNewScene(Scene scene)
        {
            // The first scene entered has no predecessor. Passing the same scene twice in a row
            // calls its OnExit and then its OnEnter again.
            if (currentScene != null)
                currentScene.OnExit();
            currentScene = scene;
            currentScene.OnEnter();
        }

        /// <summary>
        /// True the first time only, so the first loading screen shows the initial tips.
        /// </summary>
        public bool CheckInitialTip()
        {
            if (initialTipShown)
                return false;
            initialTipShown = true;
            return true;
        }

        public void UpdateTips(string tip)
        {
            tipsText.text = tip;
        }

        public void UpdateProgress(float progress)
        {
            progressBar.value = progress;
        }

        public void ShowLoadingScreen(string text, System.Action onShown)
        {
            loadingText.text = text;
            progressBar.value = 0;
            loadingScreen.gameObject.SetActive(true);
            // No running fade is killed here. A fade-out still under way goes on, and its
            // OnComplete can hide the screen again.
            loadingScreen.alpha = 1;
            if (onShown != null)
                onShown();
        }

        public void FadeInLoadingScreen(string text, System.Action onFaded, float fadeTime = -1, float delay = 0)
        {
            loadingText.text = text;
            progressBar.value = 0;
            loadingScreen.gameObject.SetActive(true);
            // A negative fadeTime, which is the default, selects defaultFadeTime. The fade starts
            // from the current alpha, so a screen already at 1 shows no change, yet onFaded still
            // waits the full time.
            loadingScreen.DOFade(1, fadeTime < 0 ? defaultFadeTime : fadeTime).SetDelay(delay).OnComplete(() =>
            {
                if (onFaded != null)
                    onFaded();
            });
        }

        public void FadeOutLoadingScreen()
        {
            FadeOutLoadingScreen(null, defaultFadeTime, 0);
        }

        public void FadeOutLoadingScreen(System.Action onFaded, float fadeTime, float delay)
        {
            loadingScreen.DOFade(0, fadeTime).SetDelay(delay).OnComplete(() =>
            {
                // The object is deactivated only after the fade, so the screen stays visible until
                // the alpha reaches zero.
                loadingScreen.gameObject.SetActive(false);
                if (onFaded != null)
                    onFaded();
            });
        }
    }
}
