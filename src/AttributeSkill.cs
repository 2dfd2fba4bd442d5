/*
 * Base for skills that grant one attribute to cards on chosen rows. The string constructor parses
 * the attribute name and row names into enums once, and the copy constructor carries both the
 * names and the parsed values, so subclasses can pick targets and apply the attribute without
 * parsing again.
 */
using System;
using System.Collections.Generic;
using welvalin;
using welvalin.core;
using obsaren.game;
using UnityEngine;
using DG.Tweening;
using welvalin.util;
using obsaren.utils;

[Serializable]
public abstract class AttributeSkill: BaseSkill {

	[SerializeField] protected E_AttributeType _attribute;

	[SerializeField] protected string _attributeStr = string.Empty;

	//these are affected rows
	[SerializeField] protected List<string> _affectedRowsStr = new List<string>();
	[SerializeField] protected List<E_Row> _affectedRows = new List<E_Row>();

	public AttributeSkill() {
	}

	public AttributeSkill(string skilltype, string triggertype, string skillFXPrefabName, string attribute,List<string> affectedRows) : base(skilltype,triggertype, skillFXPrefabName) {
		_attributeStr = attribute;
		// Enum.Parse is case-sensitive and throws if the name is not a member of E_AttributeType;
		// the same holds for each row name below.
		_attribute = (E_AttributeType) Enum.Parse(typeof(E_AttributeType), _attributeStr);
		_affectedRowsStr = affectedRows;
		for(int i = 0; i < _affectedRowsStr.Count; i++) {
			_affectedRows.Add((E_Row)Enum.Parse(typeof(E_Row),_affectedRowsStr[i]));
		}

	}

	/// <summary>
	/// The copy gets its own target list, so clearing targets on a clone leaves the original's.
	/// </summary>
	public AttributeSkill(AttributeSkill sk) {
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
		// The row lists are assigned by reference, so a copy and its source share them.
		this._affectedRowsStr = sk._affectedRowsStr;
		this._affectedRows = sk._affectedRows;
	}

	/// <summary>
	/// Returns the live list, not a copy.
	/// </summary>
	public List<E_Row> GetAffectedRows() {
		return _affectedRows;
	}

	public E_AttributeType GetAttribute() {
		return _attribute;
	}

}
