/*
 * Drives a settings screen where the player sees their profile, renames themselves, switches
 * between Spanish and English, toggles music and sound effects, and links or unlinks Facebook and
 * the platform game service. Init must run first: it loads the localized captions that the
 * language dropdown and toggles are built from, then copies the current login and user state onto
 * the buttons. Button handlers show a loading caption and disable controls while an asynchronous
 * login runs, and the login callbacks set the caption, sprite and avatar before enabling controls
 * again. Preference changes set wasModified, so BtnBack saves them once on exit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

using System.Collections;
using System.Collections.Generic;

using GooglePlayGames;
using Facebook.Unity;
using DG.Tweening;

using welvalin.ui;
using welvalin.core;
using welvalin.util;

public class UserOptionsScreen : ScreenBase
{

    [SerializeField]
    private GameObject facebookBtnGO;

    [SerializeField]
    private GameObject gamecenterBtnGO;

    [SerializeField]
    private GameObject playservicesBtnGO;

    [SerializeField]
    private GameObject showAchievementsGO;

    [SerializeField]
    private Sprite buttonConnectedImg;

    [SerializeField]
    private Sprite buttonNotConnectedImg;

    [SerializeField]
    private Dropdown dropdownLanguage;

    [SerializeField]
    private Sprite[] dropdownIcons;

    [SerializeField]
    private Image dropdownIcon;

    [SerializeField]
    private Toggle toggleMusic;

    [SerializeField]
    private Toggle toggleEffects;

    [SerializeField]
    private Image avatarImg;

    [SerializeField]
    private Text userNameTxt;

    [SerializeField]
    private InputField userNameInputField;

    [SerializeField]
    private Text userNameMenuBoard;

    [SerializeField]
    private Text IdUser;

    [SerializeField]
    private GameObject prefabUserProfile;

    [SerializeField]
    private GameObject FacebookCloseAppButton;
   

    /// <summary>
    /// Maps a dropdown option index to an I2 language name; setLangSelect orders it so index 0 is
    /// the current language, and BtnIdioma reads it with the chosen index.
    /// </summary>
    private string[] langI2 = { "", "" };

    /// <summary>
    /// Uppercased localized captions for the two language options, filled by setLabelsLanguage.
    /// </summary>
    private string langESlabel = "";
    private string langENlabel = "";

    /// <summary>
    /// Uppercased localized captions shared by the service buttons and the toggles; they stay empty
    /// until setLabelsLanguage runs in Init.
    /// </summary>
    private string labelLoading = "";
    private string labelConnected = "";
    private string labelDisconnected = "";
    private string labelActive = "";
    private string labelInactive = "";

    /// <summary>
    /// Indexes into dropdownIcons for the Spanish and English entries; setLangSelect sets them to 0
    /// and 1, so dropdownIcons needs at least two sprites.
    /// </summary>
    private int indexIcon1 = 0;
    private int indexIcon2 = 0;

    /// <summary>
    /// Set by the toggles and the language change, reset to false by each Init; BtnBack saves user
    /// preferences only when it is true.
    /// </summary>
    private bool wasModified;

    [Header("Audio")]
    [SerializeField]
    private AudioClip buttonActionFalse;

    //Forum
    private string URL_forum = "";

    /// <summary>
    /// Order matters: captions are loaded before setLangSelect and the toggle captions read them,
    /// and service state is checked before the avatar and profile are shown.
    /// </summary>
    public void Init(System.Action onCloseCallback)
    {
        wasModified = false;

        // OnCloseFinished clears this callback, so every Init must pass it again.
        this.OnScreenCloseDone = onCloseCallback;

        this.navigation.SelectFirstItem();

        // Adds the app version and device type as query parameters to the address that BtnForum
        // opens.
        URL_forum = "https://forums.studio-games.example/?version=" + Application.version + "&source=HexosAPP&device=" + SystemInfo.deviceType + "";

        setLabelsLanguage();

        setLangSelect();

        checkServicesActive();
        setUserInfo();
        setMusicEffectsToogle();
        setGooglePlayServices();
        setGameCenterServices();
        setFacebookServices();
        setUserProfile();
        checkCloseAppButton();
    }

    /// <summary>
    /// Hides the close-app button whenever the screen is initialised.
    /// </summary>
    private void checkCloseAppButton()
    {
        FacebookCloseAppButton.SetActive(false);

    }

    void setLabelsLanguage()
    {
        labelLoading = I2.Loc.ScriptLocalization.Get("UI/Loading").ToUpper();
        labelConnected = I2.Loc.ScriptLocalization.Get("UserPanel/ConnectedButton").ToUpper();
        labelDisconnected = I2.Loc.ScriptLocalization.Get("UserPanel/DisconnectedButton").ToUpper();
        labelActive = I2.Loc.ScriptLocalization.Get("UserPanel/toogleActive").ToUpper();
        labelInactive = I2.Loc.ScriptLocalization.Get("UserPanel/toogleInnactive").ToUpper();
        langESlabel = I2.Loc.ScriptLocalization.Get("UserPanel/Lang_ESP").ToUpper();
        langENlabel = I2.Loc.ScriptLocalization.Get("UserPanel/Lang_ENG").ToUpper();
    }

    private void checkServicesActive()
    {
        // Hides the Game Center button; setGameCenterServices still writes its caption.
        gamecenterBtnGO.SetActive(false);
    }

    private void setUserInfo()
    {
        // The nickname is shown uppercased in both the label and the input field.
        IdUser.text = UserDataController.instance.userData.id.ToString();
        userNameTxt.text = UserDataController.instance.userData.nickname.ToUpper();
        userNameInputField.text = UserDataController.instance.userData.nickname.ToUpper();
    }

    private void setLangSelect()
    {
        string label1 = "";
        string label2 = "";

        label1 = langESlabel;
        label2 = langENlabel;

        indexIcon1 = 0;
        indexIcon2 = 1;

        dropdownLanguage.ClearOptions();

        // Options are ordered so the current language is always option 0, and langI2 follows the
        // same order. Example: with English current, langI2 is {English, Spanish}, so picking
        // option 1 passes 1 to BtnIdioma, which switches to Spanish.
        if (I2.Loc.LocalizationManager.CurrentLanguage == "Spanish")
        {
            langI2 = new string[] { "Spanish", "English" };
            dropdownLanguage.AddOptions(new List<Dropdown.OptionData> { new Dropdown.OptionData() { text = label1, image = dropdownIcons[indexIcon1] }, new Dropdown.OptionData() { text = label2, image = dropdownIcons[indexIcon2] } });
            dropdownIcon.sprite = dropdownIcons[indexIcon1];
            dropdownLanguage.captionText.text = label1;
        } else if (I2.Loc.LocalizationManager.CurrentLanguage == "English")
        {
            langI2 = new string[] { "English", "Spanish" };
            dropdownLanguage.AddOptions(new List<Dropdown.OptionData> { new Dropdown.OptionData() { text = label2, image = dropdownIcons[indexIcon2] }, new Dropdown.OptionData() { text = label1, image = dropdownIcons[indexIcon1] } });
            dropdownIcon.sprite = dropdownIcons[indexIcon2];
            dropdownLanguage.captionText.text = label2;
        }
        
        // Selecting index 0 picks the current language, and RefreshShownValue redraws the caption
        // to match.
        dropdownLanguage.value = 0;
        dropdownLanguage.RefreshShownValue();
    }

    /// <summary>
    /// Captions follow each toggle's current state; BtnIdioma calls this again so the captions
    /// switch to the new language.
    /// </summary>
    private void setMusicEffectsToogle()
    {
        Debug.Log("Change SetMusicEffects");
        Text myToggleText1 = toggleMusic.GetComponentInChildren<Text>();
        myToggleText1.text = (toggleMusic.isOn ? labelActive : labelInactive);

        Text myToggleText2 = toggleEffects.GetComponentInChildren<Text>();
        myToggleText2.text = (toggleEffects.isOn ? labelActive : labelInactive);

    }

    private void setGooglePlayServices()
    {
        // Get reference to text and button image
        Button btnPlayServices = playservicesBtnGO.GetComponent<Button>();
        Image btnImg = playservicesBtnGO.GetComponent<Image>();

        // Get reference to text
        Text btnText = btnPlayServices.GetComponentInChildren<Text>();

        // Social.localUser.authenticated also drives setGameCenterServices, so both buttons always
        // show the same connected state.
        if (Social.localUser.authenticated == true)
        {
            btnText.text = labelConnected;
            btnImg.sprite = buttonConnectedImg;

            // The avatar is loaded only while connected; LoadAvatar does nothing if the platform
            // has no image yet.
            LoadAvatar();
        } else {
            btnText.text = labelDisconnected;
            btnImg.sprite = buttonNotConnectedImg;
        }
    }

    private void setGameCenterServices()
    {
        // Get reference to text and button image
        Button btnGameCenter = gamecenterBtnGO.GetComponent<Button>();
        Image btnImg = gamecenterBtnGO.GetComponent<Image>();

        // Get reference to text
        Text btnText = btnGameCenter.GetComponentInChildren<Text>();

        // Only the caption changes here; the Game Center button keeps its sprite.
        if (Social.localUser.authenticated == true)
        {
            btnText.text = labelConnected;
            LoadAvatar();
        }
        else
        {
            btnText.text = labelDisconnected;
        }
    }

    private void setFacebookServices()
    {
        // Get reference to text and button image
        Button btnFacebook = facebookBtnGO.GetComponent<Button>();
        Image btnImg = facebookBtnGO.GetComponent<Image>();

        // Get reference to text
        Text btnText = btnFacebook.GetComponentInChildren<Text>();

        // FB.IsLoggedIn also decides whether the Facebook profile picture is requested.
        if (FB.IsLoggedIn)
        {
            btnText.text = labelConnected;
            btnImg.sprite = buttonConnectedImg;
            LoadAvatarFB();
        }
        else
        {
            btnText.text = labelDisconnected;
            btnImg.sprite = buttonNotConnectedImg;
        }
    }

    /// <summary>
    /// Controls are enabled only once the opening has finished, so input is not accepted during the
    /// opening.
    /// </summary>
    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();

        EnableControls();
    }

    // --------------------------------
    // On close finished handler
    // --------------------------------
    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();

        // Clears the callback so it cannot fire again after this close; Init sets it anew.
        OnScreenCloseDone = null;

        // VACIAMOS ARRAY DE IDIOMAS I2
        System.Array.Clear(this.langI2, 0, this.langI2.Length);

    }

    // --------------------------------
    // Destroy
    // --------------------------------
    public override void Destroy()
    {
        base.Destroy();

        // VACIAMOS ARRAY DE IDIOMAS I2
        System.Array.Clear(this.langI2, 0, this.langI2.Length);
    }

    // --------------------------------
    // Enable controls
    // --------------------------------
    public override void EnableControls()
    {
        base.EnableControls();
    }

    // --------------------------------
    // Disable controls
    // --------------------------------
    public override void DisableControls()
    {
        base.DisableControls();
    }

    // ==========================================
    // UI ACTIONS
    // ==========================================
    private void BtnBack()
    {
        // Preferences are written once here rather than on each toggle, and only if something
        // changed; controls are disabled before closing so no further input is handled while the
        // screen closes.
        SoundsGamePool.instance.PlaySound(buttonActionFalse);

        if (wasModified)
        {
            UserDataController.instance.userPreferences.Save();
        }
        
        DisableControls();

        CloseScreen();
    }

    private void BtnFacebook()
    {
        // Reads the selected navigation item rather than facebookBtnGO, so it relies on the
        // Facebook button being the selected item when this handler runs.
        NavigationItem currentItemSelected = navigation.GetCurrentSelectedItem();
        bool active = FB.IsLoggedIn;

        // Get reference to text and button image
        Button btnConnectFacebook = currentItemSelected.GetComponent<Button>();
        Image btnImg = currentItemSelected.GetComponent<Image>();

        // Get reference to text
        Text btnText = btnConnectFacebook.GetComponentInChildren<Text>();

        btnText.text = labelLoading;

        if (!active)
        {
            // Controls are disabled only on the login path; AuthFBCallback enables them again.
            DisableControls();

            // Requests basic profile, email and friends read permissions; the result arrives in
            // AuthFBCallback.
            List<string> permissions = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(permissions, AuthFBCallback);

        }
        else {

            // Logging out updates the button at once and asks the backend to unlink Facebook; both
            // backend callbacks are empty, so that result is ignored.
            FB.LogOut();

            btnText.text = labelDisconnected;
            btnImg.sprite = buttonNotConnectedImg;

            BackEndManager.Instance.UnlinkAccount(
                BackEndManager.ServiceIdentifiers_linkAccount.Facebook,
                (string response) =>
                {
                },
                (bool noInternet) =>
                {

                }
            );
        }

        // Sent for both the login and the logout path.
        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "Change", "Btn Facebook" } });
    }

    private void BtnGamecenter()
    {
        NavigationItem currentItemSelected = navigation.GetCurrentSelectedItem();
        bool active = Social.localUser.authenticated;

        // Get reference to text and button image
        Button btnGameCenter = currentItemSelected.GetComponent<Button>();
        Image btnImg = currentItemSelected.GetComponent<Image>();

        // Get reference to text
        Text btnText = btnGameCenter.GetComponentInChildren<Text>();

        btnText.text = labelLoading;

        // LoggedInGameServices or LoggedOutGameServices enables controls again on either branch.
        DisableControls();

        if (active)
        {
            // No platform sign-out is called here; LoggedOutGameServices only resets the button
            // and enables controls.
            LoggedOutGameServices(true, string.Empty);
        }
        else {
            // authenticate user:
            Social.localUser.Authenticate(LoggedInGameServices);
        }

        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "Change", "Btn GameCenter" } });
    }

    private void BtnPlayServices()
    {
        
        NavigationItem currentItemSelected = navigation.GetCurrentSelectedItem();
        bool active = Social.localUser.authenticated;

        // Get reference to text and button image
        Button btnPlayServices = currentItemSelected.GetComponent<Button>();
        Image btnImg = currentItemSelected.GetComponent<Image>();

        // Get reference to text
        Text btnText = btnPlayServices.GetComponentInChildren<Text>();

        btnText.text = labelLoading;

        DisableControls();

        if (active)
        {
            // Signs out of Google Play Games first, then reuses the logout handler to reset the
            // button.
            PlayGamesPlatform.Instance.SignOut();
            LoggedOutGameServices(true, string.Empty);
        }
        else {
            Debug.Log("try to log in");
            // authenticate user:
            Social.localUser.Authenticate(LoggedInGameServices);
        }

        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "Change", "Btn PlayServices" } });
    }

    /// <summary>
    /// Receives the toggle's new value; the caption is written on the selected navigation item,
    /// which is the toggle being changed.
    /// </summary>
    private void BtnMusicaToggle(bool _value)
    {
        NavigationItem currentItemSelected = navigation.GetCurrentSelectedItem();
        Text myToggleText = currentItemSelected.GetComponentInChildren<Text>();

        if (_value)
        {
            myToggleText.text = labelActive;
        }
        else
        {
            myToggleText.text = labelInactive;
        }

        // Applies the new music state through the user controller; saving waits until BtnBack via
        // wasModified.
        UserDataController.instance.changeMusicStatus(_value);

        wasModified = true;

        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "Change", "Music" } });
    }

    private void BtnSonidosToggle(bool _value)
    {
        NavigationItem currentItemSelected = navigation.GetCurrentSelectedItem();
        Text myToggleText = currentItemSelected.GetComponentInChildren<Text>();

        if (_value)
        {
            myToggleText.text = labelActive;
        }
        else
        {
            myToggleText.text = labelInactive;
        }

        UserDataController.instance.changeFXStatus(_value);

        wasModified = true;

        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "Change", "Sounds FX" } });
    }

    /// <summary>
    /// Receives the dropdown index, which indexes langI2 as ordered by setLangSelect.
    /// </summary>
    private void BtnIdioma(int _value)
    {
        Debug.Log("btn idioma " + _value);
        wasModified = true;

        // CAMBIO IDIOMA EN PAGINA
        I2.Loc.LocalizationManager.CurrentLanguage = langI2[_value];

        // SAVE USER I#N PREFERENCE
        UserDataController.instance.userPreferences.languageSelected = langI2[_value];

        // Picks the icon by language name; any language other than English gets the indexIcon1
        // icon.
        if(UserDataController.instance.userPreferences.languageSelected == "English")
        {
            dropdownIcon.sprite = dropdownIcons[indexIcon2];
        } else
        {
            dropdownIcon.sprite = dropdownIcons[indexIcon1];
        }

        // SET FONTS
        UserDataController.instance.UpdateLanguageCallback();

        // SET LABELS OPTIONS
        setLabelsLanguage();
        // ACTUALIZAMOS TOGGLES
        setMusicEffectsToogle();

        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "Change", "Btn Lang" } });
    }

    /// <summary>
    /// Removes every character that is not an ASCII letter or digit, then uppercases; for example
    /// "ab-c 1" becomes "ABC1".
    /// </summary>
    public void OnValueChange(string _value)
    {
        // Remove not allowed characters
        _value = System.Text.RegularExpressions.Regex.Replace(_value, @"[^a-zA-Z0-9]", "");

        userNameInputField.text = _value.ToUpper();
    }

    /// <summary>
    /// Updates the screen label, the stored nickname, the menu board label and then the backend;
    /// the backend response is only logged and the no-internet case is ignored. wasModified is not
    /// set here.
    /// </summary>
    private void BtnChangeName(string _value)
    {        
        Debug.Log(" >> name changed " + _value);
        
        userNameTxt.text = _value;
        UserDataController.instance.userData.SetNickName(_value);

        userNameMenuBoard.text = _value.ToUpper();

        BackEndManager.Instance.SetNickname(_value, (string response) =>
            {
                Debug.Log(response);
            },
            (bool noInternet) =>
            {

            }
        );

        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "Change", "Nickname" } });
    }

    private void BtnCloseGame()
    {
    }

    /// <summary>
    /// Opens a prefilled bug report email through SendBugAction.
    /// </summary>
    private void BtnHelp()
    {
        SendBugAction();

        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "SmallButton", "Help" } });
    }

    private void BtnForum()
    {
        // Opens the address built in Init, including app version and device type.
        Application.OpenURL(URL_forum);

        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "SmallButton", "Forum" } });
    }

    private void BtnWikia()
    {
        Application.OpenURL("http://hexos.wikia.com/wiki/Hexos_Wiki");

        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "SmallButton", "Credits" } });
    }

    private void BtnNovedades()
    {
        // Only records the analytics event.
        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "SmallButton", "Updates" } });
    }

    private void BtnShowLeaderboard()
    {
        // Check if user is authenticated
        if (Social.localUser.authenticated)
        {
            // Show leaderboard 
            Social.ShowLeaderboardUI();
        }

        // Sent whether or not the leaderboard UI was shown.
        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "Change", "Btn Leaderboards" } });
    }

    private void BtnShowAchievements()
    {
        // Check if user is authenticated 
        if (Social.localUser.authenticated)
        {
            // Show achievements 
            Social.ShowAchievementsUI();
        }

        // Sent whether or not the achievements UI was shown.
        MPAnalytics.sendEvent("UserOptions", new Dictionary<string, object> { { "Change", "Btn Achievements" } });
    }

    /// <summary>
    /// Builds a mailto link whose subject and body are escaped with formatURL. The body adds
    /// version, platform, system language, OS, device type and model, and the user id with a random
    /// suffix from 10000 to 89999, since Random.Range with ints excludes the upper bound.
    /// </summary>
    private void SendBugAction()
    {
        string email = "bugs@studio-games.example";
        string subject = formatURL(I2.Loc.ScriptLocalization.Get("Popup/TitleEmailBug"));
        string body = formatURL(I2.Loc.ScriptLocalization.Get("Popup/MessageEmailBug") + "\r\n\n\n_______________________ _ _ \n\nVersion: " + Application.version + " (" + Application.platform + ") \nSystem: (" + Application.systemLanguage + ") " + SystemInfo.operatingSystem + "\nModel: (" + SystemInfo.deviceType + ") " + SystemInfo.deviceModel + "\nUser: HX-" + UserDataController.instance.userData.id.ToString() + "-" + Random.Range(10000, 90000) + "");

        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    private string formatURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    //Auth Facebook
    private void AuthFBCallback(ILoginResult result)
    {
        // The result argument is not read; success is judged by FB.IsLoggedIn alone.
        // EnableControls runs on both branches.
        if (FB.IsLoggedIn)
        {
            // AccessToken class will have session details
            var aToken = AccessToken.CurrentAccessToken;
            // Print current access token's User ID
            Debug.Log(aToken.UserId);
            // Print current access token's granted permissions
            foreach (string perm in aToken.Permissions)
            {
                Debug.Log(perm);
            }

            // Assumes the Facebook button is still the selected item when the login callback
            // returns.
            NavigationItem currentItemSelected = navigation.GetCurrentSelectedItem();

            Button btnConnectFacebook = currentItemSelected.GetComponent<Button>();
            Image btnImg = currentItemSelected.GetComponent<Image>();

            // Get reference to text
            Text btnText = btnConnectFacebook.GetComponentInChildren<Text>();

            btnText.text = labelConnected;
            btnImg.sprite = buttonConnectedImg;

            // The avatar and the profile are requested separately; their results arrive in
            // ProfilePhotoCallback and HandleResult.
            LoadAvatarFB();
            LoadProfile();

        }
        else
        {
            Debug.Log("User cancelled login");
        }

        EnableControls();
    }

    // --------------------------------
    // GAME SERVICES IDENTIFICATION
    // --------------------------------
    private void LoggedInGameServices(bool success, string error)
    {
        // Shared by the Game Center and Play Services buttons. On success it loads achievements,
        // shows the connected state and avatar, and links the backend account as PlayGames using
        // Social.localUser.id on either platform; controls are enabled again whatever the outcome.
        if(success)
        {
            UserDataController.instance.LoadAchievements();

            NavigationItem currentItemSelected = navigation.GetCurrentSelectedItem();

            Button btnConnectGameCenter = currentItemSelected.GetComponent<Button>();
            Image btnImg = currentItemSelected.GetComponent<Image>();

            // Get reference to text
            Text btnText = btnConnectGameCenter.GetComponentInChildren<Text>();

            btnText.text = labelConnected;
            btnImg.sprite = buttonConnectedImg;

            LoadAvatar();

            MPAnalytics.sendEvent("af_complete_registration", new Dictionary<string, object> {
                { "af_registration_method", "gameServices"}
            });

            //Link Account
            BackEndManager.Instance.LinkAccount(BackEndManager.ServiceIdentifiers_linkAccount.PlayGames, Social.localUser.id,
                (string response) =>
                {

                },
                (bool noInternet) =>
                {
                }
            );
        }

        EnableControls();
    }

    private void LoggedOutGameServices(bool success, string error)
    {
        // On success resets the selected button to the disconnected caption and sprite; controls
        // are enabled again in every case.
        if(success)
        {
            NavigationItem currentItemSelected = navigation.GetCurrentSelectedItem();

            Button btnConnectGameCenter = currentItemSelected.GetComponent<Button>();
            Image btnImg = currentItemSelected.GetComponent<Image>();

            // Get reference to text
            Text btnText = btnConnectGameCenter.GetComponentInChildren<Text>();

            btnText.text = labelDisconnected;
            btnImg.sprite = buttonNotConnectedImg;
        }

        EnableControls();
    }

    private void LoadAvatar()
    {
        
        Texture2D texture = Social.localUser.image;
        // The platform image can be null; nothing is changed until it exists.
        if (texture != null)
        {
            UserDataController.instance.avatarTexture = texture;

            Rect rect = new Rect(0, 0, texture.width, texture.height);
            // The sprite covers the whole texture, with its pivot at the bottom-left corner and
            // 0.01 pixels per unit.
            avatarImg.sprite = Sprite.Create(texture, rect, new Vector2(0, 0), 0.01f);
        }
    }

    private void LoadAvatarFB()
    {
        // Asynchronous; the texture is applied in ProfilePhotoCallback.
        FB.API("/me/picture", HttpMethod.GET, ProfilePhotoCallback);
    }

    private void LoadProfile()
    {
        // Asks only for id, name and email; the answer is handled in HandleResult.
        FB.API("/me?fields=id,name,email", HttpMethod.GET, HandleResult);

    }

    /// <summary>
    /// Reads name, id and email from the Graph response, using fixed fallback values when a field
    /// is missing, then links the Facebook token and these fields to the backend account. If the
    /// backend's session UUID differs from the local one, the app adopts that session: it stores
    /// the UUID, fetches that user, replaces the local user data, saves the session and refreshes
    /// the shown info and profile.
    /// </summary>
    void HandleResult(IResult result)
    {
        if (result != null)
        {
            // AccessToken class will have session details
            AccessToken aToken = AccessToken.CurrentAccessToken;

            //Profile
            IDictionary<string, object> profile = result.ResultDictionary;

            if (profile != null)
            {
                string name = string.Empty;
                string email = string.Empty;
                string id = string.Empty;
                object value;

                // TryGetValue keeps a missing field from throwing; value is reused for each
                // lookup.
                if (profile.TryGetValue("name", out value))
                {
                    name = value.ToString();
                    Debug.Log("name " + name);
                }
                else
                {
                    name = "Manolo";
                }

                if (profile.TryGetValue("id", out value))
                {
                    id = value.ToString();
                    Debug.Log("id " + id);
                }
                else
                {
                    id = "0";
                }

                if (profile.TryGetValue("email", out value))
                {
                    email = value.ToString();
                    Debug.Log("email " + email);
                } else
                {
                    email = "none@mail.com";
                }

                // Logs only whether a token exists, not the token itself.
                Debug.Log("token " + (string.IsNullOrEmpty(aToken.TokenString) ? "missing" : "received"));

                string faRegMethod = "fbConnect";
                MPAnalytics.sendEvent("af_complete_registration", new Dictionary<string, object> {
                    { "af_registration_method", faRegMethod}
                });

                //LOGIN UPDATE 
                BackEndManager.Instance.LinkAccount(
                aToken.TokenString, 
                id, 
                email,
                name, 
                (string response) =>
                {
                    Debug.Log("Response link account fb: " + response);
                    BackEndManager.SessionData data = new BackEndManager.SessionData();
                    // The response JSON is parsed into SessionData to compare its Session_UUID
                    // with the locally stored one.
                    data = JsonUtility.FromJson<BackEndManager.SessionData>(response);

                    if (data.Session_UUID != UserDataController.instance.userData.sessionUUID) {
                        Debug.Log("Recovering original account");
                        //Save New Session UUID
                        UserDataController.instance.userData.SetSessionUUID(data.Session_UUID);
                        GetUserHelper.instance.GetUser(
                            (obsaren.API.UserDataPersistence user) =>
                            {
                                if(user != null)
                                {
                                    // set user in user controller
                                    UserDataController.instance.userData = user;

                                    //Save Session
                                    string sessionDataJson = JsonUtility.ToJson(new BackEndManager.SessionData() { Session_UUID = user.sessionUUID });
                                    // The session is saved under the SaveUserSession key.
                                    Core.instance.saveLoad.Save(sessionDataJson, GameConstants.SaveUserSession);

                                    // Refreshes the id, nickname and profile card from the
                                    // replaced user data.
                                    setUserInfo();
                                    setUserProfile();

                                    MenuScreen menuScreen = Core.instance.screens.GetScreen<MenuScreen>();

                                }

                            },
                            () =>
                            {
                                Debug.Log("Error recovering user");
                            }
                        );
                    }
                    else {
                        Debug.Log("Facebook account linked");
                    }

                },
                (bool noInternet) =>
                {
                }
                );

            }
        }

    }


    private void ProfilePhotoCallback(IGraphResult result)
    {

        // Applies the picture only when the call returned no error and a texture.
        if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
        {
            UserDataController.instance.avatarTexture = result.Texture;

            Rect rect = new Rect(0, 0, result.Texture.width, result.Texture.height);
            avatarImg.sprite = Sprite.Create(result.Texture, rect, new Vector2(0, 0), 0.01f);
        }

    }

    private void setUserProfile()
    {

        // Sent on every call, both from Init and after an account recovery in HandleResult.
        MPAnalytics.sendEvent("OptionsScreen", new Dictionary<string, object> { { "ViewProfile", "OwnProfile" } });

        ProfileUser profileUser = prefabUserProfile.GetComponent<ProfileUser>();
        CanvasGroup canvGroup = prefabUserProfile.GetComponent<CanvasGroup>();
        // A zero-length DOFade sets the profile card's alpha to 0 at once.
        canvGroup.DOFade(0f, 0f);

        // Fills the profile card from the current user data: nickname, staticUUID, trophies as
        // text, an empty string and the "OwnProfile" tag.
        profileUser.configure(UserDataController.instance.userData.nickname, UserDataController.instance.userData.staticUUID, UserDataController.instance.userData.trophies.ToString(), string.Empty, "OwnProfile");
    }

}
