/*
 * Tests for the wire network that links pieces across the two floors, and for what follows when a
 * turn of floor 1 breaks or mends a wire: mirror teleports, a computer that drops a force field,
 * and colour doors recoloured by a swap button. Load builds the test level, makes floor 1 turnable
 * by pan gestures, and adds the test's parts. Part places each piece on layer WireBox under a
 * fixed hierarchy path; Box pieces are wires, and a Riser joins floor 0 to floor 1. Tests tap
 * pieces, turn floor 1 with Turn, step the engine, and then check posted sound events, colours,
 * animator flags and the player's floor and position.
 */
using System;
using System.Linq;
using UnityEngine;
using TouchScript.Gestures.Simple;
using Xunit;

/// <summary>The wire network with mirror teleports, computers and doors, colour doors.</summary>
public class WireTests
{
    /// <summary>
    /// xUnit makes a new instance per test, so every test starts from a reset engine.
    /// </summary>
    public WireTests() { Engine.Reset(); }

    /// <summary>
    /// Both are looked up on every use, so they always refer to the current scene.
    /// </summary>
    static GameObject Player { get { return GameObject.FindGameObjectWithTag("Player"); } }
    static Transform Floor1 { get { return GameObject.Find("Floor1").transform; } }

    /// <summary>
    /// True if the event was posted at any earlier point. It cannot tell one post from two, so
    /// tests that care about the count use Count.
    /// </summary>
    static bool Posted(string name) { return AkSoundEngine.PostedEvents.Any(e => e.name == name); }

    /// <summary>Loads the level with floor 1 turnable by pans, then the parts the test adds.</summary>
    static void Load(Action parts)
    {
        TestLevel.Load(() => { Floor1.gameObject.AddComponent<SimplePanGesture>(); parts(); });
        Engine.RunFor(0.5f);
    }

    /// <summary>
    /// The components are created with the object, then parented without keeping world position, so
    /// local is relative to the parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 local, params Type[] types)
    {
        var c = new GameObject(name, types);
        c.transform.SetParent(parent.transform, false);
        c.transform.localPosition = local;
        return c;
    }

    /// <summary>A piece on layer WireBox at Floor/Geometry/Hallways/South/Mechanics/Module1/name.</summary>
    static GameObject Part(string name, int floor, Vector3 local, Vector3 size)
    {
        GameObject t = GameObject.Find("Floor" + floor);
        foreach (string n in new[] { "Geometry", "Hallways", "South", "Mechanics", "Module1" })
            t = Child(t, n, Vector3.zero);
        GameObject go = Child(t, name, local, typeof(BoxCollider));
        go.layer = LayerMask.NameToLayer("WireBox");
        go.GetComponent<BoxCollider>().size = size;
        return go;
    }

    static void Box(int floor, Vector3 local, Vector3 size) { Part("Wire", floor, local, size).AddComponent<Box>(); }

    /// <summary>A wire from floor 0 up into floor 1 at x.</summary>
    static void Riser(float x)
    {
        Box(0, new Vector3(x, 1.725f, -4), new Vector3(0.2f, 1.45f, 0.2f));
        Box(1, new Vector3(x, 0.5f, -4), new Vector3(0.2f, 1, 0.2f));
    }

    /// <summary>Turns floor 1 a quarter with a slow pan over a part of the screen width (right: -90°).</summary>
    static void Turn(float screens = 0.55f)
    {
        TestLevel.Drag(new Vector3(0, 2.6f, -3), new Vector2(Screen.width * screens, 0), 30);
        Engine.RunFor(2);
    }

    /// <summary>
    /// The anchor sits 1 unit to the player's right, tagged CompanionAnchor. The companion itself
    /// starts on floor 0 with a NavMeshAgent, a Model animator, and scan and glow children.
    /// </summary>
    static void Companion()
    {
        Child(Player, "Anchor", new Vector3(1, 0, 0)).tag = "CompanionAnchor";
        GameObject c = Child(GameObject.Find("Floor0"), "Companion", new Vector3(1, 0.75f, -3), typeof(NavMeshAgent));
        c.tag = "Companion";
        Child(c, "Model", Vector3.zero, typeof(Animator));
        var cc = c.AddComponent<CompanionController>();
        cc.scan = Child(c, "scan", Vector3.zero);
        cc.glow = Child(c, "glow", Vector3.zero);
    }

