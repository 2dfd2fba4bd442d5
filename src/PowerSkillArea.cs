/*
 * Picks a group of board cards for an area power skill and then kills them or changes their HP, in
 * the live game or on a simulation board. Execute gathers cards from the affected field rows and
 * drops dead ones. It narrows them by the _numOfObjectives mode and the two subtype filters, and
 * leaves the result in _cardsTargets. In simulation or fast mode the effect runs at once.
 * Otherwise it runs after visual effects: mode 0 hits every target together through
 * ApplySkillEfect, and other modes hit targets one at a time through ApplyOneEffectOnly and
 * CheckMoreTargets, indexed by _cardProcessed.
 */
using welvalin.util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using obsaren.game;

[System.Serializable]
public class PowerSkillArea : PowerSkill
{
    /// <summary>
    /// Sum of the HP each live target had just before it was killed or had its HP set. Nothing in
    /// this class resets it, and the copy constructor carries it into clones.
    /// </summary>
    [SerializeField]
    protected int _totalDamageDealt;
    /// <summary>
    /// Target-selection mode. 0 takes every affected card, a positive N takes up to N cards other
    /// than the caster, and -1 to -5 pick special groups in Execute. Any other negative value
    /// leaves no target.
    /// </summary>
    [SerializeField]
    protected int _numOfObjectives;

    [SerializeField]
    protected string _onlyAffectsAtTypeStr = string.Empty;
    [SerializeField]
    protected string _avoidsTypeStr = string.Empty;

    /// <summary>
    /// A parsed value of NONE in either field switches that filter off in Execute.
    /// </summary>
    [SerializeField]
    protected E_CardSubType _onlyAffectsAtType;
    [SerializeField]
    protected E_CardSubType _avoidsType;

