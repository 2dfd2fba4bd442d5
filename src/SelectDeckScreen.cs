/*
 * Builds the deck-choice list and starts a match from the chosen deck. Configure runs on each
 * opening and adds a tile for each deck that has cards, a locked tile for each faction with fewer
 * than three cards in the collection, and a create-deck tile once onboarding is over;
 * OnCloseFinished destroys the tracked tiles. Tapping a playable deck stores its index in
 * deckLocalSelected, then either asks the back end for a new game and loads the gameplay scene, or
 * opens the online screen. Network failures reopen the internet error popup, whose retry action
 * resends until maxIntents attempts are used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using welvalin.ui;
using welvalin.core;
using I2.Loc;
using welvalin.util;
using obsaren.API;
using obsaren.game;
using System;

public class SelectDeckScreen : ScreenBase
{
	[SerializeField] private GameObject itemPrefab;
	[SerializeField] private Transform pivotTR;
	[SerializeField] private Sprite frameNormalImg;
	[SerializeField] private Sprite frameNewImg;
	[SerializeField] private Sprite frameBlockedImg;
	[SerializeField] private ScrollRect scrollView;
	[SerializeField] private Dropdown typeOfGameDropdown;
	[SerializeField] private ScrollViewDragControls scrollViewDragControls;

	/// <summary>
	/// 0 sends a new-game request through SendNewGameData; any other value opens OnlineScreen
	/// instead.
	/// </summary>
	private int typeOfGameSelectedID = 0;
	private InternetErrorPopupScreen internetErrorPopupScr;
	private PopupInfoScreen popupScreen;

	private List<SelectDeckView> itemsDeckCreated = new List<SelectDeckView>();
	private Action onCloseCallbackTemp;

	/// <summary>
	/// Set once a deck is chosen and blocks further taps; cleared when retries run out or the
	/// online screen closes.
	/// </summary>
	private bool gameSelected = false;
	private int numIntents = 0;
	private int maxIntents = 3;
	BackEndManager.NewGameResponse responseObject;

	[Header("Audio")]
	[SerializeField] private AudioClip buttonActionTrue;
	[SerializeField] private AudioClip buttonActionFalse;

	public void Init( Action onCloseCallback, int typeOfGame)
	{
		
		OnScreenCloseDone = onCloseCallback;
		// Kept apart because the other exits clear OnScreenCloseDone; BtnBackMenu restores it.
		onCloseCallbackTemp = onCloseCallback;
		NavigationItem item = typeOfGameDropdown.GetComponent<NavigationItem>();
		item.SetItemValue<int>(typeOfGame);
		typeOfGameSelectedID = typeOfGame;
		navigation.SelectFirstItem();

		// The popup screens are looked up on the first Init only and reused afterwards.
		if(internetErrorPopupScr == null)
		{
			internetErrorPopupScr = welvalin.core.Core.instance.screens.GetScreen<InternetErrorPopupScreen>();
			popupScreen =  welvalin.core.Core.instance.screens.GetScreen<PopupInfoScreen>();
		}
	}

	public override void Destroy()
	{
		base.Destroy();
	}

	#region screen behaviour
	protected override void OnOpening()
	{
		base.OnOpening();
		
		Configure();
	}

	protected override void OnOpenFinished()
	{
		base.OnOpenFinished();
		EnableControls();
		MenuScreen mS = welvalin.core.Core.instance.screens.GetScreen<MenuScreen>();
	}

	protected override void OnCloseFinished()
	{
		base.OnCloseFinished();
		OnScreenCloseDone = null;
		// Click handlers are cleared before destroying, so removed tiles no longer reach this
		// screen.
		for(int i = itemsDeckCreated.Count-1;i > -1; i--)
		{
			if(itemsDeckCreated[i] != null)
			{
				itemsDeckCreated[i].OnClickDone = null;
				Destroy(itemsDeckCreated[i].gameObject);
			}
		}
		itemsDeckCreated.Clear();
	}
	#endregion

	public override void EnableControls()
	{
		
		base.EnableControls();
	}
	public override void DisableControls()
	{
		
		base.DisableControls();
	}

	/// <summary>
	/// id is an index into decks, not a deck Id. Sums Quantity, e.g. entries of 3 and 2 copies give
	/// 5.
	/// </summary>
	private int GetTotalCardsInDeck(int id)
	{
		int total = 0;
		for(int i = 0;i<Singleton<UserDataController>.instance.userData.decks[id].Cards.Count;i++)
		{
			total += Singleton<UserDataController>.instance.userData.decks[id].Cards[i].Quantity;
		}
		return total;
	}

	private int GetTotalFactionCardsInDeck(int id, string faction)
	{
		int total = 0;
		for(int i = 0;i<Singleton<UserDataController>.instance.userData.decks[id].Cards.Count;i++)
		{
			CardsDDBBDataStructure dataStructure = new CardsDDBBDataStructure();
			dataStructure = Singleton<UserDataController>.instance.cardsDDBB.GetCardDDBBStructure(Singleton<UserDataController>.instance.userData.decks[id].Cards[i].Id);
			if(dataStructure.FactionEnum == faction)
			{
				total += Singleton<UserDataController>.instance.userData.decks[id].Cards[i].Quantity;
			}
		}
		return total;
	}

	/// <summary>
	/// Counts collection entries rather than copies: each matching entry adds 1.
	/// </summary>
	private int GetTotalFactionCardsInCollection(string faction)
	{
		int total = 0;
		for(int i = 0; i<Singleton<UserDataController>.instance.userData.collection.Count; i++)
		{
			CardsDDBBDataStructure dataStructure = new CardsDDBBDataStructure();
			dataStructure = Singleton<UserDataController>.instance.cardsDDBB.GetCardDDBBStructure(Singleton<UserDataController>.instance.userData.collection[i].Id);
			if(dataStructure.FactionEnum == faction)
			{
				total++;
			}
		}
		return total;
	}

	private bool onBoarding()
	{
		// Onboarding lasts while fewer than three missions are finished.
		if(Singleton<UserDataController>.instance.userData.missionsFinished < 3)
		{
			return true;
		}
		return false;
	}

	private bool deckBlocked(int id, string faction)
	{
		// A deck is locked if it has fewer than minCards cards or fewer than 3 of its own faction,
		// e.g. a full deck with only 2 faction cards is still locked.
		if(GetTotalCardsInDeck(id) < UserDataController.minCards || GetTotalFactionCardsInDeck(id,faction) < 3)
		{
			return true;
		}

		return false;
	}

	private void Configure()
	{

		#region create empty deck icon
		// Created up front but only attached and tracked in the final-icon step.
		GameObject emptyItem = (GameObject)Instantiate(itemPrefab);
		#endregion

		#region configure decks list icons
		List<DeckDataServer> listDecks = Singleton<UserDataController>.instance.userData.decks;
		if(listDecks.Count > 0)
		{
			for(int i = 0;i<listDecks.Count;i++)
			{
				GameObject itemTmp = (GameObject)Instantiate(itemPrefab);
				SelectDeckView deckView = itemTmp.GetComponent<SelectDeckView>();
				DeckDataServer deckTmp = listDecks[i];
				Sprite heroSprite = Resources.Load<Sprite>(GameConstants.CardsPath + deckTmp.Hero);
				Sprite factionSprite = Resources.Load<Sprite>(GameConstants.FactionLogos + deckTmp.FactionEnum+"_small");
				if(deckTmp.Cards.Count > 0)
				{
					itemsDeckCreated.Add(deckView);
					string descTxt = "0";

					// During onboarding only the THUNDERGUARD deck is playable; the overlay text
					// key follows the missions count, e.g. DecksOnBoard/Mission1.
					if(onBoarding())//show only faction to press
					{
						if(deckTmp.FactionEnum == E_CardFaction.THUNDERGUARD.ToString())
						{	
							int missionsFinished = Singleton<UserDataController>.instance.userData.missionsFinished;
							MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER, I2.Loc.ScriptLocalization.Get("DecksOnBoard/Mission"+missionsFinished), null,
								MenuOverlayManager.PointerType.SIMPLE_HAND, new Vector2(-287, 67.7f), default(Vector2), HandPointer.EDragIconType.CARD);
							deckView.Configure(deckTmp.Id, deckTmp.Name, deckTmp.FactionEnum, descTxt, frameNormalImg, heroSprite, factionSprite);
							deckView.OnClickDone = ItemDeckTouched;
							deckView.ShowItem();
						}
						else
						{
							// No click handler is assigned here, so tapping this tile does
							// nothing.
							deckView.ConfigureBlocked(deckTmp.Id, deckTmp.Name, deckTmp.FactionEnum, descTxt, frameNormalImg, heroSprite, factionSprite, I2.Loc.ScriptLocalization.Get("DeckCollection/FactionBlocked"));
						}
					}
					else
					{
						// Passes the list index i, which deckBlocked uses to read decks.
						if(deckBlocked(i, deckTmp.FactionEnum))
						{
							deckView.OnClickDone = ItemDeckBlockedTouched;
							deckView.ConfigureBlocked(deckTmp.Id, deckTmp.Name, deckTmp.FactionEnum, descTxt, frameNormalImg, heroSprite, factionSprite, I2.Loc.ScriptLocalization.Get("DeckCollection/DeckBlocked"));
						}
						else
						{
							deckView.Configure(deckTmp.Id, deckTmp.Name, deckTmp.FactionEnum, descTxt, frameNormalImg, heroSprite, factionSprite);
							deckView.OnClickDone = ItemDeckTouched;
							deckView.ShowItem();
						}
					}
					itemTmp.transform.SetParent(pivotTR, false);
				}
			}
		}
		#endregion

		#region configure faction not unlocked icons
		string[] mockUpCards = {"THU_HTesla", "LEG_FrancesOA", "LEONES_CAPITAN", "TUERCAS_CALICO"};
		// The loop skips enum value 0 by casting i+1, so mockUpCards[i] supplies the art for
		// faction value i+1.
		for(int i = 0; i<Enum.GetValues(typeof(E_CardFaction)).Length-1;i++)
		{
			E_CardFaction faction = (E_CardFaction)i+1;
			if(GetTotalFactionCardsInCollection(faction.ToString()) < 3)
			{
				Sprite heroSprite = Resources.Load<Sprite>(GameConstants.CardsPath + mockUpCards[i]);
				Sprite factionSprite = Resources.Load<Sprite>(GameConstants.FactionLogos + faction.ToString()+"_small");
				GameObject itemTmp = (GameObject)Instantiate(itemPrefab);
				SelectDeckView deckView = itemTmp.GetComponent<SelectDeckView>();
				itemsDeckCreated.Add(deckView);
				deckView.OnClickDone = ItemDeckBlockedTouched;
				// Id 0 makes ItemDeckBlockedTouched show the faction-locked message.
				deckView.ConfigureBlocked(0, faction.ToString(), faction.ToString(), "0", frameNormalImg, heroSprite, factionSprite, I2.Loc.ScriptLocalization.Get("DeckCollection/FactionBlocked"));
				itemTmp.transform.SetParent(pivotTR, false);
			}
		}
		#endregion

		#region final icon
		// ItemDeckTouched treats id -1 as the create-deck request.
		if(!onBoarding())
		{
			SelectDeckView deckView = emptyItem.GetComponent<SelectDeckView>();
			itemsDeckCreated.Add(deckView);
			deckView.OnClickDone = ItemDeckTouched;
			deckView.SetEmptyItem();
			emptyItem.transform.SetParent(pivotTR, false);
		}
		#endregion
	}

	private void ItemDeckTouched(int id)
	{
		if(gameSelected)
			return;
		
		if(scrollViewDragControls.CheckIsDragging())
			return;

		if(id == -1)
		{
			BtnCreateDeck();
		}
		else
		{
			// Finds the deck by Id and checks its size again. An undersized deck plays the fail
			// sound and the search continues.
			for(int i = 0; i<Singleton<UserDataController>.instance.userData.decks.Count;i++)
			{
				if(Singleton<UserDataController>.instance.userData.decks[i].Id == id)
				{
					if(GetTotalCardsInDeck(i) >= UserDataController.minCards)
					{	
						MPAnalytics.sendEvent("SelectedFaction",new Dictionary<string, object> {
							{"factionName", Singleton<UserDataController>.instance.userData.decks[i].FactionEnum},
							{"gamesWon", Singleton<UserDataController>.instance.userData.gamesWon}});

						// The stored index is what CheckNumRetries and OnSendNewGameCompleted
						// later read.
						Singleton<UserDataController>.instance.deckLocalSelected = i;
						SoundsGamePool.instance.PlaySound(buttonActionTrue);
						if(typeOfGameSelectedID == 0)
						{
							gameSelected = true;
							popupScreen.Init(I2.Loc.ScriptLocalization.Get("Loading"),I2.Loc.ScriptLocalization.Get("Popup/ContactingServer"));
							popupScreen.OpenScreen();
							SendNewGameData(Singleton<UserDataController>.instance.userData.decks[i].Id);
						}
						else
						{
							// This screen closes with its callback cleared; OnClosedOnlineScreen
							// reopens it when the online screen closes.
							gameSelected = true;
							if(popupScreen.isOpen)
							{
								popupScreen.CloseScreen();
							}
							DisableControls();
							OnScreenCloseDone = null;
							CloseScreen();
							OnlineScreen onlineNS = welvalin.core.Core.instance.screens.GetScreen<OnlineScreen>();
							onlineNS.Init(OnClosedOnlineScreen);
							onlineNS.OpenScreen();
						}
						return;
					}
					else
					{
						SoundsGamePool.instance.PlaySound(buttonActionFalse);
					}
				}
			}

		}
	}

	private void ItemDeckBlockedTouched(int id)
	{
		if(gameSelected)
			return;
		
		if(scrollViewDragControls.CheckIsDragging())
			return;

		if(onBoarding())
			return;

		SoundsGamePool.instance.PlaySound(buttonActionFalse);
		AlertData tmpData;
		tmpData = new AlertData();
		// Ids below 1 come from faction tiles; otherwise the deck's faction count decides between
		// the faction-locked and deck-locked messages.
		if(id < 1)
		{
			tmpData = new AlertData(I2.Loc.ScriptLocalization.Get("UI/PlayFactionBlockedHeader"), I2.Loc.ScriptLocalization.Get("UI/PlayFactionBlockedHeader"), I2.Loc.ScriptLocalization.Get("UI/PlayFactionBlockedText"), I2.Loc.ScriptLocalization.Get("UI/Back"));
		}
		else
		{
			for(int i = 0; i<Singleton<UserDataController>.instance.userData.decks.Count;i++)
			{
				if(Singleton<UserDataController>.instance.userData.decks[i].Id == id)
				{
					if(GetTotalFactionCardsInCollection(Singleton<UserDataController>.instance.userData.decks[i].FactionEnum) < 3)
					{
						tmpData = new AlertData(I2.Loc.ScriptLocalization.Get("UI/PlayFactionBlockedHeader"), I2.Loc.ScriptLocalization.Get("UI/PlayFactionBlockedHeader"), I2.Loc.ScriptLocalization.Get("UI/PlayFactionBlockedText"), I2.Loc.ScriptLocalization.Get("UI/Back"));
					}
					else
					{
						tmpData = new AlertData(I2.Loc.ScriptLocalization.Get("UI/PlayDeckBlockedHeader"), I2.Loc.ScriptLocalization.Get("UI/PlayDeckBlockedHeader"), I2.Loc.ScriptLocalization.Get("UI/PlayDeckBlockedText"), I2.Loc.ScriptLocalization.Get("UI/Back"));
					}
					break;
				}
			}
		}
		AlertScreen alertScr = welvalin.core.Core.instance.screens.GetScreen<AlertScreen>();
		// EnableControls is passed as the alert's close callback.
		alertScr.Init(EnableControls, tmpData);
		alertScr.OpenScreen();
	}

	void BtnBackMenu()
	{
		SoundsGamePool.instance.PlaySound(buttonActionFalse);
		MenuOverlayManager.Instance.HideOverlays();
		DisableControls();
		// Restores the caller's callback so closing through Back reports to the caller.
		OnScreenCloseDone = onCloseCallbackTemp;
		onCloseCallbackTemp = null;
		CloseScreen();
	}

	private void BtnCreateDeck()
	{
		if(onBoarding())
			return;
		MenuOverlayManager.Instance.HideOverlays();
		// The callback is cleared so the caller is not notified; the collection screen returns
		// through MenuScreen's handler instead.
		OnScreenCloseDone = null;
		DisableControls();
		CloseScreen();
		CollectionScreen collectionScr = welvalin.core.Core.instance.screens.GetScreen<CollectionScreen>();
		MenuScreen menuS = welvalin.core.Core.instance.screens.GetScreen<MenuScreen>();
		collectionScr.Init(menuS.OnClosedScreenOnTop);
		collectionScr.OpenScreen();
	}

	private void BtnTypeOfGame(int _value)
	{
		if(onBoarding())
			return;
		typeOfGameSelectedID = _value;
	}

	private void CheckNumRetries()
	{
		// With maxIntents 3, the first two retries resend; the third resets the counter, frees
		// deck selection and shows the popup again, whose retry action starts a new round.
		numIntents++;
		if(numIntents >= maxIntents)
		{
			numIntents = 0;
			gameSelected = false;
			if(internetErrorPopupScr.isOpen)
			{
				internetErrorPopupScr.EnableControls();
			}
			else
			{
				internetErrorPopupScr.OpenScreen();
			}
		}
		else
		{
			SendNewGameData(Singleton<UserDataController>.instance.userData.decks[Singleton<UserDataController>.instance.deckLocalSelected].Id);
		}
	}

	private void SendNewGameData(int deckId)
	{
		BackEndManager.Instance.NewGame(deckId,OnSendNewGameCompleted, (bool noInternet) =>
			{
				if(noInternet)
				{
					if(internetErrorPopupScr != null)
					{
						UnityEngine.Debug.Log("SendNewGameData error show popup");
						// The popup's retry action is CheckNumRetries, so each retry counts toward
						// maxIntents.
						internetErrorPopupScr.Init(()=>
							CheckNumRetries(),false);
						if(internetErrorPopupScr.isOpen)
						{
							internetErrorPopupScr.EnableControls();
						}
						else
						{
							internetErrorPopupScr.OpenScreen();
						}

						// The loading popup is closed so it does not stay over the error popup.
						if(popupScreen.isOpen)
						{
							popupScreen.CloseScreen();
						}
					}
				}
				else
				{
					UnityEngine.Debug.LogError("HAY UN ERROR Y NO DEBERIA PORQUE ESTE CODIGO NO SE EJECUTA NUNCA EN LA VIDA");
				}

			});
	}

	private void OnSendNewGameCompleted(string response)
	{
		// Both popups are closed before the response is handled, whatever its outcome.
		if(internetErrorPopupScr != null && internetErrorPopupScr.isOpen)
		{
			internetErrorPopupScr.CloseScreen();
		}

		if(popupScreen.isOpen)
		{
			popupScreen.CloseScreen();
		}
		try
		{
			
			responseObject = JsonUtility.FromJson<BackEndManager.NewGameResponse>(response);
		}
		catch(System.Exception)
		{
			Debug.Log("error not parsing json in select deck screen");
		}

		// A null response sets gameID to -1 and offers a retry without loading the scene.
		if(responseObject == null)
		{
			Singleton<UserDataController>.instance.gameID = -1;
			internetErrorPopupScr.Init(()=>
				CheckNumRetries(),false);
			if(internetErrorPopupScr.isOpen)
			{
				internetErrorPopupScr.EnableControls();
			}
			else
			{
				internetErrorPopupScr.OpenScreen();
			}
			return;
		}
		// On success the response and its game Id are stored, with the player's faction taken from
		// the selected deck and the rival's from the response. Any other value sets gameID to -1,
		// but the scene is still loaded.
		if(responseObject.Success == 1)
		{
			Singleton<UserDataController>.instance.newGameResponse = responseObject;
			Singleton<UserDataController>.instance.gameID = Singleton<UserDataController>.instance.newGameResponse.Id;

			E_CardFaction playerFaction = E_CardFaction.NEUTRAL;
			playerFaction = LogicController.GetFactionFromString(Singleton<UserDataController>.instance.userData.decks[Singleton<UserDataController>.instance.deckLocalSelected].FactionEnum);
			Singleton<UserDataController>.instance.playerCardsFaction = playerFaction;

			playerFaction = E_CardFaction.NEUTRAL;
			playerFaction = LogicController.GetFactionFromString(Singleton<UserDataController>.instance.newGameResponse.FactionRival);
			Singleton<UserDataController>.instance.rivalCardsFaction = playerFaction;
		}
		else
		{
			Singleton<UserDataController>.instance.gameID = -1;
		}

		// LoadGameplayScene runs once the loading screen has faded in.
		welvalin.core.Core.instance.FadeInLoadingScreen(ScriptLocalization.Get("UI/Cargando"), LoadGameplayScene, 1);
	}

	private void LoadGameplayScene()
	{
		MenuOverlayManager.Instance.HideOverlays();
		// One finished mission gives TUTORIAL_3, two give TUTORIAL_4, and any other count gives
		// SINGLEPLAYER.
		if(Singleton<UserDataController>.instance.userData.missionsFinished == 1)
		{
			Singleton<UserDataController>.instance.setGameMode(E_GameMode.TUTORIAL_3);
		}
		else if(Singleton<UserDataController>.instance.userData.missionsFinished == 2)
		{
			Singleton<UserDataController>.instance.setGameMode(E_GameMode.TUTORIAL_4);
		}
		else
		{
			Singleton<UserDataController>.instance.setGameMode(E_GameMode.SINGLEPLAYER);
		}

		GameplayScene gameplayScene = new GameplayScene();
		Core.instance.EnterNewScene(gameplayScene);
	}
	private void OnClosedOnlineScreen()
	{
		// Frees deck selection again before this screen reopens.
		gameSelected = false;
		OpenScreen();
	}
}
