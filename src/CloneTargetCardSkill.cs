/*
 * Copies a card from the configured rows, chosen by touch or, for rival casters, at random, by
 * building a SpawnCardSkill that receives the source's id, current HP and active attributes.
 * Execute works in two modes, chosen by whether _cardsTargets already holds entries when it is
 * called. With preset targets it copies the first non-null one at once. Otherwise it gathers the
 * candidates and highlights each one with OnCardTargetTouched as its touch handler; a rival caster
 * then picks at random, and any other caster waits for the touch.
 * BoardController.SetClientTargetedCardFromSkill reports the chosen position and row, or -1 and
 * E_Row.NONE when nothing is copied, and completion is forwarded once through
 * OnCompleteTriggerSpawnCard.
 */
using System;
using welvalin.database;
using welvalin.core;
using System.Collections.Generic;
using UnityEngine;
using obsaren.game;
using welvalin.util;

[System.Serializable]
public class CloneTargetCardSkill : BaseSkill, ITargeteable
{
    [SerializeField]
    protected E_CardSubType _ofType;
    [SerializeField]
    protected string _ofTypeStr = string.Empty;
    [SerializeField]
    protected List<string> _affectedRowsStr = new List<string>();
    [SerializeField]
    protected List<E_Row> _affectedRows = new List<E_Row>();

