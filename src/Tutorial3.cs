/*
 * Runs an eleven-step scripted tutorial battle in two phases separated by a pass. Start maps 0 to
 * 10 to T3Step0 to T3Step10. RemoteInvoke calls the named step through Invoke after 0.1 seconds,
 * re-enables user interaction after the same delay, and passes the bout past the table's end.
 * Steps 0 to 4 guide the player's plays and queue opponent cards, ending with a queued pass, and
 * step 5 sets the local pass flag. Step 6 clears that flag, sets the local hero inactive and
 * restarts guidance behind a blocking message. Steps 7 to 10 continue until the opponent has two
 * more random plays and a pass queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using welvalin.core;
using obsaren.game;

public class Tutorial3 : MonoBehaviour {

    [SerializeField]
    TutorialController ControllerTut;
    public ClientGame clientGame;

    int numberOfStepsTutorial3 = 11;
    public Dictionary<int, string> Tutorial3Steps = new Dictionary<int, string>();
    /// <summary>
    /// Shared slot for the step being built. Each _IA method assigns a new TutorialStep before
    /// filling it, so every queued step is a separate object even though the field is reused.
    /// </summary>
    TutorialStep step = new TutorialStep();


    public void Start()
    {
        FillTutorialSteps();
    }

    /// <summary>
    /// The parameter step hides the step field inside this method. Indexes at or above Count (11)
    /// leave next empty and pass the bout.
    /// </summary>
    public void RemoteInvoke(int step)
    {
        string next = string.Empty;
        if (step < Tutorial3Steps.Count)
        {
            next = Tutorial3Steps[step];
        }
        if (next != string.Empty)
        {
            Invoke(next, 0.1f);
            Core.instance.timer.StartTimer(0.1f, this, cacheaction => {
                Tutorial3 backReference = cacheaction.context as Tutorial3;
                backReference.ControllerTut.SetUserInteraction(true);
            });
        }
        else
        {
            clientGame.ClientPassBout(true);
        }
    }

    #region Tutorial Managment

    /// <summary>
    /// Names must match T3StepN methods for Invoke to find them. T3Step11_IA has no table entry and
    /// runs only from T3Step10.
    /// </summary>
    public void FillTutorialSteps()
    {
        for (int a = 0; a < numberOfStepsTutorial3; a++)
        {
            Tutorial3Steps.Add(a, "T3Step" + a);
        }
    }
    #endregion

    #region Tutorial 3 Main Battle
    /// <summary>
    /// The drag hand and normal message appear only from the blocking message's callback, while the
    /// opponent's LEG_Equites play is queued immediately.
    /// </summary>
    public void T3Step0() {
        ControllerTut.ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, ControllerTut.blockingMsg, E_TutorialMessageStyle.NONE, ControllerTut.CTAMsg, () =>
        {
            ControllerTut.HideMessages(true);
            ControllerTut.SetUserInteraction(true);
            ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_Wolf", "LocalField", -10, 10, 0, 0, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
            ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        });

        T3Step0_IA();
    }

    void T3Step0_IA() {
        step = new TutorialStep();
        step.cardToPlayID = "LEG_Equites";
        clientGame.GetTutorialController().AddTutorialStep(step);
    }

    /// <summary>
    /// Steps 1 to 4 and 7 to 9 do not enable interaction themselves; they rely on the delayed
    /// SetUserInteraction(true) in RemoteInvoke.
    /// </summary>
    public void T3Step1()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_Enforcers", "LocalField", -10, 10, -150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        T3Step1_IA();
    }

    /// <summary>
    /// The only opponent step in this file that sets positionToBePlayed, here 1.
    /// </summary>
    void T3Step1_IA() {
        step = new TutorialStep();
        step.cardToPlayID = "LEG_Malleus";
        step.positionToBePlayed = 1;
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    void T3Step2()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_SFire", "LocalField", -10, 10, 150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        T3Step2_IA();
    }

    void T3Step2_IA() {
        step = new TutorialStep();
        step.cardToPlayID = "MER_ChainG";
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    void T3Step3()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_ATroops", "LocalField", -10, 10, 150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        T3Step3_IA();
    }

    /// <summary>
    /// Plays LEG_Treason against a target given by the "RANDOM" ID, with targetAvoidSpawn set on
    /// the step.
    /// </summary>
    void T3Step3_IA() {
        step = new TutorialStep();
        step.cardToPlayID = "LEG_Treason";
        step.cardToTargetID = "RANDOM";
        step.targetAvoidSpawn = true;
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    void T3Step4()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "THU_BorisS", "LocalField", -10, 10, 150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        T3Step4_IA();
    }

    void T3Step4_IA() {
        step = new TutorialStep();
        step.isPassBoutInstruction = true;
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    /// <summary>
    /// Turns on the local pass-bout flag without queuing an opponent move; the pass was queued in
    /// T3Step4_IA.
    /// </summary>
    void T3Step5()
    {
        ControllerTut.SetPassBoutLocal(true);
    }

    /// <summary>
    /// Turns off the local pass flag that T3Step5 turned on, and sets the local hero inactive.
    /// While the blocking message is up, a first hand points from THU_UTurbine to LocalHand. The
    /// callback hides messages, enables interaction and points the same card to LocalField.
    /// </summary>
    void T3Step6()
    {
        ControllerTut.isLocalHeroActive(false);
        ControllerTut.SetPassBoutLocal(false);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "THU_UTurbine", "LocalHand", -10, 10, 85, 0, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        ControllerTut.ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, ControllerTut.blockingMsg, E_TutorialMessageStyle.NONE, ControllerTut.CTAMsg, () =>
        {
            ControllerTut.HideMessages(true);
            ControllerTut.SetUserInteraction(true);
            ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
            ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "THU_UTurbine", "LocalField", -10, 10, 10, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        });
        T3Step6_IA();
    }

    /// <summary>
    /// Queues ARMADURAS_CORAZA1 as the opponent's first card after the pass.
    /// </summary>
    void T3Step6_IA() {
        step = new TutorialStep();
        step.cardToPlayID = "ARMADURAS_CORAZA1";
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    void T3Step7()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MANIO_DALEDURO2", "LocalField", -10, 10, 150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        T3Step7_IA();
    }
    void T3Step7_IA()
    {
        step = new TutorialStep();
        step.cardToPlayID = "MER_SFire";
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    void T3Step8()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_ATroops", "LocalField", -10, 10, 150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        T3Step8_IA();
    }

    void T3Step8_IA() {
        step = new TutorialStep();
        step.cardToPlayID = "ARMADURAS_GUANTES1";
        clientGame.GetTutorialController().AddTutorialStep(step);
    }

    void T3Step9()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_StandardB", "LocalField", -10, 10, 150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        T3Step9_IA();
    }

    void T3Step9_IA()
    {
        step = new TutorialStep();
        step.cardToPlayID = "MER_ATroops";
        clientGame.GetTutorialController().AddTutorialStep(step);
    }

    /// <summary>
    /// Sets the local pass-bout flag, then queues three opponent actions in order: two RANDOM plays
    /// through T3Step10_IA, and then a pass through T3Step11_IA.
    /// </summary>
    void T3Step10()
    {

        ControllerTut.SetPassBoutLocal(true);
        T3Step10_IA();
        T3Step10_IA();
        T3Step11_IA();
    }

    void T3Step10_IA() {
        step = new TutorialStep();
        step.cardToPlayID = "RANDOM";
        clientGame.GetTutorialController().AddTutorialStep(step);
    }
    /// <summary>
    /// Queues the opponent's closing pass. Nothing maps an index to it, so it runs only as the last
    /// call in T3Step10.
    /// </summary>
    void T3Step11_IA() {
        step = new TutorialStep();
        step.isPassBoutInstruction = true;
        clientGame.GetTutorialController().AddTutorialStep(step);

    }

    #endregion
}
