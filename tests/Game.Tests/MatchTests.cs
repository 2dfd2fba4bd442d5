using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using Host;
using obsaren.game;
using UnityEngine;
using Xunit;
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
        static readonly string[] Quiet = Enumerable.Repeat("MANIO_HIELO", 10).ToArray();

        [Fact]
        public void BotMatchRunsFromTheDeckTapToTheResultsAndBackToTheMenu()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game);
                Assert.IsType<ClientControllerAIGeneric>(Controller("_clientControllerRival"));
                UserRecord user = game.Host.Server.State.Users[0];
                int gold = user.Gold, played = 0;
                while (!ResultsOpen(game))
                {
                    game.Until(() => ResultsOpen(game) || LocalCanPlay() || Offered() != null, 120);
                    CardController unit = Row(E_Row.LOCAL_HAND).FirstOrDefault(c => !c.CheckIsSpell());
                    if (Offered() != null)
                        Touch(Offered());
                    else if (ResultsOpen(game))
                        break;
                    else if (unit != null && Row(E_Row.LOCAL_FIELD).Count < 2 && ++played > 0)
                        Drag(game, unit);
                    else
                        Pass(game);
                }
                GameRecord record = game.Host.Server.State.Games.Last();
                game.Until(() => record.Finished == 1);
                // games/update for every card the local side played, games/finish with the rounds.
                Assert.Equal(played, user.CardsPlayed.Values.Sum());
                Assert.Equal(1, user.GamesPlayedIA);
                string result = record.P1.Rounds > record.P2.Rounds ? "UI/VICTORIA" : record.P1.Rounds < record.P2.Rounds ? "UI/DERROTA" : "UI/EMPATE";
                Assert.Equal(I2.Loc.ScriptLocalization.Get(result).ToUpper(), game.Screen<ResultingScreen>().labelResult.text);
                Assert.Equal(result == "UI/VICTORIA", user.Gold > gold);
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
                game.Host.Tap("MissionsScreen", "BtnBack");
                game.Until(() => game.Screen<MenuScreen>().isOpen);
                game.Host.Tap("MenuScreen", "BtnOnline");
                TapDeck(game);
                game.Until(() => game.Screen<OnlineScreen>().isOpen);
                // After 10 to 24 s with no rival the screen asks games/new for a bot (ia = 1).
                game.Until(() => LocalCanPlay(), 90);
                GameRecord record = game.Host.Server.State.Games.Last();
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
                StartMatch(game, Enumerable.Repeat("MER_Wolf", 10).ToArray(), Quiet);
                Drag(game, Row(E_Row.LOCAL_HAND)[0]);
                game.Until(LocalCanPlay);
                Drag(game, Row(E_Row.LOCAL_HAND)[0]);
                game.Until(() => Board.boardUI.GetCurrentPlayerScore() == 6);
                Put(game, "LEONES_REY", E_CardWho.RIVAL);
                Assert.Equal(7, Board.boardUI.GetCurrentRivalScore());
                game.Until(() => GameHost.GetField<UnityEngine.UI.Text>(Board.boardUI.scoresUI, "scorePlayerTXT").text == "6");
            }
        }

        [Fact]
        public void AfterOneSidePassesTheOtherPlaysOnUntilItPasses()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Quiet, Enumerable.Repeat("MER_Wolf", 10).ToArray());
                Put(game, "LEONES_REY", E_CardWho.LOCAL);
                int before = Row(E_Row.RIVAL_FIELD).Count;
                Pass(game);
                bool localPlayed = false;
                game.Until(() => { localPlayed |= LocalCanPlay(); return Bout > 1; }, 60);
                // The bot played wolf after wolf alone until its 9 passed the 7, then passed.
                Assert.False(localPlayed);
                Assert.True(before <= 1);
                Assert.Equal(9, Board.boardUI.GetRivalScoreForBout(0));
                Assert.Equal(E_Turn.RIVAL, Board.GetCurrentTurnState());
            }
        }

        [Fact]
        public void ATiedBoutFlipsTheTurnAndAWinWithATieEndsTheMatchAfterTwoBouts()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Quiet, Quiet);
                Put(game, "THU_Lancer", E_CardWho.LOCAL);
                Put(game, "MER_Wolf", E_CardWho.RIVAL);
                bool localEnds = LogicController.CheckIfUserOrRivalPassed();
                Assert.Equal(!localEnds, EndBout(game));
                Put(game, "MER_Captain", E_CardWho.LOCAL);
                Put(game, "MER_Wolf", E_CardWho.RIVAL);
                EndBout(game);
                game.Until(() => ResultsOpen(game));
                Assert.Equal(2, Bout);
                GameRecord record = game.Host.Server.State.Games.Last();
                game.Until(() => record.Finished == 1);
                Assert.Equal(new[] { 3, 5, 0, 1 }, new[] { record.P1.Round1, record.P1.Round2, record.P1.Round3, record.P1.Rounds });
                Assert.Equal(new[] { 3, 3, 0, 0 }, new[] { record.P2.Round1, record.P2.Round2, record.P2.Round3, record.P2.Rounds });
            }
        }

        [Fact]
        public void TheBoutWinnerStartsTheNextAndOneEachGoesToAThirdSettledByTheScores()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Quiet, Quiet);
                Put(game, "MER_Captain", E_CardWho.LOCAL);
                Put(game, "THU_Lancer", E_CardWho.RIVAL);
                Assert.True(EndBout(game));
                Put(game, "MER_Hound", E_CardWho.LOCAL);
                Put(game, "LEG_Centurio", E_CardWho.RIVAL);
                Assert.False(EndBout(game));
                Assert.Equal(3, Bout);
                Put(game, "MER_Enforcers", E_CardWho.LOCAL);
                Put(game, "LEONES_MELENA", E_CardWho.RIVAL);
                EndBout(game);
                // One bout each and a tie: 5 + 2 + 4 = 11 against 3 + 6 + 4 = 13.
                game.Until(() => ResultsOpen(game));
                Assert.Equal(I2.Loc.ScriptLocalization.Get("UI/DERROTA").ToUpper(), game.Screen<ResultingScreen>().labelResult.text);
                GameRecord record = game.Host.Server.State.Games.Last();
                game.Until(() => record.Finished == 1);
                Assert.Equal(new[] { 5, 2, 4, 1 }, new[] { record.P1.Round1, record.P1.Round2, record.P1.Round3, record.P1.Rounds });
                Assert.Equal(new[] { 3, 6, 4, 1 }, new[] { record.P2.Round1, record.P2.Round2, record.P2.Round3, record.P2.Rounds });
            }
        }

        [Fact]
        public void AnAnchoredCardStaysOnTheFieldForTheNextBout()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Quiet, Quiet);
                Put(game, "THU_Colossus", E_CardWho.LOCAL);
                Put(game, "MER_Wolf", E_CardWho.LOCAL);
                Put(game, "LEG_Centurio", E_CardWho.RIVAL);
                EndBout(game);
                Assert.Equal(new[] { "THU_Colossus" }, Row(E_Row.LOCAL_FIELD).Select(c => c.GetId()));
                Assert.Empty(Row(E_Row.RIVAL_FIELD));
                Assert.Equal(new[] { "MER_Wolf" }, Board.GetCementery(E_CardWho.LOCAL).Select(c => c.id));
            }
        }

        [Fact]
        public void PowerSkillDamagesTheTouchedTarget()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Enumerable.Repeat("THU_BlasterM", 10).ToArray(), Quiet);
                CardController wolf = Put(game, "MER_Wolf", E_CardWho.RIVAL);
                CardController rey = Put(game, "LEONES_REY", E_CardWho.RIVAL);
                PlayOn(game, rey);
                game.Until(() => Board.boardUI.GetCurrentRivalScore() == 8);
                Assert.Equal(new[] { 3, 5 }, new[] { wolf.GetHP(), rey.GetHP() });
            }
        }

        [Fact]
        public void AttributeSkillGivesTheTouchedCardItsAttribute()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Enumerable.Repeat("MER_MPlayer", 10).ToArray(), Quiet);
                CardController wolf = Put(game, "MER_Wolf", E_CardWho.LOCAL);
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
                StartMatch(game, Enumerable.Repeat("ESTRUCTURA_MOTOVOLADORA", 10).ToArray(), Quiet.Skip(1).Concat(new[] { "MER_Wolf" }).ToArray());
                if (Row(E_Row.RIVAL_HAND).Count == 10)
                    EndBout(game);
                CardController rey = Put(game, "LEONES_REY", E_CardWho.RIVAL);
                PlayOn(game, rey);
                game.Until(() => Row(E_Row.RIVAL_HAND).Contains(rey));
                Assert.Equal(10, Row(E_Row.RIVAL_HAND).Count);
                Assert.DoesNotContain(rey, Row(E_Row.RIVAL_FIELD));
            }
        }

        [Fact]
        public void SpawnSkillSummonsItsCard()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Enumerable.Repeat("MER_ATroops", 10).ToArray(), Quiet);
                Drag(game, Row(E_Row.LOCAL_HAND)[0]);
                game.Until(() => Row(E_Row.LOCAL_FIELD).Count == 2 && LocalCanPlay());
                Assert.Equal(new[] { "MER_ATroops", "MER_Wolf" }, Row(E_Row.LOCAL_FIELD).Select(c => c.GetId()).OrderBy(i => i));
                Assert.Equal(6, Board.boardUI.GetCurrentPlayerScore());
            }
        }

        [Fact]
        public void CloneSkillCopiesTheTouchedCard()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Enumerable.Repeat("LEG_Treason", 10).ToArray(), Quiet);
                CardController rey = Put(game, "LEONES_REY", E_CardWho.RIVAL);
                PlayOn(game, rey);
                game.Until(() => Row(E_Row.LOCAL_FIELD).Count + Row(E_Row.RIVAL_FIELD).Count == 2 && LocalCanPlay());
                Assert.All(Row(E_Row.LOCAL_FIELD).Concat(Row(E_Row.RIVAL_FIELD)), c => Assert.Equal("LEONES_REY", c.GetId()));
            }
        }

        [Fact]
        public void TransformSkillTurnsTheTouchedCardIntoItsCard()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Enumerable.Repeat("MER_Alchemist", 10).ToArray(), Quiet);
                CardController rey = Put(game, "LEONES_REY", E_CardWho.RIVAL);
                PlayOn(game, rey);
                game.Until(() => rey.GetId() == "MER_Wolf" && LocalCanPlay());
                Assert.Equal(3, Board.boardUI.GetCurrentRivalScore());
            }
        }

        [Fact]
        public void OverkillDestroysTheRowAndSummonsWithTheDamageDealt()
        {
            using (TestGame game = new TestGame())
            {
                StartMatch(game, Enumerable.Repeat("THU_BorisS", 10).ToArray(), Quiet);
                Put(game, "MER_Wolf", E_CardWho.RIVAL);
                Put(game, "MER_Hound", E_CardWho.RIVAL);
                Drag(game, Row(E_Row.LOCAL_HAND)[0]);
                game.Until(LocalCanPlay, 60);
                // Both cards die (3 + 2 damage) and a Boris is summoned with 5 + 5, where the card's
                // rows say (the rival's field).
                CardController summoned = Row(E_Row.LOCAL_FIELD).Concat(Row(E_Row.RIVAL_FIELD)).Single(c => c.GetHP() == 10);
                Assert.Equal("THU_BorisS", summoned.GetId());
                Assert.Equal(new[] { "MER_Hound", "MER_Wolf" }, Board.GetCementery(E_CardWho.RIVAL).Select(c => c.id).OrderBy(i => i));
            }
        }

        [Fact]
        public void BotPlaysTheCardWorthMostOnTheTargetWorthMost()
        {
            using (TestGame game = new TestGame())
            {
                // Fire (4 damage) is worth more than a wolf; on the 7 king it takes 4, on the wolf 3.
                StartMatch(game, Quiet, new[] { "MER_SFire" }.Concat(Enumerable.Repeat("MER_Wolf", 9)).ToArray());
                CardController rey = Put(game, "LEONES_REY", E_CardWho.LOCAL);
                CardController wolf = Put(game, "MER_Wolf", E_CardWho.LOCAL);
                Pass(game);
                game.Until(() => !Row(E_Row.RIVAL_HAND).Any(c => c.GetId() == "MER_SFire") && Board.boardUI.GetCurrentPlayerScore() < 10, 30);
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
                Put(game, "LEONES_REY", E_CardWho.RIVAL);
                Board.ForceWinner(E_PlayerType.LOCAL);
                Assert.True(game.Screen<ResultingScreen>().isOpen);
                Assert.Equal(I2.Loc.ScriptLocalization.Get("UI/VICTORIA").ToUpper(), game.Screen<ResultingScreen>().labelResult.text);
                GameRecord record = game.Host.Server.State.Games.Last();
                game.Until(() => record.Finished == 1);
                Assert.Equal(new[] { 3, 0 }, new[] { record.P1.Rounds, record.P2.Rounds });
                Assert.Equal(1, user.GamesWonIA);
                Assert.True(user.Gold > gold);
            }
        }

        // ---- the match as the player sees it ----

        static BoardController Board { get { return BoardController.instance; } }
        static int Bout { get { return Board.GetCurrentBout(); } }

        static bool InMatch
        {
            get { return Object.FindObjectOfType<BoardController>() != null && Board.GetGameClient() != null; }
        }

        static ClientController Controller(string side)
        {
            return GameHost.GetField<ClientController>(Board.GetGameClient(), side);
        }

        static List<CardController> Row(E_Row row)
        {
            return LogicController.GetCardsFromRow(row);
        }

        static bool ResultsOpen(TestGame game)
        {
            return InMatch && game.Screen<ResultingScreen>().isOpen;
        }

        static bool LocalCanPlay()
        {
            ClientControllerLocal local = InMatch && Board.CheckLocalTurn() ? Controller("_clientControllerLocal") as ClientControllerLocal : null;
            return local != null && GameHost.GetField<bool>(local, "_enableControls") && GameHost.GetField<object>(local, "_interactionState").ToString() == "NONE";
        }

        static void SignIn(TestGame game)
        {
            BoardScene.BuildOnGameplayLoad();
            game.SignInToMenu();
            // The menu scene's buttons that MenuScreen finds by name, for a host that lacks them.
            foreach (string name in new[] { "BtnUserBackground", "BtnMissions", "BtnCards", "BtnNews", "BtnFriends", "BtnRanking", "BtnAddFriends", "BtnStore" })
                if (GameObject.Find(name) == null)
                    new GameObject(name).AddComponent<UnityEngine.UI.Button>();
        }

        /// <summary>
        /// A tap on the starter deck in SelectDeckScreen's list.
        /// </summary>
        static void TapDeck(TestGame game)
        {
            int deck = UserDataController.instance.userData.decks[0].Id;
            Func<SelectDeckView> view = () => Object.FindObjectsOfType<SelectDeckView>().FirstOrDefault(v => v.Id == deck);
            game.Until(() => view() != null);
            view().OnPointerUp(null);
        }

        /// <summary>
        /// Signs in, takes the mission to SelectDeckScreen and taps the starter deck; the shuffled
        /// decks that games/new answered may be swapped for the given lists before the board deals
        /// them (the last ten of a list make the hand); a chosen rival leads LEG_FrancesOA, whose
        /// freeze the bot finds worth nothing. Returns once the local side may play.
        /// </summary>
        static void StartMatch(TestGame game, string[] local = null, string[] rival = null)
        {
            SignIn(game);
            game.Host.Tap("MissionItemUI", "OnPointerDown");
            TapDeck(game);
            game.Until(() => UserDataController.instance.newGameResponse != null && UserDataController.instance.newGameResponse.Id != 0);
            BackEndManager.NewGameResponse response = UserDataController.instance.newGameResponse;
            response.CardsLocalShuffled = local != null ? local.ToList() : response.CardsLocalShuffled;
            response.CardsRivalShuffled = rival != null ? rival.ToList() : response.CardsRivalShuffled;
            response.HeroRival = rival != null ? "LEG_FrancesOA" : response.HeroRival;
            game.Until(LocalCanPlay, 60);
        }

        /// <summary>
        /// A card of the catalogue spawned onto its owner's field, as the skills spawn cards.
        /// </summary>
        static CardController Put(TestGame game, string id, E_CardWho who)
        {
            E_Row row = who == E_CardWho.LOCAL ? E_Row.LOCAL_FIELD : E_Row.RIVAL_FIELD;
            CardController card = LogicController.CreateNewCard(UserDataController.instance.cardsDDBB.GetCard(id), Row(row).Count, who, row);
            bool done = false;
            Board.SpawnCardAt(card, Row(row).Count, row, who, () => done = true);
            game.Until(() => done);
            Board.UpdateScores();
            return card;
        }

        /// <summary>
        /// The pass button; returns at the next bout's first local turn (or the results) and tells
        /// whether the local side starts that bout.
        /// </summary>
        static bool EndBout(TestGame game)
        {
            int bout = Bout;
            Pass(game);
            game.Until(() => Bout > bout || ResultsOpen(game), 60);
            bool localStarts = Board.CheckLocalTurn();
            game.Until(() => LocalCanPlay() || ResultsOpen(game), 60);
            return localStarts;
        }

        static void Pass(TestGame game)
        {
            game.Host.Tap("TurnsAndBoutUI", "PassBoutButton");
        }

        /// <summary>
        /// A card that a skill offers the local player as its target.
        /// </summary>
        static CardController Offered()
        {
            return !InMatch ? null : Row(E_Row.LOCAL_FIELD).Concat(Row(E_Row.RIVAL_FIELD))
                .FirstOrDefault(c => c.CheckIfTargetIsEnabled() && GameHost.GetField<Action<CardController>>(c, "onTouchedAsTarget") != null);
        }

        /// <summary>
        /// A finger on a card: Unity sends the card OnMouseDown.
        /// </summary>
        static void Touch(CardController card)
        {
            typeof(CardController).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(card, null);
        }

        /// <summary>
        /// Drags the hand's first card onto the field and touches the target its skill offers.
        /// </summary>
        static void PlayOn(TestGame game, CardController target)
        {
            Drag(game, Row(E_Row.LOCAL_HAND)[0]);
            game.Until(() => target.CheckIfTargetIsEnabled());
            Touch(target);
        }

        /// <summary>
        /// The local side drags a card from its hand onto its row as a finger would: pressed on the
        /// card (what the controller's ray pick does), moved past the drag threshold to the right of
        /// the field, released; the controller's own drag states play it.
        /// </summary>
        static void Drag(TestGame game, CardController card)
        {
            ClientControllerLocal local = (ClientControllerLocal)Controller("_clientControllerLocal");
            FieldInfo state = typeof(ClientControllerLocal).GetField("_interactionState", BindingFlags.Instance | BindingFlags.NonPublic);
            Input.mousePosition = card.GetCurrentPosition();
            GameHost.SetField(local, "selectedCard", card);
            GameHost.SetField(local, "_cardSelectedInitPosition", Input.mousePosition);
            typeof(ClientControllerLocal).GetMethod("OnTouch", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(local, new object[] { card });
            state.SetValue(local, Enum.Parse(state.FieldType, "SELECTED_CARD"));
            Input.mousePosition = new Vector3(3f, 0f, 3f);
            game.Until(() => state.GetValue(local).ToString() == "DRAGGING_CARD");
            game.Host.RunFrames(0.2f);
            Input.SetMouseButtonUpForNextFrame(0);
            game.Until(() => state.GetValue(local).ToString() == "NONE");
        }
    }
}
