/*
 * Play tests on the shared test level that check where the player walks and how the floors, the
 * tower and the camera turn. Each test resets the engine and builds the level through
 * TestLevel.Load, optionally adjusting it in a callback before the first step. The test then
 * drives it with taps, drags, flicks or raw mouse input. Objects are found again by tag or name
 * after setup, and sound is checked through the event names and RTPC values AkSoundEngine records.
 */
using System.Linq;
using UnityEngine;
using TouchScript.Behaviors;
using TouchScript.Gestures.Simple;
using Xunit;

/// <summary>Tap to move and floor rotation, driven by input through the level.</summary>
public class PlayingTests
{
    /// <summary>
    /// Looked up by tag on every use, so it always refers to the player in the current scene.
    /// </summary>
    static GameObject Player { get { return GameObject.FindGameObjectWithTag("Player"); } }

    /// <summary>
    /// The extra callback runs while the level is built, before the first step, so components added
    /// there take part from the start.
    /// </summary>
    static void Load(System.Action extra = null)
    {
        Engine.Reset();
        TestLevel.Load(extra);
        Engine.Step();
    }

    static bool Posted(string name) { return AkSoundEngine.PostedEvents.Any(e => e.name == name); }

    /// <summary>
    /// Floors turn by dragging only in tests that add a pan gesture to them.
    /// </summary>
    static void PannableFloors()
    {
        foreach (string name in new[] { "Floor0", "Floor1" })
            GameObject.Find(name).AddComponent<SimplePanGesture>();
    }

    [Fact]
    public void TapOnOwnFloorWalksThereWithMarkerClickAndLine()
    {
        Load(() =>
        {
            var block = new GameObject("Block", typeof(BoxCollider));
            block.layer = LayerMask.NameToLayer("ModuleBlock");
            block.transform.position = new Vector3(1.5f, 0.75f, -3.5f);
        });
        // The line's single point is expected at the module block's position raised by 0.5 (y 0.75
        // becomes 1.25).
        TestLevel.Tap(new Vector3(3, 0.1f, -4));
        LineRenderer line = Player.GetComponent<LineRenderer>();
        Assert.True(line.enabled);
        Assert.Equal(1, line.positionCount);
        Assert.Equal(new Vector3(1.5f, 1.25f, -3.5f), line.GetPosition(0));
        Assert.True(Posted("Play_ScreenClick"));

        Engine.RunFor(4);
        Vector3 p = Player.transform.position;
        Assert.Equal(3f, p.x, 1);
        Assert.Equal(-4f, p.z, 1);
        Transform marker = GameObject.FindGameObjectWithTag("DestinationMarker").transform;
        Assert.Equal(3f, marker.position.x, 1);
        Assert.True(marker.GetComponent<Animator>().GetBool("playMarker"));
        Assert.False(line.enabled);
        // After arrival, the path line is hidden and its colour alpha has faded below zero.
        Assert.True(line.material.color.a < 0);
    }

    [Fact]
    public void TapOnHallwayWalksToItsCentre()
    {
        Load(() =>
        {
            var hallway = new GameObject("hallway_section", typeof(BoxCollider));
            hallway.layer = LayerMask.NameToLayer("Floor");
            hallway.transform.SetParent(GameObject.Find("Floor0").transform);
            hallway.transform.position = new Vector3(-2, 0.2f, -4);
        });
        // A tap near a hallway section walks to the section's centre (-2, -4), not to the tapped
        // point.
        TestLevel.Tap(new Vector3(-2.3f, 0.7f, -4.2f));
        Engine.RunFor(3);
        Assert.Equal(-2f, Player.transform.position.x, 1);
        Assert.Equal(-4f, Player.transform.position.z, 1);
    }

    [Fact]
    public void OtherFloorsHoldsAndDragsDoNotWalk()
    {
        Load();
        Vector3 start = Player.transform.position;
        // A tap on the upper floor, a drag on the player's floor and a half-second hold are each
        // expected to leave the player in place with no click sound.
        TestLevel.Tap(new Vector3(0, 2.6f, -3));
        TestLevel.Drag(new Vector3(3, 0.1f, -4), new Vector2(40, 0), 20);
        Input.SetMousePosition(TestLevel.OnScreen(new Vector3(3, 0.1f, -4)));
        Input.SetMouseButton(0, true);
        Engine.RunFor(0.5f);
        Input.SetMouseButton(0, false);
        Engine.RunFor(2);

        Assert.Equal(start, Player.transform.position);
        Assert.False(Posted("Play_ScreenClick"));
    }

