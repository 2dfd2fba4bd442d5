/*
 * Mirrors the user's account data from the backend: JsonUtility fills the private SerializeField
 * fields, and the rest of the app reads them through read-only lowercase properties. A few setters
 * change values locally. The onboarding methods update a flag and, except for the pack one, send
 * onboarding state to BackEndManager. Lists are handed out by reference, so callers that add to
 * collection, as pack opening does for a new card, change this object directly. Read news is not
 * stored here but taken from the app internal config.
 */
namespace obsaren.API
{
    using System;
    using System.Collections.Generic;
    using welvalin.core;
    using welvalin.util;
    using UnityEngine;

    /// <summary>
    /// User data persistence.
    /// </summary>
    [Serializable]
    public class UserDataPersistence
    {
        #region Private Properties

        /// <summary>
        /// JsonUtility maps fields by name, so these names must match the JSON keys; a renamed
        /// field keeps its default.
        /// </summary>
        [SerializeField]
        private int Success;
        [SerializeField]
        private int Developer;
        [SerializeField]
        private int Id;
        [SerializeField]
        private int Gold;
        [SerializeField]
        private int Dust;
        [SerializeField]
        private int Trophies;
        /// <summary>
        /// RankId and TrophiesNextRank are stored as received; nothing here derives them from
        /// Trophies.
        /// </summary>
        [SerializeField]
        private int RankId;
        [SerializeField]
        private int TrophiesNextRank;
        [SerializeField]
        private int GamesPlayedIA;
        [SerializeField]
        private int GamesWonIA;
        [SerializeField]
        private int GamesPlayedOnline;
        [SerializeField]
        private int GamesWonOnline;
        [SerializeField]
        private int MissionsFinished;
        [SerializeField]
        private int TopPlayedFactionId;
        [SerializeField]
        private string TopPlayedCard1;
        [SerializeField]
        private string TopPlayedCard2;
        [SerializeField]
        private string TopPlayedCard3;
        [SerializeField]
        private string TopPlayedCard4;
        [SerializeField]
        private string TopPlayedCard5;
        [SerializeField]
        private string TopPlayedCard6;
        [SerializeField]
        private int LatestNewsId;
        [SerializeField]
        private int OnboardingTutorial;
        [SerializeField]
        private int OnboardingTutorialPhase;
        [SerializeField]
        private int OnboardingCollection;
        [SerializeField]
        private int OnboardingStore;
        [SerializeField]
        private int OnboardingPack;

        /// <summary>
        /// Initialized to empty so a freshly constructed object returns an empty string, not null,
        /// from these getters.
        /// </summary>
        [SerializeField]
        private string Session_UUID = string.Empty;
        [SerializeField]
        private string Static_UUID = string.Empty;
        [SerializeField]
        private string Nickname = string.Empty;
        [SerializeField]
        private string CardAvatar = string.Empty;
        [SerializeField]
        private string Email = string.Empty;
        [SerializeField]
        private string Rank = string.Empty;
        [SerializeField]
        private string SignupDate = string.Empty;
        [SerializeField]
        private List<GamesStatus> LastGames = new List<GamesStatus>();
        [SerializeField]
        private string LastReferedNickname = string.Empty;
        /// <summary>
        /// Marked SerializeField, so JsonUtility reads and writes this list from the backend
        /// response.
        /// </summary>
        [SerializeField]
        private List<GamesFactionData> GamesFaction = new List<GamesFactionData>();
        [SerializeField]
        private List<CollectionDataServer> Collection = new List<CollectionDataServer>();
        [SerializeField]
        private List<DeckDataServer> Decks = new List<DeckDataServer>();
        [SerializeField]
        private List<MissionDataServer> Missions = new List<MissionDataServer>();
        /// <summary>
        /// Exposed as pendingPacks; SetPendingPacks swaps the whole list reference.
        /// </summary>
        [SerializeField]
        private List<BackEndManager.GetPendingPacksResponse> PendingPacks2 = new List<BackEndManager.GetPendingPacksResponse>();
        [SerializeField]
        private List<MissionAnimationPendingDataServer> MissionsAnimationsPending = new List<MissionAnimationPendingDataServer>();
        [SerializeField]
        private PromotionServer Promotion = new PromotionServer();
        #endregion

