/// <summary>
/// Possible lobby types.
/// </summary>
/// <remarks>
/// The Lobby Type is an enumeration which define the type of the lobby.
/// </remarks>
public enum LobbyType : byte
{
    /// <summary>Standard lobby. Room list in lobby is sent to client.</summary>
    Default = 0,

    /// <summary>Sql lobby.</summary>
    SqlLobby = 2,

    /// <summary>Async random lobby.</summary>
    AsyncRandomLobby = 3
}
