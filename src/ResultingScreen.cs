/*
 * Runs the end-of-match result screen. Init stores both players' ResultData and the outcome, saves
 * tutorial progress on a win, fills labels, round markers, hexagon sprites and colours, sends
 * match results and analytics, then starts a chain of tweens. The chain goes stars, then modal,
 * then rounds and users, then rewards; each step is started from the previous tween's OnComplete
 * or OnStart, or from a timer. The shared `result` code, the two ResultData objects and the
 * OnCompleted callback tie these methods together. The caller's callback fires at most once,
 * either from the continue button or, in TUTORIAL_1, automatically after the rounds finish.
 */
using GameAnalyticsSDK;
using I2.Loc;
using System;
using System.Collections.Generic;
using DG.Tweening;
using welvalin.util;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using welvalin.core;
using welvalin.ui;

/// <summary>
/// Most serialized references are needed unconditionally: many methods call
/// GetComponent&lt;CanvasGroup&gt;, RectTransform, Image or ParticleSystem on them without checks.
/// A missing component on any of those objects throws partway through Init or inside a tween
/// callback.
/// </summary>
public class ResultingScreen : ScreenBase
{
	[SerializeField]
	public Image background;
	[SerializeField]
	public GameObject modalObject;
	[SerializeField]
	public GameObject starsBig;
	[SerializeField]
	public Image leftStarBig;
	[SerializeField]
	public Image centerStarBig;
	[SerializeField]
	public Image rightStarBig;
	[SerializeField]
	public GameObject particlesBackground;
	[SerializeField]
	public GameObject winBackgroundParticles;
	[SerializeField]
	public GameObject loseBackgroundParticles;
	[SerializeField]
	public GameObject crashModalParticles;
	[SerializeField]
	public Image modalImage;
	[SerializeField]
	public Image FlareImage;
	[SerializeField]
	public GameObject starsSmall;
	[SerializeField]
	public Image leftStarSmall;
	[SerializeField]
	public Image centerStarSmall;
	[SerializeField]
	public Image rightStarSmall;
	[SerializeField]
	public Text labelResult;
	[SerializeField]
	public Text labelRounds;
	[SerializeField]
	public GameObject round1, round2, round3;
	[SerializeField]
	public GameObject round1ParticlesWin, round2ParticlesWin, round3ParticlesWin;
	[SerializeField]
	public Text round1User1Label;
	[SerializeField]
	public Text round2User1Label;
	[SerializeField]
	public Text round3User1Label;
	[SerializeField]
	public Text round1User2Label;
	[SerializeField]
	public Text round2User2Label;
	[SerializeField]
	public Text round3User2Label;
	[SerializeField]
	public GameObject round1User1Image;
	[SerializeField]
	public GameObject round2User1Image;
	[SerializeField]
	public GameObject round3User1Image;
	[SerializeField]
	public GameObject round1User2Image;
	[SerializeField]
	public GameObject round2User2Image;
	[SerializeField]
	public GameObject round3User2Image;
	[SerializeField]
	public GameObject user1;
	[SerializeField]
	public GameObject user2;
	[SerializeField]
	public Image user1Avatar;
	[SerializeField]
	public Image user2Avatar;
	[SerializeField]
	public Text user1Name;
	[SerializeField]
	public Text user2Name;
	[SerializeField]
	public Text user1NameAlien;
	[SerializeField]
	public Text user2NameAlien;
	[SerializeField]
	public GameObject buttonContinue;
	[SerializeField]
	public GameObject BottomRewards;
	[SerializeField]
	public GameObject ELOObject;
	[SerializeField]
	public GameObject GoldObject;
	[SerializeField]
	public GameObject GoldLimitObject;
	[SerializeField]
	public Text ELOCounter;
	[SerializeField]
	public Text ELOMessage;
	[SerializeField]
	public Text GOLDCounter;
	[SerializeField]
	public Text GOLDMessage;
	[SerializeField]
	public GameObject HeaderGoldObject;
	[SerializeField]
	public GameObject HeaderEloObject;
	[SerializeField]
	public Text GoldCounterHeader;
	[SerializeField]
	public Text EloCounterHeader;
	[Header("Audio")]
	[SerializeField]
	private AudioClip roundState;
	[SerializeField]
	private AudioClip backWin;
	[SerializeField]
	private AudioClip backLose;
	[SerializeField]
	private AudioClip userState;
	[SerializeField]
	private AudioClip updateNumbers;
	[SerializeField]
	private AudioClip initWin;
	[SerializeField]
	private AudioClip initLose;
	[SerializeField]
	private AudioClip modalWin;
	[SerializeField]
	private AudioClip modalLose;
	[SerializeField]
	private AudioClip onlineState;
	[SerializeField]
	private AudioClip buttonActionTrue;

	private int result;
	/// <summary>
	/// Outcome passed to Init. SetData, ColorStyle, soundsStars, soundsModal and starsAnimation
	/// each branch on it. Any value other than USERWON or TIE takes the defeat path.
	/// </summary>
	private E_WinnerCondition winnerCondition;
	/// <summary>
	/// Cleared right after it is invoked in ButtonContinue and HideAnimationCode. A second trigger
	/// therefore does nothing until the next Init supplies a new callback.
	/// </summary>
	private Action OnCompleted;
	/// <summary>
	/// Set by setContentELO on a win or loss and then sent in the factionsBalance event. On a draw
	/// it is not reassigned there, so the event carries whatever the field already held.
	/// </summary>
	private string factionName = string.Empty;

	/// <summary>
	/// Plain holder for one side's match numbers, built by the caller and passed into Init. Only
	/// totalRounds, the three round scores and, for the bot analytics events, name are read on this
	/// screen.
	/// </summary>
	public class ResultData
	{
		public string name = string.Empty;
		public string factionLogoPath = string.Empty;
		/// <summary>
		/// Rounds won, compared against the other side's value by StarStyle and SendGameResults.
		/// setTutorialStars may overwrite it during Init.
		/// </summary>
		public int totalRounds;
		public int scoreRound1;
		public int scoreRound2;
		public int scoreRound3;

		public ResultData(string name, string factionLogoPath, int totalRounds, int scoreRound1, int scoreRound2, int scoreRound3)
		{
			this.name = name;
			this.factionLogoPath = factionLogoPath;
			this.totalRounds = totalRounds;
			this.scoreRound1 = scoreRound1;
			this.scoreRound2 = scoreRound2;
			this.scoreRound3 = scoreRound3;
		}
	}

