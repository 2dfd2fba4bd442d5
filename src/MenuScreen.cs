/*
 * Drives the main menu of a card game. It shows the player's profile, currencies, rank progress,
 * pack badge, clock and battery, and routes each menu button to another screen. Init runs first.
 * OnOpening then fills the promotion label, the win-progress bar and the pack badge.
 * OnOpenFinished enables controls, applies onboarding button locks based on missions finished,
 * runs a chain of modal checks, starts looping label animations and schedules menu music. Screens
 * opened from here get OnClosedScreenOnTop, which reopens this menu, or
 * OnClosedScreenOnTopWithoutClosingCurrent, which only re-enables it. Shared state lives in
 * UserDataController: userData, appInternalConfig (persisted through Save) and per-session
 * userTemporaryData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppAdvisory.VSRATE;
using I2.Loc;
using DG.Tweening;
using welvalin.core;
using welvalin.ui;
using welvalin.util;
using obsaren.API;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class MenuScreen : ScreenBase
{

	public GameObject battery;
	/// <summary>
	/// Three battery bars. setTimeBatteryInfo toggles them by charge level and
	/// setColorBatteryStatus tints them.
	/// </summary>
	public GameObject bat1;
	public GameObject bat2;
	public GameObject bat3;
	public Text topTime;
	public GameObject layerTop;
	public GameObject NewFriendAlert;
	public GameObject PlayerName;
	public GameObject bottomRightZone;
	public GameObject centerZone;
	public GameObject EarthZone;
	public Image Earth;
	public GameObject LabelNewPlay;
	public GameObject LabelNewArena;
	public GameObject PointerHand;

	public GameObject progressBar;
	public Image rankUserProgressBar;
	public Image rankUser;
	public Image avatarUser;
	public Text RankUserName;
	public Text RankUserNameAlien;
	public Text username;
	public Text ELOCounter;
	public Text DustCounter;
	public Text GoldCounter;
	public GameObject bottonCenter1;
	public GameObject bottonCenter2;
	public GameObject bottonCenter3;
	public GameObject PackNumberFrame;
	public Text PacksNumber;

	public GameObject sendBugButton;

	public GameObject tooltipELO;

	public GameObject promotionObject;
	public GameObject promotionText;
	public GameObject promotionContent;
	public Image promotionPacksImage;
	public Text promotionPacksNumber;
	public Text promotionPrice;
	/// <summary>
	/// Holds the promotion object's x position, captured in setPromotionLabel when a promotion is
	/// active.
	/// </summary>
	private float positionDefaultPromoLabel;

	[SerializeField]
	private GameObject panelExplanationsTop;
	[SerializeField]
	private GameObject panelExplanationsBottom;

	[SerializeField]
	private GameObject cloud1;
	[SerializeField]
	private GameObject cloud2;

	[SerializeField]
	private GameObject bottomRightButtons;

	[SerializeField]
	private Image pendingNewsLabel;
	[SerializeField]
	private Text numOfPendingNews;
	[SerializeField]
	private Slider SliderRank;
	[SerializeField]
	private ParticleSystem particlesDust;
	[SerializeField]
	private ParticleSystem particlesGold;
	[SerializeField]
	private ParticleSystem particlesELO;


	private string rank = string.Empty;
	private string rankName = string.Empty;
	private int wins;
	/// <summary>
	/// Read by AnimationNewRank to pick the Rank_N sprite to swap in.
	/// </summary>
	private int rankInt;
	/// <summary>
	/// Cached on the first Init so later Init calls skip the screen lookup.
	/// </summary>
	private InternetErrorPopupScreen scr;
	[SerializeField]
	private ModalUpdateRank UpdateRank;

	/// <summary>
	/// Set once the promotion label loop starts, so animatePromotionLabel cannot stack a second
	/// endless loop on later opens.
	/// </summary>
	[NonSerialized]
	public bool animation1Launched;
	[NonSerialized]
	public bool animation2Launched;
	/// <summary>
	/// Set by AnimateHand each time the pointer-hand animation is started.
	/// </summary>
	[NonSerialized]
	public bool animation3Launched;

	/// <summary>
	/// Read by checkPendingNewsLabel: true fades the unread-news badge in with a count, false fades
	/// it out and shows 0.
	/// </summary>
	[NonSerialized]
	public bool showPendingNewsLabel;

	[Header("Audio")]
	[SerializeField]
	private AudioClip buttonActionTrue;
	[SerializeField]
	private AudioClip buttonActionFalse;
	[SerializeField]
	private AudioClip exitModal;
	[SerializeField]
	private AudioClip showTip;

	#region UI METHODS
	/// <summary>
	/// Prepares the menu before it opens. The rank modal is hidden and the explanation panels are
	/// turned off, so the screen starts clean. wins is captured here, so the progress bar drawn in
	/// OnOpening uses the value read at the last Init call. The conversion-data check runs last
	/// because it may start a network call and touches persistent config.
	/// </summary>
	public void Init()
    {
		UserDataController.instance.rivalDisconnected = false;

		if(scr == null)
        {
			// Resolved only once; every later Init reuses the cached screen.
			scr = Core.instance.screens.GetScreen<InternetErrorPopupScreen>();
		}

		navigation.SelectFirstItem();
		MPAnalytics.saveUserData();

		UpdateRank.setHide();

		panelExplanationsBottom.SetActive(false);
		panelExplanationsTop.SetActive(false);

		setTimeBatteryInfo();
		BackgroundAnimations();
		wins = UserDataController.instance.userData.gamesWonIA;
		setUserInfo();
		showButtonSendBug();
		checkAFConversionData();
	}

	public override void Destroy()
	{
		base.Destroy();		
	}

	protected override void OnOpening ()
	{
		base.OnOpening ();

		setPromotionLabel();

		setProgressionUser ();
		UpdatePackNumber();

	}

	/// <summary>
	/// Runs only while appInternalConfig.loadConversionDone is 0. It reads a JSON file from
	/// persistent storage and may send a referral id to the back end. It copies five attribution
	/// fields into analytics user properties. Then it deletes the file and saves loadConversionDone
	/// = 1, so the work happens at most once per install. If the file is absent, nothing changes
	/// and the check repeats on the next Init.
	/// </summary>
	private void checkAFConversionData()
	{
		string filename = "AFConversionData.txt";
		string filePath;
		filePath = Application.persistentDataPath + "/" + filename;
		if (UserDataController.instance.appInternalConfig.loadConversionDone == 0)
		{
			if (File.Exists(filePath))
			{
				//Read the file
				string fileContent;
				// Lines are joined with no separator, which leaves JSON content valid. An empty
				// file leaves fileContent null, so parsing is skipped but the file is still
				// deleted and the flag is still set.
				StreamReader theReader = File.OpenText(filePath);
				using (theReader)
				{
					string line = theReader.ReadLine();
					fileContent = line;
					while (line != null)
					{
						line = theReader.ReadLine();
						fileContent = fileContent + line;
					}
				}
				if (fileContent != null)
				{
					AFDataConversion dataConversion = JsonUtility.FromJson<AFDataConversion>(fileContent);
					// The referral call is made only when the raw text contains the key and the
					// parsed value is non-empty. Its no-internet callback does nothing, so a
					// failed send is not retried, because the file is deleted right after.
					if (fileContent.Contains("af_sub1"))
                    {
						string nElratiaReferUser = dataConversion.af_sub1;
						if (nElratiaReferUser.Length > 0)
						{
							BackEndManager.Instance.ReferUser(nElratiaReferUser,
							(response) => {
								Debug.Log(response);
							},
							(noInternet) => {

							});
						}
					}
					

					Amplitude.Instance.setUserProperty("af_status", dataConversion.af_status);
					Amplitude.Instance.setUserProperty("af_campaign", dataConversion.campaign);
					Amplitude.Instance.setUserProperty("af_media_source", dataConversion.media_source);
					Amplitude.Instance.setUserProperty("af_adgroup", dataConversion.adgroup);
					Amplitude.Instance.setUserProperty("af_adset", dataConversion.adset);
				}
				// Deletion and the flag are outside the null check, so even an empty file counts
				// as processed.
				File.Delete(filePath);
				UserDataController.instance.appInternalConfig.loadConversionDone = 1;
				UserDataController.instance.appInternalConfig.Save();
			}
		}
	}

	private void onRefererSended()
	{
		return;
	}

	/// <summary>
	/// Applies onboarding locks based on userData.missionsFinished. Below 3, the secondary buttons
	/// are disabled. At exactly 1, the play label and pointer hand are animated. At 2 with
	/// onboardingStore 0, only the store button is enabled and the store hint is shown. At 2 with
	/// onboardingStore 1, play, cards and missions are enabled. At exactly 3, the new-arena label
	/// and the hand are shown. bottonCenter1 is never locked at 0 missions. The buttons found by
	/// name must be active in the scene, because GameObject.Find skips inactive objects.
	/// </summary>
	private void setButtonsState()
	{
		LabelNewPlay.SetActive (false);
		
		if (UserDataController.instance.userData.missionsFinished < 3)
		{
			bottonCenter2.GetComponent<Button>().interactable = false;
			bottonCenter3.GetComponent<Button>().interactable = false;
			GameObject.Find("BtnUserBackground").GetComponent<Button>().interactable = false;
			GameObject.Find("BtnMissions").GetComponent<Button>().interactable = false;
			GameObject.Find("BtnCards").GetComponent<Button>().interactable = false;
			GameObject.Find("BtnNews").GetComponent<Button>().interactable = false;
			GameObject.Find("BtnFriends").GetComponent<Button>().interactable = false;
			GameObject.Find("BtnRanking").GetComponent<Button>().interactable = false;
			GameObject.Find("BtnAddFriends").GetComponent<Button>().interactable = false;
			GameObject.Find("BtnStore").GetComponent<Button>().interactable = false;
			if (UserDataController.instance.userData.missionsFinished == 1)
            {
				AnimationPlayNew();
				AnimateHand();
			}
			// Store onboarding step: the main play button is disabled and only BtnStore is
			// re-enabled, so the store is the only path forward.
			if (UserDataController.instance.userData.missionsFinished == 2 && UserDataController.instance.userData.onboardingStore == 0)
            {
				activateHandStoreGold();
				bottonCenter1.GetComponent<Button>().interactable = false;
				GameObject.Find("BtnStore").GetComponent<Button>().interactable = true;
			}
			if (UserDataController.instance.userData.missionsFinished == 2 && UserDataController.instance.userData.onboardingStore == 1)
			{
				bottonCenter1.GetComponent<Button>().interactable = true;
				GameObject.Find("BtnCards").GetComponent<Button>().interactable = true;
				GameObject.Find("BtnMissions").GetComponent<Button>().interactable = true;
				AnimationPlayNew();
				AnimateHand();
			}
		}

		if (UserDataController.instance.userData.missionsFinished == 3)
        {
			// A zero-duration tween places the label at local y 107 immediately.
			LabelNewArena.transform.DOLocalMoveY(107, 0);
			LabelNewArena.SetActive(true);
			AnimateHand();
        }
        else
        {
			LabelNewArena.SetActive(false);
		}
	}


    #endregion

    #region INFO METHODS
    /// <summary>
    /// Writes the clock and sends the battery percentage to analytics. It then picks how many bars
    /// to show. Unity reports -1 for batteryLevel when the level is unavailable. Examples: 0.8
    /// keeps all three bars on; 0.5 hides bat3; 0.3 hides bat3 and bat2; 0.1 hides all three; -1
    /// shows all three. The middle branches only switch bars off and never back on.
    /// </summary>
    public void setTimeBatteryInfo ()
	{
		topTime.text = System.DateTime.Now.ToShortTimeString();
		// The analytics value is a percentage, so 0.42 is sent as 42, while the thresholds below
		// compare the raw 0 to 1 level.
		float battery = SystemInfo.batteryLevel *100;

		Dictionary<string,object> values = new Dictionary<string,object>() { {"BatteryStatus",battery} };
		MPAnalytics.ga_sendEventWithValue("System", values);


		if (SystemInfo.batteryLevel >= ((float)3 / 4))
		{
			bat3.SetActive (true);
			bat2.SetActive (true);
			bat1.SetActive (true);
		
		}
		//battery 2
		else if (SystemInfo.batteryLevel >= ((float)1.6 / 4))
		{
			bat3.SetActive (false);

		}
		else if (SystemInfo.batteryLevel >= ((float)0.8 / 4))
		{
			bat3.SetActive (false);
			bat2.SetActive (false);

		}
		else if (SystemInfo.batteryLevel >= ((float)0 / 4))
		{
			bat3.SetActive (false);
			bat2.SetActive (false);
			bat1.SetActive (false);
		
		}
		else if (SystemInfo.batteryLevel < 0)
		{
			bat3.SetActive (true);
			bat2.SetActive (true);
			bat1.SetActive (true);
		}

		setColorBatteryStatus();

	}

	public void setColorBatteryStatus()
	{
		// Unknown status is tinted like charging, so devices that cannot report status show green
		// bars.
		if (SystemInfo.batteryStatus == BatteryStatus.Charging || SystemInfo.batteryStatus == BatteryStatus.Full || SystemInfo.batteryStatus == BatteryStatus.Unknown)
		{
			bat3.GetComponent<Image>().color = Color.green;
			bat2.GetComponent<Image>().color = Color.green;
			bat1.GetComponent<Image>().color = Color.green;
		}
		else
		{
			bat3.GetComponent<Image>().color = Color.white;
			bat2.GetComponent<Image>().color = Color.white;
			bat1.GetComponent<Image>().color = Color.white;
		}
	}

	/// <summary>
	/// Refreshes the profile widgets from userData. The rank name and rank sprite come from the
	/// rank string, for example "Rank_3" gives "RankNames/Rank_3" and "UI/Rank/Rank_3". When the
	/// rank is null or empty, the Rank_1 sprite and name are used and the nickname is replaced by
	/// "NO DATA". This is called from Init and again from OnOpenFinished, so the values loaded in
	/// between are shown.
	/// </summary>
	public void setUserInfo()
	{
		username.text = UserDataController.instance.userData.nickname.ToUpper().ToString ();
		ELOCounter.text = UserDataController.instance.userData.trophies.ToString ();
		DustCounter.text = UserDataController.instance.userData.dust.ToString ();
		GoldCounter.text = UserDataController.instance.userData.gold.ToString ();
		RankUserName.text = ScriptLocalization.Get("RankNames/"+UserDataController.instance.userData.rank+ string.Empty);
		rankUser.sprite = Resources.Load<Sprite>("UI/Rank/" + UserDataController.instance.userData.rank + string.Empty);
		avatarUser.sprite = Resources.Load<Sprite>(GameConstants.CardsPath + UserDataController.instance.userData.cardAvatar + string.Empty);
		if (string.IsNullOrEmpty(UserDataController.instance.userData.rank))
		{
			rankUser.sprite = Resources.Load<Sprite>("UI/Rank/Rank_1");
			RankUserName.text = ScriptLocalization.Get("RankNames/Rank_1" );
			username.text = "NO DATA";
		}
		
	}

	/// <summary>
	/// Sets the slider's maximum to the trophies needed for the next rank, then tweens to the
	/// current trophies over 0.4 s after a 0.5 s delay. Unity clamps the slider to its max, so a
	/// count above the threshold shows a full bar.
	/// </summary>
	private void updateRankBar()
	{
		float trophies = UserDataController.instance.userData.trophies;
		SliderRank.maxValue = UserDataController.instance.userData.trophiesNextRank;
		SliderRank.DOValue(trophies, 0.4f).SetDelay(0.5f);
	}


	/// <summary>
	/// Shows a badge with the number of unopened packs. Each NORMAL or OFFERS entry assigns its
	/// count rather than adding it, so the last entry of each type wins. Example: NORMAL holding 2
	/// packs and OFFERS holding 1 shows "3". A total of 0 hides the badge.
	/// </summary>
	public void UpdatePackNumber()
	{
		List<BackEndManager.GetPendingPacksResponse> pendingPacks = UserDataController.instance.userData.pendingPacks;
		int normalPacks = 0;
		int specialPacks = 0;
		for (int i = 0; i < pendingPacks.Count; i++)
		{
			if (pendingPacks[i].PackType == BackEndManager.PackType.NORMAL)
			{
				normalPacks = pendingPacks[i].Packs.Count;
			}
			else if (pendingPacks[i].PackType == BackEndManager.PackType.OFFERS)
			{
				specialPacks = pendingPacks[i].Packs.Count;
			}
		}
		int totalPackFree = normalPacks + specialPacks;
		if (totalPackFree > 0)
		{
			PackNumberFrame.SetActive(true);
			PacksNumber.text = totalPackFree.ToString();
		}
		else
        {
			PackNumberFrame.SetActive(false);
		}

	}

	#endregion

	#region BUTTONS METHODS
	/// <summary>
	/// Plays against the AI. The menu is closed, and OnClosedScreenOnTop reopens it when deck
	/// selection closes. The second Init argument is 0 here and 1 in BtnOnline; it is the value
	/// SelectDeckScreen receives to tell the two entries apart.
	/// </summary>
	private void BtnStartIA ()
	{
		DisableControls ();
		DisableParticles();
		CloseScreen ();

		SoundsGamePool.instance.PlaySound(buttonActionTrue);
		SoundsGamePool.instance.stopMusic(0.2f);
		SoundsGamePool.instance.PlaySubmenu1(0.3f);

		MPAnalytics.sendEvent("StartIAPressed");
		var selectDeckScreen = Core.instance.screens.GetScreen<SelectDeckScreen>();
		selectDeckScreen.Init(OnClosedScreenOnTop, 0);
		selectDeckScreen.OpenScreen();
	}

	/// <summary>
	/// Starts a user refresh whose result replaces userData when it arrives. No failure callback is
	/// given, and the collection screen opens without waiting for the refresh.
	/// </summary>
	private void BtnColeccion()
	{
		// Update data from BE on memory
		GetUserHelper.instance.GetUser(
			(user) => { UserDataController.instance.userData = user; },
			null
		);

		SoundsGamePool.instance.PlaySound(buttonActionTrue);
		SoundsGamePool.instance.stopMusic(0.2f);
		SoundsGamePool.instance.PlaySubmenu2(0.3f);

		MPAnalytics.sendEvent("OpenCollectionPressed");
		DisableControls ();
		DisableParticles();
		CloseScreen ();
		var collectionScreen = Core.instance.screens.GetScreen<CollectionScreen>();
		collectionScreen.Init(OnClosedScreenOnTop);
		collectionScreen.OpenScreen();
	}

	/// <summary>
	/// Runs only when bottonCenter3 is not interactable, and explains why the collection is locked.
	/// The alert closes back to EnableControls, so the menu stays open underneath. The header key
	/// is passed for both of the first two AlertData fields.
	/// </summary>
	public void BtnColleccionBloqueado()
	{		
		if (bottonCenter3.GetComponent<Button>().IsInteractable())
		{		
		}
		else
		{
			DisableControls();
			DisableParticles();
			SoundsGamePool.instance.PlaySound(exitModal);
			AlertData Data = new AlertData(ScriptLocalization.Get("UI/CollectionBlockedHeader"), ScriptLocalization.Get("UI/CollectionBlockedHeader"), ScriptLocalization.Get("UI/CollectionBlockedText"), ScriptLocalization.Get("UI/Back"));
			var singlePlayerProductSelectorScreen = Core.instance.screens.GetScreen<AlertScreen>();
			singlePlayerProductSelectorScreen.Init(EnableControls, Data);
			singlePlayerProductSelectorScreen.OpenScreen();
		}
	}

	private void BtnOnline ()
	{
		MPAnalytics.sendEvent("StartOnlinePressed");
		DisableControls ();
		CloseScreen ();
		DisableParticles();

		SoundsGamePool.instance.PlaySound(buttonActionTrue);
		SoundsGamePool.instance.stopMusic(0.2f);
		SoundsGamePool.instance.PlaySubmenu2(0.3f);

		var selectDeckScreen = Core.instance.screens.GetScreen<SelectDeckScreen>();
		selectDeckScreen.Init(OnClosedScreenOnTop, 1);
		selectDeckScreen.OpenScreen();

	}
	/// <summary>
	/// Same locked-button alert as BtnColleccionBloqueado, but for bottonCenter2 and the online
	/// texts. Here particles are stopped after the alert opens.
	/// </summary>
	public void BtnOnlineBloqueado()
	{
		if (bottonCenter2.GetComponent<Button>().IsInteractable())
		{
		}
		else
		{
			DisableControls();

			SoundsGamePool.instance.PlaySound(exitModal);
			AlertData Data = new AlertData(ScriptLocalization.Get("UI/OnlineBlockedHeader"), ScriptLocalization.Get("UI/OnlineBlockedHeader"), ScriptLocalization.Get("UI/OnlineBlockedText"), ScriptLocalization.Get("UI/Back"));
			var singlePlayerProductSelectorScreen = Core.instance.screens.GetScreen<AlertScreen>();
			singlePlayerProductSelectorScreen.Init(EnableControls, Data);
			singlePlayerProductSelectorScreen.OpenScreen();
			DisableParticles();
		}
	}

	private void BtnMissions ()
	{
		DisableControls();
		CloseScreen();

		MPAnalytics.sendEvent("OpenMissionsPressed");

		SoundsGamePool.instance.PlaySound(buttonActionTrue);

		var missionsScreen = Core.instance.screens.GetScreen<MissionsScreen>();
		missionsScreen.Init(OnClosedScreenOnTop);
		missionsScreen.OpenScreen();

		DisableParticles();

	}

	private void BtnStore ()
	{
		DisableControls ();
		CloseScreen ();

		MPAnalytics.sendEvent("StorePressed");

		SoundsGamePool.instance.PlaySound(buttonActionTrue);
		SoundsGamePool.instance.stopMusic(0.2f);
		SoundsGamePool.instance.PlaySubmenu5(0.3f);
	    var storeScreen = Core.instance.screens.GetScreen<StoreScreen>();
		storeScreen.Init(OnClosedScreenOnTop);
		storeScreen.OpenScreen();
		DisableParticles();
	}

	private void BtnPromo()
    {
		SoundsGamePool.instance.PlaySound(buttonActionTrue);
		MPAnalytics.sendEvent("PromoScreen", new Dictionary<string, object>() { { "Button", "Menu" } });
		DisableControls();
		CloseScreen();
		var promotionScreen = Core.instance.screens.GetScreen<PurchaseScreen>();
		promotionScreen.Init(OnClosedScreenOnTop);
		promotionScreen.OpenScreen();
		DisableParticles();
	}

	private void BtnCards ()
	{
		DisableControls ();
		CloseScreen ();

		MPAnalytics.sendEvent("PackScrenPressed");

		SoundsGamePool.instance.PlaySound(buttonActionTrue);
		SoundsGamePool.instance.stopMusic(0.2f);
		SoundsGamePool.instance.PlaySubmenu6(0.3f);

		var packOpenScreen = Core.instance.screens.GetScreen<PackOpenScreen>();
		packOpenScreen.Init(OnClosedScreenOnTop, false);
		packOpenScreen.OpenScreen();
		packOpenScreen.LaunchScreenAnimation();
		DisableParticles();
	}

	/// <summary>
	/// Opens the share modal over the menu without closing it. The close callback only re-enables
	/// controls and particles, because the menu never left the screen stack.
	/// </summary>
	private void BtnAddFriends()
	{
		SoundsGamePool.instance.PlaySound(buttonActionTrue);
		MPAnalytics.sendEvent("ShareModal", new Dictionary<string, object>() { { "Action", "Show modal" } });
		DisableControls();
		var shareModalVIew = Core.instance.screens.GetScreen<ShareModalVIew>();
		shareModalVIew.Init(OnClosedScreenOnTopWithoutClosingCurrent);
		shareModalVIew.OpenScreen();
		DisableParticles();
	}

	private void BtnFriends()
	{
		SoundsGamePool.instance.PlaySound(buttonActionTrue);
		MPAnalytics.sendEvent("FriendsRankingModal", new Dictionary<string, object>() { { "Action", "Show modal" } });
		DisableControls();
		var friendsScreen = Core.instance.screens.GetScreen<FriendsScreen>();
		// FriendsScreen is shared with BtnRanking. The string argument ("friends" here, "ranking"
		// there) selects which view it shows.
		friendsScreen.Init(OnClosedScreenOnTopWithoutClosingCurrent, "friends");
		friendsScreen.OpenScreen();
		DisableParticles();
	}

	private void BtnRankModule()
	{
		SoundsGamePool.instance.PlaySound(buttonActionTrue);
		MPAnalytics.sendEvent("RanksSection", new Dictionary<string, object>() { { "Action", "Show section" } });
		DisableControls();
		var ranksScreen = Core.instance.screens.GetScreen<RanksScreen>();
		ranksScreen.Init(OnClosedScreenOnTopWithoutClosingCurrent);
		ranksScreen.OpenScreen();
		DisableParticles();
	}

	private void BtnRanking()
	{
		SoundsGamePool.instance.PlaySound(buttonActionTrue);
		MPAnalytics.sendEvent("RankingModal", new Dictionary<string, object>() { { "Action", "Show modal" } });
		DisableControls();
		var friendsScreen = Core.instance.screens.GetScreen<FriendsScreen>();
		friendsScreen.Init(OnClosedScreenOnTopWithoutClosingCurrent, "ranking");
		friendsScreen.OpenScreen();
		DisableParticles();
	}

	private void BtnNews ()
	{
		SoundsGamePool.instance.PlaySound(buttonActionTrue);
		MPAnalytics.sendEvent("NewsScreem", new Dictionary<string, object>() { { "Open", "FromMenu" } });
		DisableControls();
		DisableParticles();
		var newScreen = Core.instance.screens.GetScreen<NewsScreen>();
		newScreen.Init(OnClosedScreenOnTop);
		newScreen.OpenScreen();
	}

	/// <summary>
	/// Plays the back sound and stops the dust particles.
	/// </summary>
	private void BackNews ()
	{
		SoundsGamePool.instance.PlaySound(buttonActionFalse);
		DisableParticles();
	}

	private void BtnUserBackground ()
	{
		MPAnalytics.sendEvent("UsermenuPressed");

		SoundsGamePool.instance.PlaySound(buttonActionTrue);

		DisableControls ();
		DisableParticles();
		var userOptionsScreen = Core.instance.screens.GetScreen<UserOptionsScreen>();
		userOptionsScreen.Init(OnClosedScreenOnTopWithoutClosingCurrent);
		userOptionsScreen.OpenScreen();
	}

	/// <summary>
	/// Fades the ELO tooltip in over 0.3 s. When that ends, it fades out over 0.3 s after 4 s.
	/// Tapping again restarts the fades on the same CanvasGroup.
	/// </summary>
	private void BtnELO()
	{
		MPAnalytics.sendEvent("TooltipEloPressed");

		SoundsGamePool.instance.PlaySound(showTip);

		tooltipELO.GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetEase(Ease.Linear).OnComplete(() => {
			tooltipELO.GetComponent<CanvasGroup>().DOFade(0, 0.3f).SetDelay(4f);
		});
	}

	#endregion

    #region PROMO LABEL
	/// <summary>
	/// Prepares the promotion label while keeping it hidden. It needs an active promotion, more
	/// than 2 missions finished, and purchases that initialized without error. The pack count and a
	/// pack-type icon are filled in. The price is the localized store string of the product whose
	/// id matches the promotion's PackageId. If no product matches or the list is null, the price
	/// text keeps its previous value. animatePromotionLabel reveals the label later.
	/// </summary>
	private void setPromotionLabel()
    {
		if (UserDataController.instance.userData.promotion.Active == 1 && UserDataController.instance.userData.missionsFinished > 2 && !UserDataController.instance.iapPurchases.errorInitialiazingPurchases)
		{
			positionDefaultPromoLabel = promotionObject.transform.position.x;
			promotionObject.GetComponent<CanvasGroup>().DOFade(0, 0);
			promotionObject.SetActive(false);

			promotionPacksNumber.text = UserDataController.instance.userData.promotion.Package.PacksIncluded.ToString() + " Packs";
			promotionPacksImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Store/PackSelectorImages/icon-2packs-" + UserDataController.instance.userData.promotion.Package.PackType);

			promotionContent.GetComponent<CanvasGroup>().alpha = 0;
			Product[] products = null;
			products = UserDataController.instance.iapPurchases.GetAllProducts();
			if (products != null)
			{
				for (int i = 0; i < products.Length; i++)
				{
					if (products[i].definition.id == UserDataController.instance.userData.promotion.Package.PackageId)
					{
						promotionPrice.text = products[i].metadata.localizedPriceString;
						break;
					}
				}
			}
		}
		else
        {
			promotionObject.SetActive(false);
        }
	}

	/// <summary>
	/// Uses the same conditions as setPromotionLabel, plus animation2Launched, so the loop below
	/// starts at most once per MenuScreen instance.
	/// </summary>
	private void animatePromotionLabel()
    {
		if (UserDataController.instance.userData.missionsFinished > 2 && UserDataController.instance.userData.promotion.Active == 1 && !UserDataController.instance.iapPurchases.errorInitialiazingPurchases && !animation2Launched)
        {
			animation2Launched = true;
			animatePromotionLabelBucle();
		}
	}

	/// <summary>
	/// Self-restarting sequence. The label fades in after 0.5 s. After 4 s the headline text fades
	/// out and the pack and price content fades in. After another 4 s the content fades out and the
	/// text fades back in. Each cycle starts the next from the last tween's OnComplete.
	/// </summary>
	private void animatePromotionLabelBucle()
    {
		float timeAnim = 1f;
		float delayTime = 0.5f;

		promotionObject.SetActive(true);
		promotionObject.GetComponent<CanvasGroup>().DOFade(1, timeAnim).SetDelay(delayTime);
		promotionText.GetComponent<CanvasGroup>().DOFade(0, timeAnim).SetDelay(delayTime*8).OnComplete(() => {
			promotionContent.GetComponent<CanvasGroup>().DOFade(1, timeAnim).OnComplete(() => {
				promotionContent.GetComponent<CanvasGroup>().DOFade(0, timeAnim).SetDelay(delayTime * 8).OnComplete(() => {
					promotionText.GetComponent<CanvasGroup>().DOFade(1, timeAnim).OnComplete(() => {
						animatePromotionLabelBucle();
					});
				});
			});
		});
	}

    #endregion

    #region ANIMATIONS

    /// <summary>
    /// True only on exact equality with missionsFinished, so milestone checks fire at one count,
    /// not from that count onward.
    /// </summary>
    private bool CheckMissionsFinished(int missionFinished)
	{
		if (UserDataController.instance.userData.missionsFinished == missionFinished)
			return true;
		else
			return false;
	}
	/// <summary>
	/// Snaps the "new" play label to invisible and zero scale, then fades and scales it in over 0.6
	/// s after a 1 s delay. From 3 s on it pulses alpha between 1 and 0.8 forever. The Earth image
	/// pulses between its current alpha and 0.8 with a 1.5 s yoyo.
	/// </summary>
	private void AnimationPlayNew()
    {
		float timeAnim = 1f;
		float timeLabel = 0.6f;
		float timeLoop = 2f;

		Ease animationEase = Ease.InOutQuint;

		CanvasGroup LabelAnimation = LabelNewPlay.GetComponent<CanvasGroup>();
		CanvasGroup EarthAnimation = Earth.GetComponent<CanvasGroup>();

		LabelNewPlay.SetActive(true);

		LabelAnimation.DOFade(0, 0);
		LabelNewPlay.GetComponent<RectTransform>().DOScale(0, 0);

		LabelAnimation.DOFade(1, timeLabel).SetDelay(timeAnim).SetEase(animationEase);
		LabelNewPlay.GetComponent<RectTransform>().DOScale(1, timeLabel).SetDelay(timeAnim).SetEase(animationEase);
		LabelAnimation.DOFade(0.8f, timeLabel).SetDelay(timeAnim + timeLoop).SetEase(animationEase).SetLoops(-1, LoopType.Yoyo);

		EarthAnimation.DOFade(0.8f, 1.5f).SetDelay(timeAnim).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo);
	}
	/// <summary>
	/// Shows the pointer hand. It snaps to zero alpha and scale, appears after 1 s, then rocks
	/// forever toward rotation (0, 180, -25) from 2 s on. At exactly 3 missions it is first moved
	/// to local y -80 to point at the arena. Above 4 missions it is hidden again right after the
	/// tweens are set up.
	/// </summary>
	private void AnimateHand()
    {
		animation3Launched = true;
		float timeAnim = 1f;
		float timeLabel = 0.6f;
		float delayTime = 1f;
		Ease animationEase = Ease.InOutQuint;
		Vector3 jumpBottomRight = new Vector3(0, 180, -25);

		CanvasGroup HandAnimation = PointerHand.GetComponent<CanvasGroup>();
		if (UserDataController.instance.userData.missionsFinished == 3)
        {
			PointerHand.transform.DOLocalMoveY(-80, 0);
		}
		PointerHand.SetActive(true);
		HandAnimation.DOFade(0, 0);
		PointerHand.GetComponent<RectTransform>().DOScale(0, 0);

		HandAnimation.DOFade(1, timeLabel).SetDelay(timeAnim).SetEase(animationEase);
		PointerHand.GetComponent<RectTransform>().DOScale(1, timeLabel).SetDelay(timeAnim).SetEase(animationEase);
		PointerHand.GetComponent<RectTransform>().DORotate(jumpBottomRight, timeLabel).SetLoops(-1, LoopType.Yoyo).SetDelay(timeAnim + delayTime).SetEase(animationEase);
		if (UserDataController.instance.userData.missionsFinished > 4)
        {
			PointerHand.SetActive(false);
		}
	}
	/// <summary>
	/// Scrolls the two clouds to x -600 over 200 s and to x 1000 over 240 s. Restart loops jump
	/// each cloud back to its start every cycle.
	/// </summary>
	private void BackgroundAnimations()
    {
		cloud1.GetComponent<RectTransform>().DOLocalMoveX(-600, 200).SetLoops(-1, LoopType.Restart);
		cloud2.GetComponent<RectTransform>().DOLocalMoveX(1000, 240).SetLoops(-1, LoopType.Restart);
	}

	/// <summary>
	/// Maps AI wins to the progress bar in steps of three: remainder 1 gives 0.36 and remainder 2
	/// gives 0.64. Remainder 0 gives 0, except on the first open after reaching it, while
	/// appInternalConfig.rankUpdated is 0, when the bar shows full and the flag is saved as 1.
	/// Example: wins 7 gives 0.36 and resets the flag; wins 9 then shows a full bar once and an
	/// empty bar on later opens.
	/// </summary>
	private void setProgressionUser()
	{
		float progressionValue = wins % 3;
		if (progressionValue == 0)
		{
			progressionValue = 0f;
			if (UserDataController.instance.appInternalConfig.rankUpdated == 0)
			{
				progressionValue = 1f;
				UserDataController.instance.appInternalConfig.rankUpdated = 1;
				UserDataController.instance.appInternalConfig.Save();
			}
		}
		else if (progressionValue == 1)
		{
			UserDataController.instance.appInternalConfig.rankUpdated = 0;
			UserDataController.instance.appInternalConfig.Save();
			progressionValue = 0.36f;
		}
		else if (progressionValue == 2)
		{
			UserDataController.instance.appInternalConfig.rankUpdated = 0;
			UserDataController.instance.appInternalConfig.Save();
			progressionValue = 0.64f;
		}

		
		AnimationProgressRank(progressionValue, true);
	}

	/// <summary>
	/// Tweens the progress slider to value over 1 s. With delay true, the slider first snaps to 0
	/// and waits 1 s, so the bar visibly fills from empty each time the menu opens.
	/// </summary>
	private void AnimationProgressRank(float value, bool delay)
    {
		Slider progressBarValue = progressBar.GetComponent<Slider>();

		float timeAnim = 1f;
		float delayTime = 0f;

		if (delay)
        {
			delayTime = 1f;
			progressBarValue.value = 0;
        }
        else
        {
			delayTime = 0f;
        }

		progressBarValue.DOValue(value, timeAnim).SetDelay(delayTime).SetEase(Ease.InOutQuint);
	}

	/// <summary>
	/// Sequence: the progress bar zooms to 1.4 scale after 1 s, the rank icon shrinks away, its
	/// sprite is swapped to Rank_&lt;rankInt&gt;, and the icon grows back. The bar then returns to
	/// normal scale, empties without delay, and rankUpdated is saved as 1. On the last bar tween
	/// the second SetDelay replaces the first, so that delay is 0.5 s.
	/// </summary>
	private void AnimationNewRank()
    {
		Vector3 hideScale = new Vector3(0, 0, 0);
		Vector3 normalScale = new Vector3(1, 1, 1);
		Vector3 zoomScale = new Vector3(1.4f, 1.4f, 1.4f);

		progressBar.GetComponent<RectTransform>().DOScale(zoomScale, 1f).SetDelay(1f).SetEase(Ease.InOutBack).OnComplete(() =>
		{
			rankUser.gameObject.GetComponent<RectTransform>().DOScale(hideScale, 0.6f).SetEase(Ease.InOutBack).SetDelay(1.2f).OnComplete(() => {

				rankUser.sprite = Resources.Load<Sprite>("UI/Rank/Rank_" + rankInt + string.Empty);
				rankUser.gameObject.GetComponent<RectTransform>().DOScale(normalScale, 0.6f).SetDelay(0.5f).SetEase(Ease.InOutBack).OnComplete(() => {
					progressBar.GetComponent<RectTransform>().DOScale(normalScale, 1f).SetDelay(1).SetEase(Ease.InOutBack).SetDelay(0.5f).OnComplete(() =>
					{
						AnimationProgressRank(0f, false);

						UserDataController.instance.appInternalConfig.rankUpdated = 1;
						UserDataController.instance.appInternalConfig.Save();
					});
				});
				
			});
		});
	}

	private void showMenuAnimated()
    {
		
    }
	
	/// <summary>
	/// Only the dust particles are toggled here; the gold and ELO systems are left alone.
	/// </summary>
	public void EnableParticles()
    {
		particlesDust.Play();
	}

	public void DisableParticles()
	{
		particlesDust.Stop();
	}
	#endregion

	#region CALLBACK METHODS
	/// <summary>
	/// Shows a one-time "new friend" banner when a referred player's nickname is stored. The
	/// upper-cased nickname is appended to the label's existing text. Both layers fade in over 0.5
	/// s and fade out over 2 s after 5 s. The stored nickname is then cleared, so the banner does
	/// not repeat.
	/// </summary>
	private void packFromReferedNotification()
    {
		CanvasGroup layerTopAlpha = layerTop.GetComponent<CanvasGroup>();
		CanvasGroup NewFriendAlertAlpha = NewFriendAlert.GetComponent<CanvasGroup>();

		if (UserDataController.instance.userData.lastReferedNickname != string.Empty)
        {
			var name = PlayerName.GetComponent<Text>().text;
			name += UserDataController.instance.userData.lastReferedNickname.ToUpper();
			PlayerName.GetComponent<Text>().text = name;

			layerTopAlpha.DOFade(1, 0.5f);
			NewFriendAlertAlpha.DOFade(1, 0.5f);
			layerTopAlpha.DOFade(0, 2f).SetDelay(5f);
			NewFriendAlertAlpha.DOFade(0, 2f).SetDelay(5f);

			UserDataController.instance.userData.SetLastReferedNickname(string.Empty);
		}
	}
	#endregion


	#region SCREENBASE IMPLMENTATION


	/// <summary>
	/// Runs after the opening transition. The order matters: profile values are refreshed before
	/// the onboarding locks, and checkModals opens at most one modal on top. The news check may
	/// later disable or re-enable BtnNews. Music is stopped and restarted through a 0.3 s timer,
	/// whose callback reaches the screen through the context it was given.
	/// </summary>
	protected override void OnOpenFinished()
	{
		base.OnOpenFinished();
		EnableControls();
		setUserInfo();
		setButtonsState();
		updateRankBar();
		checkModals();
		animatePromotionLabel();
		packFromReferedNotification();
		checkNews();
		MPAnalytics.sendEvent("MenuScreen", new Dictionary<string, object>() { { "View", "Open" } });
		checksendTutorialMP();
		SoundsGamePool.instance.stopMusic(0.2f);
		// The timer passes this screen back as cacheAction.context, so the callback casts the
		// context instead of using the enclosing instance.
		Core.instance.timer.StartTimer(0.3f, (this), (cacheAction) =>
		{
			(cacheAction.context as MenuScreen).startMenuMusic();
		});
	}

    protected override void OnCloseFinished()
    {
		base.OnCloseFinished();
		MPAnalytics.sendEvent("MenuScreen", new Dictionary<string, object>() { { "View", "Close" } });
		DisableControls();
		DisableParticles();
	}

    /// <summary>
    /// Skips music when the sound pool singleton is gone.
    /// </summary>
    private void startMenuMusic()
	{
		if (SoundsGamePool.instance != null)
		{
			SoundsGamePool.instance.PlayMenuMusic(0.5f);
		}
	}

	/// <summary>
	/// After re-enabling the base controls, schedules showMenuAnimated 0.5 s later through the
	/// shared timer.
	/// </summary>
	public override void EnableControls()
	{
		base.EnableControls();
		Core.instance.timer.StartTimer(0.5f, (this), (cacheAction) => {
			(cacheAction.context as MenuScreen).showMenuAnimated();
		});

	}

	public override void DisableControls()
	{
		base.DisableControls();
	}

	/// <summary>
	/// Close callback for screens that replaced the menu: reopens it, which runs OnOpening and
	/// OnOpenFinished again and so refreshes all values and re-runs the modal chain.
	/// </summary>
	public void OnClosedScreenOnTop()
	{
		EnableParticles();
		OpenScreen();
		EnableControls();
	}

	/// <summary>
	/// Close callback for overlays opened while the menu stayed open: only controls and particles
	/// are restored, with no reopen or refresh.
	/// </summary>
	private void OnClosedScreenOnTopWithoutClosingCurrent()
	{
		EnableControls();
		EnableParticles();
	}
	#endregion

	private void showButtonSendBug()
    {
	}

	/// <summary>
	/// Opens a bug-report email through a mailto URL. The body appends the app version, platform,
	/// system language, OS, device type and model, and the user id followed by a random number from
	/// 10000 to 89999 (the upper bound of Random.Range for ints is exclusive).
	/// </summary>
	public void SendBugAction()
	{
		MPAnalytics.sendEvent("MenuScreen", new Dictionary<string, object>() { { "Button", "Send bug" } });

		string email = "bugs@game-studio.example";
		string subject = formatURL(ScriptLocalization.Get("Popup/TitleEmailBug"));
		string body = formatURL(string.Empty+ScriptLocalization.Get("Popup/MessageEmailBug") + "\r\n\n\n_______________________ _ _ \n\nVersion: " + Application.version + " (" + Application.platform + ") " +
			"\nSystem: (" + Application.systemLanguage + ") " + SystemInfo.operatingSystem +
			"\nModel: (" + SystemInfo.deviceType + ") " + SystemInfo.deviceModel +
			"\nUser: HX-" + UserDataController.instance.userData.id.ToString() + "-" + UnityEngine.Random.Range(10000, 90000) + string.Empty);
		Application.OpenURL ("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}
	/// <summary>
	/// EscapeURL encodes spaces as "+", which mail clients do not decode in mailto fields, so each
	/// "+" is rewritten as %20. Literal plus signs were already escaped as %2B and are unaffected.
	/// </summary>
	private string formatURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}
	/// <summary>
	/// Entry to a chain where each check calls the next only when it shows nothing. The order is
	/// nickname modal, rank change, rate prompt, then promotion, so at most one of them appears per
	/// open.
	/// </summary>
	private void checkModals()
    {
		checkChangeNicknameModal();
	}

	/// <summary>
	/// Shows the forced nickname popup once. This happens at exactly 3 missions finished with no
	/// online games played, and only if appInternalConfig.modalChangeNicknameShown is 0. The flag
	/// is saved before the popup opens, so a crash does not show it twice. Dust particles are
	/// stopped 1 s later through the timer. When the popup shows, the rest of the modal chain is
	/// skipped for this open.
	/// </summary>
	private void checkChangeNicknameModal()
    {
		if (CheckMissionsFinished(3) && UserDataController.instance.appInternalConfig.modalChangeNicknameShown == 0 && UserDataController.instance.userData.gamesPlayedOnline == 0)
		{
			MPAnalytics.sendEvent("ChangeUsername", new Dictionary<string, object>() { { "View", "Active" } });
			UserDataController.instance.appInternalConfig.modalChangeNicknameShown = 1;
			UserDataController.instance.appInternalConfig.Save();
			DisableControls();
			var modalChangeNickname = Core.instance.screens.GetScreen<LoginForcedPopupScreen>();
			modalChangeNickname.Init(OnClosedScreenOnTopWithoutClosingCurrent);
			modalChangeNickname.OpenScreen();
			Core.instance.timer.StartTimer(1f, (this), (cacheaction) =>
			{
				(cacheaction.context as MenuScreen).DisableParticles();
			});
		}
        else
        {
			checkUpdateRank();
        }
	}

	/// <summary>
	/// Compares the stored lastRank string with the current rank. When they differ, the rank modal
	/// opens with an up or down flag: up when the stored rankInt is below userData.rankId. The
	/// modal also gets the trophies, the next threshold and the new rank name. An empty rank or an
	/// unchanged rank moves on to the rate-app check.
	/// </summary>
	private void checkUpdateRank()
    {
		if (!string.IsNullOrEmpty(UserDataController.instance.userData.rank))
		{
			if (UserDataController.instance.appInternalConfig.lastRank != UserDataController.instance.userData.rank)
			{
				bool subied;
				if (UserDataController.instance.appInternalConfig.rankInt < UserDataController.instance.userData.rankId)
                {
					subied = true;
				}
				else
                {
					subied = false;
				}
				int trophiesRank = UserDataController.instance.userData.trophies;
				int trophiesNeeded = UserDataController.instance.userData.trophiesNextRank;

				string newRankName = UserDataController.instance.userData.rank;
				UpdateRank.setData(subied, trophiesRank, trophiesNeeded, newRankName);
				UpdateRank.setOpen();
			}
			else
			{
				checkRateApp();
			}
		}
		else
        {
			checkRateApp();
		}
	}

	/// <summary>
	/// Arms the rate prompt at exact milestones of 5, 8, 12 or 30 missions finished. At each one it
	/// sets rateAppStatus to 0 and raises lastRateApp, so each milestone arms once. On an open with
	/// no milestone, a status of 0 is flipped to 1. The arming open therefore shows the window, and
	/// the next open hides it and goes on to the promotion check. Example: at 5 missions with
	/// lastRateApp 0, lastRateApp becomes 4 and the window shows.
	/// </summary>
	private void checkRateApp()
    {
		if (CheckMissionsFinished(5) && UserDataController.instance.appInternalConfig.lastRateApp < 4)
		{
			UserDataController.instance.appInternalConfig.rateAppStatus = 0;
			UserDataController.instance.appInternalConfig.lastRateApp = 4;
			UserDataController.instance.appInternalConfig.Save();
			MPAnalytics.sendEvent("RateApp", new Dictionary<string, object>() { { "Triggered", "4 missions" } });
		}
		else if (CheckMissionsFinished(8) && UserDataController.instance.appInternalConfig.lastRateApp < 8)
		{
			UserDataController.instance.appInternalConfig.rateAppStatus = 0;
			UserDataController.instance.appInternalConfig.lastRateApp = 8;
			UserDataController.instance.appInternalConfig.Save();
			MPAnalytics.sendEvent("RateApp", new Dictionary<string, object>() { { "Triggered", "8 missions" } });
		}
		else if (CheckMissionsFinished(12) && UserDataController.instance.appInternalConfig.lastRateApp < 12)
		{
			UserDataController.instance.appInternalConfig.rateAppStatus = 0;
			UserDataController.instance.appInternalConfig.lastRateApp = 12;
			UserDataController.instance.appInternalConfig.Save();
			MPAnalytics.sendEvent("RateApp", new Dictionary<string, object>() { { "Triggered", "12 missions" } });
		}
		else if (CheckMissionsFinished(30) && UserDataController.instance.appInternalConfig.lastRateApp < 30)
		{
			UserDataController.instance.appInternalConfig.rateAppStatus = 0;
			UserDataController.instance.appInternalConfig.lastRateApp = 30;
			UserDataController.instance.appInternalConfig.Save();
			MPAnalytics.sendEvent("RateApp", new Dictionary<string, object>() { { "Triggered", "30 missions" } });
		}
		else if (UserDataController.instance.appInternalConfig.rateAppStatus == 0)
		{
			UserDataController.instance.appInternalConfig.rateAppStatus = 1;
			UserDataController.instance.appInternalConfig.Save();
		}

		//Show Rate app
		if (UserDataController.instance.appInternalConfig.rateAppStatus == 0)
		{
			// User preferences are saved before the rate window is shown.
			string userPreferencesJson = JsonUtility.ToJson(UserDataController.instance.userPreferences);
			Core.instance.saveLoad.Save(userPreferencesJson, GameConstants.SaveUserPreferences);
			RateUsManager.ShowRateUsWindows();

		}
		else
		{
			RateUsManager.HideRateUsWindows();
			checkShowPromotionModal();
		}
	}

    /// <summary>
    /// Needs more than 2 missions and an active promotion. It picks the first matching trigger: the
    /// losing streak equals the promotion's ShowAfterLose value (the streak is then reset and
    /// saved), the pack-open screen was just exited, or the store was exited with no purchase this
    /// session. When promoShowStatus ends up 1, whether set here or already set, the three session
    /// flags are cleared and the purchase screen opens, replacing the menu.
    /// </summary>
    private void checkShowPromotionModal()
    {
		if (UserDataController.instance.userData.missionsFinished > 2 && UserDataController.instance.userData.promotion.Active == 1)
		{
			if (UserDataController.instance.userData.promotion.ShowAfterLose == UserDataController.instance.appInternalConfig.losingStreak)
			{
				UserDataController.instance.userTemporaryData.promoShowStatus = 1;
				UserDataController.instance.appInternalConfig.losingStreak = 0;
				UserDataController.instance.appInternalConfig.Save();
				MPAnalytics.sendEvent("PromoScreen", new Dictionary<string, object>() { { "Triggered", "Losing Streak" } });
			}
			else if (UserDataController.instance.userTemporaryData.exitPackOpenScreen == 1)
			{
				UserDataController.instance.userTemporaryData.promoShowStatus = 1;
				MPAnalytics.sendEvent("PromoScreen", new Dictionary<string, object>() { { "Triggered", "Exit Pack Open Screen" } });
			}
			else if (UserDataController.instance.userTemporaryData.exitStoreScreen == 1 && UserDataController.instance.userTemporaryData.purchaseOnSession == 0)
			{
				UserDataController.instance.userTemporaryData.promoShowStatus = 1;
				MPAnalytics.sendEvent("PromoScreen", new Dictionary<string, object>() { { "Triggered", "Exit Store Screen" } });
			}

			if (UserDataController.instance.userTemporaryData.promoShowStatus == 1)
			{
				UserDataController.instance.userTemporaryData.promoShowStatus = 0;
				UserDataController.instance.userTemporaryData.exitPackOpenScreen = 0;
				UserDataController.instance.userTemporaryData.exitStoreScreen = 0;
				var promotionScreen = Core.instance.screens.GetScreen<PurchaseScreen>();
				promotionScreen.Init(OnClosedScreenOnTop);
				promotionScreen.OpenScreen();
			}
		}
	}

    /// <summary>
    /// Shows the store onboarding hint with a hand pointer. For a camera aspect of at least 1.6
    /// (e.g. 16:9 ≈ 1.78), the pointer is placed at (626, -183). For narrower screens, or when no
    /// camera is found, it uses (481, -227).
    /// </summary>
    private void activateHandStoreGold()
    {
		Camera camera = FindObjectOfType<Camera>();
		if (camera != null)
		{
			if (camera.aspect >= 1.6f)
			{
				MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.TOP_CHARACTER, ScriptLocalization.Get("Store/onBoardStore1"), null,
				MenuOverlayManager.PointerType.SIMPLE_HAND, new Vector2(626, -183), new Vector2(), HandPointer.EDragIconType.CARD);
			}
			else
			{
				MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.TOP_CHARACTER, ScriptLocalization.Get("Store/onBoardStore1"), null,
				MenuOverlayManager.PointerType.SIMPLE_HAND, new Vector2(481, -227), new Vector2(), HandPointer.EDragIconType.CARD);
			}
		}
        else
        {
			MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.TOP_CHARACTER, ScriptLocalization.Get("Store/onBoardStore1"), null,
			MenuOverlayManager.PointerType.SIMPLE_HAND, new Vector2(481, -227), new Vector2(), HandPointer.EDragIconType.CARD);
		}

	}

	/// <summary>
	/// Sends two tutorial events, a generic completion event carrying the milestone name and an
	/// event named after the milestone, while missionsFinished is exactly 1 to 5. The check runs on
	/// every menu open, so the events repeat on each open at the same count.
	/// </summary>
	private void checksendTutorialMP()
	{
		string missionName = string.Empty;
		if (CheckMissionsFinished(1))
		{
			missionName = "1stMissionCompleted";
		}
		else if (CheckMissionsFinished(2))
		{
			missionName = "2ndMissionCompleted";
		}
		else if (CheckMissionsFinished(3))
		{
			missionName = "3rdMissionCompleted";
		}
		else if (CheckMissionsFinished(4))
		{
			missionName = "4thMissionCompleted";
		}
		else if (CheckMissionsFinished(5))
		{
			missionName = "5thMissionCompleted";
		}

		if (missionName != string.Empty)
        {
			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("af_success", "yes");
			values.Add("af_content_id", missionName);
			MPAnalytics.sendEvent("af_tutorial_completion", values);
			MPAnalytics.sendEvent(missionName);
		}
	}

	/// <summary>
	/// Acts when nothing has been read yet or a newer news id exists. If this news id has not been
	/// imported, the localization source is re-imported from its Google sheet and the id is saved.
	/// BtnNews is then disabled and the badge is delayed 15 s; the badge fade's completion
	/// re-enables the button. Already-imported news shows the badge after the default 0.1 s.
	/// </summary>
	private void checkNews()
    {
		if (UserDataController.instance.appInternalConfig.lastReadID == 0 || UserDataController.instance.appInternalConfig.lastReadID < UserDataController.instance.userData.latestNewsId)
		{
			if (UserDataController.instance.appInternalConfig.lastImportedNews < UserDataController.instance.userData.latestNewsId)
			{
				LocalizationManager.Sources[0].Import_Google(true);
				UserDataController.instance.appInternalConfig.lastImportedNews = UserDataController.instance.userData.latestNewsId;
				UserDataController.instance.appInternalConfig.Save();
				showPendingNewsLabel = true;
				checkPendingNewsLabel(15f);
				GameObject.Find("BtnNews").GetComponent<Button>().interactable = false;
			}
			else
            {
				showPendingNewsLabel = true;
				checkPendingNewsLabel();
			}
		}
	}

	/// <summary>
	/// Badge count is the number of unread news ids, capped at 5. Example: latestNewsId 12 and
	/// lastReadID 4 gives 8, shown as 5. BtnNews becomes interactable only when the fade-in
	/// completes, so a longer delay keeps the button locked longer.
	/// </summary>
	public void checkPendingNewsLabel(float delay = 0.1f)
    {
		if(showPendingNewsLabel)
        {
			int count = 0;
			count = UserDataController.instance.userData.latestNewsId - UserDataController.instance.appInternalConfig.lastReadID;
			if (count > 5)
				count = 5;
			numOfPendingNews.text = count.ToString();
			pendingNewsLabel.GetComponent<CanvasGroup>().DOFade(1, 1f).SetDelay(delay).OnComplete(() => {
				GameObject.Find("BtnNews").GetComponent<Button>().interactable = true;
			});
		}
        else
        {
			numOfPendingNews.text = "0";
			pendingNewsLabel.GetComponent<CanvasGroup>().DOFade(0, 0.5f);
		}
	}
}
