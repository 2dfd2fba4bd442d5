/*
 * Puts one or more cards onto a board row, taking them from the owner's deck or cementery, or
 * creating them through the cardsDDBB lookup when the source is VOID. Execute fills the shared
 * DrawData record with the source, the target row (mirrored for a rival card), an optional card id
 * or subtype filter and the draw count. It then checks that the source can supply a card and that
 * the row has room, and reports failure through the completion callback. In simulation or fast
 * mode, ApplySkillEfect places every card in one synchronous loop. Otherwise the skill FX plays
 * first, and ApplyOneEffectOnly places one card at a time, with CheckMoreSpawns and the
 * _numOfSpawns counter chaining each next placement. Both paths end by invoking the inherited
 * onCompleteSkillActions callback and then clearing it.
 */
using DG.Tweening;
using welvalin.util;
using obsaren.game;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// All settings are serialized fields. The string forms hold the raw names, and the constructors
/// parse them into the enum fields the logic reads. _health of -1 means no health or attribute
/// override.
/// </summary>
[System.Serializable]
public class SpawnCardSkill : BaseSkill
{
    /// <summary>
    /// How many placements one execution attempts. A placement that finds no room or gets no card
    /// still counts toward this number.
    /// </summary>
    [SerializeField]
    protected int _numOfDraws;
    /// <summary>
    /// An empty value means no specific card, so the source supplies any card or the next one that
    /// matches _ofType.
    /// </summary>
    [SerializeField]
    protected string _cardIDToDraw = string.Empty;
    /// <summary>
    /// NONE means no subtype filter when checking or drawing from the deck or cementery.
    /// </summary>
    [SerializeField]
    protected E_CardSubType _ofType;
    [SerializeField]
    protected string _ofTypeStr = string.Empty;
    [SerializeField]
    protected List<string> _affectedRowsStr = new List<string>();
    /// <summary>
    /// The first entry is the target row. For a rival card, the mirroring in Execute can choose a
    /// different entry instead.
    /// </summary>
    [SerializeField]
    protected List<E_Row> _affectedRows = new List<E_Row>();
    /// <summary>
    /// The container the cards come from. Only DECK, CEMENTERY and VOID are handled, and any other
    /// value makes Execute report that no draw is possible.
    /// </summary>
    [SerializeField]
    protected E_CardContainer _from;
    [SerializeField]
    protected string _fromStr = string.Empty;
    /// <summary>
    /// Per-execution working state filled by Execute and read by both placement paths. It is a
    /// struct, so the copy constructor copies it by value.
    /// </summary>
    [SerializeField]
    private DrawData _drawData = new DrawData();
    /// <summary>
    /// The most recently placed card. Each successful placement overwrites it, so after several
    /// draws it holds the last one.
    /// </summary>
    [SerializeField]
    private CardController _cardSpawnned = null;
    /// <summary>
    /// -1 disables the override. Any other value, including 0, makes the placement code create
    /// cards with this health and _attributes.
    /// </summary>
    [SerializeField]
    protected int _health;
    [SerializeField]
    protected List<E_AttributeType> _attributes;

