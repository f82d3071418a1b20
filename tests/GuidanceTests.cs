using System.Text.RegularExpressions;
using Xunit;

// The GPS scene's guidance: country, nearest landmark, distance, arrow and popups, from the player.
public class GuidanceTests
{
    // Upright phone facing a heading (design.md's formula).
    const string Face209 = "gyro -0.1771 -0.6846 -0.6846 -0.1771\n";
    const string Close = "click TutorialCloseButton\nwait 0.5\n";
    // The pen animation (if it plays) is skipped so that the looking popup can show.
    const string Skip = "wait 1\nclick SkipButton\nwait 1\n";

    static string[] Shows(string output) => output.Split("== scene ");

    // A first launch into the GPS scene, with a margin for a busy machine.
    static string Go(string fix = "48.8650 2.3000", string gyro = "") => PlayerRun.ToGPS.Replace("gps 48.8650 2.3000\n", "gps " + fix + "\n" + gyro) + "wait 3\n";

    [Fact]
    public void GuidesTowardTheNearestLandmarkWithCameraDistanceArrowAndPopups()
    {
        string[] s = Shows(PlayerRun.Run(Go() + "show\n" + Close + "show\n" + Face209 + Skip + "show\n"));
        Assert.Contains("TutorialImage", s[1]);
        Assert.DoesNotContain("DistanceText", s[1]);
        Assert.Contains("WebcamBackground: raw Camera 0 aspect 0.56 rotation 270", s[2]);
        Assert.Contains("DistanceText: text \"837m\"", s[2]);
        Assert.Contains("IndicatorArrow: image indicator_arrow rotation 151\n", s[2]);
        Assert.Contains("SearchPopup", s[2]);
        Assert.DoesNotContain("LookingPopup", s[2]);
        Assert.Contains("Main Camera: camera at (0.00, 0.00, 0.00) facing (0.00, 209.0", s[3]);
        Assert.Contains("LookingPopup: text \"The landmark is in front of you\"", s[3]);
        Assert.Contains("IndicatorArrow: image indicator_arrow\n", s[3]);
        Assert.DoesNotContain("SearchPopup", s[3]);
    }

    [Fact]
    public void PicksTheNearerOfTwoAndShowsMetresThenWholeKilometres()
    {
        // Near the Arc de Triomphe (422 m; Eiffel Tower 1.3 km), facing south; then 1.8 km east of it.
        string[] s = Shows(PlayerRun.Run(Go("48.8700 2.2950", "gyro 0 -0.7071 -0.7071 0\n") + Close + "show\ngps 48.8738 2.3200\nwait 0.5\nshow\n"));
        Assert.Contains("DistanceText: text \"422m\"", s[1]);
        Assert.Contains("IndicatorArrow: image indicator_arrow rotation 180\n", s[1]);
        Assert.Contains("DistanceText: text \"1km\"", s[2]);
        Assert.Contains("IndicatorArrow: image indicator_arrow rotation 270\n", s[2]);
    }

    [Fact]
    public void InViewWithinSixtyDegreesOnEitherSide()
    {
        // The landmark at 209°: facing 159° and 255° it is in view, facing 139° and 275° not.
        string[] s = Shows(PlayerRun.Run(Go() + Close
            + "gyro 0.1289 -0.6953 -0.6953 0.1289\n" + Skip + "show\n"
            + "gyro 0.2476 -0.6623 -0.6623 0.2476\nwait 0.5\nshow\n"
            + "gyro -0.4305 -0.5610 -0.5610 -0.4305\nwait 0.5\nshow\n"
            + "gyro -0.5213 -0.4777 -0.4777 -0.5213\nwait 0.5\nshow\n"));
        Assert.Contains("LookingPopup", s[1]);
        Assert.Contains("IndicatorArrow: image indicator_arrow rotation 290\n", s[2]);
        Assert.Contains("SearchPopup", s[2]);
        Assert.Contains("LookingPopup", s[3]);
        Assert.Contains("IndicatorArrow: image indicator_arrow rotation 66\n", s[4]);
        Assert.Contains("SearchPopup", s[4]);
    }

    [Fact]
    public void NoCountryClosesTheGuidanceAndAnotherCountryStopsIt()
    {
        string sea = PlayerRun.Run(Go("45 -30") + "show\n");
        Assert.Contains("OnGPSTargetCloseEvent!", sea);
        Assert.DoesNotContain("GPS Target Selected", sea);
        Assert.Contains("== scene ARDrawing ==", sea);

        string italy = PlayerRun.Run("locale en US\nnetwork on\nlocation on\ngps 41.9 12.5\n" + PlayerRun.AllowAll + "wait 4\nshow\n");
        // Italy has no landmark: one lookup, then tracking stops.
        Assert.Single(Regex.Matches(italy, "GetCountry start"));
        Assert.DoesNotContain("GPS Target Selected", italy);
        Assert.DoesNotContain("OnGPSTargetCloseEvent", italy);
    }

    [Fact]
    public void LocationSwitchedOffWhileStartingWaitsForTheFix()
    {
        // Off while the location service starts: it waits for the switch, not guiding from a position of 0, 0.
        string[] s = Shows(PlayerRun.Run(Go().Replace("wait 6\n", "wait 0.3\nlocation off\nwait 2\nlocation on\nwait 6\n") + Close + "show\n"));
        Assert.Contains("DistanceText: text \"837m\"", s[^1]);
    }

    [Fact]
    public void LocationPopupShowsOnceWhileTheSwitchIsOff()
    {
        string[] s = Shows(PlayerRun.Run(Go() + Close + "show\nlocation off\nwait 1\nshow\nclick ConfirmButton\nwait 0.5\nshow\nlocation on\nclick ConfirmButton\nwait 0.5\nshow\n"));
        Assert.DoesNotContain("PopupTitle", s[1]);
        Assert.Single(Regex.Matches(s[2], "PopupTitle: text \"Turn on location services\""));
        Assert.Single(Regex.Matches(s[3], "PopupPanel"));
        Assert.DoesNotContain("PopupPanel", s[4]);
    }
}
