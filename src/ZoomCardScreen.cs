/*
 * Shows one card enlarged with its texts, art, owned count and the player's dust, and, when opened
 * for crafting, lets the player create or break copies through the back end. Init fills every
 * field from the card record and the user data held by UserDataController, then updateButtonsState
 * enables buttons from dust, copies and craftability. Create and break each pass through a
 * confirmation alert, disable the buttons, send the request and analytics, and their response
 * callbacks play effects, refresh user data and re-run updateButtonsState. operationCount nets
 * successful creates against breaks, and BtnBack reports it through the craft callback before
 * closing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using welvalin.ui;
using welvalin.util;
using I2.Loc;
using obsaren.API;
using obsaren.game;
using UnityEngine;
using UnityEngine.UI;



/// <summary>
/// Zoom card screen
/// </summary>
public class ZoomCardScreen : ScreenBase {

	[SerializeField] Text cardName;
    [SerializeField] Text cardNameSecond;
	[SerializeField] Text cardDescription;
	[SerializeField] Text cardLore;
	[SerializeField] GameObject cardBackImage;
	[SerializeField] GameObject cardShadow;
	[SerializeField] Image cardArtImage;
	[SerializeField] Text cardPower;
	[SerializeField] Text cardSlotCost;
	[SerializeField] GameObject SpellIcon;
	[SerializeField] Text cardFaction;
	[SerializeField] Text createValue;
	[SerializeField] Text userDustValue;
	[SerializeField] Text breakValue;
	[SerializeField] Text cardCount;
	[SerializeField] Button createButton;
	[SerializeField] GameObject createButtonGO;
    [SerializeField] GameObject costCreateGO;
    [SerializeField] GameObject basicCardGO;
    [SerializeField] Button breakButton;
	[SerializeField] GameObject backButton;
	[SerializeField] GameObject mainPanel;
	[SerializeField] GameObject bottomPanel;
    [SerializeField] GameObject circle1;
    [SerializeField] GameObject circle2;
    [SerializeField] Image cardAlphaMask;
	[SerializeField] ParticleSystem particleSystem;
	[SerializeField] ParticleSystem cardCountPS;
	[SerializeField] ParticleSystem crashPS;
	[SerializeField] ParticleSystem exitPS;
	[SerializeField] GameObject CardObj;
    [SerializeField] GameObject factionRibbon;


    [SerializeField] public GameObject LegendaryGem;
    [SerializeField] public GameObject EpicGem;
    [SerializeField] public GameObject RareGem;
    [SerializeField] public GameObject CommonGem;


    /// <summary>
    /// When false the bottom crafting panel is hidden, so create and break cannot be reached.
    /// </summary>
    bool crafting;
    /// <summary>
    /// Whether the collection has an entry for the card; refreshed by checkUserHave.
    /// </summary>
    bool userHave;
	/// <summary>
	/// Set by BtnFuse when some deck uses copies of the card, to choose the alert text.
	/// </summary>
	bool cardOnDeck;
	bool updatePages;
	/// <summary>
	/// Plus one for each successful create and minus one for each successful break since Init; a
	/// create followed by a break nets to zero, and then BtnBack sends no craft callback.
	/// </summary>
	int operationCount;
	CardsDDBBDataStructure cardData;
	/// <summary>
	/// Receives whether the card left the collection, the net operationCount and the card.
	/// </summary>
	Action<bool, int, CardsDDBBDataStructure> OnCraft;

	[SerializeField] CollectionBigCardGrid grid;


    #region Audio

    [Header ("Audio")]

	[SerializeField] AudioClip UpdateDust;
	[SerializeField] AudioClip CreateCard;
	[SerializeField] AudioClip MeltCard;
	[SerializeField] AudioClip exitModal;

	#endregion


	/// <summary>
	/// The card must be non-null because its Id is read straight away. Resetting operationCount
	/// here limits the craft callback to changes made during this opening.
	/// </summary>
	public void Init(Action OnCloseCallback, Action<bool, int, CardsDDBBDataStructure> _OnCraft, CardsDDBBDataStructure card, bool _crafting = false){

		operationCount = 0;
		cardOnDeck = false;
		updatePages = false;
		OnCraft = _OnCraft;

		crafting = _crafting;

		OnScreenCloseDone = OnCloseCallback;
		cardData = card;

		navigation.SelectFirstItem ();

		checkUserHave ();

        cardName.text = ScriptLocalization.Get("Cards/" + cardData.Id).ToUpper();
        cardNameSecond.text = ScriptLocalization.Get("Cards/" + cardData.Id);
        cardDescription.text = ScriptLocalization.Get("CardsSkills/" + cardData.Id);
		cardLore.text = ScriptLocalization.Get("CardsLore/"+cardData.Id);
		cardArtImage.sprite = Resources.Load<Sprite> (GameConstants.CardsPath + cardData.Id);
		cardFaction.text = ScriptLocalization.Get ("Factions/" + card.FactionEnum);

		// Unowned cards get a 75% black mask over the art and no card back.
		if (userHave) {
			cardAlphaMask.color = new Color (0f, 0f, 0f, 0f);
			cardBackImage.SetActive (true);
		} else {
			cardAlphaMask.color = new Color (0f, 0f, 0f, .75f);
			cardBackImage.SetActive (false);
		}

        setFactionRibbon();
        ShowCardRarityFX();

        if(card.isMagic())
        {
            cardPower.gameObject.SetActive(false);
            SpellIcon.SetActive(true);
        }
        else
        {
            cardPower.text = cardData.Pow.ToString();
            SpellIcon.SetActive(false);
            cardPower.gameObject.SetActive(true);
        }
            
        cardSlotCost.text = cardData.Slots.ToString ();

		// Shows the owned Quantity, or 0 when the collection has no entry for the card.
		int index = Singleton<UserDataController>.instance.userData.collection.FindIndex (c => c.Id == cardData.Id);

		if (index != -1) {
			cardCount.text = Singleton<UserDataController>.instance.userData.collection [index].Quantity.ToString();
		} else {
			cardCount.text = 0.ToString ();
		}
		breakValue.text = card.DustBreak.ToString ();
		createValue.text = card.DustCreate.ToString ();
		// Writing the current dust first means the updateDust call inside updateButtonsState
		// starts and ends at the same value and emits a single step.
		userDustValue.text = Singleton<UserDataController>.instance.userData.dust.ToString ();

		updateButtonsState ();

        animateCircles();
	}

    void setFactionRibbon()
    {
        factionRibbon.GetComponent<Image>().sprite = Resources.Load<Sprite>(GameConstants.FactionRibbons + cardData.FactionEnum+"_ribbon_big");
    }



    public void ShowCardRarityFX()
    {

        hideAllRarityFX();

        if (cardData.RarityEnum == E_RarityCardType.LEGENDARY.ToString())
        {
            LegendaryGem.SetActive(true);
            LegendaryGem.GetComponent<ParticleSystem>().Play();
        }
        else if (cardData.RarityEnum == E_RarityCardType.EPIC.ToString())
        {
            EpicGem.SetActive(true);
            EpicGem.GetComponent<ParticleSystem>().Play();
        }
        else if (cardData.RarityEnum == E_RarityCardType.RARE.ToString())
        {
            RareGem.SetActive(true);
            RareGem.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            CommonGem.SetActive(true);
            CommonGem.GetComponent<ParticleSystem>().Play();
        }

    }

    void hideAllRarityFX()
    {
        LegendaryGem.SetActive(false);
        EpicGem.SetActive(false);
        RareGem.SetActive(false);
        CommonGem.SetActive(false);
    }

	/// <summary>
	/// Re-enables the back button, animates dust to the stored amount and, only in crafting mode,
	/// refreshes ownership and the create and break buttons. The response callbacks call it after
	/// each server reply, which brings back the buttons that disableButtons turned off.
	/// </summary>
	void updateButtonsState(){

		backButton.GetComponent<Button> ().interactable = true;

		updateDust (Singleton<UserDataController>.instance.userData.dust);

		if (crafting) {
			checkUserHave ();
			bottomPanel.SetActive (true);

			int index = Singleton<UserDataController>.instance.userData.collection.FindIndex (c => c.Id == cardData.Id);
			int copies = 0;
			if (index != -1) copies = Singleton<UserDataController>.instance.userData.collection [index].Quantity;

			// Creating needs enough dust, fewer than two owned copies and a craftable card; for
			// example, with one copy and dust equal to the cost create is enabled, and with two
			// copies it is not.
			if (Singleton<UserDataController>.instance.userData.dust >= cardData.getDustCreate () && copies < 2 && cardData.Crafteable) {
				createButton.interactable = true;
			} else {
				createButton.interactable = false;
			}

			// Breaking is allowed for any owned craftable card, but for a non-craftable card only
			// when more than two copies are owned.
			if ((userHave && cardData.Crafteable) || (!cardData.Crafteable && copies>2)) {
				breakButton.interactable = true;
			} else {
				breakButton.interactable = false;
			}

			// Non-craftable cards swap the create button and its cost for the basic-card marker.
			if (cardData.Crafteable) {
				createButtonGO.SetActive (true);
                costCreateGO.SetActive(true);
                basicCardGO.SetActive(false);
			} else {
				createButtonGO.SetActive (false);
                costCreateGO.SetActive(false);
                basicCardGO.SetActive(true);
            }

		} else {
			bottomPanel.SetActive (false);
		}

	}

	/// <summary>
	/// Counts the label from its current number to endValue one integer at a time with both ends
	/// included, so the label text must parse as an int.
	/// </summary>
	void updateDust(int endValue){

		Singleton<SoundsGamePool>.instance.PlaySound (UpdateDust);

		// Each step's delay grows by a shrinking amount: 0.5, 0.62, 0.692, 0.7352 s and so on
		// toward 0.8 s, so a change of any size finishes within about 0.8 s.
		float delay = 0.5f;
		float delayDecrease = 0.2f;

		if (int.Parse (userDustValue.text) < endValue) {
			for (int i = int.Parse (userDustValue.text); i <= endValue; i++) {
				userDustValue.DOText (i.ToString (), 0).SetDelay (delay);
				delayDecrease *= 0.6f;
				delay += delayDecrease;
			}
		} else {
			for (int i = int.Parse (userDustValue.text); i >= endValue; i--) {
				userDustValue.DOText (i.ToString (), 0).SetDelay (delay);
				delayDecrease *= 0.6f;
				delay += delayDecrease;
			}
		}

	}

	void checkUserHave(){
		userHave = Singleton<UserDataController>.instance.userData.collection.Exists (c => c.Id == cardData.Id);
	}

    void animateCircles()
    {

        // Both rings swing to 180 degrees and back forever, at 2 s and 3 s per swing, and the
        // first ring's alpha pulses to 0.7 every 0.4 s.
        Vector3 toRotation = new Vector3(0, 0, 180);
        float time1 = 2f;
        float time2 = 3f;

        float fadeAlpha = 0.7f;

        circle1.GetComponent<RectTransform>().DORotate(toRotation, time1, RotateMode.Fast).SetLoops(-1, LoopType.Yoyo);
        circle2.GetComponent<RectTransform>().DORotate(toRotation, time2, RotateMode.Fast).SetLoops(-1, LoopType.Yoyo);

        circle1.GetComponent<CanvasGroup>().DOFade(fadeAlpha, time1/5).SetLoops(-1, LoopType.Yoyo);

    }

    #region OVERRIDE METHODS

    protected override void OnOpenFinished ()
	{
		base.OnOpenFinished ();
		EnableControls ();
	}

	protected override void OnCloseFinished ()
	{
		base.OnCloseFinished ();
		// Dropping the close callback keeps a later close from calling the one passed to an
		// earlier Init.
		OnScreenCloseDone = null;
		DisableControls ();
	}

	public override void EnableControls ()
	{
		base.EnableControls ();

	}

	public override void DisableControls ()
	{
		base.DisableControls ();

	}

	#endregion


	#region BUTTON ACTIONS

	/// <summary>
	/// Restores the grid particles and plays the exit sound. The craft callback fires only when the
	/// net count is non-zero; updatePages is true when the stored collection no longer holds the
	/// card, for example after the last copy was broken.
	/// </summary>
	void BtnBack(){
        hideAllRarityFX();

		grid.enableAllParticles ();
									Singleton<SoundsGamePool>.instance.PlaySound (exitModal);

			if (operationCount != 0) {
				updatePages = !Singleton<UserDataController>.instance.userData.collection.Exists (c => c.Id == cardData.Id);
				OnCraft (updatePages, operationCount, cardData);
			}

			OnScreenCloseDone ();
			DisableControls ();
			CloseScreen ();

		}

	void BtnCreate(){

		// The card hides while the alert is up; a refusal fades it back in OnBackAlertCreateCard.
		CardObj.GetComponent<CanvasGroup> ().DOFade (0, 0.1f);

		AlertData data = new AlertData(ScriptLocalization.Get ("DeckCollection/CreateCardAlertTitle"), "HEADER SECOND", ScriptLocalization.Get ("DeckCollection/CreateCardAlertMessage"), ScriptLocalization.Get ("DeckCollection/CancelarBtn"), ScriptLocalization.Get ("DeckCollection/AceptarBtn"));
		AlertScreen alert = welvalin.core.Core.instance.screens.GetScreen<AlertScreen> ();
		alert.Init (OnBackAlertCreateCard, data);
		alert.OpenScreen ();

        // Gem effects are hidden while the alert is shown and relit when it returns an answer.
        hideAllRarityFX();

    }

	void OnBackAlertCreateCard(bool accepted){

        ShowCardRarityFX();

        if (accepted){
			// Buttons stay disabled until the response callback runs updateButtonsState.
			disableButtons ();

			Debug.Log ("Crafteando carta " + cardData.Id);
			BackEndManager.Instance.CreateCard (cardData.Id, OnCreateCardCallback, null);

			int value = cardData.DustCreate;
			string idc = cardData.Id;
			// Analytics records one card gained and the dust cost spent, both tagged with the card
			// Id.
			MPAnalytics.ga_ResourceFlow (GameAnalyticsSDK.GAResourceFlowType.Source, "cards", 1, "craftingTool", idc);
			MPAnalytics.ga_ResourceFlow (GameAnalyticsSDK.GAResourceFlowType.Sink, "dust", Mathf.Abs (value), "craftingTool", idc);
			Dictionary<string, object> cardsCrafted = new Dictionary<string, object>();
			cardsCrafted.Add("Rarity", cardData.RarityId);
			cardsCrafted.Add("Name", idc);
			MPAnalytics.ga_sendEventWithValue("cardCrafted", cardsCrafted);

		} else {
			CardObj.GetComponent<CanvasGroup> ().DOFade (1, 0.1f);
		}
	}

	/// <summary>
	/// A response that fails to parse leaves resp null, and then only the buttons are re-evaluated.
	/// </summary>
	void OnCreateCardCallback(string response){
		cardBackImage.GetComponent<CanvasGroup> ().DOFade (0.1f, 0.1f);

		BackEndManager.ResponseServer resp = null;
		try{
			resp = JsonUtility.FromJson<BackEndManager.ResponseServer> (response);
		}catch(Exception){
			
		}
		

		if (resp != null) {
			if (resp.Success == 1) {

				// Refreshes user data from the server in the background; the count label is raised
				// locally by one rather than read from that data.
				getUser ();
				operationCount++;

				particleSystem.Clear ();
				particleSystem.Play ();

				cardAlphaMask.color = new Color (0f, 0f, 0f, 0f);

				CardObj.GetComponent<CanvasGroup> ().DOFade (1, 0.3f).SetDelay (1.5f);

				Singleton<SoundsGamePool>.instance.PlaySound (CreateCard);
				// After 1.8 s the count goes up by one, the card back returns and the buttons are
				// re-evaluated, which gives the creation effects time to play.
				cardCount.DOText ((int.Parse (cardCount.text) + 1).ToString (), 0).SetDelay (1.8f).OnComplete (() => {
					cardBackImage.GetComponent<CanvasGroup> ().DOFade (1, 0.1f);
					updateButtonsState ();

					cardCountPS.Clear ();
					cardCountPS.Play ();
				});
					
			} else {
				cardBackImage.GetComponent<CanvasGroup> ().DOFade (1, 0.1f);
				CardObj.GetComponent<CanvasGroup> ().DOFade (1, 0.1f);
				updateButtonsState ();

				Debug.Log ("Error Creating card; -- " + response);
			}
		} else {
			updateButtonsState ();
		}
	}

	void BtnFuse(){

		string description = string.Empty;
		cardOnDeck = false;
		// Find assumes the card is in the collection, which the break button's enabling rule
		// requires.
		int cardsOwned = Singleton<UserDataController>.instance.userData.collection.Find (c => c.Id == cardData.Id).Quantity;
		// Checks each deck in turn. A deck using all owned copies selects the all-copies text and
		// stops the loop. Owning two copies with fewer in a deck selects the partial text but
		// keeps looking, so a later full match can still replace it.
		for (int i = 0; i < Singleton<UserDataController>.instance.userData.decks.Count; i++) {
			if(Singleton<UserDataController>.instance.userData.decks [i].Cards.Exists(c=>c.Id == cardData.Id)){
				int cardOnDeckCount = Singleton<UserDataController>.instance.userData.decks [i].Cards.Find (c => c.Id == cardData.Id).Quantity;
				if (cardsOwned == cardOnDeckCount) {
					description = ScriptLocalization.Get("DeckCollection/UsingAllCopiesAlert");
					cardOnDeck = true;
					break;
				}
				if (cardsOwned == 2 && 2 > cardOnDeckCount) {
					description = ScriptLocalization.Get("DeckCollection/UsingCopiesAlert");
					cardOnDeck = true;
				}

			}	
		}

		AlertData data = new AlertData(ScriptLocalization.Get ("DeckCollection/BreakCardAlertTitle"), "HEADER SECOND", cardOnDeck ? description : ScriptLocalization.Get ("DeckCollection/BreakCardAlertMessage"), ScriptLocalization.Get ("DeckCollection/CancelarBtn"), ScriptLocalization.Get ("DeckCollection/AceptarBtn"));

        hideAllRarityFX();

		AlertScreen alert = welvalin.core.Core.instance.screens.GetScreen<AlertScreen> ();
		alert.Init (OnBackAlertBreakCard, data);
		alert.OpenScreen ();
	}

	void OnBackAlertBreakCard(bool accepted){

        ShowCardRarityFX();

        if (accepted){

			disableButtons ();

			BackEndManager.Instance.BreakCard (cardData.Id, OnBreakCardCallback,null);
			// The dust amount logged as gained is the card's DustCreate value.
			int value = cardData.DustCreate;
			MPAnalytics.ga_ResourceFlow(GameAnalyticsSDK.GAResourceFlowType.Sink,"cards",1,"craftingTool", cardData.Id);
			MPAnalytics.ga_ResourceFlow(GameAnalyticsSDK.GAResourceFlowType.Source,"dust", value,"craftingTool", cardData.Id);
			Dictionary<string, object> breakerCards = new Dictionary<string, object>();
			breakerCards.Add("Rarity", cardData.RarityId);
			breakerCards.Add("Name", cardData.Id);
			MPAnalytics.ga_sendEventWithValue("cardBroken", breakerCards);

		}
	}

	void OnBreakCardCallback(string response){
		// The card back dims while the reply is handled.
		cardBackImage.GetComponent<CanvasGroup> ().DOFade (.1f, .01f);

		BackEndManager.ResponseServer resp = null;
		try{
			resp = JsonUtility.FromJson<BackEndManager.ResponseServer> (response);
		}catch(Exception){

		}

		if (resp != null) {
			if (resp.Success == 1) {

				getUser ();
				operationCount--;
				crashPS.Clear ();
				crashPS.Play ();

				// Shrinks the card to nothing, then bounces it back to 1.5 scale. Only after that
				// does the mask return if no copy remains, and 2 s later the count drops by one
				// and the buttons refresh.
				CardObj.GetComponent<CanvasGroup> ().DOFade (0, 0.3f);
				CardObj.transform.DOScale (0, 0.5f).OnComplete (() => {

					exitPS.Clear ();
					exitPS.Play ();
					Singleton<SoundsGamePool>.instance.PlaySound (MeltCard);

					CardObj.GetComponent<CanvasGroup> ().DOFade (1, 0.3f);
					CardObj.transform.DOScale (1.5f, 0.5f).SetEase (Ease.OutBounce).OnComplete (() => {

						if (!Singleton<UserDataController>.instance.userData.collection.Exists (c => c.Id == cardData.Id)) {
							cardAlphaMask.DOFade (.75f, .5f);
						}

						cardBackImage.GetComponent<CanvasGroup> ().DOFade (1, 0.1f);

						cardCount.DOText ((int.Parse (cardCount.text) - 1).ToString (), 0).SetDelay (2f).OnComplete (() => updateButtonsState());
						cardCountPS.Clear ();
						cardCountPS.Play ();
					});
				});


			} else {
				cardBackImage.GetComponent<CanvasGroup> ().DOFade (1, 0.1f);
				updateButtonsState ();
			}
		} else {
			updateButtonsState ();
		}
	}

	/// <summary>
	/// Turns off create, break and back, so no second request or close can start before the reply
	/// arrives.
	/// </summary>
	void disableButtons(){
		createButton.interactable = false;
		breakButton.interactable = false;
		backButton.GetComponent<Button> ().interactable = false;
	}

	/// <summary>
	/// Gets the user.
	/// </summary>
	void getUser(){
		// Replaces the shared user data only when the fetch returns a user; a null result keeps
		// the old data.
		Action<UserDataPersistence> OnGetUser = delegate(UserDataPersistence user){
			if (user != null) {
				Singleton<UserDataController>.instance.userData = user;
			}
		};

		Singleton<GetUserHelper>.instance.GetUser (OnGetUser);
	}
    #endregion
}
