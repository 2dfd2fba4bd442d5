/*
 * Abstract base for skills that act on CardData. It holds an id, a trigger type, a simulation
 * board, the card being processed, targets, rows, requirements and computed results, plus two
 * callbacks: onSkillDone for Execute and onCompleteSkill for ExecuteAI. The base virtual methods
 * only record their arguments; Clone and CalculateSkillData return null, so subclasses override
 * them. The copy constructor copies the target and result lists, keeping null as null, but shares
 * _affectedRows and _skillRequirements.
 */
using System;
using welvalin.database;
using welvalin.core;
using System.Collections.Generic;
using UnityEngine;
using obsaren.game;

[System.Serializable]
public abstract class Skill
{


    protected Action<E_SkillTriggerType> onCompleteSkill;
    protected Action<E_SkillTriggerType,Instruction> onSkillDone;
    [SerializeField]
    protected int _id;
    [SerializeField]
    protected E_SkillTriggerType _skillTriggerType;
    [SerializeField]
    protected VirtualBoard _simulationBoard;
    [SerializeField]
    protected CardData _cardBeingProcessed;
    public abstract void PlaySkillFX(string skillFXName);
    [SerializeField]
    protected List<CardData> _cardsTargets = new List<CardData>();
    [SerializeField]
    protected string _skillFXPrefabName = string.Empty;
    [SerializeField]
    protected List<E_Row> _affectedRows = new List<E_Row>();
    [SerializeField]
    protected SkillGameRequirements _skillRequirements = new SkillGameRequirements();
    [SerializeField]
    protected List<ResultsSkill> _resultsFromSkill = new List<ResultsSkill>();


    public Skill()
    {
    }

    public Skill(Skill sk)
    {
        _id = sk._id;
        _skillFXPrefabName = sk._skillFXPrefabName;
        _skillTriggerType = sk._skillTriggerType;
        _skillRequirements = sk._skillRequirements;
        _cardsTargets = (sk._cardsTargets == null) ? null : new List<CardData>(sk._cardsTargets);
        _simulationBoard = sk._simulationBoard;
        _cardBeingProcessed = sk._cardBeingProcessed;
        _resultsFromSkill = (sk._resultsFromSkill == null) ? null : new List<ResultsSkill>(sk._resultsFromSkill);
        _affectedRows = sk._affectedRows;
    }




    public Skill(E_SkillTriggerType triggertype,
        string skillFXPrefabName)
    {
        // Each skill built with a trigger gets a new id; copies keep their source's id, and the
        // parameterless constructor leaves it at 0.
        _id = IdGenerator.GetNewId();
        _skillFXPrefabName = skillFXPrefabName;
        _skillTriggerType = triggertype;
    }





    public int id
    {
        get { return _id; }
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<CardData> GetTarget()
    {
        return _cardsTargets;
    }
    public void ClearTargets()
    {
       _cardsTargets.Clear();
    }

    /// <summary>
    /// No duplicate check; adding the same card twice lists it twice.
    /// </summary>
    public void SetTarget(CardData card)
    {
        _cardsTargets.Add(card);
    }


    /// <summary>
    /// Stores the caller's list itself, so a later ClearTargets or SetTarget also changes the
    /// caller's list.
    /// </summary>
    public void SetTargetsList(List<CardData> cards)
    {
        _cardsTargets = cards;
    }
    public E_SkillTriggerType GetSkillTriggerType()
    {
        return _skillTriggerType;
    }

    /// <summary>
    /// Returns null unless overridden, so callers of a base Skill get no copy.
    /// </summary>
    public virtual Skill Clone()
    {
        return null;
    }

    public virtual List<ResultsSkill> CalculateSkillData(CardData cardInprocess)
    {
        _cardBeingProcessed = cardInprocess;
        return null;
    }
    public virtual void Execute(CardData cardInprocess, Action<E_SkillTriggerType,Instruction> oncompleteend)
    {
        _cardBeingProcessed = cardInprocess;
        onSkillDone = oncompleteend;
    }
    public virtual bool ExecuteAI(CardData cardInprocess, Action<E_SkillTriggerType> oncompleteend,VirtualBoard simulationBoard)
    {
        _cardBeingProcessed = cardInprocess;
        _simulationBoard = simulationBoard;
        onCompleteSkill = oncompleteend;
        return true;
    }

    /// <summary>
    /// A value type: copying a result or reading it from a list gives an independent copy of its
    /// fields.
    /// </summary>
    [System.Serializable]
    public struct ResultsSkill
    {
        public CardData target;
        public int randValue;
        public int power;
        public E_AttributeType attribute;
        public int resultHeuristic;
    }

    public override string ToString()
    {
        // Produces text such as "PowerSkillSingleTargetDestroy ID 5 hashcode= " followed by the
        // hash code, using the concatenated text as the format string.
        return string.Format(GetType()
         .Name + " ID " + _id + " hashcode= " + GetHashCode());
    }
}
