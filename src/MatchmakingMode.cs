/// <summary>
/// Used by PhotonNetwork.JoinRandomRoom() to filter potential games to join by some (simple) criteria 
/// such as the name of the currently used lobby (in PhotonNetwork.JoinLobby).
/// </summary>
public enum MatchmakingMode : byte
{
    /// <summary>Fills up rooms (preferring the most occupied ones) before starting new rooms.</summary>
    FillRoom = 0,

    /// <summary>Distributes players across available rooms sequentially but takes filter into account. Without filter, rooms get players evenly distributed.</summary>
    SerialMatching = 1,

    /// <summary>Joins a (fully) random room. Expected result is a distribution of players in all available rooms.</summary>
    RandomMatching = 2,
}
