/*
 * Runs the online matchmaking screen and carries a match from connection to the gameplay scene.
 * Init hooks this screen's handlers onto the OnlineMenusPhoton component on the same GameObject,
 * and OnOpenFinished then connects. Room events lead to backend NewGameOnline requests. Each
 * successful response copies rival and reward data into UserDataController, advances roomStep and
 * sets a room property through photon. When photon reports OnLoadGame, a short timer, a loading
 * fade and a scene change start the match. The back button and a rival disconnect both remove room
 * properties according to roomStep and leave the room; a disconnect also reconnects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using welvalin.ui;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using welvalin.core;
using obsaren.game;

public class OnlineScreen_test : ScreenBase
{
    public CanvasGroup LensFlare;

    [SerializeField]
    TextMeshProUGUI infoConnectionTxt;

    [SerializeField]
    GameObject prefabOnlineGame;

    [SerializeField]
    Button ButtonBack;

    [SerializeField]
    Transform pivotOnlineGames;

    public GameObject sidebarLastGames;

    [SerializeField]
    Slider timerSlider;

    [SerializeField, Tooltip("seconds to wait")]
    int timerToFoundRivalLeft = 180;

    [SerializeField, Tooltip("seconds show timer")]
    int timerVisualShowSegs = 30;
    float timerLeft = 20;

    [SerializeField]
    Text timerText;

    [SerializeField]
    CanvasGroup timerGO;

    [SerializeField]
    GameObject circle1;

    [SerializeField]
    GameObject circle2;

    [SerializeField]
    GameObject circle3;

    [SerializeField]
    GameObject lines1;

    [SerializeField]
    GameObject lines2;

    [SerializeField]
    GameObject lines3;

    [SerializeField]
    GameObject lines4;

    [SerializeField]
    GameObject radarAnimation;

    [SerializeField]
    GameObject circle1User;

    [SerializeField]
    GameObject circle2User;

    [SerializeField]
    GameObject circle3User;

    [SerializeField]
    GameObject userFindedBlock;

    [SerializeField]
    GameObject UserOkIcon;

    public GameObject radar;

    /// <summary>
    /// Fetched from this GameObject in Init and set to null in Destroy, so Init must run before
    /// OnOpenFinished or BtnBack use it.
    /// </summary>
    OnlineMenusPhoton photon;

    private List<OnlineGameItem> onlineGamesList = new List<OnlineGameItem>();

    /// <summary>
    /// Shared by all three send methods, so failures from different requests add to one count; it
    /// goes back to 0 only when the limit is reached.
    /// </summary>
    int retryCount = 0;
    /// <summary>
    /// With 2, the first no-internet failure opens the retry popup (count 1, and 1 &gt;= 2 is
    /// false). A second failure gives up (count 2) and resets the count to 0.
    /// </summary>
    int numTimesRetry = 2;

    /// <summary>
    /// Internet error popup, looked up once in Init and reused by every retry path.
    /// </summary>
    InternetErrorPopupScreen scr;

    Action OnErrorConnecting;

    /// <summary>
    /// Both timer IDs are stopped on close, on back and before loading the game, so no timer
    /// callback fires into a screen that has moved on.
    /// </summary>
    uint timerRefreshId;
    uint timerForRivalIAId;

    PopupInfoScreen popupScreen;

    /// <summary>
    /// While true, every photon room callback below returns without acting; close and back both
    /// reset it to false.
    /// </summary>
    bool loadIAGame;

    float positionSidebarX;
   

    /// <summary>
    /// Must be called before the screen opens, since OnOpenFinished connects through the photon
    /// reference set here. Calling it again replaces the handlers and close callback but keeps the
    /// cached popups.
    /// </summary>
    public void Init(Action onclose)
    {
        if (scr == null)
        {
            scr = Core.instance.screens.GetScreen<InternetErrorPopupScreen>();
        }

        if (popupScreen == null)
        {
            popupScreen = Core.instance.screens.GetScreen<PopupInfoScreen>();
        }

        // Replaced on every Init and cleared in OnCloseFinished, so each opening needs its own
        // Init call.
        OnScreenCloseDone = onclose;
        navigation.SelectFirstItem();

        photon = this.GetComponent<OnlineMenusPhoton>();
        photon.On1PlayerOnRoom = On1PlayerOnRoom;
        photon.On2PlayerOnRoom = On2PlayerOnRoom;
        photon.OnLoadGame = OnInitGame;
        photon.OnPlayer2Ready = OnPlayer2ReadyToPlay;
        photon.OnConnectionInfo = UpdateConnectionText;
        photon.OnPlayerDisconnected = OnPlayerDisconnected;

        UserDataController.instance.setGameMode(E_GameMode.ONLINE, false);

        // Sets the online flag and clears any rival-disconnected flag from a previous match.
        Globals.AddValue(E_GlobalsToCheck.IS_ONLINE_GAME, true);
        Globals.AddValue(E_GlobalsToCheck.RIVAL_DISCONNECTED, false);
    }

    #region Overrides
    /// <summary>
    /// Unhooks every handler before dropping the reference, so the photon component cannot call
    /// back into this destroyed screen.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();

        if (photon != null)
        {
            photon.On1PlayerOnRoom = null;
            photon.On2PlayerOnRoom = null;
            photon.OnLoadGame = null;
            photon.OnPlayerDisconnected = null;
            photon.OnConnectionInfo = null;
            photon.OnPlayer2Ready = null;
            photon = null;
        }
    }

    /// <summary>
    /// Connecting waits until the open animation finishes; on a connection error, OnErrorCallback
    /// only re-enables controls.
    /// </summary>
    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();

        EnableControls();
        
        photon.Connect(OnErrorCallback);
        UserDataController.instance.setGameMode(E_GameMode.ONLINE, false);
    }

    /// <summary>
    /// Resets loadIAGame and roomStep, so a reopened screen starts from step 0 with room callbacks
    /// allowed.
    /// </summary>
    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        OnScreenCloseDone = null;

        DisableControls();
        loadIAGame = false;
        roomStep = 0;

        Core.instance.timer.StopTimerWithID(timerRefreshId);
        Core.instance.timer.StopTimerWithID(timerForRivalIAId);
    }

    public override void EnableControls()
    {
        base.EnableControls();
    }

    public override void DisableControls()
    {
        base.DisableControls();
    }

    void OnClosedScreenOnTop()
    {
        EnableControls();
    }
    #endregion

    /// <summary>
    /// Stops timers, turns off the online flag and closes before any network work. The backend exit
    /// reads photon.roomNameId, and RemoveRoomProperties runs before LeaveRoom, while the room is
    /// still joined.
    /// </summary>
    void BtnBack()
    {
        Debug.Log("btn back");

        Core.instance.timer.StopTimerWithID(timerRefreshId);
        Core.instance.timer.StopTimerWithID(timerForRivalIAId);

        Globals.AddValue(E_GlobalsToCheck.IS_ONLINE_GAME, false);

        DisableControls();
        CloseScreen();

        MPAnalytics.sendEvent("OnlineView", new Dictionary<string, object>() { { "View", "Close" } });

        BackEndManager.Instance.ExitOnlineGame(photon.roomNameId,
              (response) =>
              {
                  Debug.Log("CloseButton exit online game= " + response);
              },
              (bool noInternet) =>
              {
              });

        loadIAGame = false;
        RemoveRoomProperties();
        photon.LeaveRoom();
    }

    /// <summary>
    /// Stops both timers and disables input, then defers the scene setup by 0.1 seconds. The timer
    /// hands this screen back as the callback context, and the lambda casts it to reach
    /// SetOnlineDataToStart.
    /// </summary>
    void LoadGameOnlineScene()
    {
        Core.instance.timer.StopTimerWithID(timerForRivalIAId);
        Core.instance.timer.StopTimerWithID(timerRefreshId);
        DisableControls();

        Core.instance.timer.StartTimer(0.1f, this, cacheAction =>
        {
            (cacheAction.context as OnlineScreen_test).SetOnlineDataToStart();
        });

    }


    /// <summary>
    /// Sets the flags again and starts the loading fade. The match itself begins in
    /// StartOnlineAfterFadeoutCallback once the fade completes.
    /// </summary>
    void SetOnlineDataToStart()
    {
        Globals.AddValue(E_GlobalsToCheck.IS_ONLINE_GAME, true);
        UserDataController.instance.setGameMode(E_GameMode.ONLINE, false);

        Core.instance.FadeInLoadingScreen(I2.Loc.ScriptLocalization.Get("UI/Cargando"), StartOnlineAfterFadeoutCallback, 1.6f, 0.0f);

        photon.inRoom = false;
        // The master client always plays as player 1 and the other client as player 2, so each
        // side ends up with opposite player and rival IDs.
        if (PhotonNetwork.isMasterClient)
        {
            UserDataController.instance.playerIdOnline = 1;
            UserDataController.instance.rivalIdOnline = 2;
        }
        else
        {
            UserDataController.instance.playerIdOnline = 2;
            UserDataController.instance.rivalIdOnline = 1;
        }

        // Both clients hash the same room name with MD5 and read the first four bytes of the
        // digest as an Int32, so both derive the same seed without sending it.
        UserDataController.instance.randomSeed = BitConverter.ToInt32(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(PhotonNetwork.room.Name)), 0);
        // Creates a fresh GameObject with an OnlinePhoton component, initialised with the local
        // player id chosen above.
        GameObject connectionGO = new GameObject("PhotonOnlineGO");
        connectionGO.AddComponent<OnlinePhoton>();
        connectionGO.GetComponent<OnlinePhoton>().Init(UserDataController.instance.playerIdOnline);
    }

    /// <summary>
    /// Runs after the fade; it repeats the online flag and game mode, then enters a new
    /// GameplayScene.
    /// </summary>
    void StartOnlineAfterFadeoutCallback()
    {
        Debug.Log("start after fade out");
        Globals.AddValue(E_GlobalsToCheck.IS_ONLINE_GAME, true);
        UserDataController.instance.setGameMode(E_GameMode.ONLINE, false);
        MPAnalytics.sendEvent("OnlineView", new Dictionary<string, object>() { { "Action", "Start Online" } });

        GameplayScene gameScene = new GameplayScene();
        Core.instance.EnterNewScene(gameScene);
    }


    /// <summary>
    /// Ignored when the screen is closed or loadIAGame is set; otherwise it registers the selected
    /// deck for this room with the backend as player 1.
    /// </summary>
    void On1PlayerOnRoom(string roomname)
    {
        if (isOpen && !loadIAGame)
        {
            Debug.Log("on 1 player on room");
            SendNewGameDataPlayer1(UserDataController.instance.userData.decks[UserDataController.instance.deckLocalSelected].Id, roomname);
        }
    }

    /// <summary>
    /// Only the non-master client sends player 2 data; the master waits for OnPlayer2ReadyToPlay.
    /// </summary>
    void On2PlayerOnRoom(string roomname)
    {
        if (isOpen && !loadIAGame)
        {
            Debug.Log("joined room callback for 2 players");
            if (!photon.isMasterClient)
            {
                SendNewGameDataPlayer2(UserDataController.instance.userData.decks[UserDataController.instance.deckLocalSelected].Id, roomname);
            }
        }
    }

    /// <summary>
    /// Only the master acts. It stops the rival timer, then sends the final check whose success
    /// moves roomStep to 3.
    /// </summary>
    void OnPlayer2ReadyToPlay(string roomname)
    {
        if (isOpen && !loadIAGame)
        {
            if (photon.isMasterClient)
            {
                Core.instance.timer.StopTimerWithID(timerForRivalIAId);
                SendNewGameDataPlayer1FinalCheck(UserDataController.instance.userData.decks[UserDataController.instance.deckLocalSelected].Id, roomname);
            }
        }
    }

    void OnErrorCallback()
    {
        EnableControls();
    }

    /// <summary>
    /// Clears this client's room properties and leaves the room, then tells the backend. It
    /// reconnects whether the backend call succeeds or fails.
    /// </summary>
    void OnPlayerDisconnected()
    {
        RemoveRoomProperties();
        photon.LeaveRoom();
        BackEndManager.Instance.ExitOnlineGame(photon.roomNameId,
        (response) =>
        {
            Debug.Log("CloseButton exit online game= " + response);
            ReconnectOnline();
        },
        (bool noInternet) =>
        {
            ReconnectOnline();
        });

    }


    void ReconnectOnline()
    {
        photon.Connect(OnErrorCallback);
        UserDataController.instance.setGameMode(E_GameMode.ONLINE, false);
    }

    private void UpdateConnectionText(string msg)
    {
        infoConnectionTxt.text = msg;
    }


    /// <summary>
    /// Player 1 only records the step and sets no room property here.
    /// </summary>
    void OnPlayer1ContactedWithServer()
    {
        roomStep = 1;
    }

    /// <summary>
    /// Step 2 publishes Player2Ready; RemoveRoomProperties takes it away again when leaving at this
    /// step.
    /// </summary>
    void OnPlayer2ContactedWithServer()
    {
        roomStep = 2;
        photon.SetRoomProperties(photon.Player2Ready);
    }


    /// <summary>
    /// Step 3 publishes GameReadyToPlay; at this step leaving removes both Player2Ready and
    /// GameReadyToPlay.
    /// </summary>
    void OnFinalCheckToPlay()
    {
        roomStep = 3;
        photon.SetRoomProperties(photon.GameReadyToPlay);
    }

    /// <summary>
    /// Step 4 is set just before loading, and leaving at step 4 removes no properties.
    /// </summary>
    void OnInitGame()
    {
        roomStep = 4;
        LoadGameOnlineScene();
    }

    /// <summary>
    /// On a no-internet failure the retry popup offers to resend the same deck and room. After
    /// numTimesRetry failures it shows an error, closes the popup and publishes ErrorConnection as
    /// a room property.
    /// </summary>
    void SendNewGameDataPlayer1(int deckId,string roomname)
    {

        BackEndManager.Instance.NewGameOnline(
        roomname,
        deckId,
        this.OnSendNewGameCompletedPlayer1,
        (bool noInternet) =>
        {
            if (noInternet)
            {
                // A retry made from the popup comes back into this same handler, so its failure
                // adds to the shared count.
                retryCount++;
                if (retryCount >= numTimesRetry)
                {
                    UpdateConnectionText("ERROR, CANNOT CONNECT WITH SERVER");
                    retryCount = 0;
                    if (scr.isOpen)
                    {
                        scr.CloseScreen();
                    }
                    photon.SetRoomProperties(photon.ErrorConnection);
                }
                else
                {
                    if (scr != null)
                    {
                        scr.Init(() =>
                        {
                            SendNewGameDataPlayer1(deckId,roomname);
                        }, false);

                        // An already open popup is only re-enabled, so repeated failures reuse one
                        // popup.
                        if (scr.isOpen)
                            scr.EnableControls();
                        else
                            scr.OpenScreen();
                    }
                }
            }
            else
            {
                Debug.LogError("HAY UN ERROR Y NO DEBERIA PORQUE ESTE CODIGO NO SE EJECUTA NUNCA EN LA VIDA");
            }
        });

    }

    /// <summary>
    /// Same retry pattern as SendNewGameDataPlayer1, but success goes to
    /// OnSendNewGameCompletedPlayer2 and the popup retries this method.
    /// </summary>
    void SendNewGameDataPlayer2(int deckId, string roomname)
    {

        BackEndManager.Instance.NewGameOnline(
        roomname,
        deckId,
        this.OnSendNewGameCompletedPlayer2,
        (bool noInternet) =>
        {
            if (noInternet)
            {
                retryCount++;
                if (retryCount >= numTimesRetry)
                {
                    UpdateConnectionText("ERROR, CANNOT CONNECT WITH SERVER");
                    retryCount = 0;
                    if (scr.isOpen)
                    {
                        scr.CloseScreen();
                    }
                    photon.SetRoomProperties(photon.ErrorConnection);
                }
                else
                {
                    if (scr != null)
                    {
                        scr.Init(() =>
                        {
                            SendNewGameDataPlayer2(deckId,roomname);
                        }, false);

                        if (scr.isOpen)
                            scr.EnableControls();
                        else
                            scr.OpenScreen();
                    }
                }
            }
            else
            {
                Debug.LogError("HAY UN ERROR Y NO DEBERIA PORQUE ESTE CODIGO NO SE EJECUTA NUNCA EN LA VIDA");
            }
        });

    }

    /// <summary>
    /// Same retry pattern, used by the master after player 2 is ready. Success goes to the final
    /// check handler.
    /// </summary>
    void SendNewGameDataPlayer1FinalCheck(int deckId, string roomname)
    {

        BackEndManager.Instance.NewGameOnline(
        roomname,
        deckId,
        this.OnSendNewGameCompletedPlayer1FinalCheck,
        (bool noInternet) =>
        {
            if (noInternet)
            {
                retryCount++;
                if (retryCount >= numTimesRetry)
                {
                    UpdateConnectionText("ERROR, CANNOT CONNECT WITH SERVER");
                    retryCount = 0;
                    if (scr.isOpen)
                    {
                        scr.CloseScreen();
                    }
                    photon.SetRoomProperties(photon.ErrorConnection);
                }
                else
                {
                    if (scr != null)
                    {
                        scr.Init(() =>
                        {
                            SendNewGameDataPlayer1FinalCheck(deckId,roomname);
                        }, false);

                        if (scr.isOpen)
                            scr.EnableControls();
                        else
                            scr.OpenScreen();
                    }
                }
            }
            else
            {
                Debug.LogError("HAY UN ERROR Y NO DEBERIA PORQUE ESTE CODIGO NO SE EJECUTA NUNCA EN LA VIDA");
            }
        });

    }

    /// <summary>
    /// Clears the previous response, then parses JSON and swallows any exception, which leaves the
    /// response null. A null response or a Success other than 1 sets gameID to -1 and leaves
    /// roomStep unchanged.
    /// </summary>
    void OnSendNewGameCompletedPlayer1(string response)
    {
        Debug.Log("OnSendNewGameCompletedPlayer1");
        UserDataController.instance.newGameResponse = null;

        try
        {
            UserDataController.instance.newGameResponse = JsonUtility.FromJson<BackEndManager.NewGameResponse>(response);
        }
        catch (Exception)
        {
        }

        if (UserDataController.instance.newGameResponse == null)
        {
            UserDataController.instance.gameID = -1;
            return;
        }

        // Only Success == 1 copies the rival's name, trophies, rank, avatar, trophy outcomes and
        // gold reward, plus the game id, and then advances to step 1.
        if (UserDataController.instance.newGameResponse.Success == 1)
        {
            if (scr != null && scr.isOpen)
            {
                scr.CloseScreen();
            }

            Debug.LogError("1 Rival NickName: " + UserDataController.instance.newGameResponse.UserRivalNickname);
            Debug.LogError("1 Rival Trophies: " + UserDataController.instance.newGameResponse.UserRivalTrophies);

            UserDataController.instance.rivalName = UserDataController.instance.newGameResponse.UserRivalNickname;
            UserDataController.instance.rivalTrophies = UserDataController.instance.newGameResponse.UserRivalTrophies;
            UserDataController.instance.rivalRank = UserDataController.instance.newGameResponse.UserRivalRank;
            UserDataController.instance.rivalAvatarCard = UserDataController.instance.newGameResponse.UserRivalCardAvatar;
            UserDataController.instance.increaseTrophiesWin = UserDataController.instance.newGameResponse.OutcomeTrophiesWinning;
            UserDataController.instance.decreaseTrophiesLoose = UserDataController.instance.newGameResponse.OutcomeTrophiesLoosing;
            UserDataController.instance.GoldWinning = UserDataController.instance.newGameResponse.OutcomeGoldWinning;


            UserDataController.instance.gameID = UserDataController.instance.newGameResponse.Id;
 

            OnPlayer1ContactedWithServer();
        }
        else
        {
            UserDataController.instance.gameID = -1;
        }
    }

    /// <summary>
    /// Same parsing and copying as the player 1 handler. Success here advances to step 2 and
    /// publishes Player2Ready.
    /// </summary>
    void OnSendNewGameCompletedPlayer2(string response)
    {
        UserDataController.instance.newGameResponse = null;

        try
        {
            UserDataController.instance.newGameResponse = JsonUtility.FromJson<BackEndManager.NewGameResponse>(response);
        }
        catch (Exception)
        {
        }

        if (UserDataController.instance.newGameResponse == null)
        {
            UserDataController.instance.gameID = -1;
            return;
        }

        if (UserDataController.instance.newGameResponse.Success == 1)
        {
            if (scr != null && scr.isOpen)
            {
                scr.CloseScreen();
            }

            Debug.Log("2 Rival NickName: " + UserDataController.instance.newGameResponse.UserRivalNickname);
            Debug.Log("2 Rival Trophies: " + UserDataController.instance.newGameResponse.UserRivalTrophies);

            UserDataController.instance.rivalName = UserDataController.instance.newGameResponse.UserRivalNickname;
            UserDataController.instance.rivalTrophies = UserDataController.instance.newGameResponse.UserRivalTrophies;
            UserDataController.instance.rivalRank = UserDataController.instance.newGameResponse.UserRivalRank;
            UserDataController.instance.rivalAvatarCard = UserDataController.instance.newGameResponse.UserRivalCardAvatar;
            UserDataController.instance.increaseTrophiesWin = UserDataController.instance.newGameResponse.OutcomeTrophiesWinning;
            UserDataController.instance.decreaseTrophiesLoose = UserDataController.instance.newGameResponse.OutcomeTrophiesLoosing;
            UserDataController.instance.GoldWinning = UserDataController.instance.newGameResponse.OutcomeGoldWinning;
           

            UserDataController.instance.gameID = UserDataController.instance.newGameResponse.Id;


            OnPlayer2ContactedWithServer();
        }
        else
        {
            UserDataController.instance.gameID = -1;
        }
    }


    /// <summary>
    /// Logs the raw response, then parses and copies it like the other handlers. It also resolves
    /// both card factions before moving to step 3.
    /// </summary>
    void OnSendNewGameCompletedPlayer1FinalCheck(string response)
    {
        Debug.Log(response);
        UserDataController.instance.newGameResponse = null;

        try
        {
            UserDataController.instance.newGameResponse = JsonUtility.FromJson<BackEndManager.NewGameResponse>(response);
        }
        catch (Exception)
        {
        }

        if (UserDataController.instance.newGameResponse == null)
        {
            UserDataController.instance.gameID = -1;
            return;
        }


        if (UserDataController.instance.newGameResponse.Success == 1)
        {
            if (scr != null && scr.isOpen)
            {
                scr.CloseScreen();
            }

            Debug.LogError("3 Rival NickName: " + UserDataController.instance.newGameResponse.UserRivalNickname);
            Debug.LogError("3 Rival Trophies: " + UserDataController.instance.newGameResponse.UserRivalTrophies);

            UserDataController.instance.rivalName = UserDataController.instance.newGameResponse.UserRivalNickname;
            UserDataController.instance.rivalTrophies = UserDataController.instance.newGameResponse.UserRivalTrophies;
            UserDataController.instance.rivalRank = UserDataController.instance.newGameResponse.UserRivalRank;
            UserDataController.instance.rivalAvatarCard = UserDataController.instance.newGameResponse.UserRivalCardAvatar;
            UserDataController.instance.increaseTrophiesWin = UserDataController.instance.newGameResponse.OutcomeTrophiesWinning;
            UserDataController.instance.decreaseTrophiesLoose = UserDataController.instance.newGameResponse.OutcomeTrophiesLoosing;
            UserDataController.instance.GoldWinning = UserDataController.instance.newGameResponse.OutcomeGoldWinning;

            // The local faction comes from the selected deck's FactionEnum string; whatever
            // GetFactionFromString returns overwrites the NEUTRAL starting value.
            E_CardFaction factionLocal = E_CardFaction.NEUTRAL;
            factionLocal = LogicController.GetFactionFromString(UserDataController.instance.userData.decks[UserDataController.instance.deckLocalSelected].FactionEnum);

            UserDataController.instance.playerCardsFaction = factionLocal;

            factionLocal = E_CardFaction.NEUTRAL;
            // The rival faction comes from the FactionRival string in the backend response.
            factionLocal = LogicController.GetFactionFromString(UserDataController.instance.newGameResponse.FactionRival);

            UserDataController.instance.rivalCardsFaction = factionLocal;

            UserDataController.instance.gameID = UserDataController.instance.newGameResponse.Id;

            OnFinalCheckToPlay();
        }
        else
        {
            UserDataController.instance.gameID = -1;
        }
    }



    /*
    * 0: original state, waiting to init
    * 1: player 1 on room
    * 2: player 2 on room
    * 3: both players ready, waiting to load the game
    * 4: initing game
    */
    int roomStep = 0;

    /// <summary>
    /// Removes only the properties this flow publishes at the current step. Steps 0, 1 and 4 remove
    /// nothing.
    /// </summary>
    void RemoveRoomProperties()
    {
        switch (roomStep)
        {
            case 2:
                photon.RemoveRoomProperties(photon.Player2Ready);
                break;

            case 3:
                {
                    photon.RemoveRoomProperties(photon.Player2Ready);
                    photon.RemoveRoomProperties(photon.GameReadyToPlay);
                    break;
                }

            case 4:
                break;

            default:
                break;
        }
        // Always reset, so a later leave or a new match starts from step 0 whatever step was
        // reached.
        roomStep = 0;
    }
}
