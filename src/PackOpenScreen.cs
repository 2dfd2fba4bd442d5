/*
 * Runs the animated pack-opening screen, from the intro sequence through dragging a pack onto a
 * socket to revealing and accepting its cards. Init reads the user's pending packs and asks the
 * backend for the card list of the first pack of each type. Opening the screen starts a chain of
 * DOTween callbacks: the energy bar fills, the doors close, and dragging is then enabled. A drop
 * on the socket snaps and shakes the pack, then PackAnimatorController reveals the cards.
 * SetPackAsOpened reports the pack to the backend, and its response reloads the pending packs. The
 * flags dragInteractionEnabled, hasCardIDs, packDragAccepted and isPackInOpenAnimation decide
 * which drag events are acted on.
 */
using DG.Tweening;
using welvalin.ui;
using welvalin.util;
using I2.Loc;
using obsaren.API;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngineInternal;
using static BackEndManager;

/// <summary>
/// Screen built on ScreenBase. Much of its flow runs inside tween OnComplete callbacks and
/// coroutines, so the order of steps is set by timings and completions rather than by direct calls.
/// </summary>
public class PackOpenScreen : ScreenBase
{
    public Camera cam;
    public GameObject BackMenuBtn;
    public GameObject DraghandTutorialForDummis;

    public RectTransform SmokeGroup;
    public RectTransform SmokeRight;
    public RectTransform SmokeTopLeft;
    public RectTransform SmokeBottomLeft;
    
    public RectTransform CloudLeft;
    public RectTransform CloudRight;
    
    public RectTransform LeftDoor;
    public RectTransform RightDoor;
    
    public GameObject DoorsLight;
    public GameObject BackgroundLights;
    public GameObject SocketLights;
    public GameObject SocketRimLight;
    
    public RectTransform ProgressBar;
    public Text ProgressBarPercent;
    
    public GameObject BtnCardsAcceptGo;
    public GameObject BackgroundCards;

    public GameObject DraggablePack;
    public Text NumberOfPackTextVanilla;
    public Text NumberOfPackTextOutcast;
    public GameObject PackOpenSystem;

    public GameObject PacksLeftPanel;

    public E_GameExpansions currentExpansion;

    /// <summary>
    /// While true, Update copies the progress bar's vertical scale into the percent text on every
    /// frame.
    /// </summary>
    private bool energyBarFilling;
    private int energyPercent;
    /// <summary>
    /// Counts how many of the two snap tweens (move and scale) have finished. The shake starts only
    /// after both have called back.
    /// </summary>
    private int snapSteps;

    [Header("Audio")]
    [SerializeField]
    private AudioClip ConfirmPack;
    [SerializeField]
    private AudioClip buttonActionTrue;
    [SerializeField]
    private AudioClip openDoors;
    [SerializeField]
    private AudioClip buttonActionFalse;
    [SerializeField]
    private AudioClip DragPack;
    [SerializeField]
    private AudioClip ProgressBarSound;

    public Light light;

    public GameObject packToOpen;
    public Image chipSocketImg;
    public Image rimSocketImg;

    public Mesh CardPack_vanilla_mesh;
    public Mesh CardPack_outcasters_mesh;
    public Texture CardPack_vanilla_texture;
    public Texture CardPack_outcasters_texture;

    Vector3 beginDragPos = Vector3.zero;
    /// <summary>
    /// Return position after a failed drop. SetCurrentPackExpansion replaces it with a different
    /// value for each expansion.
    /// </summary>
    Vector3 dragablePackInitPosition = new Vector3(-456f, 81f, -88f);
    Vector3 dragablePackInitScale = new Vector3(-400f, -400f, -400f);
    Vector3 dragablePackInitRotation = new Vector3(0f, -180f, -180f);
    Vector3 dragablePackSocketSnapPosition = new Vector3(111f, 0f, -88f);
    Vector3 dragablePackSocketSnapScale = new Vector3(-670f, -670f, -670f);

    

    /// <summary>
    /// Also sets the length of each of the three background-light fade steps, which take a quarter
    /// of it each, e.g. 1.2 / 4 = 0.3 s.
    /// </summary>
    float energyBarFillTime = 1.2f;
    /// <summary>
    /// Reused as the shake length, the door-close and light-fade length, and the smoke travel time.
    /// Half of it (0.65 s) is the smoke start delay in MoveSocketSmoke.
    /// </summary>
    float doorsOpenTime = 1.3f;

    Vector3 smokeRightInitPos = new Vector3(69f, 10f, 0f);
    Vector3 smokeTopLeftInitPos = new Vector3(-81f, 77f, 0f);
    Vector3 smokeBottomLeftInitPos = new Vector3(-106f, -90f, 0f);

    Vector3 smokeRightFinalPos = new Vector3(210f, 9f, 0f);
    Vector3 smokeTopLeftFnalPos = new Vector3(-208f, 218f, 0f);
    Vector3 smokeBottomLeftFinalPos = new Vector3(-224f, -245f, 0f);

    /// <summary>
    /// Only the x components of the door positions are tweened. The full vectors are assigned
    /// directly in Init and OnCloseFinished.
    /// </summary>
    Vector3 leftDoorInitPos = new Vector3(-231.6f, -3.0517f);
    Vector3 leftDoorOpenedPos = new Vector3(-580.9f, -3.0517f);

