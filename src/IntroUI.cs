/*
 * Plays the pre-match intro: it shows the player's and rival's avatars and names, slides their
 * panels in, drops a versus image, then animates everything out and hides the intro. Show stores
 * the completion callback, fills both sides through SetUserData and SetRivalData, and starts
 * ShowAnimated. The versus tween's completion chains into HideAnimated, whose last tween invokes
 * the stored callback and deactivates the root object. Every duration and delay is multiplied by
 * the global animation time multiplier, so the whole sequence stretches or shrinks together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using welvalin.util;
using welvalin.core;

[System.Serializable]
public class IntroUI
{
    [SerializeField] private GameObject introGO;

    [SerializeField] private GameObject mainBackground;

    [SerializeField] private GameObject userBackground;
    [SerializeField] private GameObject rivalBackground;
    [SerializeField] private GameObject groupComponentUser;
    [SerializeField] private GameObject userAvatar;
    [SerializeField] private GameObject userName;
    [SerializeField] private GameObject userExp;
    [SerializeField] private GameObject userPoints;

    [SerializeField] private GameObject groupComponentRival;
    [SerializeField] private GameObject rivalAvatar;
    [SerializeField] private GameObject rivalName;
    [SerializeField] private GameObject rivalExp;
    [SerializeField] private GameObject rivalPoints;
    [SerializeField] private GameObject imageVersus;

    [Header("Audio")]
    [SerializeField] private AudioClip introGame;

    /// <summary>
    /// This is held from Show until the end of HideAnimated, and cleared after it runs so it fires
    /// once per Show.
    /// </summary>
    private Action OnComplete;

    /// <summary>
    /// avatarPath is loaded from Resources as a Sprite, and name is shown upper-cased.
    /// </summary>
    public class PlayerIntroData
    {
        public string avatarPath;
        public string name;

        public PlayerIntroData(string _avatar, string _name)
        {
            avatarPath = _avatar;
            name = _name;
        }
    }

    public void Show(PlayerIntroData user, PlayerIntroData rival, Action onComplete)
    {
        OnComplete = onComplete;

        //Intro audio
        Singleton<SoundsGamePool>.instance.PlaySound(this.introGame,0);

        SetUserData(user);
        SetRivalData(rival);
        ShowAnimated();
    }
    public void Hide()
    {
        introGO.SetActive(false);
    }

    void SetUserData(PlayerIntroData data)
    {
        userAvatar.GetComponent<Image>().sprite = Resources.Load<Sprite>(data.avatarPath);
        userName.GetComponent<Text>().text = data.name.ToUpper();
    }
    void SetRivalData(PlayerIntroData data)
    {
        rivalAvatar.GetComponent<Image>().sprite = Resources.Load<Sprite>(data.avatarPath);
        rivalName.GetComponent<Text>().text = data.name.ToUpper();

        // Analytics events about the rival are sent only when all three conditions hold: the mode
        // is not ONLINE, at least one of the two trophy changes is nonzero, and the fake-online
        // flag is set.
        if(Singleton<UserDataController>.instance.getGameModeSelected() != E_GameMode.ONLINE)
        {
            if(Singleton<UserDataController>.instance.decreaseTrophiesLoose != 0 || Singleton<UserDataController>.instance.increaseTrophiesWin != 0)
            {
                if(Singleton<UserDataController>.instance.getFakeOnlineGame())
                {
                    MPAnalytics.sendEvent("botGame", new Dictionary<string, object> { { "botNameGameStarted", data.name } });
                    MPAnalytics.ga_sendEventWithValue("botGame", new Dictionary<string, object> { { "botHonorGameStarted", Singleton<UserDataController>.instance.rivalTrophies } });
                }
            }
        }
    }

    void ShowAnimated()
    {
        introGO.SetActive(true);

        float marginX = -180;
        float leftTime = 0.6f;
        float leftDelay = 0.8f;

        float marginX1 = 180;
        float leftTime1 = 0.6f;
        float leftDelay1 = 0.8f;

        float groupTime = 0.6f;
        float groupDelay = 0.5f;

        float versusMoveTime = 0.7f;
        float versusDelay = 1.3f;
        
        // Both backgrounds slide horizontally with a bounce after the 0.8 delay. Only when a slide
        // finishes does its group start moving to Y 0, after a further 0.5, so each group appears
        // once its background has landed.
        userBackground.transform.DOLocalMoveX(marginX, leftTime * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.OutBounce).SetDelay(leftDelay * AppLauncher.instance.TimeMultiplierForAnimations).OnComplete(() =>
        {
            groupComponentUser.transform.DOLocalMoveY(0, groupTime * AppLauncher.instance.TimeMultiplierForAnimations).SetDelay(groupDelay * AppLauncher.instance.TimeMultiplierForAnimations);
        });
        
        rivalBackground.transform.DOLocalMoveX(marginX1, leftTime1 * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.OutBounce).SetDelay(leftDelay1 * AppLauncher.instance.TimeMultiplierForAnimations).OnComplete(() =>
        {
            groupComponentRival.transform.DOLocalMoveY(0, groupTime * AppLauncher.instance.TimeMultiplierForAnimations).SetDelay(groupDelay * AppLauncher.instance.TimeMultiplierForAnimations);
        });

        // With a multiplier of 1, the versus image starts after 1.3 and ends at 2.0. Its start
        // shakes the board camera, and its completion begins the exit sequence.
        imageVersus.transform.DOLocalMoveZ(0f, versusMoveTime * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.OutBounce).SetDelay(versusDelay * AppLauncher.instance.TimeMultiplierForAnimations).OnStart(BoardController.instance.ShakeBoardCam).OnComplete(HideAnimated);
    }

    void HideAnimated()
    {
        // Delays here count from the moment the versus tween ended. With a multiplier of 1, the
        // groups leave at 1.6 and the backgrounds at 1.9, finishing by 2.5. The versus image moves
        // from 2.0 to 3.2, so the callback fires after the other tweens are done. leftTime is used
        // as the 1200-unit vertical distance and groupTime as the duration.
        float moveUpDown = 700f;
        float popTime = 0.6f;
        float popDelay = 1.6f;
        float leftTime = 1200;
        float groupTime = 0.6f;
        float timeNext = 1.9f;
        float marginZ = 2f;

        // The callback is invoked before Hide deactivates the intro. It is then nulled so that a
        // repeated completion cannot call it again.
        imageVersus.transform.DOLocalMoveZ(-800f, 1.2f * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.OutQuart).SetDelay(marginZ * AppLauncher.instance.TimeMultiplierForAnimations).OnComplete(() =>
        {
            if (OnComplete != null)
            {
                OnComplete();
                OnComplete = null;
            }
            Hide();
        });
        groupComponentUser.transform.DOLocalMoveY(-moveUpDown, popTime * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.OutQuart).SetDelay(popDelay * AppLauncher.instance.TimeMultiplierForAnimations);
        groupComponentRival.transform.DOLocalMoveY(moveUpDown, popTime * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.OutQuart).SetDelay(popDelay * AppLauncher.instance.TimeMultiplierForAnimations);

        userBackground.transform.DOLocalMoveY(-leftTime, groupTime * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.OutQuart).SetDelay(timeNext * AppLauncher.instance.TimeMultiplierForAnimations);
        rivalBackground.transform.DOLocalMoveY(leftTime, groupTime * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.OutQuart).SetDelay(timeNext * AppLauncher.instance.TimeMultiplierForAnimations);
    }
}
