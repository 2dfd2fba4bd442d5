// Stand-in for the game's back-end server: the state it keeps (server_state.json) and the shapes of its data files.
using System.Collections.Generic;

namespace GameServer
{
    // Everything the server remembers between runs.
    public class ServerState
    {
        public int Maintenance;
        public int ApiVersion = 1;     // config/checkapiversion: 1 current, 2 update offered, 3 update required
        public int NextId = 1;
        public int NextDeckId = 1;     // decks are numbered apart, as a table's rows are: the first user's first deck is deck 1
        public List<UserRecord> Users = new List<UserRecord>();
        public List<GameRecord> Games = new List<GameRecord>();
        public List<string> UsedReceipts = new List<string>();
    }

    public class UserRecord
    {
        public int Id, Developer, Gold, Dust, Trophies, GamesPlayedIA, GamesWonIA, GamesPlayedOnline, GamesWonOnline;
        public int MissionsFinished, LatestNewsId, NextMission;
        public int OnboardingTutorial, OnboardingTutorialPhase, OnboardingCollection, OnboardingStore, OnboardingPack;
        public string Session_UUID = "", Static_UUID = "", Nickname = "", CardAvatar = "", Email = "", SignupDate = "";
        public string LastReferedNickname = "", Referer = "", Psuuid = "", Gcuuid = "", Fbui = "";
        public List<CardEntry> Collection = new List<CardEntry>();
        public List<DeckRecord> Decks = new List<DeckRecord>();
        public List<MissionRecord> Missions = new List<MissionRecord>();
        public List<MissionRecord> MissionsAnimationsPending = new List<MissionRecord>();
        public List<PackRecord> Packs = new List<PackRecord>();
        public Dictionary<string, int> CardsPlayed = new Dictionary<string, int>();
        public Dictionary<string, int> FactionsPlayed = new Dictionary<string, int>();
    }

    // A card and a count: a collection entry (New = 1 until viewed) or a deck entry.
    public class CardEntry
    {
        public string Id = "";
        public int Quantity;
        public int New;
    }

    public class DeckRecord
    {
        public int Id, FactionId;
        public string Hero = "", FactionEnum = "", Name = "";
        public List<CardEntry> Cards = new List<CardEntry>();
    }

    // The game's MissionDataServer fields, plus Faction (for WIN_FACTION) and Onboarding (step 1.., 0 = regular).
    // Mission is the kind: TUTORIAL, PLAY, WIN, PLAY_ONLINE, WIN_ONLINE or WIN_FACTION.
    public class MissionRecord
    {
        public int Id, MissionId, Active, ActivationTimestamp, Target, Progression, ProgressionPrev;
        public int Gold, Packs, PackType, Order, Onboarding;
        public string Mission = "", I2Name = "", I2Description = "", Faction = "";
        public List<CardEntry> Cards = new List<CardEntry>();
    }

    // A pending pack; its cards are drawn on the first look and added to the collection when opened.
    public class PackRecord
    {
        public int Id, PackType;
        public List<CardEntry> Cards;
    }

    // Finished: 0 open, 1 finished, 2 abandoned. P2.User is 0 for a bot or a seat not yet taken.
    public class GameRecord
    {
        public int Id, Ia, Finished;
        public bool Online;
        public string Room = "";
        public long Created;
        public GameSide P1 = new GameSide(), P2 = new GameSide();
        public List<int> RandomNumbers = new List<int>();
    }

    public class GameSide
    {
        public int User, Trophies, RankId, DeckId, FactionId, Reported, Rounds, Round1, Round2, Round3;
        public string Nickname = "", CardAvatar = "", Faction = "", Hero = "";
        public List<CardEntry> Cards = new List<CardEntry>();
        public List<string> Shuffled = new List<string>();
    }

    // Data files (Data/*.json); only the fields the server itself needs are read from cards.json.
    public class CardsFile
    {
        public int DeckMinCards, DeckMaxCards, DeckMaxSlots;
        public List<CardDef> CardsDDBB = new List<CardDef>();
    }

    public class CardDef
    {
        public string Id = "", FactionEnum = "", ExpansionEnum = "", Type = "";
        public int FactionId, RarityId, Slots, Crafteable, DustBreak, DustCreate, MaxCopiesOnDeck;
    }

    public class StarterFile
    {
        public int Gold, Dust;
        public string NicknamePrefix = "Player";
        public List<DeckRecord> Decks = new List<DeckRecord>();
        public List<CardEntry> Collection = new List<CardEntry>();
        public List<string> BotNames = new List<string>();
    }

    public class MissionsFile
    {
        public int RefillSeconds;
        public List<MissionRecord> Onboarding = new List<MissionRecord>();
        public List<MissionRecord> Regular = new List<MissionRecord>();
    }

    public class StoreFile
    {
        public List<int> RarityWeights = new List<int>();
        public List<StoreList> StorePackagesAvailable = new List<StoreList>();
        public Promotion Promotion = new Promotion();
    }

    public class StoreList
    {
        public int PackType;
        public string Expansion = "";
        public List<StorePackage> Packages = new List<StorePackage>();
    }

    public class StorePackage
    {
        public int PackType, Id, PacksIncluded, Promo, PaidWithGold, GoldRequired;
        public string Name = "", PackageId = "";
    }

    public class Promotion
    {
        public int Active, ShowAfterLose;
        public StorePackage Package = new StorePackage();
    }

    public class RanksFile
    {
        public int TrophiesWin, TrophiesLose;
        public List<RankDef> Ranks = new List<RankDef>();
    }

    public class RankDef
    {
        public int Id, MinTrophies, GoldVictory;
    }

    // Newest first; the news screen shows the first five, so the file holds at least five.
    public class NewsFile
    {
        public List<NewsDef> News = new List<NewsDef>();
    }

    public class NewsDef
    {
        public int Id, Content;
        public string Name = "", Date = "";
    }
}
