/*
 * Drives the game through online matches against a scripted opponent. Each test builds a veteran
 * player and opens a room through the menus. A Rival object then connects to the host's relay over
 * TCP, exchanging one JSON object per line, and calls the host's HTTP server with signed forms.
 * Meet chains WaitInARoom, the rival's join, its signup and games/new call, and its Player2Ready
 * property, then waits until the local side can act. Tests then interleave game actions (drags,
 * taps) with rival.Raise calls, and poll the relay events the rival received and the server's
 * stored records to check card moves, passes, disconnections and turn timeouts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using obsaren.game;
using UnityEngine;
using UnityEngine.UI;
using welvalin.core;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class OnlineTests
    {
        /// <summary>
        /// The other player as a second Photon client would be: raw relay messages shaped as the
        /// game's own PhotonNetwork and OnlinePhoton send them, and server requests signed as its
        /// BackEndManager signs them.
        /// </summary>
        private sealed class Rival : IDisposable
        {
            private readonly TcpClient client = new TcpClient();
            private readonly StreamWriter writer;
            /// <summary>
            /// Filled by the reader thread and drained only by Get on the test thread;
            /// ConcurrentQueue lets both threads use it without a lock.
            /// </summary>
            private readonly ConcurrentQueue<JObject> incoming = new ConcurrentQueue<JObject>();
            /// <summary>
            /// Every message drained so far, in arrival order, so Get can still find the latest
            /// match after later, unrelated messages have arrived.
            /// </summary>
            private readonly List<JObject> received = new List<JObject>();
            private readonly string serverUrl;

            public Rival(TestGame game)
            {
                serverUrl = game.Host.Server.Url;
                // Connects synchronously to the relay on loopback, so the constructor throws if
                // the relay isn't listening.
                client.Connect("127.0.0.1", game.Host.Relay.Port);
                // UTF8Encoding(false) writes no byte-order mark, and NewLine "\n" ends each JSON
                // object with a bare newline, so each WriteLine is one message; AutoFlush sends it
                // at once.
                writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                StreamReader reader = new StreamReader(client.GetStream());
                // Background reader: each line from the relay is parsed as one JSON object and
                // queued. The loop ends when ReadLine returns null. An IOException from a closed
                // socket after Dispose is swallowed, so the thread ends quietly, and as a
                // background thread it never keeps the test process alive.
                new Thread(() =>
                {
                    try
                    {
                        for (string line; (line = reader.ReadLine()) != null; )
                            incoming.Enqueue(JObject.Parse(line));
                    }
                    catch (IOException) { }
                }) { IsBackground = true }.Start();
            }

            public void Send(JObject op)
            {
                // Formatting.None keeps the object on a single line, which the line-per-message
                // protocol needs.
                writer.WriteLine(op.ToString(Newtonsoft.Json.Formatting.None));
            }

            // An event as OnlinePhoton.SendData raises it; to: 0 others, 1 all.
            public void Raise(OnlinePhoton.E_ActionCodes code, int to, params object[] keysAndValues)
            {
                // For example, Raise(SYNC_TURNS, 1) sends op "raise", SYNC_TURNS's number as code,
                // content ["h",[]] and to 1.
                Send(new JObject { ["op"] = "raise", ["code"] = (int)code, ["content"] = Table(keysAndValues), ["to"] = to });
            }

            // A Hashtable as the stand-in's wire format tags it.
            public static JArray Table(params object[] keysAndValues)
            {
                JArray pairs = new JArray();
                // Keys and values alternate; an odd count makes keysAndValues[i + 1] throw
                // IndexOutOfRangeException.
                for (int i = 0; i < keysAndValues.Length; i += 2)
                    pairs.Add(new JArray(Tag(keysAndValues[i]), Tag(keysAndValues[i + 1])));
                // For example, Table("Player2Ready", true) gives
                // ["h",[[["s","Player2Ready"],["b",true]]]].
                return new JArray("h", pairs);
            }

            public JObject Get(string ev, OnlinePhoton.E_ActionCodes? code = null)
            {
                // Moves everything the reader thread has queued into received before searching, so
                // a call sees every message up to now and never blocks.
                while (incoming.TryDequeue(out JObject m))
                    received.Add(m);
                // Returns the newest message whose ev matches and, when code is given, whose code
                // matches too. It returns null while none has arrived, which is what callers poll
                // in game.Until.
                return received.LastOrDefault(m => (string)m["ev"] == ev && (code == null || (int)m["code"] == (int)code));
            }

            // The value of key in a received event's content.
            public static JToken Value(JObject ev, string key)
            {
                // content is ["h", pairs], so [1] is the pairs array, pair[0][1] is the key
                // without its tag and [1][1] the value without its tag. First throws
                // InvalidOperationException if the key is absent.
                return ev["content"][1].First(pair => (string)pair[0][1] == key)[1][1];
            }

            // A signed server call; "deck" and "ia" are not signed, as in BackEndManager.
            public JObject Call(string path, params string[] fields)
            {
                // Every form carries the api key and the fixed timestamp "1", and both also begin
                // the signed string.
                Dictionary<string, string> form = new Dictionary<string, string> { { "api_key", Server.ApiKey }, { "ts", "1" } };
                StringBuilder signed = new StringBuilder(Server.ApiKey + "1");
                for (int i = 0; i < fields.Length; i += 2)
                {
                    form[fields[i]] = fields[i + 1];
                    // Only values are signed, never field names, so field order changes the
                    // signature; a repeated name overwrites the form entry but is signed twice.
                    if (fields[i] != "deck")
                        signed.Append(fields[i + 1]);
                }
                // The signed string is ApiKey + "1" + each value except deck + SecretKey. For
                // games/new that is ApiKey, 1, the session and the room, then SecretKey, with the
                // deck id left out.
                form["signature"] = Server.Sign(signed.Append(Server.SecretKey).ToString());
                // Blocks on .Result for both the POST and the body; the response must be JSON, or
                // JObject.Parse throws.
                using (HttpClient http = new HttpClient())
                    return JObject.Parse(http.PostAsync(serverUrl + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
            }

            public void Dispose()
            {
                // Closing the socket is how the rival leaves: the reader thread ends and the relay
                // sees the connection drop.
                client.Close();
            }

            private static JToken Tag(object value)
            {
                // Only bool, int and string get their own tags; any other non-null type fails the
                // string cast with InvalidCastException.
                return value is bool b ? new JArray("b", b) : value is int i ? new JArray("i", i) : (JToken)new JArray("s", (string)value);
            }
        }

        /// <summary>
        /// A player past the onboarding (4 missions) at the missions screen, with the gameplay scene's
        /// board built when it loads.
        /// </summary>
        private static TestGame Veteran()
        {
            string dataDir;
            // The first launch signs up so the server has a user; disposing it leaves its data
            // directory for the second launch.
            using (TestGame first = new TestGame())
            {
                first.SignInToMenu();
                // Users[0] is the only user, created by the first launch's signup.
                first.Host.Server.State.Users[0].MissionsFinished = 4;
                // Saved so the edit outlives the first TestGame; the second launch then logs in
                // with the saved session and reads MissionsFinished 4.
                first.Host.Server.Save();
                dataDir = first.DataDir;
            }
            TestGame game = new TestGame(dataDir);
            // Core and its screens are checked before Screen<MissionsScreen>(), so the lookup
            // isn't made before they exist.
            game.Until(() => Core.instance != null && Core.instance.screens != null && game.Screen<MissionsScreen>().isOpen);
            return game;
        }

        /// <summary>
        /// Menu, online, the first deck: the online screen connects, makes a room and registers it.
        /// </summary>
        private static string WaitInARoom(TestGame game)
        {
            game.Host.Tap("MissionsScreen", "BtnBack");
            game.Until(() => game.Screen<MenuScreen>().isOpen);
            game.Host.Tap("MenuScreen", "BtnOnline");
            // The first deck's id is kept so its view is found by id rather than by position.
            int deck = UserDataController.instance.userData.decks[0].Id;
            game.Until(() => Object.FindObjectsOfType<SelectDeckView>().Any(v => v.Id == deck));
            // Tap takes the view's index within FindObjectsOfType's result, as a string, so the
            // index is looked up from that same call.
            game.Host.Tap("SelectDeckView", "OnPointerUp", Object.FindObjectsOfType<SelectDeckView>().ToList().FindIndex(v => v.Id == deck).ToString());
            // Ends only when the client is in a room and the server holds a game whose Room is
            // that room's name, meaning the room was registered.
            game.Until(() => PhotonNetwork.room != null && game.Host.Server.State.Games.Any(g => g.Room == PhotonNetwork.room.Name));
            return PhotonNetwork.room.Name;
        }

        /// <summary>
        /// The rival joins the room, registers it with its own deck and raises Player2Ready; both
        /// load the match, the game as player 1, whose turn it is.
        /// </summary>
        private static Rival Meet(TestGame game)
        {
            string room = WaitInARoom(game);
            Rival rival = new Rival(game);
            // joinRandom puts the rival into an open room; the assert below checks it is the
            // game's room.
            rival.Send(new JObject { ["op"] = "joinRandom", ["nick"] = "rival" });
            game.Until(() => rival.Get("joined") != null, 5);
            Assert.Equal(room, (string)rival.Get("joined")["name"]);
            // Empty platform ids sign up a fresh user; the returned Session_UUID is used to find
            // its record and for the next call.
            string session = (string)rival.Call("user/signup", "psuuid", "", "gcuuid", "", "fbui", "", "fbat", "", "email", "", "nickname", "Rival")["Session_UUID"];
            // The rival has no client-side data, so the deck id to register comes from the
            // server's record.
            UserRecord user = game.Host.Server.State.Users.Find(u => u.Session_UUID == session);
            // games/new with the same room registers the rival's side of the game; Success must be
            // 1.
            Assert.Equal(1, (int)rival.Call("games/new", "session_uuid", session, "room", room, "deck", user.Decks[0].Id.ToString())["Success"]);
            // Player2Ready as a room property starts the match on both ends.
            rival.Send(new JObject { ["op"] = "props", ["props"] = Rival.Table("Player2Ready", true) });
            // Up to 30 s for the scene to load and LocalCanPlay to become true.
            game.Until(LocalCanPlay, 30);
            return rival;
        }

        private static ClientControllerLocal Local
        {
            // Reads the board game client's private _clientControllerLocal field by reflection.
            get { return (ClientControllerLocal)GameHost.GetField<ClientController>(BoardController.instance.GetGameClient(), "_clientControllerLocal"); }
        }

        private static bool LocalCanPlay()
        {
            // False while no board is loaded, it has no client yet, or it is the rival's turn;
            // this order keeps BoardController.instance from being used before a board exists.
            if (Object.FindObjectOfType<BoardController>() == null || BoardController.instance.GetGameClient() == null || !BoardController.instance.CheckLocalTurn())
                return false;
            ClientControllerLocal local = Local;
            // Controls enabled and interaction state NONE means a drag or a pass is accepted now.
            return local != null && GameHost.GetField<bool>(local, "_enableControls") && GameHost.GetField<object>(local, "_interactionState").ToString() == "NONE";
        }

        private static CardController PlainCard(E_Row hand)
        {
            // The first hand card that is neither a spell nor needs a target, so a drag plays it
            // with no further input; First throws if the hand has none.
            return LogicController.GetCardsFromRow(hand).First(c => !c.CheckIsSpell() && !c.CheckForTargetSkills());
        }

        [Fact]
        public void TwoPlayersMeetEachCardPlayedArrivesOnTheOtherSideAndPassesEndTheGame()
        {
            using (TestGame game = Veteran())
            using (Rival rival = Meet(game))
            {
                // One game for the room, with both players' decks; the game's side is player 1.
                GameRecord record = Assert.Single(game.Host.Server.State.Games, g => g.Room == PhotonNetwork.room.Name);
                // Shuffled decks on both sides show that both games/new calls reached the server.
                Assert.NotEmpty(record.P1.Shuffled);
                Assert.NotEmpty(record.P2.Shuffled);
                Assert.Equal(E_GameMode.ONLINE, UserDataController.instance.getGameModeSelected());
                Assert.Equal(1, UserDataController.instance.playerIdOnline);

                // The local card goes out as the rival's card on the rival's field, same position.
                CardController card = PlainCard(E_Row.LOCAL_HAND);
                game.Drag(card);
                game.Until(() => rival.Get("event", OnlinePhoton.E_ActionCodes.CARD_PLAYED) != null, 5);
                JObject played = rival.Get("event", OnlinePhoton.E_ActionCodes.CARD_PLAYED);
                // The message carries the same card id and board position the game holds locally.
                Assert.Equal(card.GetId(), (string)Rival.Value(played, "ID"));
                Assert.Equal((int)E_Row.RIVAL_FIELD, (int)Rival.Value(played, "RowDestination"));
                Assert.Equal(card.GetPositionID(), (int)Rival.Value(played, "PositionID"));
                // The game's own board keeps the card on its local field.
                Assert.Contains(card, LogicController.GetCardsFromRow(E_Row.LOCAL_FIELD));

                // Both sides sync the turn; the rival's card arrives as a card of the rival's hand.
                game.Until(() => rival.Get("event", OnlinePhoton.E_ActionCodes.SYNC_TURNS) != null, 10);
                // to 1 sends the rival's SYNC_TURNS to all players, completing the sync that hands
                // the turn to the rival.
                rival.Raise(OnlinePhoton.E_ActionCodes.SYNC_TURNS, 1);
                game.Until(() => !BoardController.instance.CheckLocalTurn(), 10);
                // The rival's hand also exists on the local board, so a real card id and HP are
                // taken from it for the message.
                CardController rivalCard = PlainCard(E_Row.RIVAL_HAND);
                // Rows are given from each side's view: RowFrom LOCAL_HAND is the rival's own
                // hand, and RowDestination RIVAL_FIELD is the game's view. PositionID 0 is checked
                // below, and to 0 sends the event only to the game.
                rival.Raise(OnlinePhoton.E_ActionCodes.CARD_PLAYED, 0, "ID", rivalCard.GetId(), "PositionID", 0, "PositionIDInitCard", rivalCard.GetPositionID(),
                    "RowDestination", (int)E_Row.RIVAL_FIELD, "CardUniqueId", 1000, "IsLocal", false, "HpModified", rivalCard.GetHP(), "RowFrom", (int)E_Row.LOCAL_HAND, "WhoSync", 2);
                game.Until(() => LogicController.GetCardsFromRow(E_Row.RIVAL_FIELD).Contains(rivalCard), 10);
                Assert.Equal(0, rivalCard.GetPositionID());
                // A second SYNC_TURNS after the rival's play hands the turn back to the game.
                rival.Raise(OnlinePhoton.E_ActionCodes.SYNC_TURNS, 1);

                // Passes, the local one sent as ENDBOUT, until the game ends and says so.
                while (!game.Screen<ResultingScreen>().isOpen)
                {
                    game.Until(() => LocalCanPlay() || !BoardController.instance.CheckLocalTurn() || game.Screen<ResultingScreen>().isOpen, 30);
                    if (LocalCanPlay())
                        game.Host.Tap("TurnsAndBoutUI", "PassBoutButton");
                    else if (!game.Screen<ResultingScreen>().isOpen)
                        rival.Raise(OnlinePhoton.E_ActionCodes.ENDBOUT, 0, "IsLocal", false, "ClientPassed", true);
                    game.Host.RunFrames(6);
                }
                // The newest ENDBOUT from the game carries ClientPassed true, so the local pass
                // went out as ENDBOUT.
                Assert.True((bool)Rival.Value(rival.Get("event", OnlinePhoton.E_ActionCodes.ENDBOUT), "ClientPassed"));
                game.Until(() => rival.Get("event", OnlinePhoton.E_ActionCodes.END_GAME) != null, 5);
                // P1.Reported reaching 1 shows the game's side reported the finished match to the
                // server.
                game.Until(() => record.P1.Reported == 1, 10);
            }
        }

        [Fact]
        public void ALeaderPlayedArrivesOnTheOtherSide()
        {
            using (TestGame game = Veteran())
            using (Rival rival = Meet(game))
            {
                // The leader slides in to its place over the first second.
                game.Host.RunFrames(1f);
                // The drag comes only after that second, so it starts from the leader's final
                // place.
                game.Drag(BoardController.instance.LocalHero);
                game.Until(() => rival.Get("event", OnlinePhoton.E_ActionCodes.CARD_PLAYED) != null, 10);
                Assert.Equal((int)E_Row.HERO, (int)Rival.Value(rival.Get("event", OnlinePhoton.E_ActionCodes.CARD_PLAYED), "RowFrom"));
            }
        }

        [Fact]
        public void ARivalWhoLeavesMidMatchLosesAndALostConnectionLosesForTheLocalPlayer()
        {
            using (TestGame game = Veteran())
            using (Rival rival = Meet(game))
            {
                // Closes the rival's socket mid-match; the Dispose at the end of the using block
                // closes it again.
                rival.Dispose();
                game.Until(() => game.Screen<ResultingScreen>().isOpen, 10);
                UserRecord me = game.Host.Server.State.Users[0];
                // games/finish with wbd=1: a win whatever the score.
                game.Until(() => me.GamesPlayedOnline == 1, 10);
                Assert.Equal(1, me.GamesWonOnline);
            }
            // A fresh veteran and match, and this time the relay itself stops, so the game loses
            // its own connection.
            using (TestGame game = Veteran())
            using (Rival rival = Meet(game))
            {
                game.Host.Relay.Stop();
                game.Until(() => game.Screen<ResultingScreen>().isOpen, 10);
                UserRecord me = game.Host.Server.State.Users[0];
                game.Until(() => me.GamesPlayedOnline == 1, 10);
                Assert.Equal(0, me.GamesWonOnline);
                // rivalDisconnected stays false because the lost connection is the local player's;
                // the timeout test sees it set.
                Assert.False(UserDataController.instance.rivalDisconnected);
            }
        }

        [Fact]
        public void ARivalWhoLetsItsTurnTimeOutLoses()
        {
            using (TestGame game = Veteran())
            using (Rival rival = Meet(game))
            {
                game.Drag(PlainCard(E_Row.LOCAL_HAND));
                game.Until(() => rival.Get("event", OnlinePhoton.E_ActionCodes.SYNC_TURNS) != null, 10);
                rival.Raise(OnlinePhoton.E_ActionCodes.SYNC_TURNS, 1);
                // After the game's play and the rival's SYNC_TURNS to all, the turn is the
                // rival's.
                game.Until(() => !BoardController.instance.CheckLocalTurn(), 10);
                // Marks the start of the rival's turn in game time.
                float start = Time.timeSinceLevelLoad;
                // The rival stays silent on its turn.
                game.Until(() => game.Screen<ResultingScreen>().isOpen, AppLauncher.instance.TimeperTurnRivalSeconds + 10);
                // The result must not come more than a second before the limit, which leaves room
                // for frames between the turn change and start.
                Assert.True(Time.timeSinceLevelLoad - start >= AppLauncher.instance.TimeperTurnRivalSeconds - 1);
                Assert.True(UserDataController.instance.rivalDisconnected);
                UserRecord me = game.Host.Server.State.Users[0];
                game.Until(() => me.GamesPlayedOnline == 1, 10);
                Assert.Equal(1, me.GamesWonOnline);
            }
        }

        [Fact]
        public void WhileWaitingRecentGamesAreListedAndBackAbandonsTheRoomsGame()
        {
            using (TestGame game = Veteran())
            {
                // A finished online game from another room is added before the room is made; the
                // count of 1 below is this entry.
                game.Host.Server.State.Games.Add(new GameRecord { Id = 500, Online = true, Finished = 1, Room = "earlier" });
                string room = WaitInARoom(game);
                game.Until(() => GameHost.GetField<List<OnlineGameItem>>(game.Screen<OnlineScreen>(), "onlineGamesList").Count == 1);
                game.Host.Tap("OnlineScreen", "BtnBack");
                game.Until(() => game.Screen<SelectDeckScreen>().isOpen);
                // Going back sets the room's own game to Finished 2 on the server and disconnects
                // PhotonNetwork.
                game.Until(() => game.Host.Server.State.Games.Find(g => g.Room == room).Finished == 2, 5);
                Assert.False(PhotonNetwork.connected);
            }
        }
    }
}
