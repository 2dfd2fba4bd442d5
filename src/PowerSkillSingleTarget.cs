/*
 * Lets one card be chosen as the target of a power skill and then kills it or changes its HP. A
 * card already in _cardsTargets when Execute starts is used directly. Otherwise candidates from
 * the affected rows are highlighted, honouring taunt, and the choice comes from
 * OnCardTargetTouched or, for a rival caster, a random pick. PlaySkillFX sends a projectile to the
 * chosen card. ApplySkillEfect then applies the effect, reports the target's position and row to
 * BoardController, and resets the selection.
 */
using welvalin.util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using obsaren.game;

[System.Serializable]
public class PowerSkillSingleTarget : PowerSkill, ITargeteable
{
    /// <summary>
    /// The chosen target. Null means no choice has been made yet, and ApplySkillEfect sets it back
    /// to null after use.
    /// </summary>
    [SerializeField]
    private CardController _cardToModifyPower;

    public PowerSkillSingleTarget(string skilltype, string triggertype, string skillFXPrefabName, bool destroy, int power, int maxpower, bool targeteable, List<string> affectedRows) : base(skilltype, triggertype, skillFXPrefabName, destroy, power, maxpower, affectedRows)
    {

    }
    public PowerSkillSingleTarget() { }
    public PowerSkillSingleTarget(PowerSkillSingleTarget sk)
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
        this._cardToModifyPower = sk._cardToModifyPower;
    }

    public bool IsTargeteable()
    {
        return true;
    }

    public override BaseSkill Clone()
    {
        return new PowerSkillSingleTarget(this);
    }

    public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        base.Execute(cardInprocess, oncompleteend, simulationBoard);
        List<CardController> possibleTargets = new List<CardController>();
        if (!_isSimulation)
        {
            LogGenerator.Log("POWER SKILL SINGLE TARGET " + cardInprocess.GetId() + " In Row :" + cardInprocess.GetRowPlacement().ToString() + " At Pos: " + cardInprocess.GetPositionID());
        }

        // Cards already in _cardsTargets when Execute starts count as a preset choice: the first
        // becomes the target and highlighting is skipped.
        if (_cardsTargets.Count > 0)
        {
            if (!_isSimulation)
            {
                LogGenerator.Log("POWER SKILL SINGLE TARGET a target was found by AI/Rival= " + _cardsTargets[0].GetId() + " In Row :" + _cardsTargets[0].GetRow().ToString() + " At Pos: " + _cardsTargets[0].GetPositionID());
            }
            _cardToModifyPower = _cardsTargets[0];
        }

        if (_cardToModifyPower == null)
        {
            _cardsTargets = new List<CardController>();

            bool hasTaunt = false;

            if (possibleTargets.Count == 0)
            {
                possibleTargets = LogicController.GetPossibleTargetsForSkill(_affectedRows, cardInprocess.who);
            }

            // REMOVE DEAD CARDS
            LogicController.RemoveDeadTargets(possibleTargets);
            //END REMOVE DEAD CARDS

            if (_affectedRows.Contains(E_Row.RIVAL_FIELD))
            {
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    if (possibleTargets[i].uniqueId != cardInprocess.uniqueId)
                    {
                        if (possibleTargets[i].GetActiveAttributes().Contains(E_AttributeType.TAUNT))
                        {
                            hasTaunt = true;
                        }
                    }
                }
            }

            // Each offered card gets OnCardTargetTouched as its touch callback and is recorded in
            // _cardsTargets so its highlight can be removed later. The caster is never offered.
            for (int i = 0; i < possibleTargets.Count; i++)
            {
                if (possibleTargets[i].uniqueId != cardInprocess.uniqueId)
                {
                    if (hasTaunt)
                    {
                        if (possibleTargets[i].GetActiveAttributes().Contains(E_AttributeType.TAUNT))
                        {
                            possibleTargets[i].ShowAsPossibleTarget(OnCardTargetTouched);
                            _cardsTargets.Add(possibleTargets[i]);
                        }
                    }
                    else
                    {
                        possibleTargets[i].ShowAsPossibleTarget(OnCardTargetTouched);
                        _cardsTargets.Add(possibleTargets[i]);
                    }
                }
            }
        }

        // With nothing to offer, the skill ends at once and reports position -1 and row NONE to
        // BoardController.
        if (_cardsTargets.Count == 0)
        {
            if (!_isSimulation)
            {
                LogGenerator.Log("POWER SKILL SINGLE TARGET no targets at all, just return");
            }

            if (onCompleteSkillActions != null)
            {
                onCompleteSkillActions(_skillTriggerType);
            }
            onCompleteSkillActions = null;
            BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), _id, -1, E_Row.NONE);

            return false;
        }
        else
        {
            if (_cardToModifyPower != null)
            {
                //IF TARGETED CARD IS THE SAME AS CARD INTERACTING, RETURN
                if (_cardToModifyPower.uniqueId == cardInprocess.uniqueId)
                {
                    if (!_isSimulation)
                    {
                        LogGenerator.Log("POWER SKILL SINGLE TARGET we found the same card id as the card played, return with none");
                    }

                    if (onCompleteSkillActions != null)
                    {
                        onCompleteSkillActions(_skillTriggerType);
                    }

                    onCompleteSkillActions = null;
                    return false;
                }

                // A preset target goes straight to the effect: immediately in simulation or fast
                // mode, otherwise behind the projectile.
                if (_isSimulation || Singleton<AppLauncher>.instance.FastModeGameplay)
                    ApplySkillEfect();
                else
                    PlaySkillFX(_skillFXPrefabName);
            }
            else
            {
                // With no choice yet, a rival caster takes a random offered card, clears the
                // highlights and plays the effect. For a local caster, Execute returns true and
                // the skill waits for OnCardTargetTouched.
                if (cardInprocess.who == E_CardWho.RIVAL && _cardsTargets.Count > 0)
                {
                    LogGenerator.Log("POWER SKILL SINGLE TARGET and AI lost target, so get a random and execute the skill no matter what");
                    _cardToModifyPower = _cardsTargets[BoardController.instance.GetRandomNum(0, _cardsTargets.Count)];
                    for (int i = 0; i < _cardsTargets.Count; i++)
                    {
                        _cardsTargets[i].HideAsPossibleTarget();
                    }
                    PlaySkillFX(_skillFXPrefabName);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Runs when a highlighted card is touched. It records the choice, removes every highlight and
    /// stops the turn timer, then starts the projectile whose landing calls ApplySkillEfect.
    /// </summary>
    void OnCardTargetTouched(CardController card)
    {
        _cardToModifyPower = card;
        for (int i = 0; i < _cardsTargets.Count; i++)
        {
            _cardsTargets[i].HideAsPossibleTarget();
        }

        LogGenerator.Log("POWER SKILL SINGLE TARGET we touched on card " + card.name);
        BoardController.instance.StopTurnTimer();
        PlaySkillFX(_skillFXPrefabName);
    }

    public override void PlaySkillFX(string skillFXName)
    {
        GameFXController.Instance.SendProjectileFX(skillFXName, _cardInProcess, _cardToModifyPower, 1f, ApplySkillEfect, null);
    }

    /// <summary>
    /// When _maxPower is non-zero, the amount is a random draw between it and _power, smaller
    /// first, so 3 and 7 give GetRandomNum(3, 7). Otherwise it is _power. Only a live HP change
    /// completes through SetHP's callback; every other path completes at once.
    /// </summary>
    void ApplySkillEfect()
    {
        if (_maxPower != 0)
        {
            if (_power > _maxPower)
            {
                _finalPower = BoardController.instance.GetRandomNum(_maxPower, _power);
            }
            else
            {
                _finalPower = BoardController.instance.GetRandomNum(_power, _maxPower);
            }
        }
        else
        {
            _finalPower = _power;
        }

        if (!_isSimulation)
        {
            LogGenerator.Log("POWER SKILL SINGLE TARGET, TOTAL POWER TO EXECUTE " + _finalPower.ToString());
        }

        if (!_isSimulation)
        {
            LogGenerator.Log("POWER SKILL SINGLE TARGET, ApplySkillEffect ");
        }

        if (_destroy)
        {
            if (_isSimulation)
            {
                _simulationBoard.GetCardUI(_cardToModifyPower.uniqueId).SimulateKill();
                OnCompleteTriggerCallback();
            }
            else
            {
                _cardToModifyPower.Kill(_skillFXPrefabName);
                OnCompleteTriggerCallback();
            }
        }
        else
        {
            if (_isSimulation)
            {
                _simulationBoard.GetCardUI(_cardToModifyPower.uniqueId).SimulateSetHP(_finalPower);
                OnCompleteTriggerCallback();
            }
            else
            {
                _cardToModifyPower.SetHP(OnCompleteTriggerCallback, _finalPower, _skillFXPrefabName);
            }
        }

        // Position and row are read here, after the kill or HP call, because _cardToModifyPower is
        // nulled just below.
        BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), _id, _cardToModifyPower.GetPositionID(), _cardToModifyPower.GetRow());
        // Remaining highlights are removed, skipping null entries, and the list and choice are
        // reset so the next Execute starts with no target.
        for (int i = 0; i < _cardsTargets.Count; i++)
        {
            if (_cardsTargets[i] != null)
                _cardsTargets[i].HideAsPossibleTarget();
        }

        _cardsTargets.Clear();
        _cardToModifyPower = null;
    }

    /// <summary>
    /// Nulling after the call keeps the completion callback to a single run.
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
