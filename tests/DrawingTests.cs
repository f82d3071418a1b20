using System.Text.RegularExpressions;
using Xunit;

// Drawing in the AR scene: strokes, colour menu, cursor, undo, clear and brush, from the player.
public class DrawingTests
{
    // First launch (a longer first wait: a loaded machine starts slowly), to the AR scene, tracking, tutorial skipped.
    static readonly string ToAR = PlayerRun.ToGPS.Replace("wait 1.2\n", "wait 2\n") + "click MoveToARSceneButton\nwait 7\ntracking on\nwait 0.5\nclick TutorialSkipButton\nwait 0.3\n";
    const string Red = "RGBA(1.000, 0.000, 0.000, 1.000)";
    const string Menu = "click ColorMenuButton\nwait 1.5\n";
    const string Stroke = "touch 300 1000\nwait 0.1\ndrag 400 1000\nwait 0.1\ndrag 500 1000\nwait 0.1\ndrag 600 1000\nwait 0.3\n";

    // The screens printed by each show, in order.
    static string[] Shows(string script) => PlayerRun.Run(ToAR + script).Split("== scene ").Skip(1).ToArray();

    static MatchCollection Lines(string screen) => Regex.Matches(screen, @"(\w+)\(Clone\): line (\d+) points color (RGBA\([^)]*\))(.*)");

    [Fact]
    public void ColouredStrokeFollowsTheFingerInFrontOfTheCamera()
    {
        var s = Shows("pose 0 0 1 90\n" + Stroke + "show\nrelease\n" + Menu + "show\nclick ColorRed\nwait 1.5\n"
            + "touch 540 700\ndrag 700 900\nwait 0.1\ndrag 540 1100\nwait 0.1\ndrag 380 900\nwait 0.3\nrelease\nwait 0.2\nshow\n");
        Assert.Contains("Cursor: image cursor", s[0]);
        Assert.Contains("ColorRed: image none color " + Red + " alpha 1.00 button", s[1]);
        Assert.Contains("ColorMenuColor: image color_dot color " + Red, s[2]);
        Assert.DoesNotContain("Cursor: image cursor", s[2]);
        var lines = Lines(s[2]);
        // The straight run moves its end point: a few points only; the turning one keeps more.
        Assert.InRange(int.Parse(lines[0].Groups[2].Value), 2, 5);
        Assert.Equal("RGBA(1.000, 1.000, 1.000, 1.000)", lines[0].Groups[3].Value);
        Assert.True(int.Parse(lines[1].Groups[2].Value) > 5);
        Assert.Equal(Red, lines[1].Groups[3].Value);
        // Facing +x from (0, 0, 1): every point 0.31 m ahead; the first stroke runs to the right (-z).
        Assert.All(lines, l => Assert.DoesNotMatch(@"\((?!0\.31, )", l.Groups[4].Value));
        Assert.Matches(@"^ \(0\.31, 0\.01, 1\.0[3-5]\).* \(0\.31, 0\.01, (0\.9\d|1\.0[0-2])\)$", lines[0].Groups[4].Value);
    }

    [Fact]
    public void OnePointStrokesAreRemoved()
    {
        // Two taps on one spot: neither stays, even as an empty line that undo would take instead.
        var s = Shows(Stroke + "release\ntouch 540 800\nrelease\nwait 0.1\ntouch 540 800\nrelease\nwait 0.2\nshow\nclick UndoButton\nwait 0.2\nshow\n");
        Assert.Single(Lines(s[0]));
        Assert.Empty(Lines(s[1]));
    }

    [Fact]
    public void TouchOutsideTheDrawingZoneDrawsNothing()
    {
        var s = Shows("touch 540 200\ndrag 540 600\nwait 0.1\ndrag 540 900\nrelease\nwait 0.2\nshow\n");
        Assert.Empty(Lines(s[0]));
    }

    [Fact]
    public void NoDrawingWhileTrackingIsLost()
    {
        var s = Shows(Stroke + "tracking off\ndrag 700 1200\nwait 0.3\nshow\ntracking on\ndrag 800 1300\nwait 0.3\nrelease\nwait 0.2\nshow\n"
            + "tracking off\nwait 0.1\n" + Stroke + "release\nwait 0.2\nshow\n");
        // The loss ends the stroke: nothing is added, even when tracking returns under the finger.
        Assert.Contains("PlaneFindPanel: image plane_find_en", s[0]);
        Assert.DoesNotContain("Cursor: image cursor", s[0]);
        Assert.Equal(Lines(s[0])[0].Value, Lines(s[1])[0].Value);
        Assert.DoesNotContain("PlaneFindPanel", s[1]);
        Assert.Single(Lines(s[2]));
        Assert.Contains("PlaneFindPanel: image plane_find_en", s[2]);
    }

    [Fact]
    public void UndoTakesTheLastStrokeAndClearTakesAllButTheColour()
    {
        var s = Shows(Menu + "click ColorBlue\nwait 1.5\n" + Stroke + "release\nclick BrushButton\n" + Stroke
            + "release\nclick UndoButton\nwait 0.2\nshow\n" + Stroke + "release\nclick ClearButton\nwait 0.2\nshow\n"
            + Stroke + "release\nfocus off\nfocus on\nwait 0.2\nshow\n" + Stroke + "release\nwait 0.2\nshow\n");
        Assert.Equal("Stroke", Assert.Single(Lines(s[0])).Groups[1].Value);
        Assert.Empty(Lines(s[1]));
        Assert.Empty(Lines(s[2]));
        var line = Assert.Single(Lines(s[3]));
        Assert.Equal("BrushStroke", line.Groups[1].Value);
        Assert.Equal("RGBA(0.000, 0.000, 1.000, 1.000)", line.Groups[3].Value);
    }

    [Fact]
    public void TapOutsideTheOpenMenuClosesIt()
    {
        var s = Shows(Menu + "touch 100 400\ndrag 150 450\nwait 0.2\nrelease\nwait 0.5\nshow\n"
            + "touch 700 1000\nrelease\nwait 1.5\nshow\n");
        // A touch inside the menu neither closes it nor draws.
        Assert.Contains("ColorWhite: image none alpha 1.00 button", s[0]);
        Assert.Empty(Lines(s[0]));
        Assert.DoesNotContain("ColorWhite", s[1]);
        Assert.Contains("ColorMenuButton: image color_menu button\n", s[1]);
        Assert.Empty(Lines(s[1]));
    }

    [Fact]
    public void CursorSwitchedOffStaysHidden()
    {
        var s = Shows("click CursorButton\n" + Stroke + "show\nrelease\nclick CursorButton\n" + Stroke + "show\n");
        Assert.Contains("CursorButton: image cursor_off", s[0]);
        Assert.DoesNotContain("Cursor: image", s[0]);
        Assert.Single(Lines(s[0]));
        Assert.Contains("Cursor: image cursor", s[1]);
    }
}
