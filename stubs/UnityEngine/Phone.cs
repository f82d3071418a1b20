// Stand-in for the phone itself (its switches, position fix, locale, finger, keys and gyro), written for this project: the player sets it from its commands and Input, AndroidJavaObject and UnityWebRequest read it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Phone
    {
        public static bool network = true;
        public static bool locationSwitch = true;
        public static double latitude;
        public static double longitude;
        public static string language = "en";
        public static string country = "US";
        // Upright, facing north.
        public static Quaternion attitude = new Quaternion(0.70710678f, 0f, 0f, 0.70710678f);

        // The finger: down or not, where, and what changed since the last frame.
        public static bool fingerDown;
        public static Vector2 fingerPosition;
        internal static bool pressed, released, moved;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        static Phone()
        {
            // Edges hold for one frame: the one after the command that made them.
            Engine.FrameEnded += () =>
            {
                pressed = released = moved = false;
                keys.Clear();
            };
        }

        public static void Touch(Vector2 pos)
        {
            fingerDown = true;
            pressed = true;
            fingerPosition = pos;
        }

        public static void Drag(Vector2 pos)
        {
            if (!fingerDown) { Touch(pos); return; }
            moved = true;
            fingerPosition = pos;
        }

        public static void Release()
        {
            if (!fingerDown) return;
            fingerDown = false;
            released = true;
        }

        public static void PressKey(KeyCode key)
        {
            keys.Add(key);
        }
    }
}
