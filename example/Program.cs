// Plays the engine's part for one controller: `docent` starts EscDocent, `player` GUIIntermediate.
// Each line read from standard input is applied, then one frame runs (Update, then OnGUI) and what it
// shows is printed: background colour, buttons, box texts, URL opened, what the server received and holds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class Program
{
    static void Main (string[] args)
    {
        // The first argument picks the controller: exactly "docent" gives EscDocent and anything
        // else gives GUIIntermediate. Running with no argument throws before any frame runs.
        MonoBehaviour controller = args[0] == "docent" ? new EscDocent () : new GUIIntermediate ();
        // Awake and then Start run once, before any input is read. This is the order the engine
        // uses and the order the tests' Start helper uses.
        controller.SendMessage ("Awake");
        controller.SendMessage ("Start");
        string line;
        while ((line = Console.ReadLine ()) != null)
        {
            string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
            // A blank line leaves words empty, so command is null and matches no branch. One frame
            // still runs and is printed.
            string command = words.FirstOrDefault ();
            string rest = string.Join (" ", words.Skip (1));
            // The count is taken before the command is applied, so the loop below prints only the
            // events that reached the server during this line and its frame.
            int seen = GameServer.received.Count;
            // This is cleared each line, so "opened:" shows only for a URL opened in this frame.
            Application.openedURL = null;
            if (command == "up")
                GameServer.Up (rest);
            else if (command == "down")
                GameServer.Down ();
            else if (command == "motion")
            {
                // Six numbers are needed: acceleration x y z, then rotation rate x y z. For
                // example, "motion 0.1 -0.2 0.98 1.5 0 -0.5" sets both vectors. Fewer numbers
                // throw, and the rotation reads zero until the controller enables the gyroscope.
                float[] readings = words.Skip (1).Select (float.Parse).ToArray ();
                Input.acceleration = new Vector3 (readings[0], readings[1], readings[2]);
                Input.gyro.rotationRate = new Vector3 (readings[3], readings[4], readings[5]);
            }
            else if (command == "click")
                GUI.click = rest;
            else if (command == "event")
                GameServer.Send (rest);
            else if (command == "presence")
                GameServer.Presence (int.Parse (rest));

            // Update then OnGUI is one frame. A label set by "click" is taken by the button drawn
            // with that label in this OnGUI pass, or dropped after it.
            controller.SendMessage ("Update");
            controller.SendMessage ("OnGUI");
            // The colour prints with three decimals per channel; red, for instance, shows as
            // RGBA(1.000, 0.000, 0.000, 1.000).
            Console.WriteLine ("background: " + controller.camera.backgroundColor);
            foreach (string label in GUI.buttons)
                Console.WriteLine ("[" + label + "]");
            foreach (string text in GUI.boxes)
                Console.WriteLine (text);
            if (Application.openedURL != null)
                Console.WriteLine ("opened: " + Application.openedURL);
            foreach (string evt in GameServer.received.Skip (seen))
                Console.WriteLine ("server received: " + evt);
            // All state held is printed every frame, not just the values that changed.
            foreach (KeyValuePair<string, Dictionary<string, float>> udid in GameServer.state)
                Console.WriteLine ("server holds for " + udid.Key + ": " + string.Join (" ", udid.Value.Select (value => value.Key + "=" + value.Value)));
            Console.WriteLine ();
        }
    }
}
