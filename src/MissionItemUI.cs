/*
 * Drives one mission card in a list. ConfigureMission first applies the default blue style and
 * then applies the locked red style when the mission is neither done nor completable. It fills in
 * the description, reward text and icon, and then reaches the final look in one of two ways. With
 * animation, the card scales and fades in, the progress bar fills, and a completed mission's badge
 * pops in. Without animation, the card is set straight to its end state. Either way, the callback
 * passed in is later run once through the core timer. Pressing the card reports it through
 * OnClickDone.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using welvalin.core;
using welvalin.util;
using welvalin.ads;
using UnityEngine.EventSystems;
using welvalin.enumerations;
using welvalin.tools;

/// <summary>
/// Missions item UI manager.
/// </summary>
public class MissionItemUI : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    Image mainBackgroundImg;
    [SerializeField]
    Image topIconMissionImg;
    [SerializeField]
    Text topIconTxt;
    [SerializeField]
    Image rewardBackgroundFrameImg;
    [SerializeField]
    Text rewardTxt;
    [SerializeField]
    Image rewardTypeIconImg;
    [SerializeField]
    Image missionBackgroundDescriptionImg;
    [SerializeField]
    Text missionDescriptionTxt;
    [SerializeField]
    Text progressTitleTxt;
    [SerializeField]
    Text progressMissionTxt;
    [SerializeField]
    Slider progressSlider;
    [SerializeField]
    GameObject completedGO;
    [SerializeField]
    GameObject warningGO;
    [SerializeField]
    Text warningText;
    [SerializeField]
    GameObject emptyMissionGO;
    [SerializeField]
    GameObject completedFrameGO;
    [Tooltip("Animation time for the progress bar")]
    [SerializeField]
    float animationProgressBarTime = 0.2f;
    [Tooltip("Delay animation for progress bar")]
    [SerializeField]
    float delayAnimationProgressBarTime = 0.2f;
    [Tooltip("Delay animation for the item")]
    [SerializeField]
    float delayAnimationItemTime;
    [Tooltip("Animation time for the item")]
    [SerializeField]
    float animationItemTime = 0.2f;
    /// <summary>
    /// progression and target are kept from ConfigureMission because the later animation steps read
    /// them after the call has returned.
    /// </summary>
    private int progressionPre;
    private int progression;
    private int target;
    private bool isActive = false;
    private string rewardInfoPack;
    /// <summary>
    /// Callback stored by ConfigureMission; AnimationCallback clears it after running it, so it
    /// fires at most once for each configuration.
    /// </summary>
    private Action OnComplete;
    public Action<MissionItemUI> OnClickDone;

    [Header("Audio")]
    [SerializeField]
    AudioClip ConfirmPack;
    [SerializeField]
    AudioClip progressBar;
    [SerializeField]
    AudioClip breakGlass;
    [SerializeField]
    AudioClip showTip;

    /// <summary>
    /// Hides the warning and the completed badge before any configure call, so a card that has not
    /// been configured shows neither.
    /// </summary>
    private void Awake()
    {
        warningGO.SetActive(false);
        completedGO.SetActive(false);
        isActive = false;
    }

    /// <summary>
    /// Configures the mission's item.
    /// </summary>
    /// <param name="descriptionMission">Description mission.</param>
    /// <param name="reward">Reward.</param>
    /// <param name="rewardType">Reward type.</param>
    /// <param name="packType">Pack type.</param>
    /// <param name="target">Target.</param>
    /// <param name="progression">Progression.</param>
    /// <param name="canBeCompleted">If set to <c>true</c> can be completed.</param>
    /// <param name="withAnimation">If set to <c>true</c> with animation.</param>
    /// <param name="onCompleteAnimations">On complete animations callback.</param>
    public void ConfigureMission(
        string descriptionMission,
        string reward,
        RewardType rewardType,
        int packType,
        int target,
        int progression,
        int progressionPrev,
        bool canBeCompleted,
        float delayItemTime,
        float animationItemTime,
        bool withAnimation,
        Action onCompleteAnimations
    )
    {
        // The item timing fields are overwritten here, so the inspector values only matter for
        // calls made before the first configure, such as HideAnimated.
        isActive = true;
        OnComplete = onCompleteAnimations;
        delayAnimationItemTime = delayItemTime;
        this.animationItemTime = animationItemTime;
        this.progression = progression;
        this.target = target;
        // This must run before setMisionCompleted, because the locked branch there replaces these
        // blue sprites with red ones.
        setDefaultStyle();
        missionDescriptionTxt.text = I2.Loc.ScriptLocalization.Get("Missions/" + descriptionMission + string.Empty);
        progressSlider.value = 0f;
        progressMissionTxt.text = progression.ToString() + "/" + target.ToString();
        // Any progression at or above the target counts as done, for example 7 out of 5.
        bool missionCompleted = progression >= target;
        setMisionCompleted(missionCompleted, canBeCompleted);
        setTextReward(reward, rewardType);
        setIconReward(rewardType, packType);
        if (withAnimation)
        {
            // Scale starts at zero so that AnimateItem can grow the card from nothing.
            this.gameObject.transform.localScale = Vector3.zero;
            AnimateItem();
        }
        else
        {
            // Without animation, the card jumps straight to its final look: the completed look with
            // a full bar when completed, otherwise the current progression.
            showMissionAlreadyCompleted();
        }
    }

    private void showMissionAlreadyCompleted()
    {
        this.gameObject.transform.localScale = Vector3.one;
        this.gameObject.GetComponent<CanvasGroup>().alpha = 1f;
        // The completed badge and frame appear at once here, without the pop used by the animated
        // path.
        if (progression >= target)
        {
            progressSlider.value = 1f;
            warningGO.SetActive(false);
            completedFrameGO.SetActive(true);
            completedGO.SetActive(true);
            completedGO.transform.localScale = Vector3.one;
        }
        else
        {
            // For progression 3 and target 5, the bar is set to 0.6.
            progressSlider.value = ((float)progression) / ((float)target);
        }

        // A zero-delay timer is used so the callback runs through the same timer route as the
        // animated path. The card is passed as context and cast back inside the delegate.
        Core.instance.timer.StartTimer(0f, this, delegate (TimerClass cacheAction) {
            MissionItemUI missionItemUI = cacheAction.context as MissionItemUI;
            missionItemUI.AnimationCallback();
        });
    }

    /// <summary>
    /// Sets the default style.
    /// </summary>
    private void setDefaultStyle()
    {
        emptyMissionGO.SetActive(false);
        topIconMissionImg.sprite = Resources.Load<Sprite>("UI/Missions/btn-top-mision-blue");
        topIconTxt.text = I2.Loc.ScriptLocalization.Get("UI/JUGAR");
        rewardBackgroundFrameImg.sprite = Resources.Load<Sprite>("UI/Missions/background-reward-blue");
        missionBackgroundDescriptionImg.sprite = Resources.Load<Sprite>("UI/Missions/inputtext-mision-blue");
        mainBackgroundImg.sprite = Resources.Load<Sprite>("UI/Missions/background-mision-blue");
        mainBackgroundImg.gameObject.SetActive(true);
        progressSlider.gameObject.SetActive(true);
    }

    private void setTextReward(string reward, RewardType rewardType)
    {
        // The reward string is compared as text: "1" picks the singular label and any other
        // string, such as "3", picks the plural. So Packs with "3" shows "+3" followed by the
        // upper-cased plural label.
        if (rewardType == RewardType.Packs)
        {
            this.rewardInfoPack = I2.Loc.ScriptLocalization.Get("Missions/LabelPacks").ToUpper();
            if (reward == "1")
            {
                this.rewardInfoPack = I2.Loc.ScriptLocalization.Get("Missions/LabelPack").ToUpper();
            }

            rewardTxt.text = "+" + reward + " " + this.rewardInfoPack;
        }
        else if (rewardType == RewardType.Cards)
        {
            this.rewardInfoPack = I2.Loc.ScriptLocalization.Get("Missions/LabelCards").ToUpper();
            if (reward == "1")
            {
                this.rewardInfoPack = I2.Loc.ScriptLocalization.Get("Missions/LabelCard").ToUpper();
            }

            rewardTxt.text = "+" + reward + " " + this.rewardInfoPack;
        }
        else
        {
            // Any other reward type shows the reward string unchanged, and an empty string clears
            // the text.
            rewardTxt.text = reward;
        }
    }

    /// <summary>
    /// Sets the misision completed.
    /// </summary>
    /// <param name="completed">If set to <c>true</c> completed.</param>
    /// <param name="canBeCompleted">If set to <c>true</c> can be completed.</param>
    private void setMisionCompleted(bool completed, bool canBeCompleted)
    {
        // A completed mission starts with its badge and frame hidden so that they can be revealed
        // later, either by the pop animation or by showMissionAlreadyCompleted.
        if (completed)
        {
            completedGO.SetActive(false);
            warningGO.SetActive(false);
            completedFrameGO.SetActive(false);
            progressSlider.gameObject.SetActive(true);
        }
        else
        {
            completedGO.SetActive(false);
            completedFrameGO.SetActive(false);

            // An unfinished mission that can still be completed keeps the default blue look. One
            // that cannot is shown as locked: warning visible, slider hidden, reward text cleared
            // and red sprites.
            if (canBeCompleted)
            {
                warningGO.SetActive(false);
            }
            else
            {
                warningGO.SetActive(true);
                mainBackgroundImg.gameObject.SetActive(true);
                progressSlider.gameObject.SetActive(false);

                setTextReward(string.Empty, RewardType.None);

                topIconMissionImg.sprite = Resources.Load<Sprite>("UI/Missions/btn-top-mision-red");
                topIconTxt.text = I2.Loc.ScriptLocalization.Get("UI/BLOQUEADO");
                rewardBackgroundFrameImg.sprite = Resources.Load<Sprite>("UI/Missions/background-reward-red");
                missionBackgroundDescriptionImg.sprite = Resources.Load<Sprite>("UI/Missions/inputtext-mision-red");
                mainBackgroundImg.sprite = Resources.Load<Sprite>("UI/Missions/background-mision-red");
            }
        }
    }

    /// <summary>
    /// Sets the icon reward.
    /// </summary>
    /// <param name="rewardType">Reward type.</param>
    /// <param name="packType">Pack type.</param>
    private void setIconReward(RewardType rewardType, int packType)
    {
        // Only Cards, Packs and Gold set a sprite; any other type leaves the previous icon in
        // place.
        switch(rewardType)
        {
            case RewardType.Cards:
                rewardTypeIconImg.sprite = Resources.Load<Sprite>("UI/Missions/icon-cards");
                break;

            case RewardType.Packs:
                // The pack icon path ends with the pack number, so packType 2 loads
                // "UI/Missions/icon-packs-2".
                rewardTypeIconImg.sprite = Resources.Load<Sprite>("UI/Missions/icon-packs-" + packType.ToString());
                break;

            case RewardType.Gold:
                rewardTypeIconImg.sprite = Resources.Load<Sprite>("UI/Missions/icon-gold");
                break;
        }
    }

    /// <summary>
    /// Hides the mission.
    /// </summary>
    public void HideMission()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides an animated.
    /// </summary>
    /// <param name="ondone">Ondone.</param>
    public void HideAnimated(TweenCallback ondone)
    {
        // The fade starts at once and takes half the item time, while the shrink waits for the
        // item delay. With a time of 0.2 and a delay of 0.1, the fade ends at 0.1s and the shrink
        // ends at 0.3s, when ondone runs.
        this.gameObject.GetComponent<CanvasGroup>().DOFade(0, animationItemTime / 2);
        this.gameObject.transform.DOScale(Vector3.zero, animationItemTime).SetDelay(delayAnimationItemTime).SetEase(Ease.OutSine).OnComplete(ondone);
    }

    /// <summary>
    /// Sets the mission completed.
    /// </summary>
    public void SetMissionCompleted()
    {
        // Only the active flag, the empty placeholder and the warning change here; the badge,
        // frame and bar stay as they are.
        isActive = false;
        emptyMissionGO.SetActive(false);
        warningGO.SetActive(false);
    }

    /// <summary>
    /// Sets the empty mission.
    /// </summary>
    public void SetEmptyMission()
    {
        // Shows the placeholder in place of the card's main background at full scale, without
        // changing opacity or text.
        this.gameObject.transform.localScale = Vector3.one;
        emptyMissionGO.SetActive(true);
        mainBackgroundImg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the locked mission.
    /// </summary>
    /// <param name="missionDescription">Mission description.</param>
    /// <param name="reward">Reward.</param>
    /// <param name="rewardtype">Rewardtype.</param>
    /// <param name="packType">Pack type.</param>
    public void SetLockedMission(string missionDescription, string reward, RewardType rewardtype, int packType)
    {
        // Builds the same locked look as ConfigureMission does for an uncompletable mission, but
        // with no progress, animation or callback.
        isActive = false;
        this.gameObject.transform.localScale = Vector3.one;
        this.gameObject.GetComponent<CanvasGroup>().alpha = 1f;
        emptyMissionGO.SetActive(false);
        missionDescriptionTxt.text = I2.Loc.ScriptLocalization.Get("Missions/" + missionDescription + string.Empty);
        // setTextReward runs after this call, so the reward text that the locked branch clears is
        // written again.
        setMisionCompleted(false, false);
        setTextReward(reward, rewardtype);
        setIconReward(rewardtype, packType);
    }

    /// <summary>
    /// Updates the mission progress.
    /// </summary>
    /// <param name="progression">Progression.</param>
    /// <param name="target">Target.</param>
    private void UpdateMissionProgress(int progression, int target)
    {
        // The tween starts after the progress delay, while the "x/y" text changes at once. The
        // stored progression and target are not updated.
        float par = ((float)progression) / ((float)target);
        progressSlider.DOValue(par, animationProgressBarTime).SetDelay(delayAnimationProgressBarTime).SetEase(Ease.InOutQuint);
        progressMissionTxt.text = progression.ToString() + "/" + target.ToString();
    }

    /// <summary>
    /// Animates the item in.
    /// </summary>
    private void AnimateItem()
    {
        Singleton<SoundsGamePool>.instance.PlaySound(ConfirmPack);

        // The fade starts after twice the item delay and brings the card to full opacity.
        this.gameObject.GetComponent<CanvasGroup>().DOFade(1f, animationItemTime / 2f).SetDelay(delayAnimationItemTime * 2);
        // With a delay of 0.1 and a time of 0.2, the card scales from 0.1s to 0.3s and then starts
        // the progress step.
        this.gameObject.transform.DOScale(Vector3.one, animationItemTime).SetDelay(delayAnimationItemTime).SetEase(Ease.OutBounce).OnComplete(OnAnimateItemDone);
    }

    private void OnAnimateItemDone()
    {
        // A value above the slider's maximum, such as 1.4 for 7 of 5, is clamped by the Slider.
        float par = ((float)progression) / ((float)target);

        if (par > 0)
        {
            // The bar tween fills from the zero set in ConfigureMission and moves to the next step
            // when it finishes.
            progressSlider.DOValue(par, animationProgressBarTime).SetDelay(0.1f).SetEase(Ease.InOutQuint).OnComplete(OnAnimationProgressBarDone);
        }
        else
        {
            // With no progress there is nothing to animate, so the next step is called directly
            // and synchronously.
            progressSlider.value = 0;
            OnAnimationProgressBarDone();
        }
    }

    private void OnAnimationProgressBarDone()
    {
        if (progression >= target)
        {
            // Both sounds play at the same moment the badge pop starts. The frame is only switched
            // on after the 0.3s pop finishes.
            Singleton<SoundsGamePool>.instance.PlaySound(progressBar);
            warningGO.SetActive(false);
            completedFrameGO.SetActive(false);
            completedGO.SetActive(true);
            completedGO.transform.localScale = Vector3.zero;
            completedGO.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBounce).OnComplete(ShowCompletedFrame);
            Singleton<SoundsGamePool>.instance.PlaySound(breakGlass);
        }

        // The 0.7s wait runs whether or not the mission is completed, giving the badge pop time to
        // play before the owner is told.
        Core.instance.timer.StartTimer(0.7f, this, delegate (TimerClass cacheAction) {
            MissionItemUI missionItemUI = cacheAction.context as MissionItemUI;
            missionItemUI.AnimationCallback();
        });
    }

    private void ShowCompletedFrame()
    {
        completedFrameGO.SetActive(true);
    }

    private void AnimationCallback()
    {
        // Clearing after the call means a second timer firing, or a repeat press of the same path,
        // does nothing until ConfigureMission stores a new callback.
        if (OnComplete != null)
        {
            OnComplete();
            OnComplete = null;
        }
    }

    /// <summary>
    /// Listeners receive this card, so one handler can serve every card in the list.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnClickDone != null)
        {
            OnClickDone(this);
        }
    }
}
