/*
 * Holds shared game-wide values: two faction display texts, a tutorial term prefix, save file
 * names, asset path prefixes and a nested set of AI tuning numbers. The const strings are fixed at
 * compile time, while the other fields are static but not readonly, so any code may reassign them
 * at runtime.
 */
using welvalin.core;
using obsaren.API;
using System.Collections.Generic;

public static class GameConstants
{
    public const string rebelLegionText = "Rebel Legion";
    public const string thunderGuardText = "Thunder Guard";


    public const string tutorialI2Tab = "NewTutorial1/";

    public static string SaveUserSession = "Preferences.dat";
    public static string SaveUserPreferences = "PreferencesId.dat";
    public static string SaveAppInternalConfig = "IntConf.dat";

    public static string CardsPath = "Cards/Art/";
    public static string HeroesPath = "Cards/ArtLeader/";
    public static string CardBackPath = "Factions/CardBackMaterials/";

    public static string FactionLogos = "Factions/Logos/";
    public static string FactionRibbons = "Factions/Ribbons/";

    /// <summary>
    /// The per-bout fields step up from the base defaults: bout 1 repeats kChancePlayHero 0.25 and
    /// kHandHeuristicDevaluationFactor 0.5, and both series reach 1.0 by bout 3.
    /// </summary>
    public static class AI
    {
        public static float kMinTimeToThink = 2.0f;
        public static float kMaxTimeToThink = 4.0f;

        public static int kAverageHeuristicValueForCard = 8;
        public static int kAverageHeuristicValueForCardInHand = 4;
        public static float kHandHeuristicDevaluationFactor = 0.5f;

        public static float kChancePlayHero = 0.25f;

        public static float chancePlayHeroBout1 = 0.25f;
        public static float chancePlayHeroBout2 = 0.50f;
        public static float chancePlayHeroBout3 = 1.0f;

        public static float HandHeuristicDevaluationFactor1 = 0.5f;
        public static float HandHeuristicDevaluationFactor2 = 0.66f;
        public static float HandHeuristicDevaluationFactor3 = 1.0f;

        /// <summary>
        /// Only four attributes have a weight here; any other attribute has no key, so lookups
        /// should use ContainsKey or TryGetValue.
        /// </summary>
        public static Dictionary<E_AttributeType, int> kAttributesHeuristic = new Dictionary<E_AttributeType, int>
{
        { E_AttributeType.ANCHOR,         8 },
        { E_AttributeType.DIVINE_SHIELD,  5 },
        { E_AttributeType.TAUNT,          4 },
        { E_AttributeType.SILENCE,        10},
     };
    }
}