    public CloneTargetCardSkill(string triggertype,
    string skillFXPrefabName,
    string ofTypeStr,
    List<string> affectedRows)
    : base(E_SkillType.CLONE_SINGLE_TARGET.ToString(),
    triggertype,
    skillFXPrefabName)
    {
        // The caller's list is kept without copying; Enum.Parse throws on any name that is not an
        // E_Row member.
        _affectedRowsStr = affectedRows;
        for (int i = 0; i < _affectedRowsStr.Count; i++)
        {
            _affectedRows.Add((E_Row)Enum.Parse(typeof(E_Row), _affectedRowsStr[i]));
        }
        _ofTypeStr = ofTypeStr;
        // A null or unknown subtype name throws, so the skill cannot be built with one.
        _ofType = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), _ofTypeStr);
    }
    public CloneTargetCardSkill()
    {
    }

    /// <summary>
    /// Only the target list is copied; both row lists are shared with the source skill.
    /// </summary>
    public CloneTargetCardSkill(CloneTargetCardSkill sk)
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








    /// <summary>
    /// Always true, so this skill always reports itself as needing a target.
    /// </summary>
    public bool IsTargeteable()
    {
        return true;
    }


    public List<E_Row> GetAffectedRows()
    {
        return _affectedRows;
    }

    public override BaseSkill Clone()
    {
        return new CloneTargetCardSkill(this);
    }

    public override void PlaySkillFX(string skillFXName)
    {
    }
    public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        base.Execute(cardInprocess, oncompleteend, simulationBoard);

        bool targeted = false;
        // The mode is fixed before anything changes: any non-empty list counts as preset, even one
        // holding only nulls.
        if (_cardsTargets.Count > 0) targeted = true;
        if (!targeted)
        {
            _cardsTargets = new List<CardController>();
            List<CardController> targets = new List<CardController>();
            targets = LogicController.GetPossibleTargetsForSkill(_affectedRows,  cardInprocess.who);
            LogicController.RemoveDeadTargets(targets);

            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].uniqueId != cardInprocess.uniqueId)
                {
                    // Highlighting happens for every caster, rival ones included; the random pick
                    // below hides the highlights again after a successful spawn.
                    targets[i].ShowAsPossibleTarget(OnCardTargetTouched);
                    _cardsTargets.Add(targets[i]);
                }
            }

        }
        // Only the gathering mode can reach this with zero entries, because the preset mode needs
        // Count > 0.
        if (_cardsTargets.Count == 0)
        {
            if (onCompleteSkillActions != null)
                onCompleteSkillActions(_skillTriggerType);
            onCompleteSkillActions = null;
            BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), _id, -1, E_Row.NONE);
            return false;
        }
        // Preset mode: no candidates are highlighted, and no touch is awaited.
        if (targeted)
        {
            CardController target = null;
            for (int i = 0; i < _cardsTargets.Count; i++)
            {
                if (_cardsTargets[i] != null)
                {
                    target = _cardsTargets[i];
                    break;
                }
            }

            // A list with no non-null entry is refused, and so is the caster itself as a copy
            // source.
            if (target == null || target.uniqueId == cardInprocess.uniqueId)
            {
                if (onCompleteSkillActions != null)
                    onCompleteSkillActions(_skillTriggerType);
                onCompleteSkillActions = null;
                BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), _id, -1, E_Row.NONE);
                return false;
            }

            // The source's current HP and active attributes are passed along with its id.
            SpawnCardSkill sk = new SpawnCardSkill(E_SkillType.NONE.ToString(),
            E_SkillTriggerType.BATTLECRY.ToString(),
            _skillFXPrefabName,
            1,
            E_CardContainer.VOID.ToString(),
            target.GetId(),
            _ofTypeStr,
            target.GetHP(),
            target.GetActiveAttributes(), 
            _affectedRowsStr);
            if (sk.Execute(_cardInProcess, OnCompleteTriggerSpawnCard, simulationBoard))
            {
                // On success the highlights are removed and the list is emptied, so the next
                // Execute gathers again. On failure the list is kept, so the next call takes the
                // preset path.
                for (int i = 0; i < _cardsTargets.Count; i++)
                {
                    if (_cardsTargets[i] != null)
                    {
                        _cardsTargets[i].HideAsPossibleTarget();
                    }
                }
                _cardsTargets.Clear();
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {

            // Only rival casters pick by themselves; for other casters Execute falls through to
            // return true while the candidates stay highlighted.
            if (cardInprocess.who == E_CardWho.RIVAL)
            {
                if (_cardsTargets.Count > 0)
                {
                    // The GetRandomNum value for the range 0 to Count is used directly as an index
                    // into the candidate list.
                    CardController target = _cardsTargets[BoardController.instance.GetRandomNum(0, _cardsTargets.Count)];
                    SpawnCardSkill sk2 = new SpawnCardSkill(E_SkillType.NONE.ToString(),
                    E_SkillTriggerType.BATTLECRY.ToString(),
                    _skillFXPrefabName,
                    1,
                    E_CardContainer.VOID.ToString(),
                    target.GetId(),
                    _ofTypeStr,
                    target.GetHP(),
                    target.GetActiveAttributes(), 
                   _affectedRowsStr);
                    if (sk2.Execute(_cardInProcess, OnCompleteTriggerSpawnCard,simulationBoard))
                    {
                        for (int i = 0; i < _cardsTargets.Count; i++)
                        {
                            if (_cardsTargets[i] != null)
                            {
                                _cardsTargets[i].HideAsPossibleTarget();
                            }
                        }
                        _cardsTargets.Clear();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
        // Reached in gathering mode when no automatic pick was made; the copy happens later in
        // OnCardTargetTouched.
        return true;
    }
    /// <summary>
    /// Runs when the user touches a highlighted candidate. It removes every highlight and empties
    /// the list before spawning, so no second touch starts another copy, and it stops the turn
    /// timer. The spawn always runs with no simulation board, and the touched card's position and
    /// row are reported after the spawn has been started.
    /// </summary>
    private void OnCardTargetTouched(CardController card)
    {
        CardController target = card;

        for (int i = 0; i < _cardsTargets.Count; i++)
        {
            // Unlike the other loops, this one has no null check, so it expects the list to hold
            // only real cards.
            _cardsTargets[i].HideAsPossibleTarget();
        }
        _cardsTargets.Clear();
        BoardController.instance.StopTurnTimer();
        SpawnCardSkill sk = new SpawnCardSkill(E_SkillType.NONE.ToString(),
            E_SkillTriggerType.BATTLECRY.ToString(),
            _skillFXPrefabName,
            1,
            E_CardContainer.VOID.ToString(),
            target.GetId(),
            _ofTypeStr,
            target.GetHP(),
            target.GetActiveAttributes(),
            _affectedRowsStr);
        sk.Execute(_cardInProcess, OnCompleteTriggerSpawnCard,null);
        BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), _id, card.GetPositionID(), card.GetRow());
    }
    /// <summary>
    /// Forwards the trigger once; the callback is cleared so that later completions are dropped.
    /// </summary>
    private void OnCompleteTriggerSpawnCard(E_SkillTriggerType trigger)
    {
        if (onCompleteSkillActions != null)
            onCompleteSkillActions(trigger);
        onCompleteSkillActions = null;
    }
}
