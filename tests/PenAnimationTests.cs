using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

// The pen animation that plays when the landmark first comes into view (first launch in Paris).
public class PenAnimationTests
{
    const string Facing = "gyro -0.1771 -0.6846 -0.6846 -0.1771\n";  // towards the Eiffel Tower
    const string Away = "gyro 0.7071 0 0 0.7071\n";                   // north
    const string InView = PlayerRun.ToGPS + "click TutorialCloseButton\nwait 2.5\n" + Facing;
    // A show every frame from 1.5 s to about 2.8 s: the animation ends at 2 s with the flash.
    static readonly string Frames = "wait 0.5\n" + string.Concat(Enumerable.Repeat("wait 0.03\nshow\n", 40));

    static string[] Screens(string output) => output.Split("== scene ");

    [Fact]
    public void PlaysOncePerEntryIntoViewThenSkipKeepsItOffOnTheNextLaunch()
    {
        string data = PlayerRun.NewDataPath();
        string output = PlayerRun.Run(InView + "wait 1\nshow\n" + Frames + "wait 1.5\nshow\n"
            + Away + "wait 1\n" + Facing + "wait 0.5\nshow\nclick SkipButton\nwait 0.5\nshow\n", data);
        var s = Screens(output);
        // During: pens drawing, the skip panel up, the indicator and the camera buttons away.
        Assert.Matches(@"PenPivot1: line [1-9]\d* points", s[1]);
        Assert.Matches(@"PenPivot2: line [1-9]\d* points", s[1]);
        Assert.Contains("SkipButton:", s[1]);
        Assert.DoesNotContain("IndicatorArrow", s[1]);
        Assert.DoesNotContain("RecordButton", s[1]);
        // The flash starts opaque (white, so no colour is printed) and fades.
        var flash = Regex.Matches(output, @"PenFlash: image \S+(?: color RGBA\(.*, ([\d.]+)\))?\n");
        Assert.InRange(flash.Max(m => m.Groups[1].Success ? double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 1), 0.5, 1);
        // After: the indicator, the popup and the buttons are back.
        Assert.DoesNotContain("PenPivot", s[^3]);
        Assert.DoesNotContain("SkipButton", s[^3]);
        Assert.Contains("LookingPopup: text \"The landmark is in front of you\"", s[^3]);
        Assert.Contains("RecordButton:", s[^3]);
        // Away and back into view: it plays again; skip removes it and saves -1.
        Assert.Contains("PenPivot1: line", s[^2]);
        Assert.DoesNotContain("PenPivot", s[^1]);
        Assert.Contains("LookingPopup", s[^1]);
        Assert.Contains("AnimationActivationAllowed\tint\t-1", File.ReadAllText(Path.Combine(data, "prefs.txt")));

        // The next launch, facing the landmark: no pen animation.
        s = Screens(PlayerRun.Run(Facing + PlayerRun.ToGPS + "wait 1\nshow\n", data));
        Assert.DoesNotContain("PenPivot", s[^1]);
        Assert.Contains("LookingPopup: text \"The landmark is in front of you\"", s[^1]);
    }

    [Fact]
    public void NeverShowStopsItForGood()
    {
        string data = PlayerRun.NewDataPath();
        var s = Screens(PlayerRun.Run(InView + "wait 0.5\nclick NeverShowButton\nwait 3\n"
            + Away + "wait 1\n" + Facing + "wait 0.5\nshow\n", data));
        Assert.DoesNotContain("PenPivot", s[^1]);
        Assert.Contains("LookingPopup: text \"The landmark is in front of you\"", s[^1]);
        Assert.Contains("AnimationActivationAllowed\tint\t-1", File.ReadAllText(Path.Combine(data, "prefs.txt")));
    }
}
