// Stand-in for the phone's cameras and sound (WebCamTexture, WebCamDevice, AudioSource, AudioClip, Microphone), written for this project: no pixels or samples, only their sizes and positions.
using System.Diagnostics;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        internal WebCamDevice(string name, bool isFrontFacing) { this.name = name; this.isFrontFacing = isFrontFacing; }
        public string name { get; }
        public bool isFrontFacing { get; }
    }

    public class WebCamTexture : Texture
    {
        // The phone's rear and front cameras.
        public static WebCamDevice[] devices
        {
            get { return new[] { new WebCamDevice("Camera 0", false), new WebCamDevice("Camera 1", true) }; }
        }

        readonly string deviceName;
        readonly int requestedWidth, requestedHeight;
        bool started;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
        {
            this.deviceName = string.IsNullOrEmpty(deviceName) ? "Camera 0" : deviceName;
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
            name = this.deviceName;
        }

        public bool isPlaying { get; private set; }

        // Unity reports 16 x 16 until the camera has started; then the size asked for.
        public override int width { get { return started ? requestedWidth : 16; } }
        public override int height { get { return started ? requestedHeight : 16; } }

        public bool videoVerticallyMirrored { get { return false; } }

        // How far the picture is turned on an upright phone: 90 for the rear camera, 270 for the front.
        public int videoRotationAngle { get { return deviceName == "Camera 1" ? 270 : 90; } }

        public void Play()
        {
            if (isPlaying) return;
            isPlaying = started = true;
            Engine.Print("phone: camera " + deviceName + " on " + requestedWidth + "x" + requestedHeight);
        }

        public void Stop()
        {
            if (!isPlaying) return;
            isPlaying = false;
            Engine.Print("phone: camera " + deviceName + " off");
        }
    }

    public class AudioClip : Object
    {
        internal AudioClip(string name, int samples, int channels, int frequency)
        {
            this.name = name;
            this.samples = samples;
            this.channels = channels;
            this.frequency = frequency;
        }

        public int samples { get; }
        public int channels { get; }
        public int frequency { get; }
        public float length { get { return (float)samples / frequency; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public int timeSamples;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public static class Microphone
    {
        static AudioClip clip;
        static bool looping;
        static readonly Stopwatch clock = new Stopwatch();

        // Records from the phone's microphone into a clip of lengthSec seconds.
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            clip = new AudioClip("Microphone", lengthSec * frequency, 1, frequency);
            looping = loop;
            clock.Restart();
            Engine.Print("phone: microphone on");
            return clip;
        }

        public static bool IsRecording(string deviceName) { return clip != null; }

        // The sample the microphone writes next, growing with real time; a looping clip wraps around.
        public static int GetPosition(string deviceName)
        {
            if (clip == null) return 0;
            long position = (long)(clock.Elapsed.TotalSeconds * clip.frequency);
            if (looping) return (int)(position % clip.samples);
            if (position < clip.samples) return (int)position;
            End(deviceName);
            return 0;
        }

        public static void End(string deviceName)
        {
            if (clip == null) return;
            clip = null;
            clock.Stop();
            Engine.Print("phone: microphone off");
        }
    }
}