    [Fact]
    public void TapAfterASmallFloorNudgeWalks()
    {
        Load(PannableFloors);
        Input.SetMousePosition(TestLevel.OnScreen(new Vector3(0, 2.6f, -3)));
        Input.SetMouseButton(0, true);
        Engine.Step();
        // A 12-pixel nudge on a pannable floor must not block the tap that follows.
        Input.SetMousePosition(Input.mousePosition + new Vector3(12, 0, 0));
        Engine.Step();
        Input.SetMouseButton(0, false);
        Engine.RunFor(1);

        TestLevel.Tap(new Vector3(3, 0.1f, -4));
        Engine.RunFor(3);
        Assert.Equal(3f, Player.transform.position.x, 1);
    }

    [Fact]
    public void FlickTurnsFloorNinetyDegrees()
    {
        Load();
        Transform upper = GameObject.Find("Floor1").transform;
        // A flick turns the floor a quarter turn, to a local yaw of 270.
        TestLevel.Flick(upper.position + new Vector3(0, 0.1f, -3), 120);
        Engine.RunFor(2);

        Assert.Equal(270f, upper.localEulerAngles.y, 0);
    }

    [Fact]
    public void PanTurnsFloorWithDragSnapsAndTellsSubscribers()
    {
        Load(PannableFloors);
        Transform lower = GameObject.Find("Floor0").transform;
        var started = false;
        Input.SetMousePosition(TestLevel.OnScreen(new Vector3(0, 0.1f, -4.5f)));
        Input.SetMouseButton(0, true);
        Engine.Step();
        for (int i = 1; i <= 30; i++)
        {
            Input.SetMousePosition(Input.mousePosition + new Vector3(10, 0, 0));
            Engine.Step();
            // The flag records whether, at any step during the drag, the agent was disabled and
            // the FloorRotating animator flag was set.
            started |= !Player.GetComponent<NavMeshAgent>().enabled && Player.GetComponentInChildren<Animator>().GetBool("FloorRotating");
        }
        Assert.True(started);
        Assert.True(Quaternion.Angle(lower.localRotation, Quaternion.identity) > 45);
        Assert.True(Posted("Play_Rotation"));
        Assert.True(AkSoundEngine.RTPCValues.ContainsKey("Update_Rotation"));

        Input.SetMouseButton(0, false);
        Engine.RunFor(2);
        // On release the floor snaps to 270, and walking, the animator flag and the rotation
        // sounds are restored.
        Assert.Equal(270f, lower.localEulerAngles.y, 0);
        Assert.True(Player.GetComponent<NavMeshAgent>().enabled);
        Assert.False(Player.GetComponentInChildren<Animator>().GetBool("FloorRotating"));
        Assert.True(Posted("Stop_Rotation") && Posted("Play_KlickRotation"));
    }

    [Fact]
    public void PanInATurnedTowerSnapsToTheFloorsOwnGrid()
    {
        Load(() =>
        {
            PannableFloors();
            var tower = new GameObject("Tower").transform;
            GameObject.Find("Floor0").transform.SetParent(tower);
            GameObject.Find("Floor1").transform.SetParent(tower);
            tower.rotation = Quaternion.Euler(0, 40, 0);
        });
        Transform upper = GameObject.Find("Floor1").transform;
        // The tower is turned 40 degrees. A short drag of 12% of the screen width is expected to
        // snap back to the floor's own zero, not to a world-aligned angle.
        TestLevel.Drag(new Vector3(0, 2.6f, -3), new Vector2(-Screen.width * 0.12f, 0), 12);
        Engine.RunFor(2);

        Assert.Equal(0f, Quaternion.Angle(upper.localRotation, Quaternion.identity), 0);
    }