  /// <summary>
  /// Throws ArgumentException from Enum.Parse if from, ofTypeStr or any row string is not an exact
  /// enum member name. A null affectedRows fails on Count. This constructor sets _health to -1, so
  /// no override applies.
  /// </summary>
  public SpawnCardSkill(string skilltype, string triggertype, string skillFXPrefabName, int numOfDraws, string from, string cardIDToDraw, string ofTypeStr, List<string> affectedRows) : base(skilltype, triggertype, skillFXPrefabName)
    {
        _fromStr = from;
        _from = (E_CardContainer)Enum.Parse(typeof(E_CardContainer), _fromStr);
        _affectedRowsStr = affectedRows;
        // Appends to the list created by the field initializer, so _affectedRows keeps the same
        // order as the strings. Duplicates are kept.
        for (int i = 0; i < _affectedRowsStr.Count; i++)
        {
            _affectedRows.Add((E_Row)Enum.Parse(typeof(E_Row), _affectedRowsStr[i]));
        }
        _ofTypeStr = ofTypeStr;
        _ofType = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), _ofTypeStr);
        _numOfDraws = numOfDraws;
        _cardIDToDraw = cardIDToDraw;
        _health = -1;
        _attributes = new List<E_AttributeType>();
    }

    /// <summary>
    /// Same parsing rules as the constructor above. The given health and attribute list are stored
    /// as they are, so passing -1 still disables the override.
    /// </summary>
    public SpawnCardSkill(string skilltype, string triggertype, string skillFXPrefabName, int numOfDraws, string from, string cardIDToDraw, string ofTypeStr, int health, List<E_AttributeType> attributes, List<string> affectedRows) : base(skilltype, triggertype, skillFXPrefabName)
    {
        _fromStr = from;
        _from = (E_CardContainer)Enum.Parse(typeof(E_CardContainer), _fromStr);
        _affectedRowsStr = affectedRows;
        for (int i = 0; i < _affectedRowsStr.Count; i++)
        {
            _affectedRows.Add((E_Row)Enum.Parse(typeof(E_Row), _affectedRowsStr[i]));
        }
        _ofTypeStr = ofTypeStr;
        _ofType = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), _ofTypeStr);
        _numOfDraws = numOfDraws;
        _cardIDToDraw = cardIDToDraw;
        _health = health;
        _attributes = attributes;
    }

  /// <summary>
  /// Leaves every field at its initializer value. That means _health is 0 rather than -1, and
  /// _attributes is null, and the placement code treats a 0 health as an override.
  /// </summary>
  public SpawnCardSkill() {}

  /// <summary>
  /// Copies all state, including the base fields and the current _drawData. The lists
  /// _affectedRows, _affectedRowsStr and _attributes are shared by reference with the source
  /// instance, while _cardsTargets gets its own list. _numOfSpawns is not copied, so a clone starts
  /// its chain at 0.
  /// </summary>
  public SpawnCardSkill(SpawnCardSkill sk)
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
        _fromStr = sk._fromStr;
        _from = sk._from;
        _ofType = sk._ofType;
        _ofTypeStr = sk._ofTypeStr;
        _drawData = sk._drawData;
        _cardSpawnned = sk._cardSpawnned;
        _numOfDraws = sk._numOfDraws;
        _health = sk._health;
        _attributes = sk._attributes;
    }

    /// <summary>
    /// The configured draw count, not the number of cards actually placed.
    /// </summary>
    public int GetNumOfDraws()
    {
        return _numOfDraws;
    }

    

    public E_CardContainer GetFrom()
    {
        return _from;
    }

    public string GetCardIDToDraw()
    {
        return _cardIDToDraw;
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by a caller also reach every clone that
    /// shares it.
    /// </summary>
    public List<E_Row> GetAffectedRows()
    {
        return _affectedRows;
    }

    public E_CardSubType GetOfType()
    {
        return _ofType;
    }

    /// <summary>
    /// Null until a placement succeeds. The copy constructor carries it over to clones.
    /// </summary>
    public CardController GetCardSpawnned()
    {
        return _cardSpawnned;
    }

    /// <summary>
    /// The clone shares list references with this instance, as described on the copy constructor.
    /// </summary>
    public override BaseSkill Clone()
    {
        return new SpawnCardSkill(this);
    }

    /// <summary>
    /// Returns false, after invoking oncompleteend synchronously, when the row is full or the
    /// source cannot supply a card. Returns true when placement has started, either finished
    /// already (simulation or fast mode) or pending behind the FX and spawn animations.
    /// </summary>
    public override bool Execute(CardController cardInprocess, Action<E_SkillTriggerType> oncompleteend, VirtualBoard simulationBoard = null)
    {
        // The placement methods read _isSimulation, _simulationBoard, _cardInProcess and
        // onCompleteSkillActions. This class assigns those fields only in its copy constructor, so
        // this call has to come before everything below.
        base.Execute(cardInprocess, oncompleteend, simulationBoard);

        // LOG OF SKILL EXECUTED
        LogGenerator.Log("SPAWN SKILL = " + cardInprocess.GetId() + " In Row :" + cardInprocess.GetRow() + " At Pos: " + cardInprocess.GetPositionID());

        // The source deck and cementery always belong to the casting card's owner, even when the
        // target row is mirrored to the other side.
        E_CardWho _who = cardInprocess.who;
        // _drawData lives on the instance between executions, so both flags are reset before they
        // are recomputed.
        _drawData.hasSpace = false;
        _drawData.isPossibleDraw = false;
        _drawData.numDraws = _numOfDraws;
        // Reads index 0, so an empty _affectedRows throws ArgumentOutOfRangeException here.
        _drawData.to = _affectedRows[0];
        _drawData.instigatorId = cardInprocess.GetId();

        // Rows are written from the local player's view, so a rival card's target is flipped. The
        // checks run in a fixed order and the first match wins. For example, a rival card with
        // rows [LOCAL_HAND, LOCAL_FIELD] targets RIVAL_FIELD, not RIVAL_HAND, because LOCAL_FIELD
        // is tested first. If none of the four rows is present, the target stays as
        // _affectedRows[0].
        if (cardInprocess.who == E_CardWho.RIVAL)
        {
            if (_affectedRows.Contains(E_Row.LOCAL_FIELD))
            {
                _drawData.to = E_Row.RIVAL_FIELD;
            }
            else if (_affectedRows.Contains(E_Row.RIVAL_FIELD))
            {
                _drawData.to = E_Row.LOCAL_FIELD;
            }
            else if (_affectedRows.Contains(E_Row.LOCAL_HAND))
            {
                _drawData.to = E_Row.RIVAL_HAND;
            }
            else if (_affectedRows.Contains(E_Row.RIVAL_HAND))
            {
                _drawData.to = E_Row.LOCAL_HAND;
            }
        }

        // The from-branches only set isPossibleDraw. The actual card is taken later, so the source
        // is checked once here and not again before each extra draw. With numDraws of 3 and a deck
        // holding 1 card, only the first draw is covered by this check. The source is read from
        // the board that is being changed, as the draws themselves are.
        DeckData sourceDeck = _isSimulation ? _simulationBoard.GetDeck(_who) : BoardController.instance.GetDeck(_who);
        List<CardData> sourceCementery = _isSimulation ? _simulationBoard.GetCementery(_who) : BoardController.instance.GetCementery(_who);
        // Exactly one branch sets _drawData.from. With any other container, from keeps its
        // previous value and isPossibleDraw stays false, so the check below returns false.
        if (_from == E_CardContainer.DECK)
        {
            LogGenerator.Log("SPAWN SKILL from deck");
            _drawData.from = E_CardContainer.DECK;
            if (string.IsNullOrEmpty(_cardIDToDraw))
            {
                _drawData.id = string.Empty;
                // With no id and no subtype, any card in the deck will do. An empty deck (Count of
                // 0) means no draw.
                if (_ofType == E_CardSubType.NONE)
                {
                    if (sourceDeck.Count() > 0)
                    {
                        _drawData.isPossibleDraw = true;
                    }
                }
                else
                {
                    // With a subtype, it is enough that at least one card in the deck lists that
                    // subtype.
                    if (sourceDeck.GetCards().Exists(c => c.subTypes.Contains(_ofType)))
                    {
                        _drawData.isPossibleDraw = true;
                    }
                }
            }
            else
            {
                _drawData.id = _cardIDToDraw;
                // With a specific id, only that card's presence is checked. Any _ofType is not
                // checked against it.
                if (sourceDeck.CheckIfCardExist(_cardIDToDraw))
                {
                    _drawData.isPossibleDraw = true;
                }
            }
        }
        else if (_from == E_CardContainer.CEMENTERY)
        {
            // Mirrors the deck rules, but reads the owner's cementery list directly.
            LogGenerator.Log("SPAWN SKILL from cementery");
            _drawData.from = E_CardContainer.CEMENTERY;
            if (string.IsNullOrEmpty(_cardIDToDraw))
            {
                _drawData.id = string.Empty;
                if (_ofType == E_CardSubType.NONE)
                {
                    if (sourceCementery.Count > 0)
                    {
                        _drawData.isPossibleDraw = true;
                    }
                }
                else
                {
                    if (sourceCementery.Exists(c => c.subTypes.Contains(_ofType)))
                    {
                        _drawData.isPossibleDraw = true;
                    }
                }
            }
            else
            {
                _drawData.id = _cardIDToDraw;
                // The loop has no break, so several copies of the id simply set the flag again.
                foreach (CardData card in sourceCementery)
                {
                    if (card.id == _cardIDToDraw)
                    {
                        _drawData.isPossibleDraw = true;
                    }
                }
            }
        }
        else if (_from == E_CardContainer.VOID)
        {
            LogGenerator.Log("SPAWN SKILL from void");
            _drawData.from = E_CardContainer.VOID;
            // VOID needs no source check. Any id is stored as it is, and an empty id means a
            // random card is picked at placement time.
            _drawData.isPossibleDraw = true;
            if (string.IsNullOrEmpty(_cardIDToDraw))
            {
                _drawData.id = string.Empty;
            }
            else
            {
                _drawData.id = _cardIDToDraw;
            }
        }

        // Room is checked on the final target row, after the mirroring above. Only the first
        // placement is guaranteed room, and later ones check again.
        if (_isSimulation)
        {
            _drawData.hasSpace = _simulationBoard.CheckFreeSpaceInRow(_drawData.to);
        }
        else
        {
            _drawData.hasSpace = LogicController.CheckFreeSpaceInRow(_drawData.to);
        }

        // A full row is tested first. When both conditions fail, only the log text differs, and
        // the caller sees the same false result and callback.
        if (!_drawData.hasSpace)
        {
            if (!_isSimulation)
                LogGenerator.Log("SPAWN SKILL hasSpace: " + _drawData.hasSpace + " isPossibleDraw: " + _drawData.isPossibleDraw);
            // The completion callback still fires on failure, with this skill's trigger type, so
            // the caller's sequence continues even though nothing was placed.
            if (oncompleteend != null)
            {
                oncompleteend(this._skillTriggerType);
            }
            oncompleteend = null;
            return false;
        }

        // The source check failed, for example a DECK source with an empty deck, or a CEMENTERY
        // source with no card of the requested id or subtype.
        if (!_drawData.isPossibleDraw)
        {
            if (!_isSimulation)
                LogGenerator.Log("SPAWN SKILL was NOT possible: " + _drawData.hasSpace + " isPossibleDraw: " + _drawData.isPossibleDraw);
            if (oncompleteend != null)
            {
                oncompleteend(this._skillTriggerType);
            }
            oncompleteend = null;
            return false;
        }

        // Simulation and fast mode skip all visuals and place every card now, through the loop in
        // ApplySkillEfect.
        if (_isSimulation || Singleton<AppLauncher>.instance.FastModeGameplay)
        {
            this.ApplySkillEfect();
        }
        else
        {
            // Live play shows the FX first, and placement begins from the callback handed over in
            // PlaySkillFX.
            PlaySkillFX(_skillFXPrefabName);
        }
        return true;
    }

    public override void PlaySkillFX(string skillFXName)
    {
        // Hands ApplyOneEffectOnly to the FX controller as its callback, so the first live
        // placement starts from there rather than from Execute.
        GameFXController.Instance.ShowSkillFXTarget(skillFXName, _cardInProcess, null, this.ApplyOneEffectOnly, 0);
    }

    /// <summary>
    /// Places one card, then hands off to CheckMoreSpawns. In live play that call comes from the
    /// SpawnCardAt completion, so the cards go down one after another. In live play this path applies
    /// the _health and _attributes overrides when _health is not -1.
    /// </summary>
    private void ApplyOneEffectOnly()
    {
        CardController cardInstance = null;
        E_CardWho _targetWho = E_CardWho.LOCAL;
        bool _hasRoom = false;

        // The side is taken from the target row. A row other than the four listed keeps the LOCAL
        // default.
        if (_drawData.to == E_Row.LOCAL_FIELD || _drawData.to == E_Row.LOCAL_HAND)
        {
            _targetWho = E_CardWho.LOCAL;
        }
        else if (_drawData.to == E_Row.RIVAL_FIELD || _drawData.to == E_Row.RIVAL_HAND)
        {
            _targetWho = E_CardWho.RIVAL;
        }
        // The new card goes after the cards already in the row. For example, a row holding 2 cards
        // gives position 2.
        int _targetPos;
        if (_isSimulation)
        {
            _hasRoom = _simulationBoard.CheckFreeSpaceInRow(_drawData.to);
            _targetPos = _simulationBoard.GetNumberOfCardsOnRow(_drawData.to);
        }
        else
        {
            _hasRoom = LogicController.CheckFreeSpaceInRow(_drawData.to);
            _targetPos = LogicController.GetNumberOfCardsOnRow(_drawData.to);
        }

        // Room is checked again for every placement in the chain, because earlier placements may
        // have filled the row.
        if (_hasRoom)
        {
            if (_drawData.from == E_CardContainer.VOID)
            {
                LogGenerator.Log("SPAWN SKILL was valid from void");
                // No id means a random card. A hand target can receive any card through
                // GetRandomCard, while a field target receives a unit card through
                // GetRandomUnitCard. Both receive the instigator id, the caster's faction and
                // _ofType.
                if (string.IsNullOrEmpty(_drawData.id))
                {
                    if (_drawData.to == E_Row.LOCAL_HAND || _drawData.to == E_Row.RIVAL_HAND)
                    {
                        if (_isSimulation)
                        {
                            cardInstance = _simulationBoard.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _targetWho, _drawData.to);
                        }
                        else
                        {
                            cardInstance = _health != -1
                                ? LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _health, _attributes, _targetWho, _drawData.to)
                                : LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _targetWho, _drawData.to);
                        }
                    }
                    else
                    {
                        if (_isSimulation)
                        {
                            cardInstance = _simulationBoard.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomUnitCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _targetWho, _drawData.to);
                        }
                        else
                        {
                            cardInstance = _health != -1
                                ? LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomUnitCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _health, _attributes, _targetWho, _drawData.to)
                                : LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomUnitCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _targetWho, _drawData.to);
                        }
                    }
                }
                else
                {
                    // A fixed id is looked up in cardsDDBB, so each placement creates a fresh card
                    // of that id.
                    if (_isSimulation)
                    {
                        cardInstance = _simulationBoard.CreateNewCard(UserDataController.instance.cardsDDBB.GetCard(_drawData.id), _targetPos, _targetWho, _drawData.to);
                    }
                    else
                    {
                        cardInstance = _health != -1
                            ? LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetCard(_drawData.id), _targetPos, _health, _attributes, _targetWho, _drawData.to)
                            : LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetCard(_drawData.id), _targetPos, _targetWho, _drawData.to);
                    }
                }
            }
            else if (_drawData.from == E_CardContainer.CEMENTERY)
            {
                LogGenerator.Log("SPAWN SKILL was valid from cementery");
                // The card is taken from the caster's cementery and placed on the caster's side,
                // using _cardInProcess.who rather than _targetWho. It is matched by the stored id,
                // or by _ofType when the id is empty.
                if (_isSimulation)
                {
                    CardData cCard = _simulationBoard.GetCardFromCementery(_cardInProcess.who, _drawData.id, _ofType);
                    // The placed card is built from the cardsDDBB entry for the cementery card's
                    // id, not from the cementery CardData object itself.
                    var nid = UserDataController.instance.cardsDDBB.GetCard(cCard.id);
                    cardInstance = _simulationBoard.CreateNewCard(nid, _targetPos, _cardInProcess.who, _drawData.to);
                }
                else
                {
                    CardData cCard = BoardController.instance.GetCardFromCementery(_cardInProcess.who, _drawData.id, _ofType);
                    var nid = UserDataController.instance.cardsDDBB.GetCard(cCard.id);
                    cardInstance = _health != -1
                        ? LogicController.CreateNewCard(nid, _targetPos, _health, _attributes, _cardInProcess.who, _drawData.to)
                        : LogicController.CreateNewCard(nid, _targetPos, _cardInProcess.who, _drawData.to);
                }
            }
            else if (_drawData.from == E_CardContainer.DECK)
            {
                LogGenerator.Log("SPAWN SKILL was valid from deck");
                // Without an id, a hand target with no subtype filter takes the next deck card. A
                // hand target with a filter, or any field target, takes the next unit card of
                // _ofType.
                if (string.IsNullOrEmpty(_drawData.id))
                {
                    if (_drawData.to == E_Row.LOCAL_HAND || _drawData.to == E_Row.RIVAL_HAND)
                    {
                        if (_ofType == E_CardSubType.NONE)
                        {
                            if (_isSimulation)
                            {
                                cardInstance = _simulationBoard.CreateNewCard(_simulationBoard.GetDeck(_cardInProcess.who).GetNextCard(), _targetPos, _targetWho, _drawData.to);
                            }
                            else
                            {
                                cardInstance = _health != -1
                                    ? LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetNextCard(), _targetPos, _health, _attributes, _targetWho, _drawData.to)
                                    : LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetNextCard(), _targetPos, _targetWho, _drawData.to);
                            }
                        }
                        else
                        {
                            if (_isSimulation)
                            {
                                cardInstance = _simulationBoard.CreateNewCard(_simulationBoard.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _targetWho, _drawData.to);
                            }
                            else
                            {
                                cardInstance = _health != -1
                                    ? LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _health, _attributes, _targetWho, _drawData.to)
                                    : LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _targetWho, _drawData.to);
                            }
                        }
                    }
                    else
                    {
                        if (_isSimulation)
                        {
                            cardInstance = _simulationBoard.CreateNewCard(_simulationBoard.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _targetWho, _drawData.to);
                        }
                        else
                        {
                            cardInstance = _health != -1
                                ? LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _health, _attributes, _targetWho, _drawData.to)
                                : LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _targetWho, _drawData.to);
                        }
                    }
                }
                else
                {
                    // With an id, live play calls GetAndDeleteCard on the real deck, while
                    // simulation calls GetCard on the virtual deck.
                    if (_isSimulation)
                    {
                        cardInstance = _simulationBoard.CreateNewCard(_simulationBoard.GetDeck(_cardInProcess.who).GetCard(_drawData.id), _targetPos, _targetWho, _drawData.to);
                    }
                    else
                    {
                        cardInstance = _health != -1
                            ? LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetAndDeleteCard(_drawData.id), _targetPos, _health, _attributes, _targetWho, _drawData.to)
                            : LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetAndDeleteCard(_drawData.id), _targetPos, _targetWho, _drawData.to);
                    }
                }
            }
        }
        else
        {
            // With no room, this placement is skipped but still counts. So 3 draws into a row with
            // room for 1 places one card and then finishes.
            CheckMoreSpawns();
            return;
        }

        // Only a placed card updates _cardSpawnned. The chain then continues immediately in
        // simulation, or from the spawn completion in live play.
        if (_hasRoom && cardInstance != null)
        {
            _cardSpawnned = cardInstance;
            if (_isSimulation)
            {
                // Simulation writes the card straight into the virtual row at the computed
                // position.
                _simulationBoard.rows[_drawData.to].AddCardInPosition(cardInstance, _targetPos);
                CheckMoreSpawns();
            }
            else
            {
                LogGenerator.Log("SPAWN SKILL was valid " + cardInstance.GetId() + " to row= " + _drawData.to.ToString());
                // CheckMoreSpawns runs only when BoardController reports the spawn finished, so
                // live cards are placed one after another.
                BoardController.instance.SpawnCardAt(cardInstance, _targetPos, _drawData.to, _targetWho, this.CheckMoreSpawns);
            }            
        }
        else if (!_hasRoom)
        {
            CheckMoreSpawns();
        }
        else if (!_hasRoom && cardInstance == null)
        {
            CheckMoreSpawns();
        }
        else if (_hasRoom && cardInstance == null)
        {
            // Reached when there was room but the source gave no card. The chain still advances,
            // so the count and the completion stay correct.
            CheckMoreSpawns();
        }
    }

    /// <summary>
    /// Counts placements already attempted in the current live chain. It is reset to 0 when the
    /// chain ends, so the same instance can run again.
    /// </summary>
    private int _numOfSpawns = 0;
    /// <summary>
    /// Decides whether to place another card or to finish. The first placement happens before the
    /// first check, so a numDraws of 0 or 1 both give exactly one attempted placement on this path.
    /// </summary>
    private void CheckMoreSpawns()
    {        
        _numOfSpawns++;
        // With numDraws 3, the count goes 1 (place a second card), 2 (place a third), then 3
        // (reset and finish).
        if (_numOfSpawns < _drawData.numDraws)
        {
            this.ApplyOneEffectOnly();
        }
        else
        {
            // The reset must happen before FinishSpawnCards, because the completion callback may
            // start this skill again.
            _numOfSpawns = 0;
            this.FinishSpawnCards();
            return;
        }
    }

    /// <summary>
    /// Synchronous version of the placement, used by simulation and fast mode. It repeats the same
    /// source and target rules as ApplyOneEffectOnly for numDraws iterations. It also applies the
    /// health override on the simulation board, and uses the cementery CardData directly instead of
    /// looking it up again.
    /// </summary>
    private void ApplySkillEfect()
    {
        // Becomes true only when a live placement at i == 0 has attached FinishSpawnCards. It
        // decides whether completion comes from that spawn or from the end of this method.
        bool cardSpawned = false;
        // With numDraws of 0, the loop does nothing and the completion fires at the end.
        for (int i = 0; i < _drawData.numDraws; i++)
        {
            CardController cardInstance = null;
            E_CardWho _targetWho = E_CardWho.LOCAL;
            bool _hasRoom = false;

            if (_drawData.to == E_Row.LOCAL_FIELD || _drawData.to == E_Row.LOCAL_HAND)
            {
                _targetWho = E_CardWho.LOCAL;
            }
            else if (_drawData.to == E_Row.RIVAL_FIELD || _drawData.to == E_Row.RIVAL_HAND)
            {
                _targetWho = E_CardWho.RIVAL;
            }
            int _targetPos;
            // Room and position are read fresh each iteration. In simulation, the card added in
            // the previous iteration raises the count, so positions run 0, 1, 2 on an empty row.
            if (_isSimulation)
            {
                _hasRoom = _simulationBoard.CheckFreeSpaceInRow(_drawData.to);
                _targetPos = _simulationBoard.GetNumberOfCardsOnRow(_drawData.to);
            }
            else
            {
                _hasRoom = LogicController.CheckFreeSpaceInRow(_drawData.to);
                _targetPos = LogicController.GetNumberOfCardsOnRow(_drawData.to);
            }
            
            if (_hasRoom)
            {
                if (_drawData.from == E_CardContainer.VOID)
                {
                    LogGenerator.Log("ApplySkillEfect SPAWN SKILL was valid from void");
                    if (string.IsNullOrEmpty(_drawData.id))
                    {
                        if (_drawData.to == E_Row.LOCAL_HAND || _drawData.to == E_Row.RIVAL_HAND)
                        {
                            // A hand target may receive any random card, while a field target only
                            // receives a random unit card, the same rule the chained path uses.
                            if (_isSimulation)
                            {
                                if (_health != -1)
                                {
                                    cardInstance = _simulationBoard.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _targetWho, _drawData.to, _health, _attributes);
                                }
                                else
                                {
                                    cardInstance = _simulationBoard.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _targetWho, _drawData.to);
                                }
                            }
                            else
                            {
                                if (_health != -1)
                                {
                                    cardInstance = LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _health, _attributes, _targetWho, _drawData.to);
                                }
                                else
                                {
                                    cardInstance = LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _targetWho, _drawData.to);
                                }
                            }
                        }
                        else
                        {
                            if (_isSimulation)
                            {
                                if (_health != -1)
                                {
                                    cardInstance = _simulationBoard.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomUnitCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _targetWho, _drawData.to, _health, _attributes);
                                }
                                else
                                {
                                    cardInstance = _simulationBoard.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomUnitCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _targetWho, _drawData.to);
                                }
                            }
                            else
                            {
                                if (_health != -1)
                                {
                                    cardInstance = LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomUnitCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _health, _attributes, _targetWho, _drawData.to);
                                }
                                else
                                {
                                    cardInstance = LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetRandomUnitCard(_drawData.instigatorId, _cardInProcess.GetCardFaction(), _ofType), _targetPos, _targetWho, _drawData.to);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (_isSimulation)
                        {
                            if (_health != -1)
                            {
                                cardInstance = _simulationBoard.CreateNewCard(UserDataController.instance.cardsDDBB.GetCard(_drawData.id), _targetPos, _targetWho, _drawData.to, _health, _attributes);
                            }
                            else
                            {
                                cardInstance = _simulationBoard.CreateNewCard(UserDataController.instance.cardsDDBB.GetCard(_drawData.id), _targetPos, _targetWho, _drawData.to);
                            }
                        }
                        else
                        {
                            if (_health != -1)
                            {
                                cardInstance = LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetCard(_drawData.id), _targetPos, _health, _attributes, _targetWho, _drawData.to);
                            }
                            else
                            {
                                cardInstance = LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetCard(_drawData.id), _targetPos, _targetWho, _drawData.to); 
                            }
                        }
                    }                    
                }
                else if (_drawData.from == E_CardContainer.CEMENTERY)
                {
                    // The cementery card is placed on the caster's side, as in ApplyOneEffectOnly,
                    // and is looked up by id or _ofType.
                    LogGenerator.Log("ApplySkillEfect SPAWN SKILL was valid from cementery");
                    if (_isSimulation)
                    {
                        CardData cCard = _simulationBoard.GetCardFromCementery(_cardInProcess.who, _drawData.id, _ofType);
                        cardInstance = _simulationBoard.CreateNewCard(cCard, _targetPos, _cardInProcess.who, _drawData.to);
                        
                        // With an override, the simulation card is created through the overload
                        // that takes health and attributes. Without one, it uses the plain
                        // overload.
                        if (_health != -1)
                        {
                            cardInstance = _simulationBoard.CreateNewCard(cCard, _targetPos, _cardInProcess.who, _drawData.to, _health, _attributes);
                        }
                        else
                        {
                            cardInstance = _simulationBoard.CreateNewCard(cCard, _targetPos, _cardInProcess.who, _drawData.to);
                        }
                    }
                    else
                    {
                        // Live play passes the cementery CardData as it is to
                        // LogicController.CreateNewCard.
                        CardData cCard = BoardController.instance.GetCardFromCementery(_cardInProcess.who, _drawData.id, _ofType);
                        if (_health != -1)
                        {
                            cardInstance = LogicController.CreateNewCard(cCard, _targetPos, _health, _attributes, _cardInProcess.who, _drawData.to);
                        }
                        else
                        {
                            cardInstance = LogicController.CreateNewCard(cCard, _targetPos, _cardInProcess.who, _drawData.to);
                        }
                    }
                }
                else if (_drawData.from == E_CardContainer.DECK)
                {
                    LogGenerator.Log("ApplySkillEfect SPAWN SKILL was valid from deck");
                    // The deck rules match the chained path: the next card for an unfiltered hand
                    // target, and the next unit card of _ofType otherwise.
                    if (string.IsNullOrEmpty(_drawData.id))
                    {
                        if (_drawData.to == E_Row.LOCAL_HAND || _drawData.to == E_Row.RIVAL_HAND)
                        {
                            if (_ofType == E_CardSubType.NONE)
                            {
                                if (_isSimulation)
                                {
                                    if (_health != -1)
                                    {
                                        cardInstance = _simulationBoard.CreateNewCard(_simulationBoard.GetDeck(_cardInProcess.who).GetNextCard(), _targetPos, _targetWho, _drawData.to, _health, _attributes);
                                    }
                                    else
                                    {
                                        cardInstance = _simulationBoard.CreateNewCard(_simulationBoard.GetDeck(_cardInProcess.who).GetNextCard(), _targetPos, _targetWho, _drawData.to);
                                    }
                                }
                                else
                                {
                                    if (_health != -1)
                                    {
                                        cardInstance = LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetNextCard(), _targetPos, _health, _attributes, _targetWho, _drawData.to);
                                    }
                                    else
                                    {
                                        cardInstance = LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetNextCard(), _targetPos, _targetWho, _drawData.to);
                                    }
                                }
                            }
                            else
                            {
                                if (_isSimulation)
                                {
                                    if (_health != -1)
                                    {
                                        cardInstance = _simulationBoard.CreateNewCard(_simulationBoard.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _targetWho, _drawData.to, _health, _attributes);
                                    }
                                    else
                                    {
                                        cardInstance = _simulationBoard.CreateNewCard(_simulationBoard.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _targetWho, _drawData.to);
                                    }
                                }
                                else
                                {
                                    if (_health != -1)
                                    {
                                        cardInstance = LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _health, _attributes, _targetWho, _drawData.to);
                                    }
                                    else
                                    {
                                        cardInstance = LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _targetWho, _drawData.to);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (_isSimulation)
                            {
                                if (_health != -1)
                                {
                                    cardInstance = _simulationBoard.CreateNewCard(_simulationBoard.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _targetWho, _drawData.to, _health, _attributes);
                                }
                                else
                                {
                                    cardInstance = _simulationBoard.CreateNewCard(_simulationBoard.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _targetWho, _drawData.to);
                                }
                            }
                            else
                            {
                                if (_health != -1)
                                {
                                    cardInstance = LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _health, _attributes, _targetWho, _drawData.to);
                                }
                                else
                                {
                                    cardInstance = LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetNextUnitCard(_ofType), _targetPos, _targetWho, _drawData.to);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With an id, simulation calls GetCard, while live play calls
                        // GetAndDeleteCard.
                        if (_isSimulation)
                        {
                            if (_health != -1)
                            {
                                cardInstance = _simulationBoard.CreateNewCard(_simulationBoard.GetDeck(_cardInProcess.who).GetCard(_drawData.id), _targetPos, _targetWho, _drawData.to, _health, _attributes);
                            }
                            else
                            {
                                cardInstance = _simulationBoard.CreateNewCard(_simulationBoard.GetDeck(_cardInProcess.who).GetCard(_drawData.id), _targetPos, _targetWho, _drawData.to);
                            }
                        }
                        else
                        {
                            if (_health != -1)
                            {
                                cardInstance = LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetAndDeleteCard(_drawData.id), _targetPos, _health, _attributes, _targetWho, _drawData.to);
                            }
                            else
                            {
                                cardInstance = LogicController.CreateNewCard(BoardController.instance.GetDeck(_cardInProcess.who).GetAndDeleteCard(_drawData.id), _targetPos, _targetWho, _drawData.to);
                            }
                        }
                    }
                }
            }

            // A skipped iteration (no room or no card) places nothing and moves on to the next
            // iteration.
            if (_hasRoom && cardInstance != null)
            {
                _cardSpawnned = cardInstance;
                if (_isSimulation)
                {
                    // Simulation adds through the board-level AddCardInPosition with the row as
                    // its first argument.
                    _simulationBoard.AddCardInPosition(_drawData.to, cardInstance, _targetPos);
                }
                else
                {
                    // Only the first iteration's spawn carries FinishSpawnCards, so in live fast
                    // mode the completion fires when that spawn ends. If the first iteration
                    // places nothing, no later spawn carries it, and the check below fires the
                    // completion instead.
                    if (i == 0)
                    {
                        BoardController.instance.SpawnCardAt(cardInstance, _targetPos, _drawData.to, _targetWho, this.FinishSpawnCards);
                        cardSpawned = true;
                    }
                    else
                    {
                        // Later cards spawn with no callback, so their completion is not waited
                        // for.
                        BoardController.instance.SpawnCardAt(cardInstance, _targetPos, _drawData.to, _targetWho, null);
                    }                    
                }
            }
        }
        // Covers simulation, which never sets cardSpawned, and live runs whose first iteration
        // placed nothing. In both cases the completion fires synchronously here.
        if (!cardSpawned)
        {
            if (onCompleteSkillActions != null)
            {
                onCompleteSkillActions(this._skillTriggerType);
            }
            onCompleteSkillActions = null;
        }        
    }

    

    /// <summary>
    /// Ends the skill by invoking onCompleteSkillActions with this skill's trigger type. It is
    /// called either from CheckMoreSpawns or from the first live spawn's completion.
    /// </summary>
    private void FinishSpawnCards()
    {
        if (onCompleteSkillActions != null)
        {
            onCompleteSkillActions(this._skillTriggerType);
        }
        // Clearing the callback means a later call does nothing, so the completion is delivered
        // once per assignment.
        onCompleteSkillActions = null;
    }

    /// <summary>
    /// Working record filled by Execute and read by both placement paths. It is stored in _drawData
    /// and reset on each execution.
    /// </summary>
    [Serializable]
    struct DrawData
    {
        /// <summary>
        /// Room in the target row at Execute time. Placements check room again each time.
        /// </summary>
        public bool hasSpace;
        public bool isPossibleDraw;
        /// <summary>
        /// Copied from _numOfDraws. CheckMoreSpawns and the ApplySkillEfect loop both use this as
        /// their limit.
        /// </summary>
        public int numDraws;
        public E_CardContainer from;
        /// <summary>
        /// The target row after mirroring for a rival card. The placement code derives the owner
        /// side from it.
        /// </summary>
        public E_Row to;
        /// <summary>
        /// Empty means no specific card, so the placement code picks a random or next card instead.
        /// </summary>
        public string id;
        /// <summary>
        /// The casting card's id, passed to the random card lookups for VOID placements.
        /// </summary>
        public string instigatorId;
    }
}
