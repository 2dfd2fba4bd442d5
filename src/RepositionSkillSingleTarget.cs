/*
 * Moves one field card into the row held in convertedToRow, if that row has free space. The card
 * comes from _cardsTargets when it is already filled (as the AI does). Otherwise the skill lists
 * the cards of the local and/or rival field named in the affected rows and highlights them, and a
 * touch runs OnCardTargetTouched. The move then runs at once in simulation or fast mode, or else
 * after the skill FX. The completion callback runs once, at once on a simulation board, or after
 * the live rows have been re-sorted.
 */
using System.Collections.Generic;
using UnityEngine;
using obsaren.game;
using welvalin.util;

[System.Serializable]
public class RepositionSkillSingleTarget : RepositionSkill, ITargeteable
{

    /// <summary>
    /// The card to move. It is set by a preset target, a touch or the rival's random pick, and is
    /// reset to null once the effect is applied.
    /// </summary>
    [SerializeField]
    private CardController _cardToMove;


    //CONSTRUCTOR
    public RepositionSkillSingleTarget(string skilltype, string triggertype, string skillFXPrefabName, string toRow, List<string> affectedRows)
        : base(skilltype, triggertype, skillFXPrefabName, toRow, affectedRows)
    {
    }

    public RepositionSkillSingleTarget() : base() { }
    /// <summary>
    /// _cardsTargets gets a list of its own, but the affected row lists are shared references, so
    /// changing them on a clone also changes the source.
    /// </summary>
    public RepositionSkillSingleTarget(RepositionSkillSingleTarget sk)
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

        _toRowStr = sk._toRowStr;
        _toRow = sk._toRow;
        convertedToRow = sk.convertedToRow;