	/// <summary>
	/// Held by reference. setTutorialStars writes to these objects, so the caller's own ResultData
	/// instances see the tutorial override.
	/// </summary>
	private ResultData user;
	private ResultData rival;

	/// <summary>
	/// The call order matters. UpdateDataPersistance runs before anything is shown. SetData must
	/// fill `result` before UsersData uses it, and it does, because SetData itself calls UsersData.
	/// StarStyle must run before SendGameResults so the tutorial round totals it forces are the
	/// ones reported.
	/// </summary>
	public void Init (E_WinnerCondition result, ResultData _user, ResultData _rival, System.Action oncomplete)
	{
		user = _user;
		rival = _rival;
		winnerCondition = result;
		// Tutorial progress is only advanced on a user win; draws and losses leave the onboarding
		// phase unchanged.
		if (winnerCondition == E_WinnerCondition.USERWON) {
			UpdateDataPersistance ( );
		}
		// Stops every sound before this screen's own clips start, so gameplay audio does not
		// overlap the result jingles played by the animation chain.
		Singleton<SoundsGamePool>.instance.StopAllAudio ( );
		OnCompleted = oncomplete;
		SetData ( );
		StarStyle ( );
		ColorStyle ( );
		// Sends the backend result and analytics on each Init. For TUTORIAL_1 and TUTORIAL_2 this
		// runs after setTutorialStars, so totals of 2 and 0 are sent whatever was passed in.
		SendGameResults ( );
		AnimationResulting ( );
		E_GameMode gameMode = Singleton<UserDataController>.instance.getGameModeSelected ( );
		// Only the five tutorial modes send Tutorial_Finished, carrying the mode's enum name. This
		// fires whatever the outcome was.
		if (gameMode == E_GameMode.TUTORIAL_0 ||
			gameMode == E_GameMode.TUTORIAL_1 ||
			gameMode == E_GameMode.TUTORIAL_2 ||
			gameMode == E_GameMode.TUTORIAL_3 ||
			gameMode == E_GameMode.TUTORIAL_4) {

			MPAnalytics.sendEvent ("Tutorial_Finished", new Dictionary<string, object> {
				{ "GameMode", gameMode.ToString ( ) }
			});
		}
	}

	/// <summary>
	/// Raises the shared animation multiplier to 1.4 once opening completes. Every tween on this
	/// screen created after that point runs 40% longer; for example, a 0.2 s fade takes 0.28 s.
	/// </summary>
	protected override void OnOpenFinished ()
	{
		base.OnOpenFinished ( );
		EnableControls ( );
		Singleton<AppLauncher>.instance.TimeMultiplierForAnimations = 1.4f;
	}

	/// <summary>
	/// Turns off the win and lose particles and hides the continue button so the next Init starts
	/// from a hidden button. It also restores the shared multiplier to 1 for other screens.
	/// </summary>
	protected override void OnCloseFinished ()
	{
		stopParticles ( );
		base.OnCloseFinished ( );
		DisableControls ( );
		Singleton<AppLauncher>.instance.TimeMultiplierForAnimations = 1f;
		buttonContinue.SetActive (false);
	}

	public override void EnableControls ()
	{
		base.EnableControls ( );
	}

	public override void DisableControls ()
	{
		base.DisableControls ( );
	}

	/// <summary>
	/// Invoked with no arguments and not called anywhere in this class. It disables controls first,
	/// so further input is ignored while the callback runs.
	/// </summary>
	void ButtonContinue ()
	{
		DisableControls ( );
		if (OnCompleted != null) {
			OnCompleted ( );
			OnCompleted = null;
		}
	}

	/// <summary>
	/// Sets `result` to 1 for a win, 2 for a loss and 0 for a draw. setContentGold and
	/// setContentELO branch on this number, so
	/// SetData must run before UsersData.
	/// </summary>
	void SetData ()
	{
		if (winnerCondition == E_WinnerCondition.USERWON) {
			labelResult.text = ScriptLocalization.Get ("UI/VICTORIA");
			loseBackgroundParticles.SetActive (false);
			winBackgroundParticles.SetActive (true);
			result = 1;
		}
		else if (winnerCondition == E_WinnerCondition.TIE) {
			labelResult.text = ScriptLocalization.Get ("UI/EMPATE");
			winBackgroundParticles.SetActive (false);
			loseBackgroundParticles.SetActive (false);
			result = 0;
		}
		else {
			labelResult.text = ScriptLocalization.Get ("UI/DERROTA");
			winBackgroundParticles.SetActive (false);
			loseBackgroundParticles.SetActive (true);
			result = 2;
		}
		// Uppercases whichever localized string was chosen above, so all three outcomes display in
		// capitals.
		labelResult.text = labelResult.text.ToUpper ( );
		// Rounds start fully transparent; animationRounds later fades them in one after another.
		round1.GetComponent<CanvasGroup> ( ).alpha = 0;
		round2.GetComponent<CanvasGroup> ( ).alpha = 0;
		round3.GetComponent<CanvasGroup> ( ).alpha = 0;
		RoundsData ( );
		UsersData ( );
	}

	void stopParticles ()
	{
		loseBackgroundParticles.SetActive (false);
		winBackgroundParticles.SetActive (false);
	}

	/// <summary>
	/// Writes each player's three round scores as plain integers, then applies the winner markers.
	/// For TUTORIAL_1 and TUTORIAL_2, hackTutorialOnboarding then replaces part of this.
	/// </summary>
	void RoundsData ()
	{
		round1User1Label.text = user.scoreRound1.ToString ( );
		round2User1Label.text = user.scoreRound2.ToString ( );
		round3User1Label.text = user.scoreRound3.ToString ( );
		round1User2Label.text = rival.scoreRound1.ToString ( );
		round2User2Label.text = rival.scoreRound2.ToString ( );
		round3User2Label.text = rival.scoreRound3.ToString ( );
		StyleRounds ( );
	}

