using System.Linq;
using Xunit;

public class TutorialTests
{
    // A first launch, the debug jump to the AR scene, then ARCore tracks: the AR tutorial opens.
    const string ToAR = PlayerRun.ToGPS + "click MoveToARSceneButton\nwait 7\ntracking on\nwait 0.5\n";
    const string Draw = "touch 540 1000\nwait 0.3\ndrag 700 1200\nwait 0.2\nrelease\nwait 0.2\nshow\n"; // held about 0.6 s

    static string[] Shows(string output) => output.Split("== scene").Skip(1).ToArray();

    [Fact]
    public void ARTutorialRunsFromFirstStepToLast()
    {
        var s = Shows(PlayerRun.Run(ToAR + "show\n" + Draw + "wait 3\nshow\n" + Draw.Replace("0.2\nrelease", "0.6\nrelease")
            + "pose 0 0 2.5 0\nwait 0.3\nshow\n" + Draw.Replace("0.2\nrelease", "0.6\nrelease")
            + "pose 0 0 5 0\nwait 0.3\nshow\npose 0 0 5 120\nwait 0.3\nshow\n"
            + "click TutorialButton\nwait 0.2\nshow\nclick TutorialSkipButton\nwait 0.2\nshow\n"
            + "tracking off\nwait 0.3\ntracking on\nwait 0.5\nshow\nclick TutorialButton\nwait 0.2\nfocus off\nfocus on\nwait 0.2\nshow\n"));
        Assert.Equal(12, s.Length);
        // Look ahead (drawing blocked), circle, walk, heart, walk, turn: each step in order.
        int[] steps = { 0, 0, 1, 2, 3, 4, 5 };
        for (int i = 0; i < steps.Length; i++) Assert.Contains($"TutorialTitle: image tutorial_title_{steps[i]}_en", s[i]);
        Assert.Contains("TutorialGuide: image tutorial_guide_3_en", s[4]);
        Assert.Contains("TutorialSkipButton: image tutorial_skip_en", s[0]);
        foreach (var hidden in new[] { "ColorMenuButton", "CaptureButton", "RecordButton", "TutorialButton", "MembersButton", "PlaneFindPanel" })
            Assert.DoesNotContain(hidden, s[0]);
        Assert.DoesNotContain("Stroke(Clone)", s[2]);
        Assert.Contains("Stroke(Clone)", s[3]);
        // After the last step, after skip, on tracking again (no reopening) and after regaining focus the UI comes back.
        foreach (int i in new[] { 7, 9, 10, 11 })
        {
            Assert.DoesNotContain("TutorialTitle", s[i]);
            foreach (var shown in new[] { "ColorMenuButton", "CaptureButton", "RecordButton", "TutorialButton", "MembersButton" })
                Assert.Contains(shown, s[i]);
        }
        Assert.Contains("tutorial_title_0_en", s[8]);
    }

    [Fact]
    public void CircleNeedsHalfASecondAndHeartSevenTenths()
    {
        var s = Shows(PlayerRun.Run(ToAR + "wait 3\n" + Draw + "pose 0 0 2.5 0\nwait 0.3\n" + Draw
            + "touch 540 1000\nwait 0.2\nrelease\nwait 0.2\nshow\n"));
        Assert.Contains("tutorial_title_2_en", s[0]);
        Assert.Contains("tutorial_title_3_en", s[1]);
        // The hold time adds up over presses until a release passes.
        Assert.Contains("tutorial_title_4_en", s[2]);
    }

    [Fact]
    public void GPSTutorialPanelOnFirstLaunchClosesAndReopens()
    {
        string data = PlayerRun.NewDataPath();
        var s = Shows(PlayerRun.Run(PlayerRun.ToGPS + "show\nclick TutorialCloseButton\nwait 2.5\nshow\nclick TutorialButton\nwait 0.3\nshow\n", data));
        string[] ui = { "IndicatorArrow", "SearchPopup", "RecordButton", "TutorialButton", "MembersButton" };
        foreach (int i in new[] { 0, 2 })
        {
            Assert.Contains("TutorialImage: image gps_tutorial_en", s[i]);
            foreach (var hidden in ui) Assert.DoesNotContain(hidden, s[i]);
        }
        Assert.DoesNotContain("TutorialImage", s[1]);
        foreach (var shown in ui) Assert.Contains(shown, s[1]);
        // A second launch shows no panel.
        var second = Shows(PlayerRun.Run(PlayerRun.ToGPS + "show\n", data));
        Assert.DoesNotContain("TutorialImage", second[0]);
    }
}
