using UnityEngine;
using Xunit;

// The rules the GPS jobs rest on, called on src/'s GPSManager directly.
public class GPSRuleTests
{
    static readonly GPSManager gps = new GameObject("GPSManager").AddComponent<GPSManager>();

    [Fact]
    public void DistanceAndHeadingBetweenTwoLandmarks()
    {
        // Eiffel Tower to Arc de Triomphe: 0.0154° north and 0.0005° east, about 1.71 km due north.
        double d = gps.Distance(48.8584, 2.2945, 48.8738, 2.2950);
        Assert.InRange(d, 1705, 1720);
        double heading = gps.CalculateHeading(48.8584, 2.2945, 48.8738, 2.2950);
        Assert.InRange(heading, 1.0, 1.5);
        // The way back points south; due west has no north-south part.
        Assert.InRange(gps.CalculateHeading(48.8738, 2.2950, 48.8584, 2.2945), 181.0, 181.5);
        Assert.Equal(270.0, gps.CalculateHeading(0, 1, 0, 0), 6);
    }
}