	/// <summary>
	/// All six markers are enabled first, so a marker hidden by an earlier Init comes back before
	/// each round is judged again.
	/// </summary>
	void StyleRounds ()
	{
		round1User1Image.SetActive (true);
		round1User2Image.SetActive (true);
		round2User1Image.SetActive (true);
		round2User2Image.SetActive (true);
		round3User1Image.SetActive (true);
		round3User2Image.SetActive (true);
		// For each round, the lower score's marker is hidden and a tie hides both. For example,
		// user 5 against rival 3 leaves only round1User1Image visible.
		if (user.scoreRound1 > rival.scoreRound1) {
			round1User2Image.SetActive (false);
		} else if (user.scoreRound1 < rival.scoreRound1) {
			round1User1Image.SetActive (false);
		} else {
			round1User1Image.SetActive (false);
			round1User2Image.SetActive (false);
		}

		if (user.scoreRound2 > rival.scoreRound2) {
			round2User2Image.SetActive (false);
		} else if (user.scoreRound2 < rival.scoreRound2) {
			round2User1Image.SetActive (false);
		} else {
			round2User2Image.SetActive (false);
			round2User1Image.SetActive (false);
		}

		if (user.scoreRound3 > rival.scoreRound3) {
			round3User2Image.SetActive (false);
		} else if (user.scoreRound3 < rival.scoreRound3) {
			round3User1Image.SetActive (false);
		} else {
			round3User2Image.SetActive (false);
			round3User1Image.SetActive (false);
		}

		// A round 3 with 0 against 0 counts as not played, so its whole row is hidden.
		// animationRounds still tweens its CanvasGroup.
		if (user.scoreRound3 == 0 && rival.scoreRound3 == 0) {
			round3.SetActive (false);
		} else {
			round3.SetActive (true);
		}

		// Must come last, because for the two tutorial modes it overrides the labels and markers
		// set above.
		hackTutorialOnboarding ( );
	}

	/// <summary>
	/// For TUTORIAL_1 and TUTORIAL_2 it forces totals of 2 to 0. StarStyle then leaves every
	/// hexagon untouched and SendGameResults reports "2-0".
	/// </summary>
	void setTutorialStars ()
	{
		if (Singleton<UserDataController>.instance.getGameModeSelected ( ) == E_GameMode.TUTORIAL_1 ||
			Singleton<UserDataController>.instance.getGameModeSelected ( ) == E_GameMode.TUTORIAL_2) {
			user.totalRounds = 2;
			rival.totalRounds = 0;
		}
	}

	/// <summary>
	/// In the two tutorial modes only the round 2 row stays visible. Its labels are changed to show
	/// round 3 scores, and round 2's markers are kept as StyleRounds set them.
	/// </summary>
	void hackTutorialOnboarding ()
	{
		if (Singleton<UserDataController>.instance.getGameModeSelected ( ) == E_GameMode.TUTORIAL_1 ||
			Singleton<UserDataController>.instance.getGameModeSelected ( ) == E_GameMode.TUTORIAL_2) {
			round2User1Label.text = user.scoreRound3.ToString ( );
			round2User2Label.text = rival.scoreRound3.ToString ( );
			round1User1Label.gameObject.SetActive (false);
			round1User1Image.SetActive (false);
			round1User2Label.gameObject.SetActive (false);
			round1User2Image.SetActive (false);
			round3User1Label.gameObject.SetActive (false);
			round3User1Image.SetActive (false);
			round3User2Label.gameObject.SetActive (false);
			round3User2Image.SetActive (false);
			// The tweens below have zero duration, so they apply as immediate transforms through
			// DOTween. The row is enlarged to 1.4, lifted to local Y 40, and the user label is
			// shifted to local X -115.
			Vector3 scaleValue = new Vector3 (1.4f, 1.4f, 1.4f);
			float targetY = 40;
			float targetX = -115;
			round2User1Label.gameObject.transform.DOScale (scaleValue, 0);
			round2User1Image.gameObject.transform.DOScale (scaleValue, 0);
			round2User2Label.gameObject.transform.DOScale (scaleValue, 0);
			round2User2Image.gameObject.transform.DOScale (scaleValue, 0);
			round2User1Image.transform.DOLocalMoveY (targetY, 0);
			round2User1Label.gameObject.transform.DOLocalMoveX (targetX, 0);
			round2User1Label.gameObject.transform.DOLocalMoveY (targetY, 0);
			round2User2Label.gameObject.transform.DOLocalMoveY (targetY, 0);
			round2User2Image.transform.DOLocalMoveY (targetY, 0);
		}
	}

	/// <summary>
	/// Names and avatars come from UserDataController, not from the ResultData passed to Init. The
	/// avatar sprite path is GameConstants.FactionLogos, then the faction value, then "_small".
	/// </summary>
	void UsersData ()
	{
		user1Name.text = Singleton<UserDataController>.instance.playerName.ToUpper ( );
		user1NameAlien.text = Singleton<UserDataController>.instance.playerName.ToUpper ( );
		user2Name.text = Singleton<UserDataController>.instance.rivalName.ToUpper ( );
		user2NameAlien.text = Singleton<UserDataController>.instance.rivalName.ToUpper ( );
		// Resources.Load returns null for a path it cannot find, which leaves the Image with no
		// sprite.
		user1Avatar.sprite = Resources.Load<Sprite> (GameConstants.FactionLogos + Singleton<UserDataController>.instance.playerCardsFaction + "_small");
		user2Avatar.sprite = Resources.Load<Sprite> (GameConstants.FactionLogos + Singleton<UserDataController>.instance.rivalCardsFaction + "_small");
		// Rewards are filled in for every non-single-player mode and for single-player matches
		// flagged as fake online. A plain single-player match hides the reward strip and both
		// headers instead.
		if (Singleton<UserDataController>.instance.getGameModeSelected ( ) != E_GameMode.SINGLEPLAYER || Singleton<UserDataController>.instance.getFakeOnlineGame ( )) {
			setContentGold ( );
			setContentELO ( );
		}
		else {
			BottomRewards.SetActive (false);
			HeaderEloObject.SetActive (false);
			HeaderGoldObject.SetActive (false);
		}
	}

	/// <summary>
	/// Gold is only shown for a win. A win with zero or negative GoldWinning shows GoldLimitObject
	/// in place of the gold counter. A draw or loss hides both the gold header and the counter.
	/// </summary>
	void setContentGold ()
	{
		if (result == 1) {
			if (Singleton<UserDataController>.instance.GoldWinning > 0) {
				Debug.Log (">>> Animate gold on user resulting");
				// The header starts at the current gold. animateGoldHeader later types over it
				// with current gold plus winnings.
				GoldCounterHeader.text = Singleton<UserDataController>.instance.playerGold.ToString ( );
				GOLDCounter.text = "+" + Singleton<UserDataController>.instance.GoldWinning.ToString ( );
				animateGoldHeader ( );
				MPAnalytics.ga_ResourceFlow (GAResourceFlowType.Source, "gold", Singleton<UserDataController>.instance.GoldWinning, "gameFinished", Singleton<UserDataController>.instance.playerCardsFaction.ToString ( ));
			}
			else {
				HeaderGoldObject.SetActive (false);
				GoldObject.SetActive (false);
				GoldLimitObject.SetActive (true);
			}
		}
		else {
			HeaderGoldObject.SetActive (false);
			GoldObject.SetActive (false);
		}

	}

