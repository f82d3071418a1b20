/*
 * Reaches the GPS scene by the splash's start button, then checks the members button's store link
 * and that Space logs the lookup's country code, or its request error.
 */
using Xunit;

// The members link and JsonParser's lookup, in the GPS scene reached by the splash's start button.
public class LinkAndLookupTests
{
    const string ToGPSByStart = "locale en US\nnetwork on\nlocation on\ngps 48.8650 2.3000\nwait 0.3\nclick StartButton\nwait 3\nclick TutorialCloseButton\n";

    [Fact]
    public void MembersButtonAsksThePhoneToOpenTheStoreLink()
    {
        string output = PlayerRun.Run(ToGPSByStart + "click MembersButton\n");
        Assert.Contains("phone: open URL market://details?id=com.quavilor.android.voc", output);
    }

    [Fact]
    public void SpaceLogsTheCountryCodeOrTheRequestError()
    {
        string found = PlayerRun.Run(ToGPSByStart + "key Space\nwait 1\n");
        Assert.Contains("\nFR\n", found.Replace("\r", ""));

        // WEB_HOST at loopback port 1 makes the lookup fail to connect, so the error replaces the
        // code.
        string failed = PlayerRun.Run(ToGPSByStart + "key Space\nwait 1\n", webHost: "http://127.0.0.1:1");
        Assert.Contains("Cannot connect to destination host", failed);
        Assert.DoesNotContain("\nFR\n", failed.Replace("\r", ""));
    }
}
