using System;
using System.Collections.Generic;
using welvalin.util;
using obsaren.game;
using UnityEngine;
using DG.Tweening;
using welvalin;
using welvalin.core;
using obsaren.utils;

[Serializable]
public class AttributeSkillArea: AttributeSkill {

	[SerializeField] protected int _numOfObjectives;

	[SerializeField] protected E_CardSubType _onlyAffectsAtType;//esto toma efecto solo si el num objectives !=0
	[SerializeField] protected E_CardSubType _avoidsType;//esto toma efecto solo si el num objectives !=0

	[SerializeField] protected string _onlyAffectsAtTypeStr = string.Empty;
	[SerializeField] protected string _avoidsTypeStr = string.Empty;



	public AttributeSkillArea(string skilltype, string triggertype, string skillFXPrefabName, string attribute,int numobjectives,string onlyAffectsAtType,string avoidType, List<string> affectedRows) : base(skilltype,triggertype, skillFXPrefabName, attribute,affectedRows) {
		this._onlyAffectsAtTypeStr = onlyAffectsAtType;
		this._avoidsTypeStr = avoidType;
		this._onlyAffectsAtType = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), this._onlyAffectsAtTypeStr);
		this._avoidsType = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), this._avoidsTypeStr);
		this._numOfObjectives = numobjectives;
	}

	public AttributeSkillArea() {
	}

	/// <summary>
	/// Shallow copy; the row lists stay shared with the source skill, _cardsTargets is copied.
	/// </summary>
	public AttributeSkillArea(AttributeSkillArea sk) {
		this._id = sk._id;
		this._skillFXPrefabName = sk._skillFXPrefabName;
		this._skillTypeStr = sk._skillTypeStr;
		this._skillType = sk._skillType;
		this._skillTriggerTypeStr = sk._skillTriggerTypeStr;
		this._skillTriggerType = sk._skillTriggerType;
		this._cardsTargets = (sk._cardsTargets == null) ? null : new List<CardController>(sk._cardsTargets);
		this._simulationBoard = sk._simulationBoard;
		this._isSimulation = sk._isSimulation;
		this._cardInProcess = sk._cardInProcess;
		this._attributeStr = sk._attributeStr;
		this._attribute = sk._attribute;
		this._affectedRowsStr = sk._affectedRowsStr;
		this._affectedRows = sk._affectedRows;
		this._numOfObjectives = sk._numOfObjectives;
		this._onlyAffectsAtTypeStr = sk._onlyAffectsAtTypeStr;
		this._onlyAffectsAtType = sk._onlyAffectsAtType;
		this._avoidsTypeStr = sk._avoidsTypeStr;
		this._avoidsType = sk._avoidsType;
	}

	public int GetNumOfObjectives() {
		return _numOfObjectives;
	}

	public E_CardSubType GetAvoidsTypeOf() {
		return _avoidsType;
	}

	public E_CardSubType GetAffectsAtType() {
		return _onlyAffectsAtType;
	}

	public override BaseSkill Clone() {
		return new AttributeSkillArea(this);
	}

	public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null) {
		LogGenerator.Log ("ATTRIBUTE SKILL AREA TARGET " + cardInprocess.GetId() + " In Row :" + cardInprocess.GetRow() + " At Pos: " + cardInprocess.GetPositionID());
		base.Execute (cardInprocess,oncompleteend, simulationBoard);
		List<CardController> cardsArea = new List<CardController>();
		//para skill AI en simulacion
		//if multiple rows...
		if (_affectedRows.Contains (E_Row.RIVAL_FIELD) && _affectedRows.Contains(E_Row.LOCAL_FIELD)) {
			cardsArea = LogicController.GetCardsListFromBothFields();
			//if both rows what would be NumOfObjectives = -1 , makes no sense 


		} else if(_affectedRows.Contains(E_Row.RIVAL_FIELD)) {
			cardsArea = LogicController.GetCardsOnRivalField(cardInprocess.who,true);
		}
		else if(_affectedRows.Contains(E_Row.LOCAL_FIELD)) {
			cardsArea = LogicController.GetCardsOnLocalField(cardInprocess.who,true); 
		}

		// Dead cards are dropped before counting, so an area holding only dead cards completes
		// with no effect.
		LogicController.RemoveDeadTargets (cardsArea);
		if (cardsArea != null && cardsArea.Count > 0) {

			if (_numOfObjectives < 0) {
				if (_numOfObjectives == -1) {
						// -1 targets every card but one random one; e.g. with 4 cards, 3 are hit.
						// With a single card nothing is hit.
						if (cardsArea.Count > 1) {
							_cardsTargets.AddRange (cardsArea);
							//one card left out of selecteable targets 
							_cardsTargets.RemoveAt (Singleton<RandomGenerator>.instance.GetRandNum (_cardsTargets.Count));
						} else {
							_cardsTargets.Clear ();
							cardsArea.Clear ();
						}
				} else if (_numOfObjectives == -2) {
					//cards on the right side
					if (_isSimulation) {
						//cuando me este enfocando en mis cartas use este.
						_cardsTargets = _simulationBoard.GetCardsOnSide (E_Side.RIGHT, cardInprocess);
					} else {
						//cuando me este enfocando en los rivales mi skill enemiga use este.
						_cardsTargets = LogicController.GetCardsOnSide (E_Side.RIGHT, cardInprocess);
					}
				}  else if (_numOfObjectives == -3) {
					//cards on the left side
					if (_isSimulation) {
						//cuando me este enfocando en mis cartas use este.
						_cardsTargets = _simulationBoard.GetCardsOnSide (E_Side.LEFT, cardInprocess);
					} else {
						//cuando me este enfocando en los rivales mi skill enemiga use este.
						_cardsTargets = LogicController.GetCardsOnSide (E_Side.LEFT, cardInprocess);
					}
				} else if(_numOfObjectives == -4) {
					// -2, -3 and -4 replace the target list with side neighbours, read from the
					// virtual board in simulation and from the live board otherwise.
					if (_isSimulation) {
						//cuando me este enfocando en mis cartas use este.
						_cardsTargets = _simulationBoard.GetCardsOnSide (E_Side.BOTH, cardInprocess);
					} else {
						//cuando me este enfocando en los rivales mi skill enemiga use este.
						_cardsTargets = LogicController.GetCardsOnSide (E_Side.BOTH, cardInprocess);
					}
				}	
			} else if (_numOfObjectives == 0) {
				_cardsTargets.AddRange (cardsArea);
			} else if (cardsArea.Count > _numOfObjectives) {
				int index = 0;
				while (index < _numOfObjectives) {
					CardController addTarget = cardsArea [Singleton<RandomGenerator>.instance.GetRandNum (cardsArea.Count)	];
					if (!_cardsTargets.Contains (addTarget)) {
						_cardsTargets.Add (addTarget);
						cardsArea.Remove (addTarget);
						index++;
					}
				}
			} else {
				_cardsTargets.AddRange (cardsArea);
			}

			// si tiene E_CardSubType avoid or affects at type only works in case targets !=0;
			if (_avoidsType != E_CardSubType.NONE) {
				for (int i = 0; i < _cardsTargets.Count; i++) {
					if (_cardsTargets [i].GetCardSubTypes ().Contains (_avoidsType)) {
						// i is stepped back after RemoveAt so the element shifted into slot i is
						// checked too.
						_cardsTargets.RemoveAt (i);
						i--;

					}
				}
			} else if(_onlyAffectsAtType != E_CardSubType.NONE) {
				for (int i = 0; i < _cardsTargets.Count; i++) {
					if (!_cardsTargets [i].GetCardSubTypes ().Contains(_onlyAffectsAtType)) {
						_cardsTargets.RemoveAt (i);
						i--;
					}
				}
			} 
		} else {
			// The callback is cleared after it runs so one execution completes only once.
			if (onCompleteSkillActions != null) {
				onCompleteSkillActions (_skillTriggerType);
			}
			onCompleteSkillActions = null;
			return false;
		}
		//no target found for skill, complete
		if (_cardsTargets == null || _cardsTargets.Count <= 0) {
			if (onCompleteSkillActions != null) {
				onCompleteSkillActions (_skillTriggerType);
			}
			onCompleteSkillActions = null;
			return false;
		}
		// Simulation and fast mode apply at once, with no FX delay.
		if (_isSimulation || Singleton<AppLauncher>.instance.FastModeGameplay) {
			ApplySkillEfect ();
		} else {  			
			PlaySkillFX (_skillFXPrefabName);
		}
		return true;
	}

	//disillusionted not use this
	public override void PlaySkillFX (string skillFXName)
	{
		List<E_Row> rows = new List<E_Row>();
		// Rows are flipped for the rival so the FX lands on the correct side of the local screen.
		if (_cardInProcess.who == E_CardWho.LOCAL) {
			if(_affectedRows.Contains( E_Row.LOCAL_FIELD )) {
				rows.Add (E_Row.LOCAL_FIELD);
			}
			if(_affectedRows.Contains( E_Row.RIVAL_FIELD )) {
				rows.Add (E_Row.RIVAL_FIELD);
			}
		} else {
			if(_affectedRows.Contains( E_Row.LOCAL_FIELD )) {
				rows.Add (E_Row.RIVAL_FIELD);
			}
			if(_affectedRows.Contains( E_Row.RIVAL_FIELD )) {
				rows.Add (E_Row.LOCAL_FIELD);
			}
		}
		if (_numOfObjectives == 0) {
			GameFXController.Instance.ShowSkillFXArea (skillFXName,rows,ApplySkillEfect);
		} else {
			for (int i = 0; i < _cardsTargets.Count; i++) {
				// Only the first projectile carries the callback, so the effect is applied once
				// for all targets, when that one lands.
				if (i == 0) {
					//Sends only to the first  but applys the skill effect for all
					GameFXController.Instance.SendProjectileFX (skillFXName, _cardInProcess, _cardsTargets [i], 1f, ApplySkillEfect);
				} else {
					GameFXController.Instance.SendProjectileFX (skillFXName, _cardInProcess, _cardsTargets [i], 1f);
				}
			}
		}
	}

	private void ApplySkillEfect() {
		for (int i = 0; i < _cardsTargets.Count; i++) {
			// In simulation the matching card on the virtual board is found by uniqueId; the live
			// card is left untouched.
			if (_isSimulation) {
				CardController c = _simulationBoard.GetCardUI(_cardsTargets[i].uniqueId);
				if (c != null) {
					c.AddAttribute (_attribute, false);
				} else {
					Debug.LogError("attribute AI cannot be added cause card was not found for uniqueID= "+_cardsTargets[i].uniqueId);
				}
			}
			else {
				LogGenerator.Log("ATTRIBUTE SKILL AREA TARGET "+ _cardsTargets[i].GetId());
				_cardsTargets [i].AddAttribute (_attribute, true);
			}
		}
		// Cleared because it would otherwise carry targets into the next run.
		_cardsTargets.Clear ();
		if (onCompleteSkillActions != null) {
			onCompleteSkillActions (_skillTriggerType);
		}
		onCompleteSkillActions = null;
	}

}
