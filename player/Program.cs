// The start: a console program that does the Unity player's part. It builds the scenes Splash, GPS and
// ARDrawing from src/'s classes, runs the frames at 30 a second and takes the user's input as commands
// read from standard input, one a line.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using GoogleARCore;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// nextFrame is measured in this stopwatch's elapsed seconds and starts at 0, so the first
    /// frame never sleeps.
    /// </summary>
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double nextFrame;
    /// <summary>
    /// Start sets this once and it is never cleared; Setup reads it to decide whether a setup line
    /// also runs a frame.
    /// </summary>
    static bool started;

    static int Main(string[] args)
    {
        // Until Start switches to the phone's locale, anything parsed or formatted without an
        // explicit culture uses the invariant one.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.debug = args.Contains("--debug");
        // This only names the scene builders; the first scene is requested in Start, after the
        // setup lines have been read.
        Scenes.Register();

        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word begins with # run nothing, not even a frame.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            // A missing argument raises IndexOutOfRangeException, a bad number FormatException and
            // an unknown key name ArgumentException; these are reported and reading goes on, while
            // any other exception ends the program.
            try
            {
                if (!Command(words, line.Trim())) Console.WriteLine("unknown command: " + line.Trim());
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("bad command: " + line.Trim() + " (" + e.Message + ")");
            }
            // This is checked after every command, so "quit", or a quit request raised during a
            // wait, stops reading input and exits with 0.
            if (Engine.QuitRequested) return 0;
        }
        // At end of input the app gets a quit and one last frame, as the "quit" command does;
        // Frame starts the app first if nothing had.
        Application.Quit();
        Frame();
        return 0;
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    /// <summary>
    /// Only the exact lowercase words "on" and "allow" are true; "ON" or "yes" is false.
    /// </summary>
    static bool On(string s) { return s == "on" || s == "allow"; }

    static bool Command(string[] w, string line)
    {
        // The trimmed line begins with the first word, so this keeps names that contain spaces:
        // "click   Start Button" gives "Start Button".
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            // Start builds the culture from these fields, so "locale fr FR" gives fr-FR, but only
            // if it comes before the app starts; later it only changes the Phone fields.
            case "locale": Phone.language = w[1]; Phone.country = w[2]; return Setup();
            case "network": Phone.network = On(w[1]); return Setup();
            case "location": Phone.locationSwitch = On(w[1]); return Setup();
            case "gps": Phone.latitude = double.Parse(w[1], CultureInfo.InvariantCulture); Phone.longitude = double.Parse(w[2], CultureInfo.InvariantCulture); return Setup();
            case "gyro": Phone.attitude = new Quaternion(F(w[1]), F(w[2]), F(w[3]), F(w[4])); return Setup();
            case "wait":
                Start();
                // The end time is fixed before the loop, so "wait 2" runs about 60 paced frames,
                // and "wait 0" still runs one because of the do loop.
                double until = clock.Elapsed.TotalSeconds + double.Parse(w[1], CultureInfo.InvariantCulture);
                do Frame(); while (clock.Elapsed.TotalSeconds < until && !Engine.QuitRequested);
                return true;
            case "pose":
                // The pose is position x y z plus one angle in degrees about the vertical axis; it
                // stays set, and Frame reapplies it after every later frame.
                Scenes.pose = (new Vector3(F(w[1]), F(w[2]), F(w[3])), Quaternion.Euler(0, F(w[4]), 0));
                Scenes.ApplyPose();
                return Frame();
            case "tracking": Session.Status = On(w[1]) ? SessionStatus.Tracking : SessionStatus.LostTracking; return Frame();
            case "permission":
                if (!AndroidPermissionsManager.IsDialogOpen) Console.WriteLine("no permission dialog on screen");
                else AndroidPermissionsManager.Answer(On(w[1]));
                return Frame();
            case "touch": Phone.Touch(new Vector2(F(w[1]), F(w[2]))); return Frame();
            case "drag": Phone.Drag(new Vector2(F(w[1]), F(w[2]))); return Frame();
            case "release": Phone.Release(); return Frame();
            // The key name is matched ignoring case, so "escape" finds KeyCode.Escape; an unknown
            // name throws ArgumentException, which is reported as a bad command.
            case "key": Phone.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); return Frame();
            case "click": Click(rest); return Frame();
            case "gui": GUILayout.Tap(rest); return Frame();
            case "focus": Start(); Engine.Focus(On(w[1])); return Frame();
            case "show": Start(); Show(); return true;
            case "quit": Application.Quit(); return Frame();
        }
        return false;
    }

    // Lines before the start set up the phone; after it they run a frame like any other command.
    static bool Setup() { return started ? Frame() : true; }

    static void Start()
    {
        // Only the first call changes the culture and loads Splash, whatever commands came before
        // it.
        if (started) return;
        started = true;
        // The app runs in the culture of the phone's locale, as on the phone.
        CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo(Phone.language + "-" + Phone.country);
        Engine.Start("Splash");
    }

    static bool Frame()
    {
        Start();
        // It sleeps only while the next frame is still ahead: with 2.000 due and the clock at
        // 1.990, it sleeps 0.010 s.
        double wait = nextFrame - clock.Elapsed.TotalSeconds;
        if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        // Counting from the later of the due time and now keeps a late frame from causing catch-up
        // frames: at 2.500 with 2.000 due, the next frame is due near 2.533.
        nextFrame = Math.Max(nextFrame, clock.Elapsed.TotalSeconds) + 1.0 / 30.0;
        Engine.Frame();
        // This runs after the engine frame, so a pose set by "pose" holds even if a script moved
        // the camera during that frame.
        Scenes.ApplyPose();
        return true;
    }

    // A tap reaches only an active, enabled button.
    static void Click(string name)
    {
        Start();
        // It takes the first active object with an enabled button, in LiveObjects order, so a
        // hidden copy with the same name doesn't block a visible one.
        var button = Engine.LiveObjects().Where(g => g.name == name && g.activeInHierarchy)
            .Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && b.enabled);
        if (button == null)
        {
            Console.WriteLine("no button " + name + " on screen");
            return;
        }
        Console.WriteLine("tap " + name);
        // For buttons made by Scenes.Btn, the call is dropped when the button's target object has
        // been destroyed.
        button.onClick.Invoke();
    }

    // Prints what a person sees: the scene, every active object that shows something, and the OnGUI labels.
    static void Show()
    {
        Console.WriteLine("== scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " ==");
        foreach (var go in Engine.LiveObjects())
        {
            if (!go.activeInHierarchy) continue;
            var parts = new StringBuilder();
            foreach (var c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text t when t.enabled: parts.Append(" text \"" + t.text + "\" size " + t.fontSize); break;
                    case Image i when i.enabled:
                        parts.Append(" image " + (i.sprite ? i.sprite.name : "none"));
                        if (i.color != Color.white) parts.Append(" color " + i.color);
                        break;
                    case RawImage r when r.enabled:
                        parts.Append(" raw " + (r.texture ? r.texture.name : "none"));
                        if (go.GetComponent<AspectRatioFitter>() is AspectRatioFitter fit) parts.Append(" aspect " + fit.aspectRatio.ToString("0.00", CultureInfo.InvariantCulture));
                        if (r.rectTransform.localScale.y < 0) parts.Append(" flipped");
                        if (r.rectTransform.localEulerAngles != Vector3.zero) parts.Append(" rotation " + r.rectTransform.eulerAngles.z.ToString("0", CultureInfo.InvariantCulture));
                        break;
                    case SpriteRenderer s when s.enabled: parts.Append(" sprite " + (s.sprite ? s.sprite.name : "none") + " at " + s.transform.position + " scale " + s.transform.localScale); break;
                    case LineRenderer l:
                        parts.Append(" line " + l.positionCount + " points color " + l.material?.color);
                        for (int i = 0; i < l.positionCount; i++) parts.Append(i == 0 ? " " : " ").Append(l.GetPosition(i));
                        break;
                    case CanvasGroup g: parts.Append(" alpha " + g.alpha.ToString("0.00", CultureInfo.InvariantCulture)); break;
                    case Canvas cv: parts.Append(cv.enabled ? " canvas" : " canvas hidden"); break;
                    case Button b: parts.Append(b.enabled ? " button" : " button disabled"); break;
                    case Camera cam when cam == Camera.main: parts.Append(" camera at " + cam.transform.position + " facing " + cam.transform.eulerAngles); break;
                }
            }
            if (go.GetComponent<RectTransform>() is RectTransform rt && go.GetComponent<Image>() is Image img && img.enabled && rt.localEulerAngles != Vector3.zero)
                parts.Append(" rotation " + rt.eulerAngles.z.ToString("0", CultureInfo.InvariantCulture));
            // For example, an enabled image with scale (0.5, 1, 1) adds "scale x 0.50".
            if (go.GetComponent<Image>() is Image bar && bar.enabled && go.transform.localScale != Vector3.one)
                parts.Append(" scale x " + go.transform.localScale.x.ToString("0.00", CultureInfo.InvariantCulture));
            if (parts.Length > 0) Console.WriteLine(go.name + ":" + parts);
        }
        foreach (var s in GUILayout.Shown) Console.WriteLine("gui " + s);
    }
}
