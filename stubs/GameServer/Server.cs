// Stand-in for the game's back-end server: plain HTTP on 127.0.0.1, signed requests as BackEndManager sends them, state kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace GameServer
{
    public partial class Server
    {
        // The same key and secret as BackEndManager's constants.
        public const string ApiKey = "YOUR_API_KEY";
        public const string SecretKey = "YOUR_SECRET_KEY";
        public const int MaxDecks = 8;

        public string Url;
        public ServerState State = new ServerState();
        public CardsFile Cards;
        public string CardsJson;
        public StarterFile Starter;
        public MissionsFile MissionsData;
        public StoreFile Store;
        public RanksFile Ranks;
        public NewsFile News;

        readonly object sync = new object();
        readonly Random random = new Random();
        HttpListener listener;
        string dataDir, lastSaved;

        string StatePath { get { return Path.Combine(dataDir, "server_state.json"); } }

        // The data files copied beside the stand-ins' assembly (GameServerData/).
        public static string DefaultDataDir
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "GameServerData"); }
        }

        // Port 0 picks a free one. dataDir holds server_state.json; a data file missing there is read from DefaultDataDir.
        public static Server Start(int port, string dataDir)
        {
            Server s = new Server();
            s.dataDir = dataDir;
            Directory.CreateDirectory(dataDir);
            s.LoadData();
            s.Reload();
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            s.Url = "http://127.0.0.1:" + port + "/";
            s.listener = new HttpListener();
            s.listener.Prefixes.Add(s.Url);
            s.listener.Start();
            new Thread(s.Listen) { IsBackground = true, Name = "GameServer" }.Start();
            return s;
        }

        public void Stop()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        // Reads server_state.json again (or starts empty).
        public void Reload()
        {
            lock (sync)
            {
                lastSaved = File.Exists(StatePath) ? File.ReadAllText(StatePath) : null;
                State = lastSaved != null ? JsonConvert.DeserializeObject<ServerState>(lastSaved) : new ServerState();
            }
        }

        // Writes server_state.json when the state changed since the last write.
        public void Save()
        {
            lock (sync)
            {
                string json = JsonConvert.SerializeObject(State, Formatting.Indented);
                if (json == lastSaved) return;
                string tmp = StatePath + ".tmp";
                File.WriteAllText(tmp, json);
                File.Move(tmp, StatePath, true);
                lastSaved = json;
            }
        }

        public UserRecord FindUserBySession(string session)
        {
            lock (sync) return string.IsNullOrEmpty(session) ? null : State.Users.Find(u => u.Session_UUID == session);
        }

        string DataFile(string name)
        {
            string own = Path.Combine(dataDir, name);
            return File.Exists(own) ? own : Path.Combine(DefaultDataDir, name);
        }

        T Read<T>(string name)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(DataFile(name)));
        }

        void LoadData()
        {
            CardsJson = File.ReadAllText(DataFile("cards.json"));
            Cards = JsonConvert.DeserializeObject<CardsFile>(CardsJson);
            Starter = Read<StarterFile>("starter.json");
            MissionsData = Read<MissionsFile>("missions.json");
            Store = Read<StoreFile>("store.json");
            Ranks = Read<RanksFile>("ranks.json");
            News = Read<NewsFile>("news.json");
            // The starter decks must pass the game's deck rules.
            UserRecord probe = new UserRecord();
            probe.Collection = StarterCollection();
            foreach (DeckRecord d in Starter.Decks)
            {
                string error = CheckDeck(probe, FactionId(d.FactionEnum), d.Cards, true);
                if (error != null) throw new InvalidDataException("starter deck " + d.Name + ": " + error);
            }
        }

        #region HTTP

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            string body;
            try
            {
                Dictionary<string, string> f = new Dictionary<string, string>();
                string raw = ctx.Request.RawUrl;
                int q = raw.IndexOf('?');
                string path = (q < 0 ? raw : raw.Substring(0, q)).Trim('/');
                if (q >= 0) ParseForm(raw.Substring(q + 1), f);
                if (ctx.Request.HasEntityBody)
                {
                    string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    string type = ctx.Request.ContentType ?? "";
                    if (type.StartsWith("multipart/form-data")) ParseMultipart(text, type, f);
                    else ParseForm(text, f);
                }
                lock (sync)
                {
                    object reply = Dispatch(path, f, out status);
                    body = reply as string ?? JsonConvert.SerializeObject(reply);
                    Save();
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = JsonConvert.SerializeObject(new { Success = 0, Error = e.Message });
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = body.StartsWith("{") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        static void ParseForm(string text, Dictionary<string, string> f)
        {
            foreach (string part in text.Split('&'))
            {
                if (part.Length == 0) continue;
                int eq = part.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
                f[key] = eq < 0 ? "" : WebUtility.UrlDecode(part.Substring(eq + 1));
            }
        }

        static void ParseMultipart(string text, string contentType, Dictionary<string, string> f)
        {
            string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"');
            foreach (string part in text.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int head = part.IndexOf("\r\n\r\n");
                int name = part.IndexOf("name=\"");
                if (head < 0 || name < 0 || name > head) continue;
                string key = part.Substring(name + 6, part.IndexOf('"', name + 6) - name - 6);
                string value = part.Substring(head + 4);
                f[key] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
            }
        }

        #endregion

        #region Signature

        // The values BackEndManager joins between ts and the secret, per path; unlisted paths sign session_uuid only.
        // "=1" is the literal "1"; create is "1" or "0".
        static readonly Dictionary<string, string> SignedFields = new Dictionary<string, string>
        {
            { "user/signup", "psuuid gcuuid fbui fbat email nickname" },
            { "user/login", "psuuid gcuuid fbui" },
            { "user/unlinkaccount", "session_uuid =1" },
            { "user/nickname", "session_uuid nickname" },
            { "user/refer", "session_uuid referer" },
            { "user/fbfriends", "session_uuid fbids" },
            { "user/profile", "session_uuid static_uuid" },
            { "games/new", "session_uuid room" },
            { "games/update", "session_uuid game card" },
            { "games/finish", "session_uuid game round1 round2 round3 score" },
            { "games/exit", "session_uuid room" },
            { "decks/new", "session_uuid faction cards" },
            { "decks/update", "session_uuid deck cards" },
            { "decks/delete", "session_uuid deck" },
            { "packs", "session_uuid pack" },
            { "packs/open", "session_uuid pack" },
            { "missions/getreward", "session_uuid mission" },
            { "store/purchase", "session_uuid store token package" },
            { "collection/setnewcardviewed", "session_uuid card" },
            { "collection/craftcard", "session_uuid card create" },
        };

        static bool SignatureOk(string path, Dictionary<string, string> f)
        {
            string fields;
            if (path == "user/linkaccount")
                fields = f.ContainsKey("fbui") || f.ContainsKey("fbat") ? "session_uuid fbat fbui email nickname" : "session_uuid psuuid gcuuid";
            else if (!SignedFields.TryGetValue(path, out fields))
                fields = "session_uuid";
            StringBuilder text = new StringBuilder(ApiKey + Get(f, "ts"));
            foreach (string name in fields.Split(' '))
            {
                if (name == "=1") text.Append("1");
                else if (name == "create") text.Append(Get(f, "create") == "1" ? "1" : "0");
                else text.Append(Get(f, name));
            }
            text.Append(SecretKey);
            return string.Equals(Sign(text.ToString()), Get(f, "signature"), StringComparison.OrdinalIgnoreCase);
        }

        // SHA1 of the ASCII bytes, upper-case hex without dashes, as BackEndManager computes it.
        public static string Sign(string text)
        {
            using (SHA1 sha = SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.ASCII.GetBytes(text))).Replace("-", "");
        }

        #endregion

        #region Helpers

        static string Get(Dictionary<string, string> f, string name)
        {
            string v;
            return f.TryGetValue(name, out v) && v != null ? v : "";
        }

        static int Int(Dictionary<string, string> f, string name)
        {
            int v;
            int.TryParse(Get(f, name), out v);
            return v;
        }

        static int Now()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        int NextId()
        {
            return State.NextId++;
        }

        CardDef Card(string id)
        {
            return Cards.CardsDDBB.Find(c => c.Id == id);
        }

        int FactionId(string factionEnum)
        {
            CardDef c = Cards.CardsDDBB.Find(x => x.FactionEnum == factionEnum);
            return c == null ? -1 : c.FactionId;
        }

        string FactionEnum(int factionId)
        {
            CardDef c = Cards.CardsDDBB.Find(x => x.FactionId == factionId);
            return c == null ? null : c.FactionEnum;
        }

        string HeroOf(int factionId)
        {
            CardDef c = Cards.CardsDDBB.Find(x => x.FactionId == factionId && x.Type == "HERO");
            return c == null ? null : c.Id;
        }

        RankDef RankOf(int trophies)
        {
            RankDef rank = Ranks.Ranks[0];
            foreach (RankDef r in Ranks.Ranks)
                if (trophies >= r.MinTrophies && r.MinTrophies >= rank.MinTrophies) rank = r;
            return rank;
        }

        int NextRankTrophies(int trophies)
        {
            RankDef next = Ranks.Ranks.Where(r => r.MinTrophies > trophies).OrderBy(r => r.MinTrophies).FirstOrDefault();
            return next == null ? trophies : next.MinTrophies;
        }

        int Owned(UserRecord u, string id)
        {
            CardEntry e = u.Collection.Find(c => c.Id == id);
            return e == null ? 0 : e.Quantity;
        }

        void AddCard(UserRecord u, string id, int quantity)
        {
            CardEntry e = u.Collection.Find(c => c.Id == id);
            if (e == null) u.Collection.Add(e = new CardEntry { Id = id });
            e.Quantity += quantity;
            e.New = 1;
        }

        List<T> Shuffle<T>(List<T> list)
        {
            List<T> copy = new List<T>(list);
            for (int i = copy.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                T t = copy[i]; copy[i] = copy[j]; copy[j] = t;
            }
            return copy;
        }

        static List<CardEntry> Copy(List<CardEntry> cards)
        {
            return cards.Select(c => new CardEntry { Id = c.Id, Quantity = c.Quantity, New = c.New }).ToList();
        }

        // "id-qty,id-qty," as the game sends deck cards; null when malformed. Repeated ids are added up.
        static List<CardEntry> ParseCards(string text)
        {
            List<CardEntry> cards = new List<CardEntry>();
            foreach (string item in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int dash = item.LastIndexOf('-');
                int quantity;
                if (dash <= 0 || !int.TryParse(item.Substring(dash + 1), out quantity)) return null;
                string id = item.Substring(0, dash);
                CardEntry e = cards.Find(c => c.Id == id);
                if (e == null) cards.Add(e = new CardEntry { Id = id });
                e.Quantity += quantity;
            }
            return cards;
        }

        // The game's deck rules (CollectionInsideDeck, SelectDeckScreen, UserDataController): cards of the deck's
        // faction or neutral, owned, at most MaxCopiesOnDeck each, at most DeckMaxCards and DeckMaxSlots; to play,
        // at least DeckMinCards and 3 of its own faction. Returns null when the deck is fine.
        string CheckDeck(UserRecord u, int factionId, List<CardEntry> cards, bool toPlay)
        {
            int total = 0, slots = 0, own = 0;
            foreach (CardEntry e in cards)
            {
                CardDef c = Card(e.Id);
                if (c == null || c.Type == "HERO") return "unknown card " + e.Id;
                if (c.FactionId != factionId && c.FactionId != 0) return "card of another faction " + e.Id;
                if (e.Quantity < 1 || e.Quantity > c.MaxCopiesOnDeck) return "too many copies of " + e.Id;
                if (Owned(u, e.Id) < e.Quantity) return "not enough copies owned of " + e.Id;
                total += e.Quantity;
                slots += c.Slots * e.Quantity;
                if (c.FactionId == factionId) own += e.Quantity;
            }
            if (total > Cards.DeckMaxCards) return "more than " + Cards.DeckMaxCards + " cards";
            if (slots > Cards.DeckMaxSlots) return "more than " + Cards.DeckMaxSlots + " slots";
            if (toPlay && total < Cards.DeckMinCards) return "fewer than " + Cards.DeckMinCards + " cards";
            if (toPlay && own < 3) return "fewer than 3 cards of its faction";
            return null;
        }

        // Each card of the starter decks as often as the deck that holds it most, plus the starter's extra cards.
        List<CardEntry> StarterCollection()
        {
            List<CardEntry> collection = new List<CardEntry>();
            foreach (CardEntry e in Starter.Decks.SelectMany(d => d.Cards).Concat(Starter.Collection))
            {
                CardEntry have = collection.Find(c => c.Id == e.Id);
                if (have == null) collection.Add(new CardEntry { Id = e.Id, Quantity = e.Quantity });
                else if (Starter.Collection.Contains(e)) have.Quantity += e.Quantity;
                else have.Quantity = Math.Max(have.Quantity, e.Quantity);
            }
            return collection;
        }

        #endregion
    }
}
