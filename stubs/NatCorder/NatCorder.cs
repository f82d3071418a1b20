// Stand-in for the NatCorder video recording API (NatCorderU.Core), written for this project: no encoder, the clip is a text header.
using System;
using System.IO;
using UnityEngine;

namespace NatCorderU.Core
{
    public class Configuration
    {
        public readonly int width;
        public readonly int height;
        public readonly int framerate;
        public readonly int bitrate;

        public Configuration(int width, int height, int framerate = 30, int bitrate = (int)(960 * 540 * 11.4f))
        {
            this.width = width;
            this.height = height;
            this.framerate = framerate;
            this.bitrate = bitrate;
        }
    }

    /// <summary>
    /// A source of audio samples for a recording.
    /// </summary>
    public interface IAudioSource
    {
    }

    public static class NatCorder
    {
        public static bool IsRecording
        {
            get { return Replay.IsRecording; }
        }
    }

    /// <summary>
    /// Records what a camera sees. While recording it counts the frames run; StopRecording writes the
    /// clip in a temporary folder and calls the callback with its path on the main thread.
    /// </summary>
    public static class Replay
    {
        private static Configuration configuration;
        private static Action<string> videoCallback;
        private static AudioSource audioSource;
        private static bool hasAudio;
        private static int frames;

        public static bool IsRecording { get; private set; }

        public static void StartRecording(Camera camera, Configuration config, Action<string> videoCallback, IAudioSource audioSource = null)
        {
            Start(config, videoCallback, null, audioSource != null);
        }

        public static void StartRecording(Camera camera, Configuration config, Action<string> videoCallback, AudioSource audioSource, bool sendToDevice = false)
        {
            Start(config, videoCallback, audioSource, false);
        }

        public static void StopRecording()
        {
            if (!IsRecording)
            {
                Debug.LogError("NatCorder: StopRecording called while not recording");
                return;
            }
            IsRecording = false;
            Engine.FrameEnded -= CountFrame;

            string folder = Path.Combine(Path.GetTempPath(), "natcorder");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "recording_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff") + ".mp4");
            File.WriteAllText(path,
                "NatCorder stand-in clip (no encoder)\n" +
                "width " + configuration.width + "\n" +
                "height " + configuration.height + "\n" +
                "framerate " + configuration.framerate + "\n" +
                "frames " + frames + "\n" +
                "audio " + (hasAudio ? "yes" : "no") + "\n");

            Action<string> callback = videoCallback;
            videoCallback = null;
            audioSource = null;
            if (callback != null) Engine.Post(() => callback(path));
        }

        // Audio comes from an IAudioSource, or from an AudioSource while it plays.
        private static void Start(Configuration config, Action<string> callback, AudioSource source, bool audio)
        {
            if (IsRecording)
            {
                Debug.LogError("NatCorder: StartRecording called while already recording");
                return;
            }
            configuration = config;
            videoCallback = callback;
            audioSource = source;
            hasAudio = audio;
            frames = 0;
            IsRecording = true;
            Engine.FrameEnded += CountFrame;
        }

        private static void CountFrame()
        {
            frames++;
            if (audioSource != null && audioSource.isPlaying) hasAudio = true;
        }
    }
}
