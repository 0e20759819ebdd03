/*
 * Builds scenes in code, drives them through the Engine test harness, and checks what the level
 * editor, floor teleport pads, walk-in triggers and ambient scripts leave behind. Each test resets
 * the engine and builds or loads a scene from a lambda. It then advances frames with Step or
 * RunFor, sends input through TestLevel taps and drags, and reads transforms, animator flags,
 * PlayerPrefs and posted sound events. The static Kit helpers, imported with using static, find
 * the tagged player and the floors by name, so the names and tags given here must match those
 * lookups.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Kit;

/// <summary>
/// Player and Floor search the live scene on every call instead of caching, so after a scene reload
/// they return the reloaded objects.
/// </summary>
static class Kit
{
    public static Transform Player { get { return GameObject.FindGameObjectWithTag("Player").transform; } }

    /// <summary>
    /// Parents with worldPositionStays false, so the new object sits at its parent's origin and any
    /// later localPosition is measured from the parent.
    /// </summary>
    public static GameObject Child(Transform parent, string name, params System.Type[] types)
    {
        var go = new GameObject(name, types);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Floors are looked up by name alone, for example Floor(1) finds the object named "Floor1".
    /// </summary>
    public static Transform Floor(int n) { return GameObject.Find("Floor" + n).transform; }
}

/// <summary>The level editor, its save string and the play-mode tower.</summary>
public class LevelEditorTests
{
    /// <summary>Five floors with Geometry/Hallways/side/Mechanics/Module1..4 slots, the input and the editor.</summary>
    static void Tower(bool playMode)
    {
        new GameObject("FloorManager", typeof(FloorManager)).tag = "FloorManager";
        new GameObject("InputController", typeof(InputController)).tag = "InputController";
        var rig = new GameObject("CameraRig");
        // The camera hangs under a rig object. The editor is given the rig, and the drag test
        // reads the rig's yaw, not the camera's.
        var cam = Child(rig.transform, "Main Camera", typeof(Camera), typeof(LevelEditorCamera));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 6, -14);
        cam.transform.LookAt(new Vector3(0, 3, 0));
        // Builds five floors 4 units apart, at y 0, 4, 8, 12 and 16. The first assertion shows
        // that only three of them remain after the editor's first step.
        for (int f = 0; f < 5; f++)
        {
            var floor = new GameObject("Floor" + f, typeof(FloorController));
            floor.tag = "Floor";
            floor.transform.position = new Vector3(0, f * 4, 0);
            // Builds FloorN/Geometry/Hallways/<side>/Mechanics/Module1..4, the exact path Slot
            // searches. That gives 4 sides times 4 modules, or 16 slots per floor, in North, East,
            // South, West order.
            Transform halls = Child(Child(floor.transform, "Geometry").transform, "Hallways").transform;
            foreach (string side in new[] { "North", "East", "South", "West" })
            {
                Transform mech = Child(Child(halls, side).transform, "Mechanics").transform;
                for (int m = 1; m <= 4; m++) Child(mech, "Module" + m);
            }
        }
        // The fields are set right after AddComponent, within the scene builder and before any
        // Step runs.
        var editor = new GameObject("LevelEditor").AddComponent<LevelEditorManager>();
        editor.cameraObject = rig;
        // Both scenes use this one builder, and only this flag tells them apart.
        editor.playMode = playMode;
    }

    static Transform Slot(int floor, string side, int module)
    {
        // FindChild returns null when the path does not match, so a wrong side or module number
        // surfaces as a null slot.
        return Floor(floor).FindChild("Geometry/Hallways/" + side + "/Mechanics/Module" + module);
    }

    [Fact]
    public void EditSaveAndPlayTheTower()
    {
        Engine.Reset();
        // Both scene names map to the tower builder with a different playMode. EnterPlayMode later
        // switches to the second scene by its name.
        Engine.AddScene("LevelEditor", () => Tower(false));
        Engine.AddScene("LevelEditorPlaymode", () => Tower(true));
        Engine.LoadScene("LevelEditor");
        Engine.Step();
        var editor = Object.FindObjectOfType<LevelEditorManager>();
        // After one step the editor has left three floors, at heights 0, 2.5 and 5, out of the
        // five built 4 apart.
        Assert.Equal(new[] { 0f, 2.5f, 5f }, Toolbox.GetFloors().Select(f => f.transform.position.y));

        // Selecting a slot is expected to give it a first child named Highlight.
        editor.SetSelectedModule(Slot(1, "North", 2).gameObject);
        Assert.Equal("Highlight", Slot(1, "North", 2).GetChild(0).name);
        editor.InsertTeleporter();
        // A wire goes into floor 0's East Module1, and RemoveModules then runs on that same
        // selection, so the slot is expected to end up empty.
        editor.SetSelectedModule(Slot(0, "East", 1).gameObject);
        editor.InsertWire();
        editor.RemoveModules();
        editor.SetSelectedModule(Slot(2, "West", 4).gameObject);
        editor.InsertWire();
        // After a step, floor 1's North Module2 holds only TeleportNorth, so its Highlight is gone
        // once the selection has moved to another slot.
        Engine.Step();
        Assert.Equal(new[] { "TeleportNorth" }, Slot(1, "North", 2).Cast<Transform>().Select(t => t.name));
        Assert.Equal(0, Slot(0, "East", 1).childCount);

        // A 150-pixel horizontal drag at the middle floor's height, over 10 steps. After 4 seconds
        // the rig's yaw should read 90, checked to one decimal place.
        TestLevel.Drag(new Vector3(0, 2.5f, 0), new Vector2(150, 0), 10);
        Engine.RunFor(4);
        Assert.Equal(90f, GameObject.Find("CameraRig").transform.eulerAngles.y, 1);

        editor.EnterPlayMode();
        // Two steps are enough for the level to be saved under the EditorLevel pref and for
        // LevelEditorPlaymode to be loaded.
        Engine.Step(2);
        // Sixteen '0' characters, one for each slot of a floor.
        string empty = new string('0', 16);
        // The save is three segments, each an "F" plus 16 characters. Floor 0 is all zeros because
        // its wire was removed. Floor 1 is "0A" plus 14 zeros, with the teleporter from North
        // Module2 at index 1. Floor 2 is 15 zeros plus "B", with the wire from West Module4 at
        // index 15. Both positions match the North to West, Module1 to 4 build order.
        Assert.Equal("F" + empty + "F0A" + empty.Substring(2) + "F" + empty.Substring(1) + "B", PlayerPrefs.GetString("EditorLevel"));
        Assert.Equal("LevelEditorPlaymode", Application.loadedLevelName);
        // The play scene builds five floors again, but only three remain, one for each saved
        // segment.
        Assert.Equal(3, Toolbox.GetFloors().Count);
        // The saved modules are rebuilt as TeleportNorth and WireVertical, and the cleared slot
        // stays empty.
        Assert.Equal("TeleportNorth", Slot(1, "North", 2).GetChild(0).name);
        Assert.Equal("WireVertical", Slot(2, "West", 4).GetChild(0).name);
        Assert.Equal(0, Slot(0, "East", 1).childCount);

        // A tower saved with two floors plays with two.
        PlayerPrefs.SetString("EditorLevel", "F" + empty + "F" + empty);
        // Reloading play mode with a two-segment save yields two floors, so the floor count
        // follows the saved string, not the five floors the builder makes.
        Engine.LoadScene("LevelEditorPlaymode");
        Engine.Step();
        Assert.Equal(2, Toolbox.GetFloors().Count);
    }
}

/// <summary>Floor teleport pads on the test level.</summary>
public class FloorTeleportTests
{
    /// <summary>A pad sunk into its floor's slab, so its ray down sees the floor below.</summary>
    static Vector3 Pad(int floor)
    {
        // The pad's 0.4-tall box is centred on the floor's local y of 0, so it reaches 0.2 below
        // the floor's origin. It is on layer Module so taps can hit it.
        var pad = Child(Floor(floor), "TeleportFloor", typeof(BoxCollider));
        pad.layer = LayerMask.NameToLayer("Module");
        pad.GetComponent<BoxCollider>().size = new Vector3(1, 0.4f, 1);
        pad.transform.localPosition = new Vector3(2, 0, -2);
        Child(pad.transform, "TeleportBeam");
        // The pad gets a beam child and two animated particle children, for going up and for going
        // down.
        Child(pad.transform, "ParticleActiveUp", typeof(Animator));
        Child(pad.transform, "ParticleActiveDown", typeof(Animator));
        // The companion's end point always goes on Floor(1), whatever floor the pad is on.
        var end = Child(Floor(1), "CompanionEnd");
        end.transform.localPosition = new Vector3(3, 0.75f, -2);
        pad.AddComponent<FloorTeleport>().companionEnd = end;
        // Returns the top face of the box, its centre plus half of its 0.4 height. Taps aim at
        // this point.
        return pad.transform.position + Vector3.up * 0.2f;
    }

    [Fact]
    public void PadAboveTakesPlayerAndCompanionUpAndBackDown()
    {
        Engine.Reset();
        // These locals are filled in inside the Load lambda, so they are only valid after Load
        // returns.
        Vector3 pad = Vector3.zero;
        GameObject companion = null;
        TestLevel.Load(() =>
        {
            pad = Pad(1);
            companion = Child(Floor(0), "Companion", typeof(NavMeshAgent));
            companion.tag = "Companion";
            companion.transform.localPosition = new Vector3(1.5f, 0.75f, -3);
            Child(companion.transform, "Model", typeof(Animator));
            var cc = companion.AddComponent<CompanionController>();
            cc.scan = new GameObject("Scan");
            cc.glow = new GameObject("Glow");
            // An anchor child on the player, tagged CompanionAnchor.
            Child(Player, "Anchor").tag = "CompanionAnchor";
            // Under the pad: a point a floor up is out of the agent's reach.
            Player.localPosition = new Vector3(2, 0.75f, -2);
        });
        Engine.Step();

        // The first tap, made from floor 0 under the pad, should leave the player under Floor1 on
        // floor number 1, at height 3.25, with TeleportUp set and the teleport sound posted. The
        // companion should also be under Floor1, at the same height.
        TestLevel.Tap(pad);
        Engine.RunFor(4);
        Assert.Equal("Floor1", Player.parent.name);
        Assert.Equal(1, Player.GetComponent<PlayerController>().GetFloorNumber());
        // 3.25 is 2.5 above the starting height of 0.75.
        Assert.Equal(3.25f, Player.position.y, 1);
        Assert.True(Player.GetComponentInChildren<Animator>().GetBool("TeleportUp"));
        Assert.Contains(AkSoundEngine.PostedEvents, e => e.name == "Play_FloorTeleport");
        Assert.Equal("Floor1", companion.transform.parent.name);
        Assert.Equal(3.25f, companion.transform.position.y, 1);

        // A second tap on the same pad, now made from floor 1, brings the player back down to
        // floor 0 at a height of 0.75.
        TestLevel.Tap(pad);
        Engine.RunFor(3);
        Assert.Equal(0, Player.GetComponent<PlayerController>().GetFloorNumber());
        Assert.Equal(0.75f, Player.position.y, 1);
    }

    [Fact]
    public void PadWithNoFloorBelowNeverTeleports()
    {
        Engine.Reset();
        Vector3 pad = Vector3.zero;
        TestLevel.Load(() =>
        {
            pad = Pad(0);
            // The pan gesture on floor 1 gives the drag below something to pan.
            Floor(1).gameObject.AddComponent<TouchScript.Gestures.Simple.SimplePanGesture>();
        });
        Engine.Step();

        // A pan of another floor ends with FloorPanningStopped; the pad still has nothing below,
        // and the next tap walks the player onto it.
        TestLevel.Drag(new Vector3(0, 2.6f, -3), new Vector2(150, 0), 40);
        Engine.RunFor(2);
        TestLevel.Tap(pad);
        Engine.RunFor(3);

        // The player ends on the pad's x of 2 at floor 0's standing height, and no teleport sound
        // is posted.
        Assert.Equal(2f, Player.position.x, 1);
        Assert.Equal(0.75f, Player.position.y, 1);
        Assert.DoesNotContain(AkSoundEngine.PostedEvents, e => e.name == "Play_FloorTeleport");
    }

    [Fact]
    public void TurnThatTakesTheFloorFromUnderAPadStopsIt()
    {
        Engine.Reset();
        Vector3 pad = Vector3.zero;
        TestLevel.Load(() =>
        {
            pad = Pad(1);
            // The player starts on floor 1, the pad's own floor.
            Player.SetParent(Floor(1), false);
            Player.localPosition = new Vector3(0, 0.75f, -3);
            // Floor 0 is solid only on the side under the pad.
            Transform slab = Floor(0).Find("RenderedFloor");
            // A slab 5 wide centred at local x 2.5 covers x 0 to 5, so at first the pad's x of 2
            // lies over solid floor.
            slab.GetComponent<BoxCollider>().size = new Vector3(5, 0.2f, 10);
            slab.localPosition = new Vector3(2.5f, 0, 0);
        });
        Engine.Step();
        FloorManager fm = GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>();
        // Floor 0 is turned twice in the same direction, with 2 seconds for each turn. The
        // assertions expect the solid half to no longer be under the pad.
        fm.RotateFloor(0, true);
        Engine.RunFor(2);
        fm.RotateFloor(0, true);
        Engine.RunFor(2);

        TestLevel.Tap(pad);
        Engine.RunFor(3);
        // The player stays on floor 1, and no teleport sound is posted.
        Assert.Equal(1, Player.GetComponent<PlayerController>().GetFloorNumber());
        Assert.DoesNotContain(AkSoundEngine.PostedEvents, e => e.name == "Play_FloorTeleport");
    }
}

/// <summary>Triggers and pickups the player walks into.</summary>
public class TriggerTests
{
    /// <summary>
    /// Makes a free-standing half-unit box at standing height 0.75 on the line z = -3, the line the
    /// walks in these tests follow. The box is a trigger or a solid collider as asked.
    /// </summary>
    static GameObject Box(string name, float x, bool trigger, params System.Type[] types)
    {
        var go = new GameObject(name, types);
        go.transform.position = new Vector3(x, 0.75f, -3);
        var box = go.AddComponent<BoxCollider>();
        box.size = Vector3.one * 0.5f;
        box.isTrigger = trigger;
        return go;
    }

    [Fact]
    public void WalkEasesTimeAndPicksUpCollectables()
    {
        Engine.Reset();
        GameObject gem = null, block = null;
        TestLevel.Load(() =>
        {
            new GameObject("TimeManager", typeof(TimeManager)).tag = "TimeManager";
            var slow = Box("SlowMotion", 1, true, typeof(TimeScaleTrigger)).GetComponent<TimeScaleTrigger>();
            slow.timeScale = 0.5f;
            slow.changeDuration = 2;
            gem = Box("Gem", 2, true, typeof(CollectAble));
            // The block is a solid collider with the Collectable tag but without the CollectAble
            // component.
            block = Box("Block", 3, false);
            block.tag = "Collectable";
        });
        // After 15 steps untouched, the gem should have risen to y 1, 0.25 above its start, and
        // turned 30 degrees about y, which averages 2 degrees a step.
        Engine.Step(15);
        Assert.Equal(1f, gem.transform.position.y, 1);
        Assert.Equal(30f, gem.transform.eulerAngles.y, 0);

        // Tapping at x 4 walks the player along z = -3 through the slow-motion trigger at x 1, the
        // gem at x 2 and the block at x 3.
        TestLevel.Tap(new Vector3(4, 0.1f, -3));
        Engine.RunFor(3);
        Assert.Equal(4f, Player.position.x, 1);
        // The trigger asked for a time scale of 0.5 over a changeDuration of 2. After 3 seconds
        // the scale has reached 0.5 and the trigger object is destroyed.
        Assert.Equal(0.5f, Time.timeScale, 2);
        Assert.Null(GameObject.Find("SlowMotion"));
        // Unity's overloaded == is true for a destroyed object, while Assert.Null would only test
        // the plain reference.
        Assert.True(gem == null);
        // The block is deactivated rather than destroyed, and the collectables count is 1.
        Assert.False(block.activeSelf);
        Assert.Equal(1f, Player.GetComponent<PlayerController>().collectables);
    }

    [Fact]
    public void PlayerHeldUntilCameraPanStops()
    {
        Engine.Reset();
        GameObject marker = null;
        TestLevel.Load(() =>
        {
            Box("WaitForPan", 2, true, typeof(WaitForBaseFloorRotation));
            marker = new GameObject("Marker", typeof(TutorialMarker));
            marker.tag = "TutorialMarkerVertical";
            // A 12 by 12 base at y -1, with a pan gesture and FloorBasePanController. Panning it
            // is what releases the held player.
            var floorBase = new GameObject("Base", typeof(BoxCollider), typeof(TouchScript.Gestures.Simple.SimplePanGesture));
            floorBase.transform.position = new Vector3(0, -1, 0);
            floorBase.GetComponent<BoxCollider>().size = new Vector3(12, 1, 12);
            floorBase.AddComponent<TouchScript.Behaviors.FloorBasePanController>();
        });
        Engine.Step();

        // The walk toward x 4 stops at the trigger at x 2. The second tap, toward (2, 0), still
        // leaves the player at z -3, so the player is held.
        TestLevel.Tap(new Vector3(4, 0.1f, -3));
        Engine.RunFor(2);
        TestLevel.Tap(new Vector3(2, 0.1f, 0));
        Engine.RunFor(2);
        Assert.Equal(2f, Player.position.x, 0);
        Assert.Equal(-3f, Player.position.z, 1);
        Assert.True(marker.activeSelf);

        // The drag starts on the base's front face, which reaches z -6. One step after it, the
        // marker is hidden, and the next tap reaches z 0.
        TestLevel.Drag(new Vector3(0, -0.5f, -5.5f), new Vector2(100, 0), 30);
        Engine.Step();
        Assert.False(marker.activeSelf);
        TestLevel.Tap(new Vector3(2, 0.1f, 0));
        Engine.RunFor(2);
        Assert.Equal(0f, Player.position.z, 1);
    }
}

/// <summary>Ambient motion, vsync and the explosion.</summary>
public class AmbientTests
{
    /// <summary>
    /// Creates a root object with a single component at (x, 0, z).
    /// </summary>
    static Transform Make(string name, System.Type type, float x = 0, float z = 0)
    {
        var go = new GameObject(name, type);
        go.transform.position = new Vector3(x, 0, z);
        return go.transform;
    }

    [Fact]
    public void ScriptsMoveFitAndExplode()
    {
        Engine.Reset();
        // vSync starts at 1 so that DisableVsync's change shows up as 0.
        QualitySettings.vSyncCount = 1;
        Transform cables = null, sun = null, planet = null;
        // Build is used instead of TestLevel.Load, so the scene holds only these objects, with no
        // player or floors.
        Engine.Build(() =>
        {
            cables = Make("Wire", typeof(CableDynamic));
            // The cable child is offset 0.25 along x, with anchors and Right and Left ends under
            // it.
            Transform cable = Child(cables, "Cable").transform;
            cable.localPosition = new Vector3(0.25f, 0, 0);
            foreach (string n in new[] { "RightAnchor", "Right", "LeftAnchor", "Left" }) Child(cable, n);
            // The sun starts at (5, 0, 0) with the Sun tag, and the planet starts at (5, 0, 2).
            sun = Make("Sun", typeof(OrbitController), 5);
            sun.tag = "Sun";
            planet = Make("Planet", typeof(OrbitController), 5, 2);
            Make("Beam", typeof(LennonRotateBeam));
            Make("Spinner", typeof(LoadingSpinnerRotation));
            Make("PowerUp", typeof(PowerUpAnimation)).GetComponent<PowerUpAnimation>().defined = true;
            Make("Light", typeof(RotateLight));
            Make("Marker", typeof(TutorialMarker));
            Make("Vsync", typeof(DisableVsync));
            Make("Explosion", typeof(Explode));
        });
        Engine.Step(15);

        Assert.Equal(0, QualitySettings.vSyncCount);
        Transform right = cables.FindChild("Cable/Right");
        // After 15 steps, Right's y scale is 0.875 and Left's local y is -0.6875, both checked to
        // three decimals.
        Assert.Equal(0.875f, right.localScale.y, 3);
        Assert.Equal(-0.6875f, cables.FindChild("Cable/Left").localPosition.y, 3);
        // The sun stays 5 from the origin while moving to negative z, so it has moved around the
        // origin rather than away from it.
        Assert.Equal(5f, sun.position.magnitude, 3);
        Assert.True(sun.position.z < 0);
        Assert.True(Vector3.Distance(planet.position, new Vector3(5, 0, 2)) > 0.05f);
        // Rotations after 15 steps: the beam reaches 90 degrees about z, the spinner 45, the
        // power-up 7.5 about y and the light 6. These average 6, 3, 0.5 and 0.4 degrees a step.
        Assert.Equal(90f, GameObject.Find("Beam").transform.localEulerAngles.z, 1);
        Assert.Equal(45f, GameObject.Find("Spinner").transform.localEulerAngles.z, 1);
        Assert.Equal(7.5f, GameObject.Find("PowerUp").transform.localEulerAngles.y, 1);
        Assert.Equal(6f, GameObject.Find("Light").transform.localEulerAngles.y, 1);
        Transform marker = GameObject.Find("Marker").transform;
        Assert.Equal(0.25f, marker.position.y, 2);
        Assert.Equal(30f, marker.localEulerAngles.y, 1);

        // Left is held before the run because, once unparented, it can no longer be found under
        // cables.
        Transform left = cables.FindChild("Cable/Left");
        // After 5 seconds the explosion has unparented both ends and removed Cable. Right then
        // keeps moving away from the origin for 10 more steps.
        Engine.RunFor(5);
        Assert.Null(right.parent);
        Assert.Null(left.parent);
        Assert.Null(cables.FindChild("Cable"));
        Vector3 before = right.position;
        Engine.Step(10);
        Assert.True(right.position.magnitude > before.magnitude);
    }
}