	/// <summary>
	/// The trophy header always starts at the current trophy count. The amount shown and animated
	/// depends on `result`: a win adds increaseTrophiesWin, a loss adds decreaseTrophiesLoose, and
	/// a draw adds 0.
	/// </summary>
	void setContentELO ()
	{
		EloCounterHeader.text = Singleton<UserDataController>.instance.playerTrophies.ToString ( );
		if (result == 1) {
			ELOCounter.text = "+" + Singleton<UserDataController>.instance.increaseTrophiesWin.ToString ( );
			ELOMessage.text = ScriptLocalization.Get ("UI/ELOResultingMessWin").ToUpper ( );
			MPAnalytics.ga_ResourceFlow (GAResourceFlowType.Source, "honor", Singleton<UserDataController>.instance.increaseTrophiesWin, "gameFinished", Singleton<UserDataController>.instance.playerCardsFaction.ToString ( ));
			if (Singleton<UserDataController>.instance.getFakeOnlineGame ( )) {
				// botResume is the rival's three round scores added together; for example, 7 + 4 +
				// 0 = 11 is reported with the bot's name on fake online games.
				int botResume = rival.scoreRound1 + rival.scoreRound2 + rival.scoreRound3;
				MPAnalytics.sendEvent ("botGame", new Dictionary<string, object> {
				{ "botNameGameWon", rival.name}
				});
				MPAnalytics.ga_sendEventWithValue ("botGame", new Dictionary<string, object> {
				{ "botLostTotalPow", botResume }
				});
			}
			factionName = Singleton<UserDataController>.instance.playerCardsFaction.ToString ( );
			ELOCounter.text = "+" + Singleton<UserDataController>.instance.increaseTrophiesWin.ToString ( );
			animateEloHeader (Singleton<UserDataController>.instance.increaseTrophiesWin);
		}
		else if (result == 2) {
			// No "+" is prepended here. The loss value is displayed and animated exactly as
			// stored, so its sign comes from UserDataController.
			ELOCounter.text = Singleton<UserDataController>.instance.decreaseTrophiesLoose.ToString ( );
			ELOMessage.text = ScriptLocalization.Get ("UI/ELOResultingMessLost").ToUpper ( );
			ELOMessage.color = Color.red;
			// Mathf.Abs makes the sink amount non-negative whatever the sign of
			// decreaseTrophiesLoose; for example, -20 is reported as 20.
			MPAnalytics.ga_ResourceFlow (GAResourceFlowType.Sink, "honor", Mathf.Abs (Singleton<UserDataController>.instance.decreaseTrophiesLoose), "gameFinished", Singleton<UserDataController>.instance.playerCardsFaction.ToString ( ));
			if (Singleton<UserDataController>.instance.getFakeOnlineGame ( )) {
				int botResume = rival.scoreRound1 + rival.scoreRound2 + rival.scoreRound3;
				MPAnalytics.sendEvent ("botGame", new Dictionary<string, object> {
				{ "botNameGameLost", rival.name}
				});
				MPAnalytics.ga_sendEventWithValue ("botGame", new Dictionary<string, object> {
				{ "botWonTotalPow", botResume }
				});
			}
			factionName = Singleton<UserDataController>.instance.playerCardsFaction.ToString ( );
			ELOCounter.text = Singleton<UserDataController>.instance.decreaseTrophiesLoose.ToString ( );
			animateEloHeader (Singleton<UserDataController>.instance.decreaseTrophiesLoose);
		}
		else {
			// A draw leaves the trophy count where it was. Passing 0 to animateEloHeader still
			// plays the header reveal, ending on the unchanged total.
			ELOCounter.text = "0";
			ELOMessage.text = ScriptLocalization.Get ("UI/ELOResultingMessDraw").ToUpper ( );
			ELOMessage.color = Color.grey;
			ELOCounter.text = "+0";
			animateEloHeader (0);
		}
		// The factions balance event is only sent when the two players used different factions.
		if (Singleton<UserDataController>.instance.playerCardsFaction != Singleton<UserDataController>.instance.rivalCardsFaction) {
			MPAnalytics.sendEvent ("factionsBalance", new Dictionary<string, object> {
				{ "FactionWon", factionName}
			});
		}
	}

	/// <summary>
	/// Reached only from Init when the user won. TUTORIAL_1 advances onboarding phase 0 and
	/// TUTORIAL_2 advances phase 1; other modes change nothing.
	/// </summary>
	void UpdateDataPersistance ()
	{
		if (Singleton<UserDataController>.instance.getGameModeSelected ( ) == E_GameMode.TUTORIAL_1) {
			Singleton<UserDataController>.instance.userData.AdvanceOnboardingTutorialPhase (0);
		}
		if (Singleton<UserDataController>.instance.getGameModeSelected ( ) == E_GameMode.TUTORIAL_2) {
			Singleton<UserDataController>.instance.userData.AdvanceOnboardingTutorialPhase (1);
		}
	}

