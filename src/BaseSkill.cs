/*
 * Root of the skill hierarchy. It holds the skill type, trigger type, FX name, id and target list,
 * plus per-run state. Execute stores the caster, the optional simulation board and the completion
 * callback. Subclasses call it first, then pick targets, play FX and finally invoke the callback
 * with the trigger type.
 */
using System;
using System.Collections.Generic;
using welvalin.util;
using obsaren.game;
using UnityEngine;
using DG.Tweening;
using welvalin;

[Serializable]
public abstract class BaseSkill {

	/// <summary>
	/// Set on each Execute; subclasses invoke it once and then null it.
	/// </summary>
	protected Action<E_SkillTriggerType> onCompleteSkillActions;

	[SerializeField] protected E_SkillTriggerType _skillTriggerType;
	[SerializeField] protected E_SkillType _skillType;

	//internal usage
	[SerializeField]protected VirtualBoard _simulationBoard;
	/// <summary>
	/// True only when Execute received a non-null simulation board.
	/// </summary>
	[SerializeField] protected bool _isSimulation;
	[SerializeField] protected CardController _cardInProcess;
	[SerializeField] protected int _id;

	[SerializeField] protected string _skillTriggerTypeStr = string.Empty;
	[SerializeField] protected string _skillTypeStr = string.Empty;
	/// <summary>
	/// Target list; copy constructors give each copy its own list.
	/// </summary>
	[SerializeField] protected List<CardController> _cardsTargets = new List<CardController>();

	[SerializeField] protected string _skillFXPrefabName = string.Empty;

	public BaseSkill() {
	}

	public BaseSkill( BaseSkill sk ) {
		// Copies keep the source id, so a clone and its original share one id.
		this._id = sk._id ;
		this._skillFXPrefabName = sk._skillFXPrefabName;
		this._skillTypeStr = sk._skillTypeStr;
		this._skillType = sk._skillType;
		this._skillTriggerTypeStr = sk._skillTriggerTypeStr;
		this._skillTriggerType = sk._skillTriggerType;
		this._cardsTargets = (sk._cardsTargets == null) ? null : new List<CardController>(sk._cardsTargets);
		this._simulationBoard = sk._simulationBoard;
		this._isSimulation = sk._isSimulation;
		this._cardInProcess = sk._cardInProcess;
	}

	public BaseSkill(string skilltype, string triggertype, string skillFXPrefabName) {
		// Each skill built from strings gets a fresh id.
		_id = IdGenerator.GetNewId();
		_skillFXPrefabName = skillFXPrefabName;
		_skillTypeStr = skilltype;
		// Throws if the type or trigger name is not an enum member.
		_skillType = (E_SkillType)Enum.Parse(typeof(E_SkillType), _skillTypeStr);
		_skillTriggerTypeStr = triggertype;
		_skillTriggerType = (E_SkillTriggerType)Enum.Parse(typeof(E_SkillTriggerType), _skillTriggerTypeStr);
	}

	public int id {
		get {
			return _id;
		}
	}

	#region Targets
	public List<CardController> GetTarget() {
		return _cardsTargets;
	}

	public void ClearTargets() {
		this._cardsTargets.Clear ();
	}

	public void SetTarget(CardController card) {
		this._cardsTargets.Add (card);
	}

	public void SetTargetsList(List<CardController> cards) {
		// Stores the caller's list itself, so later Clear calls on the skill also empty that list.
		this._cardsTargets = cards;
	}
	#endregion

	#region IndependentActionsMethods
	public E_SkillType GetSkillType() {
		return this._skillType;
	}
	public E_SkillTriggerType GetSkillTriggerType() {
		return this._skillTriggerType;
	}
	#endregion

	public virtual BaseSkill Clone() {
		// Returns null here; concrete skills override this to return a copy of themselves.
		return null;
	}

	public virtual bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null) {
		_isSimulation = (simulationBoard == null) ? false : true;
		_cardInProcess = cardInprocess;
		_simulationBoard = simulationBoard;
		onCompleteSkillActions = oncompleteend;
		return true;
	}

	public abstract void PlaySkillFX (string skillFXName);

	override public string ToString() {
		// The hash code tells apart clones that share the same id.
		return this.GetType().Name + " ID " + _id +" hashcode= "+ GetHashCode();
	}
}
