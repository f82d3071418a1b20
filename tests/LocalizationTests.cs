using System.IO;
using System.Linq;
using Xunit;

public class LocalizationTests
{
    // The GPS scene of a first launch with the phone in LANG COUNTRY, the tutorial panel closed until the indicator shows.
    static string GPS(string locale, string more = "", bool debug = false, string data = null) =>
        PlayerRun.Run(PlayerRun.ToGPS.Replace("locale en US", "locale " + locale) + "show\nclick TutorialCloseButton\nwait 2.5\nshow\n" + more, data, debug);

    static string[] Shows(string output) => output.Split("== scene").Skip(1).ToArray();

    [Fact]
    public void FrenchPhoneStartsInFrench()
    {
        string data = PlayerRun.NewDataPath();
        var s = Shows(GPS("fr FR", "click MoveToARSceneButton\nwait 7\ntracking on\nwait 0.3\nshow\nclick TutorialSkipButton\ntracking off\nwait 0.3\nshow\n", data: data));
        Assert.Contains("TutorialImage: image gps_tutorial_fr", s[0]);
        // The position goes to the lookup with dots whatever the phone's decimal comma.
        Assert.Contains("DistanceText: text \"837m\"", s[1]);
        Assert.Contains("SearchPopup: text \"Trouvez le monument\" size 36", s[1]);
        Assert.Contains("TutorialTitle: image tutorial_title_0_fr", s[2]);
        Assert.Contains("TutorialGuide: image tutorial_guide_0_fr", s[2]);
        Assert.Contains("TutorialSkipButton: image tutorial_skip_fr", s[2]);
        Assert.Contains("PlaneFindPanel: image plane_find_fr", s[3]);
        Assert.Contains("Pref_DefaultLanguage\tstring\tFrench", File.ReadAllText(Path.Combine(data, "prefs.txt")));
    }

    [Fact]
    public void LanguageAloneElseEnglish()
    {
        // German of Austria: no de_AT in the table, so German by the language alone.
        var de = Shows(GPS("de AT"));
        Assert.Contains("TutorialImage: image gps_tutorial_de", de[0]);
        Assert.Contains("SearchPopup: text \"Finde das Wahrzeichen\" size 34", de[1]);
        // Japanese is not in the table at all.
        var ja = Shows(GPS("ja JP"));
        Assert.Contains("TutorialImage: image gps_tutorial_en", ja[0]);
        Assert.Contains("SearchPopup: text \"Find the landmark\" size 40", ja[1]);
    }

    [Fact]
    public void DebugMenuChangesTheLanguage()
    {
        string data = PlayerRun.NewDataPath();
        const string tap = "touch 100 100\nrelease\n";
        const string menu = tap + tap + tap + "wait 0.1\n";
        // Debug mode starts in English whatever the phone says; taps a second apart open nothing. After the
        // restart: a capture, then the AR scene, restarted from the menu too before ARCore tracks.
        string output = GPS("fr FR", tap + tap + "wait 1.5\n" + tap + "wait 1.5\nshow\n" + menu + "show\ngui Spanish\nwait 3.5\nshow\n"
            + "click CaptureButton\nwait 1\nclick MoveToARSceneButton\nwait 7\n" + menu + "gui Spanish\nwait 3\ntracking on\nwait 0.5\nshow\n", true, data);
        var s = Shows(output);
        Assert.Contains("SearchPopup: text \"Find the landmark\" size 40", s[1]);
        Assert.DoesNotContain("gui button", s[2]);
        Assert.Contains("gui button: English", s[3]);
        Assert.Contains("gui button: Spanish", s[3]);
        Assert.Contains("SearchPopup: text \"Busca el monumento\" size 36", s[4]);
        Assert.DoesNotContain("gui button", s[4]);
        // The restarted scenes leave nothing behind: the old camera is released at once, no handler of a
        // destroyed object runs, and the restarted AR scene still opens the tutorial on the first tracking.
        Assert.StartsWith("phone: camera Camera 0 on 864x1536\nphone: camera Camera 0 off\nphone: camera Camera 0 on",
            string.Join("\n", output.Split('\n').Where(l => l.StartsWith("phone: camera"))));
        Assert.DoesNotContain("Error", output);
        Assert.Contains("TutorialTitle: image tutorial_title_0_fr", s[5]);
    }
}
