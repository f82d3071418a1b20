// Stand-in for the app's place on the phone (UnityEngine.Application, Screen, SleepTimeout, PlayerPrefs, Resources, TextAsset), written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16
    }

    public static class Application
    {
        /// <summary>
        /// Always Android in this stub, whatever the host runs on, while Unity reports the platform
        /// the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        // The app's own folder: the setting PERSISTENT_DATA_PATH, or a folder in the temp dir.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "ar-drawing-app");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // Ends the player after this frame; the behaviours get OnApplicationQuit.
        public static void Quit() { Engine.RequestQuit(); }

        /// <summary>
        /// Only prints the URL in this stub, unlike Unity, which hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Engine.Print("phone: open URL " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are a fixed 1080 by 1920 in this stub, where Unity reports the current
        /// size of the real screen in pixels.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // Kept in prefs.txt in persistentDataPath, one "key<TAB>type<TAB>value" line each; read on first
    // use, written on Save, DeleteAll and when the process ends, as Unity writes them on quit.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static bool dirty;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        string key = Unescape(parts[0]), value = Unescape(parts[2]);
                        if (parts[1] == "int") prefs[key] = int.Parse(value, CultureInfo.InvariantCulture);
                        else prefs[key] = value;
                    }
                }
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (dirty) Save(); };
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { Prefs[key] = value; dirty = true; }

        public static string GetString(string key, string defaultValue = "")
        {
            return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value) { Prefs[key] = value ?? ""; dirty = true; }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        public static void Save()
        {
            var text = new StringBuilder();
            foreach (var p in Prefs)
            {
                string type = p.Value is int ? "int" : "string";
                string value = p.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : (string)p.Value;
                text.Append(Escape(p.Key)).Append('\t').Append(type).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(FilePath, text.ToString());
            dirty = false;
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] extensions = { ".txt", ".xml", ".json", ".bytes" };

        // A text asset from the folder Resources beside the running binary; null when there is none.
        public static Object Load(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            // Only text files with these four extensions are found, and each comes back as a
            // TextAsset, while Unity's Resources.Load returns assets of any kind.
            foreach (string ext in extensions)
            {
                string file = Path.Combine(folder, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }
}
