/*
 * Implements a card skill that moves several cards into one destination row (convertedToRow) and
 * then reports completion through onCompleteSkillActions. Execute gathers candidates from the
 * affected rows and drops dead cards, heroes and, for field destinations, spells. It then picks
 * targets according to the _numOfObjectives code and applies the subtype filters. Depending on the
 * mode, the cards are moved all at once on the simulation board, or one at a time on the live
 * board. On the live board, each move's animation callback triggers the next move, with
 * _numRepositions as the shared cursor into _cardsTargets.
 */
using System.Collections.Generic;
using UnityEngine;
using obsaren.game;
using welvalin.util;


/// <summary>
/// Area variant of the reposition skill: one activation can move many cards, chosen by count, by
/// side or as the card itself.
/// </summary>
[System.Serializable]
public class RepositionSkillArea : RepositionSkill
{
   
    /// <summary>
    /// Target selection code: a positive value picks that many random candidates, and 0 takes every
    /// candidate except the acting card. -1 takes all but one random candidate, -2, -3 and -4 take
    /// the RIGHT, LEFT or BOTH side lists, and -5 takes the acting card itself.
    /// </summary>
    [SerializeField]protected int _numOfObjectives;
    /// <summary>
    /// A value of NONE turns this filter off; otherwise only targets carrying this subtype are
    /// kept.
    /// </summary>
    [SerializeField]protected E_CardSubType _onlyAffectsAtType;
    /// <summary>
    /// A value of NONE turns this filter off; otherwise targets carrying this subtype are dropped.
    /// </summary>
    [SerializeField]protected E_CardSubType _avoidsType;
    [SerializeField]protected string _onlyAffectsAtTypeStr=string.Empty;
    [SerializeField]protected string _avoidsTypeStr=string.Empty;

    /// <summary>
    /// Index of the target currently being moved during the live chain. It is reset to 0 whenever
    /// the chain ends or a new Execute starts.
    /// </summary>
    int _numRepositions;


    //Constructor
    public RepositionSkillArea(string skilltype, string triggertype, string skillFXPrefabName, string toRow, int numobjectives, string onlyAffectsAtType, string avoidType, List<string> affectedRows)
        : base(skilltype, triggertype, skillFXPrefabName, toRow, affectedRows)
    {
        // Both strings must name E_CardSubType members, because System.Enum.Parse throws on an
        // empty or unknown name. A skill with no subtype filter therefore needs the name "NONE"
        // rather than an empty string.
        _onlyAffectsAtTypeStr = onlyAffectsAtType;
        _avoidsTypeStr = avoidType;
        _onlyAffectsAtType = (E_CardSubType)System.Enum.Parse(typeof(E_CardSubType), _onlyAffectsAtTypeStr);
        _avoidsType = (E_CardSubType)System.Enum.Parse(typeof(E_CardSubType), _avoidsTypeStr);

        _numOfObjectives = numobjectives;
    }

    public RepositionSkillArea() : base() { }
    /// <summary>
    /// Copy constructor used by Clone. The target list gets its own new List, while the affected
    /// rows, simulation board and card in process are copied by reference.
    /// </summary>
    public RepositionSkillArea(RepositionSkillArea sk)
    {
        _id = sk._id;
        _skillFXPrefabName = sk._skillFXPrefabName;
        _skillTypeStr = sk._skillTypeStr;
        _skillType = sk._skillType;

        _skillTriggerTypeStr = sk._skillTriggerTypeStr;
        _skillTriggerType = sk._skillTriggerType;

        // Each clone needs a separate list because Execute clears and refills it.
        _cardsTargets = (sk._cardsTargets == null) ? null : new List<CardController>(sk._cardsTargets);

        _simulationBoard = sk._simulationBoard;
        _isSimulation = sk._isSimulation;

        _cardInProcess = sk._cardInProcess;

        _affectedRowsStr = sk._affectedRowsStr;
        _affectedRows = sk._affectedRows;

        _numOfObjectives = sk._numOfObjectives;
        _onlyAffectsAtType = sk._onlyAffectsAtType;
        _onlyAffectsAtTypeStr = sk._onlyAffectsAtTypeStr;

        _avoidsType = sk._avoidsType;
        _avoidsTypeStr = sk._avoidsTypeStr;


        convertedToRow = sk.convertedToRow;
        _toRowStr = sk._toRowStr;
        _toRow = sk._toRow;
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
        return new RepositionSkillArea(this);
    }

