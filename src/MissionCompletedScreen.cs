/*
 * Plays the reward animation for a completed mission, and Init must run before the screen opens.
 * Init stores the close callback, stops the music and records the pack, gold and dust counters. It
 * resets the animated blocks and then calls Configure, which picks the reward type and fills the
 * texts. It then calls AnimateContent, a nested DOTween chain that ends with either a continue
 * button or a pulsing hand pointer. The buttons return through the stored callback or open the
 * pack-opening or store screen after refreshing user data. BackToMissionScreenFromFIrstPackOpen
 * later runs the stored callback directly.
 */
using System;
using DG.Tweening;
using welvalin.core;
using welvalin.ui;
using welvalin.util;
using obsaren.API;
using obsaren.UI;
using UnityEngine;
using UnityEngine.UI;


public class MissionCompletedScreen : ScreenBase
{
    [SerializeField] MissionItemUI missionButton;
    [SerializeField] Text descriptionTxt;
    [SerializeField] GameObject continueButtonGO;

    [SerializeField] GameObject crashAnimationBottom;
    [SerializeField] GameObject BlockMissionCompleted;
    [SerializeField] GameObject rewardingBlockCompleted;
    [SerializeField] GameObject rewardingBlockGold;
    [SerializeField] GameObject rewardingBlockELO;
    [SerializeField] GameObject rewardingFinishBlock;
    [SerializeField] GameObject handPointer;
    [SerializeField] GameObject handPointerPack;
    [SerializeField] GameObject handPointerGold;
    [SerializeField] GameObject LightParticles;
    [SerializeField] GameObject TitleParticles;


    [SerializeField] Text counterNumberPacks;
    [SerializeField] Text counterNumberGold;
    [SerializeField] Text counterNumberDust;
    /// <summary>
    /// Points to whichever counter the reward updates: the packs counter for cards or packs, the
    /// gold counter for gold. The animation swaps its text from the starting value to the final
    /// one.
    /// </summary>
    Text updateCounterReward;
    
    [SerializeField] Text rewardBlockBig;
    [SerializeField] Image rewardIconBlockBig;

    [SerializeField] float delayAnimationTime;
    [SerializeField] float animationTime;


    

    uint timerID;

    /// <summary>
    /// Starting and final values shown by the counter animation; isGold chooses between the pack
    /// pair and the gold pair.
    /// </summary>
    int timeStamp;

    Vector3 initPositionBlock;

    MissionDataServer missionTmp;
    MissionDataServer nextMission;
    String rewardInfoPack;
    int countPacksReward;
    int countPacksRewardFinished;
    int resultGold;
    int resultGoldFinish;
    bool isGold;

    [Header("Audio")]
    [SerializeField] AudioClip misionCompletada;
    [SerializeField] AudioClip buttonActionTrue;

    /// <summary>
    /// Kept apart from OnScreenCloseDone because the button handlers clear or replace that field,
    /// and this copy lets the original callback be restored.
    /// </summary>
    Action onCloseScreenCallback;

    public void Init(Action onCloseCallback, MissionDataServer missiontmp)
    {
        OnScreenCloseDone = onCloseCallback;
        onCloseScreenCallback = onCloseCallback;
        SoundsGamePool.instance.stopMusic();
        missionTmp = missiontmp;
        // The counter shows one pack fewer before the animation and the full count after. For
        // example, 3 pending packs show 2, then 3. With 0 pending, the start value clamps from -1
        // to 0 and the final value is raised to 1.
        countPacksRewardFinished = UserDataController.instance.userData.pendingPacks.Count;
        countPacksReward = UserDataController.instance.userData.pendingPacks.Count-1;
        counterNumberDust.text = UserDataController.instance.userData.dust.ToString();
       
        if (countPacksReward < 0)
        {
            countPacksReward = 0;
        }
        if (countPacksRewardFinished == 0)
        {
            countPacksRewardFinished += 1;
        }
        counterNumberPacks.text = countPacksReward.ToString();
        initPositionBlock = BlockMissionCompleted.transform.position;
      


        // Hides and zero-scales the blocks before Configure and AnimateContent, so the animation
        // starts from an invisible state.
        initStateContent();

        navigation.SelectFirstItem();

        // The mission's description key is looked up under the "Missions/" localization category.
        descriptionTxt.text = I2.Loc.ScriptLocalization.Get("Missions/" + missionTmp.I2Description);

        MPAnalytics.sendEvent("MissionCompleteAnimationStart");
        MPAnalytics.sendEvent("MissionCompleted", new System.Collections.Generic.Dictionary<string, object>{
                 {"AnimationStarted", descriptionTxt.text},
             });
        Debug.Log("mission completed init called");

        Configure(missionTmp);
        AnimateContent();

        Debug.Log("mission completed finished init called");

        // Music is started through a zero-delay timer instead of inline; the callback casts the
        // timer context back to this screen to call startMusic.
        Core.instance.timer.StartTimer(0, this, (cacheAction) =>
        {
            (cacheAction.context as MissionCompletedScreen).startMusic();
        });



        
    }

