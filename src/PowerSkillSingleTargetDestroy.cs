/*
 * Single-target destroy skill that works on CardData rather than on controllers.
 * CalculateSkillData must run first, or SetResults be called, because Execute only reads
 * _resultsFromSkill. With no results, Execute reports done at once with a null Instruction;
 * otherwise it hides all targets and calls PlaySkillFX, which is empty here. OnCardTargetTouched
 * narrows the results to the touched card. ApplySkillAI marks the first result's card as killed on
 * the simulation board, and ApplySkillEfect clears the state and fires onSkillDone once.
 */
using System;
using welvalin.database;
using welvalin.core;
using System.Collections.Generic;
using UnityEngine;
using obsaren.game;

[System.Serializable]
public class PowerSkillSingleTargetDestroy : Skill, ITargeteable
{
    [SerializeField]
    protected CardData currentCard;

    public PowerSkillSingleTargetDestroy(E_SkillTriggerType triggertype,
        string skillFXPrefabName,
        List<E_Row> affectedRows)
        : base(triggertype,
        skillFXPrefabName)
    {
        // The rows are copied one by one into the list each instance gets from its field
        // initializer, so the caller's list is not shared.
        for (int i = 0; i < affectedRows.Count; i++)
        {
            _affectedRows.Add(affectedRows[i]);
        }

    }

    public PowerSkillSingleTargetDestroy()
    {
    }

    public PowerSkillSingleTargetDestroy(PowerSkillSingleTargetDestroy sk)
    {
        _id = sk._id;
        _skillFXPrefabName = sk._skillFXPrefabName;
        _skillTriggerType = sk._skillTriggerType;
        _skillRequirements = sk._skillRequirements;
        // This constructor copies the target and result lists but shares _affectedRows and
        // _skillRequirements with the source.
        _cardsTargets = new List<CardData>(sk._cardsTargets);
        _simulationBoard = sk._simulationBoard;
        _cardBeingProcessed = sk._cardBeingProcessed;
        _resultsFromSkill = new List<ResultsSkill>(sk._resultsFromSkill);
        _affectedRows = sk._affectedRows;
        currentCard = sk.currentCard;
    }


    public bool IsTargeteable()
    {
        return true;
    }

    public override Skill Clone()
    {
        return new PowerSkillSingleTargetDestroy(this);
    }

    public void SetResults(List<ResultsSkill> results)
    {
        _resultsFromSkill.Clear();
        // The given list is copied, so later changes to the argument do not reach the skill.
        _resultsFromSkill = new List<ResultsSkill>(results);
    }

    public override List<ResultsSkill> CalculateSkillData(CardData cardInprocess)
    {
        List<CardData> targets = new List<CardData>();
        _cardsTargets.Clear();
        _cardsTargets = new List<CardData>();

        targets = LogicController.GetPossibleTargetsDataForSkill(_affectedRows, cardInprocess.who);

        // Every card in the affected rows other than the caster becomes a candidate, matched by
        // uniqueId.
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i].uniqueId != cardInprocess.uniqueId)
            {
                _cardsTargets.Add(targets[i]);
            }
        }

        if (_cardsTargets.Count == 0)
        {
            LogGenerator.Log("POWER SKILL SINGLE TARGET TO DESTROY no targets at all, just return");
            _resultsFromSkill.Clear();
            // This returns the skill's own list, not a copy; whoever holds it sees every later
            // Clear or RemoveAll.
            return _resultsFromSkill;
        }

        _resultsFromSkill.Clear();
        // Each candidate gets one result that names only its target and carries fixed randValue,
        // power and attribute values. With the caster and three other cards in the rows, three
        // results are made.
        for (int i = 0; i < _cardsTargets.Count; i++)
        {
            ResultsSkill results = new ResultsSkill();
            results.target = _cardsTargets[i];
            results.randValue = -1;
            results.power = -9999;
            results.attribute = E_AttributeType.NONE;
            _resultsFromSkill.Add(results);
        }
        // After this the results list is the only record of the candidates.
        _cardsTargets.Clear();
        return _resultsFromSkill;
    }

    public override void Execute(CardData cardInprocess, Action<E_SkillTriggerType,Instruction> oncompleteend)
    {
        base.Execute(cardInprocess, oncompleteend);

        // The results come from an earlier CalculateSkillData or SetResults call; this method does
        // not compute them.
        if (_resultsFromSkill.Count == 0)
        {
            if (onSkillDone != null)
                onSkillDone(_skillTriggerType,null);
            onSkillDone = null;
            return;
        }

        LogicController.HideAllTargets();

        PlaySkillFX(_skillFXPrefabName);
    }

    /// <summary>
    /// It only records the arguments through the base class and reports true; no results are used.
    /// </summary>
    public override bool ExecuteAI(CardData cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard)
    {
        base.ExecuteAI(cardInprocess, oncompleteend, simulationBoard);
        return true;
    }


    public override void PlaySkillFX(string skillFXName)
    {

    }

    private void OnCardTargetTouched(CardData card)
    {
        LogGenerator.Log("POWER SKILL SINGLE TARGET we touched on card " + card.id);
        // Keeps only entries whose target has the touched card's uniqueId; from three results with
        // ids 4, 7 and 9, a touch on 7 leaves one entry.
        _resultsFromSkill.RemoveAll(item => item.target.uniqueId != card.uniqueId);
        LogicController.HideAllTargets();
        PlaySkillFX(_skillFXPrefabName);
    }



    private void ApplySkillAI()
    {
        // Uses the first result and throws on an empty list; after a touch narrows the results,
        // this is the touched card.
        _simulationBoard.GetCardUI(_resultsFromSkill[0].target.uniqueId).SimulateKill();
    }



    private void ApplySkillEfect()
    {
        LogGenerator.Log("POWER SKILL SINGLE TARGET, ApplySkillEffect ");
        LogicController.HideAllTargets();

        _cardsTargets.Clear();
        // The processed card is dropped before the callback, which is cleared after one call.
        _cardBeingProcessed = null;
        if (onSkillDone != null)
            onSkillDone(_skillTriggerType,null);
        onSkillDone = null;

    }



}
