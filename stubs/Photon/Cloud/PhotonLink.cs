// Stand-in for PUN's connection to the Photon cloud: a TCP link to the relay whose messages are queued and handled on the engine's frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Photon.Cloud
{
    internal class PhotonLink
    {
        // An item belongs to a link (dropped once that link is gone) or, with link null, always runs.
        internal class Item
        {
            public PhotonLink link;
            public JObject msg;
            public Action action;
        }

        internal static readonly ConcurrentQueue<Item> Queue = new ConcurrentQueue<Item>();

        TcpClient client;
        StreamWriter writer;
        volatile bool closed;
        public bool Ready;

        // Throws when the relay cannot be reached.
        public PhotonLink(int port)
        {
            client = new TcpClient();
            client.NoDelay = true;
            client.Connect("127.0.0.1", port);
            writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            new Thread(ReadLoop) { IsBackground = true, Name = "PhotonLink" }.Start();
        }

        public void Send(JObject msg)
        {
            try
            {
                lock (writer)
                    writer.WriteLine(msg.ToString(Formatting.None));
            }
            catch (Exception)
            {
                // the read loop reports the drop
            }
        }

        public void Close()
        {
            closed = true;
            client.Close();
        }

        void ReadLoop()
        {
            try
            {
                var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                    Queue.Enqueue(new Item { link = this, msg = JObject.Parse(line) });
            }
            catch (Exception)
            {
                // dropped or closed
            }
            if (!closed)
                Queue.Enqueue(new Item { link = this, msg = new JObject { ["ev"] = "lost" } });
        }

        public static void Post(PhotonLink link, Action action)
        {
            Queue.Enqueue(new Item { link = link, action = action });
        }

        // Calls a PUN callback by name on every active MonoBehaviour that has it, as PUN does.
        public static void SendMonoMessage(string method, params object[] args)
        {
            foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
            {
                var m = Find(behaviour.GetType(), method);
                int n = m == null ? -1 : m.GetParameters().Length;
                if (n != 0 && n != args.Length)
                    continue;
                try
                {
                    m.Invoke(behaviour, n == 0 ? null : args);
                }
                catch (TargetInvocationException e)
                {
                    UnityEngine.Debug.LogError(method + " failed: " + e.InnerException);
                }
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            MethodInfo m;
            if (cache.TryGetValue((type, name), out m))
                return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            cache[(type, name)] = m;
            return m;
        }
    }

    // Hidden object kept across scenes; its Update hands queued relay messages to PhotonNetwork on the main thread.
    internal class PhotonMono : UnityEngine.MonoBehaviour
    {
        void Update()
        {
            PhotonNetwork.Dispatch();
        }

        // Only an engine reset destroys this kept object.
        void OnDestroy()
        {
            PhotonNetwork.Reset();
        }
    }
}
