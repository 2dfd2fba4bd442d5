/*
 * Copies one randomly chosen card from the configured rows, excluding the casting card and dead
 * cards, by building a one-off SpawnCardSkill that is given the chosen card's id, the subtype name
 * and the row names. The spawn skill is not stored, so its only link back is
 * OnCompleteTriggerSpawnCard, which forwards the trigger to onCompleteSkillActions once and then
 * clears it. When no card qualifies, the callback gets this skill's own trigger type at once and
 * Execute returns false.
 */
using System;
using welvalin.database;
using welvalin.core;
using System.Collections.Generic;
using UnityEngine;
using obsaren.game;
using welvalin.util;

[System.Serializable]
public class CloneRandomCardSkill : BaseSkill
{
    [SerializeField]
    protected E_CardSubType _ofType;
    [SerializeField]
    protected string _ofTypeStr = string.Empty;
    [SerializeField]
    protected List<string> _affectedRowsStr = new List<string>();
    [SerializeField]
    protected List<E_Row> _affectedRows = new List<E_Row>();

    public CloneRandomCardSkill(string triggertype,
        string skillFXPrefabName,
        string ofTypeStr,
        List<string> affectedRows)
        : base(E_SkillType.CLONE_RANDOM.ToString(),
        triggertype,
        skillFXPrefabName)
    {
        // The caller's list is kept as is, not copied, so later changes to it show up in
        // _affectedRowsStr but not in the parsed _affectedRows.
        _affectedRowsStr = affectedRows;
        for (int i = 0; i < _affectedRowsStr.Count; i++)
        {
            // Enum.Parse is case-sensitive here and throws on a name that is not an E_Row member,
            // so one bad row name makes the whole constructor fail.
            _affectedRows.Add((E_Row)Enum.Parse(typeof(E_Row), _affectedRowsStr[i]));
        }
        _ofTypeStr = ofTypeStr;
        // A null or unknown subtype name throws in the same way.
        _ofType = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), _ofTypeStr);
    }
    public CloneRandomCardSkill()
    {
    }

    /// <summary>
    /// Copy constructor shares the list fields with the source, except the target list, which it
    /// copies.
    /// </summary>
    public CloneRandomCardSkill(CloneRandomCardSkill sk)
    {
        _id = sk._id;
        _skillFXPrefabName = sk._skillFXPrefabName;
        _skillTypeStr = sk._skillTypeStr;
        _skillType = sk._skillType;
        _skillTriggerTypeStr = sk._skillTriggerTypeStr;
        _skillTriggerType = sk._skillTriggerType;
        _cardsTargets = (sk._cardsTargets == null) ? null : new List<CardController>(sk._cardsTargets);
        _simulationBoard = sk._simulationBoard;
        _isSimulation = sk._isSimulation;
        _cardInProcess = sk._cardInProcess;
        _affectedRowsStr = sk._affectedRowsStr;
        _affectedRows = sk._affectedRows;
        _ofType = sk._ofType;
        _ofTypeStr = sk._ofTypeStr;
    }

    public List<E_Row> GetAffectedRows()
    {
        return _affectedRows;
    }

    public override BaseSkill Clone()
    {
        return new CloneRandomCardSkill(this);
    }

    public override void PlaySkillFX(string skillFXName)
    {
    }
    public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        base.Execute(cardInprocess, oncompleteend, simulationBoard);
        // The target list is rebuilt on every Execute, so entries from an earlier run never count.
        _cardsTargets.Clear();
        List<CardController> targets = new List<CardController>();
        targets = LogicController.GetPossibleTargetsForSkill(_affectedRows, cardInprocess.who);
        LogicController.RemoveDeadTargets(targets);

        for (int i = 0; i < targets.Count; i++)
        {
            // Cards are compared by uniqueId, so a second copy of the same card type is still a
            // valid source; only the caster itself is skipped.
            if (targets[i].uniqueId != cardInprocess.uniqueId)
            {
                _cardsTargets.Add(targets[i]);
            }
        }
        if (_cardsTargets.Count == 0)
        {
            if (onCompleteSkillActions != null)
                onCompleteSkillActions(_skillTriggerType);
            onCompleteSkillActions = null;
            return false;
        }

        // The value GetRandomNum returns for the range 0 to Count is used directly as an index
        // into the filtered list; with three candidates it picks one of _cardsTargets[0..2].
        CardController target = _cardsTargets[BoardController.instance.GetRandomNum(0, _cardsTargets.Count)];
        SpawnCardSkill sk = new SpawnCardSkill(E_SkillType.NONE.ToString(),
        E_SkillTriggerType.BATTLECRY.ToString(),
        _skillFXPrefabName,
        1,
        E_CardContainer.VOID.ToString(),
        target.GetId(),
        _ofTypeStr,
        _affectedRowsStr);

        // The spawn skill's success decides the result; completion still arrives later through
        // OnCompleteTriggerSpawnCard.
        if (sk.Execute(_cardInProcess, OnCompleteTriggerSpawnCard,simulationBoard))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Clearing after the call means a second completion from the spawn skill reaches nobody.
    /// </summary>
    private void OnCompleteTriggerSpawnCard(E_SkillTriggerType trigger)
    {
        if (onCompleteSkillActions != null)
            onCompleteSkillActions(trigger);
        onCompleteSkillActions = null;
    }  
}
