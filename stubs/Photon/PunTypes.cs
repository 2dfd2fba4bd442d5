// Stand-in for PUN classic's small types: PhotonPlayer, RoomOptions, RaiseEventOptions, TypedLobby, DisconnectCause, PhotonStream, PhotonMessageInfo.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public readonly int ID;

    internal PhotonPlayer(int id, string nickName)
    {
        ID = id;
        NickName = nickName;
    }

    public string NickName { get; private set; }
}

public class RoomOptions
{
    public bool IsVisible = true;
    public byte MaxPlayers;
    // Kept only: a player who leaves the relay's room leaves it at once.
    public int PlayerTtl;
}

public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
}

// Only ever passed as null.
public class TypedLobby
{
}

public enum DisconnectCause
{
    ExceptionOnConnect,
    Exception,
}

// Named by src's IPunObservable only; nothing is streamed.
public class PhotonStream
{
}

public struct PhotonMessageInfo
{
}
