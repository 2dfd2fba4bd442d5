using System;
using System.Linq;
using GameServer;
using Host;
using obsaren.game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class TutorialTests
    {
        const string Tutorial1 = "MER_Wolf MER_Enforcers MANIO_ACECHO THU_BlasterM PASS";
        const string Tutorial2 = "MER_Wolf MANIO_BEBIDARECONFORTANTE5 MANIO_ACECHO THU_BlasterM THU_BlasterM PASS";
        const string Tutorial3 = "MER_Wolf MER_Enforcers MER_SFire MER_ATroops THU_BorisS PASS THU_UTurbine MANIO_DALEDURO2 MER_ATroops MER_StandardB PASS";
        const string Tutorial4 = "MER_Enforcers MER_MPlayer THU_UTurbine MER_Enforcers THU_BorisS PASS MANIO_DALEDURO2 HERO THU_BlasterM THU_BlasterM THU_BlasterM PASS";

        /// <summary>
        /// The onboarding: the developer menu starts TUTORIAL_1 (nothing else in the game does); a win
        /// advances the onboarding phase, its reward card leads to TUTORIAL_2, whose win ends the
        /// tutorial and its mission; then each mission's deck choice starts TUTORIAL_3 and TUTORIAL_4.
        /// </summary>
        [Fact]
        public void OnboardingPlaysTheTutorialsInTurnAndAdvancesTheUsersProgress()
        {
            using (TestGame game = FromDeveloperMenu("1"))
            {
                UserRecord user = game.Host.Server.State.Users[0];
                // From here on the game's own menu: the missions, not the developer menu.
                AppLauncher.instance.DeveloperMode = false;
                AppLauncher.instance.ReleaseMode = true;
                Play(game, Tutorial1);
                game.Until(() => user.OnboardingTutorialPhase == 1);
                Assert.Equal(0, user.OnboardingTutorial);

                RewardModalScreen reward = game.Screen<RewardModalScreen>();
                game.Until(() => reward.gameObject.activeSelf && reward.buttonContinue.GetComponent<Button>().interactable);
                TutorialController first = Tutorial();
                game.Host.Tap("RewardModalScreen", "buttonContinuePressed");
                NextBoard(game, first);
                Assert.Equal(E_GameMode.TUTORIAL_2, UserDataController.instance.getGameModeSelected());
                Play(game, Tutorial2);
                game.Until(() => user.OnboardingTutorial == 1);
                Assert.Equal(new[] { 2, 1 }, new[] { user.OnboardingTutorialPhase, user.MissionsFinished });

                foreach (var (mode, plays) in new[] { (E_GameMode.TUTORIAL_3, Tutorial3), (E_GameMode.TUTORIAL_4, Tutorial4) })
                {
                    int finished = user.MissionsFinished;
                    TutorialController last = Tutorial();
                    StartMission(game);
                    NextBoard(game, last);
                    Assert.Equal(mode, UserDataController.instance.getGameModeSelected());
                    Play(game, plays);
                    game.Until(() => user.MissionsFinished == finished + 1);
                }
            }
        }

        /// <summary>
        /// TUTORIAL_0: the rival plays the first card of its hand five times and passes; the step
        /// after its pass opens the player's pass, which wins the match.
        /// </summary>
        [Fact]
        public void TutorialZeroEndsWithThePassItsLastStepOpens()
        {
            using (TestGame game = FromDeveloperMenu("0"))
            {
                Play(game, "MER_Wolf MER_Enforcers THU_Lancer THU_BlasterM MER_Hound THU_Lancer PASS");
                game.Until(() => game.Host.Server.State.Users[0].GamesWonIA == 1);
                Assert.Empty(LogicController.GetCardsFromRow(E_Row.RIVAL_HAND));
            }
        }

        /// <summary>
        /// A step allows only the move it asks for: the leader waits for its step, the pass button
        /// for the pass step (which then refuses cards), and the leader's step refuses other cards.
        /// </summary>
        [Fact]
        public void TutorialStepsRefuseMovesTheScriptDidNotAskFor()
        {
            using (TestGame game = FromDeveloperMenu("4"))
            {
                TutorialMessage hint = Tutorial().MessageBoxMini.GetComponent<TutorialMessage>();
                Ready(game);
                Assert.False(Drag(game, BoardController.instance.LocalHero));
                Assert.Equal("Your leader is not ready yet.", hint.messageText.text);
                Assert.False(PassButton.interactable);

                Play(game, "MER_Enforcers MER_MPlayer THU_UTurbine MER_Enforcers THU_BorisS");
                Ready(game);
                Assert.True(PassButton.interactable);
                Assert.False(Drag(game, Hand("MER_SFire")));
                Assert.Equal("Tap Pass to end the round.", hint.messageText.text);

                Play(game, "PASS MANIO_DALEDURO2");
                Ready(game);
                Assert.False(PassButton.interactable);
                Assert.False(Drag(game, Hand("THU_BlasterM")));
                Assert.Equal("Play your leader first.", hint.messageText.text);
                Assert.True(Drag(game, BoardController.instance.LocalHero));
            }
        }

        /// <summary>
        /// Signs in with the developer menu and starts the tutorial board named by the menu's input.
        /// The menu asks the server for a game with deck id 1, so the user's first deck gets that id.
        /// </summary>
        static TestGame FromDeveloperMenu(string board)
        {
            TestGame game = new TestGame();
            try
            {
                AppLauncher.instance.DeveloperMode = true;
                AppLauncher.instance.ReleaseMode = false;
                game.Until(() => AppLauncher.instance.facebookPopup.gameObject.activeSelf);
                game.Host.Tap("FacebookLoginPopup", "continueWithoutFacebookButton");
                game.Until(() => game.Screen<MenuScreen_test>().isOpen);
                game.Host.Server.State.Users[0].Decks[0].Id = 1;
                game.Host.Tap("MenuScreen_test", "inputField", board);
                game.Host.Tap("MenuScreen_test", "CustomGame");
                NextBoard(game, null);
            }
            catch
            {
                game.Dispose();
                throw;
            }
            return game;
        }

        static void NextBoard(TestGame game, TutorialController last)
        {
            game.Until(() => Tutorial() != null && Tutorial() != last && Tutorial()._tutorialStep > 0, 60);
        }

        static TutorialController Tutorial()
        {
            return Object.FindObjectOfType<TutorialController>();
        }

        static Button PassButton
        {
            get { return BoardController.instance.boardUI.turnsUI.EndBoutButtonTR.GetComponent<Button>(); }
        }

        static CardController Hand(string id)
        {
            return LogicController.GetCardsFromRow(E_Row.LOCAL_HAND).First(c => c.GetId() == id);
        }

        static ClientControllerLocal Local
        {
            get { return BoardController.instance.GetGameClient().GetLocalController(); }
        }

        /// <summary>
        /// Plays the player's side of the script: each move (a card of the hand, HERO or PASS) on
        /// a turn of its own, closing the blocking messages and picking the first target offered on
        /// the way, as a player would.
        /// </summary>
        static void Play(TestGame game, string moves)
        {
            foreach (string move in moves.Split(' '))
            {
                Ready(game);
                int step = Tutorial()._tutorialStep;
                if (move == "PASS")
                {
                    Assert.True(PassButton.interactable);
                    game.Host.Tap("TurnsAndBoutUI", "PassBoutButton");
                }
                else
                    Assert.True(Drag(game, move == "HERO" ? BoardController.instance.LocalHero : Hand(move)), move);
                game.Until(() => Over(game) || Tutorial()._tutorialStep != step || Target() != null, 60);
            }
        }

        /// <summary>
        /// Runs the match until the player may move, closing blocking messages and choosing targets.
        /// </summary>
        static void Ready(TestGame game)
        {
            while (true)
            {
                game.Until(() => Blocking() != null || Target() != null || CanMove(), 60);
                if (Blocking() != null)
                    game.Host.Tap("TutorialMessage", "OnMessageTouched", Array.IndexOf(Object.FindObjectsOfType<TutorialMessage>(), Blocking()).ToString());
                else if (Target() != null)
                    game.Touch(Target());
                else
                    return;
                game.Host.RunFrames(0.3f);
            }
        }

        static bool Over(TestGame game)
        {
            return game.Screen<ResultingScreen>().isOpen || game.Screen<RewardModalScreen>().gameObject.activeSelf;
        }

        static TutorialMessage Blocking()
        {
            return Object.FindObjectsOfType<TutorialMessage>().FirstOrDefault(m => m.OnMessageClosedAction != null);
        }

        /// <summary>A card offered as the target of the player's own card.</summary>
        static CardController Target()
        {
            Instruction played = Object.FindObjectOfType<BoardController>() != null ? BoardController.instance.GetCurrentInstruction() : null;
            if (played == null || !played.instructionData.isLocal)
                return null;
            return Object.FindObjectsOfType<CardController>().FirstOrDefault(c => GameHost.GetField<bool>(c, "_activeAsPossibleTarget") && GameHost.GetField<Action<CardController>>(c, "onTouchedAsTarget") != null);
        }

        static bool CanMove()
        {
            if (Tutorial() == null || !BoardController.instance.CheckLocalTurn() || Local == null)
                return false;
            return Tutorial()._tutorialAbsoluteInteractionControl && GameHost.GetField<bool>(Local, "_enableControls")
                && GameHost.GetField<object>(Local, "_interactionState").ToString() == "NONE";
        }

        /// <summary>
        /// The host's finger drags the card off the hand; true when the card was played.
        /// </summary>
        static bool Drag(TestGame game, CardController card)
        {
            game.Drag(card);
            game.Host.RunFrames(0.2f);
            return card == BoardController.instance.LocalHero ? GameHost.GetField<bool>(Local, "_heroUsed") : !LogicController.GetCardsFromRow(E_Row.LOCAL_HAND).Contains(card);
        }

        static void StartMission(TestGame game)
        {
            game.Until(() => GameHost.GetField<GameObject>(game.Screen<ResultingScreen>(), "buttonContinue").activeSelf);
            game.Host.Tap("ResultingScreen", "ButtonContinue");
            game.Until(() => game.Screen<MissionsScreen>().isOpen, 60);
            MissionItemUI[] missions = Object.FindObjectsOfType<MissionItemUI>();
            game.Host.Tap("MissionItemUI", "OnPointerDown", Array.FindIndex(missions, m => m.OnClickDone != null).ToString());
            int deck = UserDataController.instance.userData.decks[0].Id;
            game.Until(() => Object.FindObjectsOfType<SelectDeckView>().Any(v => v.Id == deck));
            game.Host.Tap("SelectDeckView", "OnPointerUp", Object.FindObjectsOfType<SelectDeckView>().ToList().FindIndex(v => v.Id == deck).ToString());
        }
    }
}
