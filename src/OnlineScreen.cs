/*
 * Runs the online matchmaking screen. Init wires the OnlineMenusPhoton callbacks, resets and
 * starts the intro tweens, and begins polling the backend for recent games; Init has to run before
 * the screen opens, because OnOpenFinished calls photon.Connect and starts a random fallback
 * timer. As room events arrive, roomStep moves forward: player 1 registers the game with the
 * backend (1), player 2 registers and sets the Player2Ready room property (2), the master client
 * runs a final check and sets GameReadyToPlay (3), and OnLoadGame loads the match (4). If the
 * fallback timer fires first while the screen is open, the screen leaves the room and asks the
 * backend for a game against an AI rival. roomStep is shared with RemoveRoomProperties, which uses
 * it to undo room properties on exit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DG.Tweening;
using welvalin.core;
using welvalin.util;
using welvalin.ui;
using obsaren.game;
using I2.Loc;
using TMPro;

public class
OnlineScreen : ScreenBase
{
#region Properties

	/// <summary>
	/// Status label. UpdateConnectionText writes to it from Photon progress messages and from match
	/// results.
	/// </summary>
	[SerializeField] TextMeshProUGUI infoConnectionTxt = null;
	/// <summary>
	/// Instantiated once for each game in the backend status response, and must carry an
	/// OnlineGameItem component.
	/// </summary>
	[SerializeField] GameObject prefabOnlineGame = null;
	[SerializeField] Button ButtonBack = null;
	/// <summary>
	/// Parent of the game rows. OnGetOnlineStatus sets its height to 110 units per game.
	/// </summary>
	[SerializeField] Transform pivotOnlineGames = null;
	/// <summary>
	/// Countdown slider, eased toward the counter on each tick of animateVisualTimer.
	/// </summary>
	[SerializeField] Slider timerSlider = null;
	/// <summary>
	/// Countdown label, set to the counter on each tick.
	/// </summary>
	[SerializeField] Text timerText = null;
	/// <summary>
	/// hideTimerVisual fades this group's alpha to 0.
	/// </summary>
	[SerializeField] CanvasGroup timerGO = null;

	/// <summary>
	/// Radar pulse circles. animateRadar scales them from 0 to 1 and fades them out on endless
	/// restarting loops. Each one needs a CanvasGroup.
	/// </summary>
	[SerializeField] GameObject circle1 = null;
	[SerializeField] GameObject circle2 = null;
	[SerializeField] GameObject circle3 = null;

	/// <summary>
	/// Radar line graphics. Each rotates to 720 degrees on Z and back again, forever, at its own
	/// speed.
	/// </summary>
	[SerializeField] GameObject lines1 = null;
	[SerializeField] GameObject lines2 = null;
	[SerializeField] GameObject lines3 = null;
	[SerializeField] GameObject lines4 = null;
	[SerializeField] GameObject radarAnimation = null;

	/// <summary>
	/// Pulse circles played by animationUserFindCircles once an opponent is found.
	/// </summary>
	[SerializeField] GameObject circle1User = null;
	[SerializeField] GameObject circle2User = null;
	[SerializeField] GameObject circle3User = null;

	/// <summary>
	/// Shown with a fade and a shake when a rival is found. It needs a CanvasGroup, because
	/// setDefaultStyle and hideRadar fade it.
	/// </summary>
	[SerializeField] GameObject userFindedBlock = null;
	[SerializeField] GameObject UserOkIcon = null;

  /// <summary>
  /// Its alpha runs back and forth toward 0.4 for as long as the screen lives.
  /// </summary>
  public CanvasGroup LensFlare = null;

  /// <summary>
  /// setDefaultStyle moves it 400 units left of its captured X, and initAnimate slides it back.
  /// </summary>
  public GameObject sidebarLastGames = null;
  public GameObject radar = null;

#endregion

#region Variables

	/// <summary>
	/// Seconds before the AI fallback starts. OnOpenFinished replaces the inspector value with a
	/// random 10 to 24.
	/// </summary>
	[SerializeField][Tooltip("seconds to wait")] int timerToFoundRivalLeft = 180;
	/// <summary>
	/// Countdown start. setTimerVisual resets it to 30 on every open, whatever the inspector holds.
	/// </summary>
	[SerializeField][Tooltip("seconds show timer")] int timerVisualShowSegs = 30;

	private OnlineMenusPhoton  photon;
	/// <summary>
	/// Seconds between backend polls of the recent-games list.
	/// </summary>
	private float timerLeft = 20;
	/// <summary>
	/// Failure limit shared by the four send methods. With 2, the first failure shows a retry popup
	/// and the second shows the error text and resets the count.
	/// </summary>
	private int numTimesRetry = 2;
	/// <summary>
	/// Shared by every send method, so failures from different requests add up together.
	/// </summary>
	private int retryCount = 0;
	private List<OnlineGameItem> onlineGamesList = new List<OnlineGameItem>();
	/// <summary>
	/// Internet error popup, cached in Init and reused for retry prompts.
	/// </summary>
	private InternetErrorPopupScreen scr;
	private Action OnErrorConnecting;
	/// <summary>
	/// Id of the pending poll timer. CheckForNewData sets it to 0, because the timer that called it
	/// has already fired.
	/// </summary>
	private uint timerRefreshId;
	/// <summary>
	/// Id of the pending AI fallback timer. It is 0 after the timer fires.
	/// </summary>
	private uint timerForRivalIAId = 0;

	private  PopupInfoScreen popupScreen;
	/// <summary>
	/// Handshake progress: 0 none, 1 player 1 registered, 2 Player2Ready set, 3 GameReadyToPlay
	/// set, 4 game loading. RemoveRoomProperties reads it.
	/// </summary>
	private int roomStep = 0;
	/// <summary>
	/// Set once the AI fallback starts. It makes the Photon room callbacks ignore later events.
	/// </summary>
	private bool loadIAGame = false;

	//POSITIONS
	float positionSidebarX;

#endregion

#region Audio
	/// <summary>
	/// Clips played at entry, at the start of the radar animation, and when an opponent is found.
	/// </summary>
	[Header("Audio")]
	[SerializeField] AudioClip EnterViewSearchOponent = null;
	[SerializeField] AudioClip searchOponent = null;
	[SerializeField] AudioClip OponentFinded = null;
#endregion

#region Methods



	/// <summary>
	/// onclose is stored as OnScreenCloseDone and runs when the screen finishes closing, unless a
	/// button clears it first.
	/// </summary>
	public void Init(Action onclose)
	{
		//cache
		if (scr == null) scr = Core.instance.screens.GetScreen<InternetErrorPopupScreen> ();
		if (popupScreen == null)	popupScreen = Core.instance.screens.GetScreen<PopupInfoScreen>();

		OnScreenCloseDone = onclose;

		// Navigation
		this.navigation.SelectFirstItem ();
		// The Photon component sits on the same GameObject. Each handler is assigned with =, so
		// calling Init again replaces the handlers rather than adding more.
		photon = GetComponent<OnlineMenusPhoton>();
		photon.On1PlayerOnRoom = On1PlayerOnRoom;
		photon.On2PlayerOnRoom = On2PlayerOnRoom;
		photon.OnLoadGame = OnInitGame;
		photon.OnPlayer2Ready = OnPlayer2ReadyToPlay;
		photon.OnConnectionInfo = UpdateConnectionText;
		photon.OnPlayerDisconnected = OnPlayerDisconnected;

		// Online mode and flags are set here and again when the match starts, because the AI path
		// switches them to singleplayer.
		UserDataController.instance.setGameMode (E_GameMode.ONLINE,false);
		Globals.AddValue (E_GlobalsToCheck.IS_ONLINE_GAME, true);
		Globals.AddValue (E_GlobalsToCheck.RIVAL_DISCONNECTED, false);

		// Must run before setDefaultStyle. If the order were swapped, the captured X would already
		// be shifted 400 units left and the sidebar would never return to its place.
		getDefaultPositions();
		setDefaultStyle();

		initAnimate();
		animateRadar();

		// Starts the poll loop. Each response schedules the next poll.
		CheckForNewData ();
	}

	/// <summary>
	/// Clears every Photon handler so the component cannot call into this screen once it is gone.
	/// </summary>
	public override void Destroy()
	{
		base.Destroy();

		// Guarded because Destroy may run without Init ever having set photon.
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

	protected override void OnOpenFinished()
	{
		base.OnOpenFinished();
		// checkBackButton runs later and may disable controls again during onboarding.
		EnableControls ();
		setTimerVisual();

		//sendGameAnalytics
		MPAnalytics.sendEvent("OnlineView", new Dictionary<string,object> {{ "View", "Open" }});


		//modal change nickname
		checkBackButton();

		//connect online
		photon.Connect(OnErrorCallback);
		UserDataController.instance.setGameMode (E_GameMode.ONLINE,false);
		// R.Next(10,25) returns 10 to 24. For example, 17 starts the AI game 17 seconds after
		// opening, unless OnPlayer2ReadyToPlay or LoadGameOnlineScene stops the timer first.
		System.Random R = new System.Random();
		timerToFoundRivalLeft = R.Next(10,25);
		// The callback reaches this screen through the timer's context rather than by capturing
		// it.
		timerForRivalIAId = Core.instance.timer.StartTimerId (timerToFoundRivalLeft, this, (TimerClass cacheAction) => { (cacheAction.context as OnlineScreen).TimeOutNoRivalFoundCallback(); });
	}

	/// <summary>
	/// Resets the handshake state and stops both timers, so a later reopen starts clean.
	/// deactivateVisualTimer sets the counter to 0, which ends the once-per-second countdown ticks.
	/// </summary>
	protected override void OnCloseFinished()
	{
		base.OnCloseFinished();
		OnScreenCloseDone = null;
		DisableControls();
		deactivateVisualTimer();

		loadIAGame = false;
		roomStep = 0;

		CleanUpList();
		Core.instance.timer.StopTimerWithID (timerRefreshId);
		Core.instance.timer.StopTimerWithID (timerForRivalIAId);
	}

	/// <summary>
	/// When the flag is 2, the back button and controls are disabled, and the flag moves to 3 so
	/// this happens only once. A later EnableControls leaves ButtonBack non-interactable.
	/// </summary>
	void checkBackButton(){
		//temporary disable back button
		if( UserDataController.instance.appInternalConfig.modalChangeNicknameShown == 2){
			ButtonBack.interactable = false;
			DisableControls();
			UserDataController.instance.appInternalConfig.modalChangeNicknameShown = 3;
			Debug.Log("Disable Back Button Tutorial onboarding");
		}
	}

	public override void EnableControls()
	{
		base.EnableControls();// this has to be first
	}

	public override void DisableControls()
	{
		base.DisableControls();// this has to be first
	}

	/// <summary>
	/// Empties the list before the request so the response rebuilds it from scratch.
	/// </summary>
	void
	CheckForNewData()
	{
		timerRefreshId = 0;
		CleanUpList ();
		BackEndManager.Instance.GetOnlineStatus (OnGetOnlineStatus);
	}

	/// <summary>
	/// If parsing fails, the poll is rescheduled and nothing else happens. If Success is 1, the
	/// rows are rebuilt. Every path schedules the next poll, so polling goes on every timerLeft
	/// seconds until a timer stop.
	/// </summary>
	void
	OnGetOnlineStatus(string response)
	{
		BackEndManager.OnlineStatusResponse res = null;

		try
		{
			// JsonUtility throws on malformed JSON. The catch leaves res null, which the check
			// below handles.
			res = JsonUtility.FromJson <BackEndManager.OnlineStatusResponse>(response);
		}
		catch (Exception e)
		{
			Debug.Log ("error not parsing json BackEndManager.OnlineStatusResponse");
		}

		if (res == null) {
			timerRefreshId = Core.instance.timer.StartTimerId (timerLeft, this, (TimerClass cacheAction) => { (cacheAction.context as OnlineScreen).CheckForNewData (); });
			return;
		}

		if (res.Success == 1) {
			Debug.LogError ("Total Games: " + res.Games.Count);

			//redimension pivotOnlineGames
			var rt = pivotOnlineGames.GetComponent<RectTransform> ();
			var rt1 = rt.rect;
			// Row height is 110 units, so 5 games make the content 550 units tall. The width keeps
			// the current rect width.
			rt1.height = res.Games.Count*110;
			rt.sizeDelta = new Vector2(rt.rect.width, rt1.height);

			for (int i = 0; i < res.Games.Count; i++)
			{
				// Each row is parented with worldPositionStays false, so it takes its layout from
				// pivotOnlineGames.
				GameObject item = UnityEngine.Object.Instantiate(prefabOnlineGame);
				item.transform.SetParent (pivotOnlineGames, false);
				OnlineGameItem g = item.GetComponent <OnlineGameItem>();

				// True for every Finished value other than 1.
				bool firstPlayerWon = res.Games[i].Finished == 1 ? false : true;

				g.Configure(res.Games[i].User1,
										res.Games[i].User2,
										res.Games[i].User1Trophies.ToString(),
										res.Games[i].User2Trophies.ToString(),
										res.Games[i].User1Rounds.ToString(),
										res.Games[i].User2Rounds.ToString(),
										res.Games[i].User1Round1.ToString(),
										res.Games[i].User1Round2.ToString(),
										res.Games[i].User1Round3.ToString(),
										res.Games[i].User2Round1.ToString(),
										res.Games[i].User2Round2.ToString(),
										res.Games[i].User2Round3.ToString(),
										firstPlayerWon, i
										);
				// Kept so CleanUpList can destroy the rows before the next rebuild.
				onlineGamesList.Add (g);
			}
		}

		timerRefreshId = Core.instance.timer.StartTimerId (timerLeft, this, (TimerClass cacheAction) => { (cacheAction.context as OnlineScreen).CheckForNewData (); });
	}

	/// <summary>
	/// Clearing OnScreenCloseDone before closing stops the Init callback from firing.
	/// CollectionScreen gets MenuScreen's OnClosedScreenOnTop, so closing the collection hands
	/// control to the menu, not to this screen.
	/// </summary>
	void
	BtnCreateDeck()
	{
		//sendGameAnalytics
		MPAnalytics.sendEvent("OnlineView", new Dictionary<string,object> {{ "Action", "Create deck" }});

		this.DisableControls ();
		this.OnScreenCloseDone = null;
		this.CloseScreen ();

		var scr = Core.instance.screens.GetScreen<CollectionScreen> ();
		var scr2 = Core.instance.screens.GetScreen<MenuScreen> ();

		scr.Init(scr2.OnClosedScreenOnTop);
		scr.OpenScreen();
	}

	/// <summary>
	/// The local scr here is the share modal and shadows the error-popup field. Both timers stop
	/// while the modal is open, and OnClosedScreenOnTop restarts them when it closes.
	/// </summary>
	void
	BtnShareOnline()
	{
		//sendGameAnalytics
		MPAnalytics.sendEvent("ShareModal", new Dictionary<string,object> {{ "Action", "Show modal" }});

		DisableControls ();
		ShareModalVIew scr = Core.instance.screens.GetScreen <ShareModalVIew> ();
		scr.Init(OnClosedScreenOnTop);
		scr.OpenScreen ();
		Core.instance.timer.StopTimerWithID (timerRefreshId);
		Core.instance.timer.StopTimerWithID (timerForRivalIAId);
	}

	/// <summary>
	/// The fallback timer restarts with the full timerToFoundRivalLeft, not with the time that was
	/// left.
	/// </summary>
	void OnClosedScreenOnTop()
	{
		EnableControls ();
		timerRefreshId = Core.instance.timer.StartTimerId (timerLeft, this, (TimerClass cacheAction) => { (cacheAction.context as OnlineScreen).CheckForNewData (); });
		timerForRivalIAId = Core.instance.timer.StartTimerId (timerToFoundRivalLeft, this, (TimerClass cacheAction) => { (cacheAction.context as OnlineScreen).TimeOutNoRivalFoundCallback(); });
	}

	/// <summary>
	/// Stops the timers and clears the online flag before closing, so no poll or fallback can fire
	/// after leaving.
	/// </summary>
	void
	BtnBack()
	{
		Debug.Log ("btn back");

		Core.instance.timer.StopTimerWithID (timerRefreshId);
		Core.instance.timer.StopTimerWithID (timerForRivalIAId);
		Globals.AddValue (E_GlobalsToCheck.IS_ONLINE_GAME, false);

		DisableControls ();
		CloseScreen();

		//sendGameAnalytics
		MPAnalytics.sendEvent("OnlineView", new Dictionary<string,object> {{ "View", "Close" }});

		//do this no matter what happens
		BackEndManager.Instance.ExitOnlineGame (photon.roomNameId, (string response) => {
			Debug.Log ("CloseButton exit online game= " + response);
		}, (bool noInternet) => {}
		);

		loadIAGame = false;
		// Properties are removed according to roomStep before LeaveRoom, while the client is still
		// in the room.
		RemoveRoomProperties ();
		photon.LeaveRoom ();

	}

	/// <summary>
	/// The fallback timer has fired, so its id is cleared and polling stops. If the screen has
	/// already closed, nothing else happens.
	/// </summary>
	private void TimeOutNoRivalFoundCallback()
	{
		timerForRivalIAId = 0;
		Core.instance.timer.StopTimerWithID (timerRefreshId);

		if (isOpen) {

			RemoveRoomProperties ();
			photon.LeaveRoom ();
			DisableControls ();
			UpdateConnectionText (ScriptLocalization.Get("Online/RivalConnected"));

			// From here on, the Photon room callbacks return at once, so a late rival cannot start
			// a second handshake.
			loadIAGame = true;

			//sendGameAnalytics
			MPAnalytics.sendEvent("OnlineView", new Dictionary<string,object> {{ "Action", "Start IA" }});

			Globals.AddValue(E_GlobalsToCheck.IS_ONLINE_GAME,false);
			UserDataController.instance.setGameMode (E_GameMode.SINGLEPLAYER,true);
			// Uses the locally selected deck and the Photon room name. The backend answer arrives
			// in OnSendNewGameCompletedForFakeIA.
			SendNewGameDataIA (UserDataController.instance.userData.decks [UserDataController.instance.deckLocalSelected].Id,
				photon.roomNameId);
		}
	}

	/// <summary>
	/// Runs 1.5 seconds after a successful AI game request. The loading-screen fade calls
	/// LoadIAGame, which enters the gameplay scene in singleplayer mode.
	/// </summary>
	private void CloseInfoPopup()
	{
		Debug.Log ("close info popup");
		popupScreen.CloseScreen();

		Core.instance.timer.StopTimerWithID (timerRefreshId);
		Core.instance.FadeInLoadingScreen(ScriptLocalization.Get("UI/Loading"), LoadIAGame, 1, 0);
		Globals.AddValue(E_GlobalsToCheck.IS_ONLINE_GAME,false);
		UserDataController.instance.setGameMode (E_GameMode.SINGLEPLAYER,true);
	}

	/// <summary>
	/// Runs 5 seconds after the no-users popup opens. It resets the handshake state, restarts
	/// polling and reconnects Photon, so matchmaking starts over.
	/// </summary>
	private void CloseInfoPopupWithNoUsersFound()
	{
		Debug.Log ("CloseInfoPopupWithNoUsersFound");
		popupScreen.CloseScreen();

		EnableControls ();
		loadIAGame = false;
		roomStep = 0;
		CheckForNewData ();
		photon.Connect(OnErrorCallback);
		UserDataController.instance.setGameMode (E_GameMode.ONLINE,false);
	}

	private void LoadIAGame()
	{
		GameplayScene gameScene = new GameplayScene ();
		Core.instance.EnterNewScene (gameScene);
	}

	/// <summary>
	/// The extra argument 1 separates this request from the player requests. Retries run on the
	/// failure callback when errorOk is false. With numTimesRetry 2, the first failure opens the
	/// retry popup and the second shows the error text and resets retryCount.
	/// </summary>
	private void SendNewGameDataIA(int deckId, String roomname)
	{
		BackEndManager.Instance.NewGameOnline(roomname, deckId, 1, OnSendNewGameCompletedForFakeIA, delegate(bool errorOk) {

			if(!errorOk)
			{
				retryCount++;
				if( retryCount >= numTimesRetry)
				{
					UpdateConnectionText("ERROR, CANNOT CONNECT WITH SERVER");
					retryCount = 0;
					// At the limit, the popup is closed instead of being offered again.
					if (scr.isOpen) scr.CloseScreen();
				}
				else
				{
					if (scr != null)
					{
						// The retry action calls this method again with the same deck and room.
						scr.Init(()=>{
							SendNewGameDataIA (deckId, roomname);
						},false);

						// If the popup is already open from an earlier failure, it is only
						// re-enabled.
						if (!scr.isOpen) {
							scr.OpenScreen ();
						}else{
							scr.EnableControls();
						}

					}
				}
			}

		});
	}

	/// <summary>
	/// The radar is hidden before parsing, so the found-rival animation plays even when the request
	/// then fails.
	/// </summary>
	private void OnSendNewGameCompletedForFakeIA(string response)
	{
		Debug.Log("OnSendNewGameCompletedForFakeIA "+ response);
		UpdateConnectionText( ScriptLocalization.Get("Online/RivalConnected"));
		hideRadar();

		// Cleared first so that a failed parse cannot leave the previous game's response in place.
		UserDataController.instance.newGameResponse = null;

		try
		{
			UserDataController.instance.newGameResponse = JsonUtility.FromJson <BackEndManager.NewGameResponse>(response);
		}
		catch(Exception e)
		{
			Debug.Log ("error not parsing json BackEndManager.NewGameResponse in online screen");
		}

		// An unparsable response and Success other than 1 take the same path: gameID -1, a popup,
		// and a matchmaking restart after 5 seconds.
		if (UserDataController.instance.newGameResponse == null) {
			UserDataController.instance.gameID = -1;

			popupScreen.Init(ScriptLocalization.Get("Popup/ErrorNoUsersOnlineTitle").ToUpper(),ScriptLocalization.Get("Popup/ErrorNoUsersOnlineMessage"));
			popupScreen.OpenScreen();

			Core.instance.timer.StartTimer (5f, this, (TimerClass cacheAction) => { (cacheAction.context as OnlineScreen).CloseInfoPopupWithNoUsersFound (); });

			return;
		}


		if (UserDataController.instance.newGameResponse.Success == 1)
		{
			if(scr != null && scr.isOpen )
			{
				scr.CloseScreen();
			}

			Debug.LogError("3 Rival NickName: "+UserDataController.instance.newGameResponse.UserRivalNickname);
			Debug.LogError("3 Rival Trophies: "+UserDataController.instance.newGameResponse.UserRivalTrophies);

			// The rival data and reward values are copied into UserDataController for the gameplay
			// scene.
			UserDataController.instance.rivalName = UserDataController.instance.newGameResponse.UserRivalNickname;
			UserDataController.instance.rivalTrophies = UserDataController.instance.newGameResponse.UserRivalTrophies ;
			UserDataController.instance.rivalRank = UserDataController.instance.newGameResponse.UserRivalRank ;
			UserDataController.instance.rivalAvatarCard = UserDataController.instance.newGameResponse.UserRivalCardAvatar;

			UserDataController.instance.increaseTrophiesWin = UserDataController.instance.newGameResponse.OutcomeTrophiesWinning;
			UserDataController.instance.decreaseTrophiesLoose= UserDataController.instance.newGameResponse.OutcomeTrophiesLoosing;
			UserDataController.instance.GoldWinning = UserDataController.instance.newGameResponse.OutcomeGoldWinning;

			E_CardFaction faction = E_CardFaction.NEUTRAL;
			faction = LogicController.GetFactionFromString(UserDataController.instance.userData.decks [UserDataController.instance.deckLocalSelected].FactionEnum);
			UserDataController.instance.playerCardsFaction=faction;

			faction = E_CardFaction.NEUTRAL;
			faction = LogicController.GetFactionFromString(UserDataController.instance.newGameResponse.FactionRival);
			UserDataController.instance.rivalCardsFaction=faction;

			// gameID is -1 on every failure path and the backend Id on success.
			UserDataController.instance.gameID = UserDataController.instance.newGameResponse.Id;

			UpdateConnectionText( ScriptLocalization.Get("Online/LetsGo"));
			Core.instance.timer.StartTimer (1.5f, this, (TimerClass cacheAction) => { (cacheAction.context as OnlineScreen).CloseInfoPopup(); });
		}
		else
		{
			UserDataController.instance.gameID = -1;

			popupScreen.Init(ScriptLocalization.Get("Popup/ErrorNoUsersOnlineTitle").ToUpper(),ScriptLocalization.Get("Popup/ErrorNoUsersOnlineMessage"));
			popupScreen.OpenScreen();
			Core.instance.timer.StartTimer (5f, this, (TimerClass cacheAction) => { (cacheAction.context as OnlineScreen).CloseInfoPopupWithNoUsersFound (); });

		}
	}

	/// <summary>
	/// Both timers stop first so that neither the fallback nor a poll can fire during loading. The
	/// 0.1 second delay lets hideRadar start before the online data is set.
	/// </summary>
	void
	LoadGameOnlineScene()
	{
		Core.instance.timer.StopTimerWithID (timerForRivalIAId);
		Core.instance.timer.StopTimerWithID (timerRefreshId);
		hideRadar();
		DisableControls();
		Core.instance.timer.StartTimer (0.1f, this, (TimerClass cacheAction) => { (cacheAction.context as OnlineScreen).SetOnlineDataToStart(); });
	}

	/// <summary>
	/// Begins the loading fade. Its callback, StartOnlineAfterFadeoutCallback, enters the gameplay
	/// scene.
	/// </summary>
	void SetOnlineDataToStart()
	{
		Globals.AddValue (E_GlobalsToCheck.IS_ONLINE_GAME, true);
		UserDataController.instance.setGameMode (E_GameMode.ONLINE,false);

		Core.instance.FadeInLoadingScreen (ScriptLocalization.Get("UI/Cargando"), StartOnlineAfterFadeoutCallback, 1.6f, 0);

		photon.inRoom = false;

		// Each client picks the id the other one does not, so the master client is always player 1
		// and the other client player 2.
		if (PhotonNetwork.isMasterClient) {
			UserDataController.instance.playerIdOnline = 1;
			UserDataController.instance.rivalIdOnline = 2;
		} else {
			UserDataController.instance.playerIdOnline = 2;
			UserDataController.instance.rivalIdOnline = 1;
		}

		//random the same for both
		UserDataController.instance.randomSeed = BitConverter.ToInt32(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(PhotonNetwork.room.Name)), 0);

		// A fresh GameObject hosts OnlinePhoton, which is initialised with this client's player
		// id.
		GameObject onlineGO = new GameObject ("PhotonOnlineGO");
		onlineGO.AddComponent<OnlinePhoton>();

		onlineGO.GetComponent<OnlinePhoton> ().Init(UserDataController.instance.playerIdOnline);
	}

	/// <summary>
	/// The online flag and mode are set again right before the scene change.
	/// </summary>
	void StartOnlineAfterFadeoutCallback()
	{
		Debug.Log("start after fade out");
		Globals.AddValue(E_GlobalsToCheck.IS_ONLINE_GAME, true);
		UserDataController.instance.setGameMode (E_GameMode.ONLINE,false);

		//sendGameAnalytics
		MPAnalytics.sendEvent("OnlineView", new Dictionary<string,object> {{ "Action", "Start Online" }});

		GameplayScene gameScene = new GameplayScene ();
		Core.instance.EnterNewScene (gameScene);


	}

	/// <summary>
	/// Ignored once the screen is closed or the AI path has started. Otherwise this client
	/// registers as player 1 with its selected deck.
	/// </summary>
	void On1PlayerOnRoom(string roomname)
	{
		if (isOpen == false || loadIAGame == true){
			return;
		}

		Debug.Log ("on 1 player on room");
		SendNewGameDataPlayer1 (UserDataController.instance.userData.decks [UserDataController.instance.deckLocalSelected].Id,roomname);
	}

	/// <summary>
	/// Only the non-master client registers as player 2.
	/// </summary>
	void On2PlayerOnRoom(string roomname)
	{
		if (isOpen == false || loadIAGame == true){
			return;
		}

		Debug.Log("joined room callback for 2 players");

		if (!photon.isMasterClient) {

			SendNewGameDataPlayer2 (UserDataController.instance.userData.decks [UserDataController.instance.deckLocalSelected].Id,roomname);
		}
	}

	/// <summary>
	/// The master client stops the AI fallback first, so the AI game cannot start in the middle of
	/// the handshake. It then sends the final check.
	/// </summary>
	void OnPlayer2ReadyToPlay(string roomname)
	{

		if (isOpen == false || loadIAGame == true){
			return;
		}

		if (photon.isMasterClient) {

			Core.instance.timer.StopTimerWithID (timerForRivalIAId);
			SendNewGameDataPlayer1FinalCheck (UserDataController.instance.userData.decks [UserDataController.instance.deckLocalSelected].Id, roomname);
		}
	}

	/// <summary>
	/// Re-enables controls after a connection error so the user can still go back.
	/// </summary>
	void OnErrorCallback()
	{
		EnableControls();
	}

	/// <summary>
	/// Undoes this client's room properties according to roomStep, which also resets it to 0. It
	/// then leaves the room and tells the backend. The backend's success and no-internet callbacks
	/// both reconnect, so matchmaking resumes either way.
	/// </summary>
	void OnPlayerDisconnected()
	{
		RemoveRoomProperties ();
		photon.LeaveRoom ();
		BackEndManager.Instance.ExitOnlineGame (photon.roomNameId, (string response) => {
			Debug.Log ("CloseButton exit online game= " + response);
			ReconnectOnline();
		}, (bool noInternet) => {ReconnectOnline();}
		);
	}

	void ReconnectOnline()
	{
		photon.Connect (OnErrorCallback);
		UserDataController.instance.setGameMode (E_GameMode.ONLINE,false);
	}

	void UpdateConnectionText(string msg)
	{
		infoConnectionTxt.text = msg;
	}

	/// <summary>
	/// Steps 1 to 4 are set by the backend success handlers and by OnInitGame. RemoveRoomProperties
	/// relies on them to know what to undo.
	/// </summary>
	void OnPlayer1ContactedWithServer()
	{
		roomStep = 1;
	}

	void OnPlayer2ContactedWithServer()
	{
	  roomStep = 2;
		// Setting Player2Ready publishes that player 2 is registered.
		photon.SetRoomProperties (photon.Player2Ready);
	}

	void OnFinalCheckToPlay()
	{
		roomStep = 3;
		// GameReadyToPlay is set once the master client's final check succeeds.
		photon.SetRoomProperties (photon.GameReadyToPlay);
	}

	void OnInitGame()
	{
		// Step 4 tells RemoveRoomProperties that the game has started and the room is left as it
		// is.
		roomStep = 4;
		LoadGameOnlineScene ();
	}

	/// <summary>
	/// Player 1 registration. Retries run only when the failure reports noInternet. At the retry
	/// limit, the ErrorConnection room property is also set.
	/// </summary>
	void SendNewGameDataPlayer1(int deckId, String roomname)
	{
		BackEndManager.Instance.NewGameOnline(roomname, deckId, OnSendNewGameCompletedPlayer1, delegate(bool noInternet) {

			if(noInternet)
			{
				retryCount++;

				if( retryCount >= numTimesRetry)
				{
					UpdateConnectionText("ERROR, CANNOT CONNECT WITH SERVER");
					retryCount = 0;
					if (scr.isOpen) scr.CloseScreen();
					photon.SetRoomProperties (photon.ErrorConnection);
				}
				else
				{
					if (scr != null)
					{
						scr.Init(()=>{
							SendNewGameDataPlayer1 (deckId, roomname);
						},false);

						if (!scr.isOpen) {
							scr.OpenScreen ();
						}else{
							scr.EnableControls();
						}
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
	/// Player 2 registration. It has the same retry rules as player 1, and success leads to
	/// OnPlayer2ContactedWithServer.
	/// </summary>
	void SendNewGameDataPlayer2(int deckId, String roomname)
	{
		BackEndManager.Instance.NewGameOnline(roomname, deckId, OnSendNewGameCompletedPlayer2, delegate(bool noInternet) {

			if(noInternet)
			{
				retryCount++;

				if( retryCount >= numTimesRetry)
				{
					UpdateConnectionText("ERROR, CANNOT CONNECT WITH SERVER");
					retryCount = 0;
					if (scr.isOpen) scr.CloseScreen();
					photon.SetRoomProperties (photon.ErrorConnection);
				}
				else
				{
					if (scr != null)
					{
						scr.Init(()=>{
							SendNewGameDataPlayer2 (deckId,roomname);
						},false);

						if (!scr.isOpen) {
							scr.OpenScreen ();
						}else{
							scr.EnableControls();
						}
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
	/// Master client's final check. It has the same retry rules, and success leads to
	/// OnFinalCheckToPlay.
	/// </summary>
	void SendNewGameDataPlayer1FinalCheck(int deckId, String roomname)
	{
		BackEndManager.Instance.NewGameOnline(roomname, deckId, OnSendNewGameCompletedPlayer1FinalCheck, delegate(bool noInternet) {
			if(noInternet)
			{
				retryCount++;

				if( retryCount >= numTimesRetry)
				{
					UpdateConnectionText("ERROR, CANNOT CONNECT WITH SERVER");
					retryCount = 0;
					if (scr.isOpen) scr.CloseScreen();
					photon.SetRoomProperties (photon.ErrorConnection);
				}
				else
				{
					if (scr != null)
					{
						scr.Init(()=>{
							SendNewGameDataPlayer1FinalCheck (deckId, roomname);
						},false);

						if (!scr.isOpen) {
							scr.OpenScreen ();
						}else{
							scr.EnableControls();
						}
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
	/// On success it copies the rival and reward data and moves roomStep to 1. On a null parse or
	/// Success other than 1, gameID becomes -1 and roomStep stays where it was.
	/// </summary>
	void OnSendNewGameCompletedPlayer1(string response)
	{
		Debug.Log("OnSendNewGameCompletedPlayer1");

		UserDataController.instance.newGameResponse = null;

		try
		{
			UserDataController.instance.newGameResponse = JsonUtility.FromJson <BackEndManager.NewGameResponse>(response);
		}
		catch(Exception e)
		{
		}

		if (UserDataController.instance.newGameResponse == null) {
			UserDataController.instance.gameID = -1;
			return;
		}

		if (UserDataController.instance.newGameResponse.Success == 1) {
			if (scr != null && scr.isOpen)
			{
				scr.CloseScreen ();
			}

			Debug.LogError ("1 Rival NickName: " + UserDataController.instance.newGameResponse.UserRivalNickname);
			Debug.LogError ("1 Rival Trophies: " + UserDataController.instance.newGameResponse.UserRivalTrophies);

			UserDataController.instance.rivalName = UserDataController.instance.newGameResponse.UserRivalNickname;
			UserDataController.instance.rivalTrophies = UserDataController.instance.newGameResponse.UserRivalTrophies;
			UserDataController.instance.rivalRank = UserDataController.instance.newGameResponse.UserRivalRank;
			UserDataController.instance.rivalAvatarCard = UserDataController.instance.newGameResponse.UserRivalCardAvatar;

			UserDataController.instance.increaseTrophiesWin = UserDataController.instance.newGameResponse.OutcomeTrophiesWinning;
			UserDataController.instance.decreaseTrophiesLoose = UserDataController.instance.newGameResponse.OutcomeTrophiesLoosing;
			UserDataController.instance.GoldWinning = UserDataController.instance.newGameResponse.OutcomeGoldWinning;

			E_CardFaction faction = E_CardFaction.NEUTRAL;
			faction = LogicController.GetFactionFromString (UserDataController.instance.userData.decks [UserDataController.instance.deckLocalSelected].FactionEnum);
			UserDataController.instance.playerCardsFaction = faction;
				
			faction = E_CardFaction.NEUTRAL;
			faction = LogicController.GetFactionFromString (UserDataController.instance.newGameResponse.FactionRival);
			UserDataController.instance.rivalCardsFaction = faction;

			UserDataController.instance.gameID = UserDataController.instance.newGameResponse.Id;
			OnPlayer1ContactedWithServer ();
		}
		else {
			UserDataController.instance.gameID = -1;
		}
	}

	/// <summary>
	/// Same parsing as player 1, but success moves to step 2 and sets Player2Ready.
	/// </summary>
	void OnSendNewGameCompletedPlayer2(string response)
	{
		UserDataController.instance.newGameResponse = null;

		try
		{
			UserDataController.instance.newGameResponse = JsonUtility.FromJson <BackEndManager.NewGameResponse>(response);
		}
		catch(Exception e)
		{
		}

		if (UserDataController.instance.newGameResponse == null) {
			UserDataController.instance.gameID = -1;
			return;
		}

		if (UserDataController.instance.newGameResponse.Success == 1) {
			if (scr != null && scr.isOpen)
			{
				scr.CloseScreen ();

			}

			Debug.Log("2 Rival NickName: "+UserDataController.instance.newGameResponse.UserRivalNickname);
			Debug.Log("2 Rival Trophies: "+UserDataController.instance.newGameResponse.UserRivalTrophies);

			UserDataController.instance.rivalName = UserDataController.instance.newGameResponse.UserRivalNickname;
			UserDataController.instance.rivalTrophies = UserDataController.instance.newGameResponse.UserRivalTrophies;
			UserDataController.instance.rivalRank = UserDataController.instance.newGameResponse.UserRivalRank;
			UserDataController.instance.rivalAvatarCard = UserDataController.instance.newGameResponse.UserRivalCardAvatar;

			UserDataController.instance.increaseTrophiesWin = UserDataController.instance.newGameResponse.OutcomeTrophiesWinning;
			UserDataController.instance.decreaseTrophiesLoose = UserDataController.instance.newGameResponse.OutcomeTrophiesLoosing;
			UserDataController.instance.GoldWinning = UserDataController.instance.newGameResponse.OutcomeGoldWinning;

			E_CardFaction faction = E_CardFaction.NEUTRAL;
			faction = LogicController.GetFactionFromString (UserDataController.instance.userData.decks [UserDataController.instance.deckLocalSelected].FactionEnum);
			UserDataController.instance.playerCardsFaction = faction;

			faction = E_CardFaction.NEUTRAL;
			faction = LogicController.GetFactionFromString (UserDataController.instance.newGameResponse.FactionRival);
			UserDataController.instance.rivalCardsFaction = faction;

			UserDataController.instance.gameID = UserDataController.instance.newGameResponse.Id;

			OnPlayer2ContactedWithServer ();
		}
		else {
			UserDataController.instance.gameID = -1;
		}
	}

	/// <summary>
	/// Same parsing, but success moves to step 3 and sets GameReadyToPlay.
	/// </summary>
	void OnSendNewGameCompletedPlayer1FinalCheck(string response)
	{
		Debug.Log(response);

		UserDataController.instance.newGameResponse = null;

		try
		{
			UserDataController.instance.newGameResponse = JsonUtility.FromJson <BackEndManager.NewGameResponse>(response);
		}
		catch(Exception e)
		{
		}

		if (UserDataController.instance.newGameResponse == null) {
			UserDataController.instance.gameID = -1;
			return;
		}

		if (UserDataController.instance.newGameResponse.Success == 1) {
			if (scr != null && scr.isOpen)
			{
				scr.CloseScreen ();
			}

			Debug.LogError ("3 Rival NickName: " + UserDataController.instance.newGameResponse.UserRivalNickname);
			Debug.LogError ("3 Rival Trophies: " + UserDataController.instance.newGameResponse.UserRivalTrophies);

			UserDataController.instance.rivalName = UserDataController.instance.newGameResponse.UserRivalNickname;
			UserDataController.instance.rivalTrophies = UserDataController.instance.newGameResponse.UserRivalTrophies ;
			UserDataController.instance.rivalRank = UserDataController.instance.newGameResponse.UserRivalRank ;
			UserDataController.instance.rivalAvatarCard = UserDataController.instance.newGameResponse.UserRivalCardAvatar;

			UserDataController.instance.increaseTrophiesWin = UserDataController.instance.newGameResponse.OutcomeTrophiesWinning;
			UserDataController.instance.decreaseTrophiesLoose= UserDataController.instance.newGameResponse.OutcomeTrophiesLoosing;
			UserDataController.instance.GoldWinning = UserDataController.instance.newGameResponse.OutcomeGoldWinning;

			E_CardFaction faction = E_CardFaction.NEUTRAL;
			faction = LogicController.GetFactionFromString(UserDataController.instance.userData.decks [UserDataController.instance.deckLocalSelected].FactionEnum);
			UserDataController.instance.playerCardsFaction=faction;

			faction = E_CardFaction.NEUTRAL;
			faction = LogicController.GetFactionFromString(UserDataController.instance.newGameResponse.FactionRival);
			UserDataController.instance.rivalCardsFaction=faction;

			UserDataController.instance.gameID = UserDataController.instance.newGameResponse.Id;

			OnFinalCheckToPlay();
		}
		else {
			UserDataController.instance.gameID = -1;
		}
	}

	/// <summary>
	/// Resets the counter to 30 and starts the ticks. The first tick shows 29 at once, then one
	/// tick follows per second until 0, about 29 seconds later.
	/// </summary>
	void setTimerVisual()
	{
	  timerVisualShowSegs  = 30;
		timerSlider.maxValue = timerVisualShowSegs;
		timerSlider.value = timerVisualShowSegs;
		timerText.gameObject.SetActive(true);
		timerSlider.gameObject.SetActive(true);
		animateVisualTimer();
	}

	void animateVisualTimer()
	{
		// With the counter at 0, no tick is scheduled. That is how deactivateVisualTimer and
		// hideRadar end the chain.
		if(timerVisualShowSegs > 0)
		{
			timerVisualShowSegs--;
			timerSlider.DOValue(timerVisualShowSegs,0.2f);
			timerText.text = timerVisualShowSegs.ToString();
			// The tick timer id is not stored, so only the counter can end the chain.
			Core.instance.timer.StartTimerId (1f, this, (TimerClass cacheAction) => { (cacheAction.context as OnlineScreen).animateVisualTimer();});
		}
	}

	void hideTimerVisual()
	{
		// Only fades the group. deactivateVisualTimer is what turns the objects off.
		timerGO.DOFade(0,0.4f);
	}

	/// <summary>
	/// Setting the counter to 0 ends the tick chain. The null checks cover calls made while the
	/// screen is closing.
	/// </summary>
	void deactivateVisualTimer()
	{
	  timerVisualShowSegs  = 0;
		if(timerText != null) timerText.gameObject.SetActive(false);
		if(timerSlider != null) timerSlider.gameObject.SetActive(false);
	}

	/// <summary>
	/// Destroys each row's GameObject, walking backward, then empties the list so the next poll
	/// starts with no rows.
	/// </summary>
	void CleanUpList()
	{
		for (int i = onlineGamesList.Count - 1; i > -1; i--)
		{
			Destroy(onlineGamesList[i].gameObject);
		}

		onlineGamesList.Clear();
	}

#endregion

#region ANIMATIONS

// tweens auxiliar methods
	void getDefaultPositions()
	{
		// X
		positionSidebarX =  sidebarLastGames.GetComponent<RectTransform>().position.x;
	}

	/// <summary>
	/// Zero-duration tweens apply the start state at once: icon scale 0, found block and radar
	/// alpha 0, sidebar 400 units left of its captured X, and all circles at scale 0.
	/// </summary>
	void setDefaultStyle()
	{
		UserOkIcon.transform.DOScale(Vector3.zero,0);
		userFindedBlock.GetComponent<CanvasGroup>().DOFade(0,0);
		radar.GetComponent<CanvasGroup>().DOFade(0,0);

		sidebarLastGames.GetComponent<RectTransform>().DOMoveX(positionSidebarX-400,0);

		circle1.GetComponent<RectTransform>().DOScale(Vector3.zero,0);
		circle2.GetComponent<RectTransform>().DOScale(Vector3.zero,0);
		circle3.GetComponent<RectTransform>().DOScale(Vector3.zero,0);
		circle1User.GetComponent<RectTransform>().DOScale(Vector3.zero,0);
		circle2User.GetComponent<RectTransform>().DOScale(Vector3.zero,0);
		circle3User.GetComponent<RectTransform>().DOScale(Vector3.zero,0);
	}

	/// <summary>
	/// After a 0.1 second delay, the sidebar slides back to its captured X over 0.4 seconds while
	/// the radar fades in. The lens flare loops back and forth toward 0.4 alpha forever (-1).
	/// </summary>
	void initAnimate()
	{
		SoundsGamePool.instance.PlaySound(EnterViewSearchOponent);

		float duration = 0.4f;
		float delay = 0.1f;

		Ease type = Ease.OutQuart;

		//Move the sidebarLastGames player cards animation
		sidebarLastGames.GetComponent<RectTransform>().DOMoveX( positionSidebarX , duration).SetDelay(delay).SetEase(type);

		//Move the radar animation
		radar.GetComponent<CanvasGroup>().DOFade(1,duration).SetEase(type);

		LensFlare.DOFade(0.4f,0.7f).SetLoops(-1,LoopType.Yoyo);
  	}

	/// <summary>
	/// The three circles grow to full size and fade to 0 together, restarting forever. Their start
	/// delays are 0.5, 2.5 and 4.0 seconds and their durations 2, 3 and 4.5 seconds.
	/// </summary>
	void animateRadar()
	{
		SoundsGamePool.instance.PlaySound(searchOponent);

		//variables
		float durationFade = 0.5f;
		float delay = 0.5f;

		float speed1 = 2.5f;
		float speed2 = 4.0f;

		float speed3 = 2.0f;
		float speed4 = 3.0f;
		float speed5 = 4.5f;

		float speed6 = 3.0f;
		float speed7 = 4.5f;
		float speed8 = 6.5f;
		float speed9 = 10;

		// With FastBeyond360, the 720 degree target means two full turns, reversed each loop by
		// Yoyo. The line periods are 3, 4.5, 6.5 and 10 seconds.
		Vector3 targetRotate = new Vector3(0f, 0f, 720f);

		Ease type = Ease.Linear;

		//fade in
		radarAnimation.GetComponent<CanvasGroup>().DOFade(1,durationFade);

		//animations
		circle1.GetComponent<RectTransform>().DOScale(Vector3.one,speed3).SetDelay(delay).SetEase(type).SetLoops(-1,LoopType.Restart);
		circle2.GetComponent<RectTransform>().DOScale(Vector3.one,speed4).SetDelay(speed1).SetEase(type).SetLoops(-1,LoopType.Restart);
		circle3.GetComponent<RectTransform>().DOScale(Vector3.one,speed5).SetDelay(speed2).SetEase(type).SetLoops(-1,LoopType.Restart);

		circle1.GetComponent<CanvasGroup>().DOFade(0,speed3).SetDelay(delay).SetEase(type).SetLoops(-1,LoopType.Restart);
		circle2.GetComponent<CanvasGroup>().DOFade(0,speed4).SetDelay(speed1).SetEase(type).SetLoops(-1,LoopType.Restart);
		circle3.GetComponent<CanvasGroup>().DOFade(0,speed5).SetDelay(speed2).SetEase(type).SetLoops(-1,LoopType.Restart);

		// Lines animations
		lines1.GetComponent<RectTransform>().DORotate(targetRotate, speed6, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Yoyo).SetEase(type);
		lines2.GetComponent<RectTransform>().DORotate(targetRotate, speed7, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Yoyo).SetEase(type);
		lines3.GetComponent<RectTransform>().DORotate(targetRotate, speed8, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Yoyo).SetEase(type);
		lines4.GetComponent<RectTransform>().DORotate(targetRotate, speed9, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Yoyo).SetEase(type);
	}


	/// <summary>
	/// Plays the found sound and fades the radar out in 0.1 seconds, starting the timer fade when
	/// it begins. On completion, the radar is deactivated and the counter is set to 0, so
	/// animateVisualTimer schedules nothing and the countdown objects are hidden.
	/// </summary>
	void hideRadar()
	{
		SoundsGamePool.instance.PlaySound(OponentFinded);

		radar.GetComponent<CanvasGroup>().DOFade(0,0.1f).OnStart(()=>{
			hideTimerVisual();
		}).OnComplete(()=>{
			radar.gameObject.SetActive(false);
			timerVisualShowSegs  = 0;
			animateVisualTimer();
			deactivateVisualTimer();
		});

		// When the found block starts fading in, it shakes for 0.8 seconds at strength 1 with 10
		// vibrations, and the OK icon scales up after 0.1 seconds.
		userFindedBlock.GetComponent<CanvasGroup>().DOFade(1,0.3f).OnStart(()=>{
			userFindedBlock.transform.DOShakePosition(.8f,1f,10);
			UserOkIcon.transform.DOScale(Vector3.one,0.2f).SetDelay(0.1f);
			animationUserFindCircles();
		});
	}

	/// <summary>
	/// Same pulse as the radar circles, but faster. The delays are 0.3, 0.6 and 0.9 seconds and the
	/// durations 0.4, 0.8 and 1.2 seconds.
	/// </summary>
	void animationUserFindCircles()
	{
		float delay1 = 0.3f;
		float delay2 = 0.6f;
		float delay3 = 0.9f;

		float speed1 = 0.4f;
		float speed2 = 0.8f;
		float speed3 = 1.2f;

		Ease type = Ease.Linear;

		circle1User.GetComponent<RectTransform>().DOScale(Vector3.one,speed1).SetDelay(delay1).SetEase(type).SetLoops(-1,LoopType.Restart);
		circle2User.GetComponent<RectTransform>().DOScale(Vector3.one,speed2).SetDelay(delay2).SetEase(type).SetLoops(-1,LoopType.Restart);
		circle3User.GetComponent<RectTransform>().DOScale(Vector3.one,speed3).SetDelay(delay3).SetEase(type).SetLoops(-1,LoopType.Restart);

		circle1User.GetComponent<CanvasGroup>().DOFade(0,speed1).SetDelay(delay1).SetEase(type).SetLoops(-1,LoopType.Restart);
		circle2User.GetComponent<CanvasGroup>().DOFade(0,speed2).SetDelay(delay2).SetEase(type).SetLoops(-1,LoopType.Restart);
		circle3User.GetComponent<CanvasGroup>().DOFade(0,speed3).SetDelay(delay3).SetEase(type).SetLoops(-1,LoopType.Restart);
	}
#endregion

#region Helper Methods
	/// <summary>
	/// Step 2 removes Player2Ready, step 3 removes it and GameReadyToPlay, and steps 0, 1 and 4
	/// change nothing. roomStep then resets to 0, so calling this again does nothing.
	/// </summary>
	void RemoveRoomProperties()
	{
		switch (roomStep) {
		case 2:
			photon.RemoveRoomProperties (photon.Player2Ready);
			break;
		case 3:
			photon.RemoveRoomProperties (photon.Player2Ready);
			photon.RemoveRoomProperties (photon.GameReadyToPlay);
			break;
		case 4:
			//game started
			break;
		default:
			//no changes to room
			break;
		}
		roomStep = 0;
	}
#endregion

}
