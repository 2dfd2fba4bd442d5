/// <summary>
/// Encapsulates Google Play Game Services resource IDs.
/// </summary>
/// <remarks>
/// This file is generated.
/// </remarks>
public static class GPGSIds
{
    /// <summary>
    /// The achievement_win_10_games.
    /// </summary>
    public const string achievement_win_10_games = "ACHIEVEMENT_WIN_10_GAMES_ID";
    /// <summary>
    /// The achievement_win_50_games.
    /// </summary>
    public const string achievement_win_50_games = "ACHIEVEMENT_WIN_50_GAMES_ID";
    /// <summary>
    /// The achievement_win_100_games.
    /// </summary>
    public const string achievement_win_100_games = "ACHIEVEMENT_WIN_100_GAMES_ID";
    /// <summary>
    /// The achievement_win_250_games.
    /// </summary>
    public const string achievement_win_250_games = "ACHIEVEMENT_WIN_250_GAMES_ID";
    /// <summary>
    /// The achievement_win_25_games.
    /// </summary>
    public const string achievement_win_25_games = "ACHIEVEMENT_WIN_25_GAMES_ID";
}
