/*
 * Runs the player through scripts that start in the GPS scene with the tutorial closed, then
 * checks the printed screens, the log and the files saved. Splitting the output on "== scene "
 * puts everything before the first show at index 0. Index i then holds the i-th screen plus
 * whatever was logged until the next show.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

// Capture, gallery and recording from the GPS scene's record panel.
public class CaptureRecordTests
{
    const string Panel = PlayerRun.ToGPS + "click TutorialCloseButton\nwait 1\n";

    /// <summary>
    /// Returns the first capture group; when nothing matches, the test fails with the whole output
    /// as its message.
    /// </summary>
    static string Saved(string output, string pattern)
    {
        var m = Regex.Match(output, pattern);
        Assert.True(m.Success, output);
        return m.Groups[1].Value;
    }

    [Fact]
    public void CaptureHidesTheGUISavesThePngAndShowsTheGallery()
    {
        // The first show falls 0.1 s after the press, inside the flash, and the second 0.9 s
        // after, once the gallery button is there to click.
        string output = PlayerRun.Run(Panel + "click CaptureButton\nwait 0.1\nshow\nwait 0.8\nshow\nclick GalleryButton\nwait 0.2\n");
        string[] shows = output.Split("== scene ");
        // During the flash: GUI at alpha 0, the logo shown, the indicator hidden.
        Assert.Contains("GPSCanvas: alpha 0.00", shows[1]);
        Assert.Contains("Logo: image promotion_logo", shows[1]);
        Assert.DoesNotContain("IndicatorArrow", shows[1]);
        Assert.Contains("GPSCanvas: alpha 1.00", shows[2]);
        Assert.DoesNotContain("Logo:", shows[2]);
        Assert.Contains("IndicatorArrow", shows[2]);
        Assert.Contains("GalleryButton: image", shows[2]);
        Assert.Contains("phone: start activity android.intent.action.VIEW content://media/internal/images/media", output);

        string path = Saved(output, @"Screenshot finished saving to (/storage/emulated/0/DCIM/Quavilor/Showcase_\S+\.png)");
        byte[] png = File.ReadAllBytes(path);
        File.Delete(path);
        // A PNG opens with its fixed signature, and its IHDR chunk holds width and height as
        // big-endian 32-bit numbers at bytes 16 and 20.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[..4]);
        Assert.Equal(1080, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
        Assert.Equal(1920, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
    }

    [Fact]
    public void RecordingRunsToTheLimitWithTheSeekBarAndSavesTheClip()
    {
        string output = PlayerRun.Run(Panel + "click RecordButton\nwait 2.5\nshow\nwait 2.1\nshow\nwait 1\nshow\n");
        string[] shows = output.Split("== scene ");
        Assert.Contains("RecordButton: image stop", shows[1]);
        Assert.Contains("RecordMaxTimeText: text \"05:00\"", shows[1]);
        Assert.DoesNotContain("CaptureButton", shows[1]);
        Assert.DoesNotContain("TutorialButton", shows[1]);
        Assert.Contains("phone: microphone on", output);
        // The bar is the elapsed share of the 5 s limit.
        double bar = double.Parse(Saved(shows[1], @"SeekBarFill: image seekbar scale x ([\d.]+)"), CultureInfo.InvariantCulture);
        // At 2.5 s into the 5 s limit the share is 0.5; the range allows 0.1 either way for frame
        // timing.
        Assert.InRange(bar, 0.4, 0.6);
        Assert.Matches("RecordTimeText: text \"02:[0-9]{2}\"", shows[1]);
        // Still recording at 4.6 s, stopped by 5.6 s.
        Assert.DoesNotContain("StopRecording", shows[1]);
        // (.|\n)* spans lines, so the stop icon must still show with StopRecording logged after
        // it, before the next show.
        Assert.Matches("RecordButton: image stop(.|\n)*StopRecording", shows[2]);
        Assert.Contains("RecordButton: image record", shows[3]);
        Assert.Contains("CaptureButton", shows[3]);
        Assert.DoesNotContain("SeekBarFill", shows[3]);

        string path = Saved(output, @"lastSaveVideoPath : (/storage/emulated/0/DCIM/Camera/Quavilor/Showcase_\S+\.mp4)");
        Assert.Contains("phone: broadcast android.intent.action.MEDIA_SCANNER_SCAN_FILE file://" + path, output);
        string clip = File.ReadAllText(path);
        File.Delete(path);
        // The clip is read as text; over 60 frames at 30 a second means more than 2 s of video
        // were recorded.
        Assert.Contains("width 1080\nheight 1920\nframerate 30\n", clip);
        Assert.Contains("audio yes", clip);
        Assert.True(int.Parse(Saved(clip, @"frames (\d+)")) > 60, clip);
    }

    [Fact]
    public void ASecondPressDuringTheFlashCancelsTheCaptureAndBringsTheGUIBack()
    {
        // The second press lands 0.1 s in, and the show comes 0.9 s after the first press, when an
        // uncancelled capture would already show the gallery button.
        string output = PlayerRun.Run(Panel + "click CaptureButton\nwait 0.1\nclick CaptureButton\nwait 0.8\nshow\n");
        Assert.DoesNotContain("Screenshot finished saving", output);
        string show = output.Split("== scene ")[1];
        Assert.Contains("GPSCanvas: alpha 1.00", show);
        Assert.DoesNotContain("Logo:", show);
        Assert.Contains("IndicatorArrow", show);
        Assert.DoesNotContain("GalleryButton", show);
    }

    [Fact]
    public void ASecondPressStopsEarlyAndPressesInTheSecondAfterAreIgnored()
    {
        string output = PlayerRun.Run(Panel + "click RecordButton\nwait 1.5\nclick RecordButton\nwait 0.3\nclick RecordButton\nwait 0.3\nshow\nwait 0.8\nclick RecordButton\nwait 0.3\nshow\n");
        string[] shows = output.Split("== scene ");
        string path = Saved(output, @"lastSaveVideoPath : (\S+\.mp4)");
        File.Delete(path);
        // One start before the stop, none from the press 0.3 s after it, one from the press 1.4 s after.
        Assert.Single(Regex.Matches(shows[0], "StartRecording\n"));
        // shows[1] also holds what was logged after the first show, so the start from the press
        // 1.4 s after the stop appears there.
        Assert.Contains("RecordButton: image record", shows[1]);
        Assert.Contains("StartRecording", shows[1]);
        Assert.Contains("RecordButton: image stop", shows[2]);
    }
}