    [Fact]
    public void LockedFloorTurnsFifteenDegreesAScreenAndPlayerFloorCanBeKept()
    {
        Load(() =>
        {
            PannableFloors();
            GameObject.Find("Floor1").GetComponent<FloorController>().floorLocked = true;
            GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>().lockPlayerFloor = true;
        });
        Transform upper = GameObject.Find("Floor1").transform, lower = GameObject.Find("Floor0").transform;
        // With lockPlayerFloor set, a 300-pixel drag leaves the player's floor unturned.
        TestLevel.Drag(lower.position + new Vector3(0, 0.1f, -4.5f), new Vector2(300, 0), 30);
        Input.SetMousePosition(TestLevel.OnScreen(upper.position + new Vector3(0, 0.1f, -3)));
        Input.SetMouseButton(0, true);
        Engine.Step();
        for (int i = 1; i <= 40; i++)
        {
            // A full screen width is dragged in 40 steps. The locked floor is expected to turn
            // exactly 15 degrees.
            Input.SetMousePosition(Input.mousePosition + new Vector3(Screen.width / 40f, 0, 0));
            Engine.Step();
        }
        Engine.RunFor(1);

        Assert.Equal(0f, Quaternion.Angle(lower.localRotation, Quaternion.identity), 1);
        Assert.Equal(15f, Quaternion.Angle(upper.localRotation, Quaternion.identity), 0);
        Input.SetMouseButton(0, false);
        Engine.Step();
    }

    [Fact]
    public void RotateTowerTurnsEveryFloorAndRoundFloorSixty()
    {
        Load(() => GameObject.Find("Floor1").name = "RoundFloor");
        // One tower turn moves an ordinary floor 90 degrees and the round floor 60, with the agent
        // disabled until it finishes.
        GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>().RotateTower(true);
        Engine.Step();
        Assert.False(Player.GetComponent<NavMeshAgent>().enabled);
        Engine.RunFor(3);

        Assert.Equal(90f, GameObject.Find("Floor0").transform.localEulerAngles.y, 0);
        Assert.Equal(60f, GameObject.Find("RoundFloor").transform.localEulerAngles.y, 0);
        Assert.True(Player.GetComponent<NavMeshAgent>().enabled);
    }

    [Fact]
    public void TowerTurnedAgainQuicklyEndsOnItsGrid()
    {
        Load(() => GameObject.Find("Floor1").name = "RoundFloor");
        FloorManager fm = GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>();
        // Sixty calls, one per step, end after two turns (180 and 120). Calls made while a turn is
        // running do not each add a step, and the end lands on the grid.
        for (int i = 0; i < 60; i++) { fm.RotateTower(true); Engine.Step(); }
        Engine.RunFor(3);

        Assert.Equal(180f, GameObject.Find("Floor0").transform.localEulerAngles.y, 2);
        Assert.Equal(120f, GameObject.Find("RoundFloor").transform.localEulerAngles.y, 2);
    }

    [Fact]
    public void PanOnBaseTurnsCameraAroundTower()
    {
        Load(() =>
        {
            var bottom = new GameObject("Base", typeof(BoxCollider), typeof(SimplePanGesture), typeof(TouchScript.Gestures.FlickGesture), typeof(FloorBasePanController));
            bottom.transform.position = new Vector3(0, -1, 0);
            bottom.GetComponent<BoxCollider>().size = new Vector3(14, 1, 14);
        });
        Transform container = GameObject.FindGameObjectWithTag("CameraContainer").transform;
        // A 200-pixel drag on the base is expected to turn the camera container about a quarter
        // turn and play the start and stop camera sounds.
        TestLevel.Drag(new Vector3(0, -1, -7), new Vector2(200, 0), 30);
        Engine.RunFor(1);

        Assert.InRange(Quaternion.Angle(container.rotation, Quaternion.identity), 80f, 90f);
        Assert.True(Posted("Play_Camera_Rotation") && Posted("Stop_Camera_Rotation"));

        // A flick on the base (its pan gesture off) turns the camera a further quarter.
        GameObject.Find("Base").GetComponent<SimplePanGesture>().enabled = false;
        // The rotation is taken before the flick, so only the flick's own turn is measured.
        Quaternion before = container.rotation;
        TestLevel.Flick(new Vector3(0, -1, -7), 120);
        Engine.RunFor(1);
        Assert.InRange(Quaternion.Angle(container.rotation, before), 85f, 100f);
    }
}
