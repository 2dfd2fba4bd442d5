/*
 * Runs a chain of three steps. First a PowerSkillArea built from the configured rows and type
 * filter is executed. Once it completes, dead cards are removed, and after a one-second
 * animation-scaled delay the caster's field row is sorted. The sort then calls SpawnCard, which
 * summons a card whose HP is set to the area skill's total damage dealt times
 * _amountPowerOverkill. Both sub-skills are queued in skillstoApply in the order they run and
 * dequeued in that order when the spawn completes. tmpTrigger keeps the spawn's trigger for the
 * final callback, which fires once and is then cleared.
 */
using System;
using welvalin.database;
using welvalin.core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using obsaren.game;
using welvalin.util;

[System.Serializable]
public class OverkillSkill : BaseSkill
{
    /// <summary>
    /// The factor that turns total area damage into the spawned card's HP.
    /// </summary>
    [SerializeField]
    private float _amountPowerOverkill;
    private PowerSkillArea _powerSkill;
    private SpawnCardSkill _spawnSkill;
    private CardController _newCardCreated;
    private E_SkillTriggerType tmpTrigger;
    [SerializeField]
    protected List<string> _affectedRowsStr = new List<string>();
    [SerializeField]
    protected string _onlyAffectsAtTypeStr = string.Empty;

    [SerializeField]
    protected string _fromStr = string.Empty;
    [SerializeField]
    protected string _ofTypeStr = string.Empty;

    /// <summary>
    /// Holds the area skill and then the spawn skill of the current run; OnCompleteTriggerSpawnCard
    /// expects exactly that order.
    /// </summary>
    private Queue<BaseSkill> skillstoApply = new Queue<BaseSkill>();

    public OverkillSkill(string skilltype, string triggertype,
        float amountPowerOverkill,
        string onlyAffectsAtType,
    string skillFXPrefabName,
        string from,
        string ofTypeStr,
    List<string> affectedRows)
        : base(skilltype,
        triggertype,
    skillFXPrefabName)
    {
        _amountPowerOverkill = amountPowerOverkill;
        _onlyAffectsAtTypeStr = onlyAffectsAtType;
        _affectedRowsStr = affectedRows;
        _fromStr = from;
        _ofTypeStr = ofTypeStr;

    }
    public OverkillSkill()
    {
    }

    public OverkillSkill(OverkillSkill sk)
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
        _amountPowerOverkill = sk._amountPowerOverkill;
        _affectedRowsStr = sk._affectedRowsStr;
        _onlyAffectsAtTypeStr = sk._onlyAffectsAtTypeStr;
        _ofTypeStr = sk._ofTypeStr;
        _fromStr = sk._fromStr;
    }

    public override BaseSkill Clone()
    {
        return new OverkillSkill(this);
    }

    public override void PlaySkillFX(string skillFXName)
    {
    }
    public override bool Execute(CardController cardInprocess,
        Action<E_SkillTriggerType> oncompleteend,VirtualBoard simulationBoard=null)
    {
        base.Execute(cardInprocess, oncompleteend, simulationBoard);
        // The area skill's type filter is _onlyAffectsAtTypeStr, and its subtype is NONE.
        _powerSkill = new PowerSkillArea(E_SkillType.POWER_AREA.ToString(),
        E_SkillTriggerType.BATTLECRY.ToString(),
        _skillFXPrefabName,
        true,
        0,
        0,
        0,
        _onlyAffectsAtTypeStr,
        E_CardSubType.NONE.ToString(),
        _affectedRowsStr);
        skillstoApply.Enqueue(_powerSkill);
        // Only the area skill's result is returned; the rest of the chain runs from its completion
        // callback.
        if (!_powerSkill.Execute(cardInprocess,OnCompleteTriggerPowerArea,simulationBoard))
        {
            return false;
        }
        return true;
    }
    private void OnCompleteTriggerPowerArea(E_SkillTriggerType trigger)
    {
        // On a simulation board nothing is removed, sorted or summoned on the table: the skill
        // completes at once.
        if (_simulationBoard != null)
        {
            OnCompleteTriggerCallback();
            return;
        }

        BoardController.instance.DeleteAllDeadCardsFromField();

        // The instance is passed as the timer context, and the lambda casts it back instead of
        // capturing this.
        Core.instance.timer.StartTimer(1f* AppLauncher.instance.TimeMultiplierForAnimations, this, (cacheAction) =>
        {
            (cacheAction.context as OverkillSkill).SortRow();
        });
    }

    private void SortRow()
    {
        // The user's cards sort their field row and the rival's theirs.
        E_Row rowAffected = (_cardInProcess.who == E_CardWho.LOCAL) ? E_Row.LOCAL_FIELD : E_Row.RIVAL_FIELD;


        // SpawnCard is the sort's completion callback, so summoning waits for the row animation.
        LogicController.ForceSortRowAnimated(rowAffected, SpawnCard);
    }
    private void SpawnCard()
    {

        // Unlike the clone skills, the card spawned is the caster's own id, taken from the
        // _fromStr container.
        _spawnSkill = new SpawnCardSkill(E_SkillType.SPAWN_CARD.ToString(),
        E_SkillTriggerType.BATTLECRY.ToString(),
        _skillFXPrefabName,
        1,
        _fromStr,
        _cardInProcess.GetId(),
        _ofTypeStr,
        _affectedRowsStr);
        skillstoApply.Enqueue(_spawnSkill);
        // Reached only when _simulationBoard was null at the power step, so this spawn runs on the
        // real board.
        _spawnSkill.Execute(_cardInProcess, OnCompleteTriggerSpawnCard,_simulationBoard);
    }

    private void OnCompleteTriggerSpawnCard(E_SkillTriggerType trigger)
    {
        tmpTrigger = trigger;
        // The order must match the enqueue order in Execute and SpawnCard: area skill first, then
        // spawn skill.
        _powerSkill = (PowerSkillArea)skillstoApply.Dequeue();
        _spawnSkill = (SpawnCardSkill)skillstoApply.Dequeue();

        _newCardCreated = _spawnSkill.GetCardSpawnned();
        // If nothing was summoned, no HP is set and the completion callback is called at once.
        if (_newCardCreated != null)
        {
            // The HP is truncated toward zero; for example, 7 total damage times 1.5 is 10.5,
            // which becomes 10 HP. The callback only fires once SetHP completes.
            _newCardCreated.SetHP(OnCompleteTriggerCallback,
                (int)(_powerSkill.GetTotalDamageDealt() * _amountPowerOverkill),string.Empty);

        }
        else
        {
            OnCompleteTriggerCallback();
        }

    }


    /// <summary>
    /// Reports the trigger kept by the spawn step and clears the callback, so the caller hears
    /// once.
    /// </summary>
    private void OnCompleteTriggerCallback()
    {
        if (onCompleteSkillActions != null)
            onCompleteSkillActions(tmpTrigger);
        onCompleteSkillActions = null;
    }
}
