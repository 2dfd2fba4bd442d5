using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using welvalin.util;
using obsaren.game;

using welvalin.core;
using obsaren.core;
using System;

using BeautifulDissolves;

public class BoardController : MonoBehaviour
{

	protected static BoardController _instance;
	public static BoardController instance
	{

		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<BoardController>();

				if (_instance == null)
				{
					_instance = new GameObject(typeof(BoardController).Name).AddComponent<BoardController>();
				}
			}
			return _instance;
		}
	}

	[Serializable]
	public struct CardsControllerRow
    {
		public E_Row rowType;
		public CardsController controller;
    }

    #region Fields

    [Header("Board")]
    public CardsControllerRow[] rowsBoard;
	private Dictionary<E_Row, CardsController> rows = new Dictionary<E_Row, CardsController>();

	public CardController fakeCard;

	[SerializeField]
	public BoardUI _boardUI;

	public BoardUI boardUI
    {
		get {
			return _boardUI;
		}
	}

	[SerializeField]
	public TutorialController _tutorial;

	[SerializeField]
	private ClientGame gameClient;

	[SerializeField]
	private Transform LocalHandSpawnPoint;
	[SerializeField]
	private Transform LocalFieldSpawnPoint;
	[SerializeField]
	private Transform RivalHandSpawnPoint;
	[SerializeField]
	private Transform RivalFieldSpawnPoint;
	[SerializeField]
	private Transform spellPivotLocalTR;
	[SerializeField]
	private Transform spellPivotRivalTR;
	[SerializeField]
	private Transform HeroLocalSpawnPoint;
	[SerializeField]
	private Transform HeroRivalSpawnPoint;

	[SerializeField]
    private CardsUIPool cardsUIPool;
	[SerializeField]
	private Camera gameCamera;

	public CardController LocalHero;
	public CardController RivalHero;
	public System.Random randomForGame;

	public BoardState boardState = new BoardState();

	private Queue<CardController> _cardsDeadQueue = new Queue<CardController>();
	private Queue<CardController> _cardsTurnQueue = new Queue<CardController>();

	private List<CardData> rivalCementery = new List<CardData>();
	private List<CardData> localCementery = new List<CardData>();

    private Instruction _currentInstructionInUse;
	private CardController _currentCardInPlaySpell;
	private CardController _currentCardDeathRattle;

	private SkillsController _skillsController;

	private uint _timerCardPreviewId;

	#endregion


	#region Init methods

	/// <summary>
	/// Gets the hero card for each player.
	/// </summary>
	/// <param name="owner">Owner of the hero to return.</param>
	/// <returns>CardController.</returns>
	public CardController GetHero(E_CardWho owner)
	{
		if(owner == E_CardWho.LOCAL)
		{
			return LocalHero;
		}
		else
        {
			if(RivalHero == null)
            {
				Debug.LogError("HERO CARD IS NULL");
			}
			return RivalHero;
		}
	}

	/// <summary>
	/// Gets a random number between a specified range
	/// </summary>
	/// <param name="min">Minimal number in range.</param>
	/// <param name="max">Maximal number in range.</param>
	/// <returns>Returns a int</returns>
	public int GetRandomNum(int min, int max)
	{
		int temp = randomForGame.Next(min, max);
		LogGenerator.Log("BoardController GetRandomNum " + temp);
		return temp;
	}

	/// <summary>
	/// Gets the instruction currently in use.
	/// </summary>
	/// <returns>The current instruction.</returns>
	public Instruction GetCurrentInstruction()
	{
		return _currentInstructionInUse;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		InitBoard();
	}

	/// <summary>
	/// Inits the board all the components.
	/// </summary>
	private void InitBoard()
	{
		for (int i = 0; i < rowsBoard.Length; i++)
        {
			rows.Add(rowsBoard[i].rowType, rowsBoard[i].controller);
		}
		cardsUIPool.InitPool(this.transform);
		_skillsController = new SkillsController();

		if (gameClient == null)
		{
			Debug.LogError("Please assign the ClientGame object in the inspector");
		}

		GameFXController.Instance.Init();

		fakeCard.InitDefault(9999);
	}

	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public void OnDestroy()
    {
        if(rows != null && rows.Count > 0)
        {
            foreach(var rowEntry in rows)
            {
                if(rowEntry.Value != null)
                {
                    rowEntry.Value.RemoveDelegates();
                }
            }
        }
		_skillsController.Destroy();
		_skillsController = null;
		// delete all the cards created
		cardsUIPool.Destroy();

		Core.instance.timer.StopTimerWithID(_timerCardPreviewId);
	}

	/// <summary>
	/// Inits the game with the intro.
	/// </summary>
	public void InitGameIntro()
    {
		SoundsGamePool.instance.stopMusic(0.2f);

		E_GameMode gameSelected = UserDataController.instance.getGameModeSelected();
		MPAnalytics.sendEvent("StartedGame", new Dictionary<string, object>{
				{"GameMode", ""+gameSelected.ToString()+""}
		});
		switch (gameSelected)
        {
			case E_GameMode.TUTORIAL_0:
			case E_GameMode.TUTORIAL_1:
			case E_GameMode.TUTORIAL_2:
			case E_GameMode.TUTORIAL_3:
			case E_GameMode.TUTORIAL_4:
				InitGameTutorialBoard(gameSelected.ToString());
				break;
			case E_GameMode.CUSTOM:
				InitNewGameWithCustomData();
				break;
			case E_GameMode.NO_INTRO:
				InitGameWithoutIntro();
				break;
			default:
				_boardUI.ShowIntro(InitNewGameAfterIntro);
				break;
        }
    }

	/// <summary>
	/// Inits the game without intro scene.
	/// </summary>
	private void InitGameWithoutIntro()
    {
		InitNewGameAfterIntro();
    }

    /// <summary>
    /// Inits the game tutorial board.
    /// </summary>
	/// <param name="tutorialTextFile">Tutorial text file name, should be the same as the game mode name, stored in the resources folder.</param>
    private void InitGameTutorialBoard(string tutorialTextFile)
    {
		// The tutorial seed is taken from Unity's own random in the range 0 to 99, so tutorial
		// runs are not reproducible between sessions.
		randomForGame = new System.Random(UnityEngine.Random.Range(0, 100));

		rows[E_Row.LOCAL_FIELD].FillGridPositions();
		rows[E_Row.RIVAL_FIELD].FillGridPositions();

		DeckData deckL = new DeckData();
		DeckData deckR = new DeckData();

		TextAsset fileAsset = (TextAsset)Resources.Load("TutorialFiles/" + tutorialTextFile, typeof(TextAsset));
		ForcedBoardData.CardsForcedFromJson cardsData = JsonUtility.FromJson<ForcedBoardData.CardsForcedFromJson>(fileAsset.text);

		E_Row tmpRow = E_Row.NONE;
		E_CardFaction faction = E_CardFaction.NEUTRAL;
		// This re-seeds and replaces the generator created at the start of the method.
		randomForGame = new System.Random(UnityEngine.Random.Range(0, 100));

		// client: faction, deck, fields
		faction = LogicController.GetFactionFromString(cardsData.FactionClient);

		List<string> cardIds = new List<string>();
		foreach (var card in cardsData.CardsLocal.Deck.Cards)
        {
			for (var i = 0; i < card.Quantity; i++)
			{
				// Each entry adds its id Quantity times. For example, Quantity 3 gives three
				// copies, and Quantity 0 gives none.
				cardIds.Add(card.NewId);
			}
		}

		List<CardData> cards = UserDataController.instance.cardsDDBB.GetCards(cardIds);
		deckL.Init("", -1, faction);
		CardData heroLocal = UserDataController.instance.cardsDDBB.GetCard(cardsData.CardsLocal.Leader);
		// The leader is added to the deck list too, so deck counts include the hero card.
		cards.Add(heroLocal);
		deckL.PopulateDeck(cards);

		for (int j = 0; j < cardsData.CardsLocal.Fields.Count; j++)
		{
			List<string> cardIdsField = new List<string>();
			tmpRow = LogicController.GetRowFromString(cardsData.CardsLocal.Fields[j].Name);
			foreach (var card in cardsData.CardsLocal.Fields[j].Cards)
			{
				for (var i = 0; i < card.Quantity; i++)
				{
					cardIdsField.Add(card.NewId);
				}
			}
			// Field cards are taken out of deckL by id inside InitCustomRowCards, so the field ids
			// must be present in the deck list.
			InitCustomRowCards(deckL, cardIdsField, tmpRow, cardsData.FactionClient);
		}

		CardController cardHeroLocal = cardsUIPool.GetCard();
		Material tmpMatL = LogicController.LoadCardMaterial(cardsData.FactionClient);
		Texture tmpTexL = LogicController.LoadCardImage(heroLocal.id);

		if (cardHeroLocal != null)
		{
			// Hero ids are offset by 999999 so they cannot overlap ordinary ids from IdGenerator
			// in practice.
			cardHeroLocal.Init(999999 + IdGenerator.GetNewId(), 0, E_CardWho.LOCAL, E_Row.HERO, tmpMatL, tmpTexL, heroLocal);

			cardHeroLocal.SetParent(HeroLocalSpawnPoint);
			cardHeroLocal.SetInitialPosition(HeroLocalSpawnPoint.position);

			// The hero starts at the spawn pivot's world position and slides to the pivot's local
			// origin over 0.8 s.
			cardHeroLocal.MoveToLocal(0.8f, Vector3.zero, false);

			LocalHero = cardHeroLocal;
		}

		// rival: faction, deck, fields
		faction = LogicController.GetFactionFromString(cardsData.FactionRival);

		List<string> rivalCardIds = new List<string>();
		foreach (var card in cardsData.CardsRival.Deck.Cards)
		{
			for (var i = 0; i < card.Quantity; i++)
			{
				rivalCardIds.Add(card.NewId);
			}
		}

		List<CardData> rivalCards = UserDataController.instance.cardsDDBB.GetCards(rivalCardIds);
		deckR.Init("", -1, faction);
		CardData heroRival = UserDataController.instance.cardsDDBB.GetCard(cardsData.CardsRival.Leader);
		rivalCards.Add(heroRival);
		deckR.PopulateDeck(rivalCards);

		for (int j = 0; j < cardsData.CardsRival.Fields.Count; j++)
		{
			List<string> cardIdsField = new List<string>();
			tmpRow = LogicController.GetRowFromString(cardsData.CardsRival.Fields[j].Name);
			foreach (var card in cardsData.CardsRival.Fields[j].Cards)
			{
				for (var i = 0; i < card.Quantity; i++)
				{
					cardIdsField.Add(card.NewId);
				}
			}

			InitCustomRowCards(deckR, cardIdsField, tmpRow, cardsData.FactionRival);
		}

		CardController cardHeroRival = cardsUIPool.GetCard();
		Material tmpMatR = LogicController.LoadCardMaterial(cardsData.FactionRival);
		Texture tmpTexR = LogicController.LoadCardImage(heroRival.id);

		if (cardHeroRival != null)
		{
			cardHeroRival.Init(999999 + IdGenerator.GetNewId(), 0, E_CardWho.RIVAL, E_Row.HERO, tmpMatR, tmpTexR, heroRival);

			cardHeroRival.SetParent(HeroRivalSpawnPoint);
			cardHeroRival.SetInitialPosition(HeroRivalSpawnPoint.position);

			cardHeroRival.MoveToLocal(0.8f, Vector3.zero, false);

			RivalHero = cardHeroRival;
		}

		// Row delegates must be wired before the client starts any turn, otherwise deaths and
		// removals from the first play go unhandled.
		InitRowsController();

		gameClient.Init(E_ClientControllerType.LOCAL_TUTORIAL, E_ClientControllerType.TUTORIAL, deckL, deckR);


		// TUTORIAL_2 begins on the rival's turn. The other tutorials begin on the local turn.
		if (UserDataController.instance.getGameModeSelected() == E_GameMode.TUTORIAL_2)
		{
			_boardUI.InitTurnState(E_Turn.RIVAL, false);
			gameClient.TurnBegin(false);
		}
		else
		{
			_boardUI.InitTurnState(E_Turn.LOCAL, true);
			gameClient.TurnBegin(true);
		}

		_boardUI.InitNewBoutScores();
	}

    /// <summary>
    /// Inits the game with custom board.
    /// </summary>
	private void InitGameWithCustomBoard()
    {
		InitNewGameWithCustomData();
    }

	/// <summary>
	/// Inits the new game with custom data loaded from a text file.
	/// </summary>
	private void InitNewGameWithCustomData()
    {
		randomForGame = new System.Random(UnityEngine.Random.Range(0, 100));

		rows[E_Row.LOCAL_FIELD].FillGridPositions();
		rows[E_Row.RIVAL_FIELD].FillGridPositions();

		DeckData deckL = new DeckData();
		DeckData deckR = new DeckData();

		TextAsset fileAsset = (TextAsset)Resources.Load(UserDataController.instance.customBoardToLoadName, typeof(TextAsset));
		ForcedBoardData.CardsForcedFromJson cardsData = JsonUtility.FromJson<ForcedBoardData.CardsForcedFromJson>(fileAsset.text);

		E_Row tmpRow = E_Row.NONE;
		E_CardFaction faction = E_CardFaction.NEUTRAL;

		// client: faction, deck, fields
        List<string> cardIds = new List<string>();
        foreach (var card in cardsData.CardsLocal.Deck.Cards)
        {
            for (var i = 0; i < card.Quantity; i++)
            {
                cardIds.Add(card.NewId);
            }
        }
		faction = LogicController.GetFactionFromString(cardsData.FactionClient);
		List<CardData> cards = UserDataController.instance.cardsDDBB.GetCards(cardIds);
		CardData heroLocal = UserDataController.instance.cardsDDBB.GetCard(cardsData.CardsLocal.Leader);
		cards.Add(heroLocal);
		deckL.Init(string.Empty, -1, faction);
		deckL.PopulateDeck(cards);

		for (int j = 0; j < cardsData.CardsLocal.Fields.Count; j++)
		{
			List<string> cardIdsField = new List<string>();
			tmpRow = LogicController.GetRowFromString(cardsData.CardsLocal.Fields[j].Name);
			foreach (var card in cardsData.CardsLocal.Fields[j].Cards)
			{
				for (var i = 0; i < card.Quantity; i++)
				{
					cardIdsField.Add(card.NewId);
				}
			}
			InitCustomRowCards(deckL, cardIdsField, tmpRow, cardsData.FactionClient);
		}

		CardController cardHeroLocal = cardsUIPool.GetCard();
		Material tmpMatL = LogicController.LoadCardMaterial(cardsData.FactionClient);
		Texture tmpTexL = LogicController.LoadCardImage(heroLocal.id);

		if (cardHeroLocal != null)
		{
			cardHeroLocal.Init(999999 + IdGenerator.GetNewId(), 0, E_CardWho.LOCAL, E_Row.HERO, tmpMatL, tmpTexL, heroLocal);

			cardHeroLocal.SetParent(HeroLocalSpawnPoint);
			cardHeroLocal.SetInitialPosition(HeroLocalSpawnPoint.position);

			cardHeroLocal.MoveToLocal(0.8f, Vector3.zero, false);

			LocalHero = cardHeroLocal;
		}

		// rival: faction, deck, fields
		faction = LogicController.GetFactionFromString(cardsData.FactionRival);
		List<string> rivalCardIds = new List<string>();
		foreach (var card in cardsData.CardsRival.Deck.Cards)
		{
			for (var i = 0; i < card.Quantity; i++)
			{
				rivalCardIds.Add(card.NewId);
			}
		}

		List<CardData> rivalCards = UserDataController.instance.cardsDDBB.GetCards(rivalCardIds);
		CardData heroRival = UserDataController.instance.cardsDDBB.GetCard(cardsData.CardsRival.Leader);
		rivalCards.Add(heroRival);
		deckR.Init(string.Empty, -1, faction);
		deckR.PopulateDeck(rivalCards);

		for (int j = 0; j < cardsData.CardsRival.Fields.Count; j++)
		{
			List<string> cardIdsField = new List<string>();
			tmpRow = LogicController.GetRowFromString(cardsData.CardsRival.Fields[j].Name);
			foreach (var card in cardsData.CardsRival.Fields[j].Cards)
			{
				for (var i = 0; i < card.Quantity; i++)
				{
					cardIdsField.Add(card.NewId);
				}
			}

			InitCustomRowCards(deckR, cardIdsField, tmpRow, cardsData.FactionRival);
		}

		CardController cardHeroRival = cardsUIPool.GetCard();
		Material tmpMatR = LogicController.LoadCardMaterial(cardsData.FactionRival);
		Texture tmpTexR = LogicController.LoadCardImage(heroRival.id);

		if (cardHeroRival != null)
		{
			cardHeroRival.Init(999999 + IdGenerator.GetNewId(), 0, E_CardWho.RIVAL, E_Row.HERO, tmpMatR, tmpTexR, heroRival);

			cardHeroRival.SetParent(HeroRivalSpawnPoint);
			cardHeroRival.SetInitialPosition(HeroRivalSpawnPoint.position);

			cardHeroRival.MoveToLocal(0.8f, Vector3.zero, false);

			RivalHero = cardHeroRival;
		}

		InitRowsController();

		gameClient.Init(E_ClientControllerType.LOCAL, E_ClientControllerType.AI, deckL, deckR);

		// Custom boards always open on the rival's turn.
		_boardUI.InitTurnState(E_Turn.RIVAL, false);
		gameClient.TurnBegin(false);

		_boardUI.InitNewBoutScores();
	}

	/// <summary>
	/// Starts a new game with the game data received for the new game.
	/// </summary>
	private void InitNewGameAfterIntro()
    {
		SoundsGamePool.instance.stopMusic(0.2f);
		SoundsGamePool.instance.PlayRandomGameMusic(0.3f);
		rows[E_Row.LOCAL_FIELD].FillGridPositions();
		rows[E_Row.RIVAL_FIELD].FillGridPositions();

		DeckData deckL = new DeckData();
		DeckData deckR = new DeckData();

		// Modes other than SINGLEPLAYER and ONLINE build no decks or heroes here and only reset
		// the scores.
		switch (UserDataController.instance.getGameModeSelected())
        {
			case E_GameMode.SINGLEPLAYER:
				deckL = InitDeck(UserDataController.instance.newGameResponse.CardsLocalShuffled, E_Row.LOCAL_HAND, UserDataController.instance.playerCardsFaction, UserDataController.instance.newGameResponse.HeroLocal);

				deckR = InitDeck(UserDataController.instance.newGameResponse.CardsRivalShuffled, E_Row.RIVAL_HAND, UserDataController.instance.rivalCardsFaction, UserDataController.instance.newGameResponse.HeroRival);

				InitRowsController();

				gameClient.Init(E_ClientControllerType.LOCAL, E_ClientControllerType.AI, deckL, deckR);

				// Server-supplied random numbers feed the RandomGenerator singleton. The board's
				// own generator is seeded separately below.
				Singleton<RandomGenerator>.instance.SetRandomNumbers(UserDataController.instance.newGameResponse.RandomNumbers);

				int val = UnityEngine.Random.Range(1, 10000);

				// Single-player seeds locally from 1 to 9999, so board randomness differs per
				// match.
				randomForGame = new System.Random(val); 
				
				// Roughly 50/50 coin flip; 0.5 or more gives the rival the first turn.
				float rand = UnityEngine.Random.Range(0f, 1f);

				if (rand >= 0.5f)
				{
					_boardUI.InitTurnState(E_Turn.RIVAL, false);
					gameClient.TurnBegin(false);
				}
				else
				{
					_boardUI.InitTurnState(E_Turn.LOCAL, true);
					gameClient.TurnBegin(true);
				}
				break;
			case E_GameMode.ONLINE:
				deckL = InitDeck(UserDataController.instance.newGameResponse.CardsLocalShuffled, E_Row.LOCAL_HAND, UserDataController.instance.playerCardsFaction, UserDataController.instance.newGameResponse.HeroLocal);

				deckR = InitDeck(UserDataController.instance.newGameResponse.CardsRivalShuffled, E_Row.RIVAL_HAND, UserDataController.instance.rivalCardsFaction, UserDataController.instance.newGameResponse.HeroRival);

				InitRowsController();

				gameClient.Init(E_ClientControllerType.LOCALONLINE, E_ClientControllerType.RIVALONLINE, deckL, deckR);

				// Both Unity's random and the board generator share the match seed, so both online
				// clients produce the same sequence of draws.
				UnityEngine.Random.InitState(UserDataController.instance.randomSeed);
				randomForGame = new System.Random(UserDataController.instance.randomSeed);

				// Player id 1 takes the first turn. Unlike the other branches, no TurnBegin is
				// called here.
				if (UserDataController.instance.playerIdOnline == 1)
				{
					_boardUI.InitTurnState(E_Turn.LOCAL, true);
				}
				else
				{
					_boardUI.InitTurnState(E_Turn.RIVAL, false);
				}
				break;
		}

		// The response is consumed once, and later reads see null.
		UserDataController.instance.newGameResponse = null;

		_boardUI.InitNewBoutScores();
    }

	/// <summary>
	/// Inits the custom row cards.
	/// </summary>
	/// <param name="deck">Deck.</param>
	/// <param name="cardsIds">Cards identifiers.</param>
	/// <param name="row">Row.</param>
	/// <param name="factionName">Faction name.</param>
	private void InitCustomRowCards(DeckData deck, List<string> cardsIds, E_Row row, string factionName)
    {
		int numCardsDeck = 0;

		List<CardController> CardsInFaction = new List<CardController>();

		E_CardWho tmpOwner = E_CardWho.RIVAL;

		if (row == E_Row.LOCAL_HAND || row == E_Row.LOCAL_FIELD)
		{
			tmpOwner = E_CardWho.LOCAL;
		}

		int numCards = 0;

		// Hand rows are capped by MaxNumberOfCardsOnHand and field rows by
		// MaxNumberOfCardsOnField. Any other row gives 0, and then no cards are placed.
		if (row == E_Row.LOCAL_HAND || row == E_Row.RIVAL_HAND)
		{
			numCards = Singleton<AppLauncher>.instance.MaxNumberOfCardsOnHand;
		}
		else if (row == E_Row.LOCAL_FIELD || row == E_Row.RIVAL_FIELD)
		{
			numCards = Singleton<AppLauncher>.instance.MaxNumberOfCardsOnField;
		}

		//number of decks for benefit of testing
		int numDecks = numCards;

		// At most numCards are shown. For example, 7 ids with a cap of 5 places 5 cards, and the
		// extra ids stay in the deck.
		if (cardsIds.Count <= numCards)
		{
			numDecks = cardsIds.Count;
		}

		//only the client cards want real material
		Material realMat = LogicController.LoadCardMaterial(factionName);

		for (int i = 0; i < numDecks; i++)
		{
			Texture realTex = LogicController.LoadCardImage(cardsIds[numCardsDeck]);

			CardsInFaction.Add(cardsUIPool.GetCard());			

			// Each placed card is removed from the deck by id, so the deck keeps only what was not
			// put on the board.
			CardsInFaction[i].Init(IdGenerator.GetNewId(), i, tmpOwner, row, realMat, realTex, deck.GetAndDeleteCard(cardsIds[numCardsDeck]));

			numCardsDeck++;
		}

		rows[row].InitAndConfigureRow(CardsInFaction, numCards);
	}

	/// <summary>
	/// Inits the deck.
	/// </summary>
	/// <returns>The deck.</returns>
	/// <param name="cardsIds">Cards identifiers.</param>
	/// <param name="row">Row.</param>
	/// <param name="faction">Faction.</param>
	/// <param name="heroCard">Hero card.</param>
	private DeckData InitDeck(List<string> cardsIds, E_Row row, E_CardFaction faction, string heroCard)
	{
		DeckData deckLocal = new DeckData();

		List<CardController> CardsInFaction = new List<CardController>();

		List<CardData> cardsFull = UserDataController.instance.cardsDDBB.GetCards(cardsIds);

		CardData CardHero = UserDataController.instance.cardsDDBB.GetCard(heroCard);
		// Like the custom modes, the hero card data is pushed into the deck before it is
		// populated.
		cardsFull.Add(CardHero);

		deckLocal.Init(faction.ToString(), (int)faction, faction);
		deckLocal.PopulateDeck(cardsFull);

		E_CardWho me = E_CardWho.RIVAL;

		if (row == E_Row.LOCAL_HAND || row == E_Row.LOCAL_FIELD)
		{
			me = E_CardWho.LOCAL;
		}

		//number of cards visual in hand and field
		int numCards = 0;

		if (row == E_Row.LOCAL_HAND || row == E_Row.RIVAL_HAND)
		{
			numCards = Singleton<AppLauncher>.instance.MaxNumberOfCardsOnHand;
		}
		else if(row == E_Row.LOCAL_FIELD || row == E_Row.RIVAL_FIELD)
		{
			numCards = Singleton<AppLauncher>.instance.MaxNumberOfCardsOnField;
		}

		//number of decks for benefit of testing
		int numDecks = numCards;

		if (cardsFull.Count <= numCards)
		{
			numDecks = cardsFull.Count;
		}

		//only the client cards want real material
		Material realMat = LogicController.LoadCardMaterial(faction.ToString());

		for (int i = 0; i < numDecks; i++)
		{
			// Cards are pulled from the top of the deck in its order, and the ids arrive already
			// shuffled by the server.
			CardData cloneCard = deckLocal.GetNextCard();

			Texture realTex = LogicController.LoadCardImage(cloneCard.id);
			
			CardsInFaction.Add(cardsUIPool.GetCard());
			CardsInFaction[i].Init(IdGenerator.GetNewId(), i, me, row, realMat, realTex, cloneCard);
		}

		rows[row].InitAndConfigureRow(CardsInFaction, numCards);

		//HERO CARD
		CardController cardHero = cardsUIPool.GetCard();

		Texture realTexHero = LogicController.LoadCardImage(CardHero.id);

		if (cardHero != null)
		{
			cardHero.Init(999999 + IdGenerator.GetNewId(), 0, me, E_Row.HERO, realMat, realTexHero, CardHero);

			// Owner is derived from the row, so passing a rival row places the hero at the rival
			// pivot.
			cardHero.SetParent(me == E_CardWho.LOCAL ? HeroLocalSpawnPoint : HeroRivalSpawnPoint);
			cardHero.SetInitialPosition(me == E_CardWho.LOCAL ? HeroLocalSpawnPoint.position : HeroRivalSpawnPoint.position);

			cardHero.MoveToLocal(0.8f, Vector3.zero, false);

			if (me == E_CardWho.LOCAL)
			{
				LocalHero = cardHero;
			}
			else
			{
				RivalHero = cardHero;
			}
		}

		return deckLocal;
	}

	/// <summary>
	/// Inits specifications for the rows controller.
	/// </summary>
	private void InitRowsController()
	{
		foreach(KeyValuePair<E_Row, CardsController> rowEntry in rows)
        {
			// Every row reports removal, death and graveyard events back to this controller.
			rowEntry.Value.SetDelegates(RemoveCardCallback, CardDeadCallback, CardDeadToCementeryCallback);
		}
    }

	#endregion

	#region Game and Turn state methods

	public E_Turn GetCurrentTurnState()
    {
		return _boardUI.GetCurrentTurnState();
    }

	/// <summary>
	/// Checks if is the local players turn.
	/// </summary>
	/// <returns><c>true</c>, if local turn was checked, <c>false</c> otherwise.</returns>
	public bool CheckLocalTurn()
    {
		return _boardUI.CheckLocalTurn();
    }

	public bool CheckIfUserOrRivalPassed()
    {
		return Globals.CheckForValue(E_GlobalsToCheck.LOCAL_OR_RIVAL_PASSED);
    }

	/// <summary>
	/// Changes the board turn.
	/// </summary>
	public void ChangeBoardTurn()
    {
		_boardUI.ChangeTurn(OnChangeTurnEndedCallback);
    }

	/// <summary>
	/// Ons the change turn ended callback, continue the process now that the turn has changed.
	/// </summary>
	private void OnChangeTurnEndedCallback()
    {
		gameClient.TurnBegin(_boardUI.CheckLocalTurn());
    }

	/// <summary>
	/// Inits the turn begin from UI.
	/// </summary>
	public void InitTurnBeginFromUI()
    {
		gameClient.TurnBegin(_boardUI.CheckLocalTurn());
    }

	/// <summary>
	/// Ends the game.
	/// </summary>
	public void EndGame()
    {
		_boardUI.StopTimer();

		gameClient.ClientEndGame();
    }

	/// <summary>
	/// Inits the turn timer in the UI.
	/// </summary>
	/// <param name="ontimerEndCallback">Ontimer end callback.</param>
	public void InitTurnTimer(Action ontimerEndCallback)
    {
		_boardUI.StartTimer(ontimerEndCallback);
    }

	public void StopTurnTimer()
    {
		_boardUI.StopTimer();
    }

	public void ShowVisualTurnBoutFX()
    {
		_boardUI.ShowVisualTurnBoutFX();
    }

	/// <summary>
	/// Passs the bout on clients callback.
    /// Numofpass: greater than 0 when the rival passes, 0 when the player passes.
	/// </summary>
	public void PassBoutOnClientsCallback(int numofpass = 0)
    {
		_boardUI.StopTimer();

		// 0 means the local player passed. Positive values mean the rival. Negative values are
		// ignored, apart from stopping the timer.
		if(numofpass > 0 )
        {
			// rival decided to pass
			gameClient.ClientPassBout(false);
        }
		else if (numofpass == 0)
        {
			// player decided to pass
			gameClient.ClientPassBout(true);
        }
    }

	/// <summary>
	/// Forces the end bout.
	/// </summary>
	public void ForceEndBout()
    {
		// disable any target highlight
		rows[E_Row.LOCAL_FIELD].HideAsPossibleTarget();
		rows[E_Row.RIVAL_FIELD].HideAsPossibleTarget();

		_boardUI.PassBoutButtonSimulatedTouch();
    }

	/// <summary>
	/// Forces the end bout from timeouts.
    /// Handles the local player timeouts.
	/// </summary>
	public void ForceEndBoutFromTimeout()
    {
		// disable any target highlight
		rows[E_Row.LOCAL_FIELD].HideAsPossibleTarget();
		rows[E_Row.RIVAL_FIELD].HideAsPossibleTarget();

		_boardUI.PassBoutButtonFromTimeout();
    }

	#endregion

	#region Cards on board methods

	private Action onCompleteResetBoard;

	/// <summary>
	/// Processes the board cards before starting new bout.
	/// </summary>
	/// <param name="onComplete">On complete callback.</param>
	public void RefreshBoardToStartNewBout(Action onComplete = null)
	{
		// Stored so that BoutFinishDraw can call it once both draw chains finish. The same field
		// is also used by DeleteAllCardsForNewBout, so the two flows must not overlap.
		onCompleteResetBoard = onComplete;

        // BoutFinishDraw ignores this argument for completion. It stores it and then calls the
        // field set just above.
        BoutFinishDraw(onComplete);

		// Pass flags are cleared so the new bout starts with neither player passed.
		// ProcessEndBoutInstruction and CheckIfUserOrRivalPassed read these flags.
		Globals.AddValue(E_GlobalsToCheck.RIVAL_PASSED_BOUT, false);
		Globals.AddValue(E_GlobalsToCheck.LOCAL_OR_RIVAL_PASSED, false);
	}

	private int totalDestroyed = 0;
	private int totalCardsInTable = 0;
	/// <summary>
	/// Deletes all cards on the field of both players to start new bout.
    /// Every card that is removed, it's stored in the cementery respectively of each player.
	/// </summary>
	/// <param name="onComplete">On complete callback.</param>
	public void DeleteAllCardsForNewBout(Action onComplete = null)
	{
		onCompleteResetBoard = onComplete;

		List<CardController> cardsField = LogicController.GetCardsListFromBothFields();

		// This counts only cards that will actually be destroyed. ANCHOR cards stay on the field,
		// and OnCardsDestroyForResetBoard compares its destroy count against this number.
		totalCardsInTable = 0;
		totalDestroyed = 0;

		for (int i = 0; i < cardsField.Count; i++)
		{
			if (!cardsField[i].GetActiveAttributes().Contains(E_AttributeType.ANCHOR))
			{
				totalCardsInTable++;
			}
		}
		// Nothing to destroy means no destroy callback would ever fire, so completion is signalled
		// here directly.
		if (totalCardsInTable == 0)
		{
			if (onComplete != null)
			{
				onComplete();
				onComplete = null;
			}
		}
		else
        {
			// Iterates backwards because removing a card from its row may shrink the row list
			// backing cardsField.
			for (int i = cardsField.Count - 1; i > -1; i--)
			{
				if (!cardsField[i].GetActiveAttributes().Contains(E_AttributeType.ANCHOR))
				{
					// add the card to the cementery
					if (!cardsField[i].CheckIsHero())
					{
						AddCardToCementery(cardsField[i]);
					}

					cardsField[i].RemoveCardFromRow();
					// then remove the card from the board
					cardsField[i].RemoveCardFromBoard(OnCardsDestroyForResetBoard);
				}
			}
		}
	}

	public void DeleteAllCardsForEndGame()
    {
		List<CardController> cardsField = LogicController.GetCardsListFromBothFields();

		for (int i = cardsField.Count - 1; i > -1; i--)
		{
			cardsField[i].RemoveCardFromBoard(null);
		}
	}

	/// <summary>
	/// Deletes all dead cards from th field only, to keep the continuity/composition of the new field.
	/// </summary>
	public void DeleteAllDeadCardsFromField()
    {
		while (_cardsDeadQueue.Count > 0)
		{
			CardController tmpCard = _cardsDeadQueue.Dequeue();

			// Out of its row first, as for a new bout, so its removal is not reported as a second death.
			tmpCard.RemoveCardFromRow();
			tmpCard.RemoveCardFromBoard(null);
		}
	}

	/// <summary>
	/// Ons the cards destroy for reset board, callback executed after each card is destroyed.
	/// </summary>
	private void OnCardsDestroyForResetBoard()
    {
		totalDestroyed++;
		// Completion fires once, after the last non-anchored card's removal callback. The rows are
		// re-sorted first to close the gaps left by removed cards.
		if (totalDestroyed >= totalCardsInTable)
		{
			totalDestroyed = 0;
			ForceSortRowAfterSkill(E_Row.LOCAL_FIELD, null);
			ForceSortRowAfterSkill(E_Row.RIVAL_FIELD, null);
			if (onCompleteResetBoard != null)
			{
				onCompleteResetBoard();
				onCompleteResetBoard = null;
			}
		}
	}

	/// <summary>
	/// Shows the card preview.
	/// </summary>
	/// <param name="card">Card.</param>
	/// <param name="description">Description.</param>
	/// <param name="name">Name.</param>
	/// <param name="type">Type.</param>
	/// <param name="faction">Faction.</param>
	/// <param name="basePow">Base pow.</param>
	/// <param name="isLocalDraw">If set to <c>true</c>, is local draw, used on ai too.</param>
	public void ShowCardPreview(CardController card, string description, string name, string type, string faction, string basePow, bool isLocalDraw = false)
    {
		_boardUI.ShowCardPreview(card, description, name, type, faction, basePow, isLocalDraw);
    }

	/// <summary>
	/// Hides the card preview.
	/// </summary>
	/// <param name="timeToDisappear">Time to disappear.</param>
	public void HideCardPreview(float timeToDisappear = 0)
	{
        if(timeToDisappear != 0)
        {
			// The delay is scaled by the animation multiplier, so it halves while new-bout draws
			// run at 0.5. The id is kept so OnDestroy can stop a pending hide.
			_timerCardPreviewId = Core.instance.timer.StartTimerId(timeToDisappear * AppLauncher.instance.TimeMultiplierForAnimations, this, delegate (TimerClass cacheAction)
			{
				(cacheAction.context as BoardController)._boardUI.HideCardPreview();

			});
        }
        else
        {
			_boardUI.HideCardPreview();
        }
    }

    /// <summary>
    /// Simulates a forced end in a case of a timeout.
    /// </summary>
    public void Timeout()
    {
		// reset all the callbacks
		onErrorInstruction = null;
		onCompleteInstruction = null;

		// reset the instruction in use
		_currentInstructionInUse = null;

		// Skills still queued or running for the timed-out instruction are dropped.
		_skillsController.CancelAllSkills();
	}

	public void ForceWinner(E_PlayerType player)
    {
		_boardUI.ForceWinner(player);
    }

	public void OnFinishGameCallback(EndGameInstruction instruction)
    {
		gameClient.ClientFinishGame(instruction, true);
	}

	private int drawBarrierCount = -1;
	private Action onCompleteRefreshBoard;


	/// <summary>
	/// Bouts the finish draw.
	/// </summary>
	public void BoutFinishDraw(Action onComplete)
    {
		// Two-phase barrier driven by a counter starting at -1. The first call (counter 0) halves
		// the animation speed and starts both draw chains. Each chain calls back here once when it
		// finishes, so the counter reaches 1 and then 2. At 2 both chains are done, speed is
		// restored and onCompleteResetBoard runs. Calling this from anywhere else shifts the count
		// and fires completion early or never.
		onCompleteRefreshBoard = onComplete;

		drawBarrierCount++;

		// Reached only after the local and rival draw chains have both reported back; the counter
		// runs 0, 1, 2.
		if (drawBarrierCount >= 2)
		{
			Singleton<AppLauncher>.instance.TimeMultiplierForAnimations = 1f;

			Transform[] rowsChildrens = this.GetComponentsInChildren<Transform>();

			foreach (var child in rowsChildrens)
			{
				Dissolve dc = child.GetComponentInChildren<Dissolve>();

				if (dc != null)
				{
					dc.TriggerReverseDissolve(0.02f, 1f, 0.02f);
				}
			}

			// Reset to -1 so the next bout's first call lands on 0 and starts a new draw.
			drawBarrierCount = -1;

			if(onCompleteResetBoard != null)
            {
				onCompleteResetBoard();
            }

			onCompleteResetBoard = null;
		}
		else if (drawBarrierCount == 0)
		{
			// Draw animations run at double speed (multiplier 0.5) until both hands are filled.
			// The multiplier goes back to 1 when the barrier completes.
			Singleton<AppLauncher>.instance.TimeMultiplierForAnimations = 0.5f;

			SpawnNewBoutCardsLocal();
			SpawnNewBoutCardsRival();
		}
	}

	private int totalCardsForNewBoutLocal = -1;
	private int totalCardsForNewBoutRival = -1;
	/// <summary>
	/// Spawns the new bout cards local.
	/// </summary>
	private void SpawnNewBoutCardsLocal()
    {
		// Counter starts at -1, so the first increment gives 0. Each recursive call draws one card
		// until NumberOfCardsDrawnOnBout is reached. For example, with 2 cards per bout the calls
		// see 0, 1 and 2, and the third call ends the chain.
		totalCardsForNewBoutLocal++;

		if (totalCardsForNewBoutLocal < NumberOfCardsDrawnOnBout())
		{
			CardController cardLocalHand = null;
			
			bool moreSpaceForLocalHand = LogicController.CheckFreeSpaceInRow(E_Row.LOCAL_HAND);
			
			int countLocal = LogicController.GetNumberOfCardsOnRow(E_Row.LOCAL_HAND);

			if (moreSpaceForLocalHand)
			{
				// The card is created at index countLocal, the current hand size, so it is
				// appended after the existing cards.
				cardLocalHand = LogicController.CreateNewCard(GetDeck(E_CardWho.LOCAL).GetNextCard(), countLocal, E_CardWho.LOCAL, E_Row.LOCAL_HAND);

				if (cardLocalHand != null)
                {
					SpawnCardAtForNewBoutLocal(cardLocalHand, countLocal, E_Row.LOCAL_HAND, E_CardWho.LOCAL, SpawnNewBoutCardsLocal);
				}
                else
                {
					// No card could be made, for example from an empty deck. The chain still
					// advances so the counter reaches its limit and the barrier is released.
					SpawnNewBoutCardsLocal();
				}
			}
			else
            {
				// The hand is full. The chain stops early, but it must still report to
				// BoutFinishDraw, otherwise the two-chain barrier never completes.
				totalCardsForNewBoutLocal = -1;

				BoutFinishDraw(onCompleteResetBoard);
			}
		}
		else
		{
			// Reset to -1 so the next bout's draw starts counting from 0 again.
			totalCardsForNewBoutLocal = -1;

			BoutFinishDraw(onCompleteResetBoard);
		}
	}

	/// <summary>
	/// Spawns the new bout cards rival.
	/// </summary>
	private void SpawnNewBoutCardsRival()
    {
		// Mirror of the local chain. It uses its own counter so both hands can animate in
		// parallel, and each chain reports to BoutFinishDraw exactly once.
		totalCardsForNewBoutRival++;

		if (totalCardsForNewBoutRival < NumberOfCardsDrawnOnBout())
		{
			CardController cardRivalHand = null;			
			
			bool moreSpaceForRivalHand = LogicController.CheckFreeSpaceInRow(E_Row.RIVAL_HAND);
			
			int countRival = LogicController.GetNumberOfCardsOnRow(E_Row.RIVAL_HAND);

			if (moreSpaceForRivalHand)
			{
				cardRivalHand = LogicController.CreateNewCard(GetDeck(E_CardWho.RIVAL).GetNextCard(), countRival, E_CardWho.RIVAL, E_Row.RIVAL_HAND);

				if (cardRivalHand != null)
                {
					SpawnCardAtForNewBoutRival(cardRivalHand, countRival, E_Row.RIVAL_HAND, E_CardWho.RIVAL, SpawnNewBoutCardsRival);
				}
                else
                {
					SpawnNewBoutCardsRival();
				}
			}
			else
            {
				// A full rival hand still has to count as this chain finishing, or the barrier
				// waits forever.
				totalCardsForNewBoutRival = -1;

				BoutFinishDraw(onCompleteResetBoard);
			}
		}
		else
		{
			totalCardsForNewBoutRival = -1;

			BoutFinishDraw(onCompleteResetBoard);
		}
	}

	/// <summary>
	/// Spawns the card at specified index and row, mostly used in new bout cards animation.
	/// Visual method to spawn a new card, plus corresponding callbacks.
	/// </summary>
	/// <param name="spawnedCard">Spawned card.</param>
	/// <param name="index">Index.</param>
	/// <param name="to">To.</param>
	/// <param name="spawnedCardOwner">Spawned card owner.</param>
	public void SpawnCardAtForNewBoutLocal(CardController spawnedCard, int index, E_Row to, E_CardWho spawnedCardOwner, Action onComplete = null)
	{
		Vector3 rot = Vector3.zero;

		if (to == E_Row.LOCAL_FIELD)
		{
			spawnedCard.SetParent(LocalFieldSpawnPoint);
		}
		if (to == E_Row.LOCAL_HAND)
		{
			spawnedCard.SetParent(LocalHandSpawnPoint);
		}
		if (to == E_Row.RIVAL_FIELD)
		{
			spawnedCard.SetParent(RivalFieldSpawnPoint);
		}
		if (to == E_Row.RIVAL_HAND)
		{
			spawnedCard.SetParent(RivalHandSpawnPoint);
		}

		spawnedCard.transform.rotation = Quaternion.identity;

		spawnedCard.SetLocalPosition(Vector3.zero);

		// Only rival cards drawn into the rival hand are shown face down and flipped 180 degrees.
		// Every other spawn is face up and shows a preview that hides 3 seconds later.
		if (spawnedCardOwner == E_CardWho.RIVAL && to == E_Row.RIVAL_HAND)
		{
			//Is the card from the rival player
			spawnedCard.ShowCardBack(true);
			rot = new Vector3(0f, 0f, 180f);
		}
		else
		{
			rot = new Vector3(0, 0, 0);
			//is the card from the client!
			spawnedCard.ShowCardBack(false);
			LogicController.ShowCardPreview(spawnedCard, delegate ()
			{
				HideCardPreview(3f);
			});
		}

		// The card is registered in the row before positions are read, so the row count below
		// includes it.
		LogicController.AddCardIntoPosition(spawnedCard, index, to);

		Vector3 targetPos = LogicController.GetPositionInRowForActiveCard(to);
		
		// A 0.4 s nudge of 1 unit to the left, after which the card snaps back to the spawn pivot.
		// The real move starts after a 1 s delay.
		spawnedCard.MoveToLocal(new Vector3(spawnedCard.GetCurrentLocalPosition().x - 1f, spawnedCard.GetCurrentLocalPosition().y, spawnedCard.GetCurrentLocalPosition().z), 0.4f, 0f, Ease.OutCubic, () =>
		{
			spawnedCard.SetLocalPosition(Vector3.zero);
		});

		spawnedCard.DoLocalRotate(rot, 0.15f, 0.6f, Ease.InSine);

		int countInRow = LogicController.GetNumberOfCardsOnRow(to);

		float xPos = targetPos.x;
		// The count includes the card just added, so 0 cannot happen in the normal path.
		// SpawnCardAt uses "> 1" for the same decision.
		if(countInRow == 0)
        {
			xPos = 0;
        }
        else
        {
			// For example, if the active-card slot is at x = 2.0, the card flies to x = 2.65, and
			// the sort that follows settles the final layout.
			xPos += 0.65f;
		}

		spawnedCard.MoveToLocal(new Vector3(xPos, spawnedCard.GetInitialPosition().y, spawnedCard.GetInitialPosition().z), 0.65f, 1, Ease.OutExpo, null, () =>
		{
			// The caller's callback runs only after the row has been re-sorted, so the next draw
			// in the chain reads a settled row count.
			ForceSortRowAfterSkill(to, delegate
			{
				if (onComplete != null)
				{
					onComplete();
				}
				onComplete = null;
			});
		});

		//Show SpawnInFX on rival too!!
		GameFXController.Instance.ShowPlacementFX(spawnedCard, E_CardType.UNIT, "AuraActivateStorm");

		//Do animation visual shine, on card spawn
		GameFXController.Instance.ShowMeshFX(_boardUI.DrawMeshGlow.name, spawnedCard.cardUIReadOnly, E_CardType.UNIT, false, null);
	}

	/// <summary>
	/// Spawns the card at specified index and row, mostly used in new bout cards animation.
	/// Visual method to spawn a new card, plus corresponding callbacks.
	/// </summary>
	/// <param name="spawnedCard">Spawned card.</param>
	/// <param name="index">Index.</param>
	/// <param name="to">To.</param>
	/// <param name="spawnedCardOwner">Spawned card owner.</param>
	public void SpawnCardAtForNewBoutRival(CardController spawnedCard, int index, E_Row to, E_CardWho spawnedCardOwner, Action onComplete = null)
	{
		Vector3 rot = Vector3.zero;

		if (to == E_Row.LOCAL_FIELD)
		{
			spawnedCard.SetParent(LocalFieldSpawnPoint);
		}
		if (to == E_Row.LOCAL_HAND)
		{
			spawnedCard.SetParent(LocalHandSpawnPoint);
		}
		if (to == E_Row.RIVAL_FIELD)
		{
			spawnedCard.SetParent(RivalFieldSpawnPoint);
		}
		if (to == E_Row.RIVAL_HAND)
		{
			spawnedCard.SetParent(RivalHandSpawnPoint);
		}

		spawnedCard.transform.rotation = Quaternion.identity;

		spawnedCard.SetLocalPosition(Vector3.zero);

		if (spawnedCardOwner == E_CardWho.RIVAL && to == E_Row.RIVAL_HAND)
		{
			//Is the card from the rival player
			spawnedCard.ShowCardBack(true);
			rot = new Vector3(0f, 0f, 180f);
		}
		else
		{
			rot = new Vector3(0, 0, 0);
			//is the card from the client!
			spawnedCard.ShowCardBack(false);
			LogicController.ShowCardPreview(spawnedCard, delegate ()
			{
				HideCardPreview(3f);
			});
		}

		LogicController.AddCardIntoPosition(spawnedCard, index, to);

		Vector3 targetPos = LogicController.GetPositionInRowForActiveCard(to);

		spawnedCard.MoveToLocal(new Vector3(spawnedCard.GetCurrentLocalPosition().x - 1f, spawnedCard.GetCurrentLocalPosition().y, spawnedCard.GetCurrentLocalPosition().z), 0.4f, 0f, Ease.OutCubic, () =>
		{
			spawnedCard.SetLocalPosition(Vector3.zero);
		});

		spawnedCard.DoLocalRotate(rot, 0.15f, 0.6f, Ease.InSine);

		int countInRow = LogicController.GetNumberOfCardsOnRow(to);

		float xPos = targetPos.x;
		if (countInRow == 0)
		{
			xPos = 0;
		}
		else
		{
			xPos += 0.65f;
		}

		spawnedCard.MoveToLocal(new Vector3(xPos, spawnedCard.GetInitialPosition().y, spawnedCard.GetInitialPosition().z), 0.65f, 1, Ease.OutExpo, null, () =>
		{
			ForceSortRowAfterSkill(to, delegate
			{
				if (onComplete != null)
				{
					onComplete();
				}
				onComplete = null;
			});
		});

		//Show SpawnInFX on rival too!!
		GameFXController.Instance.ShowPlacementFX(spawnedCard, E_CardType.UNIT, "AuraActivateStorm");

		//Do animation visual shine, on card spawn
		GameFXController.Instance.ShowMeshFX(_boardUI.DrawMeshGlow.name, spawnedCard.cardUIReadOnly, E_CardType.UNIT, false, null);
	}


	/// <summary>
	/// Spawns the card at specified index and row, mostly used for battle cry skills, controls the dead cards queue too.
	/// Visual method to spawn a new card, plus corresponding callbacks.
	/// </summary>
	/// <param name="spawnedCard">Spawned card.</param>
	/// <param name="index">Index.</param>
	/// <param name="to">To.</param>
	/// <param name="spawnedCardOwner">Spawned card owner.</param>
	public void SpawnCardAt(CardController spawnedCard, int index, E_Row to, E_CardWho spawnedCardOwner, Action onComplete = null)
	{
		// Read before the null check, while the card is still outside the row, so the decision
		// reflects the card's state before it is placed.
		bool showAttributes = LogicController.CheckIfNeedToShowAttributesFX(spawnedCard, to);
		
		if (spawnedCard != null)
		{
			Vector3 rot = Vector3.zero;

            if (to == E_Row.LOCAL_FIELD)
			{
				spawnedCard.SetParent(LocalFieldSpawnPoint);
			}
			if (to == E_Row.LOCAL_HAND)
            {
				spawnedCard.SetParent(LocalHandSpawnPoint);
			}
			if (to == E_Row.RIVAL_FIELD)
			{
				spawnedCard.SetParent(RivalFieldSpawnPoint);
			}
			if (to == E_Row.RIVAL_HAND)
			{
				spawnedCard.SetParent(RivalHandSpawnPoint);
			}

			spawnedCard.transform.rotation = Quaternion.identity;

			spawnedCard.SetLocalPosition(Vector3.zero);

            if (spawnedCardOwner == E_CardWho.RIVAL && to == E_Row.RIVAL_HAND)
            {
				//Is the card from the rival player
				spawnedCard.ShowCardBack(true);
				rot = new Vector3(0f, 0f, 180f);
			}
            else
            {
				rot = new Vector3(0, 0, 0);
				//is the card from the client!
				spawnedCard.ShowCardBack(false);
				LogicController.ShowCardPreview(spawnedCard, delegate ()
				{
					HideCardPreview(3f);
				});
			}

			LogicController.AddCardIntoPosition(spawnedCard, index, to);

			Vector3 targetPos = LogicController.GetPositionInRowForActiveCard(to);

			spawnedCard.MoveToLocal(0.4f, new Vector3(spawnedCard.GetCurrentLocalPosition().x - 1f, spawnedCard.GetCurrentLocalPosition().y, spawnedCard.GetCurrentLocalPosition().z));
			
			spawnedCard.DoLocalRotate(rot, 0.15f, 0.5f, Ease.InSine);

			int countInRow = LogicController.GetNumberOfCardsOnRow(to);

			float xPos = targetPos.x;
			// The count already includes this card. A single card in the row goes to x = 0, and
			// anything more is offset 0.65 from the active slot.
			if (countInRow > 1)
			{
				xPos += 0.65f;
			}
			else
			{
				xPos = 0;
			}

			spawnedCard.MoveToLocal(new Vector3(xPos, spawnedCard.GetInitialPosition().y, spawnedCard.GetInitialPosition().z), 0.65f, 1, Ease.OutExpo, null, () => {
				// Attribute effects are shown only after the card has landed.
				if (showAttributes)
				{
					spawnedCard.ActiveAllAttributesFX();
				}
				ForceSortRowAfterSkill(to, delegate
				{
					if(onComplete != null)
                    {
						onComplete();
					}
					onComplete = null;
				});
			});

			//Show SpawnInFX on rival too!!
			GameFXController.Instance.ShowPlacementFX(spawnedCard, E_CardType.UNIT, "AuraActivateStorm");

			//Do animation visual shine, on card spawn
			GameFXController.Instance.ShowMeshFX(_boardUI.DrawMeshGlow.name, spawnedCard.cardUIReadOnly, E_CardType.UNIT, false, null);
		}
		else
        {
			// A null card still completes, so a chain waiting on this spawn keeps going.
			if (onComplete != null)
			{
				onComplete();
			}
			onComplete = null;
		}
	}

	/// <summary>
	/// Moves the animations complete.
	/// </summary>
	/// <param name="oncomplete">Oncomplete.</param>
	private void MoveAnimationsComplete(Action oncomplete)
    {
		if(oncomplete != null)
        {
			oncomplete();
		}
	}

	/// <summary>
	/// Forces the sort row after skill.
	/// </summary>
	/// <param name="row">Row.</param>
	/// <param name="oncompleteSorting">Oncomplete sorting.</param>
	private void ForceSortRowAfterSkill(E_Row row, Action oncompleteSorting = null)
	{
		rows[row].ForceSortRowAnimated(oncompleteSorting);

	}
	/// <summary>
	/// Sorts the row after skill.
	/// </summary>
	/// <param name="row">Row.</param>
	/// <param name="onsortedComplete">Onsorted complete.</param>
	private void SortRowAfterSkill(E_Row row, Action onsortedComplete)
    {
		rows[row].SortRowAnimated(onsortedComplete);
    }

	#endregion

	#region Action request to Server

	/// <summary>
	/// Sets the client targeted card from skill.
	/// </summary>
	/// <param name="skilltype">Skilltype.</param>
	/// <param name="skillId">Skill identifier.</param>
	/// <param name="cardTargetPositionId">Card target position identifier.</param>
	/// <param name="currentRow">Current row.</param>
	public void SetClientTargetedCardFromSkill(E_SkillType skilltype, int skillId, int cardTargetPositionId, E_Row currentRow)
    {
		gameClient.ClientPlayTargetCard(skilltype, skillId, cardTargetPositionId, currentRow);
    }

	/// <summary>
	/// Verifies if a specific client is busy playing animations.
	/// </summary>
	/// <returns><c>true</c>, if is busy client <c>false</c> otherwise.</returns>
	public bool CheckIfClientIsBusy()
    {
        return gameClient.CheckIfClientIsBusy();
    }

    /// <summary>
    /// Gets the game client.
    /// </summary>
    /// <returns>The game client.</returns>
    public ClientGame GetGameClient()
    {
        return gameClient;
    }

    public CardsUIPool GetCardsPool()
    {
        return cardsUIPool;
    }
	#endregion

	#region Visual animations methods

	/// <summary>
	/// Shakes the board cam.
	/// </summary>
	public void ShakeBoardCam()
    {
		gameCamera.DOShakeRotation(1 * AppLauncher.instance.TimeMultiplierForAnimations, 1, 10, 30, true);
    }

	/// <summary>
	/// Shows the cards back of a specific row.
	/// </summary>
	/// <param name="row">Row.</param>
	/// <param name="show">If set to <c>true</c>, show.</param>
	public void ShowCardsBack(E_Row row, bool show)
    {
		rows[row].ShowCardsBack(show);
    }
	#endregion


	#region Data getters methods


	/// <summary>
	/// Gets the cementery of a player.
	/// </summary>
	/// <param name="who">Who.</param>
	/// <returns>List card data of all the items in cementery.</returns>
	public List<CardData> GetCementery(E_CardWho who)
	{
		if (who == E_CardWho.LOCAL)
		{
			return localCementery;
		}
		else
		{
			return rivalCementery;
		}
	}

	/// <summary>
	/// Gets a card of a specific type from the cementery.
	/// If the ID is not null, it will look for a card wih that ID.
	/// Only one card item is removed.
	/// </summary>
	/// <returns>The card from cementery.</returns>
	/// <param name="who">Who dead the card</param>
	/// <param name="id">All or a specific ID.</param>
	/// <param name="subType">Subtype type, if it's a unit.</param>
	public CardData GetCardFromCementery(E_CardWho who, string id = null, E_CardSubType subType = E_CardSubType.NONE)
    {
		CardData tmpCard = null;

		List<CardData> cementery = GetCementery(who);
		List<CardData> cardsTmp = new List<CardData>();

		for (int i = 0; i < cementery.Count; i++)
		{
			if (String.IsNullOrEmpty(id))
			{
				if (cementery[i].cardType == E_CardType.UNIT)
				{
					if (subType == E_CardSubType.NONE)
					{
						cardsTmp.Add(cementery[i]);
					}
					else
					{
						if (cementery[i].subTypes.Contains(subType))
						{
							cardsTmp.Add(cementery[i]);
						}
					}
				}
			}
			else if (cementery[i].id == id)
			{
				cardsTmp.Add(cementery[i]);
			}
		}
		if (cardsTmp.Count > 0)
		{
			// One match is chosen using the game random, so seeded online matches pick the same
			// card on both sides.
			tmpCard = cardsTmp[GetRandomNum(0, cardsTmp.Count)].Clone();

			// This removes the first entry with the picked id, which may be a different copy than
			// the one chosen. The result is the same card data.
			for (int i = 0; i < cementery.Count; i++)
			{
				if (cementery[i].id == tmpCard.id)
				{
					cementery.RemoveAt(i);
					break;
				}
			}
		}

        return tmpCard;
	}

	/// <summary>
	/// Gets the deck of a player.
	/// </summary>
	/// <param name="who">Who.</param>
	/// <returns>Deck data.</returns>
	public DeckData GetDeck(E_CardWho who)
	{
		if (who == E_CardWho.LOCAL)
		{
			return gameClient.GetDeck(true);
		}
		else
		{
			return gameClient.GetDeck(false);
		}
	}

	/// <summary>
	/// Gets the number of cards in cementery of a player.
	/// </summary>
	/// <returns>Number of cards in cementery.</returns>
	/// <param name="who">Who.</param>
	public int GetNumberOfCardsInCementery(E_CardWho who)
    {
		int numOfCardsCementery = 0;

		switch (who)
		{
            case E_CardWho.LOCAL:
				numOfCardsCementery = localCementery.Count;
				break;
			case E_CardWho.RIVAL:
				numOfCardsCementery = rivalCementery.Count;
				break;
		}

		return numOfCardsCementery;
	}

	/// <summary>
	/// Gets the number of of cards of a specific type in the cementery.
	/// </summary>
	/// <returns>The number of cards in cementery of type.</returns>
	/// <param name="who">Who.</param>
	/// <param name="ofType">Of type.</param>
	public int GetNumberOfCardsInCementeryOfType(E_CardWho who, E_CardSubType ofType)
	{
		int value = 0;

		if (who == E_CardWho.LOCAL)
		{
			foreach (CardData c in localCementery)
			{
				if (c.subTypes.Contains(ofType))
				{
					value++;
				}
			}
		}
		else
		{
			foreach (CardData c in rivalCementery)
			{
				if (c.subTypes.Contains(ofType))
				{
					value++;
				}
			}
		}

		return value;
	}

	/// <summary>
	/// Gets the number of cards in deck of a player.
	/// </summary>
	/// <returns>Number of cards in deck.</returns>
	/// <param name="who">Who.</param>
	public int GetNumberOfCardsInDeck(E_CardWho who)
    {
		int numOfCardsDeck = 0;

		switch (who)
		{
			case E_CardWho.LOCAL:
				numOfCardsDeck = gameClient.GetDeck(true).Count();
				break;
			case E_CardWho.RIVAL:
				numOfCardsDeck = gameClient.GetDeck(false).Count();
				break;
		}

		return numOfCardsDeck;
	}

	/// <summary>
	/// Gets the number of cards of a specific type in the deck.
	/// </summary>
	/// <returns>The number of cards in deck of type.</returns>
	/// <param name="who">Who.</param>
	/// <param name="ofType">Of type.</param>
	public int GetNumberOfCardsInDeckOfType(E_CardWho who, E_CardSubType ofType)
	{
		int value = 0;

		if (who == E_CardWho.LOCAL)
		{
			foreach (CardData c in gameClient.GetDeck(true).GetCards())
			{
				if (c.subTypes.Contains(ofType))
				{
					value++;
				}
			}
		}
		else
		{
			foreach (CardData c in gameClient.GetDeck(false).GetCards())
			{
				if (c.subTypes.Contains(ofType))
				{
					value++;
				}
			}
		}

		return value;
	}	

	/// <summary>
	/// Gets one row and the cards inside from a specific enum row.
	/// </summary>
	/// <returns>Cards row.</returns>
	/// <param name="row">Row.</param>
	public CardsController GetRow(E_Row row)
	{
		return rows[row];
	}

	/// <summary>
	/// Gets all the rows and cards inside.
	/// </summary>
	/// <returns>Cards rows.</returns>
	public Dictionary<E_Row, CardsController> GetAllRows()
    {
		return rows;
    }

	

	#endregion

	#region Simulators methods

	public VirtualBoard CloneCurrentBoardState()
    {
		return new VirtualBoard(rows, rivalCementery, localCementery, GetDeck(E_CardWho.RIVAL), GetDeck(E_CardWho.LOCAL), RivalHero, LocalHero);
    }

    /// <summary>
    /// Adds a dead card to the queue.
    /// </summary>
    /// <param name="card">Card.</param>
    public void AddDeadCard(CardController card)
    {
		_cardsDeadQueue.Enqueue(card);
	}

	/// <summary>
	/// Adds the card to cementery.
	/// </summary>
	/// <param name="card">Card.</param>
	public void AddCardToCementery(CardController card)
	{
		switch (card.who)
		{
			case E_CardWho.LOCAL:
				// Heroes and spells never enter either graveyard. A clone is stored, so later
				// changes to the card do not affect it.
				if(card.GetCardType() != E_CardType.HERO && card.GetCardType() != E_CardType.SPELL)
                {
					localCementery.Add(card.GetDataCloned());
				}
				break;
			case E_CardWho.RIVAL:
				if (card.GetCardType() != E_CardType.HERO && card.GetCardType() != E_CardType.SPELL)
				{
					rivalCementery.Add(card.GetDataCloned());
				}
				break;
		}
	}

	#endregion

	#region Cards-Deck methods

	/// <summary>
	/// Numbers the of cards drawn on bout, depending on the current bout, it defines how many cards are drawn.
	/// </summary>
	/// <returns>The of cards drawn on bout.</returns>
	private int NumberOfCardsDrawnOnBout()
    {
        // Draws exist only for bouts 2 and 3. Any other bout logs an error and draws 1.
        if (GetCurrentBout() == 2)
        {
			return Singleton<AppLauncher>.instance.NumberOfCardsDrawnOnBoutTwo;
		}
        else if (GetCurrentBout() == 3)
        {
			return Singleton<AppLauncher>.instance.NumberOfCardsDrawnOnBoutThree;
		}
        else
        {
			Debug.LogError("NumberOfCardsDrawnOnBout out of range");
			return 1;
		}
    }

	/// <summary>
	/// Adds the card spell to board, visual effects of card spell of spell executed.
	/// </summary>
	/// <param name="card">Card.</param>
	/// <param name="islocal">If set to <c>true</c> islocal.</param>
	public void AddCardSpellToBoard(CardController card, bool islocal)
	{
		_currentCardInPlaySpell = card;
		card.SetParent(islocal ? spellPivotLocalTR : spellPivotRivalTR);
	}

	/// <summary>
	/// Sets the spell card played to board, visual effects of card spell of spell executed.
	/// </summary>
	/// <param name="card">Card.</param>
	public void SetSpellCardPlayedToBoard(CardController card)
    {
		_currentCardInPlaySpell = card;
	}

	/// <summary>
	/// Gets a new CardController from the pool.
	/// </summary>
	/// <returns>The new card controller.</returns>
	public CardController GetCardFromPool ()
	{
		CardController card = null;
		
		card = cardsUIPool.GetCard ();
		
		return card;
	}

	#endregion			

	#region Score methods

	/// <summary>
	/// Gets the current bout.
	/// </summary>
	/// <returns>The current bout.</returns>
	public int GetCurrentBout()
    {
		return _boardUI.GetCurrentBout();
    }

	/// <summary>
	/// Gets the score.
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="who">Who.</param>
	public int GetScore(E_CardWho who)
    {
		return who == E_CardWho.RIVAL ? _boardUI.GetCurrentRivalScore() : _boardUI.GetCurrentPlayerScore();
	}

	/// <summary>
	/// Gets the score for the completed bout.
	/// </summary>
	/// <returns>The score for bout.</returns>
	/// <param name="who">Who.</param>
	public int GetScoreForBout(E_CardWho who)
    {
		return who == E_CardWho.RIVAL ? _boardUI.GetRivalScoreForBout(_boardUI.GetCurrentBout()) : _boardUI.GetPlayerScoreForBout(_boardUI.GetCurrentBout());
	}
	

	/// <summary>
	/// Gets the total score for bout.
	/// </summary>
	/// <returns>The total score for bout.</returns>
	public int GetTotalScoreForBout()
    {
		return _boardUI.GetRivalScoreForBout(_boardUI.GetCurrentBout()) + _boardUI.GetPlayerScoreForBout(_boardUI.GetCurrentBout());
	}

	/// <summary>
	/// Updates the scores of both players.
	/// </summary>
	public void UpdateScores()
    {
		_boardUI.SetScorePlayer(LogicController.GetRowScore(E_Row.LOCAL_FIELD));
		_boardUI.SetScoreRival(LogicController.GetRowScore(E_Row.RIVAL_FIELD));
	}

	/// <summary>
	/// Resets the scores for new bout.
	/// </summary>
	public void ResetScoresForNewBout()
    {
		_boardUI.ResetVisualScoresForNewBout();
	}
	#endregion

	#region Delegates callbacks methods

	/// <summary>
	/// Implemented rows delegate, when a dead card is added to the queue.
	/// </summary>
	/// <param name="card">Card.</param>
    private void CardDeadCallback(CardController card)
    {
		AddDeadCard(card);
    }

	/// <summary>
	/// Implemented rows delegate, when a dead card is added to the cementery.
	/// </summary>
	/// <param name="card">Card.</param>
	private void CardDeadToCementeryCallback(CardController card)
    {
		if (!card.CheckIsHero())
		{
			AddCardToCementery(card);
		}
	}
	
    /// <summary>
    /// Implemented rows delegate, when a card is removed from board.
    /// </summary>
    /// <param name="card">Card.</param>
    private void RemoveCardCallback(CardController card)
    {
		//Return card to the pool and reset values
		card.transform.parent = transform;
		// Parked far off-screen under the board while it waits in the pool.
		card.transform.localPosition = new Vector3(5000f, 5000f, 0f);		
		card.ResetCardTransformValues();
		card.DisableCard();
	}

	

	#endregion

	#region Instruction methods

	private Action onCompleteInstruction;
	private Action onErrorInstruction;

	/// <summary>
	/// Executes the instruction.
	/// Depending on the kind of instruction, each one executes a specific process.
	/// With the callback we control the end of the process.
	/// </summary>
	/// <param name="instruction">Instruction.</param>
	/// <param name="oncompleteInstruction">Oncomplete instruction.</param>
	/// <param name="onerrorInstruction">Onerror instruction.</param>
	/// <param name="onfinishInstructionWihtoutExecute">Onfinish instruction without execute.</param>
	public void ExecuteInstruction(Instruction instruction, Action oncompleteInstruction, Action onerrorInstruction, Action onfinishInstructionWihtoutExecute)
	{
		LogGenerator.Log("BoardController ExecuteInstruction  "+Time.timeSinceLevelLoad);

		// The callbacks are kept in fields because completion arrives much later through the
		// skill, dead-card and sorting chains.
		onErrorInstruction = onerrorInstruction;
		onCompleteInstruction = oncompleteInstruction;
		onFinishInstructionWithoutExecute = onfinishInstructionWihtoutExecute;

		ValidateInstructionCallback tmpInstructionCallback = null;

		_currentInstructionInUse = instruction;

		if (instruction is CardPlayedInstruction)
		{
			tmpInstructionCallback = ProcessCardPlayedInstruction;
		}
		else if (instruction is CardPlayedWithTargetsInstruction)
		{
			tmpInstructionCallback = ProcessCardPlayedInstruction;
		}
		else if (instruction is CardPlayedWithNoInstruction)
		{
			tmpInstructionCallback = ProcessCardPlayedWithNoInstruction;
		}
		else if (instruction is AttackTargetInstruction)
		{
			tmpInstructionCallback = ProcessAttackTargetInstruction;
		}
		else if (instruction is InitMatchInstruction)
		{
			tmpInstructionCallback = ProcessInitMatchInstruction;
		}
		else if (instruction is EndBoutInstruction)
		{
			tmpInstructionCallback = ProcessEndBoutInstruction;
		}
		else if (instruction is EndGameInstruction)
		{
			tmpInstructionCallback = ProcessEndGameInstruction;
		}
		else if (instruction is AttributeTargetInstruction)
		{
			tmpInstructionCallback = ProcessAttributeTargetInstruction;
		}
		else if (instruction is RepositionTargetInstruction)
		{
			tmpInstructionCallback = ProcessRepositionTargetInstruction;
		}
		else if (instruction is CloneTargetInstruction)
		{
			tmpInstructionCallback = ProcessCloneTargetInstruction;
		}
		else if (instruction is TransformTargetInstruction)
		{
			tmpInstructionCallback = ProcessTransformTargetInstruction;
		}
		else if (instruction is TransformFromTargetInstruction)
		{
			tmpInstructionCallback = ProcessTransformFromTargetInstruction;
		}
		else
		{
			LogGenerator.Log("BoardController NO instruction recognised  " + Time.timeSinceLevelLoad);

			// With no handler, the instruction is still executed with a null callback, and its
			// return value decides whether the error path runs.
			_currentInstructionInUse = null;
		}

		// this means that no trigger is available on rows, 
		// no taunt on any enemy field card, 
		// no valid targets. 
		if (!instruction.ExecuteInstruction(tmpInstructionCallback))
		{
			LogGenerator.Log("BoardController instruction CANNOT be executed  " + Time.timeSinceLevelLoad);

			// On failure, all three callbacks are dropped, so nothing fires later for this
			// instruction.
			if (onErrorInstruction != null)
			{
				onErrorInstruction();
				onErrorInstruction = null;
				onCompleteInstruction = null;
				onFinishInstructionWithoutExecute = null;
			}
		}
	}

	/// <summary>
	/// Processes the initialize match instruction.
	/// </summary>
	/// <returns><c>true</c>, if initialize match instruction was processed, <c>false</c> otherwise.</returns>
	/// <param name="instruction">Instruction.</param>
	private bool ProcessInitMatchInstruction(Instruction instruction)
	{
		InitMatchInstruction instr = instruction as InitMatchInstruction;

		if (onCompleteInstruction != null)
		{
			onCompleteInstruction();
			onCompleteInstruction = null;
		}

		if (instr.who == (int) E_InstructionWho.ON_CLIENT)
		{
			gameClient.TurnBegin(true);
		}

		return true;
	}

	/// <summary>
	/// Processes the card played with no instruction.
	/// </summary>
	/// <returns><c>true</c>, if card played with no instruction was processed, <c>false</c> otherwise.</returns>
	/// <param name="instruction">Instruction.</param>
	private bool ProcessCardPlayedWithNoInstruction(Instruction instruction)
	{
		// Server-side player index: 0 for local, 1 for rival.
		int who = instruction.instructionData.card.who == E_CardWho.LOCAL ? 0 : 1;

		// The server response is ignored, and play continues without waiting for it.
		LogicController.SendCardPlayedVelneo(boardUI, instruction.instructionData.card.GetId(), who, delegate (bool responseOk) {

		});

		LogGenerator.Log("BoardController ProcessCardPlayedWithNoInstruction  " + Time.timeSinceLevelLoad);

		_boardUI.SetScoreRival(LogicController.GetRowScore(E_Row.RIVAL_FIELD));

		if (onFinishInstructionWithoutExecute != null)
		{
			onFinishInstructionWithoutExecute();
			onFinishInstructionWithoutExecute = null;
		}
        else
        {
			LogGenerator.Log("BoardController ProcessCardPlayedWithNoInstruction but NO callback set " + Time.timeSinceLevelLoad);
		}

		// This path finishes only through onFinishInstructionWithoutExecute. The complete and
		// error callbacks are cleared so they cannot fire later.
		onCompleteInstruction = null;
		onErrorInstruction = null;
		return true;
	}

	/// <summary>
	/// Processes the card played instruction.
	/// </summary>
	/// <returns><c>true</c>, if card played instruction was processed, <c>false</c> otherwise.</returns>
	/// <param name="instruction">Instruction.</param>
	private bool ProcessCardPlayedInstruction(Instruction instruction)
	{
		// send this action to the server
		int who = instruction.instructionData.card.who == E_CardWho.LOCAL ? 0 : 1;

		LogicController.SendCardPlayedVelneo(boardUI, instruction.instructionData.card.GetId(), who, delegate(bool responseOk){
			
		});

		CardController card = null;

		card = instruction.instructionData.card;
		
		if (instruction.instructionData.isLocal)
		{
			instruction.instructionData.card.HideCardSelected();

			_boardUI.SetScorePlayer(LogicController.GetRowScore(E_Row.LOCAL_FIELD));

			ProcessCardPlayedTrigger(card, OnCompleteProcessCardSkillsAndRow);
		}
        else
        {
			ProcessCardPlayedTrigger(card, OnCompleteProcessCardSkillsAndRow);
			LogicController.ShowCardPreview(card, delegate ()
			{
				HideCardPreview(3f);
			});
			_boardUI.SetScoreRival(LogicController.GetRowScore(E_Row.RIVAL_FIELD));
		}

		// Cards with target skills keep the turn timer running while the target is picked.
		if (!card.CheckForTargetSkills())
        {
			_boardUI.StopTimer();
		}

		return true;
	}

	/// <summary>
	/// Processes the attack target instruction.
	/// </summary>
	/// <returns><c>true</c>, if attack target instruction was processed, <c>false</c> otherwise.</returns>
	/// <param name="instruction">Instruction.</param>
	private bool ProcessAttackTargetInstruction(Instruction instruction)
	{
		LogGenerator.Log("--Boardcontroller, ProcessAttackTargetInstruction-- " + Time.timeSinceLevelLoad);

		AttackTargetInstruction instr = instruction as AttackTargetInstruction;

		// Only the first target position is used.
		ProcessSkillWithTarget(instr, instr.cardTargetsPositionIds[0], instr.destinationRow);

		_boardUI.StopTimer();

		return true;
	}

	/// <summary>
	/// Processes the attribute target instruction.
	/// </summary>
	/// <returns><c>true</c>, if attribute target instruction was processed, <c>false</c> otherwise.</returns>
	/// <param name="instruction">Instruction.</param>
	private bool ProcessAttributeTargetInstruction(Instruction instruction)
	{
		AttributeTargetInstruction instr = instruction as AttributeTargetInstruction;

		ProcessSkillWithTarget(instr, instr.cardTargetsPositionIds[0], instr.destinationRow);

		_boardUI.StopTimer();

		return true;
	}

	/// <summary>
	/// Processes the reposition target instruction.
	/// </summary>
	/// <returns><c>true</c>, if reposition target instruction was processed, <c>false</c> otherwise.</returns>
	/// <param name="instruction">Instruction.</param>
	private bool ProcessRepositionTargetInstruction(Instruction instruction)
	{
		RepositionTargetInstruction instr = instruction as RepositionTargetInstruction;

		ProcessSkillWithTarget(instr, instr.cardTargetsPositionIds[0], instr.destinationRow);

		_boardUI.StopTimer();

		return true;
	}

	/// <summary>
	/// Processes the clone target instruction.
	/// </summary>
	/// <returns><c>true</c>, if clone target instruction was processed, <c>false</c> otherwise.</returns>
	/// <param name="instruction">Instruction.</param>
	private bool ProcessCloneTargetInstruction(Instruction instruction)
    {
		CloneTargetInstruction instr = instruction as CloneTargetInstruction;

		ProcessSkillWithTarget(instr, instr.cardTargetsPositionIds[0], instr.destinationRow);

		_boardUI.StopTimer();

		return true;
	}

	/// <summary>
	/// Processes the transform target instruction.
	/// </summary>
	/// <returns><c>true</c>, if transform target instruction was processed, <c>false</c> otherwise.</returns>
	/// <param name="instruction">Instruction.</param>
	private bool ProcessTransformTargetInstruction(Instruction instruction)
    {
		TransformTargetInstruction instr = instruction as TransformTargetInstruction;

		ProcessSkillWithTarget(instr, instr.cardTargetsPositionIds[0], instr.destinationRow);

		_boardUI.StopTimer();

		return true;
	}

	/// <summary>
	/// Processes the transform from target instruction.
	/// </summary>
	/// <returns><c>true</c>, if transform from target instruction was processed, <c>false</c> otherwise.</returns>
	/// <param name="instruction">Instruction.</param>
	private bool ProcessTransformFromTargetInstruction(Instruction instruction)
    {
		TransformFromTargetInstruction instr = instruction as TransformFromTargetInstruction;

		ProcessSkillWithTarget(instr, instr.cardTargetsPositionIds[0], instr.destinationRow);

		_boardUI.StopTimer();

		return true;
	}

	/// <summary>
	/// Processes the skill with target.
	/// </summary>
	/// <param name="instruction">Instruction.</param>
	/// <param name="idTargetposition">Identifier target position.</param>
	/// <param name="destinationRow">Destination row.</param>
	private void ProcessSkillWithTarget(Instruction instruction, int idTargetposition, E_Row destinationRow)
    {
		// A position of -1 means there is no board target. On cards with several skills, only the
		// matching skill is aimed at the card itself before triggering.
		if (idTargetposition == -1)
		{
			//Processing trigger manualy.
			if (instruction.instructionData.card.skills.Count > 1)
			{
				for (int i = 0; i < instruction.instructionData.card.skills.Count; i++)
				{
					if (instruction.instructionData.card.skills[i].id == instruction.instructionData.skillId)
					{
						LogGenerator.Log("--Boardcontroller, ProcessSkillWithTarget instruction.instructionData.card.skills[i] type " + instruction.instructionData.card.skills[i].GetSkillType());

						instruction.instructionData.card.skills[i].SetTarget(instruction.instructionData.card);
					}
				}

				ProcessCardPlayedTrigger(instruction.instructionData.card, OnCompleteProcessCardSkillsAndRow);
			}
			else
			{
				// A single-skill card with no target skips its skills and goes straight to sorting
				// and completion.
				OnCompleteProcessAllTriggers(E_SkillTriggerType.NONE);
			}
		}
		else
		{
			for (int i = 0; i < instruction.instructionData.card.skills.Count; i++)
			{
				// Every skill on the card gets the same target.
				instruction.instructionData.card.skills[i].SetTarget(LogicController.GetCardFromRow(destinationRow, idTargetposition));
			}

			ProcessCardPlayedTrigger(instruction.instructionData.card, OnCompleteProcessCardSkillsAndRow);
		}
	}

	/// <summary>
	/// Processes the end bout instruction.
	/// </summary>
	/// <returns><c>true</c>, if end bout instruction was processed, <c>false</c> otherwise.</returns>
	/// <param name="instruction">Instruction.</param>
	private bool ProcessEndBoutInstruction(Instruction instruction)
    {
		//If 1st or 2nd bout
		if (_boardUI.GetCurrentBout() <= 2)
        {
            Globals.AddValue(E_GlobalsToCheck.RIVAL_PASSED_BOUT, true);

			_boardUI.PassBoutFromInstruction(1);
		}
		else if (_boardUI.GetCurrentBout() > 2 && !CheckIfUserOrRivalPassed())
		{
			Globals.AddValue(E_GlobalsToCheck.RIVAL_PASSED_BOUT, true);

			_boardUI.PassBoutFromInstruction(1);
        }

		if (onCompleteInstruction != null)
		{
			onCompleteInstruction();
			onCompleteInstruction = null;
		}

		return true;
	}

	/// <summary>
	/// Processes the end game instruction.
	/// </summary>
	/// <returns><c>true</c>, if game instruction was processed, <c>false</c> otherwise.</returns>
	/// <param name="instruction">Instruction.</param>
	private bool ProcessEndGameInstruction(Instruction instruction)
	{
		EndGameInstruction instr = instruction as EndGameInstruction;

		if (instr.forceWinner)
		{
			if(instr.clientIsWinner)
            {
				_boardUI.ForceWinner(E_PlayerType.LOCAL);
            }
            else
            {
				_boardUI.ForceWinner(E_PlayerType.RIVAL);
			}
		}
        else
        { 
			LogGenerator.Log("--Boardcontroller, Finish game by instruction");

			_boardUI.FinishGame();
		}

		if (onCompleteInstruction != null)
		{
			onCompleteInstruction();
			onCompleteInstruction = null;
		}

		return true;
	}

	#endregion

	#region Triggers Process methods

	private bool _alreadyScannedCards;

	/// <summary>
	/// Processes the cards of the turn to get the armors done and to be shared for taunt.
	/// </summary>
    public void ProcessTurnCardsTrigger(E_SkillTriggerType triggerType, Action oncompleteTrigger)
    {
		onCompleteTriggerTurn = oncompleteTrigger;

		// A second call with an empty queue after a scan finishes the turn trigger phase and
		// clears the scan flag.
		if (_cardsTurnQueue.Count == 0 && _alreadyScannedCards)
        {
			OnCompleteProcessCardSkillsAndRow(triggerType);
			_alreadyScannedCards = false;
			return;
		}

		_tmpTriggerTurn = triggerType;

		// The field is scanned once per trigger phase. Later recursive calls only dequeue from the
		// built queue.
		if (!_alreadyScannedCards)
        {
			_alreadyScannedCards = true;

			if (CheckLocalTurn())
			{
				LogGenerator.Log("-----Boardcontroller, ProcessTurnCardsTrigger----- for local player " + Time.timeSinceLevelLoad);

				_cardsTurnQueue = new Queue<CardController>(rows[E_Row.LOCAL_FIELD].GetCardsWithTrigger(triggerType));
			}
			else
			{
				LogGenerator.Log("-----Boardcontroller, ProcessTurnCardsTrigger----- for rival player " + Time.timeSinceLevelLoad);

				_cardsTurnQueue = new Queue<CardController>(rows[E_Row.RIVAL_FIELD].GetCardsWithTrigger(triggerType));
			}
		}

        // start dequeueing cards and check if they have trigger and set active
        if (_cardsTurnQueue.Count > 0)
        {
			CardController card = _cardsTurnQueue.Dequeue();

			// Silenced, dead or skill-less cards are skipped, and the chain moves on to the next
			// card.
			if (card.skills.Count > 0 && !card.GetActiveAttributes().Contains(E_AttributeType.SILENCE) && card.GetHP() > 0)
			{
				_skillsController.AddSkills(card);

				// For Chain Patrol card to behavior the same as preview
				if (cardCounter == 0)
				{
					PrepareForTurnBeginEndTriggerAnimation(card);
					cardCounter++;
				}
				else
				{
					Core.instance.timer.StartTimer(0.1f * AppLauncher.instance.TimeMultiplierForAnimations, this, delegate (TimerClass cacheAction)
					{
						(cacheAction.context as BoardController).PrepareForTurnBeginEndTriggerAnimation(card);
					});
				}
			}
			else
            {
				ProcessTurnCardsTrigger(triggerType, oncompleteTrigger);
			}
		}
		else
        {
			_alreadyScannedCards = false;

			OnCompleteProcessCardSkillsAndRow(triggerType);
		}
	}

	private int cardCounter = 0;
	private E_SkillTriggerType _tmpTriggerTurn;			// Turn begin and turn end have the same callback, and i need to keep the value

	/// <summary>
	/// Prepares for turn begin end trigger animation.
	/// </summary>
	/// <param name="card">Card.</param>
	private void PrepareForTurnBeginEndTriggerAnimation(CardController card)
	{
		GameFXController.Instance.ShowMeshFX(_boardUI.EOTMeshGlow.name, card.cardUIReadOnly, E_CardType.UNIT, false, ProcessMoreTurnCardsCallback);
    }

	/// <summary>
	/// Processes the more turn cards callback.
	/// </summary>
	private void ProcessMoreTurnCardsCallback()
	{
		// Process skills of the current card
		_skillsController.ProcessSkills(_tmpTriggerTurn, ProcessMoreTurnCardsCallbackAfterSkillsCallback);
	}

	/// <summary>
	/// Processes the more turn cards callback after skills callback when all corresponding skills were executed.
	/// </summary>
	/// <param name="triggertype">Triggertype.</param>
	private void ProcessMoreTurnCardsCallbackAfterSkillsCallback(E_SkillTriggerType triggertype)
	{
		// Process the rest cards
		ProcessTurnCardsTrigger (_tmpTriggerTurn, onCompleteTriggerTurn);
	}

	private Action<E_SkillTriggerType> onCompleteAllDeadCards;
	private Action onCompleteTriggerTurn;
	private Action onFinishInstructionWithoutExecute;
	/// <summary>
	/// No shown code uses this field.
	/// </summary>
	private Action onFinishInstructionWihtoutExec;
	/// <summary>
	/// Processes the card played trigger.
	/// </summary>
	/// <param name="card">Card.</param>
	/// <param name="oncompleteAllSkills">Oncomplete all skills.</param>
	public void ProcessCardPlayedTrigger(CardController card, Action<E_SkillTriggerType> oncompleteAllSkills)
	{
		LogGenerator.Log("-----Boardcontroller, ProcessCardPlayedTrigger----- " + (card != null ? card.GetId().ToString() : string.Empty));

		if (card != null)
		{
			_skillsController.AddSkills(card);

			_skillsController.ProcessSkills(E_SkillTriggerType.BATTLECRY, oncompleteAllSkills);
		}
		else
		{
			LogGenerator.Log("-----Boardcontroller, ProcessCardPlayedTrigger - NO CARD DATA, JUST CALLBACK---- ");

			if (oncompleteAllSkills != null)
			{
				oncompleteAllSkills(E_SkillTriggerType.NONE);
				oncompleteAllSkills = null;
			}
		}
	}

	/// <summary>
	/// Processes the card attacking trigger.
	/// </summary>
	/// <param name="cardAttacking">Card attacking.</param>
	/// <param name="oncompleteAllSkills">Oncomplete all skills.</param>
	private void ProcessCardAttackingTrigger(CardController cardAttacking, Action<E_SkillTriggerType> oncompleteAllSkills)
	{
		if (cardAttacking.skills.Count > 0)
		{
			_skillsController.AddSkills(cardAttacking);

			_skillsController.ProcessSkills(E_SkillTriggerType.ATTACK, oncompleteAllSkills);
		}
		else
		{
			if (oncompleteAllSkills != null)
			{
				oncompleteAllSkills(E_SkillTriggerType.NONE);
			}
			oncompleteAllSkills = null;
		}
	}

	// Required data for processing recursive death rattle
	E_SkillTriggerType tmpTrigger;

	/// <summary>
	/// Processes the cards in the cementery queue.
	/// </summary>
	/// <param name="trigger">Trigger.</param>
	/// <param name="oncompleteAllSkills">Oncomplete all skills.</param>
    public void ProcessBoardForDeadCards(E_SkillTriggerType trigger, Action<E_SkillTriggerType> oncompleteAllSkills)
    {
		// The trigger and callback are kept in fields because each dead card continues through
		// timers and effect callbacks, and those re-enter this method.
		tmpTrigger = trigger;

		LogGenerator.Log("-----Boardcontroller, ProcessBoardForDeadCards-----" + Time.timeSinceLevelLoad);
		// if the queue is empty, stop
		if(_cardsDeadQueue.Count == 0)
        {
            // Required behavior for the "Teleport" card
            _currentCardDeathRattle = null;

			if (oncompleteAllSkills != null)
			{
				oncompleteAllSkills(tmpTrigger);
			}

			onCompleteAllDeadCards = null;
			return;
		}
		// else we must process all the cards in dead 
		onCompleteAllDeadCards = oncompleteAllSkills;

		CardController tmpCard = _cardsDeadQueue.Dequeue();

		if (tmpCard.skills.Count > 0 && !tmpCard.GetActiveAttributes().Contains(E_AttributeType.SILENCE))
		{
			// Playing card with deathrattle, need to wait for skills executed and card removed
			// It is not execute from position 0 const bc we need to execute ALL the trigger=DEATHRATTLE skills
			// For the multi skill's cards
			if (tmpCard.CheckForTrigger(E_SkillTriggerType.DEATHRATLE))
			{
				_skillsController.AddSkills(tmpCard);
				_currentCardDeathRattle = tmpCard;

				PrepareForDeathRattle(tmpCard);
			}
			// Card with some skills but no trigger is deathrattle
			else
			{
				tmpCard.RemoveCardToPlayDeathAnimations(null);

				// 0.6 s, scaled by the animation multiplier, gives the death animation time before
				// the next dead card.
				Core.instance.timer.StartTimer(0.6f * AppLauncher.instance.TimeMultiplierForAnimations, this, delegate (TimerClass cacheAction)
				{
					(cacheAction.context as BoardController).OnCardDeadAnimationsEndedCallback();
				});
			}
		}
		else
        {
			tmpCard.RemoveCardToPlayDeathAnimations(null);

			Core.instance.timer.StartTimer(0.6f * AppLauncher.instance.TimeMultiplierForAnimations, this, delegate (TimerClass cacheAction)
			{
				(cacheAction.context as BoardController).OnCardDeadAnimationsEndedCallback();
			});
		}
	}

	/// <summary>
	/// Ons the card dead animations ended callback.
	/// </summary>
	private void OnCardDeadAnimationsEndedCallback()
    {
		UpdateScores();
		
		ProcessBoardForDeadCards(tmpTrigger, onCompleteAllDeadCards);
	}

	/// <summary>
	/// Prepares for death rattle.
	/// </summary>
	/// <param name="card">Card.</param>
	private void PrepareForDeathRattle(CardController card)
	{
		GameFXController.Instance.ShowMeshFX(_boardUI.DRMeshGlow.name, card.cardUIReadOnly, E_CardType.UNIT, false, ProcessDeathRattle, false);
	}

	/// <summary>
	/// Processes the death rattle.
	/// </summary>
	private void ProcessDeathRattle()
    {
		_skillsController.ProcessSkills(E_SkillTriggerType.DEATHRATLE, ProcessBoardForDeadCardsAfterSkillsCallback);
	}

	/// <summary>
	/// Processes the board for dead cards after death rattle skills callback when all corresponding skills were executed.
	/// This method continue the card death process.
	/// </summary>
	/// <param name="triggertype">Triggertype.</param>
	private void ProcessBoardForDeadCardsAfterSkillsCallback(E_SkillTriggerType triggertype)
	{
		// Without a current death-rattle card the chain would stop here. It is set just before
		// PrepareForDeathRattle.
		if (_currentCardDeathRattle != null)
		{
			_currentCardDeathRattle.RemoveCardToPlayDeathAnimations(OnCardDeadAnimationsEndedCallback);
		}
	}

	/// <summary>
	/// Ons the complete process card skills and row, this one starts processing the card removed to cementery if needed.
	/// </summary>
	/// <param name="triggertype">Triggertype.</param>
	private void OnCompleteProcessCardSkillsAndRow(E_SkillTriggerType triggertype)
    {
        // Dead cards are processed first, and sorting, score update and completion follow from the
        // end of that chain.
        ProcessBoardForDeadCards(triggertype, OnCompleteProcessAllTriggers);

		// this is a card that has been played remove it...
		if (_currentCardInPlaySpell != null)
		{
			// A played spell card is cleared from the board once its effects have started
			// resolving.
			_currentCardInPlaySpell.RemoveCardToPlayDeathAnimations(null);
			_currentCardInPlaySpell = null;
		}
    }

	/// <summary>
	/// Ons the complete process all triggers after dead cards were processed.
	/// </summary>
	/// <param name="triggerType">Trigger type.</param>
	private void OnCompleteProcessAllTriggers(E_SkillTriggerType triggerType)
    {
		LogGenerator.Log("--Boardcontroller, OnCompleteProcessAllTriggers");
		// Reset for future animations
		_currentCardDeathRattle = null;

		// sort row because cards with target defense could've changed position
		Core.instance.timer.StartTimer(0.3f, this, delegate (TimerClass cacheAction)
		{
			(cacheAction.context as BoardController).SortRowAfterProcessingTriggers();
		});
	}

	private void SortRowAfterProcessingTriggers()
    {
		SortRowAfterSkill(E_Row.LOCAL_FIELD, OnCompleteSortingLocalField);
	}

	private void OnCompleteSortingLocalField ()
	{
		// The rival field sorts 0.06 s after the local one, so the two row animations are
		// staggered.
		Core.instance.timer.StartTimer(0.06f, this, delegate (TimerClass cacheAction)
		{
			(cacheAction.context as BoardController).OnSortRivalDelayed();
		});
	}

	private void OnSortRivalDelayed ()
	{
		SortRowAfterSkill(E_Row.RIVAL_FIELD, OnCompletedAllRowsWithSortingCallback);
	}


	/// <summary>
	/// Ons the completed all rows with sorting callback, after both rows have been already ordered.
	/// </summary>
	private void OnCompletedAllRowsWithSortingCallback()
    {
		LogGenerator.Log("--Boardcontroller, OnCompletedAllRowsWithSortingCallback");
		// update the scores on the fields
		UpdateScores();

		// see if it is a card played instruction
		if (onCompleteInstruction != null)
		{
			onCompleteInstruction();
			onCompleteInstruction = null;
		}

		if(onCompleteTriggerTurn != null)
        {
			LogGenerator.Log("--Boardcontroller, OnCompletedAllRowsWithSortingCallback onCompleteTriggerTurn");

			onCompleteTriggerTurn();
			onCompleteTriggerTurn = null;
        }

		onCompleteInstruction = null;
	}

	#endregion
}
