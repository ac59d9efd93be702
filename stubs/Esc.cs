// A small working replacement of the Esc client library, written from its callers in src/: events, the
// one connection and its peers. Everything reaches the game server through its stand-in, GameServer.cs.
using System;
using System.Collections.Generic;

namespace Esc
{
    public class EscEvent
    {
        public string name;
        public Dictionary<string, string> args;

        public EscEvent (string name, Dictionary<string, string> args)
        {
            this.name = name;
            this.args = args;
        }

        /// <summary>
        /// Reads `name:key=value,key=value`; text without ':' is a name alone.
        /// </summary>
        public static EscEvent FromString (string text)
        {
            string[] parts = text.Split (new[] { ':' }, 2);
            Dictionary<string, string> args = new Dictionary<string, string> ();
            if (parts.Length > 1)
            {
                foreach (string pair in parts[1].Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] keyValue = pair.Split (new[] { '=' }, 2);
                    args[keyValue[0]] = keyValue.Length > 1 ? keyValue[1] : string.Empty;
                }
            }
            return new EscEvent (parts[0], args);
        }

        public override string ToString ()
        {
            List<string> pairs = new List<string> ();
            foreach (KeyValuePair<string, string> arg in args)
                pairs.Add (arg.Key + "=" + arg.Value);
            return pairs.Count == 0 ? name : name + ":" + string.Join (",", pairs);
        }
    }

    /// <summary>
    /// A peer of the game server: this controller (`client`), the game engine (`server`) or the game
    /// launcher. Events that the server sends to this connection wait here in order.
    /// </summary>
    public class Client
    {
        readonly ClientConnection conn;
        readonly string id;
        readonly Queue<EscEvent> events = new Queue<EscEvent> ();

        internal Client (ClientConnection conn, string id)
        {
            this.conn = conn;
            this.id = id;
        }

        internal string Id ()
        {
            return id ?? conn.Udid ();
        }

        public void SetStateVar (string key, float value)
        {
            if (conn.IsInitialized ())
                GameServer.SetState (Id (), key, value);
        }

        public bool HasMoreEvents ()
        {
            return events.Count > 0;
        }

        public EscEvent GetNextEvent ()
        {
            return events.Dequeue ();
        }

        internal void Receive (EscEvent evt)
        {
            events.Enqueue (evt);
        }
    }

    public class ClientConnection
    {
        public delegate void PresenceEventAction (int presence);
        public event PresenceEventAction OnHandlePresence;
        internal static ClientConnection instance;
        static string serverAddress;
        public readonly Client client;
        public readonly Client server;
        readonly Client gameLauncher;
        string udid = Environment.MachineName;

        ClientConnection ()
        {
            client = new Client (this, null);
            server = new Client (this, "gameEngine");
            gameLauncher = new Client (this, "gameLauncher");
        }

        public static ClientConnection Instance
        {
            get { return instance ?? (instance = new ClientConnection ()); }
        }

        public static void SetServerAddress (string address)
        {
            serverAddress = address;
        }

        public void SetUdid (string id)
        {
            udid = id;
        }

        public string Udid ()
        {
            return udid;
        }

        public bool IsInitialized ()
        {
            return GameServer.IsUpAt (serverAddress);
        }

        public void DispatchEventToGameLauncher (EscEvent evt)
        {
            DispatchEventToClient (evt, gameLauncher);
        }

        public void DispatchEventToClient (EscEvent evt, Client peer)
        {
            if (IsInitialized ())
                GameServer.Receive (peer.Id (), evt);
        }

        internal void RaisePresence (int presence)
        {
            OnHandlePresence?.Invoke (presence);
        }
    }
}
