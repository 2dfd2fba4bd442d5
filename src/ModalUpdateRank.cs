/*
 * Shows a modal for a rank change. setData saves the new rank, resets the visuals, and starts a
 * looping bob and flare. It then runs a chain of tweens: the title is typed, the honor label and
 * slider are animated, the rank logo slides forward, and a 3.5 s timer calls setClose. setClose
 * and setHide both end with the object inactive; setClose animates and also stops the particles
 * and the bob loop that animateModal stored in bobTween.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using welvalin.core;
using welvalin.util;
using welvalin.audio;

public class ModalUpdateRank : MonoBehaviour {

    [SerializeField]
    private GameObject Modal;
    [SerializeField]
    private GameObject IconHonor;
    [SerializeField]
    private Image RankImage;
    [SerializeField]
    private Image RankLogo;
    [SerializeField]
    private CanvasGroup FlareImage;
    [SerializeField]
    private Text Title;
    [SerializeField]
    private Text Description;
    [SerializeField]
    private Slider RankSlider;
    [SerializeField]
    private Text HonorLabel;
    [SerializeField]
    private Text HonorDescription;
    [SerializeField]
    private MenuScreen menuScreenPrefab;
    [SerializeField]
    private ParticleSystem sandPlaceRank;
    [SerializeField]
    private ParticleSystem startAnimation;

    /// <summary>
    /// World Y target of the bob loop: +2 for a rank up and -2 for a rank down.
    /// </summary>
    private float positionMoveAnimation;
    /// <summary>
    /// Kept so the infinite yoyo can be killed before a new one starts and when the modal closes;
    /// otherwise it would keep running.
    /// </summary>
    private Tween bobTween;

    private string imagePath = "UI/UsersView/";
    private string RankPath = "UI/Rank/";

    [Header("Audio")]
    [SerializeField]
    private AudioClip rankMove;
    [SerializeField]
    private AudioClip progressBarComplete;

    /// <summary>
    /// Activates the object first, then after 0.3 s fades it in. When the fade starts, input is
    /// enabled and the modal scales up to one with an overshoot, which expects setHide to have left
    /// the scale at zero.
    /// </summary>
    public void setOpen() {
        this.gameObject.SetActive(true);

        this.GetComponent<CanvasGroup>().DOFade(1, 0.1f)
            .SetDelay(0.3f)
            .OnStart(() => {
                    this.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    this.GetComponent<CanvasGroup>().interactable = true;
                    
                    Modal.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
                }
            );
    }

    /// <summary>
    /// Scale and fade run together for 0.2 s; only when the fade completes are particles and the
    /// bob loop stopped and the object turned off.
    /// </summary>
    public void setClose() {
        Modal.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack);
        
        this.GetComponent<CanvasGroup>().DOFade(0, 0.2f)
            .OnComplete(() => {
                    stopParticles();
                    if (bobTween != null) { bobTween.Kill(); bobTween = null; }

                    this.gameObject.SetActive(false);
                    this.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    this.GetComponent<CanvasGroup>().interactable = false;
                }
            );
    }

    /// <summary>
    /// Zero-duration tweens give the hidden state at once, i.e. transparent and scale zero, ready
    /// for setOpen.
    /// </summary>
    public void setHide() {
        this.GetComponent<CanvasGroup>().blocksRaycasts = false;
        this.GetComponent<CanvasGroup>().interactable = false;

        this.gameObject.SetActive(false);

        this.GetComponent<CanvasGroup>().DOFade(0, 0);
        Modal.transform.DOScale(Vector3.zero, 0);
    }

    /// <summary>
    /// Copies the user's current rankId and rank into appInternalConfig and saves it.
    /// </summary>
    private void setUpdateRank(){
        Singleton<UserDataController>.instance.appInternalConfig.rankInt = Singleton<UserDataController>.instance.userData.rankId;
        Singleton<UserDataController>.instance.appInternalConfig.lastRank = Singleton<UserDataController>.instance.userData.rank;
        Singleton<UserDataController>.instance.appInternalConfig.Save();
    }

    /// <summary>
    /// Honor values drive the slider and label, e.g. actualHonor 340 and nextHonor 500 give a
    /// slider max of 500, a fill to 340 and the label "340 / 500". setDefaultStyle must run before
    /// the animations, because it hides the logo, flare and labels that the chain reveals later.
    /// </summary>
    public void setData(bool upRank, int actualHonor, int nextHonor,string NewRankName) {
        this.setUpdateRank();
        this.setDefaultStyle(actualHonor, nextHonor);

        this.animateModal(upRank);
        this.flareAnimation();
        this.FlareImage.gameObject.SetActive(true);

        // Loads the logo sprite from the Resources rank folder by the rank name; Resources.Load
        // gives null when no sprite has that name.
        this.RankLogo.sprite = Resources.Load<Sprite>(RankPath + NewRankName.ToString());
        
        if(upRank) {
            MPAnalytics.sendEvent("UpdateRankModal",new Dictionary<string, object>{
                {"Type","Up"}
            });

            RankImage.sprite = Resources.Load<Sprite>(imagePath + "Rank_Up");
            Title.text = I2.Loc.ScriptLocalization.Get("Popup/TitleUpLevelELO");
            Description.text = I2.Loc.ScriptLocalization.Get("Popup/InfoContentUpLevelELO");
        }else{
            MPAnalytics.sendEvent("UpdateRankModal",new Dictionary<string, object>{
                {"Type","Down"}
            });

            RankImage.sprite = Resources.Load<Sprite>(imagePath + "Rank_Down");
            Title.text = I2.Loc.ScriptLocalization.Get("Popup/TitleDownLevelELO");
            Description.text = I2.Loc.ScriptLocalization.Get("Popup/InfoContentDownLevelELO");
        }

        string newRankName = I2.Loc.ScriptLocalization.Get("RankNames/"+NewRankName+"");
        string honor = actualHonor.ToString() + " / " + nextHonor.ToString();

        // Title is typed after 1 s. Its start animates the honor label and slider; its completion
        // brings the logo forward, shakes the rank image, plays the sand particles and schedules
        // the close.
        Title.DOText(newRankName, 0.3f).SetDelay(1f).OnStart(() => {
            HonorLabel.DOText(honor, 0.4f);

            this.animateRankbar(actualHonor);
        }).OnComplete(()=> {

            RankLogo.transform.DOLocalMoveZ(0,0.4f)
                .SetEase(Ease.InOutElastic)
                .SetDelay(0.3f)
                .OnStart(() => {

                        RankImage.transform.DOShakeScale(0.6f, 3, 20).SetDelay(0.3f);

                    }).OnComplete(()=> {

                        sandPlaceRank.Play();
                    }
                );

            RankLogo.GetComponent<CanvasGroup>().DOFade(1,0.3f);

            this.closeAnimatedModalTimer();
        });
    }

    /// <summary>
    /// The timer hands back this modal as context, so the callback casts it to call setClose 3.5 s
    /// later.
    /// </summary>
    private void closeAnimatedModalTimer() {
        float time = 3.5f;
        Core.instance.timer.StartTimer(time, this, (cacheAction) => {

            (cacheAction.context as ModalUpdateRank).setClose();

        }); 
    }

    private void setDefaultStyle(int honor, int maxHonor) {
        RankSlider.maxValue = maxHonor;

        this.FlareImage.gameObject.SetActive(false);

        Debug.Log("Slider MaxValue: "+ RankSlider.maxValue.ToString() +"");

        HonorLabel.gameObject.SetActive(false);
        HonorDescription.gameObject.SetActive(false);

        //Hide rank image
        RankLogo.transform.DOLocalMoveZ(-750,0);
        RankLogo.GetComponent<CanvasGroup>().DOFade(0,0);

        this.stopParticles();
    }

    public void stopParticles() {
        sandPlaceRank.Stop();
        startAnimation.Stop();
    }

    private void animateModal(bool up) {
        Singleton<SoundsGamePool>.instance.PlaySound(this.rankMove);

        if(up){
            positionMoveAnimation = 2;
        }else{
            positionMoveAnimation = -2;
        }

        if (bobTween != null) bobTween.Kill();
        // Loops between the current Y and the target every 2 s, back and forth, until killed.
        bobTween = Modal.transform
            .DOMoveY(positionMoveAnimation, 2)
            .SetLoops(-1, LoopType.Yoyo);

        // Advancing the system by 2 s before Play makes the effect appear already under way.
        this.startAnimation.Simulate(2f);
        this.startAnimation.Play();
    }

    private void flareAnimation() {
        // Stops any earlier flare loop, so repeated setData calls do not stack fade tweens.
        this.FlareImage.DOKill();
        this.FlareImage.DOFade(0.6f, 0.4f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// The sound plays at once while the slider fill waits 1 s. The fill moves linearly from the
    /// current value to finish over 0.5 s, and the honor labels appear and the icon shakes when it
    /// starts.
    /// </summary>
    private void animateRankbar(int finish) {
        Singleton<SoundsGamePool>.instance.PlaySound(this.progressBarComplete);

        RankSlider.DOValue(finish, 0.5f)
            .SetDelay(1f)
            .SetEase(Ease.Linear)
            .OnStart(()=> {
                    IconHonor.transform.DOShakePosition(0.8f, 10, 10, 90, false, true);
                    HonorLabel.gameObject.SetActive(true);
                    HonorDescription.gameObject.SetActive(true);
                }
            );
    }
}
