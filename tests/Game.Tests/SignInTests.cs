/*
 * Checks the game's start against the host's server: a first signup, reuse or replacement of a
 * saved session, and the popups that halt the start for maintenance, app-version updates or an
 * unreachable server. PopupMessage reads the error popup's private message text by reflection and
 * returns null while the popup is hidden, so tests poll it until a message appears.
 */
using System.Linq;
using I2.Loc;
using obsaren.game;
using UnityEngine.UI;
using welvalin.util;
using Xunit;

namespace Game.Tests
{
    public class SignInTests
    {
        private static string PopupMessage()
        {
            PopupMainInitForErrors popup = AppLauncher.instance.popupMainInitErrors;
            return popup.gameObject.activeSelf ? Host.GameHost.GetField<Text>(popup, "message").text : null;
        }

        [Fact]
        public void FirstLaunchSignsUpLoadsTheUserAndCatalogueAndOpensMissions()
        {
            using (TestGame game = new TestGame())
            {
                game.SignInToMenu();
                GameServer.UserRecord user = Assert.Single(game.Host.Server.State.Users);
                UserDataController data = Singleton<UserDataController>.instance;
                // The client holds the session the server just created and as many decks as the
                // server record.
                Assert.Equal(user.Session_UUID, data.userData.sessionUUID);
                Assert.Equal(user.Decks.Count, data.userData.decks.Count);
                // Card data for the first deck's card ids is found in the loaded catalogue.
                Assert.NotEmpty(data.cardsDDBB.GetCards(user.Decks[0].Cards.Select(c => c.Id).ToList()));
                Assert.Null(PopupMessage());
            }
        }

        [Fact]
        public void ASavedSessionIsReusedAndOneTheServerForgotIsReplaced()
        {
            string dataDir;
            using (TestGame first = new TestGame())
            {
                first.SignInToMenu();
                // The first launch only leaves a data directory with a saved session for the next
                // two launches.
                dataDir = first.DataDir;
            }
            using (TestGame again = new TestGame(dataDir))
            {
                // No Facebook popup and no second signup: the saved session logs in.
                again.Until(() => welvalin.core.Core.instance != null && welvalin.core.Core.instance.screens != null
                    && again.Screen<MissionsScreen>().isOpen);
                Assert.Single(again.Host.Server.State.Users);
                Assert.False(AppLauncher.instance.facebookPopup.gameObject.activeSelf);
                // The server loses the user: the next start retries with a new signup.
                again.Host.Server.State.Users.Clear();
                again.Host.Server.Save();
            }
            using (TestGame third = new TestGame(dataDir))
            {
                third.Until(() => welvalin.core.Core.instance != null && welvalin.core.Core.instance.screens != null
                    && third.Screen<MissionsScreen>().isOpen);
                // Exactly one user again: the new signup replaces the forgotten one.
                Assert.Single(third.Host.Server.State.Users);
            }
        }

        [Fact]
        public void MaintenanceAndUpdatesStopTheStartAtTheirPopup()
        {
            using (TestGame game = new TestGame())
            {
                game.Host.Server.State.Maintenance = 1;
                game.Until(() => PopupMessage() != null);
                Assert.Equal(ScriptLocalization.Get("Popup/AlertServersOff"), PopupMessage());
            }
            // Each api version gets a fresh launch: 2 expects Popup/UpdateAlertOptional and 3
            // expects Popup/UpdateAppAlert.
            foreach (int version in new[] { 2, 3 })
            {
                using (TestGame game = new TestGame())
                {
                    game.Host.Server.State.ApiVersion = version;
                    game.Until(() => PopupMessage() != null);
                    Assert.Equal(ScriptLocalization.Get(version == 2 ? "Popup/UpdateAlertOptional" : "Popup/UpdateAppAlert"), PopupMessage());
                    // No user was created: the start stopped before signup.
                    Assert.Empty(game.Host.Server.State.Users);
                }
            }
        }

        [Fact]
        public void ADeadServerEndsAtNoInternet()
        {
            // A server URL the test expects nothing to answer on.
            using (TestGame game = new TestGame(serverUrl: "http://127.0.0.1:9/"))
            {
                game.Until(() => PopupMessage() != null);
                Assert.Equal(ScriptLocalization.Get("Popup/AlertNoInternet"), PopupMessage());
                bool answered = false, noInternet = false;
                // A direct GetUser call reports through its failure callback with true and never
                // through the response callback.
                BackEndManager.Instance.GetUser(response => answered = true, failed => noInternet = failed);
                game.Until(() => noInternet);
                Assert.False(answered);
            }
        }
    }
}
