/*
 * Runs a five-step scripted tutorial battle. Start maps 0 to 4 to the names T1Step0 to T1Step4.
 * RemoteInvoke calls the named step through Invoke after 0.1 seconds and re-enables user
 * interaction after the same delay; once the index runs past the table, it passes the bout
 * instead. The first step chains blocking messages and hand animations, including a repeating
 * drag-hand loop driven by two timer IDs. Every step queues the opponent's scripted card or pass
 * on the client game's tutorial controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using welvalin.core;
using obsaren.game;

public class Tutorial1 : MonoBehaviour {

    [SerializeField]
    TutorialController ControllerTut;
    public ClientGame clientGame;

    int numberOfStepsTutorial1 = 5;
    public Dictionary<int, string> Tutorial1Steps = new Dictionary<int, string>();


    public void Start()
    {
        FillTutorialSteps();
    }

    /// <summary>
    /// Indexes at or above Count (5) leave next empty and pass the bout. The delayed callback gets
    /// the component from cacheaction.context and sets user interaction back on.
    /// </summary>
    public void RemoteInvoke(int step)
    {
        string next = string.Empty;
        if (step < Tutorial1Steps.Count)
        {
            next = Tutorial1Steps[step];
        }
        if (next != string.Empty)
        {

            Invoke(next, 0.1f);
            Core.instance.timer.StartTimer(0.1f, this, cacheaction => {
                Tutorial1 backReference = cacheaction.context as Tutorial1;
                backReference.ControllerTut.SetUserInteraction(true);
            });
        }
        else
        {
            clientGame.ClientPassBout(true);
        }
    }
    /// <summary>
    /// IDs of the two pending timers in playDragHandsLoop, kept so that calling it with false can
    /// stop whichever one is running.
    /// </summary>
    uint timerForLoop1;
    uint timerForLoop2;

    #region Tutorial Managment

    /// <summary>
    /// Each name must match a method on this class, because RemoteInvoke only passes the string to
    /// Invoke. numberOfStepsTutorial1 has to equal the number of T1StepN methods.
    /// </summary>
    public void FillTutorialSteps()
    {
        for (int a = 0; a < numberOfStepsTutorial1; a++)
        {
            Tutorial1Steps.Add(a, "T1Step" + a);
        }
    }
    /// <summary>
    /// With true, shows a drag hand from ImageRival to ImageLocal with offsets 70 and 35. After a 2
    /// on the timer it switches to offsets 0 and 20, and after 2 more it calls itself again, so the
    /// two gestures alternate until stopped. With false, it stops both stored timers and hides the
    /// hand. Each round overwrites the stored IDs, so the fields always hold the latest pair.
    /// </summary>
    void playDragHandsLoop(bool act)
    {
        if (act)
        {
            ControllerTut.HideHand(false);
            ControllerTut.ShowDragHandFromObjects(E_Row.NONE, "ImageRival", "ImageLocal", 70, 35, 70, 35, false, E_Row.NONE, E_TutorialHandStyle.SIMPLE, 1f, 90f);
            timerForLoop1 = Core.instance.timer.StartTimerId(2, this, cacheaction => {
                ControllerTut.HideHand(false);
                ControllerTut.ShowDragHandFromObjects(E_Row.NONE, "ImageRival", "ImageLocal", 0, 20, 0, 20, false, E_Row.NONE, E_TutorialHandStyle.SIMPLE, 1f, 90f);
                timerForLoop2 = Core.instance.timer.StartTimerId(2, this, cacheaction2 => {
                    playDragHandsLoop(true);
                });
            });
        }
        else
        {
            Core.instance.timer.StopTimerWithID(timerForLoop1);
            Core.instance.timer.StopTimerWithID(timerForLoop2);
            ControllerTut.HideHand(true);
        }
    }
    #endregion

    #region Tutorial 1 Main Battle

    /// <summary>
    /// Fetches messages B, C and D and their call-to-action labels up front. It then shows blocking
    /// messages in a chain, each opened from the previous message's callback. The first message
    /// leads to a hand on RivalModule and message B. B starts the drag-hand loop and shows C. C
    /// stops the loop, points from the rival hand and shows D. D hides messages, enables
    /// interaction and points the drag hand from MER_Wolf to LocalField.
    /// </summary>
    public void T1Step0() {

        string blockingMsgB = ControllerTut.SetMessages(E_TutorialMessageType.BLOCKING_MESSAGE, "B", true);
        string blockingMsgC = ControllerTut.SetMessages(E_TutorialMessageType.BLOCKING_MESSAGE, "C", true);
        string blockingMsgD = ControllerTut.SetMessages(E_TutorialMessageType.BLOCKING_MESSAGE, "D", true);

        string CTAMsgB = ControllerTut.SetMessages("CTA", "B", true);
        string CTAMsgC = ControllerTut.SetMessages("CTA", "C", true);
        string CTAMsgD = ControllerTut.SetMessages("CTA", "D", true);

        ControllerTut.ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, ControllerTut.blockingMsg, E_TutorialMessageStyle.MESSAGEBOX_BIG, ControllerTut.CTAMsg, () =>
        {
            ControllerTut.HideHand(false);
            ControllerTut.ShowHandFromObject("RivalModule", 30, 90, 90);
            ControllerTut.ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, blockingMsgB, E_TutorialMessageStyle.MESSAGEBOX_BIG, CTAMsgB, () => {
                playDragHandsLoop(true);
                ControllerTut.ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, blockingMsgC, E_TutorialMessageStyle.MESSAGEBOX_BIG, CTAMsgC, () => {
                    playDragHandsLoop(false);
                    ControllerTut.ShowDragHandFromObjects(E_Row.RIVAL_HAND, string.Empty, "RivalHand", 0, -30, 35, 0, false, E_Row.NONE, E_TutorialHandStyle.SIMPLE, 1f, 270);
                    ControllerTut.ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, blockingMsgD, E_TutorialMessageStyle.MESSAGEBOX_BIG, CTAMsgD, () => {
                        ControllerTut.HideMessages(true);
                        ControllerTut.SetUserInteraction(true);
                        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_Wolf", "LocalField", -10, 10, 0, 0, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
                        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
                    });
                });
            });
        });

        // Runs as soon as the step starts, without waiting for the message chain, so the
        // opponent's MER_SFire play at position 0 is queued immediately.
        T1Step0_IA();
    }

    public void T1Step0_IA()
    {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "MER_SFire";
        ts.positionToBePlayed = 0;
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }

    /// <summary>
    /// Unlike step 0, this enables interaction at once and points from MER_Enforcers with a target
    /// offset of -150. The opponent is queued to play MANIO_BEBIDARECONFORTANTE5 at position 0.
    /// </summary>
    public void T1Step1()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_Enforcers", "LocalField", -10, 10, -150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        ControllerTut.SetUserInteraction(true);
        T1Step1_IA();
    }

    public void T1Step1_IA()
    {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "MANIO_BEBIDARECONFORTANTE5";
        ts.positionToBePlayed = 0;
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }
    void T1Step2()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MANIO_ACECHO", "LocalField", -10, 10, 150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        ControllerTut.SetUserInteraction(true);
        T1Step2_IA();
    }

    public void T1Step2_IA()
    {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "MER_Sawbones";
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }
    void T1Step3()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "THU_BlasterM", "LocalField", -10, 10, 150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        ControllerTut.SetUserInteraction(true);
        T1Step3_IA();
    }

    public void T1Step3_IA()
    {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "MER_ATroops";
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }
    /// <summary>
    /// Final mapped step: pairs the local pass-bout flag with a queued opponent pass.
    /// </summary>
    void T1Step4()
    {
        ControllerTut.SetPassBoutLocal(true);
        ControllerTut.SetUserInteraction(true);
        T1Step4_IA();
    }
    public void T1Step4_IA()
    {
        TutorialStep ts = new TutorialStep();
        ts.isPassBoutInstruction = true;
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }
    #endregion
}
