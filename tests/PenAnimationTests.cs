using Xunit;

// The pen animation that plays when the landmark first comes into view (first launch in Paris).
public class PenAnimationTests
{
    const string Facing = "gyro -0.1771 -0.6846 -0.6846 -0.1771\n";  // towards the Eiffel Tower
    const string Away = "gyro 0.7071 0 0 0.7071\n";                   // north
    const string InView = PlayerRun.ToGPS + "click TutorialCloseButton\nwait 2.5\n" + Facing;

    static string[] Screens(string output) => output.Split("== scene ");

    [Fact]
    public void PlaysOncePerEntryIntoViewThenSkipKeepsItOffOnTheNextLaunch()
    {
        string data = PlayerRun.NewDataPath();
        var s = Screens(PlayerRun.Run(InView + "wait 1\nshow\nwait 3\nshow\n"
            + Away + "wait 1\n" + Facing + "wait 0.5\nshow\nclick SkipButton\nwait 0.5\nshow\n", data));
        // During: pens drawing, the skip panel up, the indicator and the camera buttons away.
        Assert.Matches(@"PenPivot1: line [1-9]\d* points", s[1]);
        Assert.Matches(@"PenPivot2: line [1-9]\d* points", s[1]);
        Assert.Contains("SkipButton:", s[1]);
        Assert.DoesNotContain("IndicatorArrow", s[1]);
        Assert.DoesNotContain("RecordButton", s[1]);
        // After: the indicator, the popup and the buttons are back.
        Assert.DoesNotContain("PenPivot", s[2]);
        Assert.DoesNotContain("SkipButton", s[2]);
        Assert.Contains("LookingPopup: text \"The landmark is in front of you\"", s[2]);
        Assert.Contains("RecordButton:", s[2]);
        // Away and back into view: it plays again; skip removes it and saves -1.
        Assert.Contains("PenPivot1: line", s[3]);
        Assert.DoesNotContain("PenPivot", s[4]);
        Assert.Contains("LookingPopup", s[4]);
        Assert.Contains("AnimationActivationAllowed\tint\t-1", File.ReadAllText(Path.Combine(data, "prefs.txt")));

        // The next launch, facing the landmark: no pen animation.
        s = Screens(PlayerRun.Run(Facing + PlayerRun.ToGPS + "wait 1\nshow\n", data));
        Assert.DoesNotContain("PenPivot", s[^1]);
        Assert.Contains("LookingPopup: text \"The landmark is in front of you\"", s[^1]);
    }

    [Fact]
    public void NeverShowStopsItForThisRun()
    {
        string data = PlayerRun.NewDataPath();
        var s = Screens(PlayerRun.Run(InView + "wait 0.5\nclick NeverShowButton\nwait 3\n"
            + Away + "wait 1\n" + Facing + "wait 0.5\nshow\n", data));
        Assert.DoesNotContain("PenPivot", s[^1]);
        Assert.Contains("LookingPopup: text \"The landmark is in front of you\"", s[^1]);
        Assert.Contains("AnimationActivationAllowed\tint\t0", File.ReadAllText(Path.Combine(data, "prefs.txt")));
    }
}
