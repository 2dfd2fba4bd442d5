/*
 * Holds one tutorial step as public fields; cardToTargetID starts empty, while the other strings
 * start null.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialStep
{
    public bool isHeroPlayInstruction;
    public bool isPassBoutInstruction;
    public List<string> TutorialStepText = new List<string>();
    public string cardToPlayID;
    public string cardToTargetID = string.Empty;
    public int positionToBePlayed;
    public bool targetAvoidSpawn;
}
