/*
 * Launches the game once and checks the boot order through what it leaves behind: Core's screens
 * exist while the Facebook popup is still hidden, the popup then appears on a first launch, and
 * the user data controller has its purchase data set.
 */
using obsaren.game;
using welvalin.core;
using welvalin.util;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchLoadsTheMenuAndRunsItsActionsInOrder()
        {
            using (TestGame game = new TestGame())
            {
                // ActionInitScreenController, then ActionAudioPool, then ActionInitUserData, which on a
                // first launch stops at the Facebook popup.
                game.Until(() => Core.instance != null && Core.instance.screens != null);
                Assert.False(AppLauncher.instance.facebookPopup.gameObject.activeSelf);
                game.Until(() => AppLauncher.instance.facebookPopup.gameObject.activeSelf);
                Assert.NotNull(Singleton<UserDataController>.instance.iapPurchases);
            }
        }
    }
}