	void SendGameResults ()
	{
		// Each string is user score, a dash, then rival score. For example, round scores 12 and 9
		// give "12-9", and totals of 2 and 1 give "2-1".
		string resultRounds = user.scoreRound1.ToString ( ) + "-" + rival.scoreRound1.ToString ( );
		string resultRound2 = user.scoreRound2.ToString ( ) + "-" + rival.scoreRound2.ToString ( );
		string resultRound3 = user.scoreRound3.ToString ( ) + "-" + rival.scoreRound3.ToString ( );
		string resultTotalRound = user.totalRounds.ToString ( ) + "-" + rival.totalRounds.ToString ( );
		// Achievements are checked against the stored win counters before this match's result is
		// reported here.
		CheckAchievements ( );
		// The losing streak is increased only when the user won fewer rounds; equal totals leave
		// it alone.
		if (user.totalRounds < rival.totalRounds) {
			Singleton<UserDataController>.instance.appInternalConfig.IncreaseLosingStreak ( );
		}
		int disconnectResult = Singleton<UserDataController>.instance.rivalDisconnected ? 1 : 0;
		// Both callbacks are empty, so neither a server response nor a connectivity failure
		// changes anything on this screen.
		BackEndManager.Instance.FinishGame (Singleton<UserDataController>.instance.gameID, resultRounds, resultRound2, resultRound3, resultTotalRound, disconnectResult, (response) => {}, (noInternet) => {});
		// IamWinner is false only when the user won fewer rounds, so equal totals count as true. A
		// rival disconnect forces it to true whatever the totals were.
		bool IamWinner = (user.totalRounds < rival.totalRounds) ? false : true;
		bool IsOnlineGame = Globals.CheckForValue (E_GlobalsToCheck.IS_ONLINE_GAME);
		if (disconnectResult == 1) {
			IamWinner = true;
		}
		// The two GameFinished events differ only in RankLocal, which is added for online games.
		// The GameMode key carries the IS_ONLINE_GAME boolean, not the mode enum.
		if (IsOnlineGame) {
			MPAnalytics.sendEvent ("GameFinished", new Dictionary<string, object> {
				{ "GameMode", IsOnlineGame },
				{ "LocalFaction", Singleton<UserDataController>.instance.playerCardsFaction.ToString() },
				{ "LocalWon", IamWinner},
				{ "RivalFaction", Singleton<UserDataController>.instance.rivalCardsFaction.ToString() },
				{ "RankLocal", Singleton<UserDataController>.instance.userData.rank }
				});
		}
		else {
			MPAnalytics.sendEvent ("GameFinished", new Dictionary<string, object> {
				{ "GameMode", IsOnlineGame },
				{ "LocalFaction", Singleton<UserDataController>.instance.playerCardsFaction.ToString() },
				{ "LocalWon", IamWinner},
				{ "RivalFaction", Singleton<UserDataController>.instance.rivalCardsFaction.ToString() }
			});
		}
	}

	/// <summary>
	/// `id` indexes the achievements table. If progress on this achievement is already known, it is
	/// reported only when its entry is under 100 percent, so a finished one is not sent again. If
	/// no progress on it is known, it is reported as soon as it is found in the table.
	/// </summary>
	void Unlock (int id)
	{
		if (Array.Exists (Singleton<UserDataController>.instance.achievementsCompleted, a => a.id == Singleton<UserDataController>.instance.achievements [id].id)) {
			for (int i = 0; i < Singleton<UserDataController>.instance.achievementsCompleted.Length; i++) {
				if (Singleton<UserDataController>.instance.achievementsCompleted [i].id == Singleton<UserDataController>.instance.achievements [id].id && Singleton<UserDataController>.instance.achievementsCompleted [i].percentCompleted < 100) {
					Social.ReportProgress (Singleton<UserDataController>.instance.achievements [id].id, 100, (bool result) => {});
					sendAchievement (id);
					break;
				}
			}
		}
		else {
			// The search compares each entry with achievements[id] itself, so it stops at the
			// first entry sharing that id. That entry's id is then reported at 100 percent through
			// Unity's Social API.
			for (int i = 0; i < Singleton<UserDataController>.instance.achievements.Length; i++) {
				if (Singleton<UserDataController>.instance.achievements [i].id == Singleton<UserDataController>.instance.achievements [id].id) {
					Social.ReportProgress (Singleton<UserDataController>.instance.achievements [i].id, 100, (bool result) => {});
					sendAchievement (id);
					break;
				}
			}
		}
	}

	/// <summary>
	/// The analytics payload carries the table index as a string under af_description, not the
	/// achievement's own id.
	/// </summary>
	void sendAchievement (int id)
	{
		Dictionary<string , object> eventParameters = new Dictionary<string, object> ( ); 
		eventParameters.Add ("af_description", id.ToString ( ));
		MPAnalytics.sendEvent ("af_achievement_unlocked", eventParameters);
	}

	/// <summary>
	/// Each tier checks the larger of the two win counters on its own. For example, 60 AI wins
	/// passes 10, 25 and 50, so Unlock(0), Unlock(1) and Unlock(2) are all attempted.
	/// </summary>
	void CheckAchievements ()
	{
		if (Singleton<UserDataController>.instance.userData.gamesWonIA >= 10 || Singleton<UserDataController>.instance.userData.gamesWonOnline >= 10) {
			Unlock (0);
		}
		if (Singleton<UserDataController>.instance.userData.gamesWonIA >= 25 || Singleton<UserDataController>.instance.userData.gamesWonOnline >= 25) {
			Unlock (1);
		}
		if (Singleton<UserDataController>.instance.userData.gamesWonIA >= 50 || Singleton<UserDataController>.instance.userData.gamesWonOnline >= 50) {
			Unlock (2);
		}
		if (Singleton<UserDataController>.instance.userData.gamesWonIA >= 100 || Singleton<UserDataController>.instance.userData.gamesWonOnline >= 100) {
			Unlock (3);
		}
		if (Singleton<UserDataController>.instance.userData.gamesWonIA >= 250 || Singleton<UserDataController>.instance.userData.gamesWonOnline >= 250) {
			Unlock (4);
		}
	}

	/// <summary>
	/// A win and a draw get identical styling: white text and blue sprites on the blue background.
	/// Any other outcome gets pink text and red sprites on a dark red background.
	/// </summary>
	void ColorStyle ()
	{
		Color red200 = new Color32 (200, 0, 0, 255);
		Color blue = new Color32 (62, 207, 255, 255);
		Color white = new Color32 (255, 255, 255, 255);
		Color red175 = new Color32 (255, 175, 175, 255);
		if (winnerCondition == E_WinnerCondition.USERWON) {
			labelResult.color = white;
			labelRounds.color = white;
			user1Name.color = white;
			user2Name.color = white;
			modalImage.sprite = Resources.Load<Sprite> ("UI/ResultingNew/Modal_Resulting_blue");
			FlareImage.sprite = Resources.Load<Sprite> ("UI/ResultingNew/lens_flare_blue");
			background.color = blue;
		}
		else if (winnerCondition == E_WinnerCondition.TIE) {
			labelResult.color = white;
			labelRounds.color = white;
			user1Name.color = white;
			user2Name.color = white;
			modalImage.sprite = Resources.Load<Sprite> ("UI/ResultingNew/Modal_Resulting_blue");
			FlareImage.sprite = Resources.Load<Sprite> ("UI/ResultingNew/lens_flare_blue");
			background.color = blue;
		}
		else {
			labelResult.color = red175;
			labelRounds.color = red175;
			user1Name.color = red175;
			user2Name.color = red175;
			modalImage.sprite = Resources.Load<Sprite> ("UI/ResultingNew/Modal_Resulting_red");
			FlareImage.sprite = Resources.Load<Sprite> ("UI/ResultingNew/lens_flare_red");
			background.color = red200;
		}
	}

