/*
 * Keeps the launch object alive across scene loads, adds a Core object only when none exists yet,
 * then enters the menu scene. Its public fields are settings other code reads through the
 * singleton instance, as Helpers does with TimeMultiplierForAnimations.
 */
using UnityEngine;
using welvalin.core;
using welvalin.util;

/// <summary>
/// The launch scene's object: holds the game's settings, makes the Core and enters the menu scene.
/// </summary>
public class AppLauncher : Singleton<AppLauncher>
{
    [Header("Mode")]
    public bool DeveloperMode = false;
    public bool ReleaseMode = true;
    public bool FastModeGameplay = false;

    [Header("Match rules")]
    public int RoundTimeInSeconds = 30;
    public int TimeperTurnRivalSeconds = 40;
    public float TimeMultiplierForAnimations = 1f;
    public int MaxNumberOfCardsOnHand = 10;
    public int MaxNumberOfCardsOnField = 7;
    public int NumberOfCardsDrawnOnBoutTwo = 2;
    public int NumberOfCardsDrawnOnBoutThree = 1;
    public bool ShowRivalCardsInHand = false;

    [Header("Launch scene popups")]
    public PopupMainInitForErrors popupMainInitErrors;
    public FacebookLoginPopup facebookPopup;

    protected override void Initialize()
    {
        base.Initialize();
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // The check means a Core that already exists is reused rather than joined by a second one.
        if (Core.instance == null)
            new GameObject("Core").AddComponent<Core>();
        Core.instance.EnterNewScene(new MenuScene());
    }
}