        #region public getters

        /// <summary>
        /// Getters only read; code outside JSON loading changes the fields through the Set and
        /// onboarding methods below.
        /// </summary>
        public string sessionUUID
        {
            get
            {
                return Session_UUID;
            }
        }

        public string staticUUID
        {
            get
            {
                return Static_UUID;
            }
        }
        public int success
        {
            get
            {
                return Success;
            }
        }
        public int developer
        {
            get
            {
                return Developer;
            }
        }
        public int id
        {
            get
            {
                return Id;
            }
        }
        public string nickname
        {
            get
            {
                return Nickname;
            }
        }
        public string cardAvatar
        {
            get
            {
                return CardAvatar;
            }
        }
        public string email
        {
            get
            {
                return Email;
            }
        }
        public int gold
        {
            get
            {
                return Gold;
            }
        }
        public int dust
        {
            get
            {
                return Dust;
            }
        }
        public int trophies
        {
            get
            {
                return Trophies;
            }
        }
        public string rank
        {
            get
            {
                return Rank;
            }
        }
        public int rankId
        {
            get
            {
                return RankId;
            }
        }
        public int trophiesNextRank
        {
            get
            {
                return TrophiesNextRank;
            }
        }
        public int gamesPlayedIA
        {
            get
            {
                return GamesPlayedIA;
            }
        }
        public int gamesWonIA
        {
            get
            {
                return GamesWonIA;
            }
        }
        public int gamesPlayedOnline
        {
            get
            {
                return GamesPlayedOnline;
            }
        }
        public int gamesWonOnline
        {
            get
            {
                return GamesWonOnline;
            }
        }
        /// <summary>
        /// Sum of AI and online games; 10 AI plus 5 online gives 15.
        /// </summary>
        public int gamesPlayed
        {
            get
            {
                return GamesPlayedIA + GamesPlayedOnline;
            }
        }
        public int gamesWon
        {
            get
            {
                return GamesWonIA + GamesWonOnline;
            }
        }
        /// <summary>
        /// Played minus won across both modes: with 10 AI games (6 won) and 5 online (2 won), 15 -
        /// 8 gives 7.
        /// </summary>
        public int gamesLost
        {
            get
            {
                return (GamesPlayedIA + GamesPlayedOnline) - (GamesWonIA + GamesWonOnline);
            }
        }
        public int missionsFinished
        {
            get
            {
                return MissionsFinished;
            }
        }
        public string lastReferedNickname
        {
            get
            {
                return LastReferedNickname;
            }
        }
        public int latestNewsId
        {
            get
            {
                return LatestNewsId;
            }
        }
        // Gettes the status of the custom Tutorial (first TUTORIAL version)
        public int onboardingTutorial
        {
            get
            {
                return OnboardingTutorial;
            }
        }
        public int onboardingTutorialPhase
        {
            get
            {
                return OnboardingTutorialPhase;
            }
        }
        public int onboardingCollection
        {
            get
            {
                return OnboardingCollection;
            }
        }
        public int onboardingStore
        {
            get
            {
                return OnboardingStore;
            }
        }
        public int onboardingPack
        {
            get
            {
                return OnboardingPack;
            }
        }
        public List<GamesFactionData> gamesFaction
        {
            get
            {
                return GamesFaction;
            }
        }
        /// <summary>
        /// Returns the live list, not a copy; RewardCard.SetupCard appends newly revealed cards to
        /// it.
        /// </summary>
        public List<CollectionDataServer> collection
        {
            get
            {
                return Collection;
            }
        }
        public List<DeckDataServer> decks
        {
            get
            {
                return Decks;
            }
        }
        public List<MissionDataServer> missions
        {
            get
            {
                return Missions;
            }
        }
        public List<BackEndManager.GetPendingPacksResponse> pendingPacks
        {
            get
            {
                return PendingPacks2;
            }
        }
        public List<MissionAnimationPendingDataServer> missionsAnimationsPending
        {
            get
            {
                return MissionsAnimationsPending;
            }
        }
        /// <summary>
        /// Read from UserDataController's appInternalConfig, not from a field of this object.
        /// </summary>
        public List<ItemNewsMini> userReadNews
        {
            get
            {
                return Singleton<UserDataController>.instance.appInternalConfig.UserReadNews;
            }
        }
        // Getter used by C# objects
        public PromotionServer promotion
        {
            get
            {
                return Promotion;
            }
        }
        #endregion

