using System.Text.RegularExpressions;
using Xunit;

// Within 30 m of the landmark: the close event, then the fade into the AR scene.
public class ArrivalTests
{
    static string[] Screens(string output) => output.Split("== scene ");

    [Fact]
    public void WalkingToTheLandmarkFadesIntoARDrawing()
    {
        string data = PlayerRun.NewDataPath();
        string output = PlayerRun.Run(PlayerRun.ToGPS + "click TutorialCloseButton\nwait 2.5\n"
            + "gps 48.8586 2.2946\nwait 0.5\nshow\nwait 4\nshow\nwait 5.5\nshow\n", data);
        var s = Screens(output);
        // At once: the camera stops, the indicator goes, the AR plane panel shows; no fade yet.
        Assert.Contains("phone: camera Camera 0 off", output);
        Assert.StartsWith("GPS ==", s[1]);
        Assert.Contains("ARPlanePanel: image ar_plane_find", s[1]);
        Assert.DoesNotContain("IndicatorArrow", s[1]);
        Assert.DoesNotContain("Popup:", s[1]);
        Assert.Contains("FadeCanvas: alpha 0.00 canvas hidden", s[1]);
        // After flashDuration: fading to black.
        Assert.StartsWith("GPS ==", s[2]);
        Assert.Matches(@"FadeCanvas: alpha 0\.[1-9]\d canvas image", s[2]);
        // Then the AR scene, faded back in, the fade canvas hidden.
        Assert.StartsWith("ARDrawing ==", s[3]);
        Assert.Contains("canvas hidden", Regex.Match(s[3], "FadeCanvas:.*").Value);
        Assert.Single(Regex.Matches(output, "OnGPSTargetCloseEvent!"));
        Assert.Contains("WasClosed\tint\t1", File.ReadAllText(Path.Combine(data, "prefs.txt")));
    }

    [Fact]
    public void DebugShortcutsFromAfarRaiseTheCloseEventOnce()
    {
        string output = PlayerRun.Run(PlayerRun.ToGPS + "click TutorialCloseButton\nwait 0.5\n"
            + "click Set30mInButton\nwait 0.3\nclick Set30mInButton\nclick TestButton\nwait 9.5\nshow\n");
        Assert.Single(Regex.Matches(output, "OnGPSTargetCloseEvent!"));
        var last = Screens(output)[^1];
        Assert.StartsWith("ARDrawing ==", last);
        Assert.Contains("canvas hidden", Regex.Match(last, "FadeCanvas:.*").Value);
    }
}
