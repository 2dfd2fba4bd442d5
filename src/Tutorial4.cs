/*
 * Scripts a tutorial match as twelve numbered steps. Start fills Tutorial4Steps so that key N
 * holds the method name "T4StepN". RemoteInvoke looks a number up and schedules that method
 * through Unity's Invoke. It also asks the core timer to re-enable user interaction, again after
 * 0.1 seconds, or passes the bout when no entry exists. Each step method drives ControllerTut with
 * messages, drag-hand hints and hero or pass-bout flags. Most of them then queue a scripted
 * TutorialStep through clientGame's tutorial controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using obsaren.API;

public class Tutorial4 : MonoBehaviour
{
    [SerializeField]
    private TutorialController ControllerTut;
    public ClientGame clientGame;

    /// <summary>
    /// This must match the number of T4StepN methods that FillTutorialSteps can map. It is 12, so
    /// keys 0 to 11 become "T4Step0" to "T4Step11".
    /// </summary>
    private int numberOfStepsTutorial4 = 12;
    /// <summary>
    /// Maps each step number to the name of the method RemoteInvoke schedules. Its Count is what
    /// RemoteInvoke treats as the number of valid steps.
    /// </summary>
    public Dictionary<int, string> Tutorial4Steps = new Dictionary<int, string>();

    /// <summary>
    /// Each _IA method replaces this with a fresh TutorialStep before queuing it, so setting fields
    /// for one step never alters an object queued earlier.
    /// </summary>
    private TutorialStep step = new TutorialStep();

    public void Start()
    {
        FillTutorialSteps();
    }

    /// <summary>
    /// Example: step 3 finds "T4Step3", which Invoke runs after 0.1 seconds while the timer
    /// re-enables interaction. Step 12 or higher finds no entry, so methodToExecute stays empty and
    /// the bout is passed instead. Before Start fills the dictionary, Count is 0, so every call
    /// passes the bout.
    /// </summary>
    public void RemoteInvoke(int step)
    {
        string methodToExecute = string.Empty;
        if (step < Tutorial4Steps.Count)
        {
            methodToExecute = Tutorial4Steps[step];
        }

        if (methodToExecute != string.Empty)
        {
            // Invoke looks the method up by name on this component. That is why private step
            // methods are reachable, and why renaming a step method breaks its mapping.
            Invoke(methodToExecute, 0.1f);
            welvalin.core.Core.instance.timer.StartTimer(0.1f, this, delegate (TimerClass cacheaction)
            {
                ((Tutorial4)cacheaction.context).ControllerTut.SetUserInteraction(true);
            });
        }
        else
        {
            clientGame.ClientPassBout(true);
        }
    }

    public void FillTutorialSteps()
    {
        // Dictionary.Add throws on a key that already exists, so this may run only once per
        // component; Start is its one caller here.
        for (int i = 0; i < numberOfStepsTutorial4; i++)
        {
            Tutorial4Steps.Add(i, "T4Step" + i);
        }
    }
    public void T4Step0()
    {
        // The callback hides the blocking message, re-enables interaction and shows the first drag
        // hint. T4Step0_IA below runs immediately, not from inside that callback.
        ControllerTut.ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, ControllerTut.blockingMsg, E_TutorialMessageStyle.NONE, ControllerTut.CTAMsg, delegate () {
            ControllerTut.HideMessages(true);
            ControllerTut.SetUserInteraction(true);
            ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_Enforcers", "LocalField", -10, 10, 0, 0);
            ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, "");
        });

        T4Step0_IA();
    }
    /// <summary>
    /// Each _IA method builds one TutorialStep and hands it to the tutorial controller obtained
    /// from clientGame; this one names only a card to play.
    /// </summary>
    void T4Step0_IA()
    {
        step = new TutorialStep();
        step.cardToPlayID = "MER_SFire";
        clientGame.GetTutorialController().AddTutorialStep(step);
    }

    public void T4Step1()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, "");
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_MPlayer", "LocalField", -10, 10, -150, 10);
        T4Step1_IA();
    }
    void T4Step1_IA()
    {
        step = new TutorialStep();
        step.cardToPlayID = "LEG_Malleus";
        // positionToBePlayed is set only here and in T4Step7_IA; every other queued step keeps the
        // TutorialStep default.
        step.positionToBePlayed = 1;
        clientGame.GetTutorialController().AddTutorialStep(step);
    }

    void T4Step2()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, "");
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "THU_UTurbine", "LocalField", -10, 10, 150, 10);
        T4Step2_IA();
    }
    void T4Step2_IA()
    {
        step = new TutorialStep();
        step.cardToPlayID = "MER_ChainG";
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    void T4Step3()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, "");
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_Enforcers", "LocalField", -10, 10, 150, 10);
        T4Step3_IA();
    }
    void T4Step3_IA()
    {
        step = new TutorialStep();
        step.cardToPlayID = "MER_Captain";
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    void T4Step4()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, "");
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "THU_BorisS", "LocalField", -10, 10, 150, 10);
        T4Step4_IA();
    }
    void T4Step4_IA()
    {
        step = new TutorialStep();
        // Queues a pass-bout instruction instead of a card; T4Step10_IA queues the same kind.
        step.isPassBoutInstruction = true;
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    void T4Step5()
    {
        // Steps 5 and 11 only set the local pass-bout flag and queue nothing. T4Step6 clears the
        // flag again after step 5.
        ControllerTut.SetPassBoutLocal(true);
    }
    void T4Step6()
    {
        // The local hero is turned off here. The blocking-message callback in T4Step7 turns it
        // back on and forces it.
        ControllerTut.isLocalHeroActive(false);
        ControllerTut.SetPassBoutLocal(false);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_SFire", "LocalHand", -10, 10, 85, 0);
        ControllerTut.ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, ControllerTut.blockingMsg, E_TutorialMessageStyle.NONE, ControllerTut.CTAMsg, delegate () {
            ControllerTut.HideMessages(true);
            ControllerTut.SetUserInteraction(true);
            ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, "");
            ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MANIO_DALEDURO2", "LocalField", -10, 10, 0, 10);
        });
        T4Step6_IA();
    }
    void T4Step6_IA()
    {
        step = new TutorialStep();
        step.cardToPlayID = "ARMADURAS_CORAZA1";
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    void T4Step7()
    {
        ControllerTut.ShowHandFromObjectCard(E_Row.NONE, "HERO", 20, 100, 90, true);

        ControllerTut.ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, ControllerTut.blockingMsg, E_TutorialMessageStyle.NONE, ControllerTut.CTAMsg, delegate () {
            ControllerTut.isLocalHeroActive(true);
            ControllerTut.SetLocalForcedHero(true);
            ControllerTut.SetUserInteraction(true);
            ControllerTut.HideMessages(true);
            ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, "");
            ControllerTut.ShowDragHandFromObjects(E_Row.NONE, "HERO", "LocalField", -10, 10, 150, 10, true);
        });

        T4Step7_IA();
    }

    void T4Step7_IA()
    {
        step = new TutorialStep();
        step.cardToPlayID = "LEG_Furtivi";
        step.positionToBePlayed = 1;
        clientGame.GetTutorialController().AddTutorialStep(step);
    }

    void T4Step8()
    {
        // Releases the forced local hero set in T4Step7 before the rival hero is activated.
        ControllerTut.SetLocalForcedHero(false);
        ControllerTut.isRivalHeroActive(true);
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, "");
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "THU_BlasterM", "LocalField", -10, 10, 150, 10);
        T4Step8_IA();
    }
    void T4Step8_IA()
    {
        step = new TutorialStep();
        // Queues a hero-play instruction rather than a card to play.
        step.isHeroPlayInstruction = true;
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    void T4Step9()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, "");
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "THU_BlasterM", "LocalField", -10, 10, 150, 10);
        T4Step9_IA();
    }
    void T4Step9_IA()
    {
        step = new TutorialStep();
        step.cardToPlayID = "ESTRUCTURA_MOTOVOLADORA";
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    void T4Step10()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, "");
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "THU_BlasterM", "LocalField", -10, 10, 150, 10);
        T4Step10_IA();
    }
    void T4Step10_IA()
    {
        step = new TutorialStep();
        step.isPassBoutInstruction = true;
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    void T4Step11()
    {
        ControllerTut.SetPassBoutLocal(true);
    }
}
