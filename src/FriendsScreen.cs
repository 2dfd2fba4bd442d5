/*
 * Shows a scrollable list that is either the player's game friends or a global ranking, and fills
 * a profile panel from the selected row. Opening the screen or switching tabs runs configure, then
 * setDefaultStyle, then setViewMode, which branches on viewMode. In friends mode, a logged-out
 * player sees a link-account panel. A logged-in player's friends are fetched through the Graph
 * API, their ids are joined and sent to BackEndManager, and the reply builds rows in
 * configureFriendsSection. In ranking mode, BackEndManager.RankingTop feeds configureRanksSection.
 * Rows live in userItemsList and shownFbIds, which CleanUpList empties on every tab switch and
 * when the screen finishes closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using welvalin.ui;
using welvalin.core;
using welvalin.util;
using DG.Tweening;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Facebook.MiniJSON;
using System;
using welvalin.audio;

/// <summary>
/// Screen controller whose list is rebuilt from network callbacks; all rows are parented under
/// pivotUserFriends.
/// </summary>
public class FriendsScreen : ScreenBase {

    [SerializeField]
    private GameObject Modal;

    [SerializeField]
    private GameObject BtnFacebook;
    [SerializeField]
    private GameObject BtnTwitter;
    [SerializeField]
    private GameObject BtnWhatsapp;
    [SerializeField]
    private GameObject ButtonBack;
    [SerializeField]
    private GameObject prefabUserItem;
    [SerializeField]
    private Transform pivotUserFriends;
    [SerializeField]
    private GameObject scrollView;
    [SerializeField]
    private GameObject LinkFbAccount;
    [SerializeField]
    private GameObject filterFriends;
    [SerializeField]
    private GameObject filterRanking;
    /// <summary>
    /// Backend reply for the friends view, parsed in onGetGameUserList; its FacebookFriends entries
    /// are the friends who have a game account.
    /// </summary>
    [SerializeField]
    private BackEndManager.UserList userResponse;
    /// <summary>
    /// Backend reply for the ranking view; the order of Ranking sets each row's displayed position.
    /// </summary>
    [SerializeField]
    private BackEndManager.RankingList RanksResponse;
    [SerializeField]
    private GameObject prefabUserProfile;
    /// <summary>
    /// Raw Graph friend objects taken from friends.data; each item is cast to a dictionary with id,
    /// name, first_name and last_name keys.
    /// </summary>
    [SerializeField]
    private List<object> friendsFB = new List<object>();
    [SerializeField]
    private List<UsersListItem> userItemsList = new List<UsersListItem>();
    /// <summary>
    /// Graph ids already shown as game-user rows, so the second pass in configureFriendsSection
    /// does not add the same friend twice.
    /// </summary>
    [SerializeField]
    private List<string> shownFbIds = new List<string>();
    /// <summary>
    /// Comma-separated Graph ids sent to the backend, e.g. friends with ids 11, 22 and 33 give
    /// "11,22,33".
    /// </summary>
    [SerializeField]
    private string friendsToApiCall = string.Empty;
    [SerializeField]
    private UsersListItem ListItems;
    /// <summary>
    /// "friends" selects the friends view; any other value shows the ranking.
    /// </summary>
    [SerializeField]
    private string viewMode;
    [SerializeField]
    private ScrollViewDragControls scrollViewDragControls;

    [Header("Audio")]
    [SerializeField]
    private AudioClip buttonActionFalse;

    /// <summary>
    /// Stores the mode that setViewMode reads when OnOpening runs configure, and starts the profile
    /// panel's circle animation.
    /// </summary>
    public void Init(Action OnClose, string mode) {
        OnScreenCloseDone = OnClose;

        this.navigation.SelectFirstItem();
        this.viewMode = mode;

        this.prefabUserProfile.GetComponent<ProfileUser>().animateCircle();
    }

	/// <summary>
	/// The list is rebuilt from the network on every opening rather than kept between visits.
	/// </summary>
	protected override void OnOpening () {
        base.OnOpening ();
        this.configure();
    }

    public override void Destroy () {
        base.Destroy ();
    }

	protected override void OnOpenFinished () {
		base.OnOpenFinished ();
	}

	/// <summary>
	/// Rows are destroyed after closing, so reopening or a later configure does not stack new rows
	/// on top of old ones.
	/// </summary>
	protected override void OnCloseFinished () {
		base.OnCloseFinished ();
        this.DisableControls();
        this.CleanUpList();
	}

    //Set of actions
    private void BtnBack() {
        // Controls are disabled before the close starts, so no other button can fire while the
        // screen is closing.
        Singleton<SoundsGamePool>.instance.PlaySound(this.buttonActionFalse);

        this.DisableControls();
        this.CloseScreen();
    }

    /// <summary>
    /// The share buttons only record which target was tapped as an analytics event.
    /// </summary>
    private void BtnShareFacebook() {
        MPAnalytics.sendEvent("ShareModal",new Dictionary<string, object>{
            {"Action","Facebook"}
        });
    }

    private void BtnShareTwitter() {
        MPAnalytics.sendEvent("ShareModal",new Dictionary<string, object>{
            {"Action","Twitter"}
        });
    }

    private void BtnShareWhatsapp() {
        MPAnalytics.sendEvent("ShareModal",new Dictionary<string, object>{
            {"Action","Whatsapp"}
        });
    }

    private void BtnFacebookLogin() {
        MPAnalytics.sendEvent("LoginFacebook",new Dictionary<string, object>{
            {"Button","Facebook"}
        });

        // Input stays off during the login round trip; AuthFBCallback re-enables it if login does
        // not succeed.
        DisableControls();

        // user_friends is needed for the friends field requested in GetFBFriendsList, and email is
        // read in LinkAccountCallback.
        var permissions = new List<string>() {"public_profile", "email", "user_friends"};
        FB.LogInWithReadPermissions(permissions, AuthFBCallback);
    }

    private void LabelFilterFriends() {
        // Old rows are removed before the mode changes, so friends and ranking rows are never
        // mixed in one list.
        CleanUpList();

        this.viewMode = "friends";
        this.configure();
    }

    private void LabelFilterRanking() {
        CleanUpList();

        this.viewMode = "ranking";
        this.configure();
    }

    /// <summary>
    /// Joins every Graph friend id into friendsToApiCall, adding a comma after each id except the
    /// last, then queries the backend. With no Graph friends, nothing is sent and the list stays
    /// empty.
    /// </summary>
    private void processFriends() {
        Dictionary<string, string> newFriend = new Dictionary<string, string>();
        if(this.friendsFB.Count > 0) {
            // The string is reset so that a second friends response does not append to ids from
            // the first.
            this.friendsToApiCall = string.Empty;

            for(int i = 0; i < this.friendsFB.Count; i++) {
                Dictionary<string, object> item = (Dictionary<string, object>)this.friendsFB[i];

                newFriend["id"] = (string)item["id"];

                string comma = string.Empty;
                if(i != friendsFB.Count - 1) {
                    comma = ",";
                }

                this.friendsToApiCall = this.friendsToApiCall + (string)item["id"] + comma;
            }

            this.checkForFriends();
        }
    }

    private void configureFriendsSection() {
        RectTransform listRect = this.pivotUserFriends.GetComponent<RectTransform>();
        Rect rt = listRect.rect;
        // Content height is 120 units per Graph friend, e.g. 8 friends give 960, whatever the
        // number of rows added below.
        rt.height = this.friendsFB.Count * 120;
        listRect.sizeDelta = new Vector2(listRect.rect.width, rt.height);

        float limit = this.userResponse.FacebookFriends.Count;

        // When no friend has a game account, the player is sent to the invite screen even if they
        // have Graph friends.
        if(this.userResponse.FacebookFriends.Count > 0) {
            for (int i = 0; i < limit; i++) {
                GameObject thisItem = Instantiate(prefabUserItem);
                thisItem.transform.SetParent(this.pivotUserFriends, false);

                UsersListItem script = thisItem.GetComponent<UsersListItem>();
                script.Configure(
                    this.userResponse.FacebookFriends[i].Nickname,
                    this.userResponse.FacebookFriends[i].FacebookUserId,
                    this.userResponse.FacebookFriends[i].Static_UUID,
                    this.userResponse.FacebookFriends[i].Trophies,
                    this.userResponse.FacebookFriends[i].CardAvatar,
                    0
                );

                userItemsList.Add(script);
                shownFbIds.Add(this.userResponse.FacebookFriends[i].FacebookUserId);
                script.OnClickDone = LinkedUserTouched;

                // The first game user is selected at once, so the profile panel is filled as soon
                // as the list appears.
                if(i == 0) {
                    this.LinkedUserTouched(script);
                }
            }

            // Second pass: Graph friends without a game account are appended after the game users,
            // with no uuid, trophies or avatar, and taps go to UnlinkedUserTouched.
            Dictionary<string, string> newFriend = new Dictionary<string, string>();
            if(this.friendsFB.Count > 0) {
                for(int i = 0; i < this.friendsFB.Count; i++) {
                    Dictionary<string, object> item = (Dictionary<string, object>)this.friendsFB[i];

                    newFriend["id"] = (string)item["id"];
                    newFriend["name"] = (string)item["name"];
                    newFriend["first_name"] = (string)item["first_name"];
                    newFriend["last_name"] = (string)item["last_name"];

                    // These rows show the first and last name from the Graph API, because such a
                    // friend has no game nickname.
                    string name = newFriend["first_name"] + " " + newFriend["last_name"];

                    if(!shownFbIds.Contains(newFriend["id"].ToString())) {
                        GameObject thisItem = Instantiate(prefabUserItem);
                        thisItem.transform.SetParent(this.pivotUserFriends, false);

                        UsersListItem script = thisItem.GetComponent<UsersListItem>();
                        script.Configure(name, newFriend["id"], string.Empty, 0, string.Empty, 0);

                        this.userItemsList.Add(script);
                        script.OnClickDone = UnlinkedUserTouched;
                    }
                }
            }

            // Controls come back only after both passes have built their rows.
            this.EnableControls();
        } else {
            noFriendsRedirectToInvite();
        }

        MPAnalytics.sendEvent("FriendsScreen", new Dictionary<string, object>{
            {"FriendListLoaded","OK"}
        });
    }

    /// <summary>
    /// Builds one row per ranking entry, with position i + 1, so the first entry shows 1. Each row
    /// is moved to x 3000 at once and then slides in through animateItemsIn.
    /// </summary>
    private void configureRanksSection() {
        RectTransform listRect = this.pivotUserFriends.GetComponent<RectTransform>();
        var rtM = listRect.rect;
        rtM.height = this.RanksResponse.Ranking.Count * 120;
        listRect.sizeDelta = new Vector2 (listRect.rect.width, rtM.height);

        float total = this.RanksResponse.Ranking.Count;

        for(int i = 0; i < total; i++) {
            GameObject thisItem = Instantiate(prefabUserItem);
            thisItem.transform.SetParent(this.pivotUserFriends, false);

            UsersListItem script = thisItem.GetComponent<UsersListItem>();
            script.Configure(
                this.RanksResponse.Ranking[i].Nickname,
                this.RanksResponse.Ranking[i].FacebookUserId,
                this.RanksResponse.Ranking[i].Static_UUID,
                this.RanksResponse.Ranking[i].Trophies,
                this.RanksResponse.Ranking[i].CardAvatar,
                i + 1
            );

            // Zero-duration tween that places the row off to the side before its delayed slide-in.
            thisItem.transform.DOLocalMoveX (3000, 0);

            userItemsList.Add(script);
            this.animateItemsIn(script);
            script.OnClickDone = LinkedUserTouched;

            if(i == 0) {
                LinkedUserTouched(script);
            }

            // Controls are enabled when the last row is built; an empty ranking skips the loop and
            // leaves them as they were.
            if(i == total - 1f) {
                this.EnableControls();
            }
        }
        
        MPAnalytics.sendEvent("FriendsScreen", new Dictionary<string, object>{
            {"RankListLoaded","OK"}
        });
    }

    /// <summary>
    /// Slides a row to x -275 over 0.3 s after a delay of 1.3 + 0.07 × position, so rows arrive one
    /// after another. For example, position 10 waits 2.0 s and position 20 waits 2.7 s. From 21 on,
    /// every row waits 2.8 s so long lists finish together. int.Parse throws if posString is not a
    /// number.
    /// </summary>
    public void animateItemsIn(UsersListItem item) {

        int index = int.Parse(item.posString);

        float time = 1.3f + (0.07f * index);

        if(index > 20) {
            time = 2.8f;
        }

        item.transform.DOLocalMoveX(-275, 0.3f).SetDelay(time);
    }

    private void CleanUpList() {
        // Every row GameObject is destroyed before the lists are cleared, so no row stays in the
        // hierarchy without a reference.
        for(int x = this.userItemsList.Count-1; x > -1; x--) {
            GameObject tmp = this.userItemsList[x].gameObject;
            Destroy(tmp);
        }

        for(int x = this.shownFbIds.Count-1; x > -1; x--) {
            this.shownFbIds[x] = string.Empty;
        }

        this.userItemsList.Clear();
        this.shownFbIds.Clear();
    }

    /// <summary>
    /// Single entry point for rebuilding the view, used on opening, on tab switches and after a
    /// Facebook login.
    /// </summary>
    private void configure() {
        MPAnalytics.sendEvent("FriendsScreen", new Dictionary<string, object>{
            {"View","Configuring"}
        });

        this.setDefaultStyle();
    }

    //Action if connected to FB
    private void isFacebookConnected() {
        // A logged-out player gets the link panel; a logged-in one goes on to the friends request.
        if ((!FB.IsLoggedIn)) {
            MPAnalytics.sendEvent("FriendsScreen",new Dictionary<string, object>{
                {"FacebookLoggedIn","NOT_LOGGED"}
            });

            this.FBUnlinked();
        }else{
            MPAnalytics.sendEvent("FriendsScreen",new Dictionary<string, object>{
                {"FacebookLoggedIn","OK"}
            });

            this.GetFBFriendsList();
        }
    }

    /// <summary>
    /// Replaces the list with the link-account panel and re-enables controls, so its login button
    /// can be used.
    /// </summary>
    private void FBUnlinked() {

        if(this.scrollView.gameObject.activeInHierarchy) {
            this.scrollView.SetActive(false);
        }

        LinkFbAccount.GetComponent<CanvasGroup>().alpha = 1F;
        LinkFbAccount.GetComponent<CanvasGroup>().interactable = true;
        LinkFbAccount.GetComponent<CanvasGroup>().blocksRaycasts = true;

        this.EnableControls();
    }

    /// <summary>
    /// Resets the view before either branch runs: the profile panel is transparent, the scroll view
    /// is active, and the link panel is hidden and ignores input. Each branch then shows what it
    /// needs.
    /// </summary>
    private void setDefaultStyle() {
        //Hide all
        this.prefabUserProfile.GetComponent<CanvasGroup>().alpha = 0;

        if(!scrollView.gameObject.activeInHierarchy) {
            scrollView.SetActive(true);
        }

        LinkFbAccount.GetComponent<CanvasGroup>().alpha = 0;
        LinkFbAccount.GetComponent<CanvasGroup>().interactable = false;
        LinkFbAccount.GetComponent<CanvasGroup>().blocksRaycasts = false;

        setViewMode();
    }

    private void setViewMode() {
        // The active tab is drawn at full opacity and the other at half.
        if(this.viewMode == "friends") {
            filterFriends.GetComponent<CanvasGroup>().alpha = 1F;
            filterRanking.GetComponent<CanvasGroup>().alpha = 0.5F;

            MPAnalytics.sendEvent("FriendsScreen", new Dictionary<string, object>{
                {"ViewMode","Friends"}
            });

            this.isFacebookConnected();
        }else{
            filterFriends.GetComponent<CanvasGroup>().alpha = 0.5F;
            filterRanking.GetComponent<CanvasGroup>().alpha = 1F;

            MPAnalytics.sendEvent("FriendsScreen", new Dictionary<string, object>{
                {"ViewMode","Ranking"}
            });

            this.getRanking();
        }
    }

    /// <summary>
    /// Closes this screen and opens the share modal through the screen registry; onCloseScreenOnTop
    /// re-enables controls when the modal closes.
    /// </summary>
    private void noFriendsRedirectToInvite() {
        MPAnalytics.sendEvent("FriendsScreen",new Dictionary<string, object>{
            {"NoFriendsRedirect","ToShareScreen"}
        });

        ShareModalVIew shareScreen = Core.instance.screens.GetScreen<ShareModalVIew>();
        FriendsScreen myScreen = Core.instance.screens.GetScreen<FriendsScreen>();

        shareScreen.Init(new Action(onCloseScreenOnTop));

        myScreen.CloseScreen();
        shareScreen.OpenScreen();
    }

    private void onCloseScreenOnTop() {
        this.EnableControls();
    }

    //Get Friends FB List
    private void GetFBFriendsList() {
        // Asks for at most 50 friends per page with name and location fields; the reply holds
        // friends.data and friends.paging.
        FB.API("me?fields=friends.limit(50).fields(first_name,id,last_name,name,location)", HttpMethod.GET, FBFriendsDataCallBack);
    }

    //Get FB profile data
    private void GetFbProfileData() {
        FB.API("/me", HttpMethod.GET, LinkAccountCallback);
    }

    /// <summary>
    /// The backend answers with the game accounts for those ids, handled in onGetGameUserList.
    /// </summary>
    private void checkForFriends() {
        BackEndManager.Instance.FacebookFriends(this.friendsToApiCall, onGetGameUserList);
    }

    private void getRanking() {
        BackEndManager.Instance.RankingTop(onGetRankList);
    }

    //Gets
    private void AuthFBCallback(ILoginResult result) {
        if (FB.IsLoggedIn) {
            this.GetFbProfileData();
        }else{
            this.EnableControls();
        }
    }

    /// <summary>
    /// Sends the /me profile to BackEndManager.LinkAccount, using placeholder values for missing
    /// name, id or email, and then calls configure whatever the result. This makes the friends view
    /// rebuild now that the player is logged in.
    /// </summary>
    private void LinkAccountCallback(IResult result) {
        if(result != null) {
            MPAnalytics.sendEvent("LoginFacebook",new Dictionary<string, object>{
                {"View","Callback loaded"}
            });

            AccessToken aToker = AccessToken.CurrentAccessToken;
            IDictionary<string, object> dictionary = result.ResultDictionary;

            if(dictionary != null) {

                string name;
                if (Utilities.TryGetValue(dictionary, "name", out name)) {}else{
                    name = "UnknownName";
                }

                string facebookID;
                if (Utilities.TryGetValue(dictionary, "id", out facebookID)) {}else{
                    facebookID = "0";
                }

                string email;
                if (Utilities.TryGetValue(dictionary, "email", out email)) {}else{
                    email = "none@mail.com";
                }

                BackEndManager.Instance.LinkAccount(FB.ClientToken, aToker.UserId, email, name, (response) => {

                }, (noInternet) => {

                });
            }else{
                MPAnalytics.sendEvent("LoginFacebook",new Dictionary<string, object>{
                    {"View","Callback null"}
                });
            }
        }

        //Configure the friend list
        this.configure();
    }   

    //Calbacks
    private void FBFriendsDataCallBack(IResult data) {
        Dictionary<string, object> paging = new Dictionary<string, object>();
        Dictionary<string, string> newFriend = new Dictionary<string, string>();

        // RawResult is parsed with MiniJSON; friends.data replaces friendsFB, and only then does
        // processFriends start the backend query. A reply without a friends key leads to no
        // further call.
        string result = data.RawResult;
        Dictionary<string, object> dict = Json.Deserialize(result) as Dictionary<string, object>;

        object objFriends;
        if (dict.TryGetValue("friends", out objFriends)) {
            this.friendsFB = (List<object>)(((Dictionary<string, object>)objFriends)["data"]);

            this.processFriends();
        }

        object objPaging;
        if (dict.TryGetValue("friends", out objPaging)) {
            paging = (Dictionary<string, object>)(((Dictionary<string, object>)objPaging)["paging"]);
            object cursors;
            if (paging.TryGetValue("cursors", out cursors)) {
                Dictionary<string, object> cursorsData = new Dictionary<string, object>();
                cursorsData = (Dictionary<string, object>)cursors;

                object before;
                if (cursorsData.TryGetValue("before", out before)) {
                    string beforeData = before.ToString();
                    if(beforeData != null) {
                        
                    }
                }

                object after;
                if (cursorsData.TryGetValue("after", out after)) {
                    string afterData = after.ToString();
                    if(afterData != null) {
                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parse errors are swallowed; after a throw the field keeps its previous value, and a null
    /// result stops here without building rows.
    /// </summary>
    private void onGetGameUserList(string response) {
        try {
            this.userResponse = JsonUtility.FromJson<BackEndManager.UserList> (response);
        } catch (Exception) {}

        if(userResponse == null) {
            return;
        }

        this.configureFriendsSection();
    }

    /// <summary>
    /// Same handling as onGetGameUserList, for the ranking reply.
    /// </summary>
    private void onGetRankList(string response) {
        try {
            this.RanksResponse = JsonUtility.FromJson<BackEndManager.RankingList> (response);
        } catch (Exception) {}

        if(RanksResponse == null) {
            return;
        }

        this.configureRanksSection();
    }

    /// <summary>
    /// Shows the tapped user in the profile panel. Taps that end a scroll drag are ignored, so
    /// scrolling does not change the selection. Every row is disabled, and the panel is set
    /// transparent at once and then configured from the row's name, uuid, trophies text and Graph
    /// id.
    /// </summary>
    private void LinkedUserTouched(UsersListItem item) {

        if(scrollViewDragControls.CheckIsDragging()) {
            return;
        }

        MPAnalytics.sendEvent("FriendsScreen", new Dictionary<string, object>{
            {"ViewUserProfile","Call"}
        });

        disableUserList();

        ProfileUser script = this.prefabUserProfile.GetComponent<ProfileUser>();
        this.prefabUserProfile.GetComponent<CanvasGroup>().DOFade(0, 0);

        script.configure(
            item.userName.text,
            item.Static_uuid,
            item.userElo.text,
            item.Fb_id,
            string.Empty
        );
    }

    /// <summary>
    /// Sets isEnabled on every row; enableUserList is the reverse.
    /// </summary>
    public void disableUserList() {
        for(int i = 0; i < userItemsList.Count; i++) {
            userItemsList[i].isEnabled = false;
        }
    }

    public void enableUserList() {
        for(int i = 0; i < userItemsList.Count; i++) {
            userItemsList[i].isEnabled = true;
        }
    }

    private void UnlinkedUserTouched(UsersListItem item) {  }

    public override void DisableControls () {
        base.DisableControls();
    }
    public override void EnableControls () {
        base.EnableControls();
    }
}
