/// <summary>
/// Used by PhotonNetwork.JoinRoom to define how a user will be added to a room.
/// </summary>
/// <remarks>
/// Mode Default means that user don't create or rejoin a room. Other modes help to persist user-room mapping for named rooms.
/// </remarks>
public enum JoinMode : byte
{
    /// <summary>Join a room normally.</summary>
    Default,

    /// <summary>When you join a room with roomName, a new room will be made, if that roomName is not existing.</summary>
    CreateIfNotExists,

    /// <summary>If the user was previously in this room, this will let her rejoin (if the slot is still reserved for the user).</summary>
    JoinOrRejoin,

    /// <summary>If the user was previously in this room, the client will request to rejoin (expecting a reserved spot), otherwise user-ID can't join a room.</summary>
    RejoinOnly
}
