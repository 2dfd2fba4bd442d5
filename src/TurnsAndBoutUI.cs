/*
 * Shows whose turn it is and which bout (round) is being played in a two-player match, animates
 * the turn banners, and runs the bout-result modal when both sides have passed. ChangeTurn,
 * InitTurnState and the first pass of a bout go through ShowNewTurn, a slide-in then slide-out
 * tween chain whose exit tween fires the stored one-shot callbacks and ends in ResetNewTurnGO. The
 * second pass of a bout starts a longer chain instead: DeleteAllCardsForNewBout, ShowNewBout,
 * animateRound, hideAnimated, HideNewBout, ChangeBoutAfterAnimations, RefreshBoardToStartNewBout
 * and finally InitNewBoutTurnAfterDelay, which hands the turn back to BoardController. _localTurn,
 * _currentTurnState, _counterBout and the pass counter are the shared state that these methods
 * read and change. Init sets the bout counter to 0 and InitTurnState sets it to 1.
 */
#region

using DG.Tweening;
using welvalin.util;
using welvalin.core;
using obsaren.game;
using UnityEngine;
using UnityEngine.UI;
using welvalin.ui;

#endregion

[System.Serializable]
public class TurnsAndBoutUI : ScreenBase
{
    /// <summary>
    /// Kept in step with _localTurn by every state-changing method; stays NONE until InitTurnState
    /// or a turn change sets it.
    /// </summary>
    private E_Turn _currentTurnState = E_Turn.NONE;
    /// <summary>
    /// Goes from -1 to 0 in Init and to 1 in InitTurnState, and rises by one each time both sides
    /// pass. Above 2 the final-round label is shown, 3 switches the music, and at 4 no new bout
    /// turn is started.
    /// </summary>
    private int _counterBout = -1;


    #region Turns Bout UI
    /// <summary>
    /// Resets the pass flags and counters and parks both banners off screen. ResetNewTurnGO runs
    /// before _localTurn is cleared, so it still sees the previous value and can show the end-bout
    /// button.
    /// </summary>
    public void Init()
    {
        Globals.AddValue(E_GlobalsToCheck.LOCAL_OR_RIVAL_PASSED, false);
        Globals.AddValue(E_GlobalsToCheck.RIVAL_PASSED_BOUT, false);
        _counterUserOrRivalPassBout = 0;
        _counterBout = 0;
        ResetNewBoutGO();
        ResetNewTurnGO();
        _localTurn = false;
        _currentTurnState = E_Turn.NONE;
    }

    /// <summary>
    /// Starts the first bout with the given side to move. On the rival's turn the end-bout button
    /// is hidden, which also disables controls. The banner is shown without a completion action.
    /// </summary>
    public void InitTurnState(E_Turn turn, bool localturn)
    {
        _currentTurnState = turn;
        _localTurn = localturn;
        _counterBout = 1;
        string messageNewTurn = string.Empty;

        if (!_localTurn)
        {
            HideEndBoutButton();
            GameFXController.Instance.ShowTurnFX(E_Turn.RIVAL);
            // Regex.Unescape turns escape sequences such as \n in the localized text into real
            // characters.
            messageNewTurn = System.Text.RegularExpressions.Regex.Unescape(I2.Loc.ScriptLocalization.Get("UI/RivalTurnReady"));
        }
        else
        {
            GameFXController.Instance.ShowTurnFX(E_Turn.LOCAL);
            messageNewTurn = System.Text.RegularExpressions.Regex.Unescape(I2.Loc.ScriptLocalization.Get("UI/LocalTurnReady"));
        }
        ShowNewTurn(messageNewTurn);
    }

