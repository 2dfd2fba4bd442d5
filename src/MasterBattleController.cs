/*
 * Shows one master's portrait on a battle path in one of three states: the current opponent, a
 * locked master, or a defeated one. Each Set method switches the frames, broken glass and gradient
 * for its state and sets the image and text tints to full or half alpha. SetCurrent and SetDone
 * also queue DOTween animations, and SetDone hands the sand effect to the shared timer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using welvalin.util;
using welvalin.core;
using I2.Loc;

public class MasterBattleController : MonoBehaviour
{
  public Image imgMaster;
  public Image imgGradiant;
  public Image imgTutorialFrame;
  public Image imgTutorialFrameDone;
  public Image imgTutorialFrameBlocked;
  public Image imgDefeatedLabel;
  public Image brokenGlass;
  public GameObject Reward;
  public ParticleSystem SandParticles;
  public Text txtName, txtAlien;


  /// <summary>
  /// Tints applied per state: plain white at full alpha, or white at half alpha for dimmed parts.
  /// </summary>
  Color solid = new Color(1, 1, 1, 1);
  Color transparent = new Color(1, 1, 1, .5f);

  public void SetCurrent(bool animated = false){
    brokenGlass.gameObject.SetActive(false);
    imgTutorialFrameDone.gameObject.SetActive(false);
    imgTutorialFrameBlocked.gameObject.SetActive(false);

    imgGradiant.gameObject.SetActive(true);
    imgTutorialFrame.gameObject.SetActive(true);


    imgMaster.color = solid;
    imgTutorialFrame.color = solid;
    txtAlien.color = transparent;
    txtName.color = solid;

    Reward.GetComponent<CanvasGroup>().DOFade(0, 0);

    // Hides the whole card at once. It fades in after 3.4 seconds and the reward follows 0.2
    // seconds later. After that, the card keeps pulsing between its normal scale and 1.05, taking
    // one second each way.
    this.gameObject.GetComponent<CanvasGroup>().DOFade(0, 0);
    Reward.GetComponent<CanvasGroup>().DOFade(1, .3f).SetDelay(3.6f);
    this.gameObject.GetComponent<CanvasGroup>().DOFade(1, .4f).SetDelay(3.4f);
    this.gameObject.GetComponent<RectTransform>().DOScale(new Vector3(1.05f,1.05f,1.05f), 1.0f).SetDelay(3.4f).SetLoops(-1, LoopType.Yoyo);
  }

  public void SetBlocked(bool animated = false){
    brokenGlass.gameObject.SetActive(false);
    imgTutorialFrameDone.gameObject.SetActive(false);
    imgTutorialFrameBlocked.gameObject.SetActive(true);

    imgGradiant.gameObject.SetActive(true);
    imgTutorialFrame.gameObject.SetActive(false);

    imgMaster.color = transparent;
    imgTutorialFrameBlocked.color = transparent;
    txtAlien.color = transparent;
    txtName.color = transparent;
    Reward.SetActive(false);
    // A locked portrait stays visible, dimmed only by its half-alpha tint.
    this.gameObject.GetComponent<CanvasGroup>().DOFade(1, 0);
  }

  public void SetDone(bool animated = false){

    // Timings for the defeat sequence: the label pops in over 0.3 seconds with an elastic ease,
    // and the glass fades in over 0.1 seconds; both start one second in.
    float duration = 0.3f;
    float DelayX1 = 1.0f;
    Ease _Ease = Ease.OutElastic;

    float durationx = 0.1f;
    float DelayX = 1.0f;
    Ease _EaseX = Ease.OutQuint;
    
    Reward.SetActive(false);
    imgTutorialFrameDone.gameObject.SetActive(true);
    brokenGlass.gameObject.SetActive(true);

    imgGradiant.gameObject.SetActive(false);
    imgTutorialFrame.gameObject.SetActive(false);
    imgTutorialFrameBlocked.gameObject.SetActive(false);

    txtAlien.gameObject.SetActive(true);
    txtName.gameObject.SetActive(true);
    imgTutorialFrame.color = solid;
    txtAlien.color = transparent;
    txtName.color = transparent;
    if(animated){
      imgDefeatedLabel.gameObject.transform.localScale = new Vector3(0, 0, 0);
      brokenGlass.GetComponent<CanvasGroup>().DOFade(0, 0);
      // Shakes for 1.2 seconds at strength 5 and vibrato 150, starting together with the glass.
      this.gameObject.GetComponent<RectTransform>().DOShakePosition(1.2f, 5, 150, 90, false, true).SetDelay(DelayX);
      brokenGlass.GetComponent<CanvasGroup>().DOFade(1, durationx).SetEase(_EaseX).SetDelay(DelayX);
      imgDefeatedLabel.gameObject.transform.DOScale(Vector3.one, duration).SetEase(_Ease).SetDelay(DelayX1);
      // At 2.5 seconds, the card slides to world Y of -200 over one second.
      this.gameObject.GetComponent<RectTransform>().DOMoveY(-200, 1, false).SetEase(Ease.OutSine).SetDelay(2.5f).OnComplete(()=> {
      });
      // Sand starts one second in, together with the glass and the label; the component is passed
      // as the timer's context.
      Core.instance.timer.StartTimer(1.0f, this, cacheAction => {
        (cacheAction.context as MasterBattleController).activeSand();
        });
    }else{
      // Without animation, a defeated master is simply hidden.
      this.gameObject.SetActive(false);
    }

  }

  void activeSand(){
    SandParticles.Play();
  }
}
