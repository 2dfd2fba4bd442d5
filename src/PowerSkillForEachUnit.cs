/*
 * Passes the caster's SetHP an amount that grows with the number of qualifying cards on the
 * affected field rows. Execute gathers the cards, drops dead ones and those lacking the required
 * subtype, and adds _power to _finalPower once per kept card. ApplySkillEfect then passes that
 * total to the caster, straight away in simulation or fast mode. Otherwise it waits until
 * projectiles have flown from each counted card to the caster.
 */
using welvalin.util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using obsaren.game;

[System.Serializable]
public class PowerSkillForEachUnit : PowerSkill
{
    [SerializeField]
    private E_CardSubType _onlyAffectsAtType;

    /// <summary>
    /// Built with destroy false and maxpower 0, so only the per-card sum matters. The subtype
    /// string goes through Enum.Parse, which throws on null or an unknown name.
    /// </summary>
    public PowerSkillForEachUnit(string skilltype, string triggertype, string skillFXPrefabName, int power, string onlyAffectsAtType, List<string> affectedRows) : base(skilltype, triggertype, skillFXPrefabName, false, power, 0, affectedRows)
    {
        this._onlyAffectsAtType = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), onlyAffectsAtType);
    }
    public PowerSkillForEachUnit() { }
    public PowerSkillForEachUnit(PowerSkillForEachUnit sk)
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
        this._destroy = sk._destroy;
        this._power = sk._power;
        this._maxPower = sk._maxPower;
        this._finalPower = sk._finalPower;
        this._onlyAffectsAtType = sk._onlyAffectsAtType;
    }

    public override BaseSkill Clone()
    {
        return new PowerSkillForEachUnit(this);
    }

    public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        base.Execute(cardInprocess, oncompleteend, simulationBoard);
        int eachpower = _power;

        if (_affectedRows != null && _affectedRows.Count > 0)
        {
            if (_affectedRows.Contains(E_Row.RIVAL_FIELD) && _affectedRows.Contains(E_Row.LOCAL_FIELD))
            {
                _cardsTargets = LogicController.GetCardsListFromBothFields();
            }
            else if (_affectedRows.Contains(E_Row.RIVAL_FIELD))
            {
                _cardsTargets = LogicController.GetCardsOnRivalField(cardInprocess.who, true);
            }
            else if (_affectedRows.Contains(E_Row.LOCAL_FIELD))
            {
                _cardsTargets = LogicController.GetCardsOnLocalField(cardInprocess.who, true);
            }
        }

        // REMOVE DEAD CARDS
        LogicController.RemoveDeadTargets(_cardsTargets);
        //END REMOVE DEAD CARDS

        for (int i = _cardsTargets.Count - 1; i > -1; i--)
        {
            if (_cardsTargets[i].GetCardSubTypes().Contains(_onlyAffectsAtType) || _onlyAffectsAtType == E_CardSubType.NONE)
            {
                _finalPower += eachpower;
            }
            else
            {
                _cardsTargets.RemoveAt(i);
            }
        }

        if (_cardsTargets != null && _cardsTargets.Count > 0)
        {
            if (_isSimulation || Singleton<AppLauncher>.instance.FastModeGameplay)
                ApplySkillEfect();
            else
                PlaySkillFX(_skillFXPrefabName);

            return true;
        }
        else
        {
            // With no qualifying card, the caster's HP is left alone and only the callback runs.
            if (onCompleteSkillActions != null)
            {
                onCompleteSkillActions(_skillTriggerType);
            }

            onCompleteSkillActions = null;
        }

        return false;
    }

    public override void PlaySkillFX(string skillFXName)
    {
        // Only the projectile from index 0, sent last, carries ApplySkillEfect, so the total is
        // applied once however many cards were counted.
        for (int i = _cardsTargets.Count - 1; i > -1; i--)
        {
            if (i == 0)
            {
                GameFXController.Instance.SendProjectileFX(skillFXName, _cardsTargets[i], _cardInProcess, 1f, ApplySkillEfect, null);
            }
            else
            {
                GameFXController.Instance.SendProjectileFX(skillFXName, _cardsTargets[i], _cardInProcess, 1f, null, null);
            }
        }
    }

    /// <summary>
    /// The total reaches SetHP as an int value, so resetting _finalPower to 0 afterwards leaves
    /// that call unchanged and makes the next Execute sum from zero. Live completion waits for
    /// SetHP's callback, while simulated completion fires at once.
    /// </summary>
    void ApplySkillEfect()
    {
        if (_isSimulation)
        {
            _simulationBoard.GetCardUI(_cardInProcess.uniqueId).SimulateSetHP(_finalPower);
            _cardsTargets.Clear();
            _finalPower = 0;

            OnCompleteTriggerCallback();
        }
        else
        {
            _cardInProcess.SetHP(OnCompleteTriggerCallback, _finalPower, _skillFXPrefabName);
            _cardsTargets.Clear();
            _finalPower = 0;
        }
    }

    /// <summary>
    /// Nulling after the call keeps the completion callback from running twice.
    /// </summary>
    void OnCompleteTriggerCallback()
    {
        if (onCompleteSkillActions != null)
        {
            onCompleteSkillActions(_skillTriggerType);
        }

        onCompleteSkillActions = null;
    }
}