    static GameObject Teleporter(int floor, float x = 2)
    {
        // The teleporter stands at (x, 1, -4). Its interaction point is 1 unit forward in +z, and
        // its inside point is just behind the frame.
        GameObject t = Part("Teleport", floor, new Vector3(x, 1, -4), new Vector3(1, 2, 0.3f));
        GameObject mesh = Child(t, "MeshParent", Vector3.zero, typeof(MeshRenderer));
        mesh.GetComponent<Renderer>().material = new Material("TeleportBlue");
        Child(mesh, "ParticleBlue", Vector3.zero, typeof(ParticleSystem));
        Child(mesh, "ParticleOrange", Vector3.zero, typeof(ParticleSystem));
        Child(t, "Sprites", Vector3.zero, typeof(Animator));
        Child(t, "InteractionPoint", new Vector3(0, -0.25f, 1));
        Child(t, "InsidePoint", new Vector3(0, -0.25f, -0.1f));
        // Taps land on the Mirror, which is on layer Module. The tests expect its material to turn
        // connectedColor (green) when the teleporter is wired and discountedColor (red) when not.
        GameObject mirror = Child(t, "Mirror", new Vector3(0, 0, -0.2f), typeof(MeshRenderer), typeof(BoxCollider));
        mirror.layer = LayerMask.NameToLayer("Module");
        mirror.GetComponent<BoxCollider>().size = new Vector3(0.8f, 1.6f, 0.1f);
        var tp = t.AddComponent<Teleport>();
        tp.connectedColor = Color.green;
        tp.discountedColor = Color.red;
        mirror.AddComponent<WallTeleport>();
        return t;
    }

    /// <summary>Two blue teleporters on floors 0 and 1 joined by a riser, lined up or a quarter turn apart.</summary>
    static void MirrorLevel(bool lined)
    {
        Load(() =>
        {
            Companion();
            Teleporter(0);
            Teleporter(1);
            Riser(2.5f);
            Floor1.localRotation = Quaternion.Euler(0, lined ? 0 : 90, 0);
        });
    }

    static GameObject Tele(int floor) { return GameObject.Find("Floor" + floor).GetComponentInChildren<Teleport>().gameObject; }

