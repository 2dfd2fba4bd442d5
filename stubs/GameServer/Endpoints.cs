// Stand-in for the game's back-end server: the endpoints BackEndManager calls, answered in the shapes the game parses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class Server
    {
        static readonly object Ok = new { Success = 1 };
        static readonly object Fail = new { Success = 0 };

        static object Refuse(out int status, int code, string error)
        {
            status = code;
            return new { Success = 0, Error = error };
        }

        // Called under the lock; a string reply is sent as it is, anything else as JSON.
        object Dispatch(string path, Dictionary<string, string> f, out int status)
        {
            status = 200;
            if (path == "maintenance.state") return State.Maintenance == 1 ? "1" : "0";
            if (Get(f, "api_key") != ApiKey) return Refuse(out status, 403, "bad api key");
            if (path == "config/checkapiversion") return State.ApiVersion.ToString();
            if (!SignatureOk(path, f)) return Refuse(out status, 403, "bad signature");
            if (path == "user/signup") return Signup(f);
            if (path == "user/login") return Login(f);

            UserRecord u = FindUserBySession(Get(f, "session_uuid"));
            if (u == null) return Refuse(out status, 403, "unknown session");
            switch (path)
            {
                case "user": return UserReply(u);
                case "user/linkaccount": return LinkAccount(u, f);
                case "user/unlinkaccount":
                    if (f.ContainsKey("ps")) u.Psuuid = "";
                    else if (f.ContainsKey("gc")) u.Gcuuid = "";
                    else u.Fbui = "";
                    return Ok;
                case "user/nickname":
                    string nickname = Get(f, "nickname").Trim();
                    if (nickname.Length == 0 || nickname.Length > 24) return Fail;
                    u.Nickname = nickname;
                    return Ok;
                case "user/onboarding": return Onboarding(u, f);
                case "user/refer": return Refer(u, f);
                case "user/fbfriends":
                    List<string> ids = Get(f, "fbids").Split(',').Where(s => s.Length > 0).ToList();
                    return new { FacebookFriends = State.Users.Where(x => x != u && ids.Contains(x.Fbui)).Select(UserItem).ToList() };
                case "user/profile":
                    UserRecord other = State.Users.Find(x => x.Static_UUID == Get(f, "static_uuid"));
                    return other == null ? Refuse(out status, 404, "unknown user") : Profile(other);
                case "rankings/top":
                    return new { Ranking = State.Users.OrderByDescending(x => x.Trophies).ThenBy(x => x.Id).Take(50).Select(UserItem).ToList() };
                case "games/new": return NewGame(u, f);
                case "games/update": return UpdateGame(u, f);
                case "games/finish": return FinishGame(u, f);
                case "games/exit": return ExitGame(u, f);
                case "games/onlinestatus": return OnlineStatus();
                case "decks/new": return NewDeck(u, f);
                case "decks/update": return UpdateDeck(u, f);
                case "decks/delete":
                    return u.Decks.RemoveAll(d => d.Id == Int(f, "deck")) > 0 ? Ok : Fail;
                case "packs": return PackCards(u, f);
                case "packs/open": return OpenPack(u, f);
                case "missions/getreward":
                    // Rewards are given when a mission completes; this only confirms a finished one.
                    return u.MissionsAnimationsPending.Exists(m => m.Id == Int(f, "mission")) ? Ok : Fail;
                case "missions/animationdone":
                    u.MissionsAnimationsPending.Clear();
                    return Ok;
                case "store/packages": return new { Store.StorePackagesAvailable };
                case "store/purchase": return Purchase(u, f);
                case "config/ranks": return new { Ranks.Ranks };
                case "config/news": return new { News.News };
                case "config/cards": return CardsJson;
                case "collection/setnewcardviewed":
                    CardEntry seen = u.Collection.Find(c => c.Id == Get(f, "card"));
                    if (seen != null) seen.New = 0;
                    return new { Success = seen != null ? 1 : 0, Card = Get(f, "card") };
                case "collection/craftcard": return CraftCard(u, f);
                case "collection/craftall": return CraftAll(u);
            }
            return Refuse(out status, 404, "unknown endpoint " + path);
        }

        #region User

        UserRecord FindLinked(Dictionary<string, string> f)
        {
            string ps = Get(f, "psuuid"), gc = Get(f, "gcuuid"), fb = Get(f, "fbui");
            return State.Users.Find(x => (ps != "" && x.Psuuid == ps) || (gc != "" && x.Gcuuid == gc) || (fb != "" && x.Fbui == fb));
        }

        // A new user, unless one is already linked to the given psuuid/gcuuid/fbui.
        object Signup(Dictionary<string, string> f)
        {
            UserRecord u = FindLinked(f);
            if (u == null)
            {
                u = new UserRecord
                {
                    Id = NextId(), Session_UUID = Guid.NewGuid().ToString(), Static_UUID = Guid.NewGuid().ToString("N"),
                    Psuuid = Get(f, "psuuid"), Gcuuid = Get(f, "gcuuid"), Fbui = Get(f, "fbui"), Email = Get(f, "email"),
                    Gold = Starter.Gold, Dust = Starter.Dust, SignupDate = DateTime.UtcNow.ToString("yyyy-MM-dd"),
                    Collection = StarterCollection(), LatestNewsId = News.News.Count > 0 ? News.News.Max(n => n.Id) : 0,
                };
                u.Nickname = Get(f, "nickname") != "" ? Get(f, "nickname") : Starter.NicknamePrefix + u.Id;
                foreach (DeckRecord d in Starter.Decks)
                {
                    int faction = FactionId(d.FactionEnum);
                    u.Decks.Add(new DeckRecord { Id = State.NextDeckId++, FactionId = faction, FactionEnum = d.FactionEnum, Hero = d.Hero, Name = d.Name, Cards = Copy(d.Cards) });
                }
                u.CardAvatar = u.Decks.Count > 0 ? u.Decks[0].Hero : "";
                for (int i = 0; i < 3; i++)
                {
                    MissionRecord m = i < MissionsData.Onboarding.Count ? NewMission(MissionsData.Onboarding[i], i, i + 1) : NextRegular(u, i);
                    if (m != null) u.Missions.Add(m);
                }
                RefreshMissions(u);
                State.Users.Add(u);
            }
            return new { Success = 1, u.Session_UUID };
        }

        object Login(Dictionary<string, string> f)
        {
            UserRecord u = FindLinked(f) ?? FindUserBySession(Get(f, "session_uuid"));
            return u == null ? Fail : new { Success = 1, u.Session_UUID };
        }

        // The user as obsaren.API.UserDataPersistence reads it.
        object UserReply(UserRecord u)
        {
            RefreshMissions(u);
            RankDef rank = RankOf(u.Trophies);
            List<string> top = TopCards(u);
            return new
            {
                Success = 1, u.Developer, u.Id, u.Gold, u.Dust, u.Trophies, RankId = rank.Id, TrophiesNextRank = NextRankTrophies(u.Trophies),
                u.GamesPlayedIA, u.GamesWonIA, u.GamesPlayedOnline, u.GamesWonOnline, u.MissionsFinished, TopPlayedFactionId = TopFaction(u),
                TopPlayedCard1 = top[0], TopPlayedCard2 = top[1], TopPlayedCard3 = top[2], TopPlayedCard4 = top[3], TopPlayedCard5 = top[4], TopPlayedCard6 = top[5],
                u.LatestNewsId, u.OnboardingTutorial, u.OnboardingTutorialPhase, u.OnboardingCollection, u.OnboardingStore, u.OnboardingPack,
                u.Session_UUID, u.Static_UUID, u.Nickname, u.CardAvatar, u.Email, Rank = "Rank_" + rank.Id, u.SignupDate,
                LastGames = LastGames(u), u.LastReferedNickname, u.Collection, u.Decks, u.Missions,
                PendingPacks2 = PendingPacks(u), u.MissionsAnimationsPending, Store.Promotion,
            };
        }

        // BackEndManager.UserItem, for rankings and friends (another user's session is not given out).
        object UserItem(UserRecord x)
        {
            RankDef rank = RankOf(x.Trophies);
            return new
            {
                x.Trophies, RankId = rank.Id, x.GamesPlayedOnline, x.GamesWonOnline, Session_UUID = "", x.Static_UUID, x.Nickname, x.CardAvatar,
                FacebookUserId = x.Fbui, RankName = "Rank_" + rank.Id, LastGames = LastGames(x),
            };
        }

        object Profile(UserRecord x)
        {
            RankDef rank = RankOf(x.Trophies);
            List<string> top = TopCards(x);
            int faction = TopFaction(x);
            return new
            {
                x.Trophies, RankId = rank.Id, x.GamesPlayedOnline, x.GamesWonOnline, TopPlayedFactionId = faction,
                TopPlayedCard1 = top[0], TopPlayedCard2 = top[1], TopPlayedCard3 = top[2], TopPlayedCard4 = top[3], TopPlayedCard5 = top[4], TopPlayedCard6 = top[5],
                CollectionSize = x.Collection.Count, x.MissionsFinished, x.GamesPlayedIA, x.GamesWonIA,
                Session_UUID = "", x.Static_UUID, x.Nickname, x.CardAvatar, FacebookUserId = x.Fbui, RankName = "Rank_" + rank.Id,
                TopPlayedFaction = FactionEnum(faction) ?? "", x.SignupDate, LastOnlineGames = LastGames(x, true),
            };
        }

        List<string> TopCards(UserRecord u)
        {
            List<string> top = u.CardsPlayed.OrderByDescending(p => p.Value).ThenBy(p => p.Key).Select(p => p.Key).Take(6).ToList();
            while (top.Count < 6) top.Add("");
            return top;
        }

        int TopFaction(UserRecord u)
        {
            return u.FactionsPlayed.Count == 0 ? 0 : int.Parse(u.FactionsPlayed.OrderByDescending(p => p.Value).First().Key);
        }

        object LinkAccount(UserRecord u, Dictionary<string, string> f)
        {
            if (f.ContainsKey("fbui") || f.ContainsKey("fbat"))
            {
                // A Facebook id already linked to another user recovers that account.
                string fbui = Get(f, "fbui");
                UserRecord owner = fbui == "" ? null : State.Users.Find(x => x.Fbui == fbui);
                if (owner != null) return new { Success = 1, owner.Session_UUID };
                u.Fbui = fbui;
                if (Get(f, "email") != "") u.Email = Get(f, "email");
                return new { Success = 1, u.Session_UUID };
            }
            bool ps = f.ContainsKey("psuuid");
            string id = ps ? Get(f, "psuuid") : Get(f, "gcuuid");
            if (id == "" || State.Users.Exists(x => x != u && (ps ? x.Psuuid : x.Gcuuid) == id)) return Fail;
            if (ps) u.Psuuid = id; else u.Gcuuid = id;
            return new { Success = 1, u.Session_UUID };
        }

        // Each call sends zeros for the other flags, so flags only ever go up.
        object Onboarding(UserRecord u, Dictionary<string, string> f)
        {
            if (Int(f, "tutorialphase") > u.OnboardingTutorialPhase) u.OnboardingTutorialPhase = Int(f, "tutorialphase");
            if (Int(f, "collection") == 1) u.OnboardingCollection = 1;
            if (Int(f, "store") == 1) u.OnboardingStore = 1;
            if (Int(f, "tutorial") == 1 && u.OnboardingTutorial == 0)
            {
                u.OnboardingTutorial = 1;
                ProgressMissions(u, "TUTORIAL", false, false, "");
            }
            return Ok;
        }

        // referer is the inviting user's static UUID.
        object Refer(UserRecord u, Dictionary<string, string> f)
        {
            UserRecord r = State.Users.Find(x => x.Static_UUID == Get(f, "referer"));
            if (r == null || r == u || u.Referer != "") return Fail;
            u.Referer = r.Static_UUID;
            r.LastReferedNickname = u.Nickname;
            return Ok;
        }

        #endregion

        #region Games

        GameSide SideOf(UserRecord u, DeckRecord deck)
        {
            List<string> cards = deck.Cards.SelectMany(c => Enumerable.Repeat(c.Id, c.Quantity)).ToList();
            return new GameSide
            {
                User = u.Id, Nickname = u.Nickname, CardAvatar = u.CardAvatar, Trophies = u.Trophies, RankId = RankOf(u.Trophies).Id,
                DeckId = deck.Id, FactionId = deck.FactionId, Faction = deck.FactionEnum, Hero = deck.Hero, Cards = Copy(deck.Cards), Shuffled = Shuffle(cards),
            };
        }

        // A bot of a random faction: two of each of its faction's cards, then neutral ones, up to 28 cards.
        GameSide BotSide(UserRecord u)
        {
            List<int> factions = Cards.CardsDDBB.Where(c => c.FactionId != 0 && c.Type == "HERO").Select(c => c.FactionId).Distinct().ToList();
            int faction = factions[random.Next(factions.Count)];
            List<CardDef> pool = Shuffle(Cards.CardsDDBB.Where(c => c.FactionId == faction && c.Type != "HERO").ToList())
                .Concat(Shuffle(Cards.CardsDDBB.Where(c => c.FactionId == 0 && c.Type != "HERO").ToList())).ToList();
            GameSide bot = new GameSide
            {
                Nickname = Starter.BotNames.Count > 0 ? Starter.BotNames[random.Next(Starter.BotNames.Count)] : "Bot",
                Trophies = Math.Max(0, u.Trophies + random.Next(-30, 31)), FactionId = faction, Faction = FactionEnum(faction), Hero = HeroOf(faction),
            };
            bot.RankId = RankOf(bot.Trophies).Id;
            bot.CardAvatar = bot.Hero;
            int total = 0;
            foreach (CardDef c in pool)
            {
                int n = Math.Min(Math.Min(2, c.MaxCopiesOnDeck), 28 - total);
                if (n <= 0) break;
                bot.Cards.Add(new CardEntry { Id = c.Id, Quantity = n });
                total += n;
            }
            bot.Shuffled = Shuffle(bot.Cards.SelectMany(c => Enumerable.Repeat(c.Id, c.Quantity)).ToList());
            return bot;
        }

        GameRecord NewGameRecord(string room, int ia)
        {
            GameRecord g = new GameRecord { Id = NextId(), Room = room, Ia = ia, Online = room != "", Created = Now() };
            for (int i = 0; i < 200; i++) g.RandomNumbers.Add(random.Next(1000));
            State.Games.Add(g);
            // Only the newest games are kept.
            if (State.Games.Count > 200) State.Games.RemoveRange(0, State.Games.Count - 200);
            return g;
        }

        // Without a room: a game against the AI. With a room: both players of the room share one game
        // (the first takes seat 1, the next seat 2); ia = 1 gives the caller a bot rival instead.
        object NewGame(UserRecord u, Dictionary<string, string> f)
        {
            DeckRecord deck = u.Decks.Find(d => d.Id == Int(f, "deck"));
            if (deck == null || CheckDeck(u, deck.FactionId, deck.Cards, true) != null) return Fail;
            string room = Get(f, "room");
            GameRecord g;
            if (room == "" || Int(f, "ia") == 1)
            {
                foreach (GameRecord open in State.Games.Where(x => room != "" && x.Room == room && x.Finished == 0 && x.P1.User == u.Id && x.P2.User == 0))
                    open.Finished = 2;
                g = NewGameRecord(room, Int(f, "ia"));
                g.P1 = SideOf(u, deck);
                g.P2 = BotSide(u);
                return GameReply(u, g, g.P1, g.P2);
            }
            g = State.Games.Find(x => x.Room == room && x.Finished == 0 && x.Ia == 0);
            if (g == null)
            {
                g = NewGameRecord(room, 0);
                g.P1 = SideOf(u, deck);
            }
            else if (g.P2.User == 0 && g.P1.User != u.Id)
                g.P2 = SideOf(u, deck);
            if (g.P1.User == u.Id) return GameReply(u, g, g.P1, g.P2);
            if (g.P2.User == u.Id) return GameReply(u, g, g.P2, g.P1);
            return Fail;
        }

        // Trophies change only in online games; the rank's gold is won in any game.
        int[] Outcome(UserRecord u, GameRecord g)
        {
            return new[] { g.Online ? Ranks.TrophiesWin : 0, g.Online ? -Ranks.TrophiesLose : 0, RankOf(u.Trophies).GoldVictory };
        }

        // BackEndManager.NewGameResponse from one player's side.
        object GameReply(UserRecord u, GameRecord g, GameSide me, GameSide rival)
        {
            int[] outcome = Outcome(u, g);
            return new
            {
                Success = 1, g.Id, FactionlIdRival = rival.FactionId, UserRivalTrophies = rival.Trophies, UserRivalRank = rival.RankId,
                OutcomeTrophiesWinning = outcome[0], OutcomeTrophiesLoosing = outcome[1], OutcomeGoldWinning = outcome[2],
                CardsLocal = me.Cards, HeroLocal = me.Hero, CardsLocalShuffled = me.Shuffled,
                FactionRival = rival.Faction, CardsRival = rival.Cards, HeroRival = rival.Hero, CardsRivalShuffled = rival.Shuffled,
                g.RandomNumbers, RewardsGame = new { Gold = outcome[2], Packs = 0, Cards = new CardEntry[0] },
                UserRivalNickname = rival.Nickname, UserRivalCardAvatar = rival.CardAvatar,
            };
        }

        GameRecord GameOf(UserRecord u, int id)
        {
            return State.Games.Find(g => g.Id == id && (g.P1.User == u.Id || g.P2.User == u.Id));
        }

        object UpdateGame(UserRecord u, Dictionary<string, string> f)
        {
            GameRecord g = GameOf(u, Int(f, "game"));
            if (g == null || g.Finished == 2) return new { Success = 0, Id = Int(f, "game") };
            string card = Get(f, "card");
            if (Int(f, "ia") == 0 && Card(card) != null)
            {
                int n;
                u.CardsPlayed.TryGetValue(card, out n);
                u.CardsPlayed[card] = n + 1;
            }
            return new { Success = 1, g.Id };
        }

        static int[] Score(string text)
        {
            string[] parts = text.Split('-');
            int a = 0, b = 0;
            if (parts.Length == 2) { int.TryParse(parts[0], out a); int.TryParse(parts[1], out b); }
            return new[] { a, b };
        }

        // Each player reports once, as "own-rival" scores; wbd = 1 means the rival left, a win.
        object FinishGame(UserRecord u, Dictionary<string, string> f)
        {
            GameRecord g = GameOf(u, Int(f, "game"));
            if (g == null || g.Finished == 2) return Fail;
            GameSide me = g.P1.User == u.Id ? g.P1 : g.P2, rival = me == g.P1 ? g.P2 : g.P1;
            if (me.Reported == 1) return Fail;
            int[] score = Score(Get(f, "score")), r1 = Score(Get(f, "round1")), r2 = Score(Get(f, "round2")), r3 = Score(Get(f, "round3"));
            me.Reported = 1;
            me.Rounds = score[0]; me.Round1 = r1[0]; me.Round2 = r2[0]; me.Round3 = r3[0];
            if (rival.Reported == 0)
            {
                rival.Rounds = score[1]; rival.Round1 = r1[1]; rival.Round2 = r2[1]; rival.Round3 = r3[1];
            }
            g.Finished = 1;
            bool win = Int(f, "wbd") == 1 || score[0] > score[1], lose = !win && score[0] < score[1];
            int[] outcome = Outcome(u, g);
            if (g.Online) { u.GamesPlayedOnline++; if (win) u.GamesWonOnline++; }
            else { u.GamesPlayedIA++; if (win) u.GamesWonIA++; }
            if (win) { u.Trophies += outcome[0]; u.Gold += outcome[2]; }
            if (lose) u.Trophies = Math.Max(0, u.Trophies + outcome[1]);
            string key = me.FactionId.ToString();
            int played;
            u.FactionsPlayed.TryGetValue(key, out played);
            u.FactionsPlayed[key] = played + 1;
            ProgressMissions(u, "GAME", win, g.Online, me.Faction);
            return Ok;
        }

        // Leaving a room before a rival came abandons its game.
        object ExitGame(UserRecord u, Dictionary<string, string> f)
        {
            foreach (GameRecord g in State.Games.Where(x => x.Room == Get(f, "room") && x.Finished == 0 && x.Ia == 0 && x.P2.User == 0 && x.P1.User == u.Id))
                g.Finished = 2;
            return Ok;
        }

        object OnlineStatus()
        {
            int recent = Now() - 600;
            int players = State.Games.Where(g => g.Online && g.Created >= recent).SelectMany(g => new[] { g.P1.User, g.P2.User }).Where(id => id != 0).Distinct().Count();
            bool waiting = State.Games.Exists(g => g.Online && g.Ia == 0 && g.Finished == 0 && g.P2.User == 0);
            List<object> games = State.Games.Where(g => g.Online && g.Finished == 1).OrderByDescending(g => g.Id).Take(10).Select(GameStatus).ToList();
            return new { Success = 1, OnlinePlayers = players, EstimatedWaitingSeconds = waiting ? 5 : 20, Games = games };
        }

        // GamesStatus (obsaren.API and BackEndManager).
        object GameStatus(GameRecord g)
        {
            return new
            {
                g.Id, User1 = g.P1.Nickname, User2 = g.P2.Nickname, User1Trophies = g.P1.Trophies, User2Trophies = g.P2.Trophies, g.Finished,
                User1Rounds = g.P1.Rounds, User2Rounds = g.P2.Rounds, User1Round1 = g.P1.Round1, User1Round2 = g.P1.Round2, User1Round3 = g.P1.Round3,
                User2Round1 = g.P2.Round1, User2Round2 = g.P2.Round2, User2Round3 = g.P2.Round3,
            };
        }

        List<object> LastGames(UserRecord u, bool onlineOnly = false)
        {
            return State.Games.Where(g => g.Finished == 1 && (g.P1.User == u.Id || g.P2.User == u.Id) && (g.Online || !onlineOnly))
                .OrderByDescending(g => g.Id).Take(5).Select(GameStatus).ToList();
        }

        #endregion

        #region Decks

        object NewDeck(UserRecord u, Dictionary<string, string> f)
        {
            int faction = Int(f, "faction");
            List<CardEntry> cards = ParseCards(Get(f, "cards"));
            string factionEnum = FactionEnum(faction), hero = HeroOf(faction);
            if (u.Decks.Count >= MaxDecks || faction == 0 || factionEnum == null || hero == null || cards == null || CheckDeck(u, faction, cards, false) != null)
                return Fail;
            string name = Get(f, "name").Trim();
            DeckRecord deck = new DeckRecord { Id = State.NextDeckId++, FactionId = faction, FactionEnum = factionEnum, Hero = hero, Name = name != "" ? name : factionEnum, Cards = cards };
            u.Decks.Add(deck);
            return new { Success = 1, Deck = deck };
        }

        object UpdateDeck(UserRecord u, Dictionary<string, string> f)
        {
            DeckRecord deck = u.Decks.Find(d => d.Id == Int(f, "deck"));
            List<CardEntry> cards = ParseCards(Get(f, "cards"));
            if (deck == null || cards == null || CheckDeck(u, deck.FactionId, cards, false) != null) return Fail;
            deck.Cards = cards;
            return new { Success = 1, deck.Cards };
        }

        #endregion

        #region Packs, store and collection

        void AddPacks(UserRecord u, int packType, int count)
        {
            for (int i = 0; i < count; i++) u.Packs.Add(new PackRecord { Id = NextId(), PackType = packType > 0 ? packType : 1 });
        }

        // PendingPacks2: one entry per pack type, lowest type first.
        List<object> PendingPacks(UserRecord u)
        {
            return u.Packs.GroupBy(p => p.PackType).OrderBy(g => g.Key)
                .Select(g => (object)new { PackType = g.Key, Packs = g.Select(p => new { p.Id }).ToList() }).ToList();
        }

        // Four cards of the pack type's expansion, each rarity drawn by the store's weights.
        List<CardEntry> DrawPack(int packType)
        {
            StoreList list = Store.StorePackagesAvailable.Find(s => s.PackType == packType);
            List<CardDef> pool = Cards.CardsDDBB.Where(c => c.Type != "HERO" && (list == null || c.ExpansionEnum == list.Expansion)).ToList();
            if (pool.Count == 0) pool = Cards.CardsDDBB.Where(c => c.Type != "HERO").ToList();
            List<int> weights = Store.RarityWeights.Count > 0 ? Store.RarityWeights : new List<int> { 1 };
            List<CardEntry> cards = new List<CardEntry>();
            for (int i = 0; i < 4; i++)
            {
                int roll = random.Next(weights.Sum()), rarity = 1;
                while (roll >= weights[rarity - 1]) roll -= weights[rarity++ - 1];
                List<CardDef> some = pool.Where(c => c.RarityId == rarity).ToList();
                if (some.Count == 0) some = pool;
                cards.Add(new CardEntry { Id = some[random.Next(some.Count)].Id, Quantity = 1 });
            }
            return cards;
        }

        object PackCards(UserRecord u, Dictionary<string, string> f)
        {
            PackRecord p = u.Packs.Find(x => x.Id == Int(f, "pack"));
            if (p == null) return Fail;
            if (p.Cards == null) p.Cards = DrawPack(p.PackType);
            return new { Success = 1, p.Cards };
        }

        object OpenPack(UserRecord u, Dictionary<string, string> f)
        {
            PackRecord p = u.Packs.Find(x => x.Id == Int(f, "pack"));
            if (p == null) return Fail;
            if (p.Cards == null) p.Cards = DrawPack(p.PackType);
            foreach (CardEntry c in p.Cards) AddCard(u, c.Id, c.Quantity);
            u.Packs.Remove(p);
            return new { Success = 1, PendingPacks2 = PendingPacks(u) };
        }

        // Gold packages take the gold; money packages need a receipt token not used before.
        object Purchase(UserRecord u, Dictionary<string, string> f)
        {
            StoreList list = Store.StorePackagesAvailable.Find(s => s.Packages.Exists(p => p.Id == Int(f, "package")));
            if (list == null) return Fail;
            StorePackage package = list.Packages.Find(p => p.Id == Int(f, "package"));
            string token = Get(f, "token");
            if (package.PaidWithGold == 1)
            {
                if (u.Gold < package.GoldRequired) return Fail;
                u.Gold -= package.GoldRequired;
            }
            else
            {
                if (token == "" || State.UsedReceipts.Contains(token)) return Fail;
                State.UsedReceipts.Add(token);
            }
            AddPacks(u, list.PackType, package.PacksIncluded);
            return Ok;
        }

        // create=1 makes a copy for DustCreate (crafteable, below the deck copy limit); otherwise one copy
        // is broken for DustBreak (a card that is not crafteable only above the limit).
        object CraftCard(UserRecord u, Dictionary<string, string> f)
        {
            CardDef c = Card(Get(f, "card"));
            if (c == null || c.Type == "HERO") return Fail;
            int copies = Owned(u, c.Id);
            if (Get(f, "create") == "1")
            {
                if (c.Crafteable != 1 || u.Dust < c.DustCreate || copies >= c.MaxCopiesOnDeck) return Fail;
                u.Dust -= c.DustCreate;
                AddCard(u, c.Id, 1);
                return Ok;
            }
            if (copies < 1 || (c.Crafteable != 1 && copies <= c.MaxCopiesOnDeck)) return Fail;
            CardEntry e = u.Collection.Find(x => x.Id == c.Id);
            if (--e.Quantity == 0) u.Collection.Remove(e);
            u.Dust += c.DustBreak;
            // Decks keep no more copies than are owned.
            foreach (DeckRecord d in u.Decks)
            {
                CardEntry inDeck = d.Cards.Find(x => x.Id == c.Id);
                if (inDeck != null && inDeck.Quantity > copies - 1) inDeck.Quantity = copies - 1;
                d.Cards.RemoveAll(x => x.Quantity <= 0);
            }
            return Ok;
        }

        // Melts every copy beyond the deck copy limit; Dust is the dust gained.
        object CraftAll(UserRecord u)
        {
            int gained = 0;
            foreach (CardEntry e in u.Collection)
            {
                CardDef c = Card(e.Id);
                if (c == null || e.Quantity <= c.MaxCopiesOnDeck) continue;
                gained += (e.Quantity - c.MaxCopiesOnDeck) * c.DustBreak;
                e.Quantity = c.MaxCopiesOnDeck;
            }
            u.Dust += gained;
            return new { Success = 1, Dust = gained };
        }

        #endregion

        #region Missions

        MissionRecord NewMission(MissionRecord t, int order, int onboarding)
        {
            return new MissionRecord
            {
                Id = NextId(), MissionId = t.MissionId, Mission = t.Mission, I2Name = t.I2Name, I2Description = t.I2Description, Target = t.Target,
                Gold = t.Gold, Packs = t.Packs, PackType = t.PackType, Cards = Copy(t.Cards), Faction = t.Faction, Order = order, Onboarding = onboarding,
            };
        }

        // The next regular mission in turn that the user does not hold; it waits RefillSeconds.
        MissionRecord NextRegular(UserRecord u, int order)
        {
            List<MissionRecord> all = MissionsData.Regular;
            for (int tries = 0; tries < all.Count; tries++)
            {
                MissionRecord t = all[u.NextMission++ % all.Count];
                if (u.Missions.Exists(m => m.MissionId == t.MissionId)) continue;
                MissionRecord m = NewMission(t, order, 0);
                if (MissionsData.RefillSeconds > 0) m.ActivationTimestamp = Now() + MissionsData.RefillSeconds;
                return m;
            }
            return null;
        }

        // Onboarding missions run one at a time, in order; regular ones once onboarding is over and their time has come.
        void RefreshMissions(UserRecord u)
        {
            foreach (MissionRecord m in u.Missions)
            {
                if (m.Onboarding > 0)
                    m.Active = m.Onboarding - 1 == u.MissionsFinished ? 1 : 0;
                else if (u.MissionsFinished >= MissionsData.Onboarding.Count && Now() >= m.ActivationTimestamp)
                {
                    m.Active = 1;
                    m.ActivationTimestamp = 0;
                }
                else
                    m.Active = 0;
            }
        }

        static bool Counts(MissionRecord m, string happening, bool win, bool online, string faction)
        {
            switch (m.Mission)
            {
                case "TUTORIAL": return happening == "TUTORIAL";
                case "PLAY": return happening == "GAME";
                case "WIN": return happening == "GAME" && win;
                case "PLAY_ONLINE": return happening == "GAME" && online;
                case "WIN_ONLINE": return happening == "GAME" && win && online;
                case "WIN_FACTION": return happening == "GAME" && win && m.Faction == faction;
            }
            return false;
        }

        // A completed mission gives its reward, goes to MissionsAnimationsPending and its slot gets a new mission.
        void ProgressMissions(UserRecord u, string happening, bool win, bool online, string faction)
        {
            RefreshMissions(u);
            foreach (MissionRecord m in u.Missions.ToList())
            {
                m.ProgressionPrev = m.Progression;
                if (m.Active != 1 || !Counts(m, happening, win, online, faction)) continue;
                m.Progression = Math.Min(m.Target, m.Progression + 1);
                if (m.Progression < m.Target) continue;
                u.Gold += m.Gold;
                AddPacks(u, m.PackType, m.Packs);
                foreach (CardEntry c in m.Cards) AddCard(u, c.Id, c.Quantity);
                u.MissionsFinished++;
                u.MissionsAnimationsPending.Add(m);
                MissionRecord next = NextRegular(u, m.Order);
                int slot = u.Missions.IndexOf(m);
                if (next != null) u.Missions[slot] = next;
                else u.Missions.RemoveAt(slot);
            }
            RefreshMissions(u);
        }

        #endregion
    }
}
