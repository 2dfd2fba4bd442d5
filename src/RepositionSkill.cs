/*
 * Holds a destination row and a list of affected rows, both parsed from names, for abstract
 * reposition skills. Execute only works out convertedToRow, the destination as seen from the
 * caster's side. For a rival caster, the local and rival variants of field and hand swap.
 */
using welvalin.util;
using System;
using System.Collections.Generic;
using UnityEngine;
using obsaren.game;

[System.Serializable]
public abstract class RepositionSkill : BaseSkill
{
    [SerializeField]
    protected E_Row _toRow;
    [SerializeField]
    protected string _toRowStr = string.Empty;
    [SerializeField]
    protected List<string> _affectedRowsStr = new List<string>();
    [SerializeField]
    protected List<E_Row> _affectedRows = new List<E_Row>();

    [SerializeField]
    protected E_Row convertedToRow = E_Row.LOCAL_FIELD;

    /// <summary>
    /// Both row names go through Enum.Parse, which throws on null or an unknown name. Parsed rows
    /// are appended to the list made by the field initializer, and the given string list is stored,
    /// not copied.
    /// </summary>
    public RepositionSkill(string skilltype, string triggertype, string skillFXPrefabName, string toRow, List<string> affectedRows) : base(skilltype, triggertype, skillFXPrefabName)
    {
        _toRowStr = toRow;
        _toRow = (E_Row)System.Enum.Parse(typeof(E_Row), _toRowStr);
        _affectedRowsStr = affectedRows;
        for (int i = 0; i < _affectedRowsStr.Count; i++)
        {
            _affectedRows.Add((E_Row)System.Enum.Parse(typeof(E_Row), _affectedRowsStr[i]));
        }

        convertedToRow = E_Row.LOCAL_FIELD;
    }

    public RepositionSkill() { }

    /// <summary>
    /// The affected-row lists are shared with the source; only the target list is a new List.
    /// </summary>
    public RepositionSkill(RepositionSkill sk)
    {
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
        this._affectedRowsStr = sk._affectedRowsStr;
        this._affectedRows = sk._affectedRows;
        this._toRowStr = sk._toRowStr;
        this._toRow = sk._toRow;
        this.convertedToRow = sk.convertedToRow;
    }

    public E_Row GetToRow()
    {
        return _toRow;
    }

    /// <summary>
    /// Returns the live list, so a caller's changes alter this skill and any clone sharing it.
    /// </summary>
    public List<E_Row> GetAffectedRows()
    {
        return _affectedRows;
    }

    public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        base.Execute(cardInprocess, oncompleteend, simulationBoard);

        // For example, a rival casting a skill whose _toRow is LOCAL_HAND gets RIVAL_HAND. Any
        // other row, or a local caster, keeps _toRow. Returns true without moving any card.
        convertedToRow = _toRow;
        if (cardInprocess.who == E_CardWho.RIVAL)
        {
            if (_toRow == E_Row.LOCAL_FIELD)
            {
                convertedToRow = E_Row.RIVAL_FIELD;
            }
            else if (_toRow == E_Row.RIVAL_FIELD)
            {
                convertedToRow = E_Row.LOCAL_FIELD;
            }
            else if (_toRow == E_Row.LOCAL_HAND)
            {
                convertedToRow = E_Row.RIVAL_HAND;
            }
            else if (_toRow == E_Row.RIVAL_HAND)
            {
                convertedToRow = E_Row.LOCAL_HAND;
            }
        }

        return true;
    }

}