    [Fact]
    public void LinkedMirrorCarriesPlayerUpAndTurnsUnlinkAndRelink()
    {
        // Linked at the start: the lower mirror is green, its blue particles play, and its sprite
        // animator has "blue" set.
        MirrorLevel(true);
        GameObject low = Tele(0), high = Tele(1);
        ParticleSystem lowParticles = low.transform.Find("MeshParent/ParticleBlue").GetComponent<ParticleSystem>();
        Renderer lowPad = low.transform.Find("Mirror").GetComponent<Renderer>();
        Assert.Equal(Color.green, lowPad.material.color);
        Assert.True(lowParticles.isPlaying);
        Assert.True(low.transform.Find("Sprites").GetComponent<Animator>().GetBool("blue"));

        // After 8 s the player has gone through the wall and is parented to floor 1, within 0.2 of
        // the upper interaction point.
        TestLevel.Tap(low.transform.Find("Mirror").position);
        Engine.RunFor(8);
        Assert.True(Posted("Play_TeleportWall"));
        Assert.Equal(Floor1, Player.transform.parent);
        Assert.True(Vector3.Distance(high.transform.Find("InteractionPoint").position, Player.transform.position) < 0.2f);

        // Turning floor 1 away breaks the wire, which gives the deactivate sound, a red mirror and
        // stopped particles. Turning back restores all three.
        Turn();
        Assert.True(Posted("Play_DeactivateTeleport"));
        Assert.Equal(Color.red, lowPad.material.color);
        Assert.False(lowParticles.isPlaying);

        Turn(-0.55f);
        Assert.True(Posted("Play_Activate_Teleport"));
        Assert.Equal(Color.green, lowPad.material.color);
        Assert.True(high.transform.Find("MeshParent/ParticleBlue").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void UnlinkedMirrorGivesErrorSoundAndPlayerStays()
    {
        // The unwired pair gives the rotation error sound instead of a trip, and the player stays
        // parented to floor 0.
        MirrorLevel(false);
        TestLevel.Tap(Tele(0).transform.Find("Mirror").position);
        Engine.RunFor(6);

        Assert.True(Posted("Play_Error_Rotation"));
        Assert.False(Posted("Play_TeleportWall"));
        Assert.Equal("Floor0", Player.transform.parent.name);
    }

    [Fact]
    public void MirrorTripStoppedByATurnLeavesPlayerOnOwnFloor()
    {
        MirrorLevel(true);
        Transform low = Tele(0).transform;
        TestLevel.Tap(low.Find("Mirror").position);
        // Steps until the player is within 0.3 of the lower interaction point, with a cap of 300
        // steps. Floor 1 is then turned directly through FloorManager, mid-trip.
        for (int i = 0; i < 300 && Vector3.Distance(low.Find("InteractionPoint").position, Player.transform.position) > 0.3f; i++) Engine.Step();
        GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>().RotateFloor(1, true);
        Engine.RunFor(3);

        Assert.False(Posted("Play_TeleportWall"));
        Assert.Equal("Floor0", Player.transform.parent.name);
        // The abandoned trip posts no teleport sound, and the player stays on floor 0 in both
        // hierarchy and floor number.
        Assert.Equal(0, Player.GetComponent<PlayerController>().GetFloorNumber());
    }

    [Fact]
    public void MirrorTappedOnAnotherFloorMakesOneTrip()
    {
        GameObject high = null;
        // Floor 1 gets a second teleporter at x -2 and a bar from x -1.5 to 1.5. The player starts
        // at local (2, 0.75, -3), so tapping the upper mirror at x 2 must lead to exactly one
        // teleport.
        Load(() =>
        {
            Companion();
            Teleporter(0);
            high = Teleporter(1);
            Teleporter(1, -2);
            Riser(2.5f);
            Box(1, new Vector3(0, 1, -4), new Vector3(3, 0.2f, 0.2f));
            Player.transform.localPosition = new Vector3(2, 0.75f, -3);
        });
        TestLevel.Tap(high.transform.Find("Mirror").position);
        Engine.RunFor(12);

        Assert.Equal(1, AkSoundEngine.PostedEvents.Count(e => e.name == "Play_TeleportWall"));
        Assert.True(Vector3.Distance(high.transform.Find("InteractionPoint").position, Player.transform.position) < 0.2f);
    }

    /// <summary>A computer on floor 0 wired by a riser to a force field door on floor 1.</summary>
    static void ComputerLevel(bool cinematic, bool pickup)
    {
        Load(() =>
        {
            Companion();
            GameObject c = Part("Computer", 0, new Vector3(-2, 1, -4), new Vector3(0.8f, 1.2f, 0.4f));
            c.AddComponent<Animator>();
            Child(c, "InteractionPoint", new Vector3(0, -0.25f, 1));
            Child(c, "LennonPoint", new Vector3(1, -0.25f, 1));
            GameObject d = Part("Door", 1, new Vector3(-2, 1, -4), new Vector3(1, 2, 0.3f));
            d.AddComponent<Animator>();
            GameObject field = Child(d, "ForceField", Vector3.zero, typeof(NavMeshObstacle));
            Child(field, "Particle System", Vector3.zero, typeof(ParticleSystem), typeof(BoxCollider));
            Child(field, "Sparks", Vector3.zero, typeof(ParticleSystem));
            d.AddComponent<Door>().door = field;
            c.AddComponent<ComputerScript>().cinematicObject = cinematic ? d.transform : null;
            Riser(-2.5f);
            if (pickup)
            {
                // The companion not yet met: pinned at its pickup and inactive.
                GameObject p = Child(GameObject.Find("Floor0"), "LennonPickup", new Vector3(3, 0.5f, 2), typeof(BoxCollider));
                Child(Child(p, "InteractionZone", Vector3.zero), "LennonParent", Vector3.zero);
                Child(p, "InteractionPoint", new Vector3(0, 0.25f, -1));
                p.AddComponent<LennonPickup>().meshParent = Child(p, "Mesh", Vector3.zero);
            }
        });
    }

    static void TapComputer() { TestLevel.Tap(GameObject.Find("Computer").transform.position); }

    [Fact]
    public void ComputerTappedWithCompanionDropsWiredFieldWithCinematic()
    {
        // The computer is already wired at load, so its turn-on sound has played before any tap.
        ComputerLevel(true, false);
        Assert.True(Posted("Play_ComputerTurnOn"));
        NavMeshObstacle obstacle = GameObject.Find("ForceField").GetComponent<NavMeshObstacle>();
        DynamicCamera dcam = GameObject.FindGameObjectWithTag("CameraContainer").GetComponent<DynamicCamera>();
        bool zoomed = false;

        TapComputer();
        // Zoom is only temporary, so the flag records whether it happened at any step in the 15 s
        // window.
        for (int i = 0; i < 60 * 15; i++) { Engine.Step(); zoomed |= dcam.zoomedIn; }

        Assert.True(zoomed);
        Assert.False(dcam.zoomedIn);
        Assert.True(Posted("Play_Hack_Computer"));
        Assert.True(Posted("Play_Forcefield_Up"));
        // The dropped field no longer blocks navigation, the door animator is set to "shutdown",
        // and the particle collider stops blocking.
        Assert.False(obstacle.enabled);
        Assert.True(GameObject.Find("Door").GetComponent<Animator>().GetBool("shutdown"));
        Assert.False(GameObject.Find("Particle System").GetComponent<BoxCollider>().enabled);
        Assert.DoesNotContain(AkSoundEngine.PostedEvents, e => e.name == "Play_Error_Rotation");
    }

    [Fact]
    public void ComputerWithoutActiveCompanionGivesErrorSound()
    {
        // With the pickup present the companion is not active, so the tap gives the error sound
        // and the field stays up.
        ComputerLevel(false, true);
        TapComputer();
        Engine.RunFor(8);

        Assert.True(Posted("Play_Error_Rotation"));
        Assert.True(GameObject.Find("ForceField").GetComponent<NavMeshObstacle>().enabled);
    }

    [Fact]
    public void TurnsThatBreakAndMendComputerWireTurnItOffAndOn()
    {
        ComputerLevel(false, false);
        Animator screen = GameObject.Find("Computer").GetComponent<Animator>();
        // Breaking the wire turns the computer off and empties connectedTo. Mending it gives a
        // second turn-on sound, because the first came at load.
        Turn();
        Assert.True(Posted("Play_ComputerTurnOff"));
        Assert.False(screen.GetBool("computerActive"));
        Assert.Empty(GameObject.Find("Computer").GetComponent<ComputerScript>().connectedTo);

        Turn(-0.55f);
        Assert.Equal(2, AkSoundEngine.PostedEvents.Count(e => e.name == "Play_ComputerTurnOn"));
        Assert.True(screen.GetBool("computerActive"));
    }

    /// <summary>
    /// Each door is 0.6 wide, tagged ColorTeleporter, and starts in the given colour. FrameFront is
    /// the renderer whose material shows that colour.
    /// </summary>
    static GameObject ColourDoor(string name, int floor, float x, DoorColorType colour)
    {
        GameObject d = Part(name, floor, new Vector3(x, 1, -4), new Vector3(0.6f, 2, 0.3f));
        d.tag = "ColorTeleporter";
        Child(d, "FrameFront", Vector3.zero, typeof(MeshRenderer));
        Child(d, "InteractionPoint", new Vector3(0, -0.25f, 1));
        Child(d, "InsidePoint", new Vector3(0, -0.25f, -0.1f));
        d.AddComponent<ColorWallTeleport>().currentDoorColorType = colour;
        return d;
    }

    /// <summary>
    /// A swap button on floor 0 wired up to a blue door and a green door on floor 1; below the blue
    /// one, an unwired green door on floor 0.
    /// </summary>
    static void SwapLevel()
    {
        // Worked spans: the floor 0 wire runs x 0 to 1.6, from the button at 0 to the riser at
        // 1.5. The floor 1 wire runs x 1.6 to 3.3, reaching Above (2.2 to 2.8) and Beside (3.3 to
        // 3.9). Below also spans 2.2 to 2.8, but on floor 0, past the end of the floor 0 wire.
        Load(() =>
        {
            GameObject s = Part("SwapButton", 0, new Vector3(0, 1, -4), new Vector3(0.6f, 0.6f, 0.2f));
            Child(s, "InteractionPoint", new Vector3(0, -0.25f, 1));
            s.AddComponent<SwapButton>();
            Box(0, new Vector3(0.8f, 1, -4), new Vector3(1.6f, 0.2f, 0.2f));
            Riser(1.5f);
            Box(1, new Vector3(2.45f, 1, -4), new Vector3(1.7f, 0.2f, 0.2f));
            ColourDoor("Below", 0, 2.5f, DoorColorType.ColorGreen);
            ColourDoor("Above", 1, 2.5f, DoorColorType.ColorBlue);
            ColourDoor("Beside", 1, 3.6f, DoorColorType.ColorGreen);
        });
    }

    static DoorColorType Colour(string door) { return GameObject.Find(door).GetComponent<ColorWallTeleport>().GetCurrentDoorColorType(); }

    [Fact]
    public void SwapButtonRecoloursWiredDoorsAndPairedDoorCarriesPlayerUp()
    {
        SwapLevel();
        // The swap turns Above from blue to green and Beside from green to blue. Above's frame
        // material becomes ColorDoorGreen.
        TestLevel.Tap(GameObject.Find("SwapButton").transform.position);
        Engine.RunFor(2);

        Assert.True(Posted("Play_ColorTeleport"));
        Assert.Equal(DoorColorType.ColorGreen, Colour("Above"));
        Assert.Equal(DoorColorType.ColorBlue, Colour("Beside"));
        Assert.Equal("ColorDoorGreen", GameObject.Find("Above").transform.Find("FrameFront").GetComponent<Renderer>().material.name);

        // Below is green and now matches Above, so tapping it carries the player up to Above's
        // interaction point.
        TestLevel.Tap(GameObject.Find("Below").transform.position);
        Engine.RunFor(5);
        Assert.True(Posted("Play_TeleportWall"));
        Assert.Equal(Floor1, Player.transform.parent);
        Assert.True(Vector3.Distance(GameObject.Find("Above").transform.Find("InteractionPoint").position, Player.transform.position) < 0.2f);
    }

    [Fact]
    public void PlayerOnATurnedFloorFacesTheDoorAsHeWalksIn()
    {
        Load(() =>
        {
            ColourDoor("Below", 0, 2.5f, DoorColorType.ColorBlue);
            ColourDoor("Above", 1, 2.5f, DoorColorType.ColorBlue);
            // Both floors are turned 90°. The loop stops at the first teleport sound or after 600
            // steps, and the player must then face within 2° of the upper door.
            GameObject.Find("Floor0").transform.rotation = Floor1.rotation = Quaternion.Euler(0, 90, 0);
        });
        TestLevel.Tap(GameObject.Find("Below").transform.position);
        for (int i = 0; i < 600 && !Posted("Play_TeleportWall"); i++) Engine.Step();

        Assert.True(Posted("Play_TeleportWall"));
        Assert.True(Quaternion.Angle(Player.transform.rotation, GameObject.Find("Above").transform.rotation) < 2);
    }

    [Fact]
    public void TurnsThatBreakAndMendSwapWireDropAndFindItsDoors()
    {
        // Both doors are found at load. A turn that breaks the riser drops them, and turning back
        // finds both again.
        SwapLevel();
        SwapButton swap = GameObject.Find("SwapButton").GetComponent<SwapButton>();
        Assert.Equal(2, swap.connectedTo.Count);

        Turn();
        Assert.Empty(swap.connectedTo);
        Turn(-0.55f);
        Assert.Equal(2, swap.connectedTo.Count);
        // A turn that ends where it began finds the same doors again.
        Turn(0.1f);
        Assert.Equal(2, swap.connectedTo.Count);
    }

    [Fact]
    public void TurnThatBreaksOneSwapWireKeepsOnlyTheWiredDoor()
    {
        SwapLevel();
        // Near is added at x -1.2 on floor 0 after the level has loaded and settled. Once the turn
        // breaks the riser, the test expects Near to be the only door left in connectedTo.
        GameObject near = ColourDoor("Near", 0, -1.2f, DoorColorType.ColorGreen);
        Turn();
        Assert.Equal(new[] { near }, GameObject.Find("SwapButton").GetComponent<SwapButton>().connectedTo);
    }
}