        _cardToMove = sk._cardToMove;
    }

    public bool IsTargeteable()
    {
        return true;
    }
    public override BaseSkill Clone()
    {
        return new RepositionSkillSingleTarget(this);
    }

    /// <summary>
    /// Returns false when the skill ends at once, which happens with no candidate, the card itself
    /// picked, or no free space. In that case it first runs the completion callback and reports
    /// position -1 and row NONE to the board. It returns true when the move is applied or still
    /// pending, and completion then comes later through SkillFinished.
    /// </summary>
    public override bool Execute(CardController cardInprocess, System.Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        //set params
        base.Execute(cardInprocess, oncompleteend, simulationBoard);
        LogGenerator.Log("REPOSITION SKILL SINGLE TARGET = " + cardInprocess.GetId() + " In Row :" + cardInprocess.GetRow().ToString() + " At Pos: " + cardInprocess.GetPositionID());
        //set target from ai

        if (_cardsTargets.Count > 0)
        {
            LogGenerator.Log("REPOSITION SKILL SINGLE TARGET a target was found by AI= " + _cardsTargets[0].GetId() + " In Row :" + _cardsTargets[0].GetRowPlacement().ToString() + " At Pos: " + _cardsTargets[0].GetPositionID());
            // A preset target takes priority, and because _cardToMove is no longer null it also
            // skips building the candidate list below.
            _cardToMove = _cardsTargets[0];
        }


        //Replacement
        bool hasSpace;
        // Both checks look at the destination row, not the row the target is in now.
        if (_isSimulation)
        {
            hasSpace = _simulationBoard.CheckFreeSpaceInRow(convertedToRow);
        }
        else
        {
            hasSpace = obsaren.game.LogicController.CheckFreeSpaceInRow(convertedToRow);
        }

        //Rearrange  rows
        if (hasSpace && _cardToMove == null)
        {
            // Candidates are gathered only when there is space and nothing was preset, so a full
            // row never highlights any card.
            List<CardController> cardTargets = new List<CardController>();

            if (_affectedRows.Contains(E_Row.RIVAL_FIELD))
            {
                cardTargets.AddRange(obsaren.game.LogicController.GetCardsOnRivalField(cardInprocess.who, true));

            }

            if (_affectedRows.Contains(E_Row.LOCAL_FIELD))
            {
                cardTargets.AddRange(obsaren.game.LogicController.GetCardsOnLocalField(cardInprocess.who, true));

            }


            //filter
            obsaren.game.LogicController.RemoveDeadTargets(cardTargets);
        

            // Each kept candidate gets OnCardTargetTouched as its touch handler and joins
            // _cardsTargets, which the no-target check below counts.
            for (int i = 0; i < cardTargets.Count; i++)
            {
                //spells are not affected...heroes too
                if (cardTargets[i] != cardInprocess && !cardTargets[i].CheckIsHero())
                {
                    //SET LISTENERS TO TARGET SELECTION
                    cardTargets[i].ShowAsPossibleTarget(OnCardTargetTouched);
                    _cardsTargets.Add(cardTargets[i]);
                }
            }

        }






        //Checks No Target...if location in field is not free or theres no target to move
        if (_cardsTargets.Count == 0 || _cardsTargets == null)
        {

            if (onCompleteSkillActions != null)
            { onCompleteSkillActions(_skillTriggerType); }
            onCompleteSkillActions = null;

            BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), _id, -1, E_Row.NONE);
            return false;
        }
        else if (_cardToMove == cardInprocess)
        {
            //Self target..cant select itself to move
            DisableTargetCards();
            if (onCompleteSkillActions != null)
            { onCompleteSkillActions(_skillTriggerType); }
            onCompleteSkillActions = null;

            BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), _id, -1, E_Row.NONE);
            return false;
        }
        else if(!hasSpace)
        {
            // Hides any highlighted candidates before giving up, so no card stays selectable after
            // the skill has ended.
            DisableTargetCards();
            if (onCompleteSkillActions != null)
            { onCompleteSkillActions(_skillTriggerType); }
            onCompleteSkillActions = null;

            BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), _id, -1, E_Row.NONE);
            return false;
        }

        if (_cardToMove != null)
        {
            // Simulation and fast mode skip the FX and move the card at once; otherwise
            // PlaySkillFX moves it when the FX ends.
            if (_isSimulation || Singleton<AppLauncher>.instance.FastModeGameplay)
            {
                ApplySkillEfect();
            }
            else
            {
                PlaySkillFX(_skillFXPrefabName);
            }


        }
        else
        {
            //its the rival and theres no selection..a random will be selected?
            if(cardInprocess.who == E_CardWho.RIVAL && _cardsTargets.Count > 0)
            {
                // With no card chosen, a rival card gets a random candidate from the board's
                // generator. For the local player nothing happens here, and the move waits for
                // OnCardTargetTouched.
                _cardToMove = _cardsTargets[BoardController.instance.GetRandomNum(0,_cardsTargets.Count)];
                DisableTargetCards();

                PlaySkillFX(_skillFXPrefabName);
            }
        }
        
        // True does not mean the card has moved: on the local side the skill may still be waiting
        // for a touch.
        return true;
    }

    /// <summary>
    /// Hides every non-null candidate but leaves _cardsTargets as it is; ApplySkillEfect is what
    /// clears the list.
    /// </summary>
    void DisableTargetCards()
    {
        for (int i = 0; i < _cardsTargets.Count; i++)
        {
            if (_cardsTargets[i] != null)
            {
                _cardsTargets[i].HideAsPossibleTarget();
            }
        }
    }

    /// <summary>
    /// Records the touched card, hides the highlights and stops the turn timer before the FX
    /// starts. The target's position and row are sent to the board before the move, so they
    /// describe where the card is now.
    /// </summary>
    private void OnCardTargetTouched(CardController card)
    {
        

        //[!mandatory] Set this if its the local player...so it can be sent
        _cardToMove = card;
        LogGenerator.Log("REPOSITION SINGLE TARGET WITH TARGET TOUCHED " + _cardToMove.GetId());

        //SET LISTENERS TO TARGET SELECTION
        for (int i = 0; i < _cardsTargets.Count; i++)
        {
            _cardsTargets[i].HideAsPossibleTarget();

        }

        //PAUSE TIMER
        BoardController.instance.StopTurnTimer();
        BoardController.instance.SetClientTargetedCardFromSkill(GetSkillType(), _id, card.GetPositionID(), card.GetRow());
        //SHOW Effect...and implement Effect
        PlaySkillFX(_skillFXPrefabName);

    }


    /// <summary>
    /// The FX runs from the card in process to _cardToMove and calls ApplySkillEfect when it ends,
    /// so _cardToMove must be set before this call.
    /// </summary>
    public override void PlaySkillFX(string skillFXName)
    {

        GameFXController.Instance.ShowSkillFXTarget(skillFXName, _cardInProcess, _cardToMove, ApplySkillEfect);


    }

    private void ApplySkillEfect()
    {

        if (_isSimulation)
        {
            // The cards are counted before any removal, so the moved card goes to the end of the
            // destination row: with 3 cards there, it lands at index 3.
            int nEmplacementInrow = _simulationBoard.GetNumberOfCardsOnRow(convertedToRow);

            // The copy's own instance is looked up by unique id, because _cardToMove can be the
            // live card.
            CardController target = _simulationBoard.GetCardUI(_cardToMove.uniqueId);

      

            //remove it from the normal board
            _simulationBoard.rows[_cardToMove.GetRow()].RemoveCardFromRow(_cardToMove.uniqueId);

            _simulationBoard.rows[convertedToRow].AddCardInPosition(target, nEmplacementInrow);
        }
        else
        {
            obsaren.game.LogicController.RepositionCardToRow(_cardToMove, convertedToRow,OnRepositionCardFinished);
        }


        // Highlights, candidates and the chosen card are cleared in both modes, so the next
        // Execute starts with an empty _cardsTargets.
        obsaren.game.LogicController.HideAllTargets();
               
        _cardsTargets.Clear();
        _cardToMove = null;

        // Only the simulation finishes here; the live path finishes in OnRepositionCardFinished
        // after the animated sorts.
        if (_isSimulation)
        {
            SkillFinished();
        }
    }



    /// <summary>
    /// Both rows are re-sorted, but only the destination row's sort carries SkillFinished, so
    /// completion waits for that animation.
    /// </summary>
    void OnRepositionCardFinished(E_Row previousRow, E_Row to)
    {
        obsaren.game.LogicController.ForceSortRowAnimated(previousRow, null);
        obsaren.game.LogicController.ForceSortRowAnimated(to, SkillFinished);
    }
    /// <summary>
    /// Setting the callback to null after calling it makes later calls do nothing, so completion
    /// fires at most once.
    /// </summary>
    void SkillFinished()
    {
        if (onCompleteSkillActions != null) { onCompleteSkillActions(_skillTriggerType); }
        onCompleteSkillActions = null;

    }


}