    void startMusic()
    {

        SoundsGamePool.instance.PlaySubmenu2(0.3f);
    }

    public override void Destroy()
    {

        base.Destroy();
    }

    /// <summary>
    /// Reward priority is cards, then packs, then gold; only the first branch with a positive
    /// amount runs. If none matches, cantidad stays empty and rewardType stays Packs.
    /// </summary>
    private void Configure(MissionDataServer mission)
    {
        RewardType rewardType = RewardType.Packs;
        string cantidad = string.Empty;

        if (mission.Cards.Count>0)
        {

            rewardIconBlockBig.sprite = Resources.Load<Sprite>("UI/Missions/icon-cards");
            rewardType = RewardType.Cards;
            cantidad = mission.Cards.Count.ToString();


            rewardInfoPack = I2.Loc.ScriptLocalization.Get("Missions/LabelCards").ToUpper();
            // A count of exactly 1 switches to the singular label, for example "+1 CARD" instead
            // of "+1 CARDS".
            if (cantidad == "1")
            {
                rewardInfoPack = I2.Loc.ScriptLocalization.Get("Missions/LabelCard").ToUpper();
            }


            rewardingBlockGold.SetActive(false);

            rewardBlockBig.text = "+"+cantidad + " " + rewardInfoPack;
            
            updateCounterReward = counterNumberPacks;
           




            updateCounterReward.text = countPacksReward.ToString();



        }
        else if (mission.Packs > 0)
        {
            rewardIconBlockBig.sprite = Resources.Load<Sprite>("UI/Missions/icon-packs-" + mission.PackType.ToString());
            rewardType = RewardType.Packs;
            cantidad = mission.Packs.ToString();
            var cantidadAnalytics = mission.Packs;

            


            rewardInfoPack = I2.Loc.ScriptLocalization.Get("Missions/LabelPacks").ToUpper();
            if (cantidad == "1")
            {
                rewardInfoPack = I2.Loc.ScriptLocalization.Get("Missions/LabelPack").ToUpper();
            }

            rewardBlockBig.text = "+" + cantidad + " " + rewardInfoPack;
            rewardingBlockGold.SetActive(false);

            rewardBlockBig.text = "+" + cantidad + " " + rewardInfoPack;

            updateCounterReward = counterNumberPacks;
            updateCounterReward.text = countPacksReward.ToString();

            MPAnalytics.ga_ResourceFlow(GameAnalyticsSDK.GAResourceFlowType.Source, "packs", cantidadAnalytics, "completeMission", mission.I2Name);

            
        }
        else if (mission.Gold > 0)
        {
            rewardIconBlockBig.sprite = Resources.Load<Sprite>("UI/Missions/icon-gold");
            rewardType = RewardType.Gold;
            // The "n0" format adds group separators with no decimals, so 1500 becomes "+1,500"
            // under a culture that groups with commas.
            cantidad = "+" + string.Format("{0:n0}", mission.Gold);

            var cantidadAnalytics = mission.Gold;

            // Example: 200 gold with a 50 gold reward makes the counter start at 200 and end at
            // 250.
            resultGold = UserDataController.instance.userData.gold ;

            resultGoldFinish = UserDataController.instance.userData.gold + mission.Gold;

            rewardingBlockELO.SetActive(false);
            rewardBlockBig.text = cantidad;

            updateCounterReward = counterNumberGold;
            updateCounterReward.text = resultGold.ToString();
            isGold = true;

           MPAnalytics.ga_ResourceFlow(GameAnalyticsSDK.GAResourceFlowType.Source, "gold", cantidadAnalytics, "completeMission", mission.I2Name);

        }
            

        mission.I2Description = mission.I2Description;
        
        // EnableControls is handed to the mission item as a callback, so input can return once the
        // item has finished its own animation.
        missionButton.ConfigureMission(mission.I2Description, cantidad, rewardType, mission.PackType, mission.Target, mission.Progression, mission.ProgressionPrev, true, delayAnimationTime, animationTime, true, EnableControls);
        missionButton.SetMissionCompleted();
        var param = new System.Collections.Generic.Dictionary<string, object>();
        param.Add("mission_name", missionTmp.I2Name);
        MPAnalytics.sendEvent("MissionCompleteAnimationEnd", param);
    }

