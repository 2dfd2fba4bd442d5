/*
 * Exercises the main menu and the screens it opens by running the whole game through TestGame
 * against a test server whose state the tests edit directly, sending taps by screen and handler
 * name, advancing frames, and polling conditions with Until. Most tests change the server's first
 * user, save the server, dispose the running game and start another on the same data directory, so
 * local saves such as the last rank or read news carry over while the server decides what the menu
 * shows. Effects that leave no state are checked through console output captured by Log. Tests
 * that change process-wide settings put them back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using GameServer;
using Host;
using obsaren.API;
using obsaren.game;
using UnityEngine;
using UnityEngine.UI;
using welvalin.core;
using welvalin.util;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 2 and 12 to 20: the menu and the screens it opens.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Lets a test read a screen's member by its name as a string, through GameHost.GetField,
        /// instead of through the type.
        /// </summary>
        static T Field<T>(object target, string name)
        {
            return GameHost.GetField<T>(target, name);
        }

        static Button ButtonOf(MenuScreen menu, string handler)
        {
            // Transform.Find returns null when no direct child has that name, so a misspelt name
            // ends in a null reference rather than a failed assertion.
            return menu.transform.Find(handler).GetComponent<Button>();
        }

        // The game's log while the action runs.
        static string Log(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            // From here, everything the game writes to Console goes into log; the finally puts the
            // old writer back even if action throws, so a failed assertion inside doesn't swallow
            // the output of later tests.
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(console); }
            // Read only after the old writer is back, so the text holds exactly what action wrote.
            return log.ToString();
        }

        // A first launch, then a later one of the same install after the user was changed on the
        // server; it stops at the missions screen the launch opens.
        static TestGame Launch(Action<UserRecord> change)
        {
            TestGame first = new TestGame();
            // The first launch signs in, so the server has a user and the data directory holds
            // that install's saves before change runs.
            first.SignInToMenu();
            return Relaunch(first, change);
        }

        static TestGame Relaunch(TestGame last, Action<UserRecord> change)
        {
            // change always receives Users[0]; a test whose player sits at another index closes
            // over the record it wants and ignores this argument.
            change(last.Host.Server.State.Users[0]);
            // The change is saved before the old game is disposed, and the new game is built on
            // the same DataDir, which carries the install's saved state to the next launch.
            last.Host.Server.Save();
            // last is disposed here, so callers must switch to the returned game; that is why
            // relaunching tests keep game in a plain variable with try/finally, since a using
            // variable can't be reassigned.
            last.Dispose();
            TestGame game = new TestGame(last.DataDir);
            // && short-circuits, so Screen<MissionsScreen>() is only asked for once Core and its
            // screen list exist.
            game.Until(() => Core.instance != null && Core.instance.screens != null && game.Screen<MissionsScreen>().isOpen);
            return game;
        }

        // Closes the missions screen as its back button does; the menu opens under it.
        static MenuScreen ToMenu(TestGame game)
        {
            game.Host.Tap("MissionsScreen", "BtnBack");
            game.Until(() => game.Screen<MenuScreen>().isOpen);
            // Half a second more of frames runs after the open flag is set and before anything on
            // the menu is read.
            game.Host.RunFrames(0.5f);
            return game.Screen<MenuScreen>();
        }

        [Fact]
        public void MenuShowsTheUserOfTheServer()
        {
            using (TestGame game = Launch(u =>
            {
                // Four finished missions, as in the other tests, puts the user past onboarding
                // (see the locked-buttons test), so no forced modal covers the menu.
                u.Gold = 321; u.Dust = 45; u.Trophies = 130; u.MissionsFinished = 4;
                u.Packs.Add(new PackRecord { Id = 901, PackType = 1 });
                u.Packs.Add(new PackRecord { Id = 902, PackType = 2 });
            }))
            {
                MenuScreen menu = ToMenu(game);
                game.Host.RunFrames(2f);
                UserRecord user = game.Host.Server.State.Users[0];
                // The nickname is shown upper-cased, so the expected value is built from the
                // server's record rather than written out.
                Assert.Equal(user.Nickname.ToUpper(), menu.username.text);
                Assert.Equal("130", menu.ELOCounter.text);
                Assert.Equal("45", menu.DustCounter.text);
                Assert.Equal("321", menu.GoldCounter.text);
                // 130 trophies falls in rank 2, whose bar runs to 250: maxValue is the rank's
                // upper bound and value is the trophy count itself.
                Assert.Equal("Rank 2", menu.RankUserName.text);
                Assert.Equal(250, Field<Slider>(menu, "SliderRank").maxValue);
                Assert.Equal(130, Field<Slider>(menu, "SliderRank").value);
                Assert.True(menu.PackNumberFrame.activeSelf);
                // Two pack records on the server give a badge count of "2".
                Assert.Equal("2", menu.PacksNumber.text);
                // Five news, none read yet.
                Assert.Equal("5", Field<Text>(menu, "numOfPendingNews").text);
            }
        }

        // One automatic modal per menu visit, in order: forced nickname, rank change, rate prompt.
        [Fact]
        public void MenuModalsOpenOneAtATimeInTheirOrder()
        {
            // Three missions: the forced-nickname popup is due, and it has to win over the rank
            // modal even though 130 trophies is already rank 2.
            TestGame game = Launch(u => { u.MissionsFinished = 3; u.Trophies = 130; });
            try
            {
                MenuScreen menu = ToMenu(game);
                ModalUpdateRank rankModal = Field<ModalUpdateRank>(menu, "UpdateRank");
                Assert.True(game.Screen<LoginForcedPopupScreen>().isOpen);
                Assert.False(rankModal.gameObject.activeSelf);

                // Past the nickname: the new rank shows once, and is remembered.
                game = Relaunch(game, u => u.MissionsFinished = 4);
                menu = ToMenu(game);
                rankModal = Field<ModalUpdateRank>(menu, "UpdateRank");
                Assert.False(game.Screen<LoginForcedPopupScreen>().isOpen);
                Assert.True(rankModal.gameObject.activeSelf);
                // The rank shown is stored locally as "Rank_2"; the next launch keeps it because
                // Relaunch reuses the data directory.
                Assert.Equal("Rank_2", Singleton<UserDataController>.instance.appInternalConfig.lastRank);

                // Same rank, 5 missions: the rate prompt, once.
                game = Relaunch(game, u => u.MissionsFinished = 5);
                // menu is reassigned inside the lambda, so the assertion after it reads the menu
                // of this launch; the rate prompt is seen only through its log line.
                string log = Log(() => menu = ToMenu(game));
                // The rank is still the one stored as lastRank, so the rank modal stays shut and
                // the rate prompt gets the visit.
                Assert.False(Field<ModalUpdateRank>(menu, "UpdateRank").gameObject.activeSelf);
                Assert.Contains("[RateUs] show", log);
                // A relaunch with no change: any memory that stops the second prompt must come
                // from the saved local state.
                game = Relaunch(game, u => { });
                log = Log(() => ToMenu(game));
                Assert.DoesNotContain("[RateUs] show", log);
            }
            finally
            {
                game.Dispose();
            }
        }

        [Fact]
        public void MenuButtonsStayLockedUntilOnboardingEnds()
        {
            // A fresh user with no missions finished, so onboarding is at its start.
            TestGame game = new TestGame();
            try
            {
                game.SignInToMenu();
                MenuScreen menu = ToMenu(game);
                foreach (string name in new[] { "BtnStore", "BtnNews", "BtnFriends", "BtnRanking", "BtnUserBackground", "BtnCards", "BtnMissions", "BtnAddFriends", "BtnOnline", "BtnColeccion" })
                    Assert.False(ButtonOf(menu, name).interactable, name);
                // Only the start-versus-AI button is usable at this stage.
                Assert.True(ButtonOf(menu, "BtnStartIA").interactable);
                game.Host.Tap("MenuScreen", "BtnStore");
                // The tap on a non-interactable button opens nothing.
                Assert.False(game.Screen<StoreScreen>().isOpen);
                // The locked collection says why.
                game.Host.Tap("MenuScreen", "BtnColleccionBloqueado");
                Assert.True(game.Screen<AlertScreen>().isOpen);

                // Two missions and the store not yet visited: only the store, with the hand on it.
                game = Relaunch(game, u => u.MissionsFinished = 2);
                menu = ToMenu(game);
                Assert.True(ButtonOf(menu, "BtnStore").interactable);
                Assert.False(ButtonOf(menu, "BtnStartIA").interactable);
                // The overlay message is read from the MenuOverlayManager singleton, not from the
                // menu.
                Assert.True(Field<OverlayMessage>(MenuOverlayManager.Instance, "TopCharacterMessage").gameObject.activeSelf);

                // Onboarding over: all open.
                game = Relaunch(game, u => u.MissionsFinished = 4);
                menu = ToMenu(game);
                // This final list checks nine buttons, leaving out BtnMissions and BtnAddFriends,
                // which the first list included.
                foreach (string name in new[] { "BtnStore", "BtnNews", "BtnFriends", "BtnRanking", "BtnUserBackground", "BtnCards", "BtnOnline", "BtnColeccion", "BtnStartIA" })
                    Assert.True(ButtonOf(menu, name).interactable, name);
            }
            finally
            {
                game.Dispose();
            }
        }

        [Fact]
        public void ReferralFromTheConversionFileIsSentOnceAndTheInviterIsToldTheFriendsName()
        {
            TestGame game = new TestGame();
            try
            {
                // The inviter exists on the server before sign-in, so the referral read at launch
                // can be matched to it by Static_UUID.
                UserRecord inviter = new UserRecord { Id = 90, Static_UUID = "inviter-uuid", Nickname = "Inviter" };
                game.Host.Server.State.Users.Add(inviter);
                string file = Path.Combine(game.DataDir, "AFConversionData.txt");
                // The conversion file is written into the data directory before the game signs in;
                // af_sub1 carries the inviter's Static_UUID, the same value the share test finds
                // in the invite link.
                File.WriteAllText(file, "{\"af_status\":\"Non-organic\",\n\"af_sub1\":\"inviter-uuid\"}");
                game.SignInToMenu();
                ToMenu(game);
                game.Until(() => inviter.LastReferedNickname != "");
                // The inviter was added first, so the newly signed-in player is Users[1].
                Assert.Equal(game.Host.Server.State.Users[1].Nickname, inviter.LastReferedNickname);
                Assert.Equal("inviter-uuid", game.Host.Server.State.Users[1].Referer);
                // After use the file is gone and loadConversionDone is 1, which is what keeps the
                // referral from being sent a second time.
                Assert.False(File.Exists(file));
                Assert.Equal(1, Singleton<UserDataController>.instance.appInternalConfig.loadConversionDone);

                // The invitee's own next launch, with a friend of its own signed up through its link.
                UserRecord invitee = game.Host.Server.State.Users[1];
                // Relaunch hands its lambda Users[0], here the inviter, so the lambda sets the
                // invitee's record directly instead.
                game = Relaunch(game, u => invitee.LastReferedNickname = "Friend");
                MenuScreen menu = ToMenu(game);
                // The menu's player name ends with the referred friend's nickname, upper-cased.
                Assert.EndsWith("FRIEND", menu.PlayerName.GetComponent<Text>().text);
            }
            finally
            {
                game.Dispose();
            }
        }

        [Fact]
        public void RankingListsTheTopPlayersAndRanksShowTheTiers()
        {
            using (TestGame game = Launch(u => { u.MissionsFinished = 4; u.Trophies = 300; }))
            {
                // Added to the server after launch, so it takes part only in requests the running
                // game makes from now on.
                game.Host.Server.State.Users.Add(new UserRecord { Id = 91, Static_UUID = "top", Nickname = "Top", Trophies = 950 });
                ToMenu(game);
                game.Host.Tap("MenuScreen", "BtnRanking");
                List<UsersListItem> rows = Field<List<UsersListItem>>(game.Screen<FriendsScreen>(), "userItemsList");
                game.Until(() => rows.Count == 2);
                Assert.Equal(new[] { "Top", game.Host.Server.State.Users[0].Nickname }, new[] { rows[0].userName.text, rows[1].userName.text });
                // Ordered by trophies, 950 before 300, and numbered from 1.
                Assert.Equal(new[] { "1", "2" }, new[] { rows[0].posString, rows[1].posString });
                Assert.Equal("950", rows[0].userElo.text);
                game.Host.Tap("FriendsScreen", "BtnBack");

                game.Host.Tap("MenuScreen", "BtnRankModule");
                RanksScreen ranks = game.Screen<RanksScreen>();
                List<RankListItem> tiers = Field<List<RankListItem>>(ranks, "RankListSidebar");
                // All six tiers are built before they are read.
                game.Until(() => tiers.Count == 6);
                // Built from the highest tier down; the user's tier is rank 3 (250 trophies).
                Assert.Equal("1500", Field<Text>(tiers[0], "HonorCounter").text);
                Assert.Equal("20", Field<Text>(tiers[3], "GoldVictoryTxt").text);
                // 300 trophies is past rank 3's 250, which fits the first test, where 130 fell in
                // rank 2 with a bar ending at 250.
                Assert.Equal(3, Field<int>(ranks, "activeRank"));
            }
        }

        // With the host's sign-in setting: two friends play, each profile opens in turn; the options show both links.
        [Fact]
        public void FriendsComeFromFacebookAndShowTheirProfiles()
        {
            // Both variables are set before Launch, so the game started inside the using sees
            // them; GAME_SIGNED_IN is the id the player's account gets linked to, and
            // FACEBOOK_FRIENDS pairs ids with display names.
            Environment.SetEnvironmentVariable("GAME_SIGNED_IN", "fb-me");
            Environment.SetEnvironmentVariable("FACEBOOK_FRIENDS", "fb-ana=Ana Smith,fb-bob=Bob Jones");
            try
            {
                using (TestGame game = Launch(u => u.MissionsFinished = 4))
                {
                    // The friends' Fbui values match the ids in FACEBOOK_FRIENDS, which is how the
                    // server rows are found.
                    UserRecord ana = new UserRecord { Id = 92, Static_UUID = "ana", Nickname = "Ana", Trophies = 200, Fbui = "fb-ana", MissionsFinished = 7 };
                    ana.CardsPlayed["MER_Wolf"] = 3;
                    // Two different card ids give the "2/50" collection stat below, whatever their
                    // quantities; CardsPlayed makes MER_Wolf the top card.
                    ana.Collection.Add(new CardEntry { Id = "MER_Wolf", Quantity = 3 });
                    ana.Collection.Add(new CardEntry { Id = "THU_Lancer", Quantity = 1 });
                    game.Host.Server.State.Users.Add(ana);
                    game.Host.Server.State.Users.Add(new UserRecord { Id = 93, Static_UUID = "bob", Nickname = "Bob", Fbui = "fb-bob", MissionsFinished = 5 });
                    ToMenu(game);
                    // Not signed in to Facebook yet: the link panel.
                    game.Host.Tap("MenuScreen", "BtnFriends");
                    FriendsScreen friends = game.Screen<FriendsScreen>();
                    // Full opacity means the link panel is showing.
                    Assert.Equal(1f, Field<GameObject>(friends, "LinkFbAccount").GetComponent<CanvasGroup>().alpha);

                    game.Host.Tap("FriendsScreen", "BtnFacebookLogin");
                    List<UsersListItem> rows = Field<List<UsersListItem>>(friends, "userItemsList");
                    game.Until(() => rows.Count == 2);
                    // Logging in from the friends screen links the player's server record to the
                    // GAME_SIGNED_IN id.
                    Assert.Equal("fb-me", game.Host.Server.State.Users[0].Fbui);
                    Assert.Equal(new[] { "Ana", "Bob" }, new[] { rows[0].userName.text, rows[1].userName.text });
                    // Bob's record sets no trophies, so his elo reads 0.
                    Assert.Equal(new[] { 200, 0 }, new[] { rows[0].CurrentElo, rows[1].CurrentElo });

                    // The first friend's profile opens beside the list; a tap on a row opens its own
                    // (item 0 is the screen's own blank row).
                    ProfileUser profile = Field<GameObject>(friends, "prefabUserProfile").GetComponent<ProfileUser>();
                    game.Until(() => Field<Text>(profile, "MissionsFinished").text == "7");
                    Assert.Equal("Rank 2", Field<Text>(profile, "UserCurrentRankText").text);
                    // Different cards owned, over the catalogue's.
                    Assert.Equal("2/50", Field<Text>(profile, "CollectionStat").text);
                    Assert.Equal("MER_Wolf", Field<List<TopCardsMini>>(profile, "topCardShownPrefabList")[0].cardShownID);
                    game.Host.RunFrames(1f); // the list takes taps again once the profile has popped in
                    // Row "2" is Bob, whose 5 finished missions show; row "1" brings back Ana's 7.
                    game.Host.Tap("UsersListItem", "OnPointerUp", "2");
                    game.Until(() => Field<Text>(profile, "MissionsFinished").text == "5");
                    game.Host.RunFrames(1f);
                    game.Host.Tap("UsersListItem", "OnPointerUp", "1");
                    game.Until(() => Field<Text>(profile, "MissionsFinished").text == "7");

                    game.Host.Tap("FriendsScreen", "BtnBack");
                    game.Host.Tap("MenuScreen", "BtnUserBackground");
                    UserOptionsScreen options = game.Screen<UserOptionsScreen>();
                    Func<string, string> label = name => Field<GameObject>(options, name).GetComponentInChildren<Text>().text;
                    Assert.Equal(Field<string>(options, "labelConnected"), label("facebookBtnGO"));
                    Assert.Equal(Field<string>(options, "labelConnected"), label("playservicesBtnGO"));
                }
            }
            finally
            {
                // Runs after the using has disposed the game, and also when an assertion throws,
                // so no later test starts with these ids set.
                Environment.SetEnvironmentVariable("GAME_SIGNED_IN", null);
                Environment.SetEnvironmentVariable("FACEBOOK_FRIENDS", null);
                FB.SetLoggedInForTest(null, null);
                Social.SetSignedInForTest(null);
            }
        }

        [Fact]
        public void ShareSendsTheInviteLinkOfTheUser()
        {
            using (TestGame game = Launch(u => u.MissionsFinished = 4))
            {
                ToMenu(game);
                game.Host.Tap("MenuScreen", "BtnAddFriends");
                ShareModalVIew share = game.Screen<ShareModalVIew>();
                Assert.True(share.isOpen);
                // Not signed in: the Facebook invite button is off, and the tap on its handler
                // leaves no share line in the log.
                Assert.False(Field<GameObject>(share, "BtnShareFacebookInv").GetComponent<Button>().interactable);
                Assert.DoesNotContain("[Facebook] ShareLink", Log(() => game.Host.Tap("ShareModalVIew", "BtnShareFacebookInvite")));
                string log = Log(() =>
                {
                    game.Host.Tap("ShareModalVIew", "BtnShareMain");
                    game.Host.RunFrames(0.2f);
                });
                Assert.Contains("putExtra(EXTRA_TEXT, ", log);
                // The shared link carries the user's Static_UUID as af_sub1, the key the referral
                // test reads back from the conversion file.
                Assert.Contains("af_sub1=" + game.Host.Server.State.Users[0].Static_UUID + ")", log);
                Assert.Contains("currentActivity.startActivity(", log);
                // The thanks panel, then the modal closes by itself.
                game.Until(() => !share.isOpen, 10f);

                // Signed in to Facebook, the Facebook share takes the same link.
                FB.SetLoggedInForTest("fb-me", "token");
                try
                {
                    game.Host.Tap("MenuScreen", "BtnAddFriends");
                    log = Log(() => game.Host.Tap("ShareModalVIew", "BtnShareFacebookInvite"));
                    // The same link goes through the Facebook share.
                    Assert.Contains("[Facebook] ShareLink cancelled: https://go.onelink.me/", log);
                }
                finally
                {
                    FB.SetLoggedInForTest(null, null);
                }
            }
        }

        [Fact]
        public void OptionsTurnMusicOffChangeNameAndLanguage()
        {
            using (TestGame game = Launch(u => u.MissionsFinished = 4))
            {
                try
                {
                    MenuScreen menu = ToMenu(game);
                    // Music has to be playing first, or the toggle's effect couldn't be seen.
                    game.Until(() => Core.instance.sound.GetMusicPlaying() != null);
                    game.Host.Tap("MenuScreen", "BtnUserBackground");
                    game.Host.Tap("UserOptionsScreen", "BtnMusicaToggle");
                    Assert.Null(Core.instance.sound.GetMusicPlaying());
                    // Choice "1" of the language control selects Spanish.
                    game.Host.Tap("UserOptionsScreen", "BtnIdioma", "1");
                    Assert.Equal("Spanish", I2.Loc.LocalizationManager.CurrentLanguage);
                    game.Host.Tap("UserOptionsScreen", "BtnChangeName", "ZED");
                    game.Until(() => game.Host.Server.State.Users[0].Nickname == "ZED");
                    // The chosen name is already upper-case, so it reads the same on the menu.
                    Assert.Equal("ZED", menu.username.text);
                    game.Host.Tap("UserOptionsScreen", "BtnBack");
                    Assert.False(game.Screen<UserOptionsScreen>().isOpen);
                    // Loaded back from the save system, so this checks what was written when the
                    // options closed, not the in-memory values.
                    UserPreferences saved = Core.instance.saveLoad.Load<UserPreferences>(GameConstants.SaveUserPreferences);
                    Assert.False(saved.MusicActivated);
                    // Sound effects were never touched and stay on.
                    Assert.True(saved.FXEffectsActivated);
                    Assert.Equal("Spanish", saved.languageSelected);
                    game.Host.RunFrames(1f);
                    // A further second of frames must not restart the music.
                    Assert.Null(Core.instance.sound.GetMusicPlaying());
                }
                finally
                {
                    // The current language is global; it is set back to English so later tests
                    // don't run in Spanish.
                    I2.Loc.LocalizationManager.CurrentLanguage = "English";
                }
            }
        }

        [Fact]
        public void OptionsLinkAndUnlinkFacebookAndPlayGames()
        {
            using (TestGame game = Launch(u => u.MissionsFinished = 4))
            {
                try
                {
                    ToMenu(game);
                    game.Host.Tap("MenuScreen", "BtnUserBackground");
                    UserRecord user = game.Host.Server.State.Users[0];
                    FB.SetLoggedInForTest("fb-me", "token");
                    FB.LogOut();
                    // The first tap links the account, the second unlinks it and clears Fbui.
                    game.Host.Tap("UserOptionsScreen", "BtnFacebook");
                    game.Until(() => user.Fbui == "fb-me");
                    game.Host.Tap("UserOptionsScreen", "BtnFacebook");
                    game.Until(() => user.Fbui == "");
                    Assert.False(FB.IsLoggedIn);

                    Social.SetSignedInForTest("gp-me");
                    game.Host.Tap("UserOptionsScreen", "BtnPlayServices");
                    // The first Play Services tap leaves the local user unauthenticated; only the
                    // second links the account and sets Psuuid.
                    Assert.False(Social.localUser.authenticated);
                    game.Host.Tap("UserOptionsScreen", "BtnPlayServices");
                    game.Until(() => user.Psuuid == "gp-me");
                    string log = Log(() =>
                    {
                        game.Host.Tap("UserOptionsScreen", "BtnShowLeaderboard");
                        game.Host.Tap("UserOptionsScreen", "BtnShowAchievements");
                        game.Host.Tap("UserOptionsScreen", "BtnForum");
                    });
                    // These three actions leave only log lines, so the log is the check.
                    Assert.Contains("[Social] ShowLeaderboardUI", log);
                    Assert.Contains("[Social] ShowAchievementsUI", log);
                    Assert.Contains("OpenURL: https://forums.", log);
                }
                finally
                {
                    FB.SetLoggedInForTest(null, null);
                    Social.SetSignedInForTest(null);
                }
            }
        }

        [Fact]
        public void NewsListsTheLatestAndRemembersWhatWasRead()
        {
            using (TestGame game = Launch(u => u.MissionsFinished = 4))
            {
                // New news: the button waits for their texts to be imported and the badge to show.
                Button newsButton = ButtonOf(ToMenu(game), "BtnNews");
                // Off while there are unread news, until their texts are imported and the badge
                // shows; the wait allows up to twenty seconds.
                Assert.False(newsButton.interactable);
                game.Until(() => newsButton.interactable, 20f);
                game.Host.Tap("MenuScreen", "BtnNews");
                NewsScreen news = game.Screen<NewsScreen>();
                List<NewsItemMini> items = Field<List<NewsItemMini>>(news, "NewsItemsList");
                game.Until(() => items.Count == 5);
                // The newest opens first, one page per part.
                Assert.Equal(2, Field<List<NewsItem>>(news, "newsContentList").Count);
                Assert.Equal(I2.Loc.ScriptLocalization.Get("News/News_Title_5").ToUpper(), Field<Text>(news, "HexoTitle").text);
                AppInternalConfig config = Singleton<UserDataController>.instance.appInternalConfig;
                Assert.Equal(5, config.lastReadID);
                // Every item counts as read at once, stored newest first, and lastReadID is the
                // highest id.
                Assert.Equal(new[] { 5, 4, 3, 2, 1 }, config.UserReadNews.ConvertAll(n => n.ID).ToArray());
                game.Host.Tap("NewsScreen", "BtnBack");
                // Read back from the save after the screen closes, so the read state survives the
                // next launch.
                Assert.Equal(5, Core.instance.saveLoad.Load<AppInternalConfig>(GameConstants.SaveAppInternalConfig).lastReadID);
            }
        }

        [Fact]
        public void ForcedNicknameRefusesAnEmptyNameThenGoesOnline()
        {
            using (TestGame game = Launch(u => u.MissionsFinished = 3))
            {
                ToMenu(game);
                LoginForcedPopupScreen popup = game.Screen<LoginForcedPopupScreen>();
                Assert.True(popup.isOpen);
                // An empty name gets an alert and keeps the continue button off.
                game.Host.Tap("LoginForcedPopupScreen", "BtnChangeName", "");
                Assert.True(game.Screen<AlertScreen>().isOpen);
                Assert.False(Field<Button>(popup, "ButtonContinue").interactable);
                game.Host.Tap("LoginForcedPopupScreen", "BtnAccept");
                // Accept does nothing while no valid name is set.
                Assert.True(popup.isOpen);
                game.Host.Tap("AlertScreen", "BtnAccept");

                game.Host.Tap("LoginForcedPopupScreen", "BtnChangeName", "HERO77");
                game.Until(() => game.Host.Server.State.Users[0].Nickname == "HERO77");
                game.Host.Tap("LoginForcedPopupScreen", "BtnAccept");
                Assert.False(popup.isOpen);
                // With the name accepted, the popup closes and the online screen opens.
                Assert.True(game.Screen<OnlineScreen>().isOpen);
            }
        }

        [Fact]
        public void BugReportsOpenAMailWithTheUserId()
        {
            using (TestGame game = Launch(u => u.MissionsFinished = 4))
            {
                ToMenu(game);
                string id = game.Host.Server.State.Users[0].Id.ToString();
                string log = Log(() => game.Host.Tap("MenuScreen", "SendBugAction"));
                Assert.Contains("OpenURL: mailto:bugs@game-studio.example?subject=", log);
                // Both entry points put the user's server id into the subject between "HX-" and
                // "-".
                Assert.Contains("HX-" + id + "-", log);
                game.Host.Tap("MenuScreen", "BtnUserBackground");
                log = Log(() => game.Host.Tap("UserOptionsScreen", "BtnHelp"));
                Assert.Contains("OpenURL: mailto:bugs@studio-games.example?subject=", log);
                Assert.Contains("HX-" + id + "-", log);
            }
        }

        // A request to a dead server reaches noInternet: the retry popup, whose retry sends again.
        [Fact]
        public void RetryAfterADeadServerSendsAgain()
        {
            TestGame game = Launch(u =>
            {
                u.MissionsFinished = 4;
                MissionRecord m = u.Missions[0];
                // A copy of the first mission, with progress equal to its target, is queued as a
                // pending animation, which the game has to report to the server.
                u.MissionsAnimationsPending.Add(new MissionRecord { Id = m.Id, MissionId = m.MissionId, Mission = m.Mission, Target = 1, Progression = 1, Order = m.Order });
            });
            try
            {
                // The server address is switched while the game runs, and the retry popup is
                // expected to follow.
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1/");
                InternetErrorPopupScreen popup = game.Screen<InternetErrorPopupScreen>();
                game.Until(() => popup.isOpen);
                Assert.Equal(I2.Loc.ScriptLocalization.Get("UI/CheckMessage").ToUpper(), popup.DescriptionMessage.text);
                // The failed request changed nothing on the server, so the pending animation is
                // still there.
                Assert.NotEmpty(game.Host.Server.State.Users[0].MissionsAnimationsPending);
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", game.Host.Server.Url);
                // With the real address back, the retry resends the request and the pending list
                // empties.
                game.Host.Tap("InternetErrorPopupScreen", "BtnRetry");
                game.Until(() => game.Host.Server.State.Users[0].MissionsAnimationsPending.Count == 0);
            }
            finally
            {
                game.Dispose();
            }
        }

        [Fact]
        public void BackKeySendsTheAppToTheBackground()
        {
            using (TestGame game = new TestGame())
            {
                game.SignInToMenu();
                string log = Log(() =>
                {
                    // Escape is pressed for exactly one frame; a tenth of a second of frames is
                    // enough for the menu to send the task to the background.
                    Input.SetKeyDownForNextFrame(KeyCode.Escape);
                    game.Host.RunFrames(0.1f);
                });
                Assert.Contains("[Android] currentActivity.moveTaskToBack(True)", log);
            }
        }
    }
}