	/// <summary>
	/// Only hexagons for rounds the user did not win are switched to Hexagon_lost. 2–1 changes the
	/// right one; a total of 1 changes the left and right ones whatever the rival had; 0–2 changes
	/// all three. Any other pair, for example 2–0, changes none.
	/// </summary>
	void StarStyle ()
	{
		// Must run first, so the tutorial override to 2–0 is what the checks below see.
		setTutorialStars ( );
		if (user.totalRounds == 2 && rival.totalRounds == 1) {
			rightStarBig.GetComponent<Image> ( ).sprite = Resources.Load<Sprite> ("UI/ResultingNew/Hexagon_lost");
			rightStarSmall.GetComponent<Image> ( ).sprite = Resources.Load<Sprite> ("UI/ResultingNew/Hexagon_lost");
		}
		else if (user.totalRounds == 1) {
			rightStarBig.GetComponent<Image> ( ).sprite = Resources.Load<Sprite> ("UI/ResultingNew/Hexagon_lost");
			rightStarSmall.GetComponent<Image> ( ).sprite = Resources.Load<Sprite> ("UI/ResultingNew/Hexagon_lost");
			leftStarBig.GetComponent<Image> ( ).sprite = Resources.Load<Sprite> ("UI/ResultingNew/Hexagon_lost");
			leftStarSmall.GetComponent<Image> ( ).sprite = Resources.Load<Sprite> ("UI/ResultingNew/Hexagon_lost");
		}
		else if (user.totalRounds == 0 && rival.totalRounds == 2) {
			centerStarBig.GetComponent<Image> ( ).sprite = Resources.Load<Sprite> ("UI/ResultingNew/Hexagon_lost");
			centerStarSmall.GetComponent<Image> ( ).sprite = Resources.Load<Sprite> ("UI/ResultingNew/Hexagon_lost");
			rightStarBig.GetComponent<Image> ( ).sprite = Resources.Load<Sprite> ("UI/ResultingNew/Hexagon_lost");
			rightStarSmall.GetComponent<Image> ( ).sprite = Resources.Load<Sprite> ("UI/ResultingNew/Hexagon_lost");
			leftStarBig.GetComponent<Image> ( ).sprite = Resources.Load<Sprite> ("UI/ResultingNew/Hexagon_lost");
			leftStarSmall.GetComponent<Image> ( ).sprite = Resources.Load<Sprite> ("UI/ResultingNew/Hexagon_lost");
		}
	}

	/// <summary>
	/// Shrinks the modal, the particles and the big stars to 0.001 scale and makes them and the
	/// reward UI transparent. The tweens that follow grow and fade everything in from this state.
	/// </summary>
	void AnimationResulting ()
	{
		modalObject.transform.localScale = new Vector3 (0.001f, 0.001f, 0.001f);
		modalObject.GetComponent<CanvasGroup> ( ).alpha = 0;
		particlesBackground.transform.localScale = new Vector3 (0.001f, 0.001f, 0.001f);
		particlesBackground.GetComponent<CanvasGroup> ( ).alpha = 0;
		starsBig.GetComponent<CanvasGroup> ( ).alpha = 0;
		starsBig.transform.localScale = new Vector3 (0.001f, 0.001f, 0.001f);
		BottomRewards.GetComponent<CanvasGroup>().alpha = 0;
		HeaderGoldObject.GetComponent<CanvasGroup>().alpha = 0;
		HeaderEloObject.GetComponent<CanvasGroup>().alpha = 0;
		GoldLimitObject.GetComponent<CanvasGroup>().alpha = 0;
		starsAnimation ( );
	}

	/// <summary>
	/// A draw plays the defeat clip, because only USERWON selects initWin.
	/// </summary>
	void soundsStars ()
	{
		if (winnerCondition == E_WinnerCondition.USERWON) {
			Singleton<SoundsGamePool>.instance.PlaySound (initWin, 0f);
		}
		else {
			Singleton<SoundsGamePool>.instance.PlaySound (initLose, 0f);
		}
	}

