// Drives each controller as the engine does, through the stand-ins in stubs/, and reads what the
// camera, the GUI and the game-server stand-in show.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class ControllerTests
{
    /// <summary>
    /// The docent turns yellow only when the server is up at exactly this address; "another-host"
    /// leaves it red.
    /// </summary>
    const string kADDRESS = "esc-game-server.local";
    /// <summary>
    /// This is the docent's second box when its log is empty: the address, a newline, then
    /// "docent".
    /// </summary>
    const string kHEADER = kADDRESS + "\ndocent";

    public ControllerTests ()
    {
        GameServer.Reset ();
        // The gyroscope is static, so it starts off in each test; a rotation reading then shows
        // only if the controller enables it.
        Input.gyro.enabled = false;
    }

    static T Start<T> () where T : MonoBehaviour, new ()
    {
        T controller = new T ();
        controller.SendMessage ("Awake");
        controller.SendMessage ("Start");
        return controller;
    }

    // Runs one frame and returns the background colour it leaves.
    static Color Frame (MonoBehaviour controller, string click = null)
    {
        GUI.click = click;
        controller.SendMessage ("Update");
        controller.SendMessage ("OnGUI");
        return controller.camera.backgroundColor;
    }

    /// <summary>
    /// The server comes up only after Start, and one frame then runs so the docent sees the
    /// connection. It leaves the docent yellow with nothing yet sent or received.
    /// </summary>
    static EscDocent ConnectedDocent ()
    {
        EscDocent docent = Start<EscDocent> ();
        GameServer.Up (kADDRESS);
        Frame (docent);
        return docent;
    }

    [Fact]
    public void DocentIsYellowOnlyWhileTheServerIsUpAtItsAddress ()
    {
        EscDocent docent = Start<EscDocent> ();
        Assert.Equal (Color.red, Frame (docent));
        Assert.Equal (kHEADER, GUI.boxes[1]);
        GameServer.Up (kADDRESS);
        Assert.Equal (Color.yellow, Frame (docent));
        // The server is up but at another address, which counts as not connected, so the docent
        // goes red again.
        GameServer.Up ("another-host");
        Assert.Equal (Color.red, Frame (docent));
        GameServer.Down ();
        Assert.Equal (Color.red, Frame (docent));
        GameServer.Up (kADDRESS);
        Assert.Equal (Color.yellow, Frame (docent));
    }

    [Fact]
    public void DocentStreamsItsMotionUnderItsUdid ()
    {
        EscDocent docent = ConnectedDocent ();
        Input.acceleration = new Vector3 (0.1f, -0.2f, 0.98f);
        Input.gyro.rotationRate = new Vector3 (1.5f, 0f, -0.5f);
        Frame (docent);
        Dictionary<string, float> expected = new Dictionary<string, float> { { "x-accel", 0.1f }, { "y-accel", -0.2f }, { "z-accel", 0.98f }, { "x-gyro", 1.5f }, { "y-gyro", 0f }, { "z-gyro", -0.5f } };
        // The docent's values are kept under "docent", the udid it sets, not under the machine
        // name used by the player in the later test.
        Assert.Equal (expected, GameServer.state["docent"]);
    }

    [Fact]
    public void DocentLogsAndColoursEachChangeOfEnginePresenceOnce ()
    {
        EscDocent docent = ConnectedDocent ();
        // A repeated code logs nothing new, so two zeros give one "Game Engine connected" line and
        // cyan.
        GameServer.Presence (0);
        GameServer.Presence (0);
        Assert.Equal (Color.cyan, Frame (docent));
        Assert.Equal (kHEADER + "\nGame Engine connected", GUI.boxes[1]);
        // Codes 5 and 3 are both nonzero and count as one change, giving a single "not connected"
        // line and magenta.
        GameServer.Presence (5);
        GameServer.Presence (3);
        Assert.Equal (Color.magenta, Frame (docent));
        Assert.Equal (kHEADER + "\nGame Engine connected\nGame Engine not connected", GUI.boxes[1]);
    }

    [Fact]
    public void DocentTakesOneServerEventAFrameAndShowsTeamButtonsBetweenGamesAndRounds ()
    {
        EscDocent docent = ConnectedDocent ();
        string[] events = { "init", "gameStart:round=1", "gameEnd", "roundStart", "roundEnd" };
        Color[] colours = { Color.green, Color.blue, Color.yellow, Color.gray, Color.yellow };
        int[] buttonCounts = { 5, 3, 5, 3, 5 };
        // All five events are queued before any frame, but each frame takes one. Frame 1 handles
        // init (green, 5 buttons), frame 2 gameStart (blue, 3), then gameEnd (yellow, 5),
        // roundStart (gray, 3) and roundEnd (yellow, 5).
        foreach (string evt in events)
            GameServer.Send (evt);
        for (int i = 0; i < events.Length; i++)
        {
            Assert.Equal (colours[i], Frame (docent));
            Assert.Equal (buttonCounts[i], GUI.buttons.Count);
            // The log shows each event as its text form, so "gameStart:round=1" keeps its
            // argument.
            Assert.EndsWith ("\nFrom Server: " + events[i], GUI.boxes[1]);
        }
    }

    [Fact]
    public void DocentSendsOpenGameToTheGameLauncher ()
    {
        Frame (ConnectedDocent (), "Send open game msg to game launcher");
        // Clicking this sends one event, "game" with gameID=game1, addressed to the game launcher.
        Assert.Equal (new[] { "gameLauncher <- game:gameID=game1" }, GameServer.received);
    }

    [Fact]
    public void DocentOpensTheSecondController ()
    {
        Frame (ConnectedDocent (), "Open Another Controller");
        Assert.Equal ("controllertwo://", Application.openedURL);
    }

    [Fact]
    public void DocentClearConsoleKeepsOnlyTheHeader ()
    {
        EscDocent docent = ConnectedDocent ();
        GameServer.Send ("init");
        Frame (docent, "Open Another Controller");
        // Clear console empties the log back to the header, dropping the init line received before
        // it.
        Frame (docent, "Clear console");
        Assert.Equal (kHEADER, GUI.boxes[1]);
    }

    [Fact]
    public void DocentTeamButtonsSendInitToTheGameEngineOnlyAfterInit ()
    {
        EscDocent docent = ConnectedDocent ();
        // Before init, the team buttons are not drawn, so this click is dropped and nothing
        // reaches the server.
        Frame (docent, "Team 1 Init");
        Assert.DoesNotContain ("Team 1 Init", GUI.buttons);
        Assert.Empty (GameServer.received);
        GameServer.Send ("init");
        Frame (docent);
        Frame (docent, "Team 1 Init");
        Frame (docent, "Team 2 Init");
        // Team n sends init with team=n to the game engine, one event per click.
        Assert.Equal (new[] { "gameEngine <- init:team=1", "gameEngine <- init:team=2" }, GameServer.received);
    }

    [Fact]
    public void PlayerShowsOnlyItsTitleAndStreamsUnderTheMachineName ()
    {
        GUIIntermediate player = Start<GUIIntermediate> ();
        // The player draws no buttons and only its title box, yet changes colour with connection,
        // events and presence just as the docent does.
        Assert.Equal (Color.red, Frame (player));
        Assert.Empty (GUI.buttons);
        Assert.Equal (new[] { "*** ESC ***" }, GUI.boxes);
        GameServer.Up (kADDRESS);
        Input.acceleration = new Vector3 (0.5f, 0f, 0f);
        Input.gyro.rotationRate = new Vector3 (0f, 2f, 0f);
        Assert.Equal (Color.yellow, Frame (player));
        // The player never sets a udid, so its values are kept under the machine name.
        Assert.Equal (0.5f, GameServer.state[Environment.MachineName]["x-accel"]);
        Assert.Equal (2f, GameServer.state[Environment.MachineName]["y-gyro"]);
        GameServer.Send ("roundStart");
        Assert.Equal (Color.gray, Frame (player));
        GameServer.Presence (0);
        Assert.Equal (Color.cyan, Frame (player));
    }

    [Fact]
    public void EventNamesMatchByPrefixAndUnknownNamesAreOnlyLogged ()
    {
        EscDocent docent = ConnectedDocent ();
        // "initialize" begins with "init" and is handled as init (green, five buttons). "score"
        // matches no name, so its frame only logs it and the colour stays green.
        GameServer.Send ("initialize");
        GameServer.Send ("score:points=3");
        Assert.Equal (Color.green, Frame (docent));
        Assert.Equal (Color.green, Frame (docent));
        Assert.Equal (5, GUI.buttons.Count);
        Assert.EndsWith ("\nFrom Server: initialize\nFrom Server: score:points=3", GUI.boxes[1]);
    }

    [Fact]
    public void NothingReachesTheServerWhileNotConnected ()
    {
        EscDocent docent = Start<EscDocent> ();
        GameServer.Up ("another-host");
        // The server is up, but not at the docent's address, so the click's event and the motion
        // values from Update are both dropped.
        Frame (docent, "Send open game msg to game launcher");
        Assert.Empty (GameServer.received);
        Assert.Empty (GameServer.state);
    }
}
