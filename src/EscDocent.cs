/*
 * Runs a device-side operator panel for the Esc game server. It connects through the shared
 * ClientConnection singleton, sends accelerometer and gyroscope readings as client state variables
 * every frame, and reacts to server events and to changes in game-engine presence. Awake must run
 * first, because it sets the server address before the singleton is fetched and it subscribes the
 * presence handler. The camera background colour shows the connection and game phase, and
 * escEventString collects every sent and received event for display in OnGUI.
 */
using UnityEngine;
using System.Collections.Generic;
using Esc;

public class EscDocent : MonoBehaviour
{
    /// <summary>
    /// Shared connection singleton, assigned in Awake and used by Update, OnGUI and both handlers,
    /// so those depend on Awake having run.
    /// </summary>
    ClientConnection conn;
    public GUISkin mySkin;
    private string udid;
    private const string kGAME_READY = "init";
    private const string kGAME_START = "gameStart";
    private const string kGAME_END = "gameEnd";
    private const string kROUND_START = "roundStart";
    private const string kROUND_END = "roundEnd";
    private string customServerAddress = "esc-game-server.local";
    /// <summary>
    /// Log text shown in the large box in OnGUI. It starts with the server address and udid as a
    /// header and grows by one line per event until Clear console resets it.
    /// </summary>
    private string escEventString = string.Empty;
    /// <summary>
    /// Set true by init, gameEnd and roundEnd events and false by gameStart and roundStart. It
    /// decides whether the two team init buttons are drawn.
    /// </summary>
    private bool showInitButtons = false;
    /// <summary>
    /// Remembers the last seen initialization state, so the colour turns yellow once on the
    /// transition instead of on every frame.
    /// </summary>
    private bool clientConnected = false;
    private bool gameEngineConnected = false;
    private Vector3 accelerometerVar;
    private Vector3 gyroscopeVar;

    void Awake()
    {
        Application.targetFrameRate = 60;
        camera.backgroundColor = Color.red;
        // The address has to be set before ClientConnection.Instance is first read on the next
        // line.
        ClientConnection.SetServerAddress (customServerAddress);
        conn = ClientConnection.Instance;
        // Fixes this device's identifier. The udid is then read back, so the log header shows the
        // value the connection actually holds.
        conn.SetUdid ("docent");
        udid = conn.Udid();

        escEventString += customServerAddress + "\n" + udid;
        // Presence changes arrive through this event rather than through the server event queue
        // that Update polls.
        conn.OnHandlePresence += new ClientConnection.PresenceEventAction (HandlePresenceEvent);
    }

    // Use this for initialization
    void Start ()
    {
        // The gyro must be enabled for Input.gyro.rotationRate to report readings in Update.
        Input.gyro.enabled = true;
    }

    // Update is called once per frame
    void Update ()
    {
        // While the connection is not initialized, no sensor values are sent, no events are read,
        // and the colour is forced back to red on every frame.
        if (conn.IsInitialized ())
        {
            // check connectivity
            if (!clientConnected)
            {
                clientConnected = true;
                camera.backgroundColor = Color.yellow;
            }

            // check for local vars
            accelerometerVar.x = Input.acceleration.x;
            accelerometerVar.y = Input.acceleration.y;
            accelerometerVar.z = Input.acceleration.z;
            // Each axis is pushed as its own state variable on every frame, so the server sees the
            // latest reading at up to the 60 frames per second set in Awake.
            conn.client.SetStateVar ("x-accel", accelerometerVar.x);
            conn.client.SetStateVar ("y-accel", accelerometerVar.y);
            conn.client.SetStateVar ("z-accel", accelerometerVar.z);

            gyroscopeVar.x = Input.gyro.rotationRate.x;
            gyroscopeVar.y = Input.gyro.rotationRate.y;
            gyroscopeVar.z = Input.gyro.rotationRate.z;
            conn.client.SetStateVar ("x-gyro", gyroscopeVar.x);
            conn.client.SetStateVar ("y-gyro", gyroscopeVar.y);
            conn.client.SetStateVar ("z-gyro", gyroscopeVar.z);

            // check for server messages
            if (conn.server.HasMoreEvents()) {
                EscEvent evt = conn.server.GetNextEvent();
                HandleNewMessage(evt);
            }
        }
        else
        {
            camera.backgroundColor = Color.red;
            clientConnected = false;
        }
    }
    