    /// <summary>
    /// Returns false, after firing the completion callback itself, when no target survives
    /// selection and filtering. Returns true once the moves have been started; in the FX path they
    /// finish asynchronously, and the callback fires at the end of the chain.
    /// </summary>
    public override bool Execute(CardController cardInprocess, System.Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        //set params
        base.Execute(cardInprocess, oncompleteend, simulationBoard);
        LogGenerator.Log("REPOSITION SKILL AREA " + cardInprocess.GetId() + " In Row :" + cardInprocess.GetRow().ToString() + " At Pos: " + cardInprocess.GetPositionID() + " with WHO " + cardInprocess.who.ToString());

        // _cardsTargets must be non-null here; it is emptied so that targets left over from a
        // previous run are not reused.
        _numRepositions = 0;
        _cardsTargets.Clear();




        List<CardController> possibleTargets = new List<CardController>();




        if (_affectedRows.Contains(E_Row.RIVAL_FIELD))
        {
            LogGenerator.Log("REPOSITION SKILL AREA found rival_field with card who " + cardInprocess.who.ToString());
            possibleTargets.AddRange(obsaren.game.LogicController.GetCardsOnRivalField(cardInprocess.who, true));
        }

        if (_affectedRows.Contains(E_Row.LOCAL_FIELD))
        {
            LogGenerator.Log("REPOSITION SKILL AREA found local_field with card who " + cardInprocess.who.ToString());
            possibleTargets.AddRange(obsaren.game.LogicController.GetCardsOnLocalField(cardInprocess.who, true));

        }

        // LOCAL_HAND adds no candidates.
        if (_affectedRows.Contains(E_Row.LOCAL_HAND))
        {

        }

        if (_affectedRows.Contains(E_Row.RIVAL_HAND))
        {
            LogGenerator.Log("REPOSITION SKILL AREA found rival_hand with card who " + cardInprocess.who.ToString());
            possibleTargets.AddRange(obsaren.game.LogicController.GetCardsOnRivalHand(cardInprocess.who));

        }

        // Removes dead cards first, before the spell and hero filter runs, so that filter only
        // sees living candidates.
        obsaren.game.LogicController.RemoveDeadTargets(possibleTargets);

        //filter out spells for field rows
        for (int i = possibleTargets.Count - 1; i > -1; i--)
        {
            if(_toRow == E_Row.LOCAL_FIELD || _toRow == E_Row.RIVAL_FIELD)
            {
                if(possibleTargets[i].GetCardType()==E_CardType.SPELL)
                {
                    possibleTargets.RemoveAt(i);
                    continue;
                }
            }

            if(possibleTargets[i].CheckIsHero())
            {
                possibleTargets.RemoveAt(i);
                continue;
            }
        }


        //initial check
        if (possibleTargets != null && possibleTargets.Count > 0) { }
        else
        {
            //there is no one to be repositioned??
            if (onCompleteSkillActions != null) { onCompleteSkillActions(_skillTriggerType); }
            onCompleteSkillActions = null;


            return false;
        }




        //set all targets
        if (_numOfObjectives < 0)
        {
            //these are the possible skill triggered by enum ALLYOPPONENTANY ALLYOPPONENTY ANY...so they have priority over everything else

            //All
            if (_numOfObjectives == -1)
            {

                
                // Example: with 4 candidates, all 4 are copied and one random index is removed,
                // leaving 3 targets. With a single candidate nothing is added, so the empty-target
                // check below ends the skill.
                if(possibleTargets.Count>1)
                {
                    
                    //this is against spells
                    _cardsTargets.AddRange(possibleTargets);
                    _cardsTargets.RemoveAt(BoardController.instance.GetRandomNum(0, _cardsTargets.Count));
                    
                }
                else
                {
                    possibleTargets.Clear();
                }

               
            }

            //Row Opponent skill..the orig skill is triggered by the rival
            if (_numOfObjectives == -2)
            {
                if(_isSimulation)
                {
                    // These codes replace the whole target list with the side list from the
                    // simulation or live board. The spell and hero filtering done on the
                    // candidates does not apply to that list.
                    _cardsTargets = simulationBoard.GetCardsOnSide(E_Side.RIGHT, cardInprocess);
                }
                else
                {
                    _cardsTargets = obsaren.game.LogicController.GetCardsOnSide(E_Side.RIGHT, cardInprocess);
                }
               

                
            }

            //Row Ally skill --the orig skill is triggered by the local player
            if (_numOfObjectives == -3)
            {
                if (_isSimulation)
                {
                    _cardsTargets = simulationBoard.GetCardsOnSide(E_Side.LEFT, cardInprocess);
                }
                else
                {
                    _cardsTargets = obsaren.game.LogicController.GetCardsOnSide(E_Side.LEFT, cardInprocess);
                }

                
            }

            //Row Both skill --the orig skill is triggered by the card creator
            if (_numOfObjectives == -4)
            {
                if (_isSimulation)
                {
                    _cardsTargets = simulationBoard.GetCardsOnSide(E_Side.BOTH, cardInprocess);
                }
                else
                {
                    _cardsTargets = obsaren.game.LogicController.GetCardsOnSide(E_Side.BOTH, cardInprocess);
                }


              
            }

            //Self skill
            if (_numOfObjectives == -5)
            {
                // Both modes add the acting card itself as the only target.
                if (_isSimulation)
                {
                    _cardsTargets.Add(cardInprocess);
                }
                else
                {
                    _cardsTargets.Add(cardInprocess);
                }

              
            }

        }
        else if (_numOfObjectives == 0)//0: all...if the number is 0 it means all
        {
            _cardsTargets.AddRange(possibleTargets);//to avoid assigning a value ot a reference

            // Drops the acting card so it does not move itself.
            for(int i=0;i<_cardsTargets.Count;i++)
            {
                if (_cardsTargets[i].uniqueId == cardInprocess.uniqueId)
                {
                    _cardsTargets.RemoveAt(i);
                }
            }

        }
        else
        {
            // Example: with 5 candidates and _numOfObjectives 2, two random indices are drawn.
            // Each pick is removed from the candidates, so the same card cannot be chosen twice.
            // With 2 or fewer candidates, all of them are taken.
            if (possibleTargets.Count > _numOfObjectives)
            { //this is against spells

                CardController finalTarget;
                for (int i = 0; i < _numOfObjectives; i++)
                {
                    LogGenerator.Log("REPOSITION SKILL AREA with total targets= " + possibleTargets.Count.ToString());
                    finalTarget = possibleTargets[BoardController.instance.GetRandomNum(0, possibleTargets.Count)];
                    LogGenerator.Log("REPOSITION SKILL AREA with possible target " + finalTarget.GetId());

                    _cardsTargets.Add(finalTarget);
                    possibleTargets.Remove(finalTarget);
                }



            }
            else
            {
                LogGenerator.Log("REPOSITION SKILL AREA to get all targets");
               
                _cardsTargets.AddRange(possibleTargets);
            }
        }




        //Avoid a specific type
        if (_avoidsType != E_CardSubType.NONE)
        {
            // The i-- step re-checks the index after RemoveAt, because removal shifts the next
            // entry into it.
            for (int i = 0; i < _cardsTargets.Count; i++)
            {
                if (_cardsTargets[i].GetCardSubTypes().Contains(_avoidsType))
                {
                    _cardsTargets.RemoveAt(i);
                    i--;
                }
            }
        }

        //Only affect this type
        if (_onlyAffectsAtType != E_CardSubType.NONE)
        {
            // Same index correction as the avoid filter, but it keeps only the targets that have
            // the subtype.
            for (int i = 0; i < _cardsTargets.Count; i++)
            {
                //this only affects a type..if not of that type..remove
                if (!_cardsTargets[i].GetCardSubTypes().Contains(_onlyAffectsAtType))
                {
                    _cardsTargets.RemoveAt(i);
                    i--;
                }
            }
        }



        //check if no target after filter
        if (_cardsTargets != null && _cardsTargets.Count > 0)
        { }
        else
        {

            //there is no one to be repositioned??
            if (onCompleteSkillActions != null) { onCompleteSkillActions(_skillTriggerType); }
            onCompleteSkillActions = null;

            return false;
        }


        // The simulation moves everything synchronously. Fast mode skips the FX and starts the
        // live chain directly, while normal play starts the chain from the FX callback.
        if (_isSimulation)
        {
            ApplySkillEfectForAI();
        }
        else if (Singleton<AppLauncher>.instance.FastModeGameplay)
        {
            ApplyOneEffect();
        }
        else
        {
            PlaySkillFX(_skillFXPrefabName);
        }
        
        return true;
    }

