/*
 * Runs the scripted tutorial matches on top of the normal board: it sets the mode up, advances it
 * one step at a time, and shows pointing hands and message boxes. SetTutorialInit reads the
 * selected game mode, builds the localization key prefix and arms the one-shot helper flags. Each
 * GetNextTutorialStep call blocks input, loads that step's texts, tells the per-tutorial script to
 * run the step and advances _tutorialStep. The check* methods are called with a card from outside.
 * When a card condition meets an armed flag, the flag is cleared and a hint is shown, or, for
 * tutorials 3 and 4, a tip is queued. A queued tip runs before the next scripted step, and closing
 * it calls GetNextTutorialStep again.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.util;
using obsaren.game;
using System.Text.RegularExpressions;

public class TutorialController : Singleton<TutorialController>
{
    //PUBLIC REFERENCES
    public ClientGame clientGame;
    public GameObject Canvas;
    public GameObject DragHandBox;
    public GameObject HandPointer;
    public GameObject MessageBoxBig;
    public GameObject MessageBoxMini;

    //PRIVATE REFERENCES
    private RectTransform CanvasRect;
    private HandDragTutorial DragHandController;

    //FLAGS
    public int _tutorialStep;

    [Header("TutorialsScripts")]

    [SerializeField]
    public Tutorial0 tutorial0;

    [SerializeField]
    public Tutorial1 tutorial1;

    [SerializeField]
    public Tutorial2 tutorial2;

    [SerializeField]
    public Tutorial3 tutorial3;

    [SerializeField]
    public Tutorial4 tutorial4;

    //Local variables
    public string heroForcedMsg;

    public string heroDisabledMsg;
    public string timeToPassMsg;
    public string targetHelperMsg;
    public string EOTHelperMsg;
    public string EOTHelperCTA;
    public string DRHelperMsg;
    public string DRHelperCTA;
    public string DivineHelperMsg;
    public string DivineHelperCTA;
    public string RivalFieldHelperMsg;
    public string RivalFieldHelperCTA;
    public string AnchorHelperMsg;
    public string AnchorHelperCTA;
    public string RivalHeroHelperMsg;
    public string RivalHeroHelperCTA;
    public string blockingMsg;
    public string normalMsg;
    public string CTAMsg;



    /// <summary>
    /// Number placed in the localization key prefix and in analytics keys. TUTORIAL_0 and
    /// TUTORIAL_1 leave it at its current value, 1 by default, while TUTORIAL_2 to TUTORIAL_4
    /// overwrite it with 2 to 4.
    /// </summary>
    public int _tutorialInPlay = 1;

    public bool _isTargetHelperActive;
    public bool _isEOTHelperActive;
    public bool _isDRHelperActive;

    /// <summary>
    /// Set false at the start of every step and whenever a blocking message opens. Set true again
    /// by the close callbacks of the hint and tip messages.
    /// </summary>
    public bool _tutorialAbsoluteInteractionControl = true;
    public bool _isHeroEnabled;
    public bool _passBoutLocalInstruction;

    public bool _rivalFieldHelperActive;
    public bool _isRivalHelperActivated;

    public bool _isAnchorHelperActive;
    public bool _isAnchorHelperActivated;
    public bool _isHeroDisabledMsgActive;

    public bool _isRivalHeroHelperActive;
    public bool _isRivalHeroHelperActivated;

    public bool _isLocalForcedHero;
    public bool _isDivineHelperActive;

    public bool _isTargetHelperActived;

    /// <summary>
    /// Card remembered by CheckForAnchorHelper or CheckForRivalField, so the tip that runs on the
    /// next step can point at it. The two methods share this field, and the later call wins.
    /// </summary>
    CardController activeCard;



    /// <summary>
    /// Strings
    /// </summary>

    string routeForTutorialTxt;

    void Start()
    {
        // Every hand-positioning method reads CanvasRect.sizeDelta, so none of them may run before
        // Start has cached it.
        CanvasRect = Canvas.GetComponent<RectTransform>();

    }

    /// <summary>
    /// Setup of tutorial mode
    /// </summary>

    public void SetTutorialInit()
    {
        //Sound start
        SoundsGamePool.instance.stopMusic(0.2f);
        SoundsGamePool.instance.PlayRandomGameMusic(0.3f);

        // Each tutorial mode sets the key prefix "NewTutorial1/T<n>_B1_T" and arms only its own
        // helpers. Tutorials 3 and 4 skip the tied-bout score visual. A mode outside these five
        // cases leaves routeForTutorialTxt unset.
        switch (UserDataController.instance.getGameModeSelected())
        {
            case E_GameMode.TUTORIAL_0:

                routeForTutorialTxt = "NewTutorial1/T" + _tutorialInPlay + "_B1_T";
                SetTieBoutVisual(); 
                break;

            case E_GameMode.TUTORIAL_1:

                routeForTutorialTxt = "NewTutorial1/T" + _tutorialInPlay + "_B1_T";
                SetTieBoutVisual();
                break;

            case E_GameMode.TUTORIAL_2:
                _tutorialInPlay = 2;
                routeForTutorialTxt = "NewTutorial1/T" + _tutorialInPlay + "_B1_T";
                SetTieBoutVisual();
                SetTargetHelperActive(true);
                break;

            case E_GameMode.TUTORIAL_3:
                _tutorialInPlay = 3;
                routeForTutorialTxt = "NewTutorial1/T" + _tutorialInPlay + "_B1_T";
                SetRivalFieldHelperActive(true);
                SetEOTHelperActive(true);
                SetDivineHelperActive(true);
                break;

            case E_GameMode.TUTORIAL_4:
                _tutorialInPlay = 4;
                routeForTutorialTxt = "NewTutorial1/T" + _tutorialInPlay + "_B1_T";
                SetRivalAnchorHelperActive(true);
                SetDRHelperActive(true);
                SetRivalHeroHelperActive(true);

                break;
        }

        // Both hero cards are hidden, because isLocalHeroActive also forwards to
        // isRivalHeroActive, and the pass button starts disabled in every mode.
        isLocalHeroActive(false);
        disablePassBoutBtn();
    }

    /// <summary>
    /// After a regular GetNextTutorialStep, _tutorialStep already points one past the step that was
    /// invoked, so the analytics value is that incremented number.
    /// </summary>
    public void completedTutorialStep()
    {
        HideMessages();
       MPAnalytics.sendEvent("Tutorial_Completed", new Dictionary<string, object>
       {
           { "Tutorial_" + _tutorialInPlay, "Step_" + _tutorialStep.ToString() }
       });
    }


    /// <summary>
    /// Called when hand should be shown
    /// </summary>
    /// <param name="xOffset">X offset.</param>
    /// <param name="yOffset">Y offset.</param>
    public void ShowHand(Vector3 pos, float xOffset = 0, float yOffset = 0, float zRot = 0)
    {
        // Viewport coordinates run from 0 to 1. Scaling them by the canvas size and subtracting
        // half of it gives a position measured from the canvas centre. Example: a 1920x1080 canvas
        // and viewport (0.75, 0.5) give (1440-960, 540-540) = (480, 0).
        Vector2 viewportPosition = GameObject.Find("Main Camera").GetComponent<Camera>().WorldToViewportPoint(pos);
        Vector2 RectPosition = new Vector2(((viewportPosition.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f)), ((viewportPosition.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f)));
        Vector2 offset = new Vector2(xOffset, yOffset);

        HandPointer.GetComponent<HandRotation>().setInitialzRotation(zRot);
        HandPointer.GetComponent<RectTransform>().localPosition = (RectPosition + offset);

        HandPointer.SetActive(true);
    }

    /// <summary>
    /// Same conversion as ShowHand, but the world position comes from a scene object looked up by
    /// name, which must exist or the lookup result is null.
    /// </summary>
    public void ShowHandFromObject(string objectID, float xOffset = 0, float yOffset = 0,float zRotation = 0)
    {
        Vector3 pos = GameObject.Find(objectID).transform.position;
        Vector2 viewportPosition = GameObject.Find("Main Camera").GetComponent<Camera>().WorldToViewportPoint(pos);
        Vector2 RectPosition = new Vector2(((viewportPosition.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f)), ((viewportPosition.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f)));
        Vector2 offset = new Vector2(xOffset, yOffset);

        HandPointer.GetComponent<HandRotation>().setInitialzRotation(zRotation);
        HandPointer.GetComponent<RectTransform>().localPosition = (RectPosition + offset);

        HandPointer.SetActive(true);
    }


    /// <summary>
    /// With isHero set, fromRow is ignored: the string "RIVALHERO" picks the rival hero and any
    /// other string picks the local hero. Otherwise the card is chosen by GetTargetOrTopCardInRow.
    /// </summary>
    public void ShowHandFromObjectCard(E_Row fromRow, string stringFrom, float xOffset = 0, float yOffset = 0,float zRotation = 0, bool isHero = false)
    {
        Vector3 pos1 = Vector3.zero;
        CardController cardFrom = null;

        if (isHero)
        {
            if(stringFrom == "RIVALHERO")
            {
                cardFrom = BoardController.instance.RivalHero;
            }
            else
            {
                cardFrom = BoardController.instance.LocalHero;
            }
        }
        else
        {
            cardFrom = GetTargetOrTopCardInRow(fromRow, stringFrom);
        }
        

        // When no card is found, for instance because the row is empty, the hand points at the
        // object named "LocalField".
        if (cardFrom == null)
        {
            pos1 = GameObject.Find("LocalField").transform.position;
        }
        else
        {
            pos1 = cardFrom.GetCurrentPosition();
        }

        Vector2 viewportPosition = GameObject.Find("Main Camera").GetComponent<Camera>().WorldToViewportPoint(pos1);

        Vector2 RectPosition = new Vector2(((viewportPosition.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f)), ((viewportPosition.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f)));

        Vector2 offset = new Vector2(xOffset, yOffset);

        HandPointer.GetComponent<HandRotation>().setInitialzRotation(zRotation);
        HandPointer.GetComponent<RectTransform>().localPosition = (RectPosition + offset);


        HandPointer.SetActive(true);
    }



    /// <summary>
    /// Passes the positions straight to the drag animation, without the world-to-canvas conversion
    /// used by the other hand methods.
    /// </summary>
    public void ShowDragHand(Vector3 dragInitPos, Vector3 dragFinalPos)
    {

        DragHandBox.GetComponent<HandDragTutorial>().SetDragPositions(dragInitPos, dragFinalPos);
        DragHandBox.SetActive(true);

    }

    /// <summary>
    /// Resolves a start point and an end point, converts both to canvas coordinates, and plays a
    /// drag from one to the other. A row lookup takes the last card whose id matches and falls back
    /// to the row's first card. An empty row leaves that point at Vector3.zero. A row of E_Row.NONE
    /// means the string names a scene object instead.
    /// </summary>
    public void ShowDragHandFromObjects(E_Row fromRow, string stringFrom, string stringTo,
        float xOffsetFrom = 0, float yOffsetFrom = 0, float xOffsetTo = 0, float yOffsetTo = 0, 
        bool isHero = false, E_Row toRow = E_Row.NONE,
        E_TutorialHandStyle style = E_TutorialHandStyle.NONE,
        float dragTimer = 2, float zRotation = 0)
    {
        Vector3 pos1 = Vector3.zero;
        Vector3 pos2 = Vector3.zero;

        GameObject HandUsed = null;

        CardController cardFrom = null;
        CardController cardTo = null;

        // The hero path always uses the local hero, whatever stringFrom holds.
        if (isHero)
        {
            cardFrom = BoardController.instance.LocalHero;
            pos1 = cardFrom.GetCurrentPosition();

        }
        else
        {
            if (fromRow != E_Row.NONE)
            {
                List<CardController> fromRowList = LogicController.GetCardsFromRow(fromRow);
                if (fromRowList.Count > 0)
                {
                    for (int i = 0; i < fromRowList.Count; i++)
                    {
                        if (fromRowList[i].GetId() == stringFrom)
                        {
                            cardFrom = fromRowList[i];
                        }
                    }

                    if (cardFrom == null)
                    {
                        cardFrom = fromRowList[0];
                    }


                    pos1 = cardFrom.GetCurrentPosition();
                }      
            }
            else
            {
                pos1 = GameObject.Find(stringFrom).transform.position;
            }
            
        }

        if (toRow != E_Row.NONE)
        {
            List<CardController> toRowList = LogicController.GetCardsFromRow(toRow);
            if (toRowList.Count > 0)
            {
                for (int i = 0; i < toRowList.Count; i++)
                {
                    if (toRowList[i].GetId() == stringTo)
                    {
                        cardTo = toRowList[i];
                    }
                }

                if (cardTo == null)
                {
                    cardTo = toRowList[0];
                }

                

                pos2 = cardTo.GetCurrentPosition();
            }
        }
        else
        {
            pos2 = GameObject.Find(stringTo).transform.position;
        }
        


        Vector2 viewportPosition = GameObject.Find("Main Camera").GetComponent<Camera>().WorldToViewportPoint(pos1);
        Vector2 viewportPosition1 = GameObject.Find("Main Camera").GetComponent<Camera>().WorldToViewportPoint(pos2);

        Vector2 RectPosition = new Vector2(((viewportPosition.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f)), ((viewportPosition.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f)));
        Vector2 RectPosition1 = new Vector2(((viewportPosition1.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f)), ((viewportPosition1.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f)));

        Vector2 tutorialRatOffset = new Vector2(xOffsetFrom, yOffsetFrom);
        Vector2 tutorialRatOffset1 = new Vector2(xOffsetTo, yOffsetTo);

        // A fixed horizontal nudge of 7 canvas units is added to both points, on top of the
        // caller's offsets.
        float offsetX = 7;

        Vector3 Pos1 = new Vector3(RectPosition.x + tutorialRatOffset.x + offsetX, RectPosition.y + tutorialRatOffset.y, 0.1f);
        Vector3 Pos2 = new Vector3(RectPosition1.x + tutorialRatOffset1.x + offsetX, RectPosition1.y + tutorialRatOffset1.y, 0.1f);


        // The SIMPLE style uses HandPointer with a rotation, while every other style uses
        // DragHandBox. Either object needs a HandDragTutorial component, because the drag time and
        // positions are set on whichever one is chosen.
        if (style == E_TutorialHandStyle.SIMPLE)
        {
            HandUsed = HandPointer;
            HandPointer.GetComponent<HandRotation>().setInitialzRotation(zRotation);
        }
        else
        {
            HandUsed = DragHandBox;
        }

        HandUsed.GetComponent<HandDragTutorial>().dragTime = dragTimer;
        HandUsed.GetComponent<HandDragTutorial>().SetDragPositions(Pos1, Pos2);
        HandUsed.SetActive(true);

    }
    /// <summary>
    /// Shows the message box on top of the card
    /// </summary>
    /// <param name="messageText">Message text.</param>
    public void ShowMessage(E_TutorialMessageType messageType, string messageText,
        E_TutorialMessageStyle style = E_TutorialMessageStyle.NONE, string CTA = "", System.Action OnBlokingMessageClosed = default(System.Action))
    {
        // With no style given, blocking messages default to the big box and normal messages to the
        // mini box.
        if (style == E_TutorialMessageStyle.NONE)
        {
            if (messageType == E_TutorialMessageType.BLOCKING_MESSAGE)
            {
                style = E_TutorialMessageStyle.MESSAGEBOX_BIG;
            }
            else
            {
                style = E_TutorialMessageStyle.MESSAGEBOX_MINI;
            }
        }

        //Store needed object.
        GameObject MessageBoxUsed;

        if (style == E_TutorialMessageStyle.MESSAGEBOX_BIG)
        {
            MessageBoxUsed = MessageBoxBig;
        }
        else
        {
            MessageBoxUsed = MessageBoxMini;
        }


        // Normal messages show no CTA and leave input alone. A message type that is neither normal
        // nor blocking shows nothing.
        if (messageType == E_TutorialMessageType.NORMAL_MESSAGE)
        {
            MessageBoxUsed.SetActive(true);
            MessageBoxUsed.GetComponent<TutorialMessage>().ShowMessage(messageText, string.Empty);
        }
        else if (messageType == E_TutorialMessageType.BLOCKING_MESSAGE)
        {
            // Blocking messages turn off tutorial interaction. The callback, when given, is the
            // only code here that turns it back on once the box closes.
            MPAnalytics.sendEvent("Tutorial_BlockingMsg_Shown", new Dictionary<string, object>
                {
                    { "Tutorial_" + _tutorialInPlay, "Step_" + _tutorialStep.ToString() }
                }
            );
            MessageBoxUsed.SetActive(true);
            SetUserInteraction(false);
            MessageBoxUsed.GetComponent<TutorialMessage>().ShowMessage(messageText, CTA);
            if (OnBlokingMessageClosed != null) { MessageBoxUsed.GetComponent<TutorialMessage>().SetAction(OnBlokingMessageClosed); }
        }
    }

    /// <summary>
    /// Hide possible Hands and Message Boxes.
    /// </summary>
    public void HideMessages(bool alsoHand = true)
    {
        // Both boxes are hidden here, while HideHand hides only the mini box.
        MessageBoxMini.SetActive(false);
        MessageBoxBig.SetActive(false);
        if (alsoHand)
        {
            HandPointer.SetActive(false);
            DragHandBox.SetActive(false);
        }
    }

    /// <summary>
    /// With alsoMessages set, only MessageBoxMini is hidden, so a big blocking box stays open.
    /// </summary>
    public void HideHand(bool alsoMessages = true)
    {
        HandPointer.SetActive(false);
        DragHandBox.SetActive(false);
        if (alsoMessages)
        {
            MessageBoxMini.SetActive(false);
        }
    }

    public void SetUserInteraction(bool act)
    {
        _tutorialAbsoluteInteractionControl = act;
    }

    public void SetTargetHelperActive(bool act)
    {
        _isTargetHelperActive = act;
    }

    public void SetRivalHeroHelperActive(bool act)
    {
        _isRivalHeroHelperActive = act;
    }

    public void SetRivalAnchorHelperActive(bool act)
    {
        _isAnchorHelperActive = act;
    }

    public void SetEOTHelperActive(bool act)
    {
        _isEOTHelperActive = act;
    }

    public void SetDRHelperActive(bool act)
    {
        _isDRHelperActive = act;
    }

    public void SetDivineHelperActive(bool act)
    {
        _isDivineHelperActive = act;
    }

    public void SetRivalFieldHelperActive(bool act)
    {
        _rivalFieldHelperActive = act;
    }

    public void SetLocalForcedHero(bool act)
    {
        heroForcedMsg = GetTutorialGenericMsg("HEROFORCED_HELPER");
        _isLocalForcedHero = act;
    }

    /// <summary>
    /// The normal message shown is whatever normalMsg held from the last LoadTurnMessages. The hand
    /// points at the scene object "PassBoutButton", 100 units right and 50 up, rotated 90.
    /// </summary>
    public void SetPassBoutLocal(bool act)
    {
        _passBoutLocalInstruction = act;
        if (act)
        {
            ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, normalMsg);
            ShowHand(GameObject.Find("PassBoutButton").transform.position, 100, 50,90);
            enablePassBoutBtn();
        }
        else
        {
            disablePassBoutBtn();
        }
    }

    /// <summary>
    /// Besides disabling the button, this refreshes timeToPassMsg from localization.
    /// </summary>
    public void disablePassBoutBtn()
    {
        timeToPassMsg = GetTutorialGenericMsg("TIMETOPASS");
        BoardController.instance.boardUI.turnsUI.EndBoutButtonTR.GetComponent<UnityEngine.UI.Button>().interactable = false;
    }

    public void setCurrentBout(int boutNum)
    {
        BoardController.instance._boardUI.turnsUI.SetCurrentBout(boutNum);
    }

    public void SetTieBoutVisual()
    {
        BoardController.instance._boardUI.scoresUI.SetCurrentBoutsScoreOneOne();
    }

    public void enablePassBoutBtn()
    {
        BoardController.instance.boardUI.turnsUI.EndBoutButtonTR.GetComponent<UnityEngine.UI.Button>().interactable = true;
    }

    /// <summary>
    /// Also refreshes heroDisabledMsg and applies the same visibility to the rival hero, so both
    /// heroes are always shown or hidden together.
    /// </summary>
    public void isLocalHeroActive(bool act)
    {
        heroDisabledMsg = GetTutorialGenericMsg("HERO_HELPER");
        _isHeroEnabled = act;
        CardController cardControl = BoardController.instance.LocalHero;
        if (act)
        {
            cardControl.EnableCardVisualRender();
        }
        else
        {
            cardControl.DisableCardVisualRender();
        }

        isRivalHeroActive(act);
    }

    public void isRivalHeroActive(bool act)
    {
        CardController cardControl = BoardController.instance.RivalHero;
        if (act)
        {
            cardControl.EnableCardVisualRender();
        }
        else
        {
            cardControl.DisableCardVisualRender();
        }
    }

    /// <summary>
    /// Return the focus card.
    /// </summary>
    public CardController GetTargetOrTopCardInRow(E_Row row, string desiredTargetID = "", bool avoidDraw = false)
    {
        // Returns null for an empty row. Otherwise it returns the last card whose id equals
        // desiredTargetID. If none matches, it returns the card with the highest HP, where a
        // strict comparison keeps the earlier card on ties.
        List<CardController> cardList = LogicController.GetCardsFromRow(row);
        CardController desiredCard = null;
        
        if(cardList.Count > 0)
        {
            for (int i = 0; i < cardList.Count; i++)
            {
                if (cardList[i].GetId() == desiredTargetID)
                {
                    desiredCard = cardList[i];
                }
            }

            //If there's no desired target, look for the strongest
            //If there's no strongest (only cards without skills are on rowList), return the first one
            if (desiredCard == null)
            {
                desiredCard = cardList[0];
                for (int i = 0; i < cardList.Count; i++)
                {
                    // Example: HPs [3, 5, 5] pick index 1. With avoidDraw and index 1 having draw
                    // skills, index 1 is skipped and index 2 wins because 5 > 3. The first card is
                    // the starting pick even when it has draw skills itself.
                    if (cardList[i].GetHP() > desiredCard.GetHP())
                    {
                        if (avoidDraw)
                        {
                            if (!cardList[i].CheckHasDrawSkills())
                            {
                                desiredCard = cardList[i];
                            }
                        }
                        else
                        {
                            desiredCard = cardList[i];
                        }
                    }
                }
            }

            return desiredCard;
        }

        //If there was nothing on that row, desiredCard is still null. We don't have a target, so we need to return null
        return desiredCard;
    }



    /// <summary>
    /// Finds And Gets the text for the next step
    /// </summary>
    public void GetNextTutorialStep()
    {
        // Input stays blocked until a message callback or other code calls
        // SetUserInteraction(true).
        SetUserInteraction(false);
        switch (UserDataController.instance.getGameModeSelected())
        {
            case E_GameMode.TUTORIAL_0:

                // Tutorials 0 to 2 force the bout display to 3 on every step. The texts are loaded
                // before the increment, so the keys use the same step number that RemoteInvoke
                // receives.
                setCurrentBout(3);
                LoadTurnMessages();
                clientGame.SetClientToNotBusy();
                tutorial0.RemoteInvoke(_tutorialStep);
                _tutorialStep++;
                break;

            case E_GameMode.TUTORIAL_1:

                setCurrentBout(3);
                LoadTurnMessages();
                clientGame.SetClientToNotBusy();
                tutorial1.RemoteInvoke(_tutorialStep);
                _tutorialStep++;
                break;

            case E_GameMode.TUTORIAL_2:
                setCurrentBout(3);
                LoadTurnMessages();
                clientGame.SetClientToNotBusy();
                tutorial2.RemoteInvoke(_tutorialStep);
                _tutorialStep++;   
                break;

            case E_GameMode.TUTORIAL_3:
                // A pending rival-field tip takes this step instead of the scripted one and does
                // not advance _tutorialStep. Its close callback clears the flag and calls back in,
                // which then runs the scripted step.
                if (_isRivalHelperActivated)
                {
                    ExecuteRivalFieldTipStep();
                }
                else
                {
                    LoadTurnMessages();
                    clientGame.SetClientToNotBusy();
                    tutorial3.RemoteInvoke(_tutorialStep);
                    _tutorialStep++;  
                }

                break;

            case E_GameMode.TUTORIAL_4:

                // When both tips are pending, the anchor tip runs first and the rival-hero tip
                // runs on the following call.
                if(_isAnchorHelperActivated)
                {
                    ExecuteAnchorTipStep();
                }
                else if (_isRivalHeroHelperActivated)
                {
                    ExecuteRivalHeroTipStep();
                }
                else
                {
                    LoadTurnMessages();
                    clientGame.SetClientToNotBusy();
                    tutorial4.RemoteInvoke(_tutorialStep);
                    _tutorialStep++;  
                }

                break;
        }

        // Sent on every call, including tip steps. After a scripted step the value is already
        // incremented.
        MPAnalytics.sendEvent("Tutorial_Shown", new Dictionary<string, object>
        {
            { "Tutorial_" + _tutorialInPlay, "Step_" + _tutorialStep.ToString() }
        });


        
    }

    /// <summary>
    /// The keys end in "_BLOCKING_MESSAGE", "_NORMAL_MESSAGE" and "_CTA", from the enum names and
    /// the literal string.
    /// </summary>
    public void LoadTurnMessages()
    {
        blockingMsg = SetMessages(E_TutorialMessageType.BLOCKING_MESSAGE);
        normalMsg = SetMessages(E_TutorialMessageType.NORMAL_MESSAGE);
        CTAMsg = SetMessages("CTA");
    }

    /// <summary>
    /// A null or empty localization result yields an empty string. Otherwise Regex.Unescape turns
    /// escape sequences stored in the text, such as \n, into real characters.
    /// </summary>
    public string GetTutorialGenericMsg(string msg)
    {
        string tutorialText = string.Empty;
        string tutorialFinalText = string.Empty;

        tutorialText = I2.Loc.ScriptLocalization.Get("NewTutorial1/" + msg);

        if (tutorialText != null && tutorialText != string.Empty)
        {
            tutorialFinalText = Regex.Unescape(tutorialText);
        }

        return tutorialFinalText;
    }

    /// <returns>The messages.</returns>
    /// <param name="type">Type.</param>
    /// <param name="subType">Sub type.</param>
    public string SetMessages(E_TutorialMessageType type, string subType = "", bool pastTurn = false)
    {
        int turn;

        // With pastTurn set, the key uses the previous step's number.
        if (pastTurn)
        {
            turn = _tutorialStep - 1;
        }
        else
        {
            turn = _tutorialStep;
        }

        string tutorialText = string.Empty;
        string tutorialFinalText = string.Empty;

        // Example: with _tutorialInPlay 2, step 5 and no subType, the key is
        // "NewTutorial1/T2_B1_T5_BLOCKING_MESSAGE".
        tutorialText = I2.Loc.ScriptLocalization.Get(routeForTutorialTxt + turn.ToString()+ subType + "_" + type.ToString());

        if (tutorialText != null && tutorialText != string.Empty)
        {
            tutorialFinalText = Regex.Unescape(tutorialText);
        }

        return tutorialFinalText;
    }

    /// <summary>
    /// Same lookup as the enum overload, but the suffix is taken verbatim from the string, as
    /// LoadTurnMessages does for "CTA".
    /// </summary>
    public string SetMessages(string type, string subType = "", bool pastTurn = false)
    {
        int turn;

        if (pastTurn)
        {
            turn = _tutorialStep - 1;
        }
        else
        {
            turn = _tutorialStep;
        }

        string tutorialText = string.Empty;
        string tutorialFinalText = string.Empty;

        tutorialText = I2.Loc.ScriptLocalization.Get(routeForTutorialTxt + turn.ToString() + subType + "_" + type);

        if (tutorialText != null && tutorialText != string.Empty)
        {
            tutorialFinalText = Regex.Unescape(tutorialText);
        }

        return tutorialFinalText;
    }

    public void checkForDivineHelper(CardController card)
    {
        DivineHelperMsg = GetTutorialGenericMsg("DIVINE_HELPER");
        DivineHelperCTA = GetTutorialGenericMsg("DIVINE_HELPER_CTA");
        // The flag is cleared before the hint is shown, so it fires for at most one card. The
        // texts are reloaded on every call, even when no hint is shown.
        if (card.GetActiveAttributes().Contains(E_AttributeType.DIVINE_SHIELD) && _isDivineHelperActive)
        {
            SetDivineHelperActive(false);
            ShowHandFromObjectCard(card.GetRow(), card.GetId(), 0, 120,90);
            ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, DivineHelperMsg,
                E_TutorialMessageStyle.MESSAGEBOX_MINI, DivineHelperCTA, () =>
                {
                    HideMessages();
                    SetUserInteraction(true);
                });
        }
    }

    /// <summary>
    /// Checks for target helper to be executed
    /// </summary>
    /// <param name="card">Card.</param>
    public void checkForTargetHelper(CardController card)
    {
        targetHelperMsg = GetTutorialGenericMsg("TARGETHELPER");
        // Points at RIVAL_FIELD with the id "RANDOM". Unless a card has exactly that id,
        // GetTargetOrTopCardInRow picks the highest-HP card there. This is a normal message, so
        // input is not blocked.
        if (card.CheckForTargetSkills() && _isTargetHelperActive)
        {
            ShowHandFromObjectCard(E_Row.RIVAL_FIELD,"RANDOM",0,0,90);
            ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, targetHelperMsg);
            SetTargetHelperActive(false);
            _isTargetHelperActived = true;
        }
    }

    public void checkForEOTHelper(CardController card)
    {
        EOTHelperMsg = GetTutorialGenericMsg("EOT_HELPER");
        EOTHelperCTA = GetTutorialGenericMsg("EOT_HELPER_CTA");
        // One-shot like the divine hint: the hint is shown only when the card has a TURN_END
        // trigger and the flag is still armed.
        if (card.CheckForTrigger(E_SkillTriggerType.TURN_END)&& _isEOTHelperActive)
        {
            SetEOTHelperActive(false);
            ShowHandFromObjectCard(card.GetRow(), card.GetId(),0,120,90);
            ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, EOTHelperMsg,
                E_TutorialMessageStyle.MESSAGEBOX_MINI, EOTHelperCTA,  () =>
                {
                    HideMessages();
                    SetUserInteraction(true);
                });
        }
    }

    public void checkForDRHelper(CardController card)
    {
        DRHelperMsg = GetTutorialGenericMsg("DR_HELPER");
        DRHelperCTA = GetTutorialGenericMsg("DR_HELPER_CTA");
        // Checks for the DEATHRATLE trigger, then follows the same one-shot, blocking mini-box
        // pattern as the other helpers.
        if (card.CheckForTrigger(E_SkillTriggerType.DEATHRATLE) && _isDRHelperActive)
        {
            SetDRHelperActive(false);

            ShowHandFromObjectCard(card.GetRow(), card.GetId(), 0, 120, 90);
            ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, DRHelperMsg,
                E_TutorialMessageStyle.MESSAGEBOX_MINI, DRHelperCTA, () =>
                {
                    HideMessages();
                    SetUserInteraction(true);
                });
        }
    }

    //
    // TUTORIAL 4
    //

    //Show the Hand and Message indicating to use the rival hero as target
    public void RivalHeroHelper()
    {
        // Only arms the tip. The hand and message appear on the next GetNextTutorialStep in
        // TUTORIAL_4, through ExecuteRivalHeroTipStep.
        RivalHeroHelperMsg = GetTutorialGenericMsg("HERORIVAL_HELPER");
        RivalHeroHelperCTA = GetTutorialGenericMsg("HERORIVAL_HELPER_CTA");
        // Clearing both flags makes this a one-time activation, and it also stops
        // CheckForRivalField from queuing its tip afterwards.
        if (_isRivalHeroHelperActive)
        {
            // Turns off both the rival field helper and the rival hero helper, so the activation
            // happens only once.
            SetRivalFieldHelperActive(false);
            SetRivalHeroHelperActive(false);
            _isRivalHeroHelperActivated = true;
        }

    }
    //Check if anchor is in effect
    public void CheckForAnchorHelper(CardController card)
    {
        AnchorHelperMsg = GetTutorialGenericMsg("ANCHOR_HELPER");
        AnchorHelperCTA = GetTutorialGenericMsg("ANCHOR_HELPER_CTA");
        // Records the card, so that ExecuteAnchorTipStep on the next step can point the hand at
        // it.
        if (card.GetActiveAttributes().Contains(E_AttributeType.ANCHOR) && _isAnchorHelperActive)
        {
            SetRivalAnchorHelperActive(false);
            _isAnchorHelperActivated = true;
            activeCard = card;
        }
    }

    public void CheckForRivalField(CardController card)
    {
        RivalFieldHelperMsg = GetTutorialGenericMsg("RF_HELPER");
        RivalFieldHelperCTA = GetTutorialGenericMsg("RF_HELPER_CTA");
        // Fires only for a card whose row placement is RIVAL_FIELD while the helper is armed,
        // which SetTutorialInit does only for TUTORIAL_3.
        if (card.GetRowPlacement() == E_Row.RIVAL_FIELD && _rivalFieldHelperActive)
        {
            SetRivalFieldHelperActive(false);
            _isRivalHelperActivated = true;
            activeCard = card;
        }
    }
    //Steps
    //Rival Field Card Detected
    void ExecuteRivalFieldTipStep()
    {
        // Requires activeCard to have been set by CheckForRivalField.
        ShowHandFromObjectCard(activeCard.GetRow(), activeCard.GetId(), 0, 120, 90);
        ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, RivalFieldHelperMsg,
      E_TutorialMessageStyle.MESSAGEBOX_MINI, RivalFieldHelperCTA, () =>
      {
          HideMessages();
          SetUserInteraction(true);
          // The flag must be cleared before calling GetNextTutorialStep, or that call would run
          // this tip again instead of the scripted step.
          _isRivalHelperActivated = false;
          GetNextTutorialStep();
      });
    }

    //Anchor Helper

    void ExecuteAnchorTipStep()
    {
        // Same flow as the rival-field tip, with the hand offset 20 right and 20 down from the
        // anchored card.
        ShowHandFromObjectCard(activeCard.GetRow(), activeCard.GetId(), 20, -20, 90);
        ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, AnchorHelperMsg,
 E_TutorialMessageStyle.MESSAGEBOX_MINI, AnchorHelperCTA, () =>
 {
     HideMessages();
     SetUserInteraction(true);
     _isAnchorHelperActivated = false;
     GetNextTutorialStep();
 });
    }

    void ExecuteRivalHeroTipStep()
    {
        // E_Row.NONE with isHero true and "RIVALHERO" points at the rival hero, offset 20 right
        // and 50 down, without rotation.
        ShowHandFromObjectCard(E_Row.NONE, "RIVALHERO", 20, -50, 0, true);
        Debug.Log("Executing rival hero helper!");
        ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, RivalHeroHelperMsg,
         E_TutorialMessageStyle.MESSAGEBOX_MINI, RivalHeroHelperCTA, () =>
         {
             Debug.Log("Hiding messages!");
             HideMessages();
             SetUserInteraction(true);
             // Cleared before re-entering GetNextTutorialStep, so the next call falls through to
             // the scripted tutorial 4 step.
             _isRivalHeroHelperActivated = false;
             GetNextTutorialStep();
         });
    }
}
