/*
 * Transforms the card that owns the skill into a copy of a target card that is chosen rather than
 * drawn at random. Execute has two modes, picked by whether _cardsTargets already holds entries on
 * entry. With preset entries, the first non-null one is applied through the simulation, fast or
 * effect path. With an empty list, every valid candidate is highlighted with OnCardTargetTouched
 * as its callback; a rival picks at random at once, while any other side waits for a touch. The
 * choice, or -1 with E_Row.NONE when there is none, is reported through
 * SetClientTargetedCardFromSkill.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using welvalin.util;
using obsaren.game;

[Serializable]
public class TransformFromTargetCardSkill : BaseSkill, ITargeteable
{
    /// <summary>
    /// Subtype filter: NONE accepts any candidate; any other value requires the candidate to carry
    /// that subtype.
    /// </summary>
    [SerializeField] protected E_CardSubType _ofType;
    [SerializeField] protected string _ofTypeStr = string.Empty;
    [SerializeField] protected List<string> _affectedRowsStr = new List<string>();
    [SerializeField] protected List<E_Row> _affectedRows = new List<E_Row>();
    /// <summary>
    /// Target that will be copied; set by the preset branch, the rival's random pick or
    /// OnCardTargetTouched before PlaySkillFX or the apply methods read it.
    /// </summary>
    [SerializeField] private CardController _tmpCard;

    #region Tween Vars
    [SerializeField] private float dissolveTime = 0.5f;
    float undissolveTime = 0.5f;
    float dissolveObj = 0.3f;
    float dissolveSpeed = 0.3f;
    float endScaleFactor = 0.3f;
    float scaleDelay = 0.7f;
    float scaleTime = 0.3f;

    float shakeCardsScaleTime = 0.4f;
    #endregion



    /// <summary>
    /// Enum.Parse throws on a null string or a name missing from its enum, so the row names and
    /// subtype name must match exactly.
    /// </summary>
    public TransformFromTargetCardSkill(string triggertype, string skillFXPrefabName, string ofTypeStr, List<string> affectedRows) : base(E_SkillType.TRANSFORM_FROM_TARGET.ToString(), triggertype, skillFXPrefabName)
    {
        _affectedRowsStr = affectedRows;
        for (int i = 0; i < _affectedRowsStr.Count; i++)
        {
            _affectedRows.Add((E_Row)Enum.Parse(typeof(E_Row), _affectedRowsStr[i]));
        }

        _ofTypeStr = ofTypeStr;
        _ofType = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), _ofTypeStr);
    }

    public TransformFromTargetCardSkill()
    {

    }

    /// <summary>
    /// The target list is copied, so a clone made while targets are set will start Execute in
    /// preset mode. Row lists and card references are shared with the source.
    /// </summary>
    public TransformFromTargetCardSkill(TransformFromTargetCardSkill sk)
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
        return new TransformFromTargetCardSkill(this);
    }
    #region Transform from Target - Implementation

    /// <summary>
    /// Returns false when no usable target exists, with completion already fired. Returns true when
    /// the transformation has started, or when it is waiting for the player to touch a highlighted
    /// card.
    /// </summary>
    public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        base.Execute(cardInprocess, oncompleteend, simulationBoard);

        bool sendToApply = false;

        // ApplyEffectAfterFX and ApplySkillEffectAI both clear the list, so after a finished run
        // the next Execute selects again unless targets were supplied first.
        if (_cardsTargets.Count > 0)
        {
            sendToApply = true;
        }
        if (!sendToApply)
        {
            // A new list replaces the old one rather than clearing it, so any list shared with a
            // clone is left untouched.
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
                        //show que es target!
                        posibleTargets[i].ShowAsPossibleTarget(OnCardTargetTouched);
                        _cardsTargets.Add(posibleTargets[i]);
                    }
                }
                else
                {
                    if (posibleTargets[i].uniqueId != cardInprocess.uniqueId)
                    {
                        //show que es target!
                        posibleTargets[i].ShowAsPossibleTarget(OnCardTargetTouched);
                        _cardsTargets.Add(posibleTargets[i]);
                    }
                }
            }
        }

        // Reached with zero entries only in selection mode, because preset mode enters with at
        // least one.
        if (_cardsTargets.Count == 0) //end if no targets
        {
            if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
            onCompleteSkillActions = null;
            BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), this._id, -1, E_Row.NONE);
            return false;
        }



        if (sendToApply)
        {
            // Null entries are skipped; for example, with entries [null, B], B is chosen.
            CardController card = null;
            for (int i = 0; i < _cardsTargets.Count; i++)
            {
                if (_cardsTargets[i] != null)
                {
                    card = _cardsTargets[i];
                    break;
                }
            }

            // A list holding only nulls, or whose first non-null entry is the owner itself, ends
            // the skill as if there were no target.
            if (card == null || card.uniqueId == cardInprocess.uniqueId)
            {
                if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
                onCompleteSkillActions = null;
                BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), this._id, -1, E_Row.NONE);

                return false;
            }



            _tmpCard = card;

            if (_isSimulation)
            {
                ApplySkillEffectAI();
            }
            else if (AppLauncher.instance.FastModeGameplay)
            {
                ApplyEffectAfterFX();
            }
            else
            {
                PlaySkillFX(_skillFXPrefabName);
            }

        }
        else
        {

            // For a rival, a random candidate is picked and all highlights are removed before the
            // full effect sequence runs. For any other side, the highlights stay, and
            // OnCardTargetTouched continues the skill.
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
    /// Called when a highlighted card is touched. It clears the highlight on every candidate,
    /// starts the effects, stops the turn timer, and reports the touched card's position and row.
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
        // The fixed "FrostCharge" effect runs from the owner to the target without a callback;
        // only the second effect's completion leads on to ApplyEffectAfterFX.
        GameFXController.Instance.ShowSkillFXTarget("FrostCharge", _cardInProcess, _tmpCard, null);
        _tmpCard.DoShakeCard();
        GameFXController.Instance.ShowSkillFXTarget(skillFXName, _cardInProcess, null, ApplyEffectAfterFX);
    }
    private void ApplyEffectAfterFX()
    {
        // The owner takes the target's HP, active attributes and cloned data;
        // OnCardTransformedFinished relays completion once the transformation ends.
        LogicController.TransformFromCard(_cardInProcess, _tmpCard.GetHP(), _tmpCard.GetActiveAttributes(), _tmpCard.GetDataCloned(), OnCardTransformedFinished);
        _cardsTargets.Clear();

    }
    /// <summary>
    /// Fires the stored completion once and nulls it, so a repeated call does nothing.
    /// </summary>
    private void OnCardTransformedFinished()
    {
        if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
        onCompleteSkillActions = null;
    }

    private void ApplySkillEffectAI()
    {
        // The new data comes from the target's id; if it is not found, the simulation is
        // unchanged, but completion still fires.
        var newCardData = UserDataController.instance.cardsDDBB.GetCard(_tmpCard.GetId());


        if (newCardData != null)
        {
            // The owner's simulated copy is found by the owner's row and unique id; if it is not
            // on the virtual board, nothing is updated.
            var simCard = _simulationBoard.rows[_cardInProcess.GetRow()].GetCard(_cardInProcess.uniqueId);
            if (simCard != null)
            {
                // The simulated owner keeps its own position, side and row but takes the target's
                // heuristic, HP, attributes and data.
                simCard.UpdateSimulationCardTransformFromWithNewData(_cardInProcess.GetPositionID(), _tmpCard.GetSkillHeuristic(), _cardInProcess.who, _cardInProcess.GetRow(), _tmpCard.GetHP(), _tmpCard.GetActiveAttributes(), newCardData);
            }
        }


        _cardsTargets.Clear();
        if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
        onCompleteSkillActions = null;

    }


    #endregion
}