    /// <summary>
    /// Plays one effect, and its completion callback starts the reposition chain through
    /// ApplyOneEffect. Only field rows are considered for the area FX.
    /// </summary>
    public override void PlaySkillFX(string skillFXName)
    {
        List<E_Row> rowsToShowFX = new List<E_Row>();
        
        
        // Affected rows are written from the local player's point of view, so a rival card swaps
        // LOCAL_FIELD and RIVAL_FIELD to mark its own side.
        if(_cardInProcess.who == E_CardWho.LOCAL)
        {
            //for local use the same rows the are written
            if (_affectedRows.Contains(E_Row.LOCAL_FIELD))
            {
                rowsToShowFX.Add(E_Row.LOCAL_FIELD);
            }

            if (_affectedRows.Contains(E_Row.RIVAL_FIELD))
            {
                rowsToShowFX.Add(E_Row.RIVAL_FIELD);
            }
        }
        else
        {
            //to show and affect the one that is playing this is aPLACE on the rival side...so invert the list
            if (_affectedRows.Contains(E_Row.LOCAL_FIELD))
            {
                rowsToShowFX.Add(E_Row.RIVAL_FIELD);
            }

            if (_affectedRows.Contains(E_Row.RIVAL_FIELD))
            {
                rowsToShowFX.Add(E_Row.LOCAL_FIELD);
            }
        }



        //one for all
        if(_numOfObjectives==0)
        {
          
            GameFXController.Instance.ShowSkillFXArea(skillFXName, rowsToShowFX, ApplyOneEffect);

        }
        else//all the rest
        {
           
            GameFXController.Instance.ShowSkillFXTarget(skillFXName, _cardInProcess, null, ApplyOneEffect);
        }

    }
    /// <summary>
    /// Moves the target at _numRepositions into the destination row when that row has free space.
    /// If the row is full, the cursor and list are reset and the skill finishes, so remaining
    /// targets are not moved.
    /// </summary>
    private void ApplyOneEffect()
    {

        if (_isSimulation)
        {
            bool hasSpace = _simulationBoard.CheckFreeSpaceInRow(convertedToRow);
            if (hasSpace)
            {

                // The current card count is used as the insert position, which appends the card
                // after the cards already in the row.
                int nEmplacementInrow = _simulationBoard.GetNumberOfCardsOnRow(convertedToRow);

                // Looks up the simulation board's own card by uniqueId, then removes it by id from
                // the row the target reports.
                CardController target = _simulationBoard.GetCardUI(_cardsTargets[_numRepositions].uniqueId);

                //remove it from the normal board
                _simulationBoard.rows[_cardsTargets[_numRepositions].GetRow()].RemoveCardFromRow(_cardsTargets[_numRepositions].uniqueId);


                _simulationBoard.rows[convertedToRow].AddCardInPosition(target, nEmplacementInrow);

              
               
            }
            else
            {
                _numRepositions = 0;
                _cardsTargets.Clear();
                SkillFinished();
            }
        }
        else
        {
            bool hasSpace = obsaren.game.LogicController.CheckFreeSpaceInRow(convertedToRow);
            if (hasSpace)
            {
                obsaren.game.LogicController.HideAllTargets();
                LogGenerator.Log("REPOSITION SKILL AREA with final target found to reposition= " + _cardsTargets[_numRepositions].GetId());
                // Continues in OnRepositionCardFinished once the move completes, which keeps one
                // move running at a time.
                obsaren.game.LogicController.RepositionCardToRow(_cardsTargets[_numRepositions],convertedToRow,OnRepositionCardFinished);
                
            }
            else
            {
                _numRepositions = 0;
                _cardsTargets.Clear();
                SkillFinished();
            }
        }
       
    }

