/*
 * Animates number displays. setCardCount counts a card's power text toward a new value with a red
 * or green tint and a scale pulse. setBoardCount does the same for the local score, coloring it
 * against the rival score. Each count is a coroutine started by name, so a new call stops the
 * previous one. Each pulse scales up over half the duration, and its completion handler sets the
 * final colors and scales back. Current values are read by parsing the displayed texts, so those
 * texts must hold integers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class NumsAnimator : MonoBehaviour
{

    [SerializeField] private TextMeshPro pow;
    [SerializeField] private Text rivalScore;
    [SerializeField] private Text localScore;
    float durationCards = 0.5f;
    float durationScores = 0.5f;
    [SerializeField] private float CardScale = 2f;
    [SerializeField] private float BoardScale = 1.2f;
    int targetPow;
    Color32 yellow = new Color32(255, 241, 7, 255);
    Color32 white = new Color32(255, 255, 255, 255);
    Tween scaleUp;
    Tween scaleDown;
    Color color;
    Vector3 originalScaleCardPow;
    bool originalScaleCardPowCaptured;
    int scoreTarget;


    public void setCardCount(int target)
    {

        targetPow = target;
        // The scale is captured once, before the first pulse starts, so a call mid-pulse keeps
        // the resting size.
        if (!originalScaleCardPowCaptured)
        {
            originalScaleCardPow = pow.rectTransform.localScale;
            originalScaleCardPowCaptured = true;
        }
        StopCoroutine("CountToPow");
        StartCoroutine("CountToPow", target);



        color = pow.color;

        // The coroutine has already run to its first yield, but it wrote the start value back, so
        // this still compares against the old number.
        if (target < int.Parse(pow.text))
        {
            pow.color = Color.red;
        }
        else
        {
            pow.color = Color.green;
        }

        // With CardScale 2 and a duration of 0.5, the text grows to twice its current scale in
        // 0.25 s, then resetScale returns it to the captured size in another 0.25 s.
        pow.rectTransform.DOScale(pow.rectTransform.localScale * CardScale, durationCards / 2).OnComplete(resetScale);

    }

    public void ResetColours()
    {
        localScore.color = Color.white;
        rivalScore.color = Color.white;
    }

    public void setBoardCount(int target)
    {
        color               = localScore.color;
        scoreTarget         = target;

        int rivalscore      = int.Parse(rivalScore.text);

        // On a tie both scores go white before anything else; if the target equals the displayed
        // value, the method returns with no count or pulse.
        if(scoreTarget == rivalscore)
        {
            localScore.color = Color.white;
            rivalScore.color = Color.white;
        }

        if (target == int.Parse(localScore.text))
        {
            return;
        }

        if (target < int.Parse(localScore.text))
        {
            localScore.color = white;
        }
        else
        {
            localScore.color = yellow;
        }

        StopCoroutine("CountToScore");
        StartCoroutine("CountToScore", target);

        // Scales from the current scale; resetScoreScale always returns to Vector3.one rather than
        // a captured size.
        scaleUp = localScore.transform.DOScale(localScore.transform.localScale * BoardScale, durationScores / 2).OnComplete(resetScoreScale);
    }

    void resetScoreScale()
    {
        int rivalscore = int.Parse(rivalScore.text);

        // The rival text is read again when the pulse ends, so whichever score is higher ends up
        // yellow.
        if (scoreTarget < rivalscore)
        {
            localScore.color        = white;
            rivalScore.color        = yellow;
        }else if(scoreTarget > rivalscore)
        {
            localScore.color        = yellow;
            rivalScore.color        = white;
        }
        else
        {
            localScore.color        = Color.white;
            rivalScore.color        = Color.white;
        }


        scaleDown = localScore.transform.DOScale(Vector3.one, durationScores / 2);
    }

    void resetScale()
    {
        // Requires a CardController on this same GameObject. The final tint compares the target
        // with that base: below is red, above is green, equal is white.
        int currentBaseValue = this.GetComponent<CardController>().GetHPBase();

        if (targetPow < currentBaseValue)
        {
            pow.color = Color.red;
        }
        else if (targetPow > currentBaseValue)
        {
            pow.color = Color.green;
        }
        else
        {
            pow.color = Color.white;
        }




        pow.rectTransform.DOScale(originalScaleCardPow, durationCards / 2);

    }


    IEnumerator CountToPow(int target)
    {
        int start = int.Parse(pow.text);
        int current = start;
        float timer = 0;

        while (timer < durationCards)
        {
            float progress = timer / durationCards;
            // For start 3 and target 7, halfway through the progress is 0.5 and Lerp gives 5. The
            // int cast truncates, and the line after the loop writes the exact target.
            current = (int)Mathf.Lerp(start, target, progress);
            pow.text = current.ToString();
            yield return null;
            timer += Time.deltaTime;
        }

        pow.text = target.ToString();

    }

    IEnumerator CountToScore(int target)
    {
        int start = int.Parse(localScore.text);
        int current = start;
        float timer = 0;

        while (timer < durationScores)
        {
            float progress = timer / durationScores;
            current = (int)Mathf.Lerp(start, target, progress);
            localScore.text = current.ToString();
            yield return null;
            // Time.deltaTime is scaled time, so a zero time scale stalls the count.
            timer += Time.deltaTime;
        }

        localScore.text = target.ToString();

    }


}
