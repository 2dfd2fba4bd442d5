/*
 * Transforms one randomly chosen card from the affected rows into the card whose id is stored in
 * _idToDraw. Execute gathers candidates for the owner's side, removes dead ones and the owner,
 * applies the optional subtype filter, and stores a random pick in _tmpCard. In simulation, the
 * target's copy on the virtual board receives the new card data. In fast mode, the live target is
 * transformed at once. Otherwise, two effects play, and the transformation starts when the second
 * ends. The completion callback fires once and is then nulled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using welvalin.util;
using obsaren.game;

[System.Serializable]
public class TransformRandomIntoCardSkill : BaseSkill
{

    /// <summary>
    /// Id of the card the target becomes: it is passed to LogicController.TransformCard in live
    /// play and looked up in the card database in simulation.
    /// </summary>
    [SerializeField] protected string _idToDraw = string.Empty;
    /// <summary>
    /// Subtype filter: NONE accepts any candidate; any other value keeps only candidates carrying
    /// that subtype.
    /// </summary>
    [SerializeField] protected E_CardSubType _ofType;
    [SerializeField] protected string _ofTypeStr = string.Empty;
    [SerializeField] protected List<string> _affectedRowsStr = new List<string>();
    [SerializeField] protected List<E_Row> _affectedRows = new List<E_Row>();
    /// <summary>
    /// Random pick made by Execute; every later step reads it, so they depend on Execute having run
    /// first.
    /// </summary>
    [SerializeField] private CardController _tmpCard;


    /// <summary>
    /// Enum.Parse throws on a null string or a name that is not in the enum; the caller's row-name
    /// list is kept by reference.
    /// </summary>
    public TransformRandomIntoCardSkill(string triggertype, string skillFXPrefabName, string ofTypeStr, string idcardToDraw, List<string> affectedRows) : base(E_SkillType.TRANSFORM_RANDOM.ToString(), triggertype, skillFXPrefabName)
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

    public TransformRandomIntoCardSkill()
    {

    }

    /// <summary>
    /// The target list is copied; the row lists and the _tmpCard, _cardInProcess and
    /// _simulationBoard references are shared with the source.
    /// </summary>
    public TransformRandomIntoCardSkill(TransformRandomIntoCardSkill sk)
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



    public List<E_Row> GetAffectedRows()
    {
        return _affectedRows;
    }

    public override BaseSkill Clone()
    {
        return new TransformRandomIntoCardSkill(this);
    }
    #region Transform random - Implementation

    /// <summary>
    /// Returns false, with completion already fired, when no candidate remains; returns true once a
    /// path has started.
    /// </summary>
    public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        base.Execute(cardInprocess, oncompleteend, simulationBoard);
        // Cleared first so candidates from an earlier run are not reused.
        _cardsTargets.Clear();

        var posibleTargets = new List<CardController>();
        posibleTargets = LogicController.GetPossibleTargetsForSkill(_affectedRows, cardInprocess.who);
        LogicController.RemoveDeadTargets(posibleTargets);

        //Cargamos targets para skill activa
        for (int i = 0; i < posibleTargets.Count; i++)
        {

            // Example: candidates A, B and the owner, with the filter set and only A matching,
            // leave A alone; with NONE, both A and B stay.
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

        // Nulling after the call makes sure completion is reported only once.
        if (_cardsTargets.Count == 0) //end if no targets
        {
            if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
            onCompleteSkillActions = null;
            return false;
        }

        //ramdom
        _tmpCard = _cardsTargets[BoardController.instance.GetRandomNum(0, _cardsTargets.Count)];

        // Simulation changes only the virtual board, with no effects; fast mode changes the live
        // board with no effects.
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
        // The fixed "FrostCharge" effect runs from the owner to the target without a callback; the
        // second effect's completion triggers ApplyEffectAfterFX.
        GameFXController.Instance.ShowSkillFXTarget("FrostCharge", _cardInProcess, _tmpCard, null);
        _tmpCard.DoShakeCard();
        GameFXController.Instance.ShowSkillFXTarget(skillFXName, _cardInProcess, null, ApplyEffectAfterFX);
    }
    private void ApplyEffectAfterFX()
    {
        // Unlike the transform-from skills, the target is transformed here, not the owner. The
        // targets are cleared straight after the call starts.
        LogicController.TransformCard(_tmpCard, _idToDraw, OnCardTransformedFinished);
        _cardsTargets.Clear();

    }
  

    private void OnCardTransformedFinished()
    {
        if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
        onCompleteSkillActions = null;
    }
    private void ApplySkillEffectAI()
    {
        // If _idToDraw is not found, the virtual board stays as it is, but completion still fires.
        var newCardData = UserDataController.instance.cardsDDBB.GetCard(_idToDraw);

        if (newCardData != null)
        {
            // The simulated card is found by the target's row and unique id; if it is missing, no
            // update happens.
            var simCard = _simulationBoard.rows[_tmpCard.GetRow()].GetCard(_tmpCard.uniqueId);
            if (simCard != null)
            {
                // The simulated target keeps its position, side and row and takes only the new
                // card data.
                simCard.UpdateSimulationCardWithNewData(_tmpCard.GetPositionID(), _tmpCard.who, _tmpCard.GetRow(), newCardData);
            }
        }


        _cardsTargets.Clear();
        if (onCompleteSkillActions != null) onCompleteSkillActions(_skillTriggerType);
        onCompleteSkillActions = null;

    }


    #endregion
}
