using Xunit;

public class StartTests
{
    [Fact]
    public void FirstLaunchReachesTheGPSSceneWithTheDistanceToTheNearestLandmark()
    {
        string output = PlayerRun.Run(PlayerRun.ToGPS + "click TutorialCloseButton\nwait 2.5\nshow\n");
        Assert.Contains("== scene GPS ==", output);
        Assert.Contains("DistanceText: text \"837m\"", output);
    }
}