	/// <summary>
	/// Each duration and delay is multiplied by the shared multiplier read when its tween is
	/// created. At 1, the stars appear after 0.3 s, settle by about 0.5 s, and begin leaving 1.5 s
	/// later.
	/// </summary>
	void starsAnimation ()
	{
		float timeAnim = 0.2f;
		float timeDelay = 0.3f;
		float timeDelayStarsOut = 1.5f;
		Ease easeType = Ease.OutBack;
		Ease easeTypeOut = Ease.OutQuart;

		// The big stars end 120 above centre on a win, at centre on a draw and 120 below on a
		// loss. The side stars mirror this: they sit at ±150 horizontally, 230 below for a win,
		// 230 above for a loss, and at the origin for a draw.
		float bigStartsWinPos = 120f;
		float bigStartsDrawPos = 0f;
		float bigStartsLostPos = -120f;
		Vector3 leftStarPosWin = new Vector3 (-150f, -230f, 0f);
		Vector3 rightStarPosWin = new Vector3 (150f, -230f, 0f);
		Vector3 leftStarPosDraw = new Vector3 (0f, 0f, 0f);
		Vector3 rightStarPosDraw = new Vector3 (0f, 0f, 0f);
		Vector3 leftStarPosLost = new Vector3 (-150f, 230f, 0f);
		Vector3 rightStarPosLost = new Vector3 (150f, 230f, 0f);
		soundsStars ( );
		starsBig.GetComponent<CanvasGroup> ( ).DOFade (1f, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations);
		// The placement branches, the modal sound timer and the exit tweens are all created only
		// after the scale-in finishes, so their delays count from that point and not from Init.
		starsBig.GetComponent<RectTransform> ( ).DOScale (Vector3.one, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType).OnComplete (delegate() {
			if (winnerCondition == E_WinnerCondition.USERWON) {
				starsBig.GetComponent<RectTransform> ( ).DOLocalMoveY (bigStartsWinPos, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType);
				leftStarBig.GetComponent<RectTransform> ( ).DOLocalMove (leftStarPosWin, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType);
				rightStarBig.GetComponent<RectTransform> ( ).DOLocalMove (rightStarPosWin, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType);
			}
			else if (winnerCondition == E_WinnerCondition.TIE) {
				starsBig.GetComponent<RectTransform> ( ).DOLocalMoveY (bigStartsDrawPos, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType);
				leftStarBig.GetComponent<RectTransform> ( ).DOLocalMove (leftStarPosDraw, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType);
				rightStarBig.GetComponent<RectTransform> ( ).DOLocalMove (rightStarPosDraw, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType);
			}
			else {
				starsBig.GetComponent<RectTransform> ( ).DOLocalMoveY (bigStartsLostPos, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType);
				leftStarBig.GetComponent<RectTransform> ( ).DOLocalMove (leftStarPosLost, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType);
				rightStarBig.GetComponent<RectTransform> ( ).DOLocalMove (rightStarPosLost, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType);
			}
			// The timer receives this screen as its context and the callback casts it back. At
			// multiplier 1 the modal sound plays 1.2 s after the stars settle.
			Core.instance.timer.StartTimer (1.2f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations, this, delegate (TimerClass cacheAction) {
				var context = (cacheAction.context as ResultingScreen);
				context.soundsModal ( );
			});
			// The stars start fading and shrinking 1.5 s (scaled) after settling, and
			// modalAnimation starts only when that shrink completes.
			starsBig.GetComponent<CanvasGroup> ( ).DOFade (0f, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelayStarsOut * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations);
			starsBig.GetComponent<RectTransform> ( ).DOScale (new Vector3 (0.001f,0.001f,0.001f), timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelayStarsOut * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeTypeOut).OnComplete (delegate() {
				modalAnimation ( );
			});
		});

	}

	/// <summary>
	/// As in soundsStars, a draw plays the defeat clip.
	/// </summary>
	void soundsModal ()
	{
		if (winnerCondition == E_WinnerCondition.USERWON) {
			Singleton<SoundsGamePool>.instance.PlaySound (modalWin, 0f);
		}
		else {
			Singleton<SoundsGamePool>.instance.PlaySound (modalLose, 0f);
		}
	}

	/// <summary>
	/// Alpha is set to 1 at once, but the modal is still at 0.001 scale, so it appears by growing
	/// to 0.9 with an elastic ease after a short delay.
	/// </summary>
	void modalAnimation ()
	{
		float timeAnim = 0.3f;
		float timeDelay = 0.1f;
		Ease easeType = Ease.OutElastic;
		modalObject.GetComponent<CanvasGroup> ( ).DOFade (1, 0);
		// OnStart fires when the delayed scale begins. That is when the crash particles, the
		// one-second rotation shake and the round reveal chain all begin.
		modalObject.GetComponent<RectTransform> ( ).DOScale (new Vector3 (0.9f,0.9f,0.9f), timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType).OnStart (delegate() {
			crashModalParticles.GetComponent<ParticleSystem> ( ).Play ( );
			modalObject.transform.DOShakeRotation (1f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations, 10f, 2, 30f, true);
			animationRounds ( );
		});
		particlesBackground.GetComponent<CanvasGroup> ( ).DOFade (1, 0);
		particlesBackground.GetComponent<RectTransform> ( ).DOScale (Vector3.one, timeAnim * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType);
		// These drift loops run forever, bouncing 1.5 s and 1.2 s between the current and target
		// positions. They are not scaled by the multiplier.
		modalObject.transform.DOLocalMoveY (-5, timeAnim * 5).SetLoops (-1, LoopType.Yoyo);
		modalObject.transform.DOLocalMoveX (-5, timeAnim * 4).SetLoops (-1, LoopType.Yoyo);
		animationFlare ( );
		animationUsers ( );
	}

