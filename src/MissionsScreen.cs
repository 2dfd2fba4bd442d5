/*
 * Shows up to three mission slots with their rewards and a countdown until the next mission
 * activates. When the screen finishes opening, it first plays back completed missions queued in
 * the user data, one at a time: each queued entry is copied into a mission record and shown in its
 * slot, then hidden with an animation whose callback re-enters ConfigureFinishedMissions, until
 * the queue is empty. After that it reports to the backend if anything was played, re-enables
 * controls and lays out the current missions. A one-second timer chain, tracked by timerID,
 * refreshes the countdown; at zero it reloads the user from the server and runs the flow again.
 */
using DG.Tweening;
using I2.Loc;
using obsaren.API;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine;
using welvalin.ui;

public class MissionsScreen : ScreenBase
{
    [SerializeField]
    private GameObject bubbleGO;

    [SerializeField]
    private Text bubbleNumberTxt;

    [SerializeField]
    private Text timerNextMissionTxt;

    [SerializeField]
    private GameObject timeStampGO;

    /// <summary>
    /// Slots addressed both by list position (0 to 2) and by a mission's Order, so the list needs
    /// at least three entries and every Order must be a valid index.
    /// </summary>
    [SerializeField]
    private List<MissionItemUI> missionButtons = new List<MissionItemUI>();

    [Tooltip("Delay animation for the item if you want to overrride all individual mission items")]
    [SerializeField]
    private float delayAnimationTime;

    [Tooltip("Animation for the item if you want to overrride all individual mission items")]
    [SerializeField]
    private float animationTime;

    /// <summary>
    /// Id of the pending one-second countdown tick; 0 means no tick is scheduled, which
    /// ErrorNoDataReturned checks before starting a new chain.
    /// </summary>
    private uint timerID;

    /// <summary>
    /// Unix seconds (UTC) of the earliest non-zero ActivationTimestamp among the shown missions;
    /// the countdown target.
    /// </summary>
    private int timeStamp;

    /// <summary>
    /// Set once any queued completed mission has been played back, so the empty-queue branch knows
    /// to report to the backend.
    /// </summary>
    private bool missionsCompletedToAnimate;

    private int totalActiveMissions;

    /// <summary>
    /// Counts error-popup retries against numTimesRetry; see ShowErrorPopup for how it cycles.
    /// </summary>
    private int retryCount;
    private int numTimesRetry = 2;

    /// <summary>
    /// Time left until timeStamp, computed in ConfigureMissions. The open analytics event reads it
    /// before that method runs, so it reports the value left from the previous layout.
    /// </summary>
    public TimeSpan timefinal = TimeSpan.Zero;

    private InternetErrorPopupScreen scr;

    private PopupInfoScreen popupScreen;

    /// <summary>
    /// Completed mission currently on display during playback; its Order picks the slot to empty or
    /// hide.
    /// </summary>
    private MissionDataServer missionCompletedTmp;

    /// <summary>
    /// Set in OnClosening and cleared in OnOpenFinished; a countdown tick that fires while it is
    /// set returns without rescheduling.
    /// </summary>
    private bool isClosing;

    [Header("Audio")]
    [SerializeField]
    private AudioClip introModals;
    [SerializeField]
    private AudioClip buttonActionTrue;
    



    /// <summary>
    /// Call before opening: stores the close callback, resolves the two popup screens once, clears
    /// the countdown and empties all three slots. Mission content is only filled in after the open
    /// animation, in OnOpenFinished.
    /// </summary>
    public void Init(Action onCloseCallback)
    {

        welvalin.util.Singleton<SoundsGamePool>.instance.PlaySound(introModals);
        this.OnScreenCloseDone = onCloseCallback;
        this.navigation.SelectFirstItem();
        if (this.scr == null)
        {
            this.scr = welvalin.core.Core.instance.screens.GetScreen<InternetErrorPopupScreen>();
            this.popupScreen = welvalin.core.Core.instance.screens.GetScreen<PopupInfoScreen>();
        }
        this.timerNextMissionTxt.text = string.Empty;
        this.timeStampGO.SetActive(false);
        this.timerID = 0u;
        // Sorting by Order makes list position match slot index in ConfigureMissions and makes
        // queued completions play back in Order.
        this.SortLists();
        this.SetEmptyMission(0);
        this.SetEmptyMission(1);
        this.SetEmptyMission(2);
    }