    void OnGUI() {
        GUI.skin = mySkin;

        if (GUI.Button(new Rect(40,50,200,180), "Send open game msg to game launcher")) {
            // Builds a fixed event naming the game to open and sends it to the game launcher
            // rather than to the server.
            EscEvent evt = EscEvent.FromString ("game:gameID=game1");
            conn.DispatchEventToGameLauncher (evt);
            escEventString += "\n" + evt;
        }

        if (GUI.Button(new Rect(40,240,200,180), "Open Another Controller")) {
            string controllerScheme = "controllertwo://";
            Application.OpenURL(controllerScheme);
            escEventString += "\n" + controllerScheme;
        }

        if (GUI.Button(new Rect(40,430,200,180), "Clear console")) {
            // Clears the log but rebuilds the same header that Awake writes.
            escEventString = string.Empty;
            escEventString += customServerAddress + "\n" + udid;
        }

        if (showInitButtons)
        {
            if (GUI.Button(new Rect(250,50,200,180), "Team 1 Init")) {
                
                Dictionary<string, string> args = new Dictionary<string, string> ();
                args.Add ("team", "1");

                // Both team buttons send the same init event to the server and differ only in the
                // team argument, "1" or "2".
                EscEvent evt = new EscEvent (kGAME_READY, args);
                conn.DispatchEventToClient(evt, conn.server);
                escEventString += "\n" + evt;
            }

            if (GUI.Button(new Rect(250,240,200,180), "Team 2 Init")) {
                
                Dictionary<string, string> args = new Dictionary<string, string> ();
                args.Add ("team", "2");

                EscEvent evt = new EscEvent (kGAME_READY, args);
                conn.DispatchEventToClient(evt, conn.server);
                escEventString += "\n" + evt;
            }
        }

        GUI.Box(new Rect(480,50,500,50), "*** Esc Docent ***");
        GUI.Box(new Rect(480,110,500,500), escEventString);
    }

    void HandlePresenceEvent(int pEvent) {
        // The integer code is cast to the private enum. Values other than 0 and 5 match neither
        // branch and are ignored.
        GameEngineStatus presEvent = (GameEngineStatus) pEvent;

        if (presEvent == GameEngineStatus.connected) {
            // The flag makes repeated connected notices log and recolour only once. Disconnected
            // notices work the same way in reverse.
            if (!gameEngineConnected) {
                escEventString += "\nGame Engine connected";
                gameEngineConnected = true;
                camera.backgroundColor = Color.cyan;
            }
        }
        else if (presEvent == GameEngineStatus.disconnected) {
            
            if (gameEngineConnected) {
                escEventString += "\nGame Engine not connected";
                gameEngineConnected = false;
                camera.backgroundColor = Color.magenta;
            }
        }
    }

    /// <summary>
    /// Logs every server event, then matches its name by prefix, so a name such as "initAgain"
    /// counts as init. The first matching branch wins, and a name that matches none is only logged.
    /// </summary>
    void HandleNewMessage(EscEvent evt)
    {
        escEventString += "\nFrom Server: " + evt;

        if (evt.name.StartsWith (kGAME_READY))
        {
            Debug.Log ("Game Ready");
            camera.backgroundColor = Color.green;
            showInitButtons = true;

        } else if (evt.name.StartsWith (kGAME_START))
        {
            camera.backgroundColor = Color.blue;
            showInitButtons = false;

        } else if (evt.name.StartsWith (kGAME_END))
        {
            camera.backgroundColor = Color.yellow;
            showInitButtons = true;

        }
        else if (evt.name.StartsWith (kROUND_START))
        {
            camera.backgroundColor = Color.gray;
            showInitButtons = false;

        } else if (evt.name.StartsWith (kROUND_END))
        {
            camera.backgroundColor = Color.yellow;
            showInitButtons = true;

        }
    }

    /// <summary>
    /// These values match the integer codes passed to HandlePresenceEvent.
    /// </summary>
    private enum GameEngineStatus : int
    {
        connected = 0,
        disconnected = 5,
    }
}
