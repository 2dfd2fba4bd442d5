/*
 * Grants an attribute to exactly one card. Execute first records the caster, board and callback
 * through the base class. It then takes a preset target if one was set, or else gathers living
 * cards on the affected rows other than the caster. A local caster highlights these cards and
 * waits for a touch. A rival caster picks one at random. Simulation or fast mode applies the
 * effect at once. Otherwise a projectile FX plays and then ApplySkillEfect runs. ApplySkillEfect
 * adds the attribute, hides the highlights, clears all per-run state and fires the completion
 * callback.
 */
using System;
using System.Collections.Generic;
using welvalin.core;
using obsaren.game;
using UnityEngine;
using welvalin.util;
using DG.Tweening;
using welvalin;
using obsaren.utils;

[Serializable]
public class AttributeSkillSingleTarget: AttributeSkill, ITargeteable{

	[SerializeField] private CardController _cardToAddAttribute;

	public AttributeSkillSingleTarget(string skilltype, string triggertype, string skillFXPrefabName, string attribute, bool targeteable, List<string> affectedRows)
		:base(skilltype,triggertype, skillFXPrefabName, attribute,affectedRows){
	}

	public AttributeSkillSingleTarget() {
	}

	public AttributeSkillSingleTarget(AttributeSkillSingleTarget sk) {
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
		this._attributeStr = sk._attributeStr ;
		this._attribute = sk._attribute;
		this._affectedRowsStr = sk._affectedRowsStr;
		this._affectedRows = sk._affectedRows;
		// Copies the chosen target reference; the row lists stay shared as in the base copy.
		this._cardToAddAttribute = sk._cardToAddAttribute;
	}

	public bool IsTargeteable ( )
	{
		// Always true, so callers treat every instance as needing a chosen target.
		return true;
	}

	public override BaseSkill Clone (){
		return new AttributeSkillSingleTarget(this);
	}

	public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null) {
		base.Execute(cardInprocess,oncompleteend, simulationBoard);
		if (_cardsTargets.Count > 0) {
			// A target set beforehand through SetTarget or SetTargetsList takes priority; only the
			// first entry is used.
			_cardToAddAttribute = _cardsTargets [0];
		}
		LogGenerator.Log("ATTRIBUTE SKILL SINGLE TARGET= "+ cardInprocess.GetId()+ " In Row :" + cardInprocess.GetRow() + " At Pos: " + cardInprocess.GetPositionID());
		if(_cardToAddAttribute == null) {
			List<CardController> cards = new List<CardController>();
			if(_affectedRows.Contains( E_Row.RIVAL_FIELD )) {
				cards.AddRange(LogicController.GetCardsOnRivalField(cardInprocess.who,true));
			}
			if( _affectedRows.Contains (E_Row.LOCAL_FIELD)) {
				cards.AddRange(LogicController.GetCardsOnLocalField(cardInprocess.who,true));
			}
			LogicController.RemoveDeadTargets (cards);
			for (int i = 0; i < cards.Count; i++) {
				// The caster is never offered as its own target.
				if (cards [i] != cardInprocess) {
					// Only non-rival casters get highlights, because a rival's target is picked at
					// random further down.
					if (cardInprocess.who != E_CardWho.RIVAL) {
						cards [i].ShowAsPossibleTarget(OnCardTargetTouched);
					}
					_cardsTargets.Add (cards [i]);
				}
			}
		}
		//no cards to target or null
		if (_cardsTargets.Count == 0 || _cardsTargets == null || _cardToAddAttribute == cardInprocess){
			if (onCompleteSkillActions != null) {
				onCompleteSkillActions (_skillTriggerType);
			}
			onCompleteSkillActions = null;
			// A position of -1 and E_Row.NONE report to the board that no card was targeted.
			BoardController.instance.SetClientTargetedCardFromSkill (GetSkillType(),_id, -1, E_Row.NONE);
			return false;
		} else if (_cardToAddAttribute != null) {
			if (_isSimulation || Singleton<AppLauncher>.instance.FastModeGameplay) {
				ApplySkillEfect ();
			} else{
				
				PlaySkillFX (_skillFXPrefabName);
			}
		} else if(cardInprocess.who == E_CardWho.RIVAL) {
			if (_cardsTargets.Count > 0) {
				// Picks one gathered card at random for the rival.
				CardController target = _cardsTargets[BoardController.instance.GetRandomNum(0,_cardsTargets.Count)];
				_cardToAddAttribute = target;
				PlaySkillFX (_skillFXPrefabName);
			}
		}
		// Also returns true while a local player is still choosing; completion then arrives later
		// through the callback.
		return true;
	}

	private void OnCardTargetTouched(CardController card) {
		_cardToAddAttribute = card;
		LogGenerator.Log("ATTRIBUTE SKILL SINGLE TARGET= "+ _cardToAddAttribute.GetId());
		for (int i = 0; i < _cardsTargets.Count; i++) {
			_cardsTargets [i].HideAsPossibleTarget ();
		}
		// The turn timer stops once the player has picked a target.
		BoardController.instance.StopTurnTimer();
		BoardController.instance.SetClientTargetedCardFromSkill (GetSkillType(),_id, card.GetPositionID(),card.GetRow());
		PlaySkillFX (_skillFXPrefabName);
	}

	public override void PlaySkillFX (string skillFXName)
	{
		// ApplySkillEfect is the completion action of the projectile, so the attribute lands when
		// the FX ends.
		GameFXController.Instance.SendProjectileFX (skillFXName, _cardInProcess, _cardToAddAttribute, 1f,ApplySkillEfect);
	}

	private void ApplySkillEfect() {
		
		if (_isSimulation) {
			// In simulation the attribute goes to the board's card with the same uniqueId, leaving
			// the live card untouched.
			_simulationBoard.GetCardUI(_cardToAddAttribute.uniqueId).AddAttribute (_attribute,false);
		} else {
			_cardToAddAttribute.AddAttribute (_attribute,true);
		}
		for (int i = 0; i < _cardsTargets.Count; i++) {
			if(_cardsTargets[i] != null) {
				_cardsTargets [i].HideAsPossibleTarget ();
			}
		}
		_cardsTargets.Clear ();
		// Reset, so the next Execute gathers targets again instead of reusing this one.
		_cardToAddAttribute = null;
		if (onCompleteSkillActions != null) {
			onCompleteSkillActions (_skillTriggerType);
		}
		// Nulled after firing, so the callback runs at most once per Execute.
		onCompleteSkillActions = null;
	}
}
