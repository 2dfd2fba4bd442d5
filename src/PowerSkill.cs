/*
 * Abstract base for power skills. It stores a destroy flag, power, max power, final power and the
 * affected rows, both as names and parsed E_Row values. The main constructor parses every row name
 * with Enum.Parse and throws on an unknown one. The copy constructor shares both row lists with
 * the source. It also copies _finalPower, which no constructor shown here sets.
 */
using System;
using welvalin.database;
using welvalin.core;
using System.Collections.Generic;
using UnityEngine;
using obsaren.game;

[System.Serializable]
public abstract class PowerSkill : BaseSkill
{
    [SerializeField]
    protected bool _destroy;
    [SerializeField]
    protected int _power;
    [SerializeField]
    protected int _maxPower;
    [SerializeField]
    protected int _finalPower;
    [SerializeField]
    protected List<string> _affectedRowsStr = new List<string>();
    [SerializeField]
    protected List<E_Row> _affectedRows = new List<E_Row>();


    public PowerSkill(string skilltype, string triggertype,
        string skillFXPrefabName,
        bool destroy,
        int power,
        int maxpower, 
        List<string> affectedRows)
        : base(skilltype,
        triggertype,
        skillFXPrefabName)
    {
        // The caller's list is kept as is, so later edits to it are not reparsed into
        // _affectedRows.
        _affectedRowsStr = affectedRows;
        for (int i = 0; i < _affectedRowsStr.Count; i++)
        {
            _affectedRows.Add((E_Row)Enum.Parse(typeof(E_Row), _affectedRowsStr[i]));
        }
        _destroy = destroy;
        _power = power;
        _maxPower = maxpower;

    }
    public PowerSkill()
    {
    }

    /// <summary>
    /// The target list is copied; the row lists are shared with the source skill.
    /// </summary>
    public PowerSkill(PowerSkill sk)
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
        _destroy = sk._destroy;
        _power = sk._power;
        _maxPower = sk._maxPower;
        _finalPower = sk._finalPower;
    }

    /// <summary>
    /// Only _power changes; _maxPower and _finalPower keep their values.
    /// </summary>
    public void SetPower(int _value)
    {
        _power = _value;
    }

    public bool GetDestroy()
    {
        return _destroy;
    }

  


    /// <summary>
    /// Returns the live list, so changes made by the caller alter this skill and any copies that
    /// share it.
    /// </summary>
    public List<E_Row> GetAffectedRows()
    {
        return _affectedRows;
    }



}