    Vector3 rightDoorInitPos = new Vector3(29f, 0);
    Vector3 rightDoorOpenedPos = new Vector3(336.2f, 0);

    /// <summary>
    /// Id of the first pending pack of each type. 0 means none, and SetPackAsOpened reports to the
    /// backend only when the id is above 0.
    /// </summary>
    int currentPackIDvanilla;
    int currentPackIDoutcast;

    /// <summary>
    /// Filled from backend card responses and handed to FillCardsIntoPack when a drag ends.
    /// </summary>
    List<CardDataServer> packCardsListVanilla = new List<CardDataServer>();
    List<CardDataServer> packCardsListOutcast = new List<CardDataServer>();

    /// <summary>
    /// Cleared when a fetch starts and set when a valid card response arrives. Both expansions
    /// share it, so a successful response for either one sets it.
    /// </summary>
    bool hasCardIDs = false;
    /// <summary>
    /// Gates drag begin and expansion changes. It is switched off for the length of a drag and
    /// while backend requests are pending.
    /// </summary>
    bool dragInteractionEnabled = false;
    /// <summary>
    /// Set only by an accepted drag begin, and read and cleared by the drag end handler.
    /// </summary>
    bool packDragAccepted = false;

    float fastShakeTime = 0.5f;
    float shortDelayTime = 0.35f;
    float longShakeTime = 1.2f;

    /// <summary>
    /// True from a socket drop until the cards are accepted. While it is set, drags are ignored and
    /// ResetDragablePack leaves the controls alone.
    /// </summary>
    bool isPackInOpenAnimation = false;
    /// <summary>
    /// Points at the user data's pending pack list, which holds one entry per PackType (1 or 2).
    /// </summary>
    List<GetPendingPacksResponse> packsLeft = new List<GetPendingPacksResponse>();


    /// <summary>
    /// When set, accepting the cards also runs the back-button path, so only one pack is opened per
    /// visit.
    /// </summary>
    bool fromShortcut = false;
    int zcounter;

    int vanillaPacksCount;
    int outcastPacksCount;

    /// <summary>
    /// Packs left for the selected expansion. Drag begin, dragging and drag end all require it to
    /// be above 0.
    /// </summary>
    int packsCounter;
    /// <summary>
    /// Resource paths for the socket sprites. ChangeSocketAnimated appends an expansion suffix to
    /// both.
    /// </summary>
    string I2chipSocketRoute = "UI/PackOpen/0_circuitos_base";
    string I2rimLightRoute = "UI/PackOpen/lightsOnDrag";

    private void Update()
    {
        // Turns a scale of 0..1 into a whole percent by truncating, e.g. 0.457 becomes 45, shown
        // as "45%".
        if (energyBarFilling)
        {
            ProgressBarPercent.text = ((int)(ProgressBar.localScale.y * 100)).ToString() + "%";
        }
    }

    /// <summary>
    /// Handler for accepting the revealed cards. It fades and disables the card backdrop, clears
    /// the animated pack objects, slides the packs panel in and unlocks the back button, so the
    /// next pack can be dragged.
    /// </summary>
    void BtnCardsAccept()
    {
        MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
        {
            { "PackAction", "CardsAccepted"}
        });

        Singleton<SoundsGamePool>.instance.PlaySound(buttonActionTrue);

        // Clearing this before anything else lets later drags and ResetDragablePack run normally
        // again.
        isPackInOpenAnimation = false;
        dragInteractionEnabled = false;

        BackgroundCards.GetComponent<CanvasGroup>().DOFade(0f, 0.5f);
        BackgroundCards.GetComponent<Image>().raycastTarget = false;

        BtnCardsAcceptGo.SetActive(false);

        PackOpenSystem.GetComponent<PackAnimatorController>().ResetPackObjects();

        PacksLeftPanel.transform.DOLocalMoveX(-667, 0.5f).SetEase(Ease.InOutCubic);

        BackMenuBtn.GetComponent<Button>().interactable = true;

        if (fromShortcut)
            BtnBackMenu();

