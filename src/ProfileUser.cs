/*
 * Loads and shows a user profile popup. configure starts a spinner and asks the backend for the
 * profile by uuid. The JSON reply is parsed, and then a fixed chain of private methods runs, each
 * calling the next: game stats, avatar, collection count, missions, rank image and name, faction
 * logo, six top cards and signup date. The chain then animates the popup in and rebuilds the
 * recent online games list. Every step reads the shared profileResponse, so none can run before a
 * successful parse. Pressing a top card opens a zoomed card view, and releasing it hides the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using welvalin.util;
using obsaren.game;
using Facebook.Unity;
using I2.Loc;
using System.Globalization;

public class ProfileUser : MonoBehaviour
{
    [SerializeField]
    private GameObject item;

    [SerializeField]
    private Text userName;
    [SerializeField]
    private Text userElo;

    [SerializeField]
    private Image userAvatar;

    [SerializeField]
    private Text CollectionStat;

    [SerializeField]
    private Text GamesPlayedOnline;
    [SerializeField]
    private Text GamesWonOnline;
    [SerializeField]
    private Text MissionsFinished;
    [SerializeField]
    private Text TopPlayedFaction;
    [SerializeField]
    private Image FactionImg;
    [SerializeField]
    private Text UserCurrentRankText;
    [SerializeField]
    private Image UserCurrentRankImg;

    [SerializeField]
    private Text DateSignup;

    [SerializeField]
    private GameObject prefabOnlineGame;

    [SerializeField]
    private Transform pivotOnlineGames;

    [SerializeField]
    private GameObject loadingCircle;

    [SerializeField]
    private GameObject loadingCircleMini;

    /// <summary>
    /// A non-empty value makes the avatar come from the Facebook Graph picture instead of a card
    /// sprite.
    /// </summary>
    [SerializeField]
    private string Fb_id = string.Empty;

    /// <summary>
    /// Last parsed backend reply; every step of the display chain reads it.
    /// </summary>
    [SerializeField]
    private BackEndManager.UserProfileItem profileResponse = null;

    [SerializeField]
    private List<OnlineGameItem> onlineGamesList = new List<OnlineGameItem>();

    [SerializeField]
    private FriendsScreen FriendsScreen;

    /// <summary>
    /// showProfile compares this with OwnProfile to pick the intro animation and analytics event,
    /// and to decide whether the friends list is re-enabled.
    /// </summary>
    [SerializeField]
    private string typeProfile;

    [SerializeField]
    private GameObject prefabZoomCard;

    [SerializeField]
    private List<TopCardsMini> topCardShownPrefabList = new List<TopCardsMini>();

    /// <summary>
    /// addTopCardImagesToList fills this with exactly six ids, and setUserTopCards reads indexes 0
    /// to 5.
    /// </summary>
    [SerializeField]
    private List<string> TopCardIds = new List<string>();

    [SerializeField]
    private Transform cardsMiniContainer;

    [SerializeField]
    private GameObject prefabCardMini;

    #region audioClips
    [Header("Audio")]
    [SerializeField]
    private AudioClip userPopup;

    #endregion

    #region Tween
    private Tween prefabTween;

    #endregion

    /// <summary>
    /// Set by topCardTouched and used by topCardUntouched, so a release needs an earlier press to
    /// have set it.
    /// </summary>
    private ZoomCardFromDeck itemZoomCard;

    public void configure(string username, string static_uuid, string elo, string fb_id = "", string type="")
    {
        animateCircle();
        userName.text = username;
        userElo.text = elo;
        Fb_id = fb_id;
        typeProfile = type;
        askForInfoToLoadProfile(static_uuid);
    }

    private void Update()
    {
       
    }

    private void askForInfoToLoadProfile(string uuid = "")
    {
        // The reply is handed to onGetProfileInfo when the backend invokes the callback.
        BackEndManager.Instance.GetProfile(uuid, (response) => {
            onGetProfileInfo(response);
        }, null);
    }    

    private void onGetProfileInfo(string response)
    {
        // Parse errors are swallowed. With no profile the method stops here, and the loading
        // circle keeps spinning, because only showProfile, later in the chain, fades it out.
        try
        {
            profileResponse = JsonUtility.FromJson<BackEndManager.UserProfileItem>(response);
        }
        catch (Exception)
        {

        }

        if (profileResponse == null)
        {
            return;
        }

        configureUserProfile();
    }

    private void configureUserProfile()
    {

        TopPlayedFaction.text = profileResponse.TopPlayedFaction;

        // Players without online games see their games against the AI in the same two labels.
        if (profileResponse.GamesPlayedOnline > 0)
        {
            GamesPlayedOnline.text = profileResponse.GamesPlayedOnline.ToString();
            GamesWonOnline.text = profileResponse.GamesWonOnline.ToString();
        }
        else
        {
            GamesPlayedOnline.text = profileResponse.GamesPlayedIA.ToString();
            GamesWonOnline.text = profileResponse.GamesWonIA.ToString();
        }
       
        // Both avatar branches end by calling setCollectionStat, so the rest of the chain runs
        // either way.
        if (Fb_id != string.Empty)
        {
            LoadAvatarFB(Fb_id);
        }
        else
        {
            setAvatar();
        }        
    }

    private void LoadAvatarFB(string fbID)
    {
        FB.API("/" + fbID + "/picture", HttpMethod.GET, userPhotoCallback, null);

    }

    /// <summary>
    /// A Graph error or a missing texture falls back to the card avatar loaded from Resources.
    /// </summary>
    private void userPhotoCallback(IGraphResult result)
    {
        if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
        {
            Rect rec = new Rect(0, 0, result.Texture.width, result.Texture.height);

            userAvatar.sprite = Sprite.Create(result.Texture, rec, new Vector2(0, 0), .01f);

            setCollectionStat();
        }
        else
        {
            setAvatar();
        }

    }

    private void setAvatar()
    {
        userAvatar.sprite = Resources.Load<Sprite>(GameConstants.CardsPath + profileResponse.CardAvatar);

        setCollectionStat();
    }

    private void setCollectionStat()
    {
        // Shows the owned count over the size of the local cards table, for example 120/350.
        CollectionStat.text = profileResponse.CollectionSize + "/"+Singleton<UserDataController>.instance.cardsDDBB.cardsDDBB.Count;

        setMissionsCounter();
    }

    private void setMissionsCounter()
    {
        MissionsFinished.text = profileResponse.MissionsFinished.ToString();

        setRankImg();
    }

    private void setRankImg()
    {
        UserCurrentRankImg.sprite = Resources.Load<Sprite>("UI/Rank/Rank_" + profileResponse.RankId.ToString());

        setRankName();
    }

    private void setRankName()
    {
        UserCurrentRankText.text = ScriptLocalization.Get("RankNames/Rank_" + profileResponse.RankId.ToString());

        setFactionImg();
    }

    private void setFactionImg()
    {
        FactionImg.sprite = Resources.Load<Sprite>(GameConstants.FactionLogos + profileResponse.TopPlayedFaction + "_small");

        setUserTopCards();
    }

    private void setUserTopCards()
    {
        addTopCardImagesToList();
                
        // Exactly six minis are created. Their ids come from TopCardIds, which
        // addTopCardImagesToList has just cleared and refilled.
        for (int i = 0; i < 6; i++)
        {
            GameObject OpenPackCardPrefab = (GameObject)Instantiate(prefabCardMini);
            OpenPackCardPrefab.transform.SetParent(cardsMiniContainer, false);

            TopCardsMini ItemCard = OpenPackCardPrefab.GetComponent<TopCardsMini>();
            ItemCard.Configure(TopCardIds[i]);

            topCardShownPrefabList.Add(ItemCard);

            // A press opens the zoom view, and a release hides it.
            ItemCard.OnClickDone = topCardTouched;
            ItemCard.OnPointerUps = topCardUntouched;
        }

        setSignupDate();
    }

    /// <summary>
    /// Calls showProfile before writing the date, so the popup animation and the recent games list
    /// are set up first. A failed parse shows DateTime.MinValue. The culture follows
    /// LocalizationManager.CurrentLanguage: Spanish for exactly Spanish, US English otherwise.
    /// </summary>
    private void setSignupDate()
    {
        showProfile();

        CultureInfo cultureInfo;

        DateTime signupDate = new DateTime();
        DateTime.TryParse(profileResponse.SignupDate, out signupDate);

        if (LocalizationManager.CurrentLanguage == "Spanish")
        {
            cultureInfo = new CultureInfo("es-ES");
        }
        else
        {
            cultureInfo = new CultureInfo("en-US");
        }

        DateSignup.text = signupDate.ToString("D", cultureInfo);
    }

    private void addTopCardImagesToList()
    {
        // Destroys the previous minis and clears both lists, so repeated loads do not pile up
        // cards or ids.
        CleanUpTopCards();

        TopCardIds.Add(profileResponse.TopPlayedCard1);
        TopCardIds.Add(profileResponse.TopPlayedCard2);
        TopCardIds.Add(profileResponse.TopPlayedCard3);
        TopCardIds.Add(profileResponse.TopPlayedCard4);
        TopCardIds.Add(profileResponse.TopPlayedCard5);
        TopCardIds.Add(profileResponse.TopPlayedCard6);
    }
    
    private void showProfile()
    {
        loadingCircle.GetComponent<CanvasGroup>().DOFade(0f, 0.3f);

        item.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);

        // Zero scale at once, so each scale-up tween below starts from nothing.
        item.GetComponent<Transform>().DOScale(Vector3.zero, 0f);

        Singleton<SoundsGamePool>.instance.PlaySound(userPopup, 0f);

        // Friend profiles scale in over 0.3 s and re-enable the friends list when done. The own
        // profile waits 0.2 s and then scales over 0.45 s.
        if (typeProfile != "OwnProfile")
        {
            item.GetComponent<Transform>().DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                FriendsScreen.enableUserList();
            });

            MPAnalytics.sendEvent("FriendsScreen", new Dictionary<string, object> { { "ViewUserProfile", "Loaded" } });
        }
        else
        {
            item.GetComponent<Transform>().DOScale(Vector3.one, 0.45f).SetEase(Ease.OutBack).SetDelay(0.2f);

            MPAnalytics.sendEvent("UserOptionsScreen", new Dictionary<string, object> { { "ViewOwnProfile", "Loaded" } });
           

        }
        configureLastPlayed();
    }

    private void configureLastPlayed()
    {
        animateCircleMini();

        // Both branches clear old entries first; with no games, only the mini spinner is faded
        // out.
        if (profileResponse.LastOnlineGames.Count == 0)
        {
            CleanUpList();
            noLastGamesToShow();
        }
        else
        {            
            CleanUpList();

            RectTransform rectP = pivotOnlineGames.GetComponent<RectTransform>();
            Rect rect = rectP.rect;
            // The content width grows by 524 per game, so three games give a pivot 1572 wide.
            rect.width = profileResponse.LastOnlineGames.Count * 524;
            rectP.sizeDelta = new Vector2(rect.width, rectP.rect.height);

            for (int i = 0; i < profileResponse.LastOnlineGames.Count; i++)
            {
                GameObject OpenPackCardPrefab = (GameObject)Instantiate(prefabOnlineGame);
                OpenPackCardPrefab.transform.SetParent(pivotOnlineGames, false);

                OnlineGameItem ItemOnlineGame = OpenPackCardPrefab.GetComponent<OnlineGameItem>();

                bool isLive = false;

                // Finished equal to 1 means a completed game; any other value is shown as live.
                if (profileResponse.LastOnlineGames[i].Finished == 1)
                {
                    isLive = false;
                }
                else
                {
                    isLive = true;
                }

                ItemOnlineGame.Configure(profileResponse.LastOnlineGames[i].User1,
                    profileResponse.LastOnlineGames[i].User2,
                    profileResponse.LastOnlineGames[i].User1Trophies.ToString(),
                    profileResponse.LastOnlineGames[i].User2Trophies.ToString(),
                    profileResponse.LastOnlineGames[i].User1Rounds.ToString(),
                    profileResponse.LastOnlineGames[i].User2Rounds.ToString(),
                    profileResponse.LastOnlineGames[i].User1Round1.ToString(),
                    profileResponse.LastOnlineGames[i].User1Round2.ToString(),
                    profileResponse.LastOnlineGames[i].User1Round3.ToString(),
                    profileResponse.LastOnlineGames[i].User2Round1.ToString(),
                    profileResponse.LastOnlineGames[i].User2Round2.ToString(),
                    profileResponse.LastOnlineGames[i].User2Round3.ToString(),
                    isLive,
                    i);

                onlineGamesList.Add(ItemOnlineGame);
            }

            // The delay before hiding the mini spinner grows with the game count. Three games give
            // (3 - 1 + 0.1) / 2 + 0.2 = 1.25 s, and one game gives 0.25 s.
            float seconds = 1f * (profileResponse.LastOnlineGames.Count - 1 + 0.1f) / 2f + 0.2f;
            loadingCircleMini.GetComponent<CanvasGroup>().DOFade(0f, 0.3f).SetDelay(seconds);
        }
    }

    #region Animations

    public void animateCircle()
    {
        // Turns 720 degrees every 1.5 s with infinite incremental loops at a steady speed. The
        // rotation is not killed here; only fades show or hide the circle.
        Vector3 JumpStep1 = new Vector3(0f, 0f, 720f);

        loadingCircle.GetComponent<CanvasGroup>().DOFade(1f, 0.1f);
        loadingCircle.GetComponent<RectTransform>().DORotate(JumpStep1, 1.5f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
    }

    public void animateCircleMini()
    {
        Vector3 JumpStep1 = new Vector3(0f, 0f, 720f);

        loadingCircleMini.GetComponent<CanvasGroup>().DOFade(1f, 0.1f);
        loadingCircleMini.GetComponent<RectTransform>().DORotate(JumpStep1, 1.5f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
    }

    private void noLastGamesToShow()
    {
        loadingCircleMini.GetComponent<CanvasGroup>().DOFade(0f, 0.1f);
    }
    #endregion

    #region CLEANERS

    private void CleanUpTopCards()
    {
        // Walks from the end while destroying, then clears the list so no references to destroyed
        // objects remain in it.
        for (int i = topCardShownPrefabList.Count - 1; i > -1; i--)
        {
            Destroy(topCardShownPrefabList[i].gameObject);
        }

        topCardShownPrefabList.Clear();
        TopCardIds.Clear();
    }

    private void CleanUpList()
    {
        for (int i = onlineGamesList.Count - 1; i > -1; i--)
        {
            Destroy(onlineGamesList[i].gameObject);
        }

        onlineGamesList.Clear();
    }

    #endregion

    private void topCardTouched(TopCardsMini cardMiniTouched)
    {
        // Takes the zoom component from prefabZoomCard itself, not from an instance, and
        // initialises it with the card data looked up by the mini's id.
        CardsDDBBDataStructure cardDDBB = Singleton<UserDataController>.instance.cardsDDBB.GetCardDDBBStructure(cardMiniTouched.cardShownID);
        ZoomCardFromDeck itemZoomCard = prefabZoomCard.GetComponent<ZoomCardFromDeck>();

        this.itemZoomCard = itemZoomCard;

        itemZoomCard.init(cardDDBB);
    }

    private void topCardUntouched(TopCardsMini cardMiniUnTouched)
    {
        itemZoomCard.ShowTween.Kill();
        itemZoomCard.hide();
    }
}
