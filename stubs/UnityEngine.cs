// A plain stand-in for the Unity engine, not the engine: only the members that the controllers in src/
// use, and what example/ and tests/ need to play the engine's part (SendMessage, sensor readings that
// they set, a gyroscope that reads zero until enabled, a click by a button's label, a record of what each
// GUI pass drew and the URL last opened).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour
    {
        public Camera camera = new Camera ();

        /// <summary>
        /// Calls this behaviour's own method of that name, private or not, as the engine does. An OnGUI
        /// pass starts a new record of what is drawn, and a click not taken in it is dropped.
        /// </summary>
        public void SendMessage (string methodName)
        {
            bool guiPass = methodName == "OnGUI";
            if (guiPass)
            {
                GUI.buttons.Clear ();
                GUI.boxes.Clear ();
            }
            GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, null);
            if (guiPass)
                GUI.click = null;
        }
    }

    public class Camera
    {
        public Color backgroundColor;
    }

    public class GUISkin
    {
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3 (float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Rect
    {
        public Rect (float x, float y, float width, float height)
        {
        }
    }

    public struct Color
    {
        public static readonly Color red = new Color (1f, 0f, 0f);
        public static readonly Color yellow = new Color (1f, 0.92156863f, 0.015686275f);
        public static readonly Color cyan = new Color (0f, 1f, 1f);
        public static readonly Color magenta = new Color (1f, 0f, 1f);
        public static readonly Color green = new Color (0f, 1f, 0f);
        public static readonly Color blue = new Color (0f, 0f, 1f);
        public static readonly Color gray = new Color (0.5f, 0.5f, 0.5f);
        public float r, g, b, a;

        public Color (float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        public override string ToString ()
        {
            return string.Format ("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static string openedURL;

        public static void OpenURL (string url)
        {
            openedURL = url;
        }
    }

    // As on a device, the rotation rate reads zero until the gyroscope is enabled.
    public class Gyroscope
    {
        public bool enabled;
        Vector3 reading;

        public Vector3 rotationRate
        {
            get { return enabled ? reading : new Vector3 (); }
            set { reading = value; }
        }
    }

    public static class Input
    {
        public static Vector3 acceleration;
        public static readonly Gyroscope gyro = new Gyroscope ();
    }

    public static class GUI
    {
        public static GUISkin skin;
        // The label of the button clicked for the next OnGUI pass.
        public static string click;
        public static readonly List<string> buttons = new List<string> ();
        public static readonly List<string> boxes = new List<string> ();

        public static bool Button (Rect position, string text)
        {
            buttons.Add (text);
            if (text != click)
                return false;
            click = null;
            return true;
        }

        public static void Box (Rect position, string text)
        {
            boxes.Add (text);
        }
    }

    public static class Debug
    {
        public static void Log (object message)
        {
            Console.WriteLine (message);
        }
    }
}
