/*
 * Shows up to three cross marks over boss icons according to the player's saved onboarding phase.
 * Awake reads the phase and hides all three crosses at zero scale. Start then does one of two
 * things. If the phase is above 5, it hides the block. For phases 2 to 4, it shows the earlier
 * crosses at full size with no animation and grows the newest cross in after a delay with an
 * elastic ease.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using welvalin.core;
using welvalin.util;
using welvalin.io;
using welvalin.navigation;

public class ControlBossesIconsOnboarding : MonoBehaviour 
{
    public GameObject block;
    public GameObject cross1;
    public GameObject cross2;
    public GameObject cross3;

    private void Awake() 
    {
        Debug.Log("Awake control bosses");
        // The phase is read in Awake so that Start, which Unity runs later, already has it.
        stepOnboarding = Singleton<UserDataController>.instance.userData.onboardingTutorialPhase;
        cross1.SetActive(false);
        cross2.SetActive(false);
        cross3.SetActive(false);
        // Zero-duration tweens set the scale to zero, so the later DOScale to Vector3.one grows
        // each cross from nothing.
        cross1.transform.DOScale(Vector3.zero, 0);
        cross2.transform.DOScale(Vector3.zero, 0);
        cross3.transform.DOScale(Vector3.zero, 0);
    }

    int stepOnboarding;
    /// <summary>
    /// Delay in seconds before the newest cross starts to grow; moveDuration is how long that
    /// growth lasts.
    /// </summary>
    float moveTime = 4f;
    float moveDuration = 0.3f;
    DG.Tweening.Ease moveEase = Ease.OutElastic;
    
	private void Start() 
    {
        Debug.Log(">> Check onboarding step bosses: " + stepOnboarding + string.Empty);
        // Example: phase 3 keeps the block active, shows cross1 at full size and pops cross2 in
        // after 4 seconds. Phases 5 and below, other than 2 to 4, match no branch, so all crosses
        // stay hidden.
        if (stepOnboarding > 5) 
        {
            block.SetActive(false);
        }
        else
        {
            if (stepOnboarding == 2)
            {
                cross1.SetActive(true);
                cross1.transform.DOScale(Vector3.one, moveDuration).SetDelay(moveTime).SetEase(moveEase);
            }
            if (stepOnboarding == 3)
            {
                cross1.SetActive(true);
                cross1.transform.DOScale(Vector3.one, 0);
                cross2.SetActive(true);
                cross2.transform.DOScale(Vector3.one, moveDuration).SetDelay(moveTime).SetEase(moveEase);
            }
            if (stepOnboarding == 4)
            {
                cross1.SetActive(true);
                cross1.transform.DOScale(Vector3.one, 0);
                cross2.SetActive(true);
                cross2.transform.DOScale(Vector3.one, 0);
                cross3.SetActive(true);
                cross3.transform.DOScale(Vector3.one, moveDuration).SetDelay(moveTime).SetEase(moveEase);
            }
        }
    }
}
