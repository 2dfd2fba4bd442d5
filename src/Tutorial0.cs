/*
 * Drives a scripted tutorial battle of seven steps. Start fills Tutorial0Steps with method names.
 * RemoteInvoke takes a step index, calls the matching T0StepN method by name through Unity's
 * Invoke after 0.1 seconds, and turns user interaction back on after the same delay. An index past
 * the last step passes the bout instead. Steps 0 to 5 each queue the opponent's scripted move as a
 * TutorialStep on the client game's tutorial controller, and step 6 only sets the local pass-bout
 * flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using welvalin.core;
using obsaren.game;

public class Tutorial0 : MonoBehaviour {

    [SerializeField]
    TutorialController ControllerTut;
    public ClientGame clientGame;

    /// <summary>
    /// FillTutorialSteps maps keys 0 to 6 to the names "T0Step0" to "T0Step6".
    /// </summary>
    int numberOfStepsTutorial0 = 7;
    public Dictionary<int, string> Tutorial0Steps = new Dictionary<int, string>();

    public void Start()
    {
        FillTutorialSteps();
    }

    /// <summary>
    /// Example: step 3 maps to "T0Step3", which is invoked. Step 7 is not below Count (7), so next
    /// stays empty and ClientPassBout(true) runs. The delayed callback reaches the component
    /// through cacheaction.context instead of capturing this.
    /// </summary>
    public void RemoteInvoke(int step)
    {
        string next = string.Empty;
        if (step < Tutorial0Steps.Count)
        {
            next = Tutorial0Steps[step];
        }
        if (next != string.Empty)
        {
            Invoke(next, 0.1f);
            Core.instance.timer.StartTimer(0.1f, this, cacheaction => {
                Tutorial0 backReference = cacheaction.context as Tutorial0;
                backReference.ControllerTut.SetUserInteraction(true);
            });
        }
        else
        {
            clientGame.ClientPassBout(true);
        }
    }

    #region Tutorial Managment

    public void FillTutorialSteps()
    {
        // Runs once, from Start. Calling it again would throw ArgumentException because the keys 0
        // to 6 are already in the dictionary.
        for (int a = 0; a < numberOfStepsTutorial0; a++)
        {
            Tutorial0Steps.Add(a, "T0Step"+a);
        }
    }

    #endregion

    #region Tutorial 0 Main Battle

    /// <summary>
    /// Points a drag hand from the MER_Wolf card in the local hand to LocalField and shows the
    /// normal message, then queues the opponent's move.
    /// </summary>
    public void T0Step0()
    {
        ControllerTut.ShowDragHandFromObjects(E_Row.LOCAL_HAND,"MER_Wolf", "LocalField", -10, 10, 0f, 0f,false, E_Row.NONE, E_TutorialHandStyle.NONE, 2f,0f);
        ControllerTut.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, ControllerTut.normalMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
        T0Step0_IA();
    }
    /// <summary>
    /// Queues one opponent move whose card ID is "RANDOM"; steps 1 to 4 queue this same move.
    /// </summary>
    void T0Step0_IA()
    {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "RANDOM";
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }
    public void T0Step1()
    {
        T0Step1_IA();

    }
    void T0Step1_IA()
    {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "RANDOM";
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }
    public void T0Step2()
    {
        T0Step2_IA();
    }

    public void T0Step2_IA()
    {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "RANDOM";
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }

    public void T0Step3()
    {
        T0Step3_IA();
    }

    public void T0Step3_IA()
    {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "RANDOM";
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }
    public void T0Step4()
    {
        T0Step4_IA();
    }
    public void T0Step4_IA()
    {
        TutorialStep ts = new TutorialStep();
        ts.cardToPlayID = "RANDOM";
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }
    public void T0Step5()
    {
        T0Step5_IA();
    }
    /// <summary>
    /// The only step here that queues a pass for the opponent rather than a card.
    /// </summary>
    public void T0Step5_IA()
    {
        TutorialStep ts = new TutorialStep();
        ts.isPassBoutInstruction = true;
        clientGame.GetTutorialController().AddTutorialStep(ts);
    }
    /// <summary>
    /// The last mapped step queues no opponent move; it only sets the local pass-bout flag.
    /// </summary>
    public void T0Step6()
    {
        ControllerTut.SetPassBoutLocal(true);
    }
    #endregion
}
