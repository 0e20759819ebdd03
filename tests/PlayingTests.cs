using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 12 and 13: tap to move and floor rotation, driven by input through the level.</summary>
public class PlayingTests
{
    public PlayingTests()
    {
        Engine.Reset();
        TestLevel.Load();
        Engine.Step();
    }

    static GameObject Player { get { return GameObject.FindGameObjectWithTag("Player"); } }

    [Fact]
    public void TapOnOwnFloorWalksThereWithMarkerAndClick()
    {
        TestLevel.Tap(new Vector3(3, 0.1f, -4));
        Engine.RunFor(3);

        Vector3 p = Player.transform.position;
        Assert.Equal(3f, p.x, 1);
        Assert.Equal(-4f, p.z, 1);
        Assert.Contains(AkSoundEngine.PostedEvents, e => e.name == "Play_ScreenClick");
        Transform marker = GameObject.FindGameObjectWithTag("DestinationMarker").transform;
        Assert.Equal(3f, marker.position.x, 1);
        Assert.True(marker.GetComponent<Animator>().GetBool("playMarker"));
    }

    [Fact]
    public void TapOnAnotherFloorIsIgnored()
    {
        Vector3 start = Player.transform.position;
        TestLevel.Tap(new Vector3(0, 2.6f, -3));
        Engine.RunFor(2);

        Assert.Equal(start, Player.transform.position);
        Assert.DoesNotContain(AkSoundEngine.PostedEvents, e => e.name == "Play_ScreenClick");
    }

    [Fact]
    public void FlickTurnsFloorNinetyDegrees()
    {
        Transform upper = GameObject.Find("Floor1").transform;
        TestLevel.Flick(upper.position + new Vector3(0, 0.1f, -3), 120);
        Engine.RunFor(2);

        Assert.Equal(270f, upper.localEulerAngles.y, 0);
    }
}
