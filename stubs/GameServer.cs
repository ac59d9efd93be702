// A plain stand-in for the game server, not the server: in this process, brought up at an address and
// taken down, it keeps each event that reaches it with its recipient and the latest state values per
// controller, and pushes event texts and presence codes to the connection. It decides nothing itself.
using System.Collections.Generic;
using Esc;

public static class GameServer
{
    public static string address;
    // Each event that reached the server, as "recipient <- event".
    public static readonly List<string> received = new List<string> ();
    // The latest state values, by controller udid, then by key.
    public static readonly Dictionary<string, Dictionary<string, float>> state = new Dictionary<string, Dictionary<string, float>> ();

    public static void Up (string at)
    {
        address = at;
    }

    public static void Down ()
    {
        address = null;
    }

    public static void Send (string text)
    {
        ClientConnection.Instance.server.Receive (EscEvent.FromString (text));
    }

    public static void Presence (int code)
    {
        ClientConnection.Instance.RaisePresence (code);
    }

    // Takes the server down, forgets all it kept and drops the connection, so the next one is new.
    public static void Reset ()
    {
        Down ();
        received.Clear ();
        state.Clear ();
        ClientConnection.instance = null;
    }

    internal static bool IsUpAt (string at)
    {
        return address != null && address == at;
    }

    internal static void Receive (string recipient, EscEvent evt)
    {
        received.Add (recipient + " <- " + evt);
    }

    internal static void SetState (string udid, string key, float value)
    {
        if (!state.ContainsKey (udid))
            state[udid] = new Dictionary<string, float> ();
        state[udid][key] = value;
    }
}
