/*
 * Connects to the Esc game server through the shared ClientConnection singleton, sends
 * accelerometer and gyroscope readings as client state variables each frame, and follows server
 * phase events and game-engine presence, shown through the camera background colour. Unlike the
 * docent panel, it keeps the device's existing udid instead of setting one, and its OnGUI draws
 * only a title box. Awake must run before Update, because it sets the server address before
 * fetching the singleton.
 */
using UnityEngine;
using Esc;

public class GUIIntermediate: MonoBehaviour
{
	ClientConnection conn;
	public GUISkin mySkin;
	private string udid;
	private const string kGAME_READY = "init";
	private const string kGAME_START = "gameStart";
	private const string kGAME_END = "gameEnd";
	private const string kROUND_START = "roundStart";
	private const string kROUND_END = "roundEnd";
	private string customServerAddress = "esc-game-server.local";
	private string escEventString = string.Empty;
	private bool showInitButtons = false;
	private bool clientConnected = false;
	private bool gameEngineConnected = false;
	private Vector3 accelerometerVar;
	private Vector3 gyroscopeVar;
	
	void Awake()
	{
        Application.targetFrameRate = 60;
		camera.backgroundColor = Color.red;
		ClientConnection.SetServerAddress (customServerAddress);
		conn = ClientConnection.Instance;
		// No udid is set here, so this reads whatever identifier the connection already holds.
		udid = conn.Udid();

		escEventString += customServerAddress + "\n" + udid;
		conn.OnHandlePresence += new ClientConnection.PresenceEventAction (HandlePresenceEvent);
	}
	
	// Use this for initialization
	void Start ()
	{
		Input.gyro.enabled = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// When not initialized, the colour is forced back to red on each frame and clientConnected
		// is cleared, so the yellow transition happens again on reconnect.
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

		GUI.Box(new Rect(100,50,500,50), "*** ESC ***");
    }
	
	void HandlePresenceEvent(int pEvent) {
		// Codes other than connected (0) and disconnected (5) fall through both branches with no
		// effect.
		GameEngineStatus presEvent = (GameEngineStatus) pEvent;
		
		if (presEvent == GameEngineStatus.connected) {
			// The flag stops repeated connected notices from logging or recolouring more than
			// once. The disconnected branch mirrors this.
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
	
	void HandleNewMessage(EscEvent evt)
	{
		escEventString += "\nFrom Server: " + evt;
		
		// Matches by prefix in the order init, gameStart, gameEnd, roundStart, roundEnd. A name
		// that matches none is only appended to the log.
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

	private enum GameEngineStatus : int
	{
		connected = 0,
		disconnected = 5,
	}
}
