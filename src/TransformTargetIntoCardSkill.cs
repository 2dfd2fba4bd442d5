/*
 * Transforms a chosen card from the affected rows into the card whose id is stored in _idToDraw.
 * Execute works in two modes: if _cardsTargets already holds entries on entry, the first non-null
 * one is transformed through the simulation, fast or effect path. If the list is empty, every
 * valid candidate is highlighted with OnCardTargetTouched as its callback; a rival picks one at
 * random, while any other side waits for a touch. The choice, or -1 with E_Row.NONE when there is
 * none, goes to SetClientTargetedCardFromSkill, and completion is fired once and then nulled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using welvalin.util;
using obsaren.game;

[System.Serializable]
public class TransformTargetIntoCardSkill : BaseSkill, ITargeteable
{

    /// <summary>
    /// Id of the card the chosen target becomes, used for the live transformation and for the
    /// database lookup in simulation.
    /// </summary>
    [SerializeField] protected string _idToDraw = string.Empty;
    /// <summary>
    /// Subtype filter: NONE accepts any candidate; any other value requires that subtype.
    /// </summary>
    [SerializeField] protected E_CardSubType _ofType;
    [SerializeField] protected string _ofTypeStr = string.Empty;
    [SerializeField] protected List<string> _affectedRowsStr = new List<string>();
    [SerializeField] protected List<E_Row> _affectedRows = new List<E_Row>();
    /// <summary>
    /// Chosen target, set before PlaySkillFX, ApplyEffectAfterFX or ApplySkillEffectAI reads it.
    /// </summary>
    [SerializeField] private CardController _tmpCard;


    /// <summary>
    /// Enum.Parse throws on a null string or an unknown name, so the row and subtype names must
    /// match their enums exactly.
    /// </summary>
    public TransformTargetIntoCardSkill(string triggertype, string skillFXPrefabName, string ofTypeStr, string idcardToDraw, List<string> affectedRows) : base(E_SkillType.TRANSFORM_SINGLE_TARGET.ToString(), triggertype, skillFXPrefabName)
    {
        _idToDraw = idcardToDraw;
        _affectedRowsStr = affectedRows;
        for (int i = 0; i < _affectedRowsStr.Count; i++)
        {
            _affectedRows.Add((E_Row)Enum.Parse(typeof(E_Row), _affectedRowsStr[i]));
        }

        _ofTypeStr = ofTypeStr;
        _ofType = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), _ofTypeStr);
    }

    public TransformTargetIntoCardSkill()
    {

    }

    /// <summary>
    /// Copying the target list lets a clone made after targets were set enter preset mode; row
    /// lists and card references stay shared.
    /// </summary>
    public TransformTargetIntoCardSkill(TransformTargetIntoCardSkill sk)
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
        this._ofType = sk._ofType;
        this._ofTypeStr = sk._ofTypeStr;
        this._tmpCard = sk._tmpCard;
        this._idToDraw = sk._idToDraw;
    }

    /// <summary>
    /// Always returns true, marking the skill as one that takes a chosen target.
    /// </summary>
    public bool IsTargeteable()
    {
        return true;
    }

    public List<E_Row> GetAffectedRows()
    {
        return _affectedRows;
    }

    public override BaseSkill Clone()
    {
        return new TransformTargetIntoCardSkill(this);
    }
    #region Transform to target - Implementation

    /// <summary>
    /// Returns false when no usable target exists, with completion already fired. Returns true when
    /// the transformation has started, or when it is waiting for a touch.
    /// </summary>
    public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        base.Execute(cardInprocess, oncompleteend, simulationBoard);

        bool sendToApply = false;

        // Both apply paths clear the list at the end, so the following Execute goes back to
        // selection unless targets are supplied in advance.
        if (_cardsTargets.Count > 0)
        {
            sendToApply = true;
        }
        if (!sendToApply)
        {
            // Replacing rather than clearing leaves any list shared with a clone as it was.
            _cardsTargets = new List<CardController>();
            var posibleTargets = new List<CardController>();
            posibleTargets = LogicController.GetPossibleTargetsForSkill(_affectedRows, cardInprocess.who);
            LogicController.RemoveDeadTargets(posibleTargets);

            //Cargamos targets para skill activa
            for (int i = 0; i < posibleTargets.Count; i++)
            {

                if (_ofType != E_CardSubType.NONE)
                {
                    if (posibleTargets[i].GetCardSubTypes().Contains(_ofType) && posibleTargets[i].uniqueId != cardInprocess.uniqueId)
                    {
                        posibleTargets[i].ShowAsPossibleTarget(OnCardTargetTouched);
                        _cardsTargets.Add(posibleTargets[i]);
                    }
                }
                else
                {
                    if (posibleTargets[i].uniqueId != cardInprocess.uniqueId)
                    {
                        posibleTargets[i].ShowAsPossibleTarget(OnCardTargetTouched);
                        _cardsTargets.Add(posibleTargets[i]);
                    }
                }
            }
        }

        // Only selection mode can arrive here with zero entries.
        if (_cardsTargets.Count == 0) //end if no targets
        {
            if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
            onCompleteSkillActions = null;
            BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), this._id, -1, E_Row.NONE);
            return false;
        }

        //N targets
        if (sendToApply)
        {
            // The first non-null entry wins; with entries [null, C], C is used.
            CardController card = null;
            for (int i = 0; i < _cardsTargets.Count; i++)
            {
                if (_cardsTargets[i] != null)
                {
                    card = _cardsTargets[i];
                    break;
                }
            }


            // A list of only nulls, or a first non-null entry that is the owner, ends the skill
            // with no target reported.
            if (card == null || card.uniqueId == cardInprocess.uniqueId)
            {
                if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
                onCompleteSkillActions = null;
                BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), this._id, -1, E_Row.NONE);
                return false;
            }

            // Every branch stores the card in _tmpCard before dispatch, because each path reads
            // the target from there.
            if (_isSimulation)
            {
                _tmpCard = card;
                ApplySkillEffectAI();
            }
            else if (AppLauncher.instance.FastModeGameplay)
            {
                _tmpCard = card;
                ApplyEffectAfterFX();
            }
            else
            {
                _tmpCard = card;
                PlaySkillFX(_skillFXPrefabName);
            }


        }
        else
        {

            // A rival gets a random pick with all highlights removed, followed by the full effect
            // sequence. Other sides keep the highlights and continue in OnCardTargetTouched.
            if (cardInprocess.who == E_CardWho.RIVAL)
            {
                if (_cardsTargets.Count > 0)
                {
                    _tmpCard = _cardsTargets[BoardController.instance.GetRandomNum(0, _cardsTargets.Count)];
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
    /// Runs when a highlighted card is touched. It clears every highlight, starts the effects,
    /// stops the turn timer, and reports the card's position and row.
    /// </summary>
    private void OnCardTargetTouched(CardController card)
    {
        _tmpCard = card;
        for (int i = 0; i < _cardsTargets.Count; i++)
        {
            _cardsTargets[i].HideAsPossibleTarget();
        }
        PlaySkillFX(_skillFXPrefabName);
        BoardController.instance.StopTurnTimer();
        BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), this._id, card.GetPositionID(), card.GetRow());

    }
    public override void PlaySkillFX(string skillFXName)
    {
        // The fixed "FrostCharge" effect goes from the owner to the target without a callback;
        // only the second effect's completion leads on to ApplyEffectAfterFX.
        GameFXController.Instance.ShowSkillFXTarget("FrostCharge", _cardInProcess, _tmpCard, null);
        _tmpCard.DoShakeCard();
        GameFXController.Instance.ShowSkillFXTarget(skillFXName, _cardInProcess, null, ApplyEffectAfterFX);
    }
    private void ApplyEffectAfterFX()
    {
        TransformCard(_tmpCard);

    }
    /// <summary>
    /// A null card falls back to the first stored target. In both branches the targets are cleared
    /// right after the transformation starts, and completion comes through
    /// OnCardTransformedFinished.
    /// </summary>
    private void TransformCard(CardController card)
    {
        if (card == null)
        {
            LogicController.TransformCard(_cardsTargets[0], _idToDraw, OnCardTransformedFinished);
            _cardsTargets.Clear();
        }
        else
        {
            LogicController.TransformCard(card, _idToDraw, OnCardTransformedFinished);
            _cardsTargets.Clear();
        }
    }
    private void OnCardTransformedFinished()
    {
        if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
        onCompleteSkillActions = null;
    }
    private void ApplySkillEffectAI()
    {
        // If _idToDraw is not found, nothing in the simulation changes, but completion still
        // fires.
        var newCardData = UserDataController.instance.cardsDDBB.GetCard(_idToDraw);

        if (newCardData != null)
        {
            // The simulated target is found by its row and unique id; if it is missing, no update
            // is made.
            var simCard = _simulationBoard.rows[_tmpCard.GetRow()].GetCard(_tmpCard.uniqueId);
            if (simCard != null)
            {
                // The simulated target keeps its position, side and row, along with its own
                // heuristic, HP and active attributes, and takes the new card data.
                simCard.UpdateSimulationCardTransformFromWithNewData(_tmpCard.GetPositionID(), _tmpCard.GetSkillHeuristic(), _tmpCard.who, _tmpCard.GetRow(), _tmpCard.GetHP(), _tmpCard.GetActiveAttributes(), newCardData);
            }
        }


        _cardsTargets.Clear();
        if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
        onCompleteSkillActions = null;

    }
    #endregion
}
