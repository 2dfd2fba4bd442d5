/*
 * Holds the player's data, preferences and match setup in a singleton, and runs the app's startup
 * sequence. Init loads the saved session, preferences and config, and starts purchases, analytics,
 * language and Facebook. It then begins a callback chain: maintenance check, API version check,
 * platform sign-in and back-end login, session UUID and user fetch, then the card database, whose
 * success calls the action given to Init. The user fetch and card loading share one retry counter.
 * Other members fill tutorial or single-player opponent data, pick localized tips, toggle sound
 * and load achievements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using welvalin.util;
using welvalin.core;
using welvalin.datastructures;
using I2.Loc;
using obsaren.game;
using obsaren.API;
using DG.Tweening;
using GooglePlayGames;
using Facebook.Unity;
using System.Collections;

namespace obsaren.game
{
    public class UserDataController : Singleton<UserDataController>
    {
        /// <summary>
        /// This is null right after Init's load when nothing was saved, in which case Init replaces
        /// it. GetUUID writes it back to disk whenever the back end's session UUID differs from the
        /// one held here.
        /// </summary>
        BackEndManager.SessionData _session = new BackEndManager.SessionData();

        public UserDataPersistence userData = new UserDataPersistence();
        public UserPreferences userPreferences = new UserPreferences();
        public AppInternalConfig appInternalConfig = new AppInternalConfig();

        public AppSessionData userTemporaryData = new AppSessionData();
        public CardsDDBB cardsDDBB = new CardsDDBB();

        public BackEndManager.NewGameResponse newGameResponse = new BackEndManager.NewGameResponse();

        public int playerIdOnline = -1; 
        public int rivalIdOnline = -1;
        public int gameID = -1;
        public string customBoardToLoadName = string.Empty;
        public static bool isDoingCollectionOnBoard = false;

        private E_GameMode gameModeSelected;

        public int deckLocalSelected;

        public Queue<int> missionsCompletedIds = new Queue<int>();
        public bool rivalDisconnected = false;

        public int randomSeed = 0;

        public bool gameModeIs4_3;

        public Texture2D avatarTexture = null;
        public int onlineVsIA = 0;

        /// <summary>
        /// Written only by setGameMode. When it is true, setPlayersData leaves the single-player
        /// rival fields untouched.
        /// </summary>
        private bool fakeOnlineGame = false;

        public string playerName = string.Empty;
        public string rivalName = string.Empty;
        public E_CardFaction playerCardsFaction = E_CardFaction.NEUTRAL;
        public E_CardFaction rivalCardsFaction = E_CardFaction.NEUTRAL;
        public int rivalTrophies = 0;
        public int rivalRank = 0;
        public string rivalAvatarCard = string.Empty;
        public int playerTrophies = 0;
        public int playerGold = 0;
        public int increaseTrophiesWin = 0;
        public int decreaseTrophiesLoose = 0;
        public int GoldWinning = 0;

        public const int minCards = 26;
        public const int maxCards = 32;
        public const int maxSlots = 60;
        public const int maxNumberSameCardInDeck = 2;
        public const int maxDecks = 8;
        public const int maxCardSlots = 7;
        public const int minFactionCardsCreateDeck = 3;

        /// <summary>
        /// Called only from LoadGameAfterLoadingCards, the success callback given to
        /// cardsDDBB.Init, so it marks the end of the whole startup chain.
        /// </summary>
        private Action onInitAllDataComplete;

        // Array of achievements
        public UnityEngine.SocialPlatforms.IAchievement[] achievementsCompleted = new UnityEngine.SocialPlatforms.IAchievement[0];
        /// <summary>
        /// Both arrays start empty, and the achievement load callbacks only replace them with
        /// non-null results.
        /// </summary>
        public UnityEngine.SocialPlatforms.IAchievementDescription[] achievements = new UnityEngine.SocialPlatforms.IAchievementDescription[0];

        /// <summary>
        /// Identity values passed to the back end by Login and GetUUID. psuuid comes from the
        /// platform social user; nickname, fbUserId and email come from the Facebook profile.
        /// </summary>
        string psuuid = string.Empty;
        string gcuuid = string.Empty;
        string fbUserId = string.Empty;
        string fbAcessToken = string.Empty;
        string email = string.Empty;
        string nickname = string.Empty;

        /// <summary>
        /// Set by every GetUUID call. The retry paths pass it back into GetUUID, so a retry resumes
        /// the same continuation.
        /// </summary>
        private Action onCompleteGettingUser;

        /// <summary>
        /// Shared by the UUID/user fetch and card loading, and reset to 0 after a success and when
        /// card loading starts. With maxIntents at 3, failures one and two retry and the third
        /// shows the no-internet popup.
        /// </summary>
        private int numIntents = 0;
        private int maxIntents = 3;

        public Purchaser iapPurchases;

        protected override void Initialize()
        {
            base.Initialize();
        }

        private  bool tokenSent;
        /// <summary>
        /// Completion is reported through onInitCompleted, which is stored here and invoked at the
        /// end of the chain that CheckForMaintenance starts, not by Init returning.
        /// </summary>
        public void Init(System.Action onInitCompleted)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            onInitAllDataComplete = onInitCompleted;

            iapPurchases = new Purchaser();
            iapPurchases.Init();

            PlayGamesPlatform.Activate();

            // Each Load may return null when nothing is saved; the checks below replace null
            // results with fresh defaults.
            _session = welvalin.core.Core.instance.saveLoad.Load<BackEndManager.SessionData>(GameConstants.SaveUserSession);
            userPreferences = welvalin.core.Core.instance.saveLoad.Load<UserPreferences>(GameConstants.SaveUserPreferences);
            appInternalConfig = welvalin.core.Core.instance.saveLoad.Load<AppInternalConfig>(GameConstants.SaveAppInternalConfig);

            // SESSION UUID
            if (_session!= null)
            {
                Debug.Log("Session UUID loaded from disk ");
                userData.SetSessionUUID(_session.Session_UUID);
                BackEndManager.Instance.SetSessionUUID(_session.Session_UUID);
                // ContinueAfterLogin reads this to decide whether the Facebook popup comes before
                // the user fetch.
                firstAppStart = false;
            }
            else
            {
                Debug.Log("Session UUID not found on disk ");
                firstAppStart = true;
                _session = new BackEndManager.SessionData();                
            }

            if (userPreferences == null)
            {
                userPreferences = new global::obsaren.API.UserPreferences();
            }

            if (appInternalConfig == null)
            {
                appInternalConfig = new global::obsaren.API.AppInternalConfig();
            }

            // INIT analytics plugin
            MPAnalytics.startAnalytics();

            // Must follow the userPreferences null check, because SetDefaultLang reads and writes
            // userPreferences.languageSelected.
            appPluginsInit();

            int screenHeight = Screen.height;
            int screenWidth = Screen.width;
            // Example: 1024x768 gives 1.333 and sets gameModeIs4_3, while 1920x1080 gives 1.778
            // and clears it. The float casts avoid integer division, which would yield 1.
            float screenRatio = (float)screenWidth / (float)screenHeight;

            if (screenRatio >= 1.33f && screenRatio < 1.36f)
            {
                gameModeIs4_3 = true;
            }
            else
            {
                gameModeIs4_3 = false;
            }

            // Started last, so the session, preferences and language are set before the back-end
            // chain begins.
            CheckForMaintenance();
        }

        public void appPluginsInit()
        {
            SetDefaultLang();

            setFacebookInit();
       }

        /// <summary>
        /// When the SDK is not yet initialized, OnGetUUIDCompleteFB is passed as FB.Init's init
        /// callback and logs the registration event. Otherwise only ActivateApp is called.
        /// </summary>
        void setFacebookInit()
        {
            if (!FB.IsInitialized)
            {
                FB.Init(OnGetUUIDCompleteFB, OnHideUnity, null);
            }
            else
            {
                FB.ActivateApp();
            }
        }

        void OnGetUUIDCompleteFB()
        {
            FB.LogAppEvent("fb_mobile_complete_registration");
        }

        void OnHideUnity(bool isGameShown)
        {
        }

        /// <summary>
        /// During onboarding (onboardingTutorial 0), phase N selects tip N+1, so phase 0 gives Tip1
        /// and phase 2 gives Tip3. After onboarding, exactly one finished mission gives Tip3. Every
        /// other case, including a phase of 3 or more, picks a random tip from 3 to TipsCounter -
        /// 1, because the int Random.Range excludes its maximum.
        /// </summary>
        public string GetRandomTip()
        {
            string tip;
            // TipsCounter must be a localized integer; int.Parse throws on anything else.
            int counterTips = int.Parse(ScriptLocalization.Get("Tips/TipsCounter"));
            
            int tipnumber = 4;

            if (userData.onboardingTutorial == 0)
            {
                tipnumber = userData.onboardingTutorialPhase + 1;
            }
            else
            {
                if (userData.missionsFinished == 1)
                {
                    tipnumber = 3;
                }
            }

            if (tipnumber < 4)
            {
                tip = ScriptLocalization.Get("Tips/Tip" + tipnumber);
            }
            else
            {
                tip = ScriptLocalization.Get("Tips/Tip" + UnityEngine.Random.Range(3, counterTips));
            }
            return tip;
        }
        public string GetInitialTip()
        {
            string tip;

            tip = ScriptLocalization.Get("Tips/Tip" + 1);

            return tip;
        }


        /// <summary>
        /// Example: a TipsCounter of 10 gives Tip3 to Tip9, never Tip1 or Tip2.
        /// </summary>
        public string GetRandomTipInitial()
        {
            string tip;
            int counterTips = int.Parse(ScriptLocalization.Get("Tips/TipsCounter"));
            int tipnumber = UnityEngine.Random.Range(3, counterTips);
            
            tip = ScriptLocalization.Get("Tips/Tip" + tipnumber);
            
            return tip;
        }

        /// <summary>
        /// Without a saved language, a Spanish system language selects Spanish and every other one
        /// selects English, and the choice is stored in userPreferences. A saved language is
        /// applied as is.
        /// </summary>
        public void SetDefaultLang()
        {
            if (string.IsNullOrEmpty(userPreferences.languageSelected))
            {
                if (Application.systemLanguage == SystemLanguage.Spanish)
                {
                    LocalizationManager.CurrentLanguage = "Spanish";
                }
                else
                {
                    LocalizationManager.CurrentLanguage = "English";
                }
                userPreferences.languageSelected = LocalizationManager.CurrentLanguage;
            }
            else
            {
                LocalizationManager.CurrentLanguage = userPreferences.languageSelected;
            }
        }

        public void UpdateLanguageCallback()
        {
        }

        // MAINTENANCE -------------------------------------------------------
        public void CheckForMaintenance()
        {
            BackEndManager.Instance.GetMaintenanceInfo(ProcessMaintenanceInfo);
        }

        /// <summary>
        /// The answer is compared as text. "0" goes on to the version check, "1" shows the
        /// servers-off popup, and any other value, including an empty one, shows the no-internet
        /// popup. Neither popup branch continues the chain here.
        /// </summary>
        private void ProcessMaintenanceInfo(string response)
        {
            if (response == "0")
            {
                CheckForUpdate();
            }
            else if (response == "1")
            {
                string errorMessage = ScriptLocalization.Get("Popup/AlertServersOff");
                Singleton <AppLauncher>.instance.popupMainInitErrors.Show(errorMessage, "maintenance", false);
            }
            else
            {
                string errorMessage = ScriptLocalization.Get("Popup/AlertNoInternet");
                Singleton<AppLauncher>.instance.popupMainInitErrors.Show(errorMessage, "internet", false);
            }
        }

        // UPDATE -------------------------------------------------------
        private void CheckForUpdate()
        {
            // The error callback shows the no-internet popup only when it reports no internet.
            // Otherwise nothing is shown and startup does not continue from here.
            BackEndManager.Instance.CheckApiVersion(ProcessUpdateInfo, (nointernet) =>
            {
                if(nointernet)
                {
                    string errorMessage = ScriptLocalization.Get("Popup/AlertNoInternet");
                    Singleton<AppLauncher>.instance.popupMainInitErrors.Show(errorMessage, "internet", false);
                }
            });
        }

        private void ProcessUpdateInfo(string response)
        {
            // TryParse leaves v at 0 for non-numeric text, which falls through to the
            // unexpected-error popup. Only 1 continues to sign-in; 2 and 3 show the optional and
            // mandatory update popups.
            int v = 0;
            int.TryParse(response, out v);
            if (v == 1)
            {
                GetSocialLoginInfo();
            }
            else if (v == 2)
            {
                string errorMessage = ScriptLocalization.Get("Popup/UpdateAlertOptional");
                Singleton<AppLauncher>.instance.popupMainInitErrors.Show(errorMessage, "updateoptional", false);
            }
            else if (v == 3)
            {
                string errorMessage = ScriptLocalization.Get("Popup/UpdateAppAlert");
                Singleton<AppLauncher>.instance.popupMainInitErrors.Show(errorMessage, "updatemandatory", false);
            }
            else
            {
                string errorMessage = ScriptLocalization.Get("Popup/UnexpectedError");
                Singleton<AppLauncher>.instance.popupMainInitErrors.Show(errorMessage, "maintenance", false);
            }
        }

        // SKIP LOGIN
        private bool firstAppStart;

        // GETTING GAME USER -------------------------------------------------------
        public void GetSocialLoginInfo()
        {            
            // A failed platform sign-in still reaches ContinueAfterLogin but skips Login, so
            // psuuid keeps its current value.
            if (Social.localUser.authenticated)
            {
                psuuid = Social.localUser.id;
                Login(() => { ContinueAfterLogin(); });
            }
            else
            {
                Social.localUser.Authenticate((bool success) => {
                    if (success)
                    {
                        psuuid = Social.localUser.id;
                        Login(() => { ContinueAfterLogin(); });
                    }
                    else
                    {
                        ContinueAfterLogin();
                    }
                });
            }
        }

        /// <summary>
        /// Requests the id, name and email fields of the Facebook user. HandleFacebookResult then
        /// continues the login chain.
        /// </summary>
        public void LoadFacebookProfile()
        {
            FB.API("/me?fields=id,name,email", HttpMethod.GET, HandleFacebookResult);
        }

        /// <summary>
        /// Login runs even when the result or its dictionary is null, using whatever identity
        /// values are already held.
        /// </summary>
        private void HandleFacebookResult(IResult result)
        {
            if (result != null)
            {
                var dictionary = result.ResultDictionary;
                if (dictionary != null)
                {
                    if (Facebook.Unity.Utilities.TryGetValue<string>(dictionary, "name", out nickname))
                    {
                    }
                    if (Facebook.Unity.Utilities.TryGetValue<string>(dictionary, "id", out fbUserId))
                    {
                    }
                    if (Facebook.Unity.Utilities.TryGetValue<string>(dictionary, "email", out email))
                    {
                    }
                }
            }

            Login(() => { ContinueAfterLoginFacebook(); });
        }

        /// <summary>
        /// Both the success and the error callback call oncomplete, so startup goes on either way.
        /// Only a response that parses and has Success 1 updates userData's session UUID. A parse
        /// exception is logged and handled like an unsuccessful login.
        /// </summary>
        private void Login(System.Action oncomplete)
        {            
            BackEndManager.Instance.Login(psuuid, gcuuid, fbUserId, (string response) =>
            {
                BackEndManager.SessionData sessionData = null;
                try
                {
                    sessionData = JsonUtility.FromJson<BackEndManager.SessionData>(response);
                }
                catch (Exception)
                {
                    Debug.LogError("error parsing SESSION json");
                }
                if (sessionData != null && sessionData.Success == 1)
                {
                    userData.SetSessionUUID(sessionData.Session_UUID);
                }

                if (oncomplete!=null)
                {
                    oncomplete();
                }     

            }, (error) => {

                if (oncomplete != null)
                {
                    oncomplete();
                }
            });         
        }

        /// <summary>
        /// On first start the chain stops at the Facebook popup. Within this class it resumes
        /// through ContinueWithoutFacebook, or through LoadFacebookProfile, whose result handler
        /// logs in and then calls ContinueAfterLoginFacebook.
        /// </summary>
        private void ContinueAfterLogin()
        {
            if (firstAppStart)
            {
                Singleton<AppLauncher>.instance.facebookPopup.show();
            }
            else
            {
                GetUUID(ContinueLoadingAfterGettingUser);
            }
        }

        private void ContinueAfterLoginFacebook()
        {
            GetUUID(ContinueLoadingAfterGettingUser);
        }

        public void ContinueWithoutFacebook()
        {
            GetUUID(ContinueLoadingAfterGettingUser);
        }

        private void GetUUID(System.Action oncomplete)
        {
            onCompleteGettingUser = oncomplete;

            // On success the retry counter resets, the session is saved to disk only if its UUID
            // changed, and the user is fetched. Any failure goes to the shared retry check.
            BackEndManager.Instance.GetNewUUIDIfNotInPersistent(userData.sessionUUID, psuuid, gcuuid, fbUserId, fbAcessToken, email, nickname, (success) =>
            {
                if (success == true)
                {
                    numIntents = 0;
                    if (_session.Session_UUID != BackEndManager.Instance.GetSessionUUID())
                    {
                        _session.Session_UUID = BackEndManager.Instance.GetSessionUUID();
                        string sessionJson = JsonUtility.ToJson(_session);
                        welvalin.core.Core.instance.saveLoad.Save(sessionJson, GameConstants.SaveUserSession);
                    }
                    BackEndManager.Instance.GetUser(OnGetUserComplete, OnErrorNoInternet);
                }
                else
                {
                    CheckNumRetriesUUID(onCompleteGettingUser);
                }
            });
        }

        private void OnErrorNoInternet(bool nointernet)
        {
            CheckNumRetriesUUID(onCompleteGettingUser);
        }

        /// <summary>
        /// Only a user that parses and has success 1 replaces userData and runs the stored
        /// continuation. A parse error, a null result or any other success value counts as a failed
        /// attempt.
        /// </summary>
        private void OnGetUserComplete(string response)
        {
            UserDataPersistence fetchedUser = null;
            try
            {
                fetchedUser = JsonUtility.FromJson<UserDataPersistence>(response);

            }
            catch (Exception)
            {
                Debug.LogError("error parsing USER json");
            }

            if (fetchedUser != null)
            {
                if (fetchedUser.success == 1)
                {
                    userData  = fetchedUser;
                    numIntents = 0;
                    if(onCompleteGettingUser!= null)
                    {
                        onCompleteGettingUser();
                    }
                }
                else
                {
                    CheckNumRetriesUUID(onCompleteGettingUser);
                }
            }
            else
            {
                CheckNumRetriesUUID(onCompleteGettingUser);
            }
        }

        /// <summary>
        /// Called after any failed UUID or user step with the continuation to resume. The count is
        /// not reset here, only by a later success.
        /// </summary>
        private void CheckNumRetriesUUID(System.Action oncomplete)
        {
            numIntents++;
            if (numIntents >= maxIntents)
            {
                Debug.LogError("max intents EXCEDDED SO NO MORE CHECKS, WE ARE STUCK HERE");
                MPAnalytics.sendEvent("CheckNumRetries", new Dictionary<string, object>() { { "CheckNumRetries", "exceeded" } });
                string errorMessage = ScriptLocalization.Get("Popup/AlertNoInternet");
                Singleton<AppLauncher>.instance.popupMainInitErrors.Show(errorMessage, "internet", false);
            }
            else
            {
                // Clearing the stored session UUID means the retried GetUUID sends an empty one to
                // the back end.
                userData.SetSessionUUID(string.Empty);
                GetUUID(oncomplete);
            }
        }

        private void ContinueLoadingAfterGettingUser()
        {
            // Card loading counts its failures from 0 in the shared counter.
            numIntents = 0;
            cardsDDBB.Init(LoadGameAfterLoadingCards, ErrorLoadingDDBB);
        }

        // LOAD CARD DDBB -------------------------------------------------------
        void ErrorLoadingDDBB()
        {
            // Uses the same limit as CheckNumRetriesUUID: each failure retries cardsDDBB.Init with
            // the same callbacks until the count reaches maxIntents.
            numIntents++;
            if (numIntents >= maxIntents)
            {
                Debug.LogError("max intents EXCEDDED SO NO MORE CHECKS, WE ARE STUCK HERE");
                MPAnalytics.sendEvent("CheckNumRetries", new Dictionary<string, object>() { { "CheckNumRetries", "exceeded" } });
                string errorMessage = ScriptLocalization.Get("Popup/AlertNoInternet");
                Singleton<AppLauncher>.instance.popupMainInitErrors.Show(errorMessage, "internet", false);
            }
            else
            {
                cardsDDBB.Init(LoadGameAfterLoadingCards, ErrorLoadingDDBB);
            }
        }

        private void LoadGameAfterLoadingCards()
        {
            if (onInitAllDataComplete != null)
            {
                onInitAllDataComplete();
            }
        }

        // CHANGE OPTIONS -------------------------------------------------------
        public void changeMusicStatus(bool status)
        {
            // Turning music off stops all audio through SoundsGamePool. Turning it on starts the
            // menu music with 0.5 as its argument.
            userPreferences.MusicActivated = status;

            welvalin.core.Core.instance.sound.musicActive = userPreferences.MusicActivated;

            if (!status)
            {
                Singleton<SoundsGamePool>.instance.StopAllAudio();

            }
            else
            {
                Singleton<SoundsGamePool>.instance.PlayMenuMusic(0.5f);
            }
        }

        public void changeFXStatus(bool status)
        {
            // Turning effects off also stops all audio; turning them on starts nothing.
            userPreferences.FXEffectsActivated = status;
            welvalin.core.Core.instance.sound.soundsActive = userPreferences.FXEffectsActivated;
            if (!status)
            {
                Singleton<SoundsGamePool>.instance.StopAllAudio();
            }
        }


        // ACHIEVEMENTS
        #region Achievements
        public void LoadAchievements()
        {
            // Does nothing unless the platform user is authenticated. Each array keeps its
            // previous contents when its callback receives null.
            if (Social.localUser.authenticated)
            {
                Debug.Log("load achivements");
                // Load achievements from Google Play Services
                Social.LoadAchievementDescriptions(OnLoadAchievementsDescriptions);
                Social.LoadAchievements(OnLoadAchievements);
            }
        }

        void OnLoadAchievementsDescriptions(IAchievementDescription[] _descriptions)
        {
            if (_descriptions != null)
            {
                // Assign our new array of achievements to the default social achievements array
                this.achievements = _descriptions;
            }
        }

        void OnLoadAchievements(IAchievement[] _achievements)
        {
            if (_achievements != null)
            {
                // Assign our new array of achievements to the default social achievements array
                this.achievementsCompleted = _achievements;
            }
        }
        #endregion

        public void setGameMode(E_GameMode mode, bool fakeOnline = false)
        {
            gameModeSelected = mode;
            // Reset on every call, so the flag reflects only the latest call's fakeOnline
            // argument.
            fakeOnlineGame = false;

            if (fakeOnline)
            {
                fakeOnlineGame = true;
            }
        }

        public E_GameMode getGameModeSelected()
        {
            return gameModeSelected;
        }

        public bool getFakeOnlineGame()
        {
            return fakeOnlineGame;
        }

        /// <summary>
        /// Player fields start from userData. Tutorial modes then overwrite both sides from
        /// localized keys ending in the tutorial number, so TUTORIAL_4 reads
        /// NewTutorial1/TutorialRivalName_4; int.Parse throws if a numeric entry is not an integer.
        /// A real single-player game gets a generated rival name such as U-4821-RX with zero
        /// trophies and rewards. Other modes leave the rival fields as they were.
        /// </summary>
        public void setPlayersData()
        {
            string tutorialMsgID = string.Empty;

            playerName = userData.nickname;
            playerTrophies = userData.trophies;
            playerGold = userData.gold;
            
            if (gameModeSelected == E_GameMode.TUTORIAL_1 || gameModeSelected == E_GameMode.TUTORIAL_2 || gameModeSelected == E_GameMode.TUTORIAL_3 || gameModeSelected == E_GameMode.TUTORIAL_4)
            {

                switch (gameModeSelected)
                {
                    case E_GameMode.TUTORIAL_1:
                        tutorialMsgID = "1";
                        break;
                    case E_GameMode.TUTORIAL_2:
                        tutorialMsgID = "2";
                        break;
                    case E_GameMode.TUTORIAL_3:
                        tutorialMsgID = "3";
                        break;
                    case E_GameMode.TUTORIAL_4:
                        tutorialMsgID = "4";
                        break;
                }

                playerName = ScriptLocalization.Get("NewTutorial1/TutorialUserName_" + tutorialMsgID);
                playerCardsFaction = E_CardFaction.THUNDERGUARD;
                rivalName = ScriptLocalization.Get("NewTutorial1/TutorialRivalName_" + tutorialMsgID); 
                rivalCardsFaction = E_CardFaction.REBELLEGION;
                rivalTrophies = int.Parse(ScriptLocalization.Get("NewTutorial1/TutorialRivalHonor_" + tutorialMsgID));
                rivalRank = 1;
                rivalAvatarCard = ScriptLocalization.Get("NewTutorial1/TutorialRivalAvatarCard_" + tutorialMsgID);
                playerTrophies = int.Parse(ScriptLocalization.Get("NewTutorial1/TutorialUserHonor_" + tutorialMsgID));
                playerGold = int.Parse(ScriptLocalization.Get("NewTutorial1/TutorialUserGold_" + tutorialMsgID));
                increaseTrophiesWin = int.Parse(ScriptLocalization.Get("NewTutorial1/TutorialUserWinHonor_" + tutorialMsgID));
                decreaseTrophiesLoose = 0;
                GoldWinning = int.Parse(ScriptLocalization.Get("NewTutorial1/TutorialUserWinGold_" + tutorialMsgID));
            }
            else
            {
                if ((gameModeSelected == E_GameMode.SINGLEPLAYER) && !fakeOnlineGame)
                {
                    // The int Random.Range excludes its maximum, so the number runs from 1000 to
                    // 9998.
                    rivalName = "U-" + UnityEngine.Random.Range(1000, 9999).ToString() + "-RX";
                    rivalTrophies = 0;
                    rivalRank = 1;
                    rivalAvatarCard = cardsDDBB.cardsDDBB[UnityEngine.Random.Range(0, cardsDDBB.cardsDDBB.Count - 1)].Id;
                    increaseTrophiesWin = 0;
                    decreaseTrophiesLoose = 0;
                    GoldWinning = 0;
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first mission whose Id matches, or null when none does.
        /// </summary>
        public global::obsaren.API.MissionDataServer GetMission(int id)
        {
            List<MissionDataServer> missions = userData.missions;
            for(int i = 0; i < missions.Count; i ++)
            {
                if(missions[i].Id == id)
                {
                    return missions[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Escape is the Android back key. Instead of quitting, the current activity is moved to
        /// the background through the Android Java bridge.
        /// </summary>
        void Update()
        {
            
            // Check if Back was pressed this frame
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer");
                UnityEngine.AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

                activity.Call<bool>("moveTaskToBack", true);
            }
        }
   
    }
}
