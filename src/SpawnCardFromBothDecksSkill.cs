/*
 * Runs two SpawnCardSkill draws from the deck, one after the other. The first uses the first-card
 * settings for the owner of the card in process. The second uses the second-card settings after
 * InvertWho flips that card's owner. The second draw starts only from the first one's completion
 * callback, and the owner is flipped back before this skill's own completion fires once.
 */
using System.Collections.Generic;
using UnityEngine;
using obsaren.game;
using welvalin.util;

[System.Serializable]
public class SpawnCardFromBothDecksSkill : BaseSkill
{

    /// <summary>
    /// Both are built anew on each Execute, so the copy constructor leaves them null.
    /// </summary>
    SpawnCardSkill _spawnLocal;
    SpawnCardSkill _spawnRival;

    [SerializeField]
    protected int _numOfDraws;
    [SerializeField]
    protected int _numOfDrawsSecondCard;
    [SerializeField]
    protected E_CardSubType _ofType;
    [SerializeField]
    protected E_CardSubType _ofTypeSecondCard;
    [SerializeField]
    protected string _cardIDToDraw = string.Empty;
    [SerializeField]
    protected string _cardIDToDrawSecondCard = string.Empty;
    [SerializeField]
    protected string _ofTypeStr = string.Empty;
    [SerializeField]
    protected string _ofTypeStrSecondCard = string.Empty;
    [SerializeField]
    protected List<string> _affectedRowsStr = new List<string>();
    [SerializeField]
    protected List<E_Row> _affectedRows = new List<E_Row>();
    [SerializeField]
    protected List<string> _affectedRowsStrSecondCard = new List<string>();
    [SerializeField]
    protected List<E_Row> _affectedRowsSecondCard = new List<E_Row>();

  


    //CONSTRUCTOR
    public SpawnCardFromBothDecksSkill(string triggertype, string skillFXPrefabName, int numOfDraws, string cardIDToDraw, string ofTypeStr, List<string> affectedRows,
        int numOfDrawsSecondCard, string cardIDToDrawSecond, string ofTypeStrSecondCard, List<string> affectedRowsSecondCard) : base(E_SkillType.SPAWN_CARD_FROM_BOTH_DECKS.ToString(), triggertype, skillFXPrefabName)
    {

        // The string lists are kept as given and also parsed into E_Row values. A null list fails
        // at Count, and Enum.Parse throws for any name not in E_Row.
        _affectedRowsStr = affectedRows;
        for (int i = 0; i < _affectedRowsStr.Count; i++)
        {
            _affectedRows.Add((E_Row)System.Enum.Parse(typeof(E_Row), _affectedRowsStr[i]));
        }

        _affectedRowsStrSecondCard = affectedRowsSecondCard;
        for (int i = 0; i < _affectedRowsStrSecondCard.Count; i++)
        {
            _affectedRowsSecondCard.Add((E_Row)System.Enum.Parse(typeof(E_Row), _affectedRowsStrSecondCard[i]));
        }

        _ofTypeStr = ofTypeStr;
        // Enum.Parse throws on an empty or unknown name, so both subtype strings must name an
        // E_CardSubType value.
        _ofType = (E_CardSubType)System.Enum.Parse(typeof(E_CardSubType), _ofTypeStr);

        _ofTypeStrSecondCard = ofTypeStrSecondCard;
        _ofTypeSecondCard = (E_CardSubType)System.Enum.Parse(typeof(E_CardSubType), _ofTypeStrSecondCard);


        _numOfDraws = numOfDraws;
        _numOfDrawsSecondCard = numOfDrawsSecondCard;
        _cardIDToDraw = cardIDToDraw;

        _cardIDToDrawSecondCard = cardIDToDrawSecond;

    }

    public SpawnCardFromBothDecksSkill() : base() { }

    /// <summary>
    /// The four row lists are shared with the source rather than copied.
    /// </summary>
    public SpawnCardFromBothDecksSkill(SpawnCardFromBothDecksSkill sk)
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

        _numOfDraws = sk._numOfDraws;
        _cardIDToDraw = sk._cardIDToDraw;

        _ofType = sk._ofType;
        _ofTypeStr = sk._ofTypeStr;

        _ofTypeSecondCard= sk._ofTypeSecondCard;
        _ofTypeStrSecondCard = sk._ofTypeStrSecondCard;

        _numOfDrawsSecondCard = sk._numOfDrawsSecondCard;
        _cardIDToDrawSecondCard = sk._cardIDToDrawSecondCard;


        _affectedRowsStrSecondCard = sk._affectedRowsStrSecondCard;
        _affectedRowsSecondCard = sk._affectedRowsSecondCard;

    }

    public List<E_Row> GetAffectedRows()
    {
        return _affectedRows;
    }

    public List<E_Row> GetAffectedRowsSecondCard()
    {
        return _affectedRowsSecondCard;
    }

    public override BaseSkill Clone()
    {
        return new SpawnCardFromBothDecksSkill(this);
    }

    /// <summary>
    /// This skill plays no FX of its own; its prefab name is passed to both inner spawn skills.
    /// </summary>
    public override void PlaySkillFX(string skillFXName)
    { }

    /// <summary>
    /// Always returns true. The work goes on in OnCompleteTriggerSpawnCardLocal, and the caller's
    /// callback runs only after the second draw has ended.
    /// </summary>
    public override bool Execute(CardController cardInprocess, System.Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        //set params
        base.Execute(cardInprocess, oncompleteend, simulationBoard);

        _spawnLocal = new SpawnCardSkill(E_SkillType.NONE.ToString(), E_SkillTriggerType.BATTLECRY.ToString(), _skillFXPrefabName, _numOfDraws, E_CardContainer.DECK.ToString(), _cardIDToDraw, _ofTypeStr, _affectedRowsStr);

        // Passing simulationBoard keeps the first draw on the same board copy as the outer skill.
        _spawnLocal.Execute(cardInprocess, OnCompleteTriggerSpawnCardLocal, simulationBoard);


        return true;
    }

    void OnCompleteTriggerSpawnCardLocal(E_SkillTriggerType trigger)
    {
      
        _spawnRival= new SpawnCardSkill(E_SkillType.SPAWN_CARD.ToString(), E_SkillTriggerType.BATTLECRY.ToString(), _skillFXPrefabName, _numOfDrawsSecondCard, E_CardContainer.DECK.ToString(), _cardIDToDrawSecondCard, _ofTypeStrSecondCard, _affectedRowsStrSecondCard);

        // Flipping the owner makes the second draw act for the other side; the card stays flipped
        // until OnCompleteTriggerSpawnCardRival runs.
        _cardInProcess.InvertWho();

        // The stored _simulationBoard is used, so the second draw runs on the same board as the
        // first.
        _spawnRival.Execute(_cardInProcess, OnCompleteTriggerSpawnCardRival, _simulationBoard);

       

    }

    void OnCompleteTriggerSpawnCardRival(E_SkillTriggerType trigger)
    {

        // The owner is restored before completion, so code that runs after the skill sees the card
        // as it was before.
        _cardInProcess.InvertWho();

        // The trigger passed on is the one the second inner skill reports, not this skill's own
        // _skillTriggerType.
        if (onCompleteSkillActions != null) { onCompleteSkillActions(trigger); }
        onCompleteSkillActions = null;
    }

}
