/*
 * Transforms the card that owns the skill into a copy of one randomly chosen card from the
 * affected rows, taking over that card's HP, active attributes and cloned data. Execute collects
 * candidates for the owner's side, drops dead ones and the owner itself, applies the optional
 * subtype filter, and stores a random pick in _tmpCard. There are three paths from there.
 * Simulation updates only the virtual board, fast mode transforms at once, and normal play runs
 * two effects and transforms when the second finishes. The completion callback fires once on each
 * path and is then nulled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using welvalin.util;
using obsaren.game;

[System.Serializable]
public class TransformFromRandomTargetCardSkill : BaseSkill
{

    /// <summary>
    /// Subtype filter: NONE accepts any candidate; any other value keeps only candidates whose
    /// subtypes contain it.
    /// </summary>
    [SerializeField] protected E_CardSubType _ofType;
    [SerializeField] protected string _ofTypeStr = string.Empty;
    /// <summary>
    /// Row names as received; the constructor parses each one into _affectedRows, so both lists
    /// hold the same entries in the same order.
    /// </summary>
    [SerializeField] protected List<string> _affectedRowsStr = new List<string>();
    [SerializeField] protected List<E_Row> _affectedRows = new List<E_Row>();
    /// <summary>
    /// Chosen target, written by Execute and read by PlaySkillFX, ApplyEffectAfterFX and
    /// ApplySkillEffectAI, so none of these may run before Execute has picked a card.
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
    /// Enum.Parse throws on a null string or a name that is not in the enum, so every row name and
    /// the subtype name must match exactly. The caller's row-name list is stored as is, not copied.
    /// </summary>
    public TransformFromRandomTargetCardSkill(string triggertype, string skillFXPrefabName, string ofTypeStr, List<string> affectedRows) : base(E_SkillType.TRANSFORM_FROM_RANDOM.ToString(), triggertype, skillFXPrefabName)
    {
        _affectedRowsStr = affectedRows;
        for (int i = 0; i < _affectedRowsStr.Count; i++)
        {
            _affectedRows.Add((E_Row)Enum.Parse(typeof(E_Row), _affectedRowsStr[i]));
        }

        _ofTypeStr = ofTypeStr;
        _ofType = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), _ofTypeStr);
    }

    public TransformFromRandomTargetCardSkill()
    {

    }

    /// <summary>
    /// The target list gets a fresh copy, but the row lists, _tmpCard, _cardInProcess and
    /// _simulationBoard are shared with the source, so changing a shared row list affects both
    /// skills.
    /// </summary>
    public TransformFromRandomTargetCardSkill(TransformFromRandomTargetCardSkill sk)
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



    public List<E_Row> GetAffectedRows()
    {
        return _affectedRows;
    }

    public override BaseSkill Clone()
    {
        return new TransformFromRandomTargetCardSkill(this);
    }
    #region Transform from Random - Implementation

    /// <summary>
    /// Returns false when nothing can be targeted, after the completion callback has already fired.
    /// Returns true once one of the three paths has started; in normal play, completion comes later
    /// from the effect chain.
    /// </summary>
    public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        base.Execute(cardInprocess, oncompleteend, simulationBoard);
        // Emptied first so targets from an earlier run cannot be picked again.
        _cardsTargets.Clear();

        var posibleTargets = new List<CardController>();
        posibleTargets = LogicController.GetPossibleTargetsForSkill(_affectedRows, cardInprocess.who);
        LogicController.RemoveDeadTargets(posibleTargets);

        //Cargamos targets para skill activa
        for (int i = 0; i < posibleTargets.Count; i++)
        {

            // Example: candidates A, B and the owner, with the filter set and only B carrying it,
            // leave just B; with NONE, A and B remain.
            if (_ofType != E_CardSubType.NONE)
            {
                if (posibleTargets[i].GetCardSubTypes().Contains(_ofType) && posibleTargets[i].uniqueId != cardInprocess.uniqueId)
                {
                    _cardsTargets.Add(posibleTargets[i]);
                }
            }
            else
            {
                if (posibleTargets[i].uniqueId != cardInprocess.uniqueId)
                {
                    _cardsTargets.Add(posibleTargets[i]);
                }
            }

        }

        // Nulling the callback after calling it stops a later path from firing it a second time.
        if (_cardsTargets.Count == 0) //end if no targets
        {
            if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
            onCompleteSkillActions = null;
            return false;
        }

        //ramdom
        _tmpCard = _cardsTargets[BoardController.instance.GetRandomNum(0, _cardsTargets.Count)];

        // Simulation skips effects and only updates the virtual board, so the live board is left
        // untouched there; fast mode skips effects but still transforms the live card.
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

        return true;
    }
    public override void PlaySkillFX(string skillFXName)
    {
        // The fixed "FrostCharge" effect runs from the owner to the target with no callback. The
        // second effect's completion is what triggers ApplyEffectAfterFX, so the transformation
        // waits for it.
        GameFXController.Instance.ShowSkillFXTarget("FrostCharge", _cardInProcess, _tmpCard, null);
        _tmpCard.DoShakeCard();
        GameFXController.Instance.ShowSkillFXTarget(skillFXName, _cardInProcess, null, ApplyEffectAfterFX);
    }
    private void ApplyEffectAfterFX()
    {
        // The owner, not the target, is transformed, using the target's HP, active attributes and
        // a cloned copy of its data. Completion is passed on to OnCardTransformedFinished.
        LogicController.TransformFromCard(_cardInProcess, _tmpCard.GetHP(), _tmpCard.GetActiveAttributes(), _tmpCard.GetDataCloned(), OnCardTransformedFinished);
        _cardsTargets.Clear();

    }
    private void OnCardTransformedFinished()
    {
        if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
        onCompleteSkillActions = null;
    }

    private void ApplySkillEffectAI()
    {
        // The data is looked up by the target's id; if the lookup fails, the virtual board is left
        // unchanged, but the targets are still cleared and completion still fires.
        var newCardData = UserDataController.instance.cardsDDBB.GetCard(_tmpCard.GetId());


        if (newCardData != null)
        {
            // The simulated card is looked up by the card in process's row and unique id; if it is
            // missing the step does nothing but still clears the targets.
            var simCard = _simulationBoard.rows[_cardInProcess.GetRow()].GetCard(_cardInProcess.uniqueId);
            if (simCard != null)
            {
                // The owner's simulated copy keeps its own position, side and row but takes the
                // target's heuristic, HP, attributes and data.
                simCard.UpdateSimulationCardTransformFromWithNewData(_cardInProcess.GetPositionID(), _tmpCard.GetSkillHeuristic(), _cardInProcess.who, _cardInProcess.GetRow(), _tmpCard.GetHP(), _tmpCard.GetActiveAttributes(), newCardData);
            }
        }


        _cardsTargets.Clear();
        // In simulation, completion fires right away, before Execute returns true.
        if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
        onCompleteSkillActions = null;

    }


    #endregion
}
