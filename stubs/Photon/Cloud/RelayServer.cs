// Stand-in for the Photon cloud: a small TCP relay on 127.0.0.1 (one JSON message a line) holding the lobby, rooms, players and room properties, and forwarding events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ExitGames.Client.Photon;

namespace Photon.Cloud
{
    public class RelayServer
    {
        class Peer
        {
            public TcpClient client;
            public StreamWriter writer;
            public string nick = "";
            public bool inLobby;
            public RoomState room;
            public int actor;
        }

        class RoomState
        {
            public string name;
            public int maxPlayers;
            public bool open = true, visible = true;
            public Hashtable props = new Hashtable();
            public List<Peer> players = new List<Peer>();
            public int nextActor = 1;
            public bool HasSpace { get { return maxPlayers <= 0 || players.Count < maxPlayers; } }
            public int Master { get { return players.Count == 0 ? 0 : players.Min(p => p.actor); } }
        }

        readonly object gate = new object();
        readonly List<Peer> peers = new List<Peer>();
        readonly Dictionary<string, RoomState> rooms = new Dictionary<string, RoomState>();
        TcpListener listener;

        public int Port { get; private set; }

        // Port 0 picks a free port; read it back from Port.
        public static RelayServer Start(int port)
        {
            var server = new RelayServer();
            server.listener = new TcpListener(IPAddress.Loopback, port);
            server.listener.Start();
            server.Port = ((IPEndPoint)server.listener.LocalEndpoint).Port;
            new Thread(server.AcceptLoop) { IsBackground = true, Name = "PhotonRelayAccept" }.Start();
            return server;
        }

        public void Stop()
        {
            listener.Stop();
            lock (gate)
            {
                foreach (var p in peers.ToList())
                    p.client.Close();
                peers.Clear();
                rooms.Clear();
            }
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    var peer = new Peer { client = client };
                    peer.writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                    lock (gate)
                        peers.Add(peer);
                    new Thread(() => ReadLoop(peer)) { IsBackground = true, Name = "PhotonRelayPeer" }.Start();
                }
            }
            catch (Exception)
            {
                // listener stopped
            }
        }

        void ReadLoop(Peer peer)
        {
            try
            {
                var reader = new StreamReader(peer.client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var msg = JObject.Parse(line);
                    lock (gate)
                        Handle(peer, msg);
                }
            }
            catch (Exception)
            {
                // connection dropped
            }
            lock (gate)
            {
                Leave(peer);
                peers.Remove(peer);
            }
            peer.client.Close();
        }

        void Handle(Peer peer, JObject msg)
        {
            if (msg["nick"] != null)
                peer.nick = (string)msg["nick"];
            RoomState room;
            switch ((string)msg["op"])
            {
                case "joinLobby":
                case "leaveLobby":
                    // Joining the lobby only sets a flag and echoes it back; no room list is ever
                    // sent, unlike the Photon lobby, which pushes the list of visible rooms to the
                    // clients in it.
                    peer.inLobby = (string)msg["op"] == "joinLobby";
                    Send(peer, new JObject { ["ev"] = "lobby", ["in"] = peer.inLobby });
                    break;

                case "joinRandom":
                    Leave(peer);
                    room = rooms.Values.FirstOrDefault(r => r.open && r.visible && r.HasSpace);
                    if (room == null)
                        Fail(peer, "random", 32760, "No match found");
                    else
                        Join(peer, room, false);
                    break;

                case "create":
                case "joinOrCreate":
                    Leave(peer);
                    string name = (string)msg["name"];
                    if (string.IsNullOrEmpty(name))
                        name = Guid.NewGuid().ToString();
                    if (rooms.TryGetValue(name, out room))
                    {
                        // A closed room and a full room both fail with 32765 here, while the
                        // Photon server gives 32764 for a closed room and 32765 only for a full
                        // one.
                        if ((string)msg["op"] == "create")
                            Fail(peer, "create", 32766, "A game with the specified id already exist.");
                        else if (!room.open || !room.HasSpace)
                            Fail(peer, "join", 32765, "Game full or closed.");
                        else
                            Join(peer, room, false);
                        break;
                    }
                    room = new RoomState
                    {
                        name = name,
                        maxPlayers = (int)msg["max"],
                        visible = (bool)msg["visible"],
                        open = (bool)msg["open"],
                    };
                    rooms[name] = room;
                    Join(peer, room, true);
                    break;

                case "leave":
                    Leave(peer);
                    break;

                case "open":
                    if (peer.room != null)
                        peer.room.open = (bool)msg["open"];
                    break;

                case "props":
                    room = peer.room;
                    if (room == null)
                        break;
                    var expected = Codec.DecodeTable(msg["expected"]);
                    // When an expected value differs, the change is dropped with no reply at all,
                    // whereas the Photon server answers the failed compare-and-set with an error
                    // response to the sender.
                    if (expected != null && expected.Any(kv => !Equals(room.props[kv.Key], kv.Value)))
                        break;
                    var changed = Codec.DecodeTable(msg["props"]);
                    foreach (var kv in changed)
                    {
                        if (kv.Value == null)
                            room.props.Remove(kv.Key);
                        else
                            room.props[kv.Key] = kv.Value;
                    }
                    foreach (var p in room.players)
                        Send(p, new JObject { ["ev"] = "props", ["props"] = msg["props"] });
                    break;

                case "raise":
                    room = peer.room;
                    if (room == null)
                        break;
                    var to = (ReceiverGroup)(int)msg["to"];
                    int master = room.Master;
                    foreach (var p in room.players)
                    {
                        bool send = to == ReceiverGroup.All
                            || (to == ReceiverGroup.Others && p != peer)
                            || (to == ReceiverGroup.MasterClient && p.actor == master);
                        if (send)
                            Send(p, new JObject { ["ev"] = "event", ["code"] = msg["code"], ["content"] = msg["content"], ["sender"] = peer.actor });
                    }
                    break;
            }
        }

        void Join(Peer peer, RoomState room, bool created)
        {
            peer.inLobby = false;
            peer.room = room;
            peer.actor = room.nextActor++;
            foreach (var p in room.players)
                Send(p, new JObject { ["ev"] = "playerJoined", ["id"] = peer.actor, ["nick"] = peer.nick });
            room.players.Add(peer);
            var players = new JArray();
            foreach (var p in room.players)
                players.Add(new JObject { ["id"] = p.actor, ["nick"] = p.nick });
            Send(peer, new JObject
            {
                ["ev"] = "joined",
                ["name"] = room.name,
                ["max"] = room.maxPlayers,
                ["open"] = room.open,
                ["visible"] = room.visible,
                ["props"] = Codec.Encode(room.props),
                ["players"] = players,
                ["me"] = peer.actor,
                ["master"] = room.Master,
                ["created"] = created,
            });
        }

        void Leave(Peer peer)
        {
            var room = peer.room;
            if (room == null)
                return;
            peer.room = null;
            room.players.Remove(peer);
            if (room.players.Count == 0)
            {
                rooms.Remove(room.name);
                return;
            }
            foreach (var p in room.players)
                Send(p, new JObject { ["ev"] = "playerLeft", ["id"] = peer.actor, ["master"] = room.Master });
        }

        void Fail(Peer peer, string kind, int code, string text)
        {
            Send(peer, new JObject { ["ev"] = "fail", ["kind"] = kind, ["code"] = code, ["msg"] = text });
        }

        static void Send(Peer peer, JObject msg)
        {
            try
            {
                peer.writer.WriteLine(msg.ToString(Formatting.None));
            }
            catch (Exception)
            {
                // the peer's own read loop notices the drop
            }
        }
    }
}
