/// <summary>
/// MasterServer is 0, so an unset value names the master server.
/// </summary>
public enum ServerConnection
{
    /// <summary>The Photon master server.</summary>
    MasterServer,

    /// <summary>The Photon game server.</summary>
    GameServer,

    /// <summary>The Photon name server.</summary>
    NameServer
}
