/*
 * Runs a six-step scripted tutorial battle that starts at bout 3. Start maps 0 to 5 to T2Step0 to
 * T2Step5. RemoteInvoke calls the named step through Invoke after 0.1 seconds, turns user
 * interaction back on after the same delay, and passes the bout once the index runs past the
 * table. Steps 0 to 4 show a message and a drag hand toward LocalField, and each queues the
 * opponent's scripted card or pass on the client game's tutorial controller. The last step only
 * sets the pass-bout flag and interaction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using welvalin.core;
using obsaren.game;

public class Tutorial2 : MonoBehaviour {

    [SerializeField]
    TutorialController ControllerTut;
    public ClientGame clientGame;

    int numberOfStepsTutorial2 = 6;
    public Dictionary<int, string> Tutorial2Steps = new Dictionary<int, string>();


    public void Start()
    {
        FillTutorialSteps();
    }


    /// <summary>
    /// Example: step 5 resolves to T2Step5. Step 6 is not below Count (6), so the bout is passed.
    /// The callback gets the component through cacheaction.context.
    /// </summary>
    public void RemoteInvoke(int step)
    {
        string next = string.Empty;
        if (step < Tutorial2Steps.Count)
        {
            next = Tutorial2Steps[step];
        }
        if (next != string.Empty)
        {
            Invoke(next, 0.1f);
            Core.instance.timer.StartTimer(0.1f, this, cacheaction => {
                Tutorial2 backReference = cacheaction.context as Tutorial2;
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
    /// Names must match T2StepN methods, because RemoteInvoke hands the string to Invoke;
    /// numberOfStepsTutorial2 must equal the number of those methods.
    /// </summary>
    public void FillTutorialSteps()
    {
        for (int a = 0; a < numberOfStepsTutorial2; a++)
        {
            Tutorial2Steps.Add(a, "T2Step" + a);
        }
    }
    #endregion

    #region Tutorial 2 Main Battle

    /// <summary>
    /// The first drag hand waits in the blocking message's callback. That callback hides messages
    /// and enables interaction before pointing from MER_Wolf to LocalField. The opponent's
    /// MER_SFire play at position 0 is queued at once, not from that callback.
    /// </summary>
    public void T2Step0()
    {
        // Empiezo en la ronda 3
        ControllerTut.setCurrentBout(3);
        CardController cs = LogicController.GetCardFromRow(E_Row.LOCAL_HAND, 0);
        ControllerTut.ShowMessage(E_TutorialMessageType.BLOCKING_MESSAGE, ControllerTut.blockingMsg, E_TutorialMessageStyle.NONE, ControllerTut.CTAMsg, () =>
        {
            ControllerTut.HideMessages(true);
            ControllerTut.SetUserInteraction(true);
            ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MER_Wolf", "LocalField", -10, 10, 0, 0, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
            ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        });


        T2Step0_IA();
    }

    void T2Step0_IA() {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "MER_SFire";
        ts.positionToBePlayed = 0;
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }

    /// <summary>
    /// Points the hand at MANIO_BEBIDARECONFORTANTE5, the same card ID the opponent is queued to
    /// play at position 0 in T2Step1_IA.
    /// </summary>
    public void T2Step1()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MANIO_BEBIDARECONFORTANTE5", "LocalField", -10, 10, -150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        ControllerTut.SetUserInteraction(true);
        T2Step1_IA();
    }

    void T2Step1_IA() {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "MANIO_BEBIDARECONFORTANTE5";
        ts.positionToBePlayed = 0;
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }

    void T2Step2()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "MANIO_ACECHO", "LocalField", -10, 10, 150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        ControllerTut.SetUserInteraction(true);
        T2Step2_IA();
    }

    void T2Step2_IA() {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "MER_Sawbones";
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }

    void T2Step3()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "THU_BlasterM", "LocalField", -10, 10, 150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        ControllerTut.SetUserInteraction(true);
        T2Step3_IA();
    }

    void T2Step3_IA() {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "MER_ATroops";
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }

    /// <summary>
    /// Shows the same THU_BlasterM hand hint as T2Step3. What changes is the opponent's move: a
    /// queued pass instead of a card.
    /// </summary>
    void T2Step4()
    {
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND, "THU_BlasterM", "LocalField", -10, 10, 150, 10, false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f, 0f);
        ControllerTut.SetUserInteraction(true);
        T2Step4_IA();
    }

    void T2Step4_IA() {
        TutorialStep ts = new TutorialStep();
        ts.isPassBoutInstruction = true;
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }

    /// <summary>
    /// Queues nothing for the opponent, because the pass was already queued in T2Step4_IA.
    /// </summary>
    void T2Step5()
    {
        ControllerTut.SetPassBoutLocal(true);
        ControllerTut.SetUserInteraction(true);
    }
    #endregion
}
