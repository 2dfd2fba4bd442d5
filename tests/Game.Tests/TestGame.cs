using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One run of the game as the host starts it, on a fresh data folder with its own server stand-in.
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        public readonly GameHost Host = new GameHost();
        public readonly string DataDir;

        /// <param name="serverUrl">A server of the test's choosing; none: the host starts the stand-in.</param>
        public TestGame(string dataDir = null, string serverUrl = null)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
            Environment.SetEnvironmentVariable("PHOTON_PORT", null);
            EngineLoop.Reset();
            Host.Start();
        }

        public void Until(Func<bool> condition, float seconds = 30f)
        {
            Assert.True(Host.RunUntil(condition, seconds), "condition not reached in " + seconds + " s of game time");
        }

        /// <summary>
        /// A first launch: continue without Facebook at the sign-in popup, then wait for the missions
        /// screen that the menu opens once the user is loaded.
        /// </summary>
        public void SignInToMenu()
        {
            Until(() => AppLauncher.instance.facebookPopup.gameObject.activeSelf);
            Host.Tap("FacebookLoginPopup", "continueWithoutFacebookButton");
            Until(() => welvalin.core.Core.instance.screens.GetScreen<MissionsScreen>().isOpen);
        }

        /// <summary>
        /// A board card as the host's typed lines name it: its id, then its row; a leader LOCAL_HERO or
        /// RIVAL_HERO.
        /// </summary>
        public static string Name(CardController card)
        {
            if (card.GetRow() == E_Row.HERO)
                return card.who == E_CardWho.LOCAL ? "LOCAL_HERO" : "RIVAL_HERO";
            return card.GetId() + " " + card.GetRow();
        }

        /// <summary>
        /// The host's "press", "move LocalField" and "release": the finger drags the card onto the
        /// player's field.
        /// </summary>
        public void Drag(CardController card)
        {
            Host.Pointer(Name(card), true);
            Host.RunFrames(0.1f);
            Host.Pointer("LocalField", false);
            Host.RunFrames(0.3f);
            Input.SetMouseButtonUpForNextFrame(0);
            Host.RunFrames(0.3f);
        }

        /// <summary>The host's "press" and "release" on a card: Unity sends the card OnMouseDown.</summary>
        public void Touch(CardController card)
        {
            Host.Pointer(Name(card), true);
            Host.RunFrames(0.1f);
            Input.SetMouseButtonUpForNextFrame(0);
            Host.RunFrames(0.1f);
        }

        public T Screen<T>() where T : welvalin.ui.ScreenBase
        {
            return welvalin.core.Core.instance.screens.GetScreen<T>();
        }

        public void Dispose()
        {
            Host.Stop();
        }
    }
}
