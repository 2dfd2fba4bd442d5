// Stand-in for Photon's ReceiverGroup (moved here from src/ReceiverGroup.cs): which clients in the room get a raised event.
namespace ExitGames.Client.Photon
{
    public enum ReceiverGroup : byte
    {
        Others = 0,
        All = 1,
        MasterClient = 2,
    }
}
