/*
 * Shows a signed number briefly, then hides itself. Activate writes "+5" for 5, "-3" for -3 and
 * "0" for 0, shows the object and starts a scale tween.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class SplashDamageFX : MonoBehaviour
{

    [SerializeField] TextMeshPro splashHitText;

    string dmgTxt;
    float hideFXTimer;
    bool isActive;

    public void Activate(float duration, int dmg)
    {
        isActive    = true;
        if (dmg > 0)
        {
            dmgTxt  = "+" + dmg;
        }
        else
        {
            dmgTxt  = dmg.ToString();
        }
        splashHitText.text   = dmgTxt;
        hideFXTimer          = Time.time + duration;
        gameObject.SetActive(true);
        transform.DOScale(new Vector3(1.4f, 1f, 1.4f), duration);
    }

    void Update()
    {
        // Time.time passing the stored deadline hides the object and restores unit scale.
        if(isActive && Time.time > hideFXTimer)
        {
            isActive                    = false;
            gameObject.SetActive(false);
            transform.localScale        = new Vector3(1, 1, 1);
        }
    }
}
