/*
 * Runs scripted launches of the player and checks its printed log and screen dumps: what appears,
 * in which order, and what stays absent. A data folder passed to two runs stands for one phone, so
 * the second run sees what the first left behind.
 */
using System.Text.RegularExpressions;
using Xunit;

// Start-up: permissions, the network and location checks with their popups, the splash, the second launch.
public class StartupTests
{
    const string Phone = "locale en US\nnetwork on\nlocation on\ngps 48.8650 2.3000\n";
    // The four dialogs allowed, with wide margins for a busy machine; then into the GPS scene.
    const string Allow = "wait 1.8\npermission allow\nwait 0.3\npermission allow\nwait 0.3\npermission allow\nwait 0.3\npermission allow\n";
    const string ToGPS = Phone + Allow + "wait 7\n";

    /// <summary>
    /// Passes when each line is found after the end of the previous match, so the lines may have
    /// anything between them but must come in the given order; an empty list passes.
    /// </summary>
    static void InOrder(string output, params string[] lines)
    {
        int at = 0;
        foreach (string line in lines)
        {
            int i = output.IndexOf(line, at);
            Assert.True(i >= 0, "missing in order: " + line);
            at = i + line.Length;
        }
    }

    [Fact]
    public void FirstLaunchAsksEachPermissionThenChecksAndOpensTheGPSScene()
    {
        string output = PlayerRun.Run(ToGPS + "show\nclick TutorialCloseButton\nwait 2.5\nshow\n");
        InOrder(output, "Request android.permission.CAMERA", "Request android.permission.ACCESS_FINE_LOCATION",
            "Request android.permission.RECORD_AUDIO", "Request android.permission.WRITE_EXTERNAL_STORAGE",
            "PermissionCheck is end", "StartLocation", "GPS Target Selected", "Load Async", "== scene GPS ==",
            "DistanceText: text \"837m\"");
        // No popup title means neither the network nor the location check failed.
        Assert.DoesNotContain("PopupTitle", output);
    }

    [Fact]
    public void DenialQuitsAndAnAllowedPermissionIsNotAskedAgain()
    {
        string data = PlayerRun.NewDataPath();
        // The camera is allowed and the location denied; the player stops there without asking for
        // audio or loading a scene.
        string first = PlayerRun.Run(Phone + "wait 1.8\npermission allow\nwait 0.3\npermission deny\nwait 0.5\nshow\n", data);
        Assert.Contains("ACCESS_FINE_LOCATION reqeust denied", first);
        Assert.DoesNotContain("RECORD_AUDIO", first);
        Assert.DoesNotContain("== scene", first);

        // The phone remembers the camera; the next launch starts at the location.
        string second = PlayerRun.Run(Phone + "wait 2\n", data);
        Assert.DoesNotContain("Request android.permission.CAMERA", second);
        Assert.Contains("permission dialog android.permission.ACCESS_FINE_LOCATION", second);
    }

    [Fact]
    public void FailingChecksShowTheirPopupAndTheRefreshChecksAgain()
    {
        string script = "locale en US\nnetwork off\nlocation off\ngps 48.8650 2.3000\n" + Allow + "wait 0.5\nshow\n"
            + "click RefreshButton\nshow\nclick RefreshButton\nwait 0.6\nshow\n"   // hidden at once, back while still off
            + "network on\nclick RefreshButton\nwait 0.6\nshow\n"
            + "location on\nclick RefreshButton\nwait 0.6\nshow\n";
        // Splitting on the marker gives one text before the first show and one per show, five
        // here, so six parts.
        string[] shows = PlayerRun.Run(script).Split("== scene");
        Assert.Equal(6, shows.Length);
        Assert.Contains("PopupTitle: text \"Connect to network\"", shows[1]);
        Assert.DoesNotContain("PopupPanel", shows[2]);
        Assert.Contains("no button RefreshButton on screen", shows[2]);
        Assert.Contains("PopupTitle: text \"Connect to network\"", shows[3]);
        Assert.Contains("PopupTitle: text \"Turn on device Location\"", shows[4]);
        // Each part holds one screen dump and the log that follows it, so StartLocation in the
        // fifth part means the location check passed only after location was turned on.
        Assert.DoesNotContain("StartLocation", string.Join("", shows[..4]));
        Assert.Contains("StartLocation", shows[4]);
        Assert.DoesNotContain("PopupPanel", shows[5]);
    }

    [Fact]
    public void SecondLaunchGoesStraightToARDrawingFadingInAndBackQuits()
    {
        string data = PlayerRun.NewDataPath();
        // The first run, on the same data folder, closes the tutorial and jumps to the AR scene
        // before quitting.
        PlayerRun.Run(ToGPS + "click TutorialCloseButton\nclick MoveToARSceneButton\nwait 0.3\n", data);

        string output = PlayerRun.Run(Phone + "wait 2.6\nshow\nwait 5\nshow\nkey Escape\nshow\n", data);
        Assert.Contains("wasClosed? 1", output);
        Assert.DoesNotContain("Request android", output);
        Assert.DoesNotContain("Scene Load: GPS", output);
        Assert.Equal(2, Regex.Matches(output, "== scene ARDrawing ==").Count);
        Assert.Matches(@"FadeCanvas: alpha [\d.]+ canvas hidden", output.Substring(output.LastIndexOf("== scene")));
        var fade = Regex.Match(output, @"FadeCanvas: alpha ([\d.]+) canvas image");
        Assert.True(fade.Success, "the fade canvas is not showing");
        // A fade caught midway, neither clear nor opaque, proves the scene was fading in at the
        // first dump.
        Assert.InRange(double.Parse(fade.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 0.05, 0.95);
    }
}
