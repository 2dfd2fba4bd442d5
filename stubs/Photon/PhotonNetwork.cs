// Stand-in for PUN classic's PhotonNetwork and Room: one client per process, talking to the relay (Photon.Cloud.RelayServer) at 127.0.0.1:$PHOTON_PORT (default 5055).
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using Photon.Cloud;

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    public static EventCallback OnEventCall;
    public static bool autoJoinLobby = true;
    // Kept only: the relay link is never paused in the background.
    public static float BackgroundTimeout = 60f;
    /// <summary>
    /// Unlike PUN, where setting playerName inside a room also updates this player's nickname for
    /// the others, this stub keeps it as a plain field that is read only when a join or create
    /// request is sent.
    /// </summary>
    public static string playerName = "";

    static PhotonLink link;
    static PhotonMono mono;

    public static bool connected { get { return link != null && link.Ready; } }
    public static bool insideLobby { get; private set; }
    public static Room room { get; private set; }
    public static bool isMasterClient { get { return room != null && room.masterId == room.myId; } }
    public static PhotonPlayer masterClient { get { return room == null ? null : room.players.FirstOrDefault(p => p.ID == room.masterId); } }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (link != null)
        {
            UnityEngine.Debug.LogError("PhotonNetwork.ConnectUsingSettings: already connecting or connected");
            return false;
        }
        EnsureMono();
        int port;
        if (!int.TryParse(Environment.GetEnvironmentVariable("PHOTON_PORT"), out port))
            port = 5055;
        try
        {
            link = new PhotonLink(port);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("PhotonNetwork: cannot reach 127.0.0.1:" + port + ": " + e.Message);
            PhotonLink.Post(null, () =>
            {
                PhotonLink.SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                PhotonLink.SendMonoMessage("OnDisconnectedFromPhoton");
            });
            return false;
        }
        var started = link;
        PhotonLink.Post(started, () =>
        {
            started.Ready = true;
            PhotonLink.SendMonoMessage("OnConnectedToPhoton");
            ToMaster();
        });
        return true;
    }

    public static void Disconnect()
    {
        if (link == null)
            return;
        link.Close();
        link = null;
        bool wasInRoom = room != null;
        room = null;
        insideLobby = false;
        PhotonLink.Post(null, () =>
        {
            if (wasInRoom)
                PhotonLink.SendMonoMessage("OnLeftRoom");
            PhotonLink.SendMonoMessage("OnDisconnectedFromPhoton");
        });
    }

    public static bool JoinLobby()
    {
        return SendOp(room == null, new JObject { ["op"] = "joinLobby" });
    }

    public static bool LeaveLobby()
    {
        return insideLobby && SendOp(true, new JObject { ["op"] = "leaveLobby" });
    }

    public static bool JoinRandomRoom()
    {
        return SendOp(room == null, new JObject { ["op"] = "joinRandom", ["nick"] = playerName });
    }

    /// <summary>
    /// This stub ignores typedLobby, and JoinOrCreateRoom below does too; in PUN it names the lobby
    /// the room is listed in.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return SendOp(room == null, RoomOp("create", roomName, roomOptions));
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return SendOp(room == null, RoomOp("joinOrCreate", roomName, roomOptions));
    }

    public static bool LeaveRoom()
    {
        if (!SendOp(room != null, new JObject { ["op"] = "leave" }))
            return false;
        room = null;
        PhotonLink.Post(link, () =>
        {
            PhotonLink.SendMonoMessage("OnLeftRoom");
            ToMaster();
        });
        return true;
    }

    /// <summary>
    /// This stub ignores sendReliable, and every event goes over the one relay link; in PUN it
    /// chooses between reliable and unreliable sending.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        var to = options == null ? ReceiverGroup.Others : options.Receivers;
        return SendOp(room != null, new JObject
        {
            ["op"] = "raise",
            ["code"] = eventCode,
            ["content"] = Codec.Encode(eventContent),
            ["to"] = (int)to,
        });
    }

    internal static bool SendOp(bool allowed, JObject op)
    {
        if (!connected || !allowed)
        {
            UnityEngine.Debug.Log("PhotonNetwork: " + op["op"] + " not possible now (connected=" + connected + ", in room=" + (room != null) + ")");
            return false;
        }
        EnsureMono();
        link.Send(op);
        return true;
    }

    // The hidden object whose Update drains the relay's messages; made again if the engine was reset.
    static void EnsureMono()
    {
        if (mono != null)
            return;
        var go = new UnityEngine.GameObject("PhotonMono");
        UnityEngine.Object.DontDestroyOnLoad(go);
        mono = go.AddComponent<PhotonMono>();
    }

    static JObject RoomOp(string op, string roomName, RoomOptions options)
    {
        options = options ?? new RoomOptions();
        return new JObject
        {
            ["op"] = op,
            ["name"] = roomName,
            ["max"] = options.MaxPlayers,
            ["visible"] = options.IsVisible,
            ["open"] = true,
            ["nick"] = playerName,
        };
    }

    // Back on the "master server": outside a room, not in the lobby.
    static void ToMaster()
    {
        if (autoJoinLobby)
            JoinLobby();
        else
            PhotonLink.SendMonoMessage("OnConnectedToMaster");
    }

    // The engine was reset (a test ended): the app quits, so its connection goes without callbacks.
    internal static void Reset()
    {
        if (link != null)
            link.Close();
        link = null;
        room = null;
        insideLobby = false;
        OnEventCall = null;
        PhotonLink.Item stale;
        while (PhotonLink.Queue.TryDequeue(out stale)) { }
    }

    // Runs on the main thread (PhotonMono.Update): handles what the relay sent since the last frame.
    internal static void Dispatch()
    {
        int n = PhotonLink.Queue.Count;
        PhotonLink.Item item;
        while (n-- > 0 && PhotonLink.Queue.TryDequeue(out item))
        {
            if (item.link != null && item.link != link)
                continue;
            if (item.action != null)
                item.action();
            else
                Handle(item.msg);
        }
    }

    static void Handle(JObject msg)
    {
        switch ((string)msg["ev"])
        {
            case "lost":
                link.Close();
                link = null;
                room = null;
                insideLobby = false;
                PhotonLink.SendMonoMessage("OnConnectionFail", DisconnectCause.Exception);
                PhotonLink.SendMonoMessage("OnDisconnectedFromPhoton");
                break;

            case "lobby":
                insideLobby = (bool)msg["in"];
                PhotonLink.SendMonoMessage(insideLobby ? "OnJoinedLobby" : "OnLeftLobby");
                break;

            case "fail":
                var codeAndMsg = new object[] { (short)(int)msg["code"], (string)msg["msg"] };
                string kind = (string)msg["kind"];
                PhotonLink.SendMonoMessage(kind == "random" ? "OnPhotonRandomJoinFailed"
                    : kind == "create" ? "OnPhotonCreateRoomFailed" : "OnPhotonJoinRoomFailed", new object[] { codeAndMsg });
                break;

            case "joined":
                insideLobby = false;
                room = new Room(msg);
                if ((bool)msg["created"])
                    PhotonLink.SendMonoMessage("OnCreatedRoom");
                PhotonLink.SendMonoMessage("OnJoinedRoom");
                break;

            case "playerJoined":
                if (room == null)
                    break;
                var joined = new PhotonPlayer((int)msg["id"], (string)msg["nick"]);
                room.players.Add(joined);
                PhotonLink.SendMonoMessage("OnPhotonPlayerConnected", joined);
                break;

            case "playerLeft":
                if (room == null)
                    break;
                var left = room.players.FirstOrDefault(p => p.ID == (int)msg["id"]);
                room.players.Remove(left);
                int oldMaster = room.masterId;
                room.masterId = (int)msg["master"];
                if (room.masterId != oldMaster)
                    PhotonLink.SendMonoMessage("OnMasterClientSwitched", room.players.FirstOrDefault(p => p.ID == room.masterId));
                PhotonLink.SendMonoMessage("OnPhotonPlayerDisconnected", left);
                break;

            case "props":
                if (room == null)
                    break;
                var changed = Codec.DecodeTable(msg["props"]);
                room.Apply(changed);
                PhotonLink.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", changed);
                break;

            case "event":
                if (room == null || OnEventCall == null)
                    break;
                try
                {
                    OnEventCall((byte)(int)msg["code"], Codec.Decode(msg["content"]), (int)msg["sender"]);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("OnEventCall failed: " + e);
                }
                break;
        }
    }
}

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int myId, masterId;
    bool open;

    internal Room(JObject msg)
    {
        Name = (string)msg["name"];
        open = (bool)msg["open"];
        myId = (int)msg["me"];
        masterId = (int)msg["master"];
        CustomProperties = Codec.DecodeTable(msg["props"]);
        foreach (JObject p in msg["players"])
            players.Add(new PhotonPlayer((int)p["id"], (string)p["nick"]));
    }

    public string Name { get; private set; }
    public int PlayerCount { get { return players.Count; } }
    public Hashtable CustomProperties { get; private set; }

    public bool IsOpen
    {
        get { return open; }
        set
        {
            open = value;
            PhotonNetwork.SendOp(PhotonNetwork.room == this, new JObject { ["op"] = "open", ["open"] = value });
        }
    }

    // The relay applies the change and sends it back to every client in the room, this one included.
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues, bool webForward)
    {
        // This stub ignores webForward; in PUN it asks the server to forward the change to the
        // app's web hooks.
        PhotonNetwork.SendOp(PhotonNetwork.room == this, new JObject
        {
            ["op"] = "props",
            ["props"] = Codec.Encode(propertiesToSet),
            ["expected"] = Codec.Encode(expectedValues),
        });
    }

    internal void Apply(Hashtable changed)
    {
        foreach (var kv in changed)
        {
            if (kv.Value == null)
                CustomProperties.Remove(kv.Key);
            else
                CustomProperties[kv.Key] = kv.Value;
        }
    }
}