    public override void Destroy()
    {
        base.Destroy();
        this.scr = null;
        this.popupScreen = null;
    }

    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();

        MPAnalytics.sendEvent("MissionsScreen", new Dictionary<string, object>(){
            { "View", "Open" }
        });

        MPAnalytics.ga_sendEventWithValue("MissionsScreenView", new Dictionary<string, object>(){
            {"ActiveMissions",welvalin.util.Singleton<UserDataController>.instance.userData.missions.Count},
            {"TimerPending",(float)timefinal.TotalHours},
            {"CompletedMissions",welvalin.util.Singleton<UserDataController>.instance.userData.missionsAnimationsPending.Count}
        });

        // Cleared before the flow starts so ticks it schedules are not discarded by UpdateTimer.
        isClosing = false;
        this.ConfigureFinishedMissions();
        welvalin.util.Singleton<SoundsGamePool>.instance.stopMusic(0.2f);
        welvalin.util.Singleton<SoundsGamePool>.instance.PlaySubmenu4(0.3f);
    }



    /// <summary>
    /// Stopping the tick here keeps the countdown from refreshing or reloading data while the
    /// screen closes; isClosing also makes a tick already in flight return early.
    /// </summary>
    protected override void OnClosening()
    {
        base.OnClosening();
        isClosing = true;
        welvalin.core.Core.instance.timer.StopTimerWithID(this.timerID);
        this.timerID = 0u;

    }

    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        // Dropping the callback means a later close does not fire it again unless Init is called
        // first.
        this.OnScreenCloseDone = null;
    }

    public override void EnableControls()
    {
        base.EnableControls();
    }

    public override void DisableControls()
    {
        base.DisableControls();
    }

    private void SortLists()
    {
        this.timeStampGO.SetActive(false);
        welvalin.util.Singleton<UserDataController>.instance.userData.missionsAnimationsPending.Sort((MissionAnimationPendingDataServer p1, MissionAnimationPendingDataServer p2) => p1.Order.CompareTo(p2.Order));
        welvalin.util.Singleton<UserDataController>.instance.userData.missions.Sort((MissionDataServer p1, MissionDataServer p2) => p1.Order.CompareTo(p2.Order));
    }

    /// <summary>
    /// Lays out the first three missions by list position: inactive ones as locked with their
    /// reward text, active ones as playable with progress. The bubble counter starts at the size of
    /// the pending-animation queue and grows by one per active mission. Among the three, the
    /// earliest non-zero activation time becomes the countdown target.
    /// </summary>
    private void ConfigureMissions()
    {
        int count = welvalin.util.Singleton<UserDataController>.instance.userData.missions.Count;
        List<MissionDataServer> list = welvalin.util.Singleton<UserDataController>.instance.userData.missions;
        int bubbleCount = welvalin.util.Singleton<UserDataController>.instance.userData.missionsAnimationsPending.Count;
        if (count > 0)
        {
            this.SetEmptyMission(0);
            this.SetEmptyMission(1);
            this.SetEmptyMission(2);
            bool hasCountdown = false;
            int activationTimestamp = 0;
            int earliestTimestamp = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // Only the first three entries have slots; later entries, including their
                // timestamps, are ignored.
                if (i < 3)
                {


                    if (list[i].Active != 1)
                    {
                        activationTimestamp = list[i].ActivationTimestamp;
                        if (activationTimestamp != 0)
                        {
                            hasCountdown = true;
                            // earliestTimestamp 0 means none found yet, so the first non-zero
                            // value seeds it and smaller ones replace it. Example: timestamps 0,
                            // 500, 300 leave timeStamp at 300.
                            if (earliestTimestamp == 0)
                            {
                                earliestTimestamp = activationTimestamp;
                                this.timeStamp = activationTimestamp;
                            }
                            if (activationTimestamp < earliestTimestamp)
                            {
                                earliestTimestamp = activationTimestamp;
                                this.timeStamp = activationTimestamp;
                            }
                        }
                        // Reward precedence is cards, then packs, then gold; with none of them the
                        // text stays empty and the type stays Packs. Gold 12500 gives "+12,500"
                        // with an English culture.
                        RewardType rewardType = RewardType.Packs;
                        string rewardGiven = string.Empty;
                        if (list[i].Cards.Count > 0)
                        {
                            rewardType = RewardType.Cards;
                            rewardGiven = list[i].Cards.Count.ToString();
                        }
                        else if (list[i].Packs > 0)
                        {
                            rewardType = RewardType.Packs;
                            rewardGiven = list[i].Packs.ToString();
                        }
                        else if (list[i].Gold > 0)
                        {
                            rewardType = RewardType.Gold;
                            rewardGiven = "+" + string.Format("{0:n0}", list[i].Gold);
                        }
                        this.SetLockedMission(i, list[i].I2Description, rewardGiven, rewardType, list[i].PackType);
                    }
                    else
                    {
                        activationTimestamp = list[i].ActivationTimestamp;
                        if (activationTimestamp != 0)
                        {
                            hasCountdown = true;
                            if (earliestTimestamp == 0)
                            {
                                earliestTimestamp = activationTimestamp;
                                this.timeStamp = activationTimestamp;
                            }
                            if (activationTimestamp < earliestTimestamp)
                            {
                                earliestTimestamp = activationTimestamp;
                                this.timeStamp = activationTimestamp;
                            }
                        }
                        this.SetmissionData(list[i], i, this.animationTime, this.delayAnimationTime, true, delegate
                        {
                        });
                        // The bubble label is only rewritten when an active mission is shown.
                        bubbleCount++;
                        this.bubbleNumberTxt.text = bubbleCount.ToString();
                    }
                }
            }
            if (hasCountdown)
            {
                // Stops any earlier tick so only one countdown chain runs.
                welvalin.core.Core.instance.timer.StopTimerWithID(this.timerID);
                // timeStamp is Unix seconds in UTC; converting to local time makes it comparable
                // with DateTime.Now.
                DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(this.timeStamp).ToLocalTime();
                DateTime now = DateTime.Now;
                this.timefinal = time - now;
                // Hours come from TotalHours, so they pass 24: 1 day 2 h 3 min 4 s shows
                // "26:03:04".
                string text = string.Format("{0:00}:{1:00}:{2:00}", (int)this.timefinal.TotalHours, this.timefinal.Minutes, this.timefinal.Seconds);
                this.timerNextMissionTxt.text = text;
                this.timeStampGO.SetActive(true);
                // The timer hands the screen back as its context, and the callback casts it to
                // reach the private UpdateTimer.
                this.timerID = welvalin.core.Core.instance.timer.StartTimerId(1f, this, delegate(TimerClass cacheAction)
                {
                    (cacheAction.context as MissionsScreen).UpdateTimer();
                });
            }
        }
        else
        {
            this.bubbleGO.SetActive(false);
            this.timerNextMissionTxt.text = string.Empty;
            this.SetEmptyMission(0);
            this.SetEmptyMission(1);
            this.SetEmptyMission(2);
        }
    }

    /// <summary>
    /// Empties, without animation, the slot of the mission shown in the previous playback step so
    /// it doesn't linger.
    /// </summary>
    private void SetAnimatedMissionToEmpty()
    {
        if (this.missionCompletedTmp != null)
        {
            this.missionButtons[this.missionCompletedTmp.Order].SetEmptyMission();
            this.missionCompletedTmp = null;
        }
    }

    /// <summary>
    /// Completion callback of a played-back mission; the hide tween's callback calls
    /// ConfigureFinishedMissions again, which drives the loop over the queue.
    /// </summary>
    private void HideFinishedMission()
    {
        if (this.missionCompletedTmp != null)
        {
            this.missionButtons[this.missionCompletedTmp.Order].HideAnimated(new TweenCallback(this.ConfigureFinishedMissions));
            this.missionCompletedTmp = null;
        }
    }

    /// <summary>
    /// Takes the head of the pending-animation queue and shows it; when the queue is empty it
    /// finishes the flow instead.
    /// </summary>
    private void ConfigureFinishedMissions()
    {
        int count = welvalin.util.Singleton<UserDataController>.instance.userData.missionsAnimationsPending.Count;
        if (count > 0)
        {
            this.SetAnimatedMissionToEmpty();
            this.missionsCompletedToAnimate = true;
            List<MissionAnimationPendingDataServer> missionsAnimationsPending = welvalin.util.Singleton<UserDataController>.instance.userData.missionsAnimationsPending;
            // Only the listed fields are copied; other fields SetmissionData reads, such as
            // PackType and ProgressionPrev, keep the values a new MissionDataServer starts with.
            MissionDataServer missionDataServer = new MissionDataServer();
            missionDataServer.ActivationTimestamp = missionsAnimationsPending[0].ActivationTimestamp;
            missionDataServer.Active = missionsAnimationsPending[0].Active;
            missionDataServer.Cards = missionsAnimationsPending[0].Cards;
            missionDataServer.Gold = missionsAnimationsPending[0].Gold;
            missionDataServer.I2Description = missionsAnimationsPending[0].I2Description;
            missionDataServer.I2Name = missionsAnimationsPending[0].I2Name;
            missionDataServer.Id = missionsAnimationsPending[0].Id;
            missionDataServer.Mission = missionsAnimationsPending[0].Mission;
            missionDataServer.MissionId = missionsAnimationsPending[0].MissionId;
            missionDataServer.Order = missionsAnimationsPending[0].Order;
            missionDataServer.Packs = missionsAnimationsPending[0].Packs;
            missionDataServer.Progression = missionsAnimationsPending[0].Progression;
            missionDataServer.Target = missionsAnimationsPending[0].Target;
            this.missionCompletedTmp = missionDataServer;

            // The slot comes from the entry's Order, with zero durations and withAnimation false.
            // The next step depends on the item invoking HideFinishedMission as its completion
            // callback.
            this.SetmissionData(missionDataServer, missionsAnimationsPending[0].Order,0f,0f, false, new System.Action(this.HideFinishedMission));

            // Removing the head after display lets the next call read the following entry, so the
            // queue drains front to back, one entry per hide cycle.
            welvalin.util.Singleton<UserDataController>.instance.userData.missionsAnimationsPending.RemoveAt(0);
        }
        else
        {
            // The backend is only notified if something was played back; controls come back and
            // the normal layout follows.
            this.SetAnimatedMissionToEmpty();
            if (this.missionsCompletedToAnimate)
            {
                this.SetNewAnimationDone();
            }
            this.EnableControls();
            this.ConfigureMissions();
        }
    }

    /// <summary>
    /// Picks the reward display with the same precedence as ConfigureMissions and passes progress
    /// and timing to the slot.
    /// </summary>
    private void SetmissionData(MissionDataServer mission, int index, float animationTime,float delayAnimTime, bool withAnimation, Action oncomplete)
    {
        RewardType rewardType = RewardType.Packs;
        string rewardGiven = string.Empty;
        if (mission.Cards.Count > 0)
        {
            rewardType = RewardType.Cards;
            rewardGiven = mission.Cards.Count.ToString();
        }
        else if (mission.Packs > 0)
        {
            rewardType = RewardType.Packs;
            rewardGiven = mission.Packs.ToString();
        }
        else if (mission.Gold > 0)
        {
            rewardType = RewardType.Gold;
            rewardGiven = "+" + string.Format("{0:n0}", mission.Gold);
        }
        this.missionButtons[index].ConfigureMission(mission.I2Description, rewardGiven, rewardType, 
            mission.PackType, mission.Target, mission.Progression, mission.ProgressionPrev, true, delayAnimTime,animationTime, withAnimation, oncomplete);


        // Plain assignment replaces any earlier handler, so configuring a slot again does not
        // stack click handlers.
        this.missionButtons[index].OnClickDone = new Action<MissionItemUI>(this.startMissionBtn);
    }

    private void SetLockedMission(int id, string missionDescription, string rewardGiven, RewardType rewardType, int packType)
    {
        this.missionButtons[id].SetLockedMission(missionDescription,rewardGiven,rewardType,packType);
    }

    private void SetEmptyMission(int id)
    {

        this.missionButtons[id].SetEmptyMission();
    }

    /// <summary>
    /// Opens the connection error popup whose callback retries the backend report. Tracing it with
    /// numTimesRetry 2: the first failure's callback raises retryCount to 1 and resends; a second
    /// failure raises it to 2, which resets it to 0 without resending.
    /// </summary>
    private void ShowErrorPopup()
    {
        bool noMoreEnabled;
        noMoreEnabled = (this.retryCount >= numTimesRetry ? true : false);
        this.scr.Init(delegate ()
        {
            this.retryCount++;
            if (this.retryCount >= numTimesRetry)
            {
                this.retryCount = 0;
            }
            else
            {
                this.SetNewAnimationDone();
            }
        }, noMoreEnabled);
        // If the popup is already showing, its controls are re-enabled instead of opening it
        // again.
        if (this.scr.isOpen)
        {
            this.scr.EnableControls();
        }
        else
        {
            this.scr.OpenScreen();
        }
    }

    /// <summary>
    /// Tells the backend the completed-mission animations were shown; failures route to
    /// ShowErrorPopup.
    /// </summary>
    private void SetNewAnimationDone()
    {
        BackEndManager.Instance.SetNewMissionAnimationDone(delegate (string response)
        {
            BackEndManager.ResponseServer responseServer = null;
            try
            {
                responseServer = JsonUtility.FromJson<BackEndManager.ResponseServer>(response);
            }
            catch (Exception)
            {
            }
            // A response that fails to parse leaves responseServer null and falls through to the
            // log branch, so only an explicit Success of 0 opens the popup.
            if (responseServer != null && responseServer.Success == 0)
            {
                this.ShowErrorPopup();
            }
            else
            {
                Debug.Log("Animación realizada");
            }
        }, delegate (bool noInternet)
        {
            if (noInternet)
            {
                this.ShowErrorPopup();
            }
            else
            {
                Debug.LogError("HAY UN ERROR Y NO DEBERIA PORQUE ESTE CODIGO NO SE EJECUTA NUNCA EN LA VIDA");
            }
        });
    }

    private void UpdateTimer()
    {
        // The tick that called this has already fired; timerID is set again only when another tick
        // is scheduled, so 0 after returning means the chain has stopped.
        this.timerID = 0u;
        if (this.isClosing)
        {
            return;
        }
        if (this.isOpen)
        {

            DateTime activationTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(this.timeStamp).ToLocalTime();
            DateTime now = DateTime.Now;
            TimeSpan timeSpan = activationTime - now;
            // The reload happens once the remainder has reached zero or gone past it.
            if (timeSpan.TotalSeconds < 1.0)
            {
                // Controls stay off during the reload; they return through
                // ConfigureFinishedMissions' empty-queue branch or ErrorNoDataReturned.
                this.DisableControls();
                welvalin.util.Singleton<GetUserHelper>.instance.GetUser(delegate (UserDataPersistence user)
                {
                    if (user != null)
                    {
                        // Replaces the whole user data; timeStamp is reset so the old target isn't
                        // reused, and the lists are re-sorted before the layout runs.
                        welvalin.util.Singleton<UserDataController>.instance.userData = user;
                        this.timeStamp = 0;
                        this.SortLists();
                        welvalin.core.Core.instance.timer.StartTimer(0.1f, this, delegate (TimerClass cacheAction)
                        {
                            (cacheAction.context as MissionsScreen).CheckAgainMissionsFlow();
                        });
                    }
                    else
                    {
                        // A null user is handled like the request's failure callback.
                        this.ErrorNoDataReturned();
                    }
                }, delegate
                {
                    this.ErrorNoDataReturned();
                });
            }
            else
            {

                this.timerID = 0u;
                // Without the label the chain stops here, leaving timerID at 0.
                if (this.timerNextMissionTxt == null)
                {
                    return;
                }
                string text = string.Format("{0:00}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
                this.timerNextMissionTxt.text = text;

                this.timerID = welvalin.core.Core.instance.timer.StartTimerId(1f, this, delegate (TimerClass cacheAction)
                {
                    (cacheAction.context as MissionsScreen).UpdateTimer();
                });
            }
        }
        else
        {
            // When the screen isn't open, no new tick is scheduled, so the countdown chain ends.
            Debug.Log("Disabled timer missionScreen");
        }
    }

    /// <summary>
    /// Lays out the reloaded missions first, then plays back any new completions; once the queue
    /// empties, ConfigureFinishedMissions lays the missions out again.
    /// </summary>
    private void CheckAgainMissionsFlow()
    {
        this.ConfigureMissions();

        this.ConfigureFinishedMissions();

    }


    /// <summary>
    /// Shows a no-missions popup, closes it after 3 seconds and restarts the countdown if the
    /// screen isn't closing and no tick is pending. timeStamp is unchanged, so the next tick finds
    /// the remainder under one second and retries the reload about 4 seconds after the failure.
    /// </summary>
    private void ErrorNoDataReturned()
    {
        this.timerNextMissionTxt.text = string.Empty;
        this.EnableControls();
        this.popupScreen.Init(ScriptLocalization.Get("Popup/NoMissions"), ScriptLocalization.Get("Popup/NoMissionsDesc"));
        this.popupScreen.OpenScreen();
        welvalin.core.Core.instance.timer.StartTimer(3f, this, delegate (TimerClass cacheAction)
        {
            MissionsScreen screen = cacheAction.context as MissionsScreen;
            screen.CloseInfoPopup();
            if (!screen.isClosing && screen.timerID == 0u)
            {
                screen.timerID = welvalin.core.Core.instance.timer.StartTimerId(1f, screen, delegate (TimerClass retryAction)
                {
                    (retryAction.context as MissionsScreen).UpdateTimer();
                });
            }
        });
    }

    private void CloseInfoPopup()
    {
        this.popupScreen.CloseScreen();
    }

    /// <summary>
    /// A missionsFinished of 3 ignores the press. Values above 2 that reach the branch below open
    /// deck selection in online mode (isOnline 1); lower values use the AI mode (0). Deck selection
    /// gets OnClosedScreenOnTopMissions as its close callback.
    /// </summary>
    private void startMissionBtn(MissionItemUI mission)
    {


        if (welvalin.util.Singleton<UserDataController>.instance.userData.missionsFinished == 3) return;
        int isOnline = 0;
        welvalin.util.Singleton<SoundsGamePool>.instance.PlaySound(buttonActionTrue);
        DisableControls();
        this.CloseScreen();
        MPAnalytics.sendEvent("StartMissionPressed");
        if (welvalin.util.Singleton<UserDataController>.instance.userData.missionsFinished > 2)
        {
            welvalin.util.Singleton<SoundsGamePool>.instance.PlaySound(buttonActionTrue);
            welvalin.util.Singleton<SoundsGamePool>.instance.stopMusic(0.2f);
            welvalin.util.Singleton<SoundsGamePool>.instance.PlaySubmenu2(0.3f);
            isOnline = 1;
            MPAnalytics.sendEvent("StartMissionPressed", new Dictionary<string, object>(){
            {"View","Online"},
                {"ViewOnline", welvalin.util.Singleton<UserDataController>.instance.userData.missionsFinished.ToString() }
            });
        }
        else
        {
            welvalin.util.Singleton<SoundsGamePool>.instance.PlaySound(buttonActionTrue);
            welvalin.util.Singleton<SoundsGamePool>.instance.stopMusic(0.2f);
            welvalin.util.Singleton<SoundsGamePool>.instance.PlaySubmenu1(0.3f);
            isOnline = 0;
            MPAnalytics.sendEvent("StartMissionPressed", new Dictionary<string, object>(){
                {"View","IA"},
                {"ViewIA", welvalin.util.Singleton<UserDataController>.instance.userData.missionsFinished.ToString() }
            });
        }
        SelectDeckScreen screen = welvalin.core.Core.instance.screens.GetScreen<SelectDeckScreen>();
        screen.Init(this.OnClosedScreenOnTopMissions, isOnline);

        this.CloseScreen();
        screen.OpenScreen();
    }



    private void BtnBack()
    {
        welvalin.util.Singleton<SoundsGamePool>.instance.PlaySound(buttonActionTrue);
        DisableControls();
        // Stopping the tick before closing keeps it from reloading data during the close.
        welvalin.core.Core.instance.timer.StopTimerWithID(this.timerID);
        MPAnalytics.sendEvent("MissionsScreen", new Dictionary<string, object>(){
            {"View","Close view"}
            });
        this.CloseScreen();
    }

    /// <summary>
    /// Close callback handed to SelectDeckScreen; reopens this screen and restores its controls.
    /// </summary>
    public void OnClosedScreenOnTopMissions()
    {
        this.OpenScreen();
        EnableControls();

    }



}