        // Drag is re-enabled last, so the final state is enabled even though it was turned off a
        // few lines earlier.
        dragInteractionEnabled = true;
    }

    /// <summary>
    /// Prepares the screen before it opens. It stores the close callback and whether the screen was
    /// opened from a shortcut, puts the doors and smoke in their starting state, hides the pack
    /// objects, and loads the pending packs.
    /// </summary>
    public void Init(Action OnClose, bool shortCut = false)
    {
        int packsToOpen = Singleton<UserDataController>.instance.userData.pendingPacks.Count;

        // The doors start open. The intro sequence closes them after the energy bar fills.
        LeftDoor.localPosition = leftDoorOpenedPos;
        RightDoor.localPosition = rightDoorOpenedPos;

        SmokeGroup.GetComponent<CanvasGroup>().alpha = 0.3f;

        SocketRimLight.GetComponent<CanvasGroup>().DOFade(0.5f, 0.75f);
        PackOpenSystem.GetComponent<PackAnimatorController>().ResetPackObjects();

        MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
        {
            { "OpenedScreen", packsToOpen}
        });

        OnScreenCloseDone = OnClose;

        fromShortcut = shortCut;

        PackOpenSystem.SetActive(false);
        DraggablePack.SetActive(false);

        BtnCardsAcceptGo.SetActive(false);

        // Resetting first turns controls and drag on. GetNextPackPendingToOpenForUser then turns
        // them off again until the card responses arrive.
        ResetDragablePack();
        GetNextPackPendingToOpenForUser();
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    public void LaunchScreenAnimation()
    {
        // While the onboarding pack flag is 0, the back button stays locked until a pack's cards
        // are accepted.
        if (Singleton<UserDataController>.instance.userData.onboardingPack == 0)
            BackMenuBtn.GetComponent<Button>().interactable = false;

        StartCoroutine(LaunchScrenAnim());
    }

    /// <summary>
    /// When the store purchase flag is 0 the screen closes; otherwise the intro animation is
    /// replayed.
    /// </summary>
    public void OnCloseStoreScreen()
    {
        if (Singleton<UserDataController>.instance.appInternalConfig.storeAlreadyPurchased == 0)
        {
            CloseScreen();
        }
        else
        {
            LaunchScreenAnimation();
        }
    }

    IEnumerator LaunchScrenAnim()
    {
        // Short pause before the intro sequence starts.
        yield return new WaitForSeconds(0.3f);
        StartScreenAnimation();
    }

    /// <summary>
    /// Switches the selected expansion. It swaps the mesh and texture on both the draggable pack
    /// and the pack that is opened, swaps the socket sprites (which also opens the doors), and
    /// picks that expansion's return position and pack count. The call is ignored while drag
    /// interaction is off, and any other expansion value only logs an error.
    /// </summary>
    public void SetCurrentPackExpansion(E_GameExpansions packExpa)
    {

        if (dragInteractionEnabled)
        {
            currentExpansion = packExpa;

            if(packExpa == E_GameExpansions.VANILLA)
            {
                DraggablePack.GetComponent<MeshFilter>().mesh = CardPack_vanilla_mesh;
                DraggablePack.GetComponent<Renderer>().material.SetTexture("_MainTex", CardPack_vanilla_texture);

                packToOpen.GetComponent<MeshFilter>().mesh = CardPack_vanilla_mesh;
                packToOpen.GetComponent<Renderer>().material.SetTexture("_MainTex", CardPack_vanilla_texture);

                // An empty suffix selects the base sprites; OUTCAST adds "_Outcast".
                ChangeSocketAnimated(string.Empty);

                dragablePackInitPosition = new Vector3(-461f, 65f, -84f);

                packsCounter = vanillaPacksCount;
            }
            else if (packExpa == E_GameExpansions.OUTCAST)
            {
                DraggablePack.GetComponent<MeshFilter>().mesh = CardPack_outcasters_mesh;
                DraggablePack.GetComponent<Renderer>().material.SetTexture("_MainTex", CardPack_outcasters_texture);

                packToOpen.GetComponent<MeshFilter>().mesh = CardPack_outcasters_mesh;
                packToOpen.GetComponent<Renderer>().material.SetTexture("_MainTex", CardPack_outcasters_texture);

                ChangeSocketAnimated("_Outcast");

                dragablePackInitPosition = new Vector3(-461f, -150f, -84f);

                packsCounter = outcastPacksCount;
            }
            else
            {
                Debug.LogError("On begin drag packExpa not setted");
            }
        }
    }

    /// <summary>
    /// Loads both socket sprites from Resources using the path plus the suffix, then opens the
    /// doors over shortDelayTime.
    /// </summary>
    public void ChangeSocketAnimated(string route = "")
    {
        chipSocketImg.sprite = Resources.Load<Sprite>(I2chipSocketRoute + route);
        rimSocketImg.sprite = Resources.Load<Sprite>(I2rimLightRoute + route);

        OpenDoorsInTime(shortDelayTime, null);
    }

    public void OnPackDragBegin(PointerEventData eventData)
    {
        // All three checks must pass. A drag before the card ids arrive, or with no packs left, is
        // only logged.
        if (packsCounter > 0 && dragInteractionEnabled && hasCardIDs)
        {
            // Finishes any running tween on the pack, including callbacks such as a pending return
            // tween, before the pack is reactivated under the pointer.
            DraggablePack.transform.DOComplete(true);

            DraggablePack.SetActive(true);

            if (Singleton<UserDataController>.instance.userData.onboardingPack == 0)
            {
                MenuOverlayManager.Instance.HideOverlays();
            }

            SetActiveDragHelpHand(false);
            
            // The 2D pointer position gets a depth of 87 world units in front of the camera, so
            // ScreenToWorldPoint places the pack on that plane.
            Vector3 worldPos = eventData.position;
            worldPos.z = 87f;

            DraggablePack.transform.position = cam.ScreenToWorldPoint(worldPos);

            SocketRimLight.GetComponent<CanvasGroup>().DOComplete();
            SocketRimLight.GetComponent<CanvasGroup>().DOFade(1f, 0.75f);

            // Blocks a second drag begin during this drag and marks the drag as valid for
            // OnPackDragEnd.
            dragInteractionEnabled = false;
            packDragAccepted = true;
        }
        else
        {
            Debug.Log("Pack drag begin rejected");
            if(!dragInteractionEnabled)
                Debug.Log("No drag interaction enabled");
            if(!hasCardIDs)
                Debug.Log("Hasn't cards ids");

        }
    }

    public void OnPackDragging(PointerEventData eventData)
    {
        // Moves the pack only while it is visible and no pack is being opened. The drag sound is
        // requested on every drag event.
        if (DraggablePack.activeInHierarchy && packsCounter > 0 && !isPackInOpenAnimation)
        {
            Vector3 worldPos = eventData.position;
            worldPos.z = 87f;
            
            DraggablePack.transform.position = cam.ScreenToWorldPoint(worldPos);

            DraggablePack.GetComponent<CardDragController>().SetRotationMomentum(eventData.delta);

            Singleton<SoundsGamePool>.instance.PlaySound(DragPack);
        }
    }

    public void OnPackDragEnd(PointerEventData eventData)
    {
        // The object under the pointer on release decides whether the drop hit the socket.
        GameObject objReleased = eventData.pointerCurrentRaycast.gameObject;

        bool dragWasAccepted = packDragAccepted;
        // The flag is used up on every release, so a later release cannot act on an old drag.
        packDragAccepted = false;

        if (dragWasAccepted && packsCounter > 0 && !isPackInOpenAnimation)
        {
            // The cards are loaded into the pack before the drop target is checked, so this
            // happens on both a hit and a miss.
            DisableControls();
            if (currentExpansion == E_GameExpansions.VANILLA)
            {
                PackOpenSystem.GetComponent<PackAnimatorController>().FillCardsIntoPack(packCardsListVanilla);
            }
            else
            {
                PackOpenSystem.GetComponent<PackAnimatorController>().FillCardsIntoPack(packCardsListOutcast);
            }


            // A hit requires a raycast target tagged "ChipsetSocket"; a null target counts as a
            // miss.
            if (objReleased != null && objReleased.tag == "ChipsetSocket")
            {
                isPackInOpenAnimation = true;

                MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
                {
                    { "PackAction", "DraggedCorrectly"}
                });

                DraggablePack.transform.localRotation = Quaternion.Euler(dragablePackInitRotation);

                // Both the move and the scale call DragablePackSnapedOnSocket. That method acts
                // only on the second call, when both 0.5 s tweens have ended.
                DraggablePack.transform.DOLocalMove(dragablePackSocketSnapPosition, 0.5f).SetEase(Ease.InOutExpo).OnComplete(DragablePackSnapedOnSocket);
                DraggablePack.transform.DOScale(dragablePackSocketSnapScale, 0.5f).SetEase(Ease.InOutExpo).OnComplete(DragablePackSnapedOnSocket);


                Singleton<SoundsGamePool>.instance.PlaySound(ConfirmPack);
                // The first successful drop marks the onboarding pack as done.
                if (Singleton<UserDataController>.instance.userData.onboardingPack == 0)
                {
                    Singleton<UserDataController>.instance.userData.SetOnboardingPackDone();
                }
            }
            else
            {
                MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
                {
                    { "PackAction", "DraggedIncorrectly"}
                });

                // A miss sends the pack back to its start position. ResetDragablePack then
                // re-enables controls, because isPackInOpenAnimation is still false.
                DraggablePack.transform.DOLocalMove(dragablePackInitPosition, 0.5f).SetEase(Ease.InOutExpo).OnComplete(() =>
                {
                    CloseDoorsInTime(shortDelayTime);
                    ResetDragablePack();
                });
            }
        }
    }

    private void DragablePackSnapedOnSocket()
    {
        snapSteps++;

        // The second call means both snap tweens are done. The counter is cleared for the next
        // drop.
        if(snapSteps == 2)
        {
            snapSteps = 0;

            DraggablePack.transform.DOShakeScale(doorsOpenTime, 3f, 10, 60, true);
            DraggablePack.transform.DOShakeRotation(doorsOpenTime, 2f, 10, 60, true);
            // The shakes last doorsOpenTime (1.3 s), and SpawnRealPack runs as soon as the
            // position shake starts.
            DraggablePack.transform.DOShakePosition(doorsOpenTime, 4f, 10, 60, true).OnStart(SpawnRealPack);

            // The pack shrinks to nothing over 2 × 0.5 = 1.0 s, starting 0.5 s into the shake.
            DraggablePack.transform.DOScale(Vector3.zero, 2f * fastShakeTime).SetDelay(fastShakeTime).SetEase(Ease.InOutExpo);
        }
    }

    /// <summary>
    /// Starts the real pack reveal if card ids are loaded. Otherwise it ends the open animation,
    /// resets the pack and logs an analytics error.
    /// </summary>
    private void SpawnRealPack()
    {
        if (hasCardIDs)
        {
            PackOpenSystem.SetActive(true);
            CloseDoors();
            PacksLeftPanel.transform.DOLocalMoveX(-667, 0.5f).SetEase(Ease.InOutCubic);
        }
        else
        {
            isPackInOpenAnimation = false;
            ResetDragablePack();

            MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
            {
                { "Error", "UserOpenedPackWithoutIDs"}
            });
        }
    }

    /// <summary>
    /// Restores the pack's scale and rotation and hides it. Controls and drag come back only when
    /// no pack is being opened.
    /// </summary>
    private void ResetDragablePack()
    {
        DraggablePack.transform.localScale = dragablePackInitScale;
        DraggablePack.transform.localRotation = Quaternion.Euler(dragablePackInitRotation);
        DraggablePack.SetActive(false);

        if (!isPackInOpenAnimation)
        {
            EnableControls();
            dragInteractionEnabled = true;
        }

        SocketRimLight.GetComponent<CanvasGroup>().DOFade(0f, 0.75f);
    }

    /// <summary>
    /// Fades the card backdrop to 0.75 and makes it catch raycasts. BtnCardsAccept undoes both.
    /// </summary>
    public void CardsSpawned()
    {
        BackgroundCards.GetComponent<CanvasGroup>().DOFade(0.75f, 0.5f);
        BackgroundCards.GetComponent<Image>().raycastTarget = true;
    }
    #region API
    /// <summary>
    /// Handles the backend reply to SetPackAsOpened. A JSON exception is swallowed and leaves resp
    /// null, which takes the error path and makes the accept button usable again.
    /// </summary>
    private void OnSetOpenedPackCompleted(string response)
    {
        GetPendingPacksUser resp = null;
        try
        {
            resp = JsonUtility.FromJson<GetPendingPacksUser>(response);
        }
        catch (Exception)
        { }

        if (resp != null)
        {
            if (resp.Success == 1)
            {
                // Stores the refreshed pending pack list, which GetNextPackPendingToOpenForUser
                // reads at the end of this branch.
                Singleton<UserDataController>.instance.userData.SetPendingPacks(resp.PendingPacks2);

                if (currentExpansion == E_GameExpansions.VANILLA)
                {
                    int totalCards = packCardsListVanilla.Count;
                    // For each card, logs a resource source with its quantity, plus an event keyed
                    // by the card's rarity with the card id as its value.
                    for (int i = 0; i < totalCards; i++)
                    {
                        MPAnalytics.ga_ResourceFlow(GameAnalyticsSDK.GAResourceFlowType.Source, "cards", packCardsListVanilla[i].Quantity, "openPack", packCardsListVanilla[i].Id);
                        MPAnalytics.ga_sendEventWithValue("PackScreen", new Dictionary<string, object>
                        {
                            {"cardReceived:" + Singleton<UserDataController>.instance.cardsDDBB.GetCardDDBBStructure(packCardsListVanilla[i].Id).RarityId, packCardsListVanilla[i].Id}
                        });
                    }

                    // One pack is logged as spent for the expansion that was just opened.
                    MPAnalytics.ga_ResourceFlow(GameAnalyticsSDK.GAResourceFlowType.Sink, "packs", 1, "openPack", "classic");
                }
                else if (currentExpansion == E_GameExpansions.OUTCAST)
                {
                    int totalCards = packCardsListOutcast.Count;
                    for (int i = 0; i < totalCards; i++)
                    {
                        MPAnalytics.ga_ResourceFlow(GameAnalyticsSDK.GAResourceFlowType.Source, "cards", packCardsListOutcast[i].Quantity, "openPack", packCardsListOutcast[i].Id);
                        MPAnalytics.ga_sendEventWithValue("PackScreen", new Dictionary<string, object>
                        {
                            {"cardReceived:" + Singleton<UserDataController>.instance.cardsDDBB.GetCardDDBBStructure(packCardsListOutcast[i].Id).RarityId, packCardsListOutcast[i].Id}
                        });
                    }

                    MPAnalytics.ga_ResourceFlow(GameAnalyticsSDK.GAResourceFlowType.Sink, "packs", 1, "openPack", "outcast");
                }

              
                GetNextPackPendingToOpenForUser();

            }
            else
            {
                BtnCardsAcceptGo.GetComponent<Button>().interactable = true;
                MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
                {
                    { "Error", "SetAsOpened"}
                });
            }
        }
        else
        {
            BtnCardsAcceptGo.GetComponent<Button>().interactable = true;
            MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
            {
                { "Error", "SetAsOpened"}
            });
        }
    }

    /// <summary>
    /// Handles the card list for the vanilla pack. It is accepted only if it holds at least as many
    /// cards as PackAnimatorController reveals. Otherwise drag is re-enabled but hasCardIDs stays
    /// false, so drag begin is still rejected. When parsing fails, nothing is re-enabled.
    /// </summary>
    private void OnGetPackCardsCompletedVanilla(string response)
    {
        GetPackCardsResponse resp = null;
        try
        {
            resp = JsonUtility.FromJson<GetPackCardsResponse>(response);
        }
        catch (Exception)
        { }

        if (resp != null)
        {
            if (resp.Success == 1)
            {
                if (resp.Cards.Count >= PackOpenSystem.GetComponent<PackAnimatorController>().GetTotalRewardCards())
                {
                    packCardsListVanilla = resp.Cards;

                    if (zcounter == 0)
                    {
                        zcounter = 1;
                    }

                    // Accepts cards screen button
                    BtnCardsAcceptGo.GetComponent<Button>().interactable = true;

                    hasCardIDs = true;
                    EnableControls();
                    dragInteractionEnabled = true;
                }
                else
                {
                    EnableControls();
                    dragInteractionEnabled = true;

                    MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
                    {
                        { "Error", "MissmatchCardsNumber"}
                    });
                }
            }
            else
            {
                BtnCardsAcceptGo.GetComponent<Button>().interactable = true;
                EnableControls();
                dragInteractionEnabled = true;
                MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
                {
                    { "Error", "GetPackCards"}
                });
            }
        }
        else
        {

            MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
            {
                { "Error", "GetPackCards"}
            });
        }
    }

    /// <summary>
    /// Same rules as the vanilla handler, for the outcast card list.
    /// </summary>
    private void OnGetPackCardsCompletedOutcast(string response)
    {
        GetPackCardsResponse resp = null;
        try
        {
            resp = JsonUtility.FromJson<GetPackCardsResponse>(response);
        }
        catch (Exception)
        { }

        if (resp != null)
        {
            if (resp.Success == 1)
            {
                if (resp.Cards.Count >= PackOpenSystem.GetComponent<PackAnimatorController>().GetTotalRewardCards())
                {
                    packCardsListOutcast = resp.Cards;

                    if (zcounter == 0)
                    {
                        zcounter = 1;
                    }

                    // Accepts cards screen button
                    BtnCardsAcceptGo.GetComponent<Button>().interactable = true;

                    hasCardIDs = true;
                    EnableControls();
                    dragInteractionEnabled = true;
                }
                else
                {
                    EnableControls();
                    dragInteractionEnabled = true;

                    MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
                    {
                        { "Error", "MissmatchCardsNumber"}
                    });
                }
            }
            else
            {
                BtnCardsAcceptGo.GetComponent<Button>().interactable = true;
                EnableControls();
                dragInteractionEnabled = true;
                MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
                {
                    { "Error", "GetPackCards"}
                });
            }
        }
        else
        {

            MPAnalytics.sendEvent("PackScreen", new Dictionary<string, object>
            {
                { "Error", "GetPackCards"}
            });
        }
    }

    /// <summary>
    /// Reloads the pack counts and ids from the user data and requests the card lists. Controls,
    /// drag and hasCardIDs stay off until a response comes back.
    /// </summary>
    private void GetNextPackPendingToOpenForUser()
    {
        DisableControls();

        dragInteractionEnabled = false;
        hasCardIDs = false;

        packsLeft = Singleton<UserDataController>.instance.userData.pendingPacks;

        //Busco los dos tipos de paquetes en el array de packsleft, dado que puede tener 0, 1 o 2 paquetes
        vanillaPacksCount = 0;
        outcastPacksCount = 0;
        currentPackIDvanilla = 0;
        currentPackIDoutcast = 0;
        // Example: entries {type 1, 3 packs} and {type 2, 2 packs} give counts 3 and 2 and send
        // two card requests. A type with no entry keeps a count of 0.
        for (int i = 0; i < packsLeft.Count; i++)
        {
            if (packsLeft[i].PackType == 1)
            {
                vanillaPacksCount = packsLeft[i].Packs.Count;
            }
            else if (packsLeft[i].PackType == 2)
            {
                outcastPacksCount = packsLeft[i].Packs.Count;
            }
        }

        if (currentExpansion == E_GameExpansions.VANILLA)
            packsCounter = vanillaPacksCount;
        else if (currentExpansion == E_GameExpansions.OUTCAST)
            packsCounter = outcastPacksCount;

        if (vanillaPacksCount > 0)
        {
            NumberOfPackTextVanilla.text = vanillaPacksCount.ToString();
            // The vanilla id is always taken from the first entry's first pack.
            currentPackIDvanilla = packsLeft[0].Packs[0].Id;
            BackEndManager.Instance.GetPackCards(currentPackIDvanilla, OnGetPackCardsCompletedVanilla);
        }
        else
        {
            // With no packs of this type, the accept button and controls are enabled and the count
            // shows "0". Drag stays off unless a card response turns it on.
            BtnCardsAcceptGo.GetComponent<Button>().interactable = true;
            EnableControls();
            NumberOfPackTextVanilla.text = "0";
        }

        if (outcastPacksCount > 0)
        {
            NumberOfPackTextOutcast.text = outcastPacksCount.ToString();

            //Si hay vanilla, el id está en la posición 1
            if(vanillaPacksCount > 0)
            {
                currentPackIDoutcast = packsLeft[1].Packs[0].Id;
            }
            else //Si no hay vanilla, entonces el id está en la posición 0
            {
                currentPackIDoutcast = packsLeft[0].Packs[0].Id;
            }

            BackEndManager.Instance.GetPackCards(currentPackIDoutcast, OnGetPackCardsCompletedOutcast);
        }
        else
        {
            BtnCardsAcceptGo.GetComponent<Button>().interactable = true;
            EnableControls();
            NumberOfPackTextOutcast.text = "0";
        }

    }

    /// <summary>
    /// Reports the current expansion's pack as opened. The accept button is shown but stays
    /// disabled until a backend response re-enables it.
    /// </summary>
    public void SetPackAsOpened()
    {
        if (currentExpansion == E_GameExpansions.VANILLA && currentPackIDvanilla > 0)
        {
            BackEndManager.Instance.SetPackOpened(currentPackIDvanilla, OnSetOpenedPackCompleted);
        }
        else if (currentExpansion == E_GameExpansions.OUTCAST & currentPackIDoutcast > 0)
        {
            BackEndManager.Instance.SetPackOpened(currentPackIDoutcast, OnSetOpenedPackCompleted);
        }
        else
        {
            Debug.LogError("Error setting pack oppened: no expansion selected");
        }

        EnableControls();

        BtnCardsAcceptGo.SetActive(true);
        BtnCardsAcceptGo.GetComponent<Button>().interactable = false;
        SocketRimLight.GetComponent<CanvasGroup>().DOFade(0f, 0.5f);
    }
    #endregion

    /// <summary>
    /// Intro sequence. The smoke starts moving, the background lights pulse up, down and up in
    /// three 0.3 s steps, and the bar scales linearly to full height over 1.2 s.
    /// </summary>
    private void StartScreenAnimation()
    {
        StartCoroutine(MoveSocketSmoke());

        BackgroundLights.GetComponent<CanvasGroup>()
            .DOFade(1f, energyBarFillTime / 4)
            .SetEase(Ease.InExpo)
            .OnComplete(() =>
            {
                BackgroundLights.GetComponent<CanvasGroup>()
                .DOFade(0.3f, energyBarFillTime / 4)
                .SetEase(Ease.OutExpo)
                .OnComplete(() =>
                {
                    BackgroundLights.GetComponent<CanvasGroup>()
                    .DOFade(1f, energyBarFillTime / 4)
                    .SetEase(Ease.InExpo);
                });
            });

        // Update shows the live percentage until EnergyBarFilled clears this flag.
        energyBarFilling = true;

        ProgressBar.DOScaleY(1f, energyBarFillTime).SetEase(Ease.Linear).OnComplete(EnergyBarFilled);

        Singleton<SoundsGamePool>.instance.PlaySound(ProgressBarSound);
    }

    private void EnergyBarFilled()
    {
        // The exact final value is set here, because Update truncates and stops writing once the
        // flag is cleared.
        ProgressBarPercent.text = "100%";
        energyBarFilling = false;

        BackgroundLights.GetComponent<CanvasGroup>().DOFade(0, doorsOpenTime).SetEase(Ease.InExpo);

        Singleton<SoundsGamePool>.instance.PlaySound(openDoors);

        DoorsClosed();
    }


    /// <summary>
    /// Closes the doors over 0.5 s. Once they are closed, it shows the drag hand, bounces the packs
    /// panel in and enables dragging.
    /// </summary>
    private void DoorsClosed()
    {
        //Close doors animation
        CloseDoorsInTime(0.5f, () => 
        {
            SetActiveDragHelpHand(true);

            //Open panels
            PacksLeftPanel.transform.DOLocalMoveX(-667, shortDelayTime).SetEase(Ease.OutBounce);
            
            dragInteractionEnabled = true;
        });
    }

    private void SetActiveDragHelpHand(bool enable)
    {
        // The hand's active state follows the argument in both branches.
        if (enable && vanillaPacksCount > 0)
        {
            DraghandTutorialForDummis.SetActive(enable);
        }
        else
        {
            DraghandTutorialForDummis.SetActive(enable);
        }
    }
    /// <summary>
    /// Default end step of MoveSocketSmoke. It fades the smoke out over 1 s and then enables
    /// controls. While the onboarding pack flag is 0, it also shows the first-pack message.
    /// </summary>
    private void FadeSmoke()
    {
        SmokeGroup.GetComponent<CanvasGroup>().DOFade(0f, 1f).OnComplete(() => 
        {
            EnableControls();
        });

        if (Singleton<UserDataController>.instance.userData.onboardingPack == 0)
        {
            MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.TOP_CHARACTER, ScriptLocalization.Get("Onboarding/FirstPackOpen"), null, MenuOverlayManager.PointerType.NONE, default(Vector2), default(Vector2), HandPointer.EDragIconType.CARD);
        }
    }
    /// <summary>
    /// Start of the reveal chain after a successful drop: close the doors, reset the smoke, pulse
    /// the lights, open the doors, then run the pack open animation.
    /// </summary>
    private void CloseDoors()
    {
        BackgroundLights.GetComponent<CanvasGroup>().DOFade(0, doorsOpenTime).SetEase(Ease.InExpo);

        CloseDoorsInTime(doorsOpenTime, () => 
        {
            ResetSmokes();
        });
    }

    /// <summary>
    /// Moves the smoke back to its start positions and fades it in over 0.1 s before the lights
    /// pulse.
    /// </summary>
    private void ResetSmokes()
    {
        //Reset smokes positions
        SmokeRight.localPosition = smokeRightInitPos;
        SmokeTopLeft.localPosition = smokeTopLeftInitPos;
        SmokeBottomLeft.localPosition = smokeBottomLeftInitPos;

        SmokeGroup.GetComponent<CanvasGroup>().DOFade(1f, 0.1f).OnComplete(AnimateBackgroundLights);
    }

    private void AnimateBackgroundLights()
    {
        BackgroundLights.GetComponent<CanvasGroup>()
           .DOFade(1f, energyBarFillTime / 4)
           .SetEase(Ease.InExpo)
           .OnComplete(() =>
           {
               BackgroundLights.GetComponent<CanvasGroup>()
               .DOFade(0.3f, energyBarFillTime / 4)
               .SetEase(Ease.OutExpo)
               .OnComplete(() =>
               {
                   BackgroundLights.GetComponent<CanvasGroup>()
                   .DOFade(1f, energyBarFillTime / 4)
                   .SetEase(Ease.InExpo);
                   // The doors start opening at the start of the last fade-up, without waiting for
                   // that fade to finish.
                   OpenDoors();
               });
           });
    }


    /// <summary>
    /// Only the right door's tween carries the callback. Both doors use the same time and ease, so
    /// they finish together.
    /// </summary>
    private void OpenDoorsInTime(float time, Action onComplete = null)
    {
        LeftDoor.DOLocalMoveX(leftDoorOpenedPos.x, time).SetEase(Ease.InExpo); ;

        RightDoor.DOLocalMoveX(rightDoorOpenedPos.x, time).SetEase(Ease.InExpo).OnComplete(() => 
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    private void CloseDoorsInTime(float time, Action onComplete = null)
    {
        LeftDoor.DOLocalMoveX(leftDoorInitPos.x, time).SetEase(Ease.InExpo);
        RightDoor.DOLocalMoveX(rightDoorInitPos.x, time).SetEase(Ease.InExpo).OnComplete(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }


    /// <summary>
    /// Replays the smoke and opens the doors over 0.35 s. After a further 0.35 s delay, the pack is
    /// scaled to socket size, then opened while the doors close again.
    /// </summary>
    private void OpenDoors()
    {
        StartCoroutine(MoveSocketSmoke());

        OpenDoorsInTime(shortDelayTime);

        DraggablePack.transform.DOScale(dragablePackSocketSnapScale, shortDelayTime).SetDelay(shortDelayTime).SetEase(Ease.InExpo).OnComplete(() => 
        {
            OpenPackAnimation();
            CloseDoorsInTime(shortDelayTime);
        });
    }

    /// <summary>
    /// Shakes the pack for 0.35 s, then shrinks and resets it and tells PackAnimatorController to
    /// open the pack for the current expansion. The smoke and lights fade out while this runs.
    /// </summary>
    private void OpenPackAnimation()
    {
        DraggablePack.transform.DOShakeScale(shortDelayTime, 10f, 10, 45).SetEase(Ease.InOutExpo);
        DraggablePack.transform.DOShakeRotation(shortDelayTime, 10f, 10, 45).SetEase(Ease.InOutExpo);
        DraggablePack.transform.DOShakePosition(shortDelayTime, 10f, 10, 45, true).SetEase(Ease.InOutExpo).OnComplete(() =>
        {
            DraggablePack.transform.DOScale(Vector3.zero, shortDelayTime).SetEase(Ease.OutExpo).OnComplete(() =>
            {
                // isPackInOpenAnimation is still true here, so this reset leaves controls and drag
                // off.
                ResetDragablePack();
            });

            PackOpenSystem.GetComponent<PackAnimatorController>().OpenPack(currentExpansion);
        });

        SmokeGroup.GetComponent<CanvasGroup>().DOFade(0f, 1f);

        BackgroundLights.GetComponent<CanvasGroup>().DOFade(0, doorsOpenTime).SetEase(Ease.InExpo);
    }
    
    /// <summary>
    /// When the open transition ends, controls are locked and the intro runs. The clouds drift ±455
    /// over 40 s in an endless back-and-forth loop (-1 loops) until OnCloseFinished kills them.
    /// </summary>
    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        DisableControls();
        LaunchScreenAnimation();

        CloudRight.DOLocalMoveX(455, 40).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        CloudLeft.DOLocalMoveX(-455, 40).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    void BtnBackMenu()
    {
        // Flag set in the shared temporary user data when leaving this screen.
        Singleton<UserDataController>.instance.userTemporaryData.exitPackOpenScreen = 1;

        Singleton<SoundsGamePool>.instance.PlaySound(buttonActionFalse);

        SetActiveDragHelpHand(false);

        DisableControls();
        CloseScreen();
    }

    /// <summary>
    /// Returns everything to the layout Init and the intro expect: tweens stopped, doors open,
    /// smoke hidden at its start positions, bar empty at "0%", and the panel parked at x = -1000 so
    /// it can slide in to -667.
    /// </summary>
    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        CloudRight.DOKill(false);
        CloudLeft.DOKill(false);
        LeftDoor.localPosition = leftDoorOpenedPos;
        RightDoor.localPosition = rightDoorOpenedPos;
        CloudRight.localPosition = new Vector3(-455f, -292f);
        CloudLeft.localPosition = new Vector3(472f, -292f);
        SmokeRight.localPosition = smokeRightInitPos;
        SmokeTopLeft.localPosition = smokeTopLeftInitPos;
        SmokeBottomLeft.localPosition = smokeBottomLeftInitPos;
        SmokeGroup.GetComponent<CanvasGroup>().alpha = 0;
        ProgressBar.localScale = new Vector3(1f, 0);
        ProgressBarPercent.text = "0%";
        PacksLeftPanel.transform.localPosition = new Vector3(-1000, PacksLeftPanel.transform.localPosition.y);
    }

    public override void EnableControls()
    {
        base.EnableControls();
    }
    public override void DisableControls()
    {
        base.DisableControls();
    }

    /// <summary>
    /// Waits doorsOpenTime / 2 (0.65 s), then moves the three smoke pieces linearly over 1.3 s.
    /// Only the bottom-left move calls onComplete, which defaults to FadeSmoke.
    /// </summary>
    IEnumerator MoveSocketSmoke(Action onComplete = null)
    {
        yield return new WaitForSeconds(doorsOpenTime / 2);

        if (onComplete == null)
        {
            onComplete = FadeSmoke;
        }

        SmokeRight.DOLocalMove(smokeRightFinalPos, doorsOpenTime).SetEase(Ease.Linear);
        SmokeTopLeft.DOLocalMove(smokeTopLeftFnalPos, doorsOpenTime).SetEase(Ease.Linear);
        SmokeBottomLeft.DOLocalMove(smokeBottomLeftFinalPos, doorsOpenTime).SetEase(Ease.Linear).OnComplete(() => { onComplete(); });
    }
}
