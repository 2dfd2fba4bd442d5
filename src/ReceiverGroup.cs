/// <summary>
/// Defines which remote clients get your event.
/// </summary>
public enum ReceiverGroup : byte
{
  /// <summary>Default: Used for events. The server sends the event to all clients in the same room except this one.</summary>
  Others = 0,

  /// <summary>The server sends this event to all clients in the same room.</summary>
  All = 1,

  /// <summary>The server sends this event only to the MasterClient of the same room. Use PhotonNetwork.MasterClient.</summary>
  MasterClient = 2,
}