    // Cleanup event handlers on destroy
    public override void Destroy()
    {
        // Kills the endless yoyo loops that animateRound starts on the modal and on the lens
        // flare.
        modalBout.transform.DOKill();
        lensFlareBout.GetComponent<CanvasGroup>().DOKill();
        base.Destroy();
        // Clearing the callbacks means a banner tween that finishes later finds null and invokes
        // nothing.
        onCompleteChangeturn = null;
        onCompleteTurnMessagesAnimations = null;
    }

    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        EnableControls();
    }

    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        DisableControls();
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
    /// Forwards the pass request to the board screen's own PassBoutButton.
    /// </summary>
    private void PassBoutButton()
    {
        var boardScreen = Core.instance.screens.GetScreen<BoardUI>();
        boardScreen.PassBoutButton();
    }

    private void ShowEndBoutButton()
    {
        // Slides the end-bout button in to x 0 and pushes the local user module out to -300 over
        // 0.2 s scaled by the app's animation multiplier. Controls are enabled at the same time.
        EndBoutButtonTR.DOLocalMoveX(0f, 0.2f * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.Linear);
        LocalUserModuleTR.DOLocalMoveX(-300f, 0.2f * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.Linear);
        EnableControls();
    }

    private void HideEndBoutButton()
    {
        // Mirror of ShowEndBoutButton; controls are disabled first, so input stops before the
        // slide begins.
        DisableControls();
        EndBoutButtonTR.DOLocalMoveX(-300f, 0.2f * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.Linear);
        LocalUserModuleTR.DOLocalMoveX(0f, 0.2f * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Flips the side to move. It hides the button only when the turn passes to the rival; on a
    /// local turn the button reappears later, when ResetNewTurnGO runs at the end of the banner
    /// tween.
    /// </summary>
    private void ChangeTurnState()
    {
        _localTurn = !_localTurn;
        _currentTurnState = _localTurn ? E_Turn.LOCAL : E_Turn.RIVAL;
        LogGenerator.Log("TURNS AND BOUT UI ChangeTurnState with current changed localturn " + _localTurn + " " + Time.timeSinceLevelLoad);

        if (!_localTurn)
        {
            HideEndBoutButton();
        }
    }

    /// <summary>
    /// Unlike the rival version, this does not touch the end-bout button; ResetNewTurnGO or
    /// InitNewBoutTurnAfterDelay shows it later.
    /// </summary>
    private void ChangeToLocalTurnState()
    {
        _localTurn = true;
        _currentTurnState = E_Turn.LOCAL;
        LogGenerator.Log("TURNS AND BOUT UI ChangeToLocalTurnState to local " + Time.timeSinceLevelLoad);
    }

    private void ChangeToRivalTurnState()
    {
        _localTurn = false;
        _currentTurnState = E_Turn.RIVAL;
        LogGenerator.Log("TURNS AND BOUT UI ChangeToLocalTurnState to rival " + Time.timeSinceLevelLoad);
        HideEndBoutButton();
    }

    public bool CheckLocalTurn()
    {
        return _localTurn;
    }

    public E_Turn GetCurrentTurnState()
    {
        return _currentTurnState;
    }

    public int GetCurrentBout()
    {
        return _counterBout;
    }

    public void SetCurrentBout(int bout)
    {
        _counterBout = bout;
    }

    /// <summary>
    /// End-bout button and local user module slide between local x 0 and -300, always in opposite
    /// directions.
    /// </summary>
    public Transform EndBoutButtonTR;
    public Transform LocalUserModuleTR;

    /// <summary>
    /// Bout modal root: parked at x 2000, slid to 0 to show, then out to -2000 before it is parked
    /// again.
    /// </summary>
    public GameObject newBoutGO;

    public GameObject modalBout;
    public GameObject backgroundBout;
    public GameObject newBoutContentObj;
    public GameObject newBoutFightObj;
    public Text newBoutResultText;
    public Text newBoutNameText;
    public Text newBoutFightText;
    public Text newBoutTextAlien;
    public Text localBoutScore;
    public Text rivalBoutScore;
    public ParticleSystem nextBoutFX;

    public GameObject lensFlareBout;

    public GameObject iconWinRound;
    public GameObject iconLostRound;

    public GameObject backgroundBlue;
    public GameObject backgroundRed;

    public GameObject newTurnGO;
    public Text changeTurnText;

    public GameObject notRivalTurnMark;
    public GameObject rivalHasPassed;
    public GameObject userHasPassed;

    /// <summary>
    /// Rebuilt by setModalStyles at every bout end, before SetNewBoutScores reads them; null until
    /// the first bout ends.
    /// </summary>
    private PlayerRoundBadgeStyle userWonStyle;
    private PlayerRoundBadgeStyle userTiedStyle;
    private PlayerRoundBadgeStyle userLostStyle;

    private int clientRoundsFinal;
    private int rivalRoundsFinal;
    /// <summary>
    /// True only when the local score was strictly higher; selects the win or loss sound and the
    /// direction of the modal's bob.
    /// </summary>
    private bool winAssault = false;

    [SerializeField]
    private AudioClip newBout;
    [SerializeField]
    private AudioClip newBoutGo;
    [SerializeField]
    private AudioClip winBout;
    [SerializeField]
    private AudioClip loseBout;

    private bool _localTurn;
    /// <summary>
    /// Number of passes in the current bout. The second pass ends the bout; it is reset to 0 in
    /// Init and InitNewBoutTurnAfterDelay.
    /// </summary>
    private int _counterUserOrRivalPassBout;

    /// <summary>
    /// One-shot callbacks, invoked and then nulled in OnChangeTurnTweenCallback.
    /// </summary>
    private System.Action onCompleteChangeturn;
    private System.Action onCompleteTurnMessagesAnimations;

    // change turn implementation
    public void ChangeTurn(System.Action oncompleteChangeturn)
    {
        // Stores the caller's action, flips the turn, swaps the turn FX and shows the
        // not-rival-turn mark only on a local turn. With a multiplier of 1, the action runs about
        // 1.1 s later (0.3 s slide-in plus 0.8 s delay), when the banner's exit tween starts.
        LogGenerator.Log("TURNS AND BOUT UI ChangeTurn " + Time.timeSinceLevelLoad);

        onCompleteChangeturn = oncompleteChangeturn;
        ChangeTurnState();
        GameFXController.Instance.hideTurnFX();

        string messageNewTurn = string.Empty;
        if (_localTurn)
        {
            messageNewTurn = System.Text.RegularExpressions.Regex.Unescape(I2.Loc.ScriptLocalization.Get("UI/LocalTurnReady"));
            GameFXController.Instance.ShowTurnFX(E_Turn.LOCAL);
            notRivalTurnMark.GetComponent<CanvasGroup>().alpha = 1f;
        }
        else
        {
            messageNewTurn = System.Text.RegularExpressions.Regex.Unescape(I2.Loc.ScriptLocalization.Get("UI/RivalTurnReady"));
            GameFXController.Instance.ShowTurnFX(E_Turn.RIVAL);
            notRivalTurnMark.GetComponent<CanvasGroup>().alpha = 0f;
        }

        ShowNewTurn(messageNewTurn);
    }

    public void ResetNewTurnGO()
    {
        // Parks the banner at x 1500 so the next ShowNewTurn slides it in from the right; it is
        // also the exit tween's completion step.
        newTurnGO.transform.localPosition = new Vector3(1500f, 0, 0);

        if (_localTurn)
        {
            ShowEndBoutButton();
        }
    }

    private void ShowNewTurn(string messageNewTurn, System.Action onCompleteAction = null)
    {
        // Passing no action stores null, which drops any pending message callback.
        onCompleteTurnMessagesAnimations = onCompleteAction;
        changeTurnText.text = messageNewTurn;

        // Slides the banner to the centre over 0.3 s scaled, then chains HideNewTurn.
        newTurnGO.transform.DOLocalMoveX(0f, 0.3f * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.Linear).OnComplete(HideNewTurn);
    }

    private void HideNewTurn()
    {
        // Waits 0.8 s scaled, and DOTween's OnPlay then fires the stored callbacks as the 0.1 s
        // slide to -1500 begins. When it ends, ResetNewTurnGO jumps the banner back to the right.
        newTurnGO.transform.DOLocalMoveX(-1500f, 0.1f * AppLauncher.instance.TimeMultiplierForAnimations).SetDelay(0.8f * AppLauncher.instance.TimeMultiplierForAnimations).OnPlay(OnChangeTurnTweenCallback).SetEase(Ease.Linear).OnComplete(ResetNewTurnGO);
    }

    /// <summary>
    /// Runs the change-turn action before the message action. Each is nulled after its call, so an
    /// action stored again from inside that call is discarded too.
    /// </summary>
    private void OnChangeTurnTweenCallback()
    {
        LogGenerator.Log("TURNS AND BOUT UI OnChangeTurnTweenCallback " + Time.timeSinceLevelLoad);
        if (onCompleteChangeturn != null)
        {
            LogGenerator.Log("TURNS AND BOUT UI OnChangeTurnTweenCallback with onCompleteChangeturn " + Time.timeSinceLevelLoad);
            onCompleteChangeturn();
            onCompleteChangeturn = null;
        }

        if (onCompleteTurnMessagesAnimations != null)
        {
            LogGenerator.Log("TURNS AND BOUT UI OnChangeTurnTweenCallback with onCompleteTurnMessagesAnimations " + Time.timeSinceLevelLoad);
            onCompleteTurnMessagesAnimations();
            onCompleteTurnMessagesAnimations = null;
        }
    }

    /// <summary>
    /// Same visuals as the first-pass branch of PassBout, but no counter or turn state changes.
    /// _localTurn is read as it stands, so false shows the local FX with "rival passed" and true
    /// shows the rival FX with "local passed".
    /// </summary>
    public void ShowVisualTurnBoutFX()
    {
        GameFXController.Instance.hideTurnFX();

        string messageNewTurn = string.Empty;
        if (!_localTurn)
        {
            GameFXController.Instance.ShowTurnFX(E_Turn.LOCAL);
            notRivalTurnMark.GetComponent<CanvasGroup>().alpha = 1f;
            messageNewTurn = System.Text.RegularExpressions.Regex.Unescape(I2.Loc.ScriptLocalization.Get("UI/RivalTurnPassed"));
            // This fade is not multiplied by TimeMultiplierForAnimations.
            rivalHasPassed.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
            Debug.Log("show fx local and rival turn passed");
        }
        else
        {
            GameFXController.Instance.ShowTurnFX(E_Turn.RIVAL);

            notRivalTurnMark.GetComponent<CanvasGroup>().alpha = 0f;
            messageNewTurn = System.Text.RegularExpressions.Regex.Unescape(I2.Loc.ScriptLocalization.Get("UI/LocalTurnPassed"));
            userHasPassed.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
            Debug.Log("show fx rival and local turn passed");

        }
        ShowNewTurn(messageNewTurn);
    }


    /// <summary>
    /// Handles one pass. The first pass in a bout shows who passed, and the board starts the next
    /// turn once the banner leaves. The second ends the bout. Either way the turn state is then set
    /// right away from the winner, before any animation ends: NONE or TIE flips the side, a user
    /// win gives the local side the turn and a rival win the rival. For example, if the local side
    /// passes first with a NONE result, the count becomes 1, the rival FX and "local passed" show,
    /// and the turn flips to the rival.
    /// </summary>
    public void PassBout(E_WinnerCondition winner)
    {

        _counterUserOrRivalPassBout++;
        Globals.AddValue(E_GlobalsToCheck.LOCAL_OR_RIVAL_PASSED, true);
        LogGenerator.Log("TURNSANDBOUTSUI PassBout end bout button with counter AFTER= " + _counterUserOrRivalPassBout + " " + Time.timeSinceLevelLoad);

        if (_counterUserOrRivalPassBout < 2)
        {
            GameFXController.Instance.hideTurnFX();

            string messageNewTurn = string.Empty;

            // The branch reads _localTurn before the flip further down, so it describes the side
            // that just passed.
            if (!_localTurn)
            {
                GameFXController.Instance.ShowTurnFX(E_Turn.LOCAL);
                notRivalTurnMark.GetComponent<CanvasGroup>().alpha = 1f;
                messageNewTurn = System.Text.RegularExpressions.Regex.Unescape(I2.Loc.ScriptLocalization.Get("UI/RivalTurnPassed"));
                rivalHasPassed.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
            }
            else
            {
                GameFXController.Instance.ShowTurnFX(E_Turn.RIVAL);
                notRivalTurnMark.GetComponent<CanvasGroup>().alpha = 0f;
                messageNewTurn = System.Text.RegularExpressions.Regex.Unescape(I2.Loc.ScriptLocalization.Get("UI/LocalTurnPassed"));
                userHasPassed.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
            }

            ShowNewTurn(messageNewTurn, OnShowNewTurnCallback);
        }
        else
        {

            // The counter now names the coming bout; setTextNextRound depends on this order.
            _counterBout++;
            LogGenerator.Log("TURNSANDBOUTSUI  2 players passed, start a new bout= " + _counterBout + " " + Time.timeSinceLevelLoad);
            notRivalTurnMark.GetComponent<CanvasGroup>().alpha = 0f;
            userHasPassed.GetComponent<CanvasGroup>().alpha = 0f;
            GameFXController.Instance.hideTurnFX();
            // Must come before SetNewBoutScores, which applies these styles.
            setModalStyles();
            SetNewBoutScores();
            // The bout modal starts only when the board reports that the cards are deleted.
            BoardController.instance.DeleteAllCardsForNewBout(ShowNewBout);
        }

        if (winner == E_WinnerCondition.NONE || winner == E_WinnerCondition.TIE)
        {
            LogGenerator.Log("TURNSANDBOUTSUI  2 players passed, start a new bout= " + _counterBout + " " + Time.timeSinceLevelLoad);
            // continue game
            ChangeTurnState();

        }
        else if (winner == E_WinnerCondition.USERWON)
        {
            LogGenerator.Log("TURNSANDBOUTSUI local won " + Time.timeSinceLevelLoad);
            ChangeToLocalTurnState();

        }
        else if (winner == E_WinnerCondition.RIVALWON)
        {
            LogGenerator.Log("TURNSANDBOUTSUI rival won " + Time.timeSinceLevelLoad);
            ChangeToRivalTurnState();
        }

        // Only reported at bout end, after the winner rule has set the turn, so NextTurnIs names
        // who opens the new bout.
        if (_counterUserOrRivalPassBout >= 2)
        {
            string nextTurnLabel = _localTurn ? "IsLocal" : "IsRival";
            MPAnalytics.sendEvent("InitNewBout", new System.Collections.Generic.Dictionary<string, object>() {
                { "ShowingBoutAnimation", true},
                { "NextTurnIs", nextTurnLabel } });
        }

    }

    /// <summary>
    /// Runs as the pass banner leaves the screen, so the board begins the next turn after the
    /// message.
    /// </summary>
    private void OnShowNewTurnCallback()
    {
        LogGenerator.Log("TURNSANDBOUTSUI  OnShowNewTurnCallback " + Time.timeSinceLevelLoad);
        BoardController.instance.InitTurnBeginFromUI();
    }

    /// <summary>
    /// Compares the two field scores. At 12 to 9 it shows the won style, blue background and win
    /// icon, and winAssault is true. At 9 to 9 it shows the tie style, blue background and no icon,
    /// and winAssault stays false, so the loss sound plays.
    /// </summary>
    private void SetNewBoutScores()
    {
        setTextNextRound();

        int clientPoints = LogicController.GetRowScore(E_Row.LOCAL_FIELD);
        int rivalPoints = LogicController.GetRowScore(E_Row.RIVAL_FIELD);

        setRoundTexts(clientPoints, rivalPoints);

        winAssault = false;

        if (clientPoints > rivalPoints)
        {
            setPlayersRoundStyle(userWonStyle);
            iconWinRound.SetActive(true);
            iconLostRound.SetActive(false);
            backgroundBlue.SetActive(true);
            backgroundRed.SetActive(false);
            winAssault = true;
        }
        else if (clientPoints < rivalPoints)
        {
            setPlayersRoundStyle(userLostStyle);
            iconWinRound.SetActive(false);
            iconLostRound.SetActive(true);
            backgroundBlue.SetActive(false);
            backgroundRed.SetActive(true);
        }
        else if (clientPoints == rivalPoints)
        {
            setPlayersRoundStyle(userTiedStyle);
            iconWinRound.SetActive(false);
            iconLostRound.SetActive(false);
            backgroundBlue.SetActive(true);
            backgroundRed.SetActive(false);
        }
    }

    private void ShowNewBout()
    {
        setDefaultAnimation();
        // Resets the modal children, then slides the modal in from x 2000 over 0.5 s scaled before
        // the round animation, which ends in HideNewBout.
        newBoutGO.transform.DOLocalMoveX(0f, 0.5f * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.Linear).OnComplete(() =>
        {
            animateRound(HideNewBout);
        });
    }

    private void setPlayersRoundStyle(PlayerRoundBadgeStyle style)
    {
        localBoutScore.color = style.userColor;
        rivalBoutScore.color = style.rivalColor;
        newBoutResultText.text = style.mainText.ToUpper();
    }

    private void setTextNextRound()
    {
        // Called after the increment in PassBout, so after the first bout the counter is 2 and
        // shows the round label with a gold 2. After the second bout it is 3 and shows the
        // final-round label. The color tag is Unity UI rich text.
        if (_counterBout > 2)
        {
            newBoutNameText.text = "" + I2.Loc.ScriptLocalization.Get("UI/FinalRoundLabel").ToUpper() + "";
        }
        else
        {
            newBoutNameText.text = "" + I2.Loc.ScriptLocalization.Get("UI/RoundLabel").ToUpper() + " <color=#ffd700>" + _counterBout + "</color>";
        }
    }

    private void setRoundTexts(int clientPoints, int rivalPoints)
    {
        localBoutScore.text = clientPoints.ToString();
        rivalBoutScore.text = rivalPoints.ToString();
    }

    private void setModalStyles()
    {
        // Localized texts are fetched each time a bout ends.
        userWonStyle = new PlayerRoundBadgeStyle();
        userWonStyle.userColor = Color.yellow;
        userWonStyle.rivalColor = Color.white;
        userWonStyle.mainText = I2.Loc.ScriptLocalization.Get("UI/WinRoundClient").ToUpper();

        userTiedStyle = new PlayerRoundBadgeStyle();
        userTiedStyle.userColor = Color.white;
        userTiedStyle.rivalColor = Color.white;
        userTiedStyle.mainText = I2.Loc.ScriptLocalization.Get("UI/DrawRoundClient").ToUpper();

        userLostStyle = new PlayerRoundBadgeStyle();
        userLostStyle.userColor = Color.white;
        userLostStyle.rivalColor = Color.yellow;
        userLostStyle.mainText = I2.Loc.ScriptLocalization.Get("UI/LoseRoundClient").ToUpper();
    }

    private void setDefaultAnimation()
    {
        // Restores the start state after animateRound has faded and shrunk these objects. The
        // fight object is parked at x -2000 and the content at 2000, both at the content object's
        // y.
        modalBout.GetComponent<CanvasGroup>().alpha = 1f;

        newBoutFightObj.GetComponent<CanvasGroup>().alpha = 0f;
        newBoutContentObj.GetComponent<CanvasGroup>().alpha = 0f;

        newBoutFightObj.GetComponent<CanvasGroup>().alpha = 1f;
        newBoutContentObj.GetComponent<CanvasGroup>().alpha = 1f;

        newBoutFightObj.GetComponent<RectTransform>().localPosition = new Vector3(-2000f, newBoutContentObj.GetComponent<RectTransform>().localPosition.y, 0f);
        newBoutContentObj.GetComponent<RectTransform>().localPosition = new Vector3(2000f, newBoutContentObj.GetComponent<RectTransform>().localPosition.y, 0f);

        newBoutFightObj.transform.localScale = Vector3.one;
        newBoutContentObj.transform.localScale = Vector3.one;
        modalBout.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Timeline with a multiplier of 1: the background fades in after 0.3 s. The modal fades out
    /// 2.7 s later, since the 1 s added to delayTimeOver is not scaled. The camera then shakes, and
    /// the content slides in and shrinks after 1.7 s. The fight object then slides in and shrinks
    /// after 1 s, and hideAnimated runs.
    /// </summary>
    private void animateRound(System.Action onComplete)
    {
        float timeAnim = 0.2f * AppLauncher.instance.TimeMultiplierForAnimations;
        float delayShowContent = 0.3f * AppLauncher.instance.TimeMultiplierForAnimations;
        float delayTimeOver = 1.7f * AppLauncher.instance.TimeMultiplierForAnimations;
        Ease easeType = Ease.OutBack;
        float downMargin = 0f;

        if (winAssault)
        {
            // A win bobs the modal up by 80; a loss or tie bobs it down by 80.
            downMargin = 80f;
        }
        else
        {
            downMargin = -80f;
        }

        modalBout.SetActive(true);
        newBoutGO.SetActive(true);
        newBoutContentObj.SetActive(true);
        newBoutFightObj.SetActive(true);

        if (winAssault)
        {
            SoundsGamePool.instance.PlaySound(winBout);
        }
        else
        {
            SoundsGamePool.instance.PlaySound(loseBout);
        }

        // Loops with no end; the previous round's loop is killed first so only one runs at a time.
        modalBout.transform.DOKill();
        // Loops between the current y and downMargin over 2 s each way (timeAnim times 10).
        modalBout.transform.DOLocalMoveY(downMargin, timeAnim * 10f).SetLoops(-1, LoopType.Yoyo);
        backgroundBout.GetComponent<CanvasGroup>().DOFade(1f, timeAnim).SetDelay(delayShowContent).OnComplete(() =>
        {
            modalBout.GetComponent<CanvasGroup>().DOFade(0f, timeAnim).SetDelay(delayTimeOver + 1f).SetEase(easeType)
                .OnComplete(() =>
                {
                    BoardController.instance.ShakeBoardCam();
                    nextBoutFX.gameObject.SetActive(true);

                    SoundsGamePool.instance.PlaySound(newBout);
                    newBoutContentObj.GetComponent<CanvasGroup>().DOFade(1f, timeAnim).SetEase(easeType);
                    newBoutContentObj.GetComponent<RectTransform>().DOLocalMoveX(0f, timeAnim).SetEase(Ease.OutElastic);
                    // Another endless loop; the previous one is killed before it starts.
                    lensFlareBout.GetComponent<CanvasGroup>().DOKill();
                    lensFlareBout.GetComponent<CanvasGroup>().DOFade(0.7f, timeAnim).SetLoops(-1, LoopType.Yoyo);

                    newBoutContentObj.GetComponent<RectTransform>().DOScale(Vector3.zero, timeAnim).SetEase(easeType).SetDelay(delayTimeOver).OnStart(() =>
                    {
                        newBoutContentObj.GetComponent<CanvasGroup>().DOFade(0f, timeAnim);
                    }).OnComplete(() =>
                    {
                        SoundsGamePool.instance.PlaySound(newBoutGo);

                        BoardController.instance.ShakeBoardCam();
                        newBoutFightObj.GetComponent<RectTransform>().DOLocalMoveX(0f, timeAnim).SetEase(Ease.OutElastic);
                        newBoutFightObj.GetComponent<RectTransform>().DOScale(Vector3.zero, timeAnim).SetDelay(1f * AppLauncher.instance.TimeMultiplierForAnimations).OnStart(() =>
                        {
                            newBoutFightObj.GetComponent<CanvasGroup>().DOFade(0f, timeAnim);
                        }).OnComplete(() =>
                        {
                            hideAnimated(onComplete);
                        });
                    });
                });
        });
    }

    private void hideAnimated(System.Action onComplete)
    {
        // Switches the music before the fade, but only at bout 3.
        changeMusicFinalAssault();
        float timeAnim = 0.2f;
        // Fades the background out over 0.2 s scaled. It then hides the modal root, restores the
        // defaults and calls the continuation, which is HideNewBout when started from ShowNewBout.
        backgroundBout.GetComponent<CanvasGroup>().DOFade(0f, timeAnim * AppLauncher.instance.TimeMultiplierForAnimations).OnComplete(() =>
        {
            newBoutGO.SetActive(false);
            setDefaultAnimation();

            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    private void changeMusicFinalAssault()
    {
        // Bout 3 is the one setTextNextRound labels final, since 3 is above 2.
        if(GetCurrentBout() == 3)
        {
            SoundsGamePool.instance.PlayEndBoutGameMusic(0.3f);
        }
    }

    private void HideNewBout()
    {
        // Fades out the rival-passed mark set during the bout's first pass.
        rivalHasPassed.GetComponent<CanvasGroup>().DOFade(0, 0.1f * AppLauncher.instance.TimeMultiplierForAnimations);
        rivalHasPassed.GetComponent<CanvasGroup>().DOFade(0, 0.1f * AppLauncher.instance.TimeMultiplierForAnimations);

        // Slides the modal off to the left after 0.5 s scaled, then continues the bout change.
        newBoutGO.transform.DOLocalMoveX(-2000f, 0.3f * AppLauncher.instance.TimeMultiplierForAnimations).SetDelay(0.5f * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.Linear).
        OnComplete(ChangeBoutAfterAnimations);
    }

    public void ResetNewBoutGO()
    {
        // Parks the modal on the right, where ShowNewBout's slide starts.
        newBoutGO.transform.localPosition = new Vector3(2000f, 0, 0);
    }


    private void ChangeBoutAfterAnimations()
    {
        ResetNewBoutGO();

        // The board runs InitNewBoutTurnAfterDelay once its refresh for the new bout is done.
        BoardController.instance.RefreshBoardToStartNewBout(InitNewBoutTurnAfterDelay);

    }


    private void InitNewBoutTurnAfterDelay()
    {
        LogGenerator.Log("TURNSANDBOUTSUI InitNewTurnAfterDelay with counterBout= " + _counterBout + " " + Time.timeSinceLevelLoad);

        // Bouts 2 and 3 reset scores and begin a turn for whoever the winner rule chose; at 4,
        // after the third bout, no turn is started here.
        if (_counterBout < 4)
        {
            BoardController.instance.ResetScoresForNewBout();
            BoardController.instance.InitTurnBeginFromUI();

            if (_localTurn)
            {
                GameFXController.Instance.ShowTurnFX(E_Turn.LOCAL);
                ShowEndBoutButton();
            }
            else
            {
                GameFXController.Instance.ShowTurnFX(E_Turn.RIVAL);
            }

        }

        // Reset in every case, so the next bout again needs two passes.
        _counterUserOrRivalPassBout = 0;
    }
}
#endregion