	/// <summary>
	/// Each round fades in only after the previous one completes: round 1 after a 1 s delay, then
	/// rounds 2 and 3 after 0.1 s each. The fades last 0.5 s, and all times are scaled by the
	/// multiplier.
	/// </summary>
	void animationRounds ()
	{
		float animValue = 0.5f;
		float initDelay = 1;
		float timeDelayInRounds = 0.1f;
		Ease easeType = Ease.OutQuint;
		Singleton<SoundsGamePool>.instance.PlaySound (roundState, 0f);
		round1.GetComponent<CanvasGroup> ( ).DOFade (1, animValue * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (initDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType).OnComplete (delegate() {
			round1ParticlesWin.SetActive (true);
			Singleton<SoundsGamePool>.instance.PlaySound (roundState, 0f);
			round2.GetComponent<CanvasGroup> ( ).DOFade (1, animValue * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelayInRounds * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType).OnComplete (delegate() {
				round2ParticlesWin.SetActive (true);
				Singleton<SoundsGamePool>.instance.PlaySound (roundState, 0f);
				round3.GetComponent<CanvasGroup> ( ).DOFade (1, animValue * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (timeDelayInRounds * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType).OnComplete (delegate() {
					round3ParticlesWin.SetActive (true);
					// Only TUTORIAL_1 skips the continue button. It closes itself 1.5 s (scaled)
					// after round 3 appears and invokes the completion callback through
					// HideAnimationCode.
					if (Singleton<UserDataController>.instance.getGameModeSelected ( ) != E_GameMode.TUTORIAL_1) {
						buttonContinue.SetActive (true);
					}
				else {
						Core.instance.timer.StartTimer (1.5f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations, this, delegate (TimerClass cacheAction) {
							var context = (cacheAction.context as ResultingScreen);
							context.HideAnimationCode ( );
						});
					}
				});
			});
		});
	}

	/// <summary>
	/// The flare's alpha swings between its current value and 0.7, with each half-cycle lasting 0.8
	/// s (scaled), and this repeats without end.
	/// </summary>
	void animationFlare ()
	{
		float a = 0.7f;
		float duration = 0.8f;
		Ease easeType = Ease.Linear;
		FlareImage.GetComponent<CanvasGroup> ( ).DOFade (a, duration * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType).SetLoops (-1, LoopType.Yoyo);
	}

	/// <summary>
	/// The reward and header alphas are zeroed again here even though AnimationResulting already
	/// did so; the reward fades below then start from 0.
	/// </summary>
	void animationUsers ()
	{
		user1.GetComponent<CanvasGroup> ( ).alpha = 0;
		user2.GetComponent<CanvasGroup> ( ).alpha = 0;
		BottomRewards.GetComponent<CanvasGroup> ( ).alpha = 0;
		HeaderGoldObject.GetComponent<CanvasGroup> ( ).alpha = 0;
		HeaderEloObject.GetComponent<CanvasGroup> ( ).alpha = 0;
		GoldLimitObject.GetComponent<CanvasGroup> ( ).alpha = 0;
		float animValue = 0.3f;
		float initDelay = 1.5f;
		Ease easeType = Ease.InCubic;
		Singleton<SoundsGamePool>.instance.PlaySound (userState, 0f);
		// Both users fade in after 1.5 s (scaled). Only user2's completion starts the reward
		// strip, so both players appear before the rewards.
		user1.GetComponent<CanvasGroup> ( ).DOFade (1, animValue * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (initDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType);
		user2.GetComponent<CanvasGroup> ( ).DOFade (1, animValue * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (initDelay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (easeType).OnComplete (delegate() {
			RewardsBottom ( );
		});
	}

	/// <summary>
	/// These 0.5 s fades are not multiplied by the animation multiplier, unlike most tweens in this
	/// class. When UsersData has turned the strip off, the fades have no visible effect.
	/// </summary>
	void RewardsBottom ()
	{
		float fadeTime = 0.5f;
		BottomRewards.GetComponent<CanvasGroup>().DOFade(1,fadeTime);
		GoldLimitObject.GetComponent<CanvasGroup>().DOFade(1,fadeTime);
		Singleton<SoundsGamePool>.instance.PlaySound(onlineState, 0f);
	}

	/// <summary>
	/// The header is collapsed to zero scale at once. The nested tweens then fade it in after 4 s
	/// and grow it after 4.2 s (both scaled), type the new total, and hide it again 2.5 s later.
	/// </summary>
	void animateGoldHeader ()
	{
		// The final value shown is current gold plus the winnings; for example, 30 gold with 100
		// won types "130".
		int goldResult = Singleton<UserDataController>.instance.GoldWinning + Singleton<UserDataController>.instance.playerGold;
		string endValueGoldString = goldResult.ToString ( );
		HeaderGoldObject.transform.DOScale (Vector3.zero, 0f).OnComplete (delegate() {
			// These delays count from when this nested tween is created, right after Init. At
			// multiplier 1, animationUsers zeroes the header's alpha at about 2.2 s, so the
			// fade-in that starts at 4 s still begins from transparent.
			HeaderGoldObject.GetComponent<CanvasGroup> ( ).DOFade (1, 0.3f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (4 * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).OnStart (delegate() {
				Singleton<SoundsGamePool>.instance.PlaySound (updateNumbers, 0f);
			});
			HeaderGoldObject.GetComponent<RectTransform> ( ).DOScale (Vector3.one, 0.3f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (4.2f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (Ease.OutBack).OnComplete (delegate() {
				GoldCounterHeader.transform.DOShakeScale (0.2f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations, 3, 15, 90, true);
				// DOText with rich text enabled and no scramble replaces the label over 0.2 s
				// (scaled). Completing it schedules the header's exit.
				GoldCounterHeader.DOText (endValueGoldString, 0.2f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations, true, ScrambleMode.None).OnComplete (delegate() {
						HeaderGoldObject.GetComponent<CanvasGroup> ( ).DOFade (0, 0.2f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (2.5f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations);
						HeaderGoldObject.GetComponent<RectTransform> ( ).DOScale (Vector3.zero, 0.3f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (2.5f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations);
				});
			});
		});
	}

	/// <summary>
	/// Same sequence and timings as animateGoldHeader, but the header holds trophies and the typed
	/// total is the movement added to the current count.
	/// </summary>
	void animateEloHeader (int trophiesMovement)
	{
		// The movement is added as given; for example, 1000 trophies with -20 types "980", and a
		// draw with 0 types the unchanged count.
		int trophiesResult = trophiesMovement + Singleton<UserDataController>.instance.playerTrophies;
		string endValueTrophiesString = trophiesResult.ToString ( );
		HeaderEloObject.transform.DOScale (Vector3.zero, 0f).OnComplete (delegate() {
			HeaderEloObject.GetComponent<CanvasGroup> ( ).DOFade (1, 0.3f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (4 * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).OnStart (delegate() {
				Singleton<SoundsGamePool>.instance.PlaySound (updateNumbers, 0f);
			});
			HeaderEloObject.GetComponent<RectTransform> ( ).DOScale (Vector3.one, 0.3f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (4.2f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase (Ease.OutBack).OnComplete (delegate() {
				EloCounterHeader.transform.DOShakeScale (0.2f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations, 3, 15, 90, true);
				EloCounterHeader.DOText (endValueTrophiesString, 0.2f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations, true, ScrambleMode.None).OnComplete (delegate() {
						HeaderEloObject.GetComponent<CanvasGroup> ( ).DOFade (0, 0.2f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (2.5f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations);
						HeaderEloObject.GetComponent<RectTransform> ( ).DOScale (Vector3.zero, 0.3f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (2.5f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations);
				});
			});
		});
	}

	/// <summary>
	/// Only reached through the TUTORIAL_1 timer in animationRounds. It fades the particles and the
	/// modal out over 0.5 s after 0.1 s (both scaled) before completing.
	/// </summary>
	void HideAnimationCode ()
	{
		Debug.Log ("hideanimation code");
		float timeAnimation = 0.5f;
		float delay = 0.1f;
		particlesBackground.GetComponent<CanvasGroup> ( ).DOFade (0, timeAnimation * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (delay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations);
		// The callback runs once, when the modal fade ends. Controls are disabled first, matching
		// ButtonContinue.
		modalObject.GetComponent<CanvasGroup> ( ).DOFade (0, timeAnimation * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay (delay * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).OnComplete (delegate() {
			Debug.Log ("[!] Complete Animation resulting.");
			DisableControls ( );
			if (OnCompleted != null) {
				OnCompleted ( );
				Debug.Log ("[!] Complete Animation resulting, sending oncompleted callback");
				OnCompleted = null;
			}
		});
	}
}
