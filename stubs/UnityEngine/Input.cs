// Stand-in for the phone's input (UnityEngine.Input: touch, mouse, keys, gyro, compass, location), written for this project: the player sets it through Phone from its commands.
using System;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public class Gyroscope
    {
        public bool enabled;
        public Quaternion attitude { get { return Phone.attitude; } }
    }

    public class Compass
    {
        public bool enabled;
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude;
        public float longitude;
        public double timestamp;
    }

    public class LocationService
    {
        bool started;
        float readyAt;
        LocationInfo last;

        public bool isEnabledByUser { get { return Phone.locationSwitch; } }

        // Initializing for a second after Start, then Running; Failed while the switch is off.
        public LocationServiceStatus status
        {
            get
            {
                if (!started) return LocationServiceStatus.Stopped;
                if (!Phone.locationSwitch) return LocationServiceStatus.Failed;
                return Engine.time >= readyAt ? LocationServiceStatus.Running : LocationServiceStatus.Initializing;
            }
        }

        // The last fix, kept while the service is not running.
        public LocationInfo lastData
        {
            get
            {
                if (status == LocationServiceStatus.Running)
                {
                    last.latitude = (float)Phone.latitude;
                    last.longitude = (float)Phone.longitude;
                    last.timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
                }
                return last;
            }
        }

        public void Start(float desiredAccuracyInMeters = 10f, float updateDistanceInMeters = 10f)
        {
            if (started) return;
            started = true;
            readyAt = Engine.time + 1f;
        }

        public void Stop() { started = false; }
    }

    public static class Input
    {
        static readonly Gyroscope gyroscope = new Gyroscope();
        static readonly Compass compassSensor = new Compass();
        static readonly LocationService locationService = new LocationService();

        public static Gyroscope gyro { get { return gyroscope; } }
        public static Compass compass { get { return compassSensor; } }
        public static LocationService location { get { return locationService; } }

        // Unity simulates the mouse from the first touch.
        public static Vector3 mousePosition { get { return Phone.fingerPosition; } }
        public static bool GetMouseButton(int button) { return button == 0 && Phone.fingerDown; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Phone.pressed; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Phone.released; }

        // The touch is still counted in the frame it ends, with phase Ended.
        public static int touchCount { get { return Phone.fingerDown || Phone.released ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount) throw new ArgumentException("Index out of bounds.");
            var t = new Touch { fingerId = 0, position = Phone.fingerPosition, phase = TouchPhase.Stationary };
            if (Phone.released) t.phase = TouchPhase.Ended;
            else if (Phone.pressed) t.phase = TouchPhase.Began;
            else if (Phone.moved) t.phase = TouchPhase.Moved;
            return t;
        }

        // A pressed key is held for one frame.
        public static bool GetKey(KeyCode key) { return Phone.keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Phone.keys.Contains(key); }
    }
}