        /// <summary>
        /// Stores the caller's list itself, so the caller's later changes show through
        /// pendingPacks.
        /// </summary>
        public void SetPendingPacks(List<BackEndManager.GetPendingPacksResponse> pendingPacksList)
        {
            PendingPacks2 = pendingPacksList;
        }
        public void SetSessionUUID(string uuid)
        {
            Session_UUID = uuid;
        }

        public void SetNickName(string nickname)
        {
            Nickname = nickname;
        }

        public void SetEmail(string email)
        {
            Email = email;
        }

        public void SetGold(int gold)
        {
            Gold = gold;
        }
        public void SetDust(int dust)
        {
            Dust = dust;
        }
        /// <summary>
        /// Honor is stored in the Trophies field and read back through trophies.
        /// </summary>
        public void SetHonor(int honor)
        {
            Trophies = honor;
        }

        public void SetLastReferedNickname(string nickname)
        {
            LastReferedNickname = nickname;
        }

        // quantity of packs waiting to open in PendingPacks list
        public int GetTotalPendingPacks()
        {
            // Counts packs, not entries: entries holding 2 and 3 packs give 5. Every entry's Packs
            // list must be non-null.
            int totalPendingPacks = 0;
            for (int entries = 0; entries < pendingPacks.Count; entries++)
            {
                for (int packs = 0; packs < pendingPacks[entries].Packs.Count; packs++)
                {
                    totalPendingPacks++;
                }
            }

            return totalPendingPacks;
        }

        /// <summary>
        /// Raises the phase by one whatever lastPhase is, and a positive lastPhase also marks the
        /// tutorial finished. From phase 3 with lastPhase 0, the phase becomes 4 and the backend
        /// gets (0, 4, 0, 0).
        /// </summary>
        public void AdvanceOnboardingTutorialPhase(int lastPhase)
        {
            int newTutorialPhase = OnboardingTutorialPhase + 1;
            OnboardingTutorialPhase = newTutorialPhase;
            if (lastPhase>0)
            {
                OnboardingTutorial = 1;
            }
            // Both callbacks discard their arguments, so a failed request goes unnoticed here
            // while the local values are already changed.
            BackEndManager.Instance.SetOnboardingData(lastPhase, newTutorialPhase, 0, 0, delegate (string response) { }, delegate (bool noInternet) { });
        }

        public void SetOnboardingCollectionDone()
        {
            OnboardingCollection = 1;
            // The collection flag goes in the third slot, with zeros for the tutorial fields and
            // the store flag.
            BackEndManager.Instance.SetOnboardingData(0, 0, 1, 0, delegate (string response) { }, delegate (bool noInternet) { });
        }

        public void SetOnboardingStoreDone()
        {
            OnboardingStore = 1;
            // The store flag goes in the fourth slot.
            BackEndManager.Instance.SetOnboardingData(0, 0, 0, 1, delegate (string response) { }, delegate (bool noInternet) { });
        }

        public void SetOnboardingPackDone()
        {
            OnboardingPack = 1;
            // No need to send to backend, this is only client information
        }

        public override string ToString()
        {
            // Returns a fixed label, not the field values.
            return "userdatapersistance";
        }
    }

}
