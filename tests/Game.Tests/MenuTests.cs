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
        static T Field<T>(object target, string name)
        {
            return GameHost.GetField<T>(target, name);
        }

        static Button ButtonOf(MenuScreen menu, string handler)
        {
            return menu.transform.Find(handler).GetComponent<Button>();
        }

        // The game's log while the action runs.
        static string Log(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(console); }
            return log.ToString();
        }

        // A first launch, then a later one of the same install after the user was changed on the
        // server; it stops at the missions screen the launch opens.
        static TestGame Launch(Action<UserRecord> change)
        {
            TestGame first = new TestGame();
            first.SignInToMenu();
            return Relaunch(first, change);
        }

        static TestGame Relaunch(TestGame last, Action<UserRecord> change)
        {
            change(last.Host.Server.State.Users[0]);
            last.Host.Server.Save();
            last.Dispose();
            TestGame game = new TestGame(last.DataDir);
            game.Until(() => Core.instance != null && Core.instance.screens != null && game.Screen<MissionsScreen>().isOpen);
            return game;
        }

        // Closes the missions screen as its back button does; the menu opens under it.
        static MenuScreen ToMenu(TestGame game)
        {
            game.Host.Tap("MissionsScreen", "BtnBack");
            game.Until(() => game.Screen<MenuScreen>().isOpen);
            game.Host.RunFrames(0.5f);
            return game.Screen<MenuScreen>();
        }

        [Fact]
        public void MenuShowsTheUserOfTheServer()
        {
            using (TestGame game = Launch(u =>
            {
                u.Gold = 321; u.Dust = 45; u.Trophies = 130; u.MissionsFinished = 4;
                u.Packs.Add(new PackRecord { Id = 901, PackType = 1 });
                u.Packs.Add(new PackRecord { Id = 902, PackType = 2 });
            }))
            {
                MenuScreen menu = ToMenu(game);
                game.Host.RunFrames(2f);
                UserRecord user = game.Host.Server.State.Users[0];
                Assert.Equal(user.Nickname.ToUpper(), menu.username.text);
                Assert.Equal("130", menu.ELOCounter.text);
                Assert.Equal("45", menu.DustCounter.text);
                Assert.Equal("321", menu.GoldCounter.text);
                Assert.Equal("RankNames/Rank_2", menu.RankUserName.text);
                Assert.Equal(250, Field<Slider>(menu, "SliderRank").maxValue);
                Assert.Equal(130, Field<Slider>(menu, "SliderRank").value);
                Assert.True(menu.PackNumberFrame.activeSelf);
                Assert.Equal("2", menu.PacksNumber.text);
                // Five news, none read yet.
                Assert.Equal("5", Field<Text>(menu, "numOfPendingNews").text);
            }
        }

        // One automatic modal per menu visit, in order: forced nickname, rank change, rate prompt.
        [Fact]
        public void MenuModalsOpenOneAtATimeInTheirOrder()
        {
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
                Assert.Equal("Rank_2", Singleton<UserDataController>.instance.appInternalConfig.lastRank);

                // Same rank, 5 missions: the rate prompt, once.
                string log = "";
                game = Relaunch(game, u => u.MissionsFinished = 5);
                log = Log(() => menu = ToMenu(game));
                Assert.False(Field<ModalUpdateRank>(menu, "UpdateRank").gameObject.activeSelf);
                Assert.Contains("[RateUs] show", log);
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
            TestGame game = new TestGame();
            try
            {
                game.SignInToMenu();
                MenuScreen menu = ToMenu(game);
                foreach (string name in new[] { "BtnStore", "BtnNews", "BtnFriends", "BtnRanking", "BtnUserBackground", "BtnCards", "BtnMissions", "BtnAddFriends", "BtnOnline", "BtnColeccion" })
                    Assert.False(ButtonOf(menu, name).interactable, name);
                Assert.True(ButtonOf(menu, "BtnStartIA").interactable);
                game.Host.Tap("MenuScreen", "BtnStore");
                Assert.False(game.Screen<StoreScreen>().isOpen);
                // The locked collection says why.
                game.Host.Tap("MenuScreen", "BtnColleccionBloqueado");
                Assert.True(game.Screen<AlertScreen>().isOpen);

                // Two missions and the store not yet visited: only the store, with the hand on it.
                game = Relaunch(game, u => u.MissionsFinished = 2);
                menu = ToMenu(game);
                Assert.True(ButtonOf(menu, "BtnStore").interactable);
                Assert.False(ButtonOf(menu, "BtnStartIA").interactable);
                Assert.True(Field<OverlayMessage>(MenuOverlayManager.Instance, "TopCharacterMessage").gameObject.activeSelf);

                // Onboarding over: all open.
                game = Relaunch(game, u => u.MissionsFinished = 4);
                menu = ToMenu(game);
                foreach (string name in new[] { "BtnStore", "BtnNews", "BtnFriends", "BtnRanking", "BtnUserBackground", "BtnCards", "BtnOnline", "BtnColeccion", "BtnStartIA" })
                    Assert.True(ButtonOf(menu, name).interactable, name);
            }
            finally
            {
                game.Dispose();
            }
        }
    }
}
