/*
 * Drives the match board screen. It fills in both players' names, faction logos, avatars and
 * trophy counts, passes timer, turn, score and preview requests on to its child widgets, and
 * decides bout and match results. A pass comes in through one of four PassBout entry points, each
 * of which stops the timer and runs BoutLogic. Depending on the current bout and on whether either
 * side has passed, BoutLogic forwards the pass to BoardController, records a bout winner through
 * SetBoutWinnerForCurrentBout, and may hand over to CheckWinnerOnBout2 or FinishGame. FinishGame
 * tallies the bouts in SetWinnerOnFinalBout, stores the outcome in _endgameInstruction and, after
 * a two-second delay, opens the results screen with CheckReward as its continuation. Init must run
 * first, because it fetches the reward and results screens from Core's screen registry and sets up
 * the timer.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using welvalin.core;
using welvalin.ui;
using welvalin.util;
using obsaren.game;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bout decisions read bout numbers from turnsUI, except SetWinnerOnFinalBout, which asks scoresUI
/// for the current bout.
/// </summary>
public class BoardUI : ScreenBase
{
    #region Exposed on Editor Variables

    /// <summary>
    /// These labels and images are written only by setPlayersData, which Init calls once.
    /// </summary>
    [Header("Players Data")]
    [SerializeField] private Image userFactionLogo;
    [SerializeField] private Image rivalFactionLogo;
    [SerializeField] private Image userAvatar;
    [SerializeField] private Image rivalAvatar;
    [SerializeField] private Text userHonor;
    [SerializeField] private Text rivalHonor;
    [SerializeField] private Text userName;
    [SerializeField] private Text rivalName;

    [Header("Intro")]
    [SerializeField] private IntroUI introGO;

    [Header("Timer")]
    [SerializeField] TimerMatchUI timerMatchUI;

    [Header("Turns")]
    [SerializeField] public TurnsAndBoutUI turnsUI;

    [Header("Scores")]
    [SerializeField] public ScoresUI scoresUI;

    [Header("Card preview")]
    [SerializeField] private CardPreviewUI cardPreviewUI;

    [Header("Decks preview")]
    [SerializeField] private DeckPreviewUI deckLocalPreviewUI;
    [SerializeField] private DeckPreviewUI deckRivalPreviewUI;

    [Header("MeshGlows")]
    public GameObject DRMeshGlow;
    public GameObject EOTMeshGlow;
    public GameObject DrawMeshGlow;

    [Header("Audio")]
    [SerializeField]
    private AudioClip buttonError;

    #endregion

    #region Private Vars

    /// <summary>
    /// Fetched in Init. Every scored or forced ending fills it with both sides' ResultData and
    /// opens it.
    /// </summary>
    private ResultingScreen _resultsScreen;
    /// <summary>
    /// Holds the outcome passed to BoardController.OnFinishGameCallback. Its second argument is
    /// true when the local side wins or ties and false when the rival wins. Its third argument is
    /// true only in the forced endings built by SetForceWinner.
    /// </summary>
    private EndGameInstruction _endgameInstruction;

    /// <summary>
    /// True only after PassBoutButtonFromTimeout. While it is true, BoutLogic and
    /// CheckWinnerOnBout2 skip PassBoutOnClientsCallback and only update the local board.
    /// </summary>
    private bool _passboutFromTimeout;

    [Header("Reward")]
    [SerializeField] private RewardModalScreen _rewardScreen;

    private TurnsAndBoutUI _turnsAndBoutUIScreen;

    #endregion

    #region Public Methods

    /// <summary>
    /// Must run before any pass or ending, because _rewardScreen and _resultsScreen stay unset
    /// until the registry lookups below.
    /// </summary>
    public void Init()
    {
        turnsUI.Init();
        HideIntro();
        cardPreviewUI.Hide();

        _turnsAndBoutUIScreen = Core.instance.screens.GetScreen<TurnsAndBoutUI>();
        _turnsAndBoutUIScreen.OpenScreen();

        _rewardScreen = Core.instance.screens.GetScreen<RewardModalScreen>();
        _resultsScreen = Core.instance.screens.GetScreen<ResultingScreen>();

        // The timer is set to the round length from AppLauncher and stopped at once, so it only
        // counts down after a StartTimer call.
        timerMatchUI.Init(AppLauncher.instance.RoundTimeInSeconds);
        StopTimer();

        deckLocalPreviewUI.Hide();
        deckRivalPreviewUI.Hide();

        // Runs last, after every widget has been reset.
        setPlayersData();
    }

    public override void Destroy()
    {
        // The base screen is torn down first, then the timer widget, which Init set up separately.
        base.Destroy();
        timerMatchUI.Destroy();
    }

    /// <summary>
    /// EnableControls runs only once the opening transition has finished, never before it.
    /// </summary>
    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        EnableControls();
    }

    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        // Controls are switched off only after the closing transition completes.
        DisableControls();
    }

    private void setPlayersData()
    {
        // Refreshes the controller's player and rival fields before this method reads them.
        UserDataController.instance.setPlayersData();

        // playerName must not be null, because ToUpper is called on it directly. The length check
        // applies to the upper-cased text.
        string userNameStr = UserDataController.instance.playerName.ToUpper();
        // Names longer than 18 characters are cut to their first 15 and given "...", so the shown
        // name never exceeds 18 characters. A 20-character name becomes 15 characters plus "...".
        // Names of 16 to 18 characters are left whole.
        if (userNameStr.Length > 18)
        {
            userNameStr = userNameStr.Remove(15);
            userNameStr += "...";
        }

        string rivalNameStr = UserDataController.instance.rivalName.ToUpper();
        if (rivalNameStr.Length > 18)
        {
            rivalNameStr = rivalNameStr.Remove(15);
            rivalNameStr += "...";
        }
        userName.text = userNameStr;
        rivalName.text = rivalNameStr;

        // Logo paths are the FactionLogos prefix plus the faction enum's name. Unity's
        // Resources.Load returns null when no sprite exists at that path, which leaves the image
        // with no sprite.
        userFactionLogo.GetComponent<Image>().sprite = Resources.Load<Sprite>(GameConstants.FactionLogos + UserDataController.instance.playerCardsFaction);
        rivalFactionLogo.GetComponent<Image>().sprite = Resources.Load<Sprite>(GameConstants.FactionLogos + UserDataController.instance.rivalCardsFaction);
        // The user's avatar comes from userData.cardAvatar and the rival's from rivalAvatarCard,
        // both under the cards path prefix.
        userAvatar.GetComponent<Image>().sprite = Resources.Load<Sprite>(GameConstants.CardsPath + UserDataController.instance.userData.cardAvatar);
        rivalAvatar.GetComponent<Image>().sprite = Resources.Load<Sprite>(GameConstants.CardsPath + UserDataController.instance.rivalAvatarCard);
        // Trophy counts are shown as plain integers, with no formatting.
        userHonor.text = UserDataController.instance.playerTrophies.ToString();
        rivalHonor.text = UserDataController.instance.rivalTrophies.ToString();
    }

    /// <summary>
    /// Forwards every field unchanged. isLocalDraw defaults to false when the caller leaves it out.
    /// </summary>
    public void ShowCardPreview(CardController card, string description, string name, string type, string faction, string basePow, bool isLocalDraw = false) {
        cardPreviewUI.Show(card, description, name, type, faction, basePow, isLocalDraw);
    }

    public void HideCardPreview() {
        cardPreviewUI.Hide();
    }

    private void DeckLocalPreviewButton()
    {
        deckLocalPreviewUI.ShowLocal();
    }

    private void DeckRivalPreviewButton()
    {
        deckRivalPreviewUI.ShowRival();

    }

    /// <summary>
    /// The callback is handed straight to the timer widget. Every PassBout entry point and
    /// ChangeTurn stop this timer before doing anything else.
    /// </summary>
    public void StartTimer(Action ontimerEnds)
    {
        timerMatchUI.StartTimer(ontimerEnds);
    }

    public void StopTimer()
    {
        timerMatchUI.StopTimer();
    }

    public bool CheckLocalTurn() {
        return turnsUI.CheckLocalTurn();
    }

    public E_Turn GetCurrentTurnState() {
        return turnsUI.GetCurrentTurnState();
    }

    public int GetCurrentBout () {
        return turnsUI.GetCurrentBout();
    }

    public void InitTurnState(E_Turn turn, bool localturn) {
        turnsUI.InitTurnState(turn, localturn);
    }

    /// <summary>
    /// Continuation for the results screen. The first tutorial routes through the reward screen,
    /// and every other mode fades to the menu.
    /// </summary>
    private void CheckReward()
    {
        if (UserDataController.instance.getGameModeSelected() == E_GameMode.TUTORIAL_1)
        {
            // ExitGame is handed to the reward screen to run afterwards, so the first tutorial
            // leaves through ExitGame rather than LoadMenu.
            _rewardScreen.show("MANIO_ACECHO", ExitGame);
            return;
            
        }
        // The fade takes 1.6 seconds, and LoadMenu runs as its completion callback.
        Core.instance.FadeInLoadingScreen(string.Empty, LoadMenu, 1.6f);
    }

    private void ExitGame() {
        if (UserDataController.instance.getGameModeSelected() == E_GameMode.TUTORIAL_1)
        {
            // The mode is switched before the fade starts. A later CheckReward or ExitGame call
            // therefore sees TUTORIAL_2 and goes to the menu instead of repeating this path.
            UserDataController.instance.setGameMode(E_GameMode.TUTORIAL_2);
            Core.instance.FadeInLoadingScreen(string.Empty, () =>
            {
                // A fresh GameplayScene is built inside the fade callback, so it is only created
                // once the loading screen is in.
                GameplayScene gameplay = new GameplayScene();
                Core.instance.EnterNewScene(gameplay);
            }, 1.6f);
            return;
        }
        Core.instance.FadeInLoadingScreen(string.Empty, LoadMenu, 1.6f);
    }

    private void LoadMenu()
    {
        // A fresh MenuScene is created on each call and entered through Core.
        MenuScene menu = new MenuScene();
        Core.instance.EnterNewScene(menu);
    }

    /// <summary>
    /// Handler for a user pressing the pass button. It logs the pass with the current bout and the
    /// time since the level loaded.
    /// </summary>
    public void PassBoutButton()
    {
        LogGenerator.Log("-----");
        LogGenerator.Log("-----");
        LogGenerator.Log("PassBoutButton from UI " + GetCurrentBout() + " " + Time.timeSinceLevelLoad);
        // While the client is busy, the press only plays the error sound. The method returns
        // before the timer is stopped or the controls are disabled, so the round timer keeps
        // running.
        if (BoardController.instance.CheckIfClientIsBusy()) {
            SoundsGamePool.instance.PlaySound(buttonError);
            return;
        }
        // Turn controls are switched off before BoutLogic runs, so a second press cannot start
        // another pass while this one is handled.
        turnsUI.DisableControls();
        _passboutFromTimeout = false;
        StopTimer();
        BoutLogic();
    }

    /// <summary>
    /// Same path as PassBoutButton, but without the busy check, the logging or the disabling of
    /// turn controls.
    /// </summary>
    public void PassBoutButtonSimulatedTouch()
    {
        _passboutFromTimeout = false;
        StopTimer();
        BoutLogic();
    }

    public void PassBoutButtonFromTimeout()
    {
        // Setting the flag before BoutLogic makes every branch skip PassBoutOnClientsCallback for
        // this pass.
        _passboutFromTimeout = true;
        StopTimer();
        BoutLogic();
    }

    /// <summary>
    /// numOfPass is forwarded to PassBoutOnClientsCallback. _passboutFromTimeout is not reset here,
    /// so it keeps whatever value the previous entry point left.
    /// </summary>
    public void PassBoutFromInstruction(int numOfPass)
    {
        LogGenerator.Log("PassBoutFromInstruction for current bout " + GetCurrentBout() + " and with num of pass " + numOfPass + " " + Time.timeSinceLevelLoad);
        StopTimer();
        BoutLogic(numOfPass);
    }

    /// <summary>
    /// Stops the timer before turnsUI animates the change. onCompleteChangeturn is handed to
    /// turnsUI unchanged.
    /// </summary>
    public void ChangeTurn(Action onCompleteChangeturn) {
        StopTimer();
        turnsUI.ChangeTurn(onCompleteChangeturn);
    }

    public void ShowVisualTurnBoutFX() {
        turnsUI.ShowVisualTurnBoutFX();
    }

    /// <summary>
    /// Picks a path from the current bout and from whether the user or rival has passed. Any bout
    /// value above 3 matches no branch, so the pass does nothing. numpass defaults to 0 and is only
    /// forwarded to the client callback.
    /// </summary>
    private void BoutLogic(int numpass = 0)
    {
        // Before bout 2, a pass either settles the bout, when someone had already passed, or is
        // simply handed on with no winner.
        if (turnsUI.GetCurrentBout() < 2)
        {
            if (LogicController.CheckIfUserOrRivalPassed())
            {
                if (!_passboutFromTimeout)
                {
                    BoardController.instance.PassBoutOnClientsCallback(numpass);
                }

                //seteamos el bout y entonces el ganador de la mano...
                E_WinnerCondition winner = SetBoutWinnerForCurrentBout();

                //lanzamos visualmente quien ha ganado la mano
                turnsUI.PassBout(winner);
                // Scores are started fresh only on the branch where a bout winner was just
                // recorded.
                scoresUI.InitNewBoutScores();
            }
            else
            {
                //avisamos del callback y luego hacemos el pass bout visualmente.
                if (!_passboutFromTimeout)
                {
                    BoardController.instance.PassBoutOnClientsCallback(numpass);
                }

                //lanzamos el change de turn solo y hacemos visual sin animacion de mano
                turnsUI.PassBout(E_WinnerCondition.NONE);
            }

        }
        else if (turnsUI.GetCurrentBout() == 2 && !LogicController.CheckIfUserOrRivalPassed())
        {
            //avisamos del callback y luego hacemos el pass bout visualmente.
            if (!_passboutFromTimeout)
            {
                BoardController.instance.PassBoutOnClientsCallback(numpass);
            }


            //lanzamos el change de turn solo y hacemos visual sin animacion de mano
            turnsUI.PassBout(E_WinnerCondition.NONE);

        }
        else if (turnsUI.GetCurrentBout() == 2 && LogicController.CheckIfUserOrRivalPassed())
        {
            // Records this bout's winner and sends its analytics event before CheckWinnerOnBout2
            // decides whether the match ends or goes to a third bout.
            SetBoutWinnerForCurrentBout();
            CheckWinnerOnBout2();
        }
        else if (turnsUI.GetCurrentBout() == 3 && !LogicController.CheckIfUserOrRivalPassed())
        {
            //avisamos del callback y luego hacemos el pass bout visualmente.
            if (!_passboutFromTimeout)
            {
                BoardController.instance.PassBoutOnClientsCallback(numpass);
            }

            //lanzamos el change de turn solo y hacemos visual sin animacion de mano
            turnsUI.PassBout(E_WinnerCondition.NONE);
        }
        else if (turnsUI.GetCurrentBout() == 3 && LogicController.CheckIfUserOrRivalPassed())
        {
            //borramos todas las cartas que quedan en la mesa ya que sera la carta ganadora de cada player.
            BoardController.instance.DeleteAllCardsForEndGame();


            // FinishGame must run before OnFinishGameCallback, because SetWinnerOnFinalBout inside
            // it is what assigns _endgameInstruction for this ending.
            SetBoutWinnerForCurrentBout();
            FinishGame();
            //ya hemos acabado el 3er bout, hay un pass en clientes y cerramos juego
            BoardController.instance.OnFinishGameCallback(_endgameInstruction);
            // Turn controls are disabled last, after the end-game callback has been sent.
            turnsUI.DisableControls();
        }
    }

    /// <summary>
    /// Ends the match for the given side regardless of scores. The bout tally used by FinishGame is
    /// not consulted.
    /// </summary>
    public void ForceWinner(E_PlayerType player) {
        StopTimer();
        SetForceWinner(player);
        FinishGameAnimations();
    }
    /// <summary>
    /// Stops the timer, then SetWinnerOnFinalBout assigns _endgameInstruction and schedules the
    /// results screen. Callers that pass _endgameInstruction on must call this first.
    /// </summary>
    public void FinishGame()
    {
        LogGenerator.Log("--BoardUI, Finish game");
        StopTimer();
        SetWinnerOnFinalBout();

        FinishGameAnimations();
    }

    private void FinishGameAnimations()
    {
    }

    /// <summary>
    /// IntroUI receives logo path strings rather than loaded sprites. The names are passed as
    /// stored, without the upper-casing or truncation that setPlayersData applies.
    /// </summary>
    public void ShowIntro(Action onIntroFinished)
    {
        string imagePlayerPath = string.Empty;
        imagePlayerPath = GameConstants.FactionLogos + UserDataController.instance.playerCardsFaction;

        string imageRivalPath = string.Empty;
        imageRivalPath = GameConstants.FactionLogos + UserDataController.instance.rivalCardsFaction;

        IntroUI.PlayerIntroData playerIntroData = new IntroUI.PlayerIntroData(imagePlayerPath, UserDataController.instance.playerName);
        IntroUI.PlayerIntroData rivalIntroData = new IntroUI.PlayerIntroData(imageRivalPath, UserDataController.instance.rivalName);
        introGO.Show(playerIntroData, rivalIntroData, onIntroFinished);
    }
    public void HideIntro()
    {
        introGO.Hide();
    }

    public void InitNewBoutScores()
    {
        scoresUI.InitNewBoutScores();
    }

    public void ResetVisualScoresForNewBout()
    {
        scoresUI.ResetVisualScoresForNewBout();
    }

    #endregion

    #region Score methods

    public void SetScorePlayer(int value)
    {
        scoresUI.SetScorePlayer(value);
    }

    public void SetScoreRival(int value)
    {
        scoresUI.SetScoreRival(value);
    }




    #endregion

    #region Score getters

    public int GetCurrentPlayerScore()
    {
        return scoresUI.GetCurrentPlayerScore();
    }

    public int GetCurrentRivalScore()
    {
        return scoresUI.GetCurrentRivalScore();
    }

    public int GetPlayerScoreForBout(int bout)
    {
        return scoresUI.GetPlayerScoreForBout(bout);
    }

    public int GetRivalScoreForBout(int bout)
    {
        return scoresUI.GetRivalScoreForBout(bout);
    }

    public int GetCurrentBoutLocalWinner()
    {
        return scoresUI.GetCurrentBoutLocalWinner();
    }

    public int GetCurrentBoutRivalWinner()
    {
        return scoresUI.GetCurrentBoutRivalWinner();
    }

    public int GetPlayerTotalScore()
    {
        return scoresUI.GetPlayerTotalScore();
    }

    public int GetRivalTotalScore()
    {
        return scoresUI.GetRivalTotalScore();
    }
    #endregion

    #region BoutWinner Private Methods
    /// <summary>
    /// The winner is decided from the current bout's scores, while the ScoreDifference analytics
    /// bucket comes from the absolute gap between total scores.
    /// </summary>
    private E_WinnerCondition SetBoutWinnerForCurrentBout()
    {
        string scoreDif = string.Empty;
        int playerTotal = GetPlayerTotalScore();
        int rivalTotal = GetRivalTotalScore();
        // Buckets are 0-10, 11-25, 26-50, 51-100 and above 100. For example, totals of 30 and 12
        // differ by 18, which gives "11-25", and 150 against 40 gives ">100".
        int diffScore = Mathf.Abs(playerTotal - rivalTotal);
        if (diffScore < 11)
        {
            scoreDif = "0-10";
        }
        else
        {
            if (diffScore > 10 && diffScore < 26)
            {
                scoreDif = "11-25";
            }
            else
            {
                if (diffScore > 25 && diffScore < 51)
                {
                    scoreDif = "26-50";
                }
                else
                {
                    if (diffScore > 50 && diffScore < 101)
                    {
                        scoreDif = "51-100";
                    }
                    else
                    {
                        scoreDif = ">100";
                    }
                }
            }
        }

        // Example: a current bout at 40 to 35 marks LOCAL as winner and returns USERWON, whatever
        // the totals are.
        int playerBoutScore = scoresUI.GetCurrentPlayerScore();
        int rivalBoutScore = scoresUI.GetCurrentRivalScore();

        if (playerBoutScore > rivalBoutScore)
        {
            scoresUI.SetBoutWinner(1, E_PlayerType.LOCAL);
            // The Faction field always reports the player's faction, whichever side won the bout.
            MPAnalytics.sendEvent("FinishBout", new Dictionary<string, object>()
            {
                {"BoutNumber", turnsUI.GetCurrentBout()},
                {"Winner","Local"},
                {"ScoreDifference",scoreDif},
                {"Faction",UserDataController.instance.playerCardsFaction.ToString()}
            });
            return E_WinnerCondition.USERWON;

        }
        else
        {
            if (playerBoutScore < rivalBoutScore)
            {
                scoresUI.SetBoutWinner(1, E_PlayerType.RIVAL);
                MPAnalytics.sendEvent("FinishBout", new Dictionary<string, object>()
                {
                    {"BoutNumber", turnsUI.GetCurrentBout()},
                    {"Winner","Rival"},
                    {"ScoreDifference",scoreDif},
                    {"Faction",UserDataController.instance.playerCardsFaction.ToString()}
                });
                return E_WinnerCondition.RIVALWON;
            }
            else
            {
                if (playerBoutScore == rivalBoutScore)
                {
                    // An equal bout score marks a tie in scoresUI and reports "Tie" to analytics.
                    scoresUI.SetBoutTie();

                    MPAnalytics.sendEvent("FinishBout", new Dictionary<string, object>()
                    {
                        {"BoutNumber", turnsUI.GetCurrentBout()},
                        {"Winner","Tie"},
                        {"ScoreDifference",scoreDif},
                        {"Faction",UserDataController.instance.playerCardsFaction.ToString()}
                    });
                    return E_WinnerCondition.TIE;
                }
            }
        }

        return E_WinnerCondition.TIE;
    }


    /// <summary>
    /// Compares bouts 0 and 1 by index. If one side took both, the match ends. If the two bouts
    /// hold one tie with one result, or two ties, the match also ends. Otherwise a third bout
    /// starts.
    /// </summary>
    private void CheckWinnerOnBout2()
    {
        int playerOldBoutScore = scoresUI.GetPlayerScoreForBout(0);
        int rivalOldBoutScore = scoresUI.GetRivalScoreForBout(0);

        int playerBoutScore = scoresUI.GetPlayerScoreForBout(1);
        int rivalBoutScore = scoresUI.GetRivalScoreForBout(1);

        // Example: 30-20 and then 25-10 means the player took both bouts, so the match ends as a
        // local win.
        if (playerOldBoutScore > rivalOldBoutScore && playerBoutScore > rivalBoutScore)
        {
            // EndGame is called on the board before the winner is marked and the cards are
            // cleared.
            BoardController.instance.EndGame();
            scoresUI.SetBoutWinner(1, E_PlayerType.LOCAL);
            turnsUI.DisableControls();
            BoardController.instance.DeleteAllCardsForEndGame();
            ResetVisualScoresForNewBout();

            // This value is passed to OnFinishGameCallback after FinishGame has run, so the
            // callback receives whatever FinishGame leaves in _endgameInstruction.
            _endgameInstruction = new EndGameInstruction(true, true, false);
            FinishGame();
            BoardController.instance.OnFinishGameCallback(_endgameInstruction);
        }
        else
        {
            if (playerOldBoutScore < rivalOldBoutScore && playerBoutScore < rivalBoutScore)
            {
                BoardController.instance.EndGame();
                scoresUI.SetBoutWinner(1, E_PlayerType.RIVAL);
                turnsUI.DisableControls();
                BoardController.instance.DeleteAllCardsForEndGame();
                ResetVisualScoresForNewBout();

                _endgameInstruction = new EndGameInstruction(true, false, false);
                FinishGame();
                BoardController.instance.OnFinishGameCallback(_endgameInstruction);
            }
            else
            {
                // tiedBouts counts tied bouts. One win plus one tie, one loss plus one tie, or two
                // ties all end the match after two bouts, with no third bout.
                int playerWin = 0;
                int tiedBouts = 0;
                int playerLose = 0;
                if (playerOldBoutScore > rivalOldBoutScore) { playerWin++; }
                if (playerBoutScore > rivalBoutScore) { playerWin++; }

                if (playerOldBoutScore == rivalOldBoutScore) { tiedBouts++; }
                if (playerBoutScore == rivalBoutScore) { tiedBouts++; }

                if (playerOldBoutScore < rivalOldBoutScore) { playerLose++; }
                if (playerBoutScore < rivalBoutScore) { playerLose++; }

                // These three endings let FinishGame assign _endgameInstruction before the
                // callback sends it.
                if (playerWin == 1 && tiedBouts == 1)
                {
                    BoardController.instance.DeleteAllCardsForEndGame();
                    SetBoutWinnerForCurrentBout();
                    FinishGame();
                    BoardController.instance.OnFinishGameCallback(_endgameInstruction);
                    turnsUI.DisableControls();
                    return;
                }
                else
                {
                    if (playerLose == 1 && tiedBouts == 1)
                    {
                        BoardController.instance.DeleteAllCardsForEndGame();
                        SetBoutWinnerForCurrentBout();
                        FinishGame();
                        BoardController.instance.OnFinishGameCallback(_endgameInstruction);
                        turnsUI.DisableControls();
                        return;
                    }
                    else
                    {
                        if (tiedBouts == 2)
                        {
                            BoardController.instance.DeleteAllCardsForEndGame();
                            SetBoutWinnerForCurrentBout();
                            FinishGame();
                            BoardController.instance.OnFinishGameCallback(_endgameInstruction);
                            turnsUI.DisableControls();
                            return;
                        }
                        else
                        {
                            // Reached only when each side won one of the two bouts. Example: 30-20
                            // and then 10-25 gives one win and one loss, so PassBout gets RIVALWON
                            // from the bout-index-1 scores.
                            if (rivalBoutScore > playerBoutScore)
                            {
                                turnsUI.PassBout(E_WinnerCondition.RIVALWON);
                            }
                            else
                            {
                                if (rivalBoutScore < playerBoutScore)
                                {
                                    turnsUI.PassBout(E_WinnerCondition.USERWON);
                                }
                                else
                                {
                                    turnsUI.PassBout(E_WinnerCondition.NONE);
                                }
                            }

                            if (!_passboutFromTimeout)
                            {
                                // The client callback receives 0 rather than a pass count, and it
                                // is skipped for timeout passes, as in BoutLogic.
                                BoardController.instance.PassBoutOnClientsCallback(0);
                            }

                            // The third bout begins with fresh scores once the pass has been
                            // forwarded.
                            InitNewBoutScores();
                        }
                    }
                }

            }
        }

    }

    /// <summary>
    /// Scores each bout by index, 0 to 2, and counts wins (playerBoutsWon, rivalBoutsWon) and ties
    /// (tiedBouts). The third bout is counted as 0 to 0 unless scoresUI reports a bout other than 1.
    /// </summary>
    private void SetWinnerOnFinalBout()
    {
        // The board is told the game is over before any score is read.
        BoardController.instance.EndGame();

        //recogemos los valores del punto de partida
        //cuando llega aqui no hay nadie que haya pasado o hecho fold, asi que nos basamos en scores.
        int playerOldBoutScore = scoresUI.GetPlayerScoreForBout(0);
        int rivalOldBoutScore = scoresUI.GetRivalScoreForBout(0);

        int playerBoutScore = scoresUI.GetPlayerScoreForBout(1);
        int rivalBoutScore = scoresUI.GetRivalScoreForBout(1);

        // The third bout defaults to 0-0, and such a score counts as a tie in the tallies below.
        int playerNewBoutScore = 0;
        int rivalNewBoutScore = 0;

        // se comprueba si hemos jugado las tres manos completas. Si es asi...
        int bout = scoresUI.GetCurrentBout();
        if (bout != 1)
        {

            playerNewBoutScore = scoresUI.GetCurrentPlayerScore();
            rivalNewBoutScore = scoresUI.GetCurrentRivalScore();
        }


        // si estamos en el bout 3, tenemos que ver si se ha ganado una mano previamente
        int playerBoutsWon = 0;
        int rivalBoutsWon = 0;
        int tiedBouts = 0;

        // Example: with bout at 1, scores of 30-20 and then 20-20 give a 0-0 third bout, so
        // playerBoutsWon is 1, rivalBoutsWon is 0 and tiedBouts is 2, which means a local win.
        if (playerOldBoutScore > rivalOldBoutScore) { playerBoutsWon++; }
        if (playerBoutScore > rivalBoutScore) { playerBoutsWon++; }
        if (playerNewBoutScore > rivalNewBoutScore) { playerBoutsWon++; }

        if (playerOldBoutScore == rivalOldBoutScore) { tiedBouts++; }
        if (playerBoutScore == rivalBoutScore) { tiedBouts++; }
        if (playerNewBoutScore == rivalNewBoutScore) { tiedBouts++; }

        if (playerOldBoutScore < rivalOldBoutScore) { rivalBoutsWon++; }
        if (playerBoutScore < rivalBoutScore) { rivalBoutsWon++; }
        if (playerNewBoutScore < rivalNewBoutScore) { rivalBoutsWon++; }

        // Equal bout wins are settled by total points over all three bouts. Example: 30-20, 10-25
        // and 15-15 give one win each, then sums of 55 against 60, so the rival wins.
        if (playerBoutsWon == rivalBoutsWon && tiedBouts > 0)//si tenenmos un empate, pasaría a ser tres bouts con ganador y perdedor....
        {
            int playerScoreSum = playerOldBoutScore + playerBoutScore + playerNewBoutScore;
            int rivalScoreSum = rivalOldBoutScore + rivalBoutScore + rivalNewBoutScore;

            if (playerScoreSum > rivalScoreSum)
            {
                // Built before the two-second delay, so the value is already set when FinishGame
                // returns to its caller.
                _endgameInstruction = new EndGameInstruction(true, true, false);
                scoresUI.SetBoutWinner(1, E_PlayerType.LOCAL);

                ResultingScreen.ResultData resultUser = SetResultData(UserDataController.instance.playerCardsFaction, UserDataController.instance.playerName,
                    playerOldBoutScore, playerBoutScore, playerNewBoutScore, playerBoutsWon);

                ResultingScreen.ResultData resultRival = SetResultData(UserDataController.instance.rivalCardsFaction, UserDataController.instance.rivalName,
                        rivalOldBoutScore, rivalBoutScore, rivalNewBoutScore, rivalBoutsWon);

                // Scores, visuals, cards and controls are all reset immediately, and only the
                // opening of the results screen waits.
                InitNewBoutScores();
                ResetVisualScoresForNewBout();
                BoardController.instance.DeleteAllCardsForEndGame();
                turnsUI.DisableControls();

                // Core's timer runs the lambda after 2 seconds with this screen as owner. The
                // lambda captures the ResultData built above, so later score resets do not change
                // what the results screen shows.
                Core.instance.timer.StartTimer(2f, this, (TimerClass cacheAction) =>
                {
                    _resultsScreen.Init(E_WinnerCondition.USERWON, resultUser, resultRival, CheckReward);
                    _resultsScreen.OpenScreen();
                });
            }
            else if (playerScoreSum == rivalScoreSum)
            {
                // An equal sum ends as a tie. The results screen receives each side's own bout-win
                // count.
                _endgameInstruction = new EndGameInstruction(true, true, false);
                scoresUI.SetBoutTie();

                ResultingScreen.ResultData resultUser = SetResultData(UserDataController.instance.playerCardsFaction, UserDataController.instance.playerName,
                    playerOldBoutScore, playerBoutScore, playerNewBoutScore, playerBoutsWon);

                ResultingScreen.ResultData resultRival = SetResultData(UserDataController.instance.rivalCardsFaction, UserDataController.instance.rivalName,
                        rivalOldBoutScore, rivalBoutScore, rivalNewBoutScore, rivalBoutsWon);

                InitNewBoutScores();
                ResetVisualScoresForNewBout();
                BoardController.instance.DeleteAllCardsForEndGame();
                turnsUI.DisableControls();

                Core.instance.timer.StartTimer(2f, this, (TimerClass cacheAction) =>
                {
                    _resultsScreen.Init(E_WinnerCondition.TIE, resultUser, resultRival, CheckReward);
                    _resultsScreen.OpenScreen();
                });
            }
            else
            {
                // A lower sum gives the rival the match.
                _endgameInstruction = new EndGameInstruction(true, false, false);
                scoresUI.SetBoutWinner(1, E_PlayerType.RIVAL);

                ResultingScreen.ResultData resultUser = SetResultData(UserDataController.instance.playerCardsFaction, UserDataController.instance.playerName,
                    playerOldBoutScore, playerBoutScore, playerNewBoutScore, playerBoutsWon);

                ResultingScreen.ResultData resultRival = SetResultData(UserDataController.instance.rivalCardsFaction, UserDataController.instance.rivalName,
                        rivalOldBoutScore, rivalBoutScore, rivalNewBoutScore, rivalBoutsWon);

                InitNewBoutScores();
                ResetVisualScoresForNewBout();
                BoardController.instance.DeleteAllCardsForEndGame();
                turnsUI.DisableControls();

                Core.instance.timer.StartTimer(2f, this, (TimerClass cacheAction) =>
                {
                    _resultsScreen.Init(E_WinnerCondition.RIVALWON, resultUser, resultRival, CheckReward);
                    _resultsScreen.OpenScreen();
                });
            }

        }
        else//tenemos un ganador. o ha pasado uno o dos de las tres manos.
        {
            // In every outcome, the round counts passed to the result screen are playerBoutsWon for the
            // player and rivalBoutsWon for the rival, except in the tie branch, which passes tiedBouts
            // to both.
            if (playerBoutsWon > rivalBoutsWon)
            {
                // This branch handles a player who won more bouts than the rival, for example
                // 30-20, 15-25 and 40-10.
                _endgameInstruction = new EndGameInstruction(true, true, false);
                scoresUI.SetBoutWinner(1, E_PlayerType.LOCAL);

                ResultingScreen.ResultData resultUser = SetResultData(UserDataController.instance.playerCardsFaction, UserDataController.instance.playerName,
                     playerOldBoutScore, playerBoutScore, playerNewBoutScore, playerBoutsWon);

                ResultingScreen.ResultData resultRival = SetResultData(UserDataController.instance.rivalCardsFaction, UserDataController.instance.rivalName,
                        rivalOldBoutScore, rivalBoutScore, rivalNewBoutScore, rivalBoutsWon);

                InitNewBoutScores();
                ResetVisualScoresForNewBout();
                BoardController.instance.DeleteAllCardsForEndGame();
                turnsUI.DisableControls();

                Core.instance.timer.StartTimer(2f, this, (TimerClass cacheAction) =>
                {
                    _resultsScreen.Init(E_WinnerCondition.USERWON, resultUser, resultRival, CheckReward);
                    _resultsScreen.OpenScreen();
                });
            }
            else
            {
                if (playerBoutsWon > tiedBouts && playerBoutsWon > rivalBoutsWon)
                {
                    _endgameInstruction = new EndGameInstruction(true, true, false);
                    scoresUI.SetBoutWinner(1, E_PlayerType.LOCAL);

                    ResultingScreen.ResultData resultUser = SetResultData(UserDataController.instance.playerCardsFaction, UserDataController.instance.playerName,
                                playerOldBoutScore, playerBoutScore, playerNewBoutScore, playerBoutsWon);

                    ResultingScreen.ResultData resultRival = SetResultData(UserDataController.instance.rivalCardsFaction, UserDataController.instance.rivalName,
                            rivalOldBoutScore, rivalBoutScore, rivalNewBoutScore, rivalBoutsWon);

                    InitNewBoutScores();
                    ResetVisualScoresForNewBout();
                    BoardController.instance.DeleteAllCardsForEndGame();
                    turnsUI.DisableControls();

                    Core.instance.timer.StartTimer(2f, this, (TimerClass cacheAction) =>
                    {
                        _resultsScreen.Init(E_WinnerCondition.USERWON, resultUser, resultRival, CheckReward);
                        _resultsScreen.OpenScreen();
                    });
                }
                else
                {
                    //ESTO NO DEBERIA DE PODER SUCEDER NUNCA. EMPATE TRES COSAS!
                    if (tiedBouts > playerBoutsWon && playerBoutsWon > 0)
                    {
                        _endgameInstruction = new EndGameInstruction(true, true, false);
                        scoresUI.SetBoutTie();

                        ResultingScreen.ResultData resultUser = SetResultData(UserDataController.instance.playerCardsFaction, UserDataController.instance.playerName,
                            playerOldBoutScore, playerBoutScore, playerNewBoutScore, tiedBouts);

                        ResultingScreen.ResultData resultRival = SetResultData(UserDataController.instance.rivalCardsFaction, UserDataController.instance.rivalName,
                                rivalOldBoutScore, rivalBoutScore, rivalNewBoutScore, tiedBouts);

                        InitNewBoutScores();
                        ResetVisualScoresForNewBout();
                        BoardController.instance.DeleteAllCardsForEndGame();
                        turnsUI.DisableControls();

                        Core.instance.timer.StartTimer(2f, this, (TimerClass cacheAction) =>
                        {
                            _resultsScreen.Init(E_WinnerCondition.TIE, resultUser, resultRival, CheckReward);
                            _resultsScreen.OpenScreen();
                        });
                    }
                    else
                    {
                        // Reached when the rival took more bouts. Example: 10-20, 25-15 and 5-30
                        // give the rival two bouts and the player one.
                        _endgameInstruction = new EndGameInstruction(true, false, false);
                        scoresUI.SetBoutWinner(1, E_PlayerType.RIVAL);

                        ResultingScreen.ResultData resultUser = SetResultData(UserDataController.instance.playerCardsFaction, UserDataController.instance.playerName,
                            playerOldBoutScore, playerBoutScore, playerNewBoutScore, playerBoutsWon);

                        ResultingScreen.ResultData resultRival = SetResultData(UserDataController.instance.rivalCardsFaction, UserDataController.instance.rivalName,
                                rivalOldBoutScore, rivalBoutScore, rivalNewBoutScore, rivalBoutsWon);

                        InitNewBoutScores();
                        ResetVisualScoresForNewBout();
                        BoardController.instance.DeleteAllCardsForEndGame();
                        turnsUI.DisableControls();

                        Core.instance.timer.StartTimer(2f, this, (TimerClass cacheAction) =>
                        {
                            _resultsScreen.Init(E_WinnerCondition.RIVALWON, resultUser, resultRival, CheckReward);
                            _resultsScreen.OpenScreen();
                        });
                    }
                }
            }
        }
    }



    /// <summary>
    /// Builds results with every bout score set to 0, with 3 rounds for the winner and 0 for the
    /// loser. The results screen opens at once, without the two-second delay, and cards and scores
    /// are left as they are.
    /// </summary>
    private void SetForceWinner(E_PlayerType player)
    {

        BoardController.instance.EndGame();


        if (player == E_PlayerType.LOCAL)
        {
            // The third argument is true only here and in the rival branch, which marks the forced
            // endings.
            _endgameInstruction = new EndGameInstruction(true, true, true);
            scoresUI.SetBoutWinner(1, E_PlayerType.LOCAL);
            ResultingScreen.ResultData resultUser = SetResultData(UserDataController.instance.playerCardsFaction, UserDataController.instance.playerName, 0, 0, 0, 3);

            ResultingScreen.ResultData resultRival = SetResultData(UserDataController.instance.rivalCardsFaction, UserDataController.instance.rivalName, 0, 0, 0, 0);

            _resultsScreen.Init(E_WinnerCondition.USERWON, resultUser, resultRival, CheckReward);
            _resultsScreen.OpenScreen();
        }
        else
        {
            _endgameInstruction = new EndGameInstruction(true, false, true);
            scoresUI.SetBoutWinner(1, E_PlayerType.RIVAL);

            ResultingScreen.ResultData resultUser = SetResultData(UserDataController.instance.playerCardsFaction, UserDataController.instance.playerName, 0, 0, 0, 0);

            ResultingScreen.ResultData resultRival = SetResultData(UserDataController.instance.rivalCardsFaction, UserDataController.instance.rivalName, 0, 0, 0, 3);

            _resultsScreen.Init(E_WinnerCondition.RIVALWON, resultUser, resultRival, CheckReward);
            _resultsScreen.OpenScreen();
        }
    }

    /// <summary>
    /// Returns the FactionLogos prefix followed by the enum member's name, the same path format
    /// that setPlayersData and ShowIntro build inline.
    /// </summary>
    private string GetFactionLogoName(E_CardFaction faction)
    {
        string imagePlayerPath = string.Empty;
        imagePlayerPath = GameConstants.FactionLogos + faction;
        return imagePlayerPath;
    }

    /// <summary>
    /// The parameter order differs from the ResultData constructor, which takes name, logo path and
    /// rounds won before the three bout scores.
    /// </summary>
    private ResultingScreen.ResultData SetResultData(E_CardFaction cardsFaction, string name, int scoreBout1, int scoreBout2, int scoreBout3, int totalRoundsWon)
    {
        string logoPath = GetFactionLogoName(cardsFaction);
        ResultingScreen.ResultData data = new ResultingScreen.ResultData(name, logoPath, totalRoundsWon, scoreBout1, scoreBout2, scoreBout3);
        return data;
    }

    #endregion
}
