/*
 * Checks the developer menu's custom game: with developer mode on and release mode off, a guest
 * sign-in opens MenuScreen_test, and a typed board name and a CustomGame tap start a game. The
 * test then checks that game on both the server's game record and the board it deals.
 */
using System.Linq;
using GameServer;
using obsaren.game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DevMenuTests
    {
        /// <summary>
        /// The developer menu's custom board: a board name typed, CustomGame sends games/new with deck 1
        /// (the first user's first deck), the gameplay scene loads and the board deals the named
        /// board's cards (Resources/TutorialForced).
        /// </summary>
        [Fact]
        public void CustomBoardByNameStartsAGameWithThatBoardsCards()
        {
            using (TestGame game = new TestGame())
            {
                // Both flags are set before the login popup is answered, so they are in place when
                // the menu opens.
                AppLauncher.instance.DeveloperMode = true;
                AppLauncher.instance.ReleaseMode = false;
                game.Until(() => AppLauncher.instance.facebookPopup.gameObject.activeSelf);
                game.Host.Tap("FacebookLoginPopup", "continueWithoutFacebookButton");
                game.Until(() => game.Screen<MenuScreen_test>().isOpen);

                game.Host.Tap("MenuScreen_test", "inputField", "TutorialForced");
                game.Host.Tap("MenuScreen_test", "CustomGame");
                // Up to 60 s, since the scene must load and deal a hand first.
                game.Until(() => Object.FindObjectOfType<BoardController>() != null && LogicController.GetCardsFromRow(E_Row.LOCAL_HAND).Count > 0, 60);

                UserRecord user = game.Host.Server.State.Users.Single();
                GameRecord played = game.Host.Server.State.Games.Single();
                // P1 played deck 1 as this user.
                Assert.Equal(new[] { 1, user.Id }, new[] { played.P1.DeckId, played.P1.User });
                Assert.Equal(E_GameMode.CUSTOM, UserDataController.instance.getGameModeSelected());
                Assert.Equal(new[] { "MER_Wolf", "MER_Enforcers", "MER_Hound" }, Ids(E_Row.LOCAL_HAND));
                Assert.Equal(new[] { "THU_Lancer" }, Ids(E_Row.LOCAL_FIELD));
                Assert.Contains("LEG_Hastati", Ids(E_Row.RIVAL_FIELD));
                Assert.Equal("THU_HTesla", BoardController.instance.LocalHero.GetId());
                Assert.Equal("LEG_FrancesOA", BoardController.instance.RivalHero.GetId());
            }
        }

        /// <summary>
        /// Card ids of a row in row order, for exact comparison.
        /// </summary>
        private static string[] Ids(E_Row row)
        {
            return LogicController.GetCardsFromRow(row).Select(c => c.GetId()).ToArray();
        }
    }
}