    protected override void OnOpening()
    {
        base.OnOpening();
        continueButtonGO.SetActive(false);
    }

    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
    }

    /// <summary>
    /// The base close is deferred by 0.3 seconds through the timer, and only while the screen is
    /// still open. Otherwise the base close handler is not called here.
    /// </summary>
    protected override void OnCloseFinished()
    {

        if (isOpen)
        {
            DisableControls();
            Core.instance.timer.StartTimer(0.3f, this, (cacheAction) =>
            {
                (cacheAction.context as MissionCompletedScreen).CloseWithDelay();
            });
        }
    }

   void CloseWithDelay()
    {
        base.OnCloseFinished();
    }

    void initStateContent()
    {
        // A zero-duration fade and scale set the starting alpha and size immediately.
        BlockMissionCompleted.GetComponent<CanvasGroup>().DOFade(0, 0);

        BlockMissionCompleted.GetComponent<RectTransform>().DOScale(Vector3.zero, 0);

        continueButtonGO.SetActive(false);
        handPointer.SetActive(false);
        handPointerPack.SetActive(false);
        handPointerGold.SetActive(false);
    }
    /// <summary>
    /// Timeline: particles start at once and crash particles after 0.89 s. The mission block fades
    /// in, then scales up after 0.8 s. The reward block then fades in, grows, slides left and gives
    /// way to the finish block. The icon flies right and shrinks, and the counter shrinks, switches
    /// to its final value and grows back. Finally the continue button or a hand pointer appears.
    /// </summary>
    void AnimateContent()
    {
        TitleParticles.SetActive(true);
        LightParticles.SetActive(true);

        SoundsGamePool.instance.PlaySound(misionCompletada);


        Core.instance.timer.StartTimer(0.89f, this, (cacheAction) =>
        {
            (cacheAction.context as MissionCompletedScreen).playAnimationCrash();
        });

   

        continueButtonGO.GetComponent<CanvasGroup>().DOFade(0, 0);

        // Zero-duration fades hide both blocks at once; their completion callbacks activate them
        // while transparent, and the reward block also starts at half scale.
        rewardingBlockCompleted.GetComponent<CanvasGroup>().DOFade(0, 0).OnComplete(() =>
        {
            rewardingBlockCompleted.SetActive(true);
            rewardingBlockCompleted.GetComponent<RectTransform>().DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0);
        });

        rewardingFinishBlock.GetComponent<CanvasGroup>().DOFade(0, 0).OnComplete(() =>
        {
            rewardingFinishBlock.SetActive(true);
        });

        BlockMissionCompleted.GetComponent<CanvasGroup>().DOFade(1, 0.2f);

        BlockMissionCompleted.GetComponent<RectTransform>().DOScale(Vector3.one, 0.2f).SetDelay(0.8f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            rewardingBlockCompleted.GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetDelay(1).OnStart(() =>
            {
                rewardingBlockCompleted.SetActive(true);
            });
            rewardingBlockCompleted.GetComponent<RectTransform>().DOScale(Vector3.one, 0.3f).SetDelay(1.5f);

            BlockMissionCompleted.GetComponent<CanvasGroup>().DOFade(0, 0.3f).SetDelay(1.5f).OnComplete(() =>
            {
                // Target X is the reward block's current position.x minus 350; the finish block's
                // fade and the counter swap start only after this slide completes.
                rewardingBlockCompleted.GetComponent<RectTransform>().DOLocalMoveX((rewardingBlockCompleted.transform.position.x - 350), 0.8f).SetDelay(0.1f).SetEase(Ease.OutExpo).OnComplete(() =>
                {

                    rewardingFinishBlock.GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetDelay(0.2f).OnStart(() =>
                    {
                        rewardingFinishBlock.SetActive(true);
                    }).OnComplete(() =>
                    {
                        (rewardIconBlockBig).gameObject.GetComponent<RectTransform>().DOLocalMoveX(((rewardIconBlockBig).transform.position.x + 400), 0.8f).SetDelay(0.1f).SetEase(Ease.InBack).OnStart(() =>
                        {

                            (rewardIconBlockBig).gameObject.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.4f).SetDelay(0.2f).SetEase(Ease.InBack);
                        }).OnComplete(() =>
                        {
                            rewardingBlockCompleted.gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.2f);

                        });
                    });

                    (updateCounterReward).gameObject.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.2f).SetDelay(1).OnComplete(() =>
                    {
                        // Runs while the counter is scaled to zero, so the jump to the final value
                        // is hidden.
                        if (isGold)
                        {
                            updateCounterReward.text = resultGoldFinish.ToString();
                        }
                        else
                        {
                            updateCounterReward.text = countPacksRewardFinished.ToString();
                        }


                        (updateCounterReward).gameObject.GetComponent<RectTransform>().DOScale(Vector3.one, 0.2f).SetDelay(0.5f).OnComplete(() =>
                        {
                            if (isGold)
                            {

                                // Onboarding state 1 shows the continue button and the general
                                // pointer. Any other value pulses the pointer for the gold button
                                // instead, with no continue button. SetLoops(-1) with Yoyo makes
                                // the pulse repeat without end.
                                if (UserDataController.instance.userData.onboardingStore == 1)
                                {
                                    continueButtonGO.SetActive(true);

                                    continueButtonGO.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
                                    handPointer.transform.DOScale(0.8f, 0.4f).SetDelay(1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuart).OnStart(() =>
                                    {
                                        handPointer.SetActive(true);
                                    });
                                }
                                else
                                {
                                    handPointerGold.transform.DOScale(0.8f, 0.4f).SetDelay(2).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuart).OnStart(() =>
                                    {
                                        handPointerGold.SetActive(true);
                                    });


                                }
                            }
                            else
                            {
                                // Same choice as the gold branch, using the pack onboarding flag
                                // and the pack pointer.
                                if (UserDataController.instance.userData.onboardingPack == 1)
                                {
                                    continueButtonGO.SetActive(true);

                                    continueButtonGO.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
                                    handPointer.transform.DOScale(0.8f, 0.4f).SetDelay(1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuart).OnStart(() =>
                                    {
                                        handPointer.SetActive(true);
                                    });

                                }
                                else
                                {
                                    handPointerPack.transform.DOScale(0.8f, 0.4f).SetDelay(2).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuart).OnStart(() =>
                                    {
                                        handPointerPack.SetActive(true);
                                    });


                                }
                            }



                        });
                    });

                });

            });

        });
    }

    void playAnimationCrash()
    {
        // Plays the particle system on the crash object, started from AnimateContent's 0.89 s
        // timer.
        crashAnimationBottom.GetComponent<ParticleSystem>().Play();
    }

    public override void EnableControls()
    {
        base.EnableControls();
    }

    public override void DisableControls()
    {
        base.DisableControls();
    }

    void BtnNext()
    {
        SoundsGamePool.instance.PlaySound(buttonActionTrue);
        DisableControls();

        //back to menu from missionscreen
        OnScreenCloseDone = onCloseScreenCallback;
        CloseScreen();

    }


    void BtnOnPackButtonPressed()
    {
        DisableControls();
        // Refreshes the user before opening the pack screen. On success the stored close callback
        // is cleared, so closing this screen does not also return to the caller. On failure the
        // original callback is restored and the screen simply closes.
        Singleton<GetUserHelper>.instance.GetUser((user) =>
        {
            UserDataController.instance.userData = user;
            var screen = Core.instance.screens.GetScreen<PackOpenScreen>();
            screen.Init(BackToMissionScreenFromFIrstPackOpen, true);
            screen.OpenScreen();
            screen.LaunchScreenAnimation();
            LightParticles.SetActive(false);
            TitleParticles.SetActive(false);
            OnScreenCloseDone = null;
            CloseScreen();



        }, () =>
        {

            //try to go back to missionscreen

            LightParticles.SetActive(false);
            TitleParticles.SetActive(false);
            OnScreenCloseDone = onCloseScreenCallback;
            CloseScreen();
        });


    }

    void BtnOnGoldButtonPressed()
    {
        DisableControls();


        // Same flow as the pack button, but opens the store with the same return handler.
        Singleton<GetUserHelper>.instance.GetUser((user) =>
        {
            UserDataController.instance.userData = user;
            var screen = Core.instance.screens.GetScreen<StoreScreen>();

            screen.Init(BackToMissionScreenFromFIrstPackOpen);
            screen.OpenScreen();

            OnScreenCloseDone = null;
            CloseScreen();



        }, () =>
        {

            //try to go back to missionscreen

            OnScreenCloseDone = onCloseScreenCallback;
            CloseScreen();
        });






    }
   

    /// <summary>
    /// Called when the pack or store screen finishes. It closes this screen, then runs the saved
    /// caller callback directly. It clears both callback fields afterwards, so the callback runs at
    /// most once per Init.
    /// </summary>
    public void BackToMissionScreenFromFIrstPackOpen()
    {
        Debug.Log("back from pack opened and now directly to menu scene via callback");


        DisableControls();

        //remove all callbacks, go to menumain
        CloseScreen();


        OnScreenCloseDone = onCloseScreenCallback;
        if (OnScreenCloseDone != null)
        {
           
            OnScreenCloseDone();
        }

        OnScreenCloseDone = null;
        onCloseScreenCallback = null;
    }
}