    /// <summary>
    /// Both subtype strings go through Enum.Parse, which throws when a string is null or names no
    /// E_CardSubType member, so data must pass a name such as NONE to leave a filter off.
    /// </summary>
    public PowerSkillArea(string skilltype, string triggertype, string skillFXPrefabName, bool destroy, int damage, int maxdamage, int numobjectives, string onlyAffectsAtType, string avoidType, List<string> affectedRows) : base(skilltype, triggertype, skillFXPrefabName, destroy, damage, maxdamage, affectedRows)
    {
        _onlyAffectsAtTypeStr = onlyAffectsAtType;
        _avoidsTypeStr = avoidType;
        _onlyAffectsAtType = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), _onlyAffectsAtTypeStr);
        _avoidsType = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), _avoidsTypeStr);
        this._numOfObjectives = numobjectives;
    }
    public PowerSkillArea() { }

    /// <summary>
    /// The target list gets a new List so a clone can clear its own targets. The affected rows,
    /// caster, simulation board and other references stay shared with the source.
    /// </summary>
    public PowerSkillArea(PowerSkillArea sk)
    {
        this._id = sk._id;
        this._skillFXPrefabName = sk._skillFXPrefabName;
        this._skillTypeStr = sk._skillTypeStr;
        this._skillType = sk._skillType;
        this._skillTriggerTypeStr = sk._skillTriggerTypeStr;
        this._skillTriggerType = sk._skillTriggerType;
        this._cardsTargets = sk._cardsTargets != null ? new List<CardController>(sk._cardsTargets) : null;
        this._simulationBoard = sk._simulationBoard;
        this._isSimulation = sk._isSimulation;
        this._cardInProcess = sk._cardInProcess;
        this._affectedRowsStr = sk._affectedRowsStr;
        this._affectedRows = sk._affectedRows;
        this._destroy = sk._destroy;
        this._power = sk._power;
        this._maxPower = sk._maxPower;
        this._finalPower = sk._finalPower;
        this._onlyAffectsAtTypeStr = sk._onlyAffectsAtTypeStr;
        this._avoidsTypeStr = sk._avoidsTypeStr;
        this._onlyAffectsAtType = sk._onlyAffectsAtType;
        this._avoidsType = sk._avoidsType;
        this._numOfObjectives = sk._numOfObjectives;
        this._totalDamageDealt = sk._totalDamageDealt;
    }

    public int GetTotalDamageDealt()
    {
        return _totalDamageDealt;
    }

    public int GetNumOfObjectives()
    {
        return _numOfObjectives;
    }

    public E_CardSubType GetAvoidsTypeOf()
    {
        return _avoidsType;
    }

    public E_CardSubType GetAffectsAtType()
    {
        return _onlyAffectsAtType;
    }

    public override BaseSkill Clone()
    {
        return new PowerSkillArea(this);
    }

    /// <summary>
    /// Returns true when at least one target survives selection and filtering, with the effect
    /// applied now or scheduled behind visual effects. Returns false when nothing is left, after
    /// invoking and clearing the completion callback.
    /// </summary>
    public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        base.Execute(cardInprocess, oncompleteend, simulationBoard);
        if (!_isSimulation)
        {
            LogGenerator.Log("POWER SKILL AREA " + cardInprocess.GetId() + " In Row :" + cardInprocess.GetRow() + " At Pos: " + cardInprocess.GetPositionID());
        }

        // Targets are rebuilt on every run; clones hold their own copy of this list, so clearing
        // here does not affect their source.
        _cardsTargets.Clear();
        List<CardController> affectedCards = new List<CardController>();
        // Only the two field rows are looked at. If neither is listed, affectedCards stays empty
        // and the skill ends through the no-cards branch below.
        if (_affectedRows.Contains(E_Row.RIVAL_FIELD) && _affectedRows.Contains(E_Row.LOCAL_FIELD))
        {
            affectedCards = LogicController.GetCardsListFromBothFields();
        }
        else if (_affectedRows.Contains(E_Row.RIVAL_FIELD))
        {
            affectedCards = LogicController.GetCardsOnRivalField(cardInprocess.who, true);
        }
        else if (_affectedRows.Contains(E_Row.LOCAL_FIELD))
        {
            affectedCards = LogicController.GetCardsOnLocalField(cardInprocess.who, true);
        }

        // REMOVE DEAD CARDS
        LogicController.RemoveDeadTargets(affectedCards);
        //END REMOVE DEAD CARDS

        //IF NO CARDS WHERE FOUND INTO CARD AFFECTED ROWS, RETURN FALSE
        if (affectedCards != null && affectedCards.Count > 0)
        {
            // Negative codes pick groups instead of a count: -1 reduces the list by random
            // removals, -2, -3 and -4 take the cards to the right, left or both sides of the
            // caster, and -5 targets the caster alone. For -2 to -5, affectedCards only decides
            // whether the skill runs at all.
            if (_numOfObjectives < 0)
            {
                if (_numOfObjectives == -1)
                {
                    if (affectedCards.Count > 1)
                    {
                        _cardsTargets.AddRange(affectedCards);
                        // Removes random cards other than the caster until no such card is left.
                        // With 3 other cards plus the caster, three draws succeed
                        // and the caster alone stays; if the caster is not in the list the list
                        // empties and nothing is hit.
                        while (_cardsTargets.Any(c => c.uniqueId != cardInprocess.uniqueId))
                        {
                            CardController cc = _cardsTargets[BoardController.instance.GetRandomNum(0, _cardsTargets.Count)];
                            if (cc.uniqueId != cardInprocess.uniqueId)
                            {
                                _cardsTargets.Remove(cc);
                            }
                        }
                    }
                    else
                    {
                        // With one card or fewer there is nothing to draw from, so both lists are
                        // emptied and the skill later ends with no targets.
                        _cardsTargets.Clear();
                        affectedCards.Clear();
                    }
                }

                else if (_numOfObjectives == -2)
                {
                    // The side lookups replace _cardsTargets with the returned list instead of
                    // filling the cleared one.
                    if (_isSimulation)
                        _cardsTargets = simulationBoard.GetCardsOnSide(E_Side.RIGHT, cardInprocess);
                    else
                        _cardsTargets = LogicController.GetCardsOnSide(E_Side.RIGHT, cardInprocess);
                }

                else if (_numOfObjectives == -3)
                {
                    if (_isSimulation)
                        _cardsTargets = simulationBoard.GetCardsOnSide(E_Side.LEFT, cardInprocess);
                    else
                        _cardsTargets = LogicController.GetCardsOnSide(E_Side.LEFT, cardInprocess);
                }

                else if (_numOfObjectives == -4)
                {
                    if (_isSimulation)
                        _cardsTargets = simulationBoard.GetCardsOnSide(E_Side.BOTH, cardInprocess);
                    else
                        _cardsTargets = LogicController.GetCardsOnSide(E_Side.BOTH, cardInprocess);
                }

                else if (_numOfObjectives == -5)
                {
                    _cardsTargets.Add(cardInprocess);
                }
            }
            else if (_numOfObjectives == 0)
            {
                // Mode 0 takes every living affected card, the caster included when it sits on a
                // listed row. It is also the only mode that PlaySkillFX shows as one shared
                // effect.
                _cardsTargets.AddRange(affectedCards);
            }
            else if (affectedCards.Count > _numOfObjectives)
            {
                // i advances only on a pick that is not the caster, and each pick is removed from
                // affectedCards so no card is chosen twice. Because the list holds more than N
                // cards, at least N differ from a caster that appears once, so the loop can
                // finish. For example, 5 cards including the caster with N = 2 yields 2 distinct
                // other cards.
                for (int i = 0; i < _numOfObjectives;)
                {
                    CardController cc = affectedCards[BoardController.instance.GetRandomNum(0, affectedCards.Count)];
                    if (cc.uniqueId != cardInprocess.uniqueId)
                    {
                        _cardsTargets.Add(cc);
                        affectedCards.Remove(cc);
                        i++;
                    }
                }
            }
            else
            {
                // When N is at least the number of affected cards, every card but the caster is
                // taken. For example, 3 cards with N = 3 yields the 2 non-caster cards.
                for (int i = 0; i < affectedCards.Count; i++)
                {
                    if (affectedCards[i].uniqueId != cardInprocess.uniqueId)
                        _cardsTargets.Add(affectedCards[i]);
                }
            }

            // Check avoidance and affect only if filters were set in skill creation
            if (_avoidsType != E_CardSubType.NONE)
            {
                // Stepping i back after RemoveAt re-checks the card that shifted into slot i, so
                // two neighbouring avoided cards are both removed. Avoidance runs first, so a card
                // carrying both the avoided and the required subtype is dropped.
                for (int i = 0; i < _cardsTargets.Count; i++)
                {
                    if (_cardsTargets[i].GetCardSubTypes().Contains(_avoidsType))
                    {
                        _cardsTargets.RemoveAt(i);
                        i--;
                    }
                }
            }

            // Check affection only if filters were set in skill creation
            if (_onlyAffectsAtType != E_CardSubType.NONE)
            {
                // This runs after every mode, so even the -5 caster target is dropped if it lacks
                // the required subtype.
                for (int i = 0; i < _cardsTargets.Count; i++)
                {
                    //discard the cardst thatdont have that catalog
                    if (!_cardsTargets[i].GetCardSubTypes().Contains(_onlyAffectsAtType))
                    {
                        _cardsTargets.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
        else
        {
            // Reached when no living card sits on the affected rows, before any mode is applied.
            if (!_isSimulation)
            {
                LogGenerator.Log("POWER SKILL AREA ELSE No Cards where found for DamageAreaSkill card :" + cardInprocess.GetId());
            }
            if (onCompleteSkillActions != null)
            {
                onCompleteSkillActions(_skillTriggerType);
            }

            onCompleteSkillActions = null;
            return false;
        }



        if (_cardsTargets != null && _cardsTargets.Count > 0)
        {
            // Simulation and fast mode skip the visuals and apply the effect synchronously, so the
            // completion callback fires before Execute returns. Otherwise it fires once the
            // effects finish.
            if (_isSimulation || Singleton<AppLauncher>.instance.FastModeGameplay)
                ApplySkillEfect();
            else
                PlaySkillFX(_skillFXPrefabName);

            return true;
        }
        else
        {
            // Reached when cards were found but the mode or the subtype filters left none, for
            // example mode -1 with a single card.
            if (!_isSimulation)
            {
                LogGenerator.Log("POWER SKILL AREA No Cards where found for DamageAreaSkill card :" + cardInprocess.GetId());
            }
            if (onCompleteSkillActions != null)
            {
                onCompleteSkillActions(_skillTriggerType);
            }

            onCompleteSkillActions = null;
        }
        return false;
    }

    /// <summary>
    /// Rows are shown from the local player's side. A LOCAL caster keeps the listed rows, while any
    /// other caster has LOCAL_FIELD and RIVAL_FIELD swapped, so a rival's RIVAL_FIELD skill plays
    /// on LOCAL_FIELD.
    /// </summary>
    public override void PlaySkillFX(string skillFXName)
    {
        List<E_Row> affectedRows = new List<E_Row>();

        if (_cardInProcess.who == E_CardWho.LOCAL)
        {
            if (_affectedRows.Contains(E_Row.LOCAL_FIELD)) affectedRows.Add(E_Row.LOCAL_FIELD);
            if (_affectedRows.Contains(E_Row.RIVAL_FIELD)) affectedRows.Add(E_Row.RIVAL_FIELD);
        }
        else
        {
            if (_affectedRows.Contains(E_Row.LOCAL_FIELD)) affectedRows.Add(E_Row.RIVAL_FIELD);
            if (_affectedRows.Contains(E_Row.RIVAL_FIELD)) affectedRows.Add(E_Row.LOCAL_FIELD);
        }

        // The prefab name, compared in upper case, picks the visual. A name containing OBJ sends a
        // projectile with no target card, AURA or SHIELD goes to ShowSkillFXTarget with the
        // caster, and anything else covers the rows. Each of these calls ApplySkillEfect once for
        // all targets.
        if (_numOfObjectives == 0)
        {
            if (skillFXName.ToUpper().Contains("OBJ"))
            {
                GameFXController.Instance.SendProjectileFX(skillFXName, _cardInProcess, null, 1f, ApplySkillEfect, affectedRows);
            }
            else if (skillFXName.ToUpper().Contains("AURA") || skillFXName.ToUpper().Contains("SHIELD"))
            {
                GameFXController.Instance.ShowSkillFXTarget(skillFXName, _cardInProcess, null, ApplySkillEfect, 0f, true, affectedRows);
            }
            else
            {
                GameFXController.Instance.ShowSkillFXArea(skillFXName, affectedRows, ApplySkillEfect);
            }
        }
        else
        {
            // All other modes, negative ones included, hit targets one by one. The name is kept in
            // skillNameTmp because CheckMoreTargets sends the later projectiles.
            if (_cardsTargets.Count > 0)
            {
                skillNameTmp = skillFXName;
                GameFXController.Instance.SendProjectileFX(skillFXName, _cardInProcess, _cardsTargets[0], 1f, ApplyOneEffectOnly, null);
            }
        }
    }


    /// <summary>
    /// Live SetHP calls get no callback here, so completion is signalled without waiting for the HP
    /// changes to finish.
    /// </summary>
    void ApplySkillEfect()
    {
        for (int i = 0; i < _cardsTargets.Count; i++)
        {
            if (_destroy)
            {
                if (_isSimulation)
                {
                    _simulationBoard.GetCardUI(_cardsTargets[i].uniqueId).SimulateKill();
                }
                else
                {
                    _totalDamageDealt += _cardsTargets[i].GetHP();
                    _cardsTargets[i].Kill(_skillFXPrefabName);
                }
            }
            else
            {
                // A non-zero _maxPower makes the amount a random draw between the two values,
                // smaller first, redrawn for each target. For example, _power 5 and _maxPower 2
                // call GetRandomNum(2, 5). With _maxPower 0, every target gets exactly _power.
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
                    LogGenerator.Log("POWER SKILL AREA, TOTAL POWER TO EXECUTE " + _finalPower.ToString());
                }

                if (_isSimulation)
                {
                    _simulationBoard.GetCardUI(_cardsTargets[i].uniqueId).SimulateSetHP(_finalPower);
                }
                else
                {
                    _totalDamageDealt += _cardsTargets[i].GetHP();
                    _cardsTargets[i].SetHP(null, _finalPower, _skillFXPrefabName);
                }
            }
        }
        _cardsTargets.Clear();
        OnCompleteTriggerCallback();
    }

    /// <summary>
    /// Index of the next target in the one-at-a-time chain. It is advanced after each hit and set
    /// back to 0 when the chain ends.
    /// </summary>
    int _cardProcessed;
    string skillNameTmp = string.Empty;
    /// <summary>
    /// Handles the target at _cardProcessed when its projectile lands, rolling the power anew for
    /// each hit. Kills and simulated changes move on at once. A live SetHP instead passes
    /// CheckMoreTargetsAfterSetHp, so the next projectile waits until the HP change reports back.
    /// </summary>
    void ApplyOneEffectOnly()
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

        if (_destroy)
        {
            if (_isSimulation)
            {
                _simulationBoard.GetCardUI(_cardsTargets[_cardProcessed].uniqueId).SimulateKill();
                _cardProcessed++;
                CheckMoreTargets();
            }
            else
            {
                _totalDamageDealt += _cardsTargets[_cardProcessed].GetHP();
                _cardsTargets[_cardProcessed].Kill(_skillFXPrefabName);
                _cardProcessed++;
                CheckMoreTargets();
            }
        }
        else
        {
            if (!_isSimulation)
            {
                LogGenerator.Log("POWER SKILL AREA, TOTAL POWER TO EXECUTE " + _finalPower.ToString());
            }

            if (_isSimulation)
            {
                _simulationBoard.GetCardUI(_cardsTargets[_cardProcessed].uniqueId).SimulateSetHP(_finalPower);
                _cardProcessed++;

                CheckMoreTargets();
            }
            else
            {
                _totalDamageDealt += _cardsTargets[_cardProcessed].GetHP();
                _cardsTargets[_cardProcessed].SetHP(CheckMoreTargetsAfterSetHp, _finalPower, _skillFXPrefabName);
            }
        }
    }

    /// <summary>
    /// The index advances only here, so a live target counts as done once its HP change has
    /// finished.
    /// </summary>
    void CheckMoreTargetsAfterSetHp()
    {
        _cardProcessed++;
        CheckMoreTargets();
    }

    /// <summary>
    /// The next projectile's landing calls ApplyOneEffectOnly again. After the last target, the
    /// list is cleared, the index reset and the callback fired once. For example, with 3 targets
    /// the callback runs when _cardProcessed reaches 3.
    /// </summary>
    void CheckMoreTargets()
    {
        if (_cardProcessed < _cardsTargets.Count)
        {
            GameFXController.Instance.SendProjectileFX(skillNameTmp, _cardInProcess, _cardsTargets[_cardProcessed], 1f, ApplyOneEffectOnly, null);
        }
        else
        {
            _cardsTargets.Clear();
            _cardProcessed = 0;
            if (onCompleteSkillActions != null)
            {
                onCompleteSkillActions(_skillTriggerType);
            }

            onCompleteSkillActions = null;
        }
    }

    /// <summary>
    /// Nulling after the call means a second completion path fires nothing.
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
