/*
 * Fills one row of a match list with two players' names, honor, rounds won and per-round scores,
 * then fades the row in with a delay that grows with its position. Live matches show the live
 * marker and hide the round details; finished ones highlight the winning side's round count. The
 * sum of both players' rounds decides how many score columns stay visible.
 */
using DG.Tweening;
using obsaren.API;
using obsaren.Utils.DataMapper;
using System;
using UnityEngine.UI;
using UnityEngine;


public class OnlineGameItem : MonoBehaviour
{

    [SerializeField]
    private Text name1Txt;

    [SerializeField]
    private Text honorTxtUser1;

    [SerializeField]
    private Text round1Txt;
    [SerializeField]
    private Text scorePlayer1_1Txt;
    [SerializeField]
    private Text scorePlayer1_2Txt;
    [SerializeField]
    private Text scorePlayer1_3Txt;
    [SerializeField]
    private GameObject liveGO;
    [SerializeField]
    private GameObject lineRounds1;
    [SerializeField]
    private GameObject lineRounds2;
    [SerializeField]
    private GameObject lineRounds3;
    [SerializeField]
    private GameObject lineRounds4;
    [SerializeField]
    private GameObject rivalScore;
    [SerializeField]
    private GameObject clientScore;
    [SerializeField]
    private GameObject RoundsData1;
    [SerializeField]
    private GameObject RoundsData2;

    [SerializeField]
    private Text name2Txt;

    [SerializeField]
    private Text honorTxtUser2;

    [SerializeField]
    private Text round2Txt;
    [SerializeField]
    private Text scorePlayer2_1Txt;
    [SerializeField]
    private Text scorePlayer2_2Txt;
    [SerializeField]
    private Text scorePlayer2_3Txt;

    Color solid = new Color(1f, 1f, 1f, 1f);

    Color transparent = new Color(1f, 1f, 1f, 0.4f);


    public void Configure (string name1, string name2, string honor1, string honor2, string round1, string round2, string scoreP1_1, string scoreP1_2, string scoreP1_3,
        string scoreP2_1, string scoreP2_2, string scoreP2_3,
        bool isLive,
        int counter)
    {
        liveGO.SetActive(isLive);
        // A zero-duration fade makes the row invisible at once, so it only appears through the
        // delayed fade at the end.
        GetComponent<CanvasGroup>().DOFade(0, 0f);
        this.round1Txt.text = round1;
        this.round2Txt.text = round2;

        this.scorePlayer1_1Txt.text = scoreP1_1;
        this.scorePlayer1_2Txt.text = scoreP1_2;
        this.scorePlayer1_3Txt.text = scoreP1_3;

        this.scorePlayer2_1Txt.text = scoreP2_1;
        this.scorePlayer2_2Txt.text = scoreP2_2;
        this.scorePlayer2_3Txt.text = scoreP2_3;
        // Both round strings must parse as integers, or Int32.Parse throws. "2" and "1" give 3,
        // which leaves every score column visible.
        int roundsToALL = Int32.Parse(round1) + Int32.Parse(round2);

        if (isLive)
        {
            setLiveMatch();
        }
        else
        {
            setWinner(round1);
        }

        setVisibilityRounds(roundsToALL);

        this.name1Txt.text = name1.ToUpper();
        // A null or empty second name falls back to a fixed label.
        if(name2 != string.Empty && name2 != null)
        {
            this.name2Txt.text = name2.ToUpper();
        }
        else
        {
            this.name2Txt.text = "JRX-34";
        }
        this.honorTxtUser1.text = honor1;
        this.honorTxtUser2.text = honor2;

        // Staggers rows by half a second each: counter 0 waits (0.1 / 2) + 0.2 = 0.25 s, counter 3
        // waits 3.1 / 2 + 0.2 = 1.75 s.
        float delay = ((counter + 0.1f) / 2 + 0.2f);
        GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetDelay(delay);

    }

    /// <summary>
    /// One round hides the second and third score columns and two divider lines; two rounds hide
    /// only the third column; any other total changes nothing. Nothing here re-activates objects,
    /// so columns hidden by an earlier call stay hidden.
    /// </summary>
    private void setVisibilityRounds(int rounds)
    {
        if(rounds == 1)
        {
            scorePlayer1_2Txt.gameObject.SetActive(false);
            scorePlayer1_3Txt.gameObject.SetActive(false);
            scorePlayer2_2Txt.gameObject.SetActive(false);
            scorePlayer2_3Txt.gameObject.SetActive(false);
            lineRounds2.SetActive(false);
            lineRounds4.SetActive(false);
        }
        else if(rounds == 2)
        {
            scorePlayer1_3Txt.gameObject.SetActive(false);
            scorePlayer2_3Txt.gameObject.SetActive(false);
        }
        else
        {

        }
    }

    /// <summary>
    /// Only the exact string "2" counts as the first player winning; any other value, such as "1"
    /// or " 2", highlights the second player's round count.
    /// </summary>
    private void setWinner(string roundsClient)
    {
        if(roundsClient == "2")
        {
            round1Txt.color = Color.yellow;
            round2Txt.color = Color.white;
        } else
        {
            round1Txt.color = Color.white;
            round2Txt.color = Color.yellow;
        }
    }

    private void setLiveMatch()
    {

        defaultStyleRoundsData();
    }

    /// <summary>
    /// Zero-duration fades hide both round panels and show the live marker fully, at once.
    /// </summary>
    private void defaultStyleRoundsData()
    {
        RoundsData1.GetComponent<CanvasGroup>().DOFade(0f, 0f);
        RoundsData2.GetComponent<CanvasGroup>().DOFade(0f, 0f);
        liveGO.GetComponent<CanvasGroup>().DOFade(1f, 0f);
    }

    /// <summary>
    /// Loops the live marker and round panels through completion callbacks: marker in and out (0.8
    /// s each), panels in (0.8 s), panels out after a 0.5 s delay (0.5 s), marker in (0.8 s), then
    /// recurses. One cycle takes 4.2 s and it never stops by itself.
    /// </summary>
    private void animateLiveIcon()
    {
       liveGO.GetComponent<CanvasGroup>().DOFade(1f, 0.8f).OnComplete(delegate
        {
            liveGO.GetComponent<CanvasGroup>().DOFade(0f, 0.8f).OnComplete(delegate
            {
                RoundsData1.GetComponent<CanvasGroup>().DOFade(1, 0.8f);
                RoundsData2.GetComponent<CanvasGroup>().DOFade(1f, 0.8f).OnComplete(delegate
                {
                    RoundsData1.GetComponent<CanvasGroup>().DOFade(0, 0.5f).SetDelay(0.5f);
                    RoundsData2.GetComponent<CanvasGroup>().DOFade(0, 0.5f).SetDelay(0.5f).OnComplete(delegate () {
                        liveGO.GetComponent<CanvasGroup>().DOFade(1f, 0.8f).OnComplete(delegate
                        {
                            animateLiveIcon();
                        });
                    });
                });
            });
        });
    }

}
