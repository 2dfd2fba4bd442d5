/*
 * Plays matches against the bot through a TestGame and checks both the board and the server's
 * records. StartMatch signs in, opens a mission, taps the starter deck and may swap the deck lists
 * in the games/new reply before the board reads them. Most rule tests then spawn cards with Put,
 * end bouts with EndBout and read scores, rows and the finished GameRecord. The helpers read
 * BoardController.instance and LogicController's static rows, so they mean something only while a
 * match scene is loaded. Private controller fields are read by their name strings through
 * GameHost.GetField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Host;
using obsaren.game;
using UnityEngine;
using Xunit;
using static E_CardWho;
using static E_Row;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Matches against the bot (jobs 3 and 5) and the rules they rest on. Rule tests deal chosen
    /// hands in place of the server's shuffle; the quiet rival holds only spells that add it
    /// nothing, so the bot passes each turn and the test sets the fields.
    /// </summary>
    public class MatchTests
    {
        /// <summary>
        /// A shared array; tests build variants of it with Skip and Append and never write into it.
        /// </summary>
        static readonly string[] Quiet = Ten("MANIO_HIELO");

        /// <summary>
        /// Ten copies fill a whole hand, since the last ten of a list are dealt.
        /// </summary>
        static string[] Ten(string id) => Enumerable.Repeat(id, 10).ToArray();

        [Fact]
        public void BotMatchRunsFromTheDeckTapToTheResultsAndBackToTheMenu()
        {
            using (TestGame game = new TestGame())
            {
                // No lists given, so the server's own shuffle is played.
                StartMatch(game);
                Assert.IsType<ClientControllerAIGeneric>(Controller("_clientControllerRival"));
                UserRecord user = game.Host.Server.State.Users[0];
                int gold = user.Gold, played = 0;
                // Each pass waits for something to do, then touches an offered target first, plays
                // a unit while the field has fewer than two, and passes otherwise; "++played > 0"
                // is always true and only counts the play.
                while (!ResultsOpen(game))
                {
                    // Up to 120 s, since the bot's turns and the animations run in between.
                    game.Until(() => ResultsOpen(game) || LocalCanPlay() || Offered() != null, 120);
                    CardController unit = Row(LOCAL_HAND).FirstOrDefault(c => !c.CheckIsSpell());
                    if (Offered() != null)
                        game.Touch(Offered());
                    else if (ResultsOpen(game))
                        break;
                    else if (unit != null && Row(LOCAL_FIELD).Count < 2 && ++played > 0)
                        game.Drag(unit);
                    else
                        Pass(game);
                }
                GameRecord record = Finished(game);
                // games/update for every card the local side played, games/finish with the rounds.
                Assert.Equal(played, user.CardsPlayed.Values.Sum());
                Assert.Equal(1, user.GamesPlayedIA);
                // P1 is the local user; more bouts won means victory, e.g. 2 to 1 gives
                // UI/VICTORIA.
                string result = record.P1.Rounds > record.P2.Rounds ? "UI/VICTORIA" : record.P1.Rounds < record.P2.Rounds ? "UI/DERROTA" : "UI/EMPATE";
                AssertResult(game, result);
                // Gold rises on a victory and only then.
                Assert.Equal(result == "UI/VICTORIA", user.Gold > gold);
                // The continue button shows some time after the results screen opens.
                game.Until(() => game.Screen<ResultingScreen>().buttonContinue.activeSelf, 30);
                game.Host.Tap("ResultingScreen", "ButtonContinue");
                game.Until(() => game.Screen<MissionsScreen>().isOpen);
            }
        }

        [Fact]
        public void OnlineSearchWithNoRivalFallsBackToTheBot()
        {
            using (TestGame game = new TestGame())
            {
                SignIn(game);
                // Online opens once the onboarding missions are done.
                game.Host.Server.State.Users[0].MissionsFinished = 4;
                // Re-reads the user so the game sees the new mission count and unlocks online.
                bool refreshed = false;
                GetUserHelper.instance.GetUser(u => { UserDataController.instance.userData = u; refreshed = true; });
                game.Until(() => refreshed);
                game.Host.Tap("MissionsScreen", "BtnBack");
                game.Until(() => game.Screen<MenuScreen>().isOpen);
                game.Host.Tap("MenuScreen", "BtnOnline");
                TapDeck(game);
                game.Until(() => game.Screen<OnlineScreen>().isOpen);
                // After 10 to 24 s with no rival the screen asks games/new for a bot (ia = 1).
                game.Until(() => LocalCanPlay(), 90);
                GameRecord record = game.Host.Server.State.Games.Last();
                // Ia 1 marks the game as one against the bot.
                Assert.Equal(1, record.Ia);
                Assert.True(UserDataController.instance.getFakeOnlineGame());
                Assert.Equal(E_GameMode.SINGLEPLAYER, UserDataController.instance.getGameModeSelected());
                Assert.Equal(record.P2.Nickname, UserDataController.instance.rivalName);
                Assert.IsType<ClientControllerAIGeneric>(Controller("_clientControllerRival"));
            }
        }

        [Fact]
        public void RowScoreIsTheSumOfTheFieldsHealth()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Ten("MER_Wolf"), Quiet);
                game.Drag(Row(LOCAL_HAND)[0]);
                game.Until(LocalCanPlay);
                game.Drag(Row(LOCAL_HAND)[0]);
                // Two wolves of 3 health each give 6.
                game.Until(() => UI.GetCurrentPlayerScore() == 6);
                Put(game, "LEONES_REY", RIVAL);
                // LEONES_REY adds its 7 to an empty rival field.
                Assert.Equal(7, UI.GetCurrentRivalScore());
                // The on-screen text follows the computed score later, so it is awaited.
                game.Until(() => GameHost.GetField<UnityEngine.UI.Text>(UI.scoresUI, "scorePlayerTXT").text == "6");
            }
        }

        /// <summary>
        /// A hand card dragged off the hand and released back over it (the field collider) stays in
        /// the hand; quitting in the middle of the match logs no exception.
        /// </summary>
        [Fact]
        public void ACardReleasedOverTheHandGoesBackAndQuittingMidMatchIsClean()
        {
            // No using block: the game is disposed below while the console output is captured.
            TestGame game = new TestGame();
            StartMatch(game, Ten("MER_Wolf"), Quiet);
            CardController card = Row(LOCAL_HAND)[0];
            // Pointer down on the card, a move over the field, then back over the hand.
            game.Host.Pointer(TestGame.Name(card), true);
            game.Host.RunFrames(0.1f);
            game.Host.Pointer("LocalField", false);
            game.Host.RunFrames(0.2f);
            game.Host.Pointer("LocalHand", false);
            game.Host.RunFrames(0.2f);
            // Releases the mouse in the next frame, over the hand.
            Input.SetMouseButtonUpForNextFrame(0);
            game.Host.RunFrames(1f);
            Assert.Contains(card, Row(LOCAL_HAND));
            Assert.Empty(Row(LOCAL_FIELD));
            Assert.True(LocalCanPlay());

            // The console is restored in finally, so a throwing Dispose cannot leave later output
            // going into the StringWriter.
            System.IO.TextWriter console = Console.Out;
            System.IO.StringWriter log = new System.IO.StringWriter();
            Console.SetOut(log);
            try
            {
                game.Dispose();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.DoesNotContain("Exception", log.ToString());
        }

        [Fact]
        public void AfterOneSidePassesTheOtherPlaysOnUntilItPasses()
        {
            using (TestGame game = new TestGame())
            {
                // The rival holds the wolves and the local side the quiet hand.
                StartMatch(game, Quiet, Ten("MER_Wolf"));
                // A 7 for the local side that the bot must beat.
                Put(game, "LEONES_REY", LOCAL);
                int before = Row(RIVAL_FIELD).Count;
                Pass(game);
                bool localPlayed = false;
                // localPlayed stays false only if no local turn came before bout 2.
                game.Until(() => { localPlayed |= LocalCanPlay(); return Bout > 1; }, 60);
                // The bot played wolf after wolf alone until its 9 passed the 7, then passed.
                Assert.False(localPlayed);
                Assert.True(before <= 1);
                // Three wolves of 3 give 9, the first total past the 7.
                Assert.Equal(9, UI.GetRivalScoreForBout(0));
                Assert.Equal(E_Turn.RIVAL, Board.GetCurrentTurnState());
            }
        }

        [Fact]
        public void ATiedBoutFlipsTheTurnAndAWinWithATieEndsTheMatchAfterTwoBouts()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Quiet, Quiet);
                Put(game, "THU_Lancer", LOCAL);
                Put(game, "MER_Wolf", RIVAL);
                // A tie hands the next bout to the side other than the one this reports, hence the
                // negation below.
                bool localEnds = LogicController.CheckIfUserOrRivalPassed();
                Assert.Equal(!localEnds, EndBout(game));
                Put(game, "MER_Captain", LOCAL);
                Put(game, "MER_Wolf", RIVAL);
                EndBout(game);
                game.Until(() => ResultsOpen(game));
                Assert.Equal(2, Bout);
                // Bout 1 tied at 3 to 3 and bout 2 went 5 to 3, so a win and a tie end the match
                // at 1 bout to 0.
                Assert.Equal(new[] { 3, 5, 0, 1, 3, 3, 0, 0 }, Rounds(Finished(game)));
            }
        }

        [Fact]
        public void TheBoutWinnerStartsTheNextAndOneEachGoesToAThirdSettledByTheScores()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Quiet, Quiet);
                Put(game, "MER_Captain", LOCAL);
                Put(game, "THU_Lancer", RIVAL);
                // MER_Captain's 5 beats THU_Lancer's 3, so the local side starts bout 2.
                Assert.True(EndBout(game));
                Put(game, "MER_Hound", LOCAL);
                Put(game, "LEG_Centurio", RIVAL);
                // MER_Hound's 2 loses to LEG_Centurio's 6, so the rival starts bout 3.
                Assert.False(EndBout(game));
                Assert.Equal(3, Bout);
                Put(game, "MER_Enforcers", LOCAL);
                Put(game, "LEONES_MELENA", RIVAL);
                EndBout(game);
                // One bout each and a tie: 5 + 2 + 4 = 11 against 3 + 6 + 4 = 13.
                game.Until(() => ResultsOpen(game));
                AssertResult(game, "UI/DERROTA");
                Assert.Equal(new[] { 5, 2, 4, 1, 3, 6, 4, 1 }, Rounds(Finished(game)));
            }
        }

        [Fact]
        public void OneBoutEachAndATieWithEqualSummedScoresIsADraw()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Quiet, Quiet);
                Put(game, "MER_Captain", LOCAL);
                Put(game, "THU_Lancer", RIVAL);
                EndBout(game);
                Put(game, "MER_Hound", LOCAL);
                // LEONES_MELENA's 4 beats MER_Hound's 2, giving the rival bout two.
                Put(game, "LEONES_MELENA", RIVAL);
                EndBout(game);
                Put(game, "MER_Enforcers", LOCAL);
                Put(game, "LEONES_MELENA", RIVAL);
                EndBout(game);
                // 5 + 2 + 4 = 11 against 3 + 4 + 4 = 11.
                game.Until(() => ResultsOpen(game));
                AssertResult(game, "UI/EMPATE");
            }
        }

        [Fact]
        public void AnAnchoredCardStaysOnTheFieldForTheNextBout()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Quiet, Quiet);
                Put(game, "THU_Colossus", LOCAL);
                Put(game, "MER_Wolf", LOCAL);
                Put(game, "LEG_Centurio", RIVAL);
                EndBout(game);
                // Only THU_Colossus stays; the wolf goes to the cemetery and the rival's field is
                // cleared.
                Assert.Equal(new[] { "THU_Colossus" }, Row(LOCAL_FIELD).Select(c => c.GetId()));
                Assert.Empty(Row(RIVAL_FIELD));
                Assert.Equal(new[] { "MER_Wolf" }, Board.GetCementery(LOCAL).Select(c => c.id));
            }
        }

        [Fact]
        public void PowerSkillDamagesTheTouchedTarget()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Ten("THU_BlasterM"), Quiet);
                CardController wolf = Put(game, "MER_Wolf", RIVAL);
                CardController rey = Put(game, "LEONES_REY", RIVAL);
                // The king is the touched target; the wolf is not touched.
                PlayOn(game, rey);
                // The king drops from 7 to 5 and the wolf keeps 3: 3 + 5 = 8.
                game.Until(() => UI.GetCurrentRivalScore() == 8);
                Assert.Equal(new[] { 3, 5 }, new[] { wolf.GetHP(), rey.GetHP() });
            }
        }

        [Fact]
        public void AttributeSkillGivesTheTouchedCardItsAttribute()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Ten("MER_MPlayer"), Quiet);
                CardController wolf = Put(game, "MER_Wolf", LOCAL);
                PlayOn(game, wolf);
                game.Until(() => wolf.GetActiveAttributes().Contains(E_AttributeType.DIVINE_SHIELD));
            }
        }

        [Fact]
        public void RepositionSkillSendsTheTouchedCardBackToItsHand()
        {
            using (TestGame game = new TestGame())
            {
                // The card goes back only to a hand with room: the bot's wolf makes it.
                StartMatch(game, Ten("ESTRUCTURA_MOTOVOLADORA"), Quiet.Skip(1).Append("MER_Wolf").ToArray());
                // A hand still at ten has no room; ending a bout first gives the bot a turn.
                if (Row(RIVAL_HAND).Count == 10)
                    EndBout(game);
                CardController rey = Put(game, "LEONES_REY", RIVAL);
                PlayOn(game, rey);
                game.Until(() => Row(RIVAL_HAND).Contains(rey));
                // The king brings the hand back to ten.
                Assert.Equal(10, Row(RIVAL_HAND).Count);
                Assert.DoesNotContain(rey, Row(RIVAL_FIELD));
            }
        }

        [Fact]
        public void SpawnSkillSummonsItsCard()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Ten("MER_ATroops"), Quiet);
                game.Drag(Row(LOCAL_HAND)[0]);
                // The spawned wolf appears beside the played card.
                game.Until(() => Row(LOCAL_FIELD).Count == 2 && LocalCanPlay());
                Assert.Equal(new[] { "MER_ATroops", "MER_Wolf" }, Row(LOCAL_FIELD).Select(c => c.GetId()).OrderBy(i => i));
                // MER_ATroops and the wolf it summons add up to 6.
                Assert.Equal(6, UI.GetCurrentPlayerScore());
            }
        }

        [Fact]
        public void CloneSkillCopiesTheTouchedCard()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Ten("LEG_Treason"), Quiet);
                CardController rey = Put(game, "LEONES_REY", RIVAL);
                PlayOn(game, rey);
                // One card on each field, both kings.
                game.Until(() => Row(LOCAL_FIELD).Count + Row(RIVAL_FIELD).Count == 2 && LocalCanPlay());
                Assert.All(Row(LOCAL_FIELD).Concat(Row(RIVAL_FIELD)), c => Assert.Equal("LEONES_REY", c.GetId()));
            }
        }

        [Fact]
        public void TransformSkillTurnsTheTouchedCardIntoItsCard()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Ten("MER_Alchemist"), Quiet);
                CardController rey = Put(game, "LEONES_REY", RIVAL);
                PlayOn(game, rey);
                game.Until(() => rey.GetId() == "MER_Wolf" && LocalCanPlay());
                // The king became a wolf, so the rival's score is the wolf's 3.
                Assert.Equal(3, UI.GetCurrentRivalScore());
            }
        }

        [Fact]
        public void OverkillDestroysTheRowAndSummonsWithTheDamageDealt()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Ten("THU_BorisS"), Quiet);
                Put(game, "MER_Wolf", RIVAL);
                // A wolf of 3 and a hound of 2: 5 damage in all.
                Put(game, "MER_Hound", RIVAL);
                game.Drag(Row(LOCAL_HAND)[0]);
                game.Until(LocalCanPlay, 60);
                // Both cards die (3 + 2 damage) and a Boris is summoned with 5 + 5, where the card's
                // rows say (the rival's field).
                CardController summoned = Row(LOCAL_FIELD).Concat(Row(RIVAL_FIELD)).Single(c => c.GetHP() == 10);
                Assert.Equal("THU_BorisS", summoned.GetId());
                Assert.Equal(new[] { "MER_Hound", "MER_Wolf" }, Board.GetCementery(RIVAL).Select(c => c.id).OrderBy(i => i));
            }
        }

        [Fact]
        public void BotPlaysTheCardWorthMostOnTheTargetWorthMost()
        {
            using (TestGame game = new TestGame())
            {
                // Fire (4 damage) is worth more than a wolf; on the 7 king it takes 4, on the wolf 3.
                StartMatch(game, Quiet, Ten("MER_Wolf").Skip(1).Append("MER_SFire").ToArray());
                CardController rey = Put(game, "LEONES_REY", LOCAL);
                CardController wolf = Put(game, "MER_Wolf", LOCAL);
                Pass(game);
                // Waits until the fire has left the bot's hand and the local score of 7 + 3 = 10
                // has dropped.
                game.Until(() => !Row(RIVAL_HAND).Any(c => c.GetId() == "MER_SFire") && UI.GetCurrentPlayerScore() < 10, 30);
                // The 4 damage took the king from 7 to 3; the wolf keeps its 3.
                Assert.Equal(new[] { 3, 3 }, new[] { rey.GetHP(), wolf.GetHP() });
            }
        }

        [Fact]
        public void AForcedWinGivesTheWinnerThreeRoundsAtOnce()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Quiet, Quiet);
                UserRecord user = game.Host.Server.State.Users[0];
                int gold = user.Gold;
                Put(game, "LEONES_REY", RIVAL);
                Board.ForceWinner(E_PlayerType.LOCAL);
                Assert.True(game.Screen<ResultingScreen>().isOpen);
                AssertResult(game, "UI/VICTORIA");
                // Three bouts credited to P1 at once, with no bout scores.
                Assert.Equal(new[] { 0, 0, 0, 3, 0, 0, 0, 0 }, Rounds(Finished(game)));
                Assert.Equal(1, user.GamesWonIA);
                Assert.True(user.Gold > gold);
            }
        }

        // ---- the match as the player sees it ----

        static BoardController Board => BoardController.instance;
        static BoardUI UI => Board.boardUI;
        static int Bout => Board.GetCurrentBout();
        /// <summary>
        /// Both a board and a game client are needed, so the helpers give false or null before the
        /// scene is set up and after it closes.
        /// </summary>
        static bool InMatch => Object.FindObjectOfType<BoardController>() != null && Board.GetGameClient() != null;

        /// <summary>
        /// side is the private field's name on the game client.
        /// </summary>
        static ClientController Controller(string side) => GameHost.GetField<ClientController>(Board.GetGameClient(), side);

        static List<CardController> Row(E_Row row) => LogicController.GetCardsFromRow(row);

        // The server's record of the match once games/finish has reached it.
        static GameRecord Finished(TestGame game)
        {
            // Last() is the game just played; Until then waits for games/finish to reach the
            // server.
            GameRecord record = game.Host.Server.State.Games.Last();
            game.Until(() => record.Finished == 1);
            return record;
        }

        // Each side's three bout scores and bouts won, as games/finish reported them.
        static int[] Rounds(GameRecord g) => new[] { g.P1.Round1, g.P1.Round2, g.P1.Round3, g.P1.Rounds, g.P2.Round1, g.P2.Round2, g.P2.Round3, g.P2.Rounds };

        static void AssertResult(TestGame game, string term)
        {
            // The results label shows the localized term in upper case.
            Assert.Equal(I2.Loc.ScriptLocalization.Get(term).ToUpper(), game.Screen<ResultingScreen>().labelResult.text);
        }

        static bool ResultsOpen(TestGame game) => InMatch && game.Screen<ResultingScreen>().isOpen;

        static bool LocalCanPlay()
        {
            // The local side may play only on its own turn, with controls enabled and no
            // interaction state under way.
            ClientControllerLocal local = InMatch && Board.CheckLocalTurn() ? Controller("_clientControllerLocal") as ClientControllerLocal : null;
            return local != null && GameHost.GetField<bool>(local, "_enableControls") && GameHost.GetField<object>(local, "_interactionState").ToString() == "NONE";
        }

        static void SignIn(TestGame game)
        {
            game.SignInToMenu();
        }

        // A tap on the starter deck in SelectDeckScreen's list.
        static void TapDeck(TestGame game)
        {
            // The first deck is the starter deck.
            int deck = UserDataController.instance.userData.decks[0].Id;
            game.Until(() => Object.FindObjectsOfType<SelectDeckView>().Any(v => v.Id == deck));
            // The index is taken at tap time, among all SelectDeckViews in the order
            // FindObjectsOfType returns them.
            game.Host.Tap("SelectDeckView", "OnPointerUp", Object.FindObjectsOfType<SelectDeckView>().ToList().FindIndex(v => v.Id == deck).ToString());
        }

        // Signs in, takes the mission to SelectDeckScreen and taps the starter deck; the shuffled decks
        // that games/new answered may be swapped for the given lists before the board deals them (the last
        // ten of a list make the hand); a chosen rival leads LEG_FrancesOA, whose freeze the bot finds
        // worth nothing. Returns once the local side may play.
        static void StartMatch(TestGame game, string[] local = null, string[] rival = null)
        {
            SignIn(game);
            game.Host.Tap("MissionItemUI", "OnPointerDown");
            TapDeck(game);
            // Waits for a real reply (Id not 0) so the lists swapped below are the ones the board
            // then reads.
            game.Until(() => UserDataController.instance.newGameResponse != null && UserDataController.instance.newGameResponse.Id != 0);
            BackEndManager.NewGameResponse response = UserDataController.instance.newGameResponse;
            response.CardsLocalShuffled = local != null ? local.ToList() : response.CardsLocalShuffled;
            response.CardsRivalShuffled = rival != null ? rival.ToList() : response.CardsRivalShuffled;
            response.HeroRival = rival != null ? "LEG_FrancesOA" : response.HeroRival;
            // Up to 60 s for the scene to load and the first local turn to come.
            game.Until(LocalCanPlay, 60);
        }

        // A card of the catalogue spawned onto its owner's field, as the skills spawn cards.
        static CardController Put(TestGame game, string id, E_CardWho who)
        {
            E_Row row = who == LOCAL ? LOCAL_FIELD : RIVAL_FIELD;
            // Created at the row's end, the same index the spawn below uses.
            CardController card = LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetCard(id), Row(row).Count, who, row);
            bool done = false;
            // The callback sets done once the spawn has finished.
            Board.SpawnCardAt(card, Row(row).Count, row, who, () => done = true);
            game.Until(() => done);
            // Scores are recomputed here because the tests read them right after Put returns.
            Board.UpdateScores();
            return card;
        }

        // The pass button; returns at the next bout's first local turn (or the results) and tells whether
        // the local side starts that bout.
        static bool EndBout(TestGame game)
        {
            int bout = Bout;
            Pass(game);
            game.Until(() => Bout > bout || ResultsOpen(game), 60);
            // Read as soon as the bout changes, before either side has played in it.
            bool localStarts = Board.CheckLocalTurn();
            game.Until(() => LocalCanPlay() || ResultsOpen(game), 60);
            return localStarts;
        }

        static void Pass(TestGame game)
        {
            game.Host.Tap("TurnsAndBoutUI", "PassBoutButton");
        }

        // A card that a skill offers the local player as its target.
        static CardController Offered()
        {
            // A target is offered when it is enabled as one and has an onTouchedAsTarget handler
            // set.
            return !InMatch ? null : Row(LOCAL_FIELD).Concat(Row(RIVAL_FIELD))
                .FirstOrDefault(c => c.CheckIfTargetIsEnabled() && GameHost.GetField<Action<CardController>>(c, "onTouchedAsTarget") != null);
        }

        // Drags the hand's first card onto the field and touches the target its skill offers.
        static void PlayOn(TestGame game, CardController target)
        {
            game.Drag(Row(LOCAL_HAND)[0]);
            // Waits until the played card's skill enables the target before touching it.
            game.Until(() => target.CheckIfTargetIsEnabled());
            game.Touch(target);
        }
    }
}