    /// <summary>
    /// Advances the cursor after a finished move and either moves the next target or ends the
    /// chain. It resets the state first, so a later Execute starts clean.
    /// </summary>
    void CheckNextReposition()
    {
        _numRepositions++;
        if (_numRepositions < _cardsTargets.Count)
        {
            ApplyOneEffect();
        }
        else
        {
            _numRepositions = 0;
            _cardsTargets.Clear();

            SkillFinished();
        }
    }

    /// <summary>
    /// Sorts a row with animation and no completion callback.
    /// </summary>
    private void ForceSortRow(E_Row row)
    {
        obsaren.game.LogicController.ForceSortRowAnimated(row, null);
         
    }

    /// <summary>
    /// Clearing after the call means repeated calls fire the callback at most once.
    /// </summary>
    void SkillFinished()
    {
        if (onCompleteSkillActions != null) { onCompleteSkillActions(_skillTriggerType); onCompleteSkillActions = null; }
    }

    #region AI_METHODS

    /// <summary>
    /// Simulation counterpart of the live chain: it moves every target in one loop with no
    /// animation. A target is skipped when the destination row is full at its turn.
    /// </summary>
    void ApplySkillEfectForAI()
    {
        bool rowsAreSorted = false;

        for (int i = 0; i < _cardsTargets.Count; i++)
        {

            bool hasSpace = _simulationBoard.CheckFreeSpaceInRow(convertedToRow);
            if (hasSpace)
            {

                int nEmplacementInrow = _simulationBoard.GetNumberOfCardsOnRow(convertedToRow);

                CardController target = _simulationBoard.GetCardUI(_cardsTargets[i].uniqueId);

            

                //remove it from the normal board
                _simulationBoard.rows[_cardsTargets[i].GetRow()].RemoveCardFromRow(_cardsTargets[i].uniqueId);


                _simulationBoard.rows[convertedToRow].AddCardInPosition(target, nEmplacementInrow);
            }
        }

        //after finishing repotioning calculating impact...Hide cards
        obsaren.game.LogicController.HideAllTargets();

        // Clears the targets so they do not carry over into the next Execute.
        _cardsTargets.Clear();
        

        // rowsAreSorted is never set true, so the callback is invoked here and then cleared.
        if (!rowsAreSorted)
        {
            if (onCompleteSkillActions != null) { onCompleteSkillActions(_skillTriggerType); }
            onCompleteSkillActions = null;
        }

        return;

    }


    #endregion

    /// <summary>
    /// Re-sorts the source row first, then the destination row. The next move starts only from the
    /// destination sort's callback, so rows settle before the next card moves.
    /// </summary>
    void OnRepositionCardFinished(E_Row previousRow, E_Row to)
    {
        obsaren.game.LogicController.ForceSortRowAnimated(previousRow, null);
        obsaren.game.LogicController.ForceSortRowAnimated(to, CheckNextReposition);
    }

}
