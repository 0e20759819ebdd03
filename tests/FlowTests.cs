/*
 * Runs level flows on the test level: the intro through the entry door, meeting the companion and
 * being followed, the glove demo, freeing a prisoner and leaving through the roof. Module, Door,
 * Pickup and PrisonerAt nest tappable objects on layer Module under floor 0, each with named child
 * points. Level adds the roof, the HUD groups and an exit door, and stores the finished screen in
 * a static field that Exit later hides. Tests then tap, run frames, and check positions with Near,
 * plus animator flags, PlayerPrefs, UI text and sound counts from Posted. Static state outlives
 * each test instance, so the test that clears bPlayCinematic sets it back in finally.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using Xunit;

/// <summary>Intro, companion, glove, prisoners and the exit.</summary>
public class FlowTests
{
    public FlowTests() { Engine.Reset(); }

    static GameObject Tag(string tag) => GameObject.FindGameObjectWithTag(tag);
    static Transform Player => Tag("Player").transform;
    static Transform Floor(int n) => GameObject.Find("Floor" + n).transform;
    /// <summary>
    /// Counts every posting of that event so far, which lets tests assert exactly once, twice or
    /// never.
    /// </summary>
    static int Posted(string name) => AkSoundEngine.PostedEvents.Count(e => e.name == name);
    /// <summary>
    /// Compares only x and z, so an object's height does not matter. The default tolerance is 0.1.
    /// </summary>
    static bool Near(Transform a, Transform b, float d = 0.1f) => new Vector2(a.position.x - b.position.x, a.position.z - b.position.z).magnitude < d;
    /// <summary>
    /// A point at the standing height of 0.75.
    /// </summary>
    static Vector3 V(float x, float z) => new Vector3(x, 0.75f, z);
    static T Tagged<T>(string tag) => Tag(tag).GetComponent<T>();
    /// <summary>
    /// Without a position, the child goes at its parent's local origin. Add&lt;T&gt; creates a
    /// child and adds T to it.
    /// </summary>
    static Transform Add(string name, Transform parent, params Type[] types) => Add(name, parent, Vector3.zero, types);
    static T On<T>(Component c) where T : Component => c.gameObject.AddComponent<T>();
    static T Add<T>(string name, Transform parent) where T : Component => On<T>(Add(name, parent));

    static Transform Add(string name, Transform parent, Vector3 local, params Type[] types)
    {
        Transform t = new GameObject(name, types).transform;
        // The object is parented before its position is set, so local is measured from the parent.
        t.SetParent(parent, false);
        t.localPosition = local;
        return t;
    }

    // A tappable object (layer Module) three levels under floor 0's North side.
    static Transform Module(string name, Vector3 at, string tag = "Untagged")
    {
        // Builds Floor0/North/A/B/name. A, B and North all sit at the floor's origin, so at works
        // out to floor-local coordinates.
        Transform t = Add(name, Add("B", Add("A", Add("North", Floor(0)))), at, typeof(BoxCollider));
        t.gameObject.layer = LayerMask.NameToLayer("Module");
        t.tag = tag;
        // The InteractionPoint sits 1.5 in front of the module, on local -z.
        Add("InteractionPoint", t, new Vector3(0, 0, -1.5f));
        return t;
    }

    static void FailSays(Transform t, string message)
    {
        var ce = On<ClickEvent>(t);
        // playOnFail is on, with a single message lasting 1 second. The fail test reads this text
        // back from the subtitle.
        ce.playOnFail = true;
        ce.tutorialMessages = new[] { new TutorialMessage { message = message, duration = 1 } };
    }

    static Dumbledoors Door(bool exit, Vector3 at)
    {
        // The exit flag picks both the object's name and d.exit. Both kinds of door are tagged
        // Transition.
        Transform door = Module(exit ? "ExitDoor" : "EntryDoor", at, "Transition");
        Add("InsidePoint", door, new Vector3(0, 0, 0.5f));
        // LennonStart is 1 to the side, 0.75 down and 0.5 behind. LennonExit is 1 to the side and
        // 1.5 in front, where the intro expects the companion to end up.
        Add("LennonStart", door, new Vector3(1, -0.75f, 0.5f));
        Add("LennonExit", door, new Vector3(1, 0, -1.5f));
        Add("Sparks", door, typeof(ParticleSystem)); Add("Smoke", door, typeof(ParticleSystem));
        var d = On<Dumbledoors>(door);
        d.exit = exit;
        d.mesh = Add("Mesh", door, typeof(Animator), typeof(SkinnedMeshRenderer));
        return d;
    }

    static Transform Gui(string tag, int children, params Type[] types)
    {
        // A top-level object tagged with its own name, whose children are named the tag plus an
        // index. For example, PrisonersImages gets PrisonersImages0 to PrisonersImages5.
        Transform gui = Add(tag, null);
        gui.tag = tag;
        for (int i = 0; i < children; i++) Add(tag + i, gui, types);
        return gui;
    }

    /// <summary>
    /// Overwritten by every Level call, so it always refers to the level built last.
    /// </summary>
    static GameObject finished;

    // Roof, HUD icons, finished screen and the exit door.
    static Dumbledoors Level(int maxPrisoners = 3)
    {
        Transform roof = Gui("Roof", 0), pods = Add("Pods", roof), teleport = Add("Teleport", roof);
        // The roof sits at y 6, so the exit test reads a player above y 6 as having gone out
        // through the roof.
        roof.position = new Vector3(0, 6, 0);
        Add<Animator>("roof", Add("RoofMeshParent", roof));
        Add("LightBeam", teleport); Add("Sparkles", teleport);
        // Each side gets a Pod, but only North's door animator is given to RoofController. The
        // prisoner test checks that North door and pod.
        foreach (string side in new[] { "North", "East", "South", "West" }) Add("Pod", Add(side, pods));
        On<RoofController>(roof).roofDoorNorthAnim = Add<Animator>("Door", pods.Find("North"));
        Gui("PrisonerPickUpGUI", 6, typeof(Image), typeof(Animator));
        Gui("PrisonersImages", 6, typeof(Button), typeof(Animator));
        finished = Gui("LevelFinished", 0).gameObject; Gui("PrisonersSavedText", 0); Gui("Level1FinishedText", 0);
        // The exit door sits at (-3, -1) and holds maxPrisoners.
        Dumbledoors exit = Door(true, V(-3, -1));
        exit.maxPrisoners = maxPrisoners;
        return exit;
    }

    static CompanionController Companion(Transform parent, Vector3 local)
    {
        // The anchor sits 1 unit to the player's side, tagged CompanionAnchor.
        Add("Anchor", Player, new Vector3(1, 0, 0)).tag = "CompanionAnchor";
        Transform c = Add("Companion", parent, local, typeof(NavMeshAgent));
        c.tag = "Companion";
        Add<Animator>("Model", c);
        var cc = On<CompanionController>(c);
        cc.glow = Add("Glow", c).gameObject;
        cc.scan = Add("Scan", c).gameObject;
        return cc;
    }

    static Transform Pickup(Vector3 at)
    {
        Transform p = Module("LennonPickup", at, "LennonPickup");
        // LennonParent sits 0.5 up and 0.5 back inside InteractionZone. Before the meeting, the
        // companion is expected to be parented here.
        Add("LennonParent", Add("InteractionZone", p), new Vector3(0, 0.5f, 0.5f));
        On<LennonPickup>(p).meshParent = Add("MeshParent", p).gameObject;
        return p;
    }

    static Transform PrisonerAt(Vector3 at)
    {
        Transform p = Module("Prisoner", at);
        Add("LennonPoint", p, new Vector3(1, 0, -1.5f));
        var pr = On<Prisoner>(p);
        pr.mesh = Add("Pod", p, typeof(Animator), typeof(SkinnedMeshRenderer));
        // One renderer serves as both the pod and the glass.
        pr.meshPod = pr.meshGlass = pr.mesh.GetComponent<SkinnedMeshRenderer>();
        // Tapping without an active companion should show this message.
        FailSays(p, "Lennon must hack it");
        return p;
    }

    static Dumbledoors Intro()
    {
        Dumbledoors door = null;
        TestLevel.Load(() =>
        {
            // The entry door is at (3, 2) and the companion at (-1, -3) on floor 0, with
            // Levelntermissions on its own object.
            Level();
            door = Door(false, V(3, 2));
            Companion(Floor(0), V(-1, -3));
            new GameObject("Intro").AddComponent<Levelntermissions>();
        });
        Engine.Step();
        return door;
    }

    [Fact]
    public void IntroWalksPlayerAndCompanionInThroughEntrance()
    {
        Dumbledoors door = Intro();
        var ic = Tagged<InputController>("InputController");
        Animator doorAnim = door.GetComponentInChildren<Animator>();
        ParticleSystem sparks = door.GetComponentInChildren<ParticleSystem>();
        // After 5 steps, input is off, the door is open and the sparks are playing.
        Engine.Step(5);
        Assert.True(ic.isDisabled && doorAnim.GetBool("open") && sparks.isPlaying);
        TestLevel.Tap(V(0, 0)); // ignored while input is off
        Engine.RunFor(2.5f);
        Assert.True(doorAnim.GetBool("open")); // the player is in, the companion still walking

        Engine.RunFor(3.5f);
        // By 6 seconds the player is at the door's InteractionPoint and the companion at
        // LennonExit. The door has closed, the sparks have stopped, input is back on and the
        // camera is not zoomed.
        Assert.True(Near(Player, door.transform.Find("InteractionPoint")) && Near(GameObject.Find("Companion").transform, door.transform.Find("LennonExit")));
        Assert.False(doorAnim.GetBool("open") || sparks.isPlaying || ic.isDisabled || Tagged<DynamicCamera>("CameraContainer").zoomedIn);
        TestLevel.Tap(new Vector3(3, 0.1f, -3));
        Engine.RunFor(3);
        // Spot is a throwaway object that only gives Near a transform to compare against.
        Assert.True(Near(Player, Add("Spot", null, V(3, -3)), 0.3f));
    }

    [Fact]
    public void IntroWithoutCinematicPlacesAtOnce()
    {
        Levelntermissions.bPlayCinematic = false;
        try
        {
            Transform point = Intro().transform.Find("InteractionPoint");
            // Straight after Intro's single step, the player stands within 0.01 of the point, and
            // no door sound has been posted.
            Assert.True(Near(Player, point, 0.01f));
            Assert.Equal(0, Posted("Play_PrisonDoor"));
        }
        finally { Levelntermissions.bPlayCinematic = true; }
    }

    [Fact]
    public void CompanionPinnedUntilMetThenFollows()
    {
        Transform pickup = null;
        CompanionController lennon = null;
        TestLevel.Load(() =>
        {
            pickup = Pickup(V(3, -2));
            lennon = Companion(Floor(0), V(-3, 3));
            On<LennonAnimation>(lennon);
            new GameObject("Fire", typeof(ParticleSystem)).tag = "BlueBackFire";
        });
        Engine.RunFor(1);
        // Before the meeting the companion is not activated, its glow is off and it is parented
        // under the pickup's LennonParent.
        Assert.False(lennon.GetActivated() || lennon.glow.activeSelf);
        Assert.Equal("LennonParent", lennon.transform.parent.name);

        TestLevel.Tap(pickup.position);
        Engine.RunFor(2);
        // A tap during the meeting (the zoomed camera sees floor 0 beside the pickup) is queued
        // and walked once it is over.
        Vector3 atPickup = Player.position;
        TestLevel.Tap(new Vector3(4.5f, 0.1f, -3.5f));
        Engine.RunFor(1);
        // The tap made during the meeting leaves the player where it was for 1 second.
        Assert.Equal(atPickup, Player.position);
        var fire = Tagged<ParticleSystem>("BlueBackFire");
        bool lit = false;
        // Over 360 steps, lit records whether startLifetime ever reached 1. After that it must be
        // back at 0.
        for (int i = 0; i < 360; i++) { Engine.Step(); lit |= fire.startLifetime == 1f; }
        Assert.True(lennon.GetActivated() && lennon.glow.activeSelf && Posted("play_meeting_lennon") == 1);
        // The companion ends up under the player's root, within 2 units of the player.
        Assert.Equal(Player.root, lennon.transform.parent);
        Assert.True(lit && fire.startLifetime == 0f);
        Assert.True(Near(Player, Add("Tapped", null, new Vector3(4.5f, 0.75f, -3.5f))));
        Assert.InRange(Vector3.Distance(lennon.transform.position, Player.position), 0f, 2f);
    }

    [Fact]
    public void ClearQueueDropsMovesAndOtherRootLocksFloors()
    {
        CompanionController lennon = null;
        TestLevel.Load(() => lennon = Companion(Floor(0), V(-1, -3)));
        Engine.Step();
        // First sits at floor-local (-1, -1.5), 1.5 ahead of the companion's start at (-1, -3).
        Transform first = Add("First", Floor(0), V(-1, -1.5f)), upper = Floor(1);
        lennon.MoveTo(first.position);
        lennon.MoveTo(V(4, 3));
        Engine.Step(3);
        // ClearQueue comes 3 steps in and drops the queued second move, while the first still
        // finishes: the companion stops at First with both flags false.
        lennon.ClearQueue();
        Engine.RunFor(4);
        Assert.True(Near(lennon.transform, first) && !lennon.actionInProgress && !lennon.moveInProgress);

        // Once the companion is moved under floor 1, a flick of 120 on floor 1 leaves that floor
        // at 0.
        lennon.transform.SetParent(upper);
        Engine.Step(2);
        TestLevel.Flick(upper.position + new Vector3(0, 0.1f, -3), 120);
        Engine.RunFor(2);
        Assert.Equal(0f, upper.localEulerAngles.y, 0);
    }

    [Fact]
    public void GloveDemoTurnsFloorsThenWaitsForPlayer()
    {
        Transform glove = null;
        GameObject marker = null;
        TestLevel.Load(() =>
        {
            // Floor 0 gets a flick gesture and floor 1 a pan gesture, and the player's glove
            // starts off.
            On<FlickGesture>(Floor(0));
            On<SimplePanGesture>(Floor(1));
            Player.GetComponent<PlayerController>().GloveActive = false;
            glove = Module("GlovePickup", V(3, -2));
            Transform zone = Add("InteractionZone", glove);
            // The InteractionPoint that Module created is moved into InteractionZone, beside
            // LookAtPoint and MeshParent/Glove.
            glove.Find("InteractionPoint").SetParent(zone);
            Add("LookAtPoint", zone);
            Add("Glove", Add("MeshParent", zone));
            On<ClickEvent>(glove);
            On<GlovePickup>(glove);
            new GameObject("EditorBlock").tag = "LevelEditor";
            (marker = new GameObject("Marker")).tag = "TutorialMarkerVertical";
        });
        Engine.Step();
        TestLevel.Tap(glove.position);
        // After 7 seconds the glove is active and the Glove sprite is enabled. The demo leaves
        // floor 1 at 90 and floor 0 at 0, and the marker stays on until the player drags.
        Engine.RunFor(7);
        Assert.True(Player.GetComponent<PlayerController>().GloveActive && Tagged<SpriteRenderer>("Glove").enabled);
        Assert.Equal(90f, Floor(1).localEulerAngles.y, 0);
        Assert.Equal(0f, Floor(0).localEulerAngles.y, 0);
        Assert.True(marker.activeSelf);

        // A -150-pixel drag on floor 1 hides the marker within 2 seconds.
        TestLevel.Drag(Floor(1).position + new Vector3(0, 0.1f, -3), new Vector2(-150, 0), 30);
        Engine.RunFor(2);
        Assert.False(marker.activeSelf);
    }

    [Fact]
    public void PrisonerFreedWithCompanion()
    {
        Transform prisoner = null;
        TestLevel.Load(() =>
        {
            Level();
            Companion(Floor(0), V(-1, -3));
            prisoner = PrisonerAt(V(3, -1));
            new GameObject("Hide").AddComponent<HidePrisonersLevel1>();
        });
        Engine.Step();
        Transform gui = Tag("PrisonerPickUpGUI").transform, pod = Tag("Roof").transform.Find("Pods/North/Pod");
        // Before the rescue, the pickup GUI's child 4 is hidden.
        Assert.False(gui.GetChild(4).GetComponent<Image>().enabled);

        TestLevel.Tap(prisoner.position);
        // After 9 seconds localPrisoners is 1, GUI icons 0 and 3 are playing, the North roof door
        // is open and the pod has risen above 7, 1 above the roof.
        Engine.RunFor(9);
        Assert.Equal(1, PlayerPrefs.GetInt("localPrisoners"));
        Animator icon = gui.GetChild(0).GetComponent<Animator>();
        Assert.True(icon.enabled && icon.GetBool("Play") && gui.GetChild(3).GetComponent<Animator>().GetBool("Play"));
        Assert.True(pod.parent.Find("Door").GetComponent<Animator>().GetBool("open") && pod.position.y > 7);
        // The private prisoners field of FloorManager is read through reflection.
        Assert.Equal(1, typeof(FloorManager).GetField("prisoners", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Tagged<FloorManager>("FloorManager")));
        Assert.Equal(2, Posted("Play_RescueIcon")); // the prisoner's and the exit door's
    }

    [Fact]
    public void NoActiveCompanionOrEntryDoorGiveFail()
    {
        Transform prisoner = null, entry = null;
        Text subtitle = null;
        TestLevel.Load(() =>
        {
            Level();
            // The unmet pickup means the companion is not active here.
            Pickup(V(0, 2));
            Companion(Floor(0), Vector3.zero);
            prisoner = PrisonerAt(V(3, -1));
            FailSays(entry = Door(false, V(-3, 2)).transform, "This is the way in");
            subtitle = Add<Text>("Subtitle", Gui("TutorialCanvas", 0));
            On<TutorialManager>(subtitle.transform.parent);
        });
        Engine.Step();
        TestLevel.Tap(entry.position);
        // Checked straight after the tap with no step, so the message appears during the tap
        // itself.
        Assert.Equal("This is the way in", subtitle.text);
        Engine.RunFor(1);
        TestLevel.Tap(prisoner.position);
        // Runs up to 600 steps, stopping at the first error sound.
        for (int i = 0; i < 600 && Posted("Play_Error_Rotation") == 0; i++) Engine.Step();
        Assert.Equal("Lennon must hack it", subtitle.text); // shown with the error sound
        Assert.Equal(0, Posted("Play_RescueIcon")); // the exit door counts no prisoner
    }

    static Dumbledoors Exit(int maxPrisoners, Action extra)
    {
        Dumbledoors exit = null;
        TestLevel.Load(() => { exit = Level(maxPrisoners); extra(); });
        Engine.Step();
        // The level's settings menu hides the finished screen at start.
        finished.SetActive(false);
        return exit;
    }

    [Fact]
    public void ExitDoorEndsLevelThroughRoof()
    {
        StatePatternEnemy guard = null;
        CompanionController lennon = null;
        Dumbledoors exit = Exit(3, () =>
        {
            lennon = Companion(Floor(0), V(-1, -3));
            // The bot on floor 1 is tagged Enemy and has a disabled StatePatternEnemy.
            Transform bot = Add("EnemyLazer", Floor(1), V(3, 3), typeof(NavMeshAgent), typeof(Animator));
            bot.tag = "Enemy";
            // Off: only its sleep is seen here, its patrol is the enemy tests'.
            (guard = Add<StatePatternEnemy>("Brain", bot)).enabled = false;
        });
        // These prefs are set after the load: this run counts 2, against a saved best of 1.
        PlayerPrefs.SetInt("localPrisoners", 2);
        PlayerPrefs.SetInt("PrisonersLevel001", 1);

        TestLevel.Tap(exit.transform.position);
        Engine.RunFor(30);
        // After 30 seconds the bots sleep, the player is above the roof and the companion is
        // parented directly to the player.
        Assert.True(!guard.activeBots && Player.position.y > 6);
        Assert.Equal(Player, lennon.transform.parent);
        Assert.Equal(1, PlayerPrefs.GetInt("LastLevelFinished"));
        // LastLevelFinished is 1, and the best is replaced by this run's 2.
        Assert.Equal(2, PlayerPrefs.GetInt("PrisonersLevel001"));
        Transform images = Tag("PrisonersImages").transform;
        // The finished screen is shown, image 1 is playing and image 4 is active.
        Assert.True(finished.activeSelf && images.GetChild(1).GetComponent<Animator>().GetBool("Play") && images.GetChild(4).gameObject.activeSelf);
    }

    [Fact]
    public void ExitKeepsBestAndShowsQuestText()
    {
        // maxPrisoners is 0, and no extra objects are added.
        Dumbledoors exit = Exit(0, () => { });
        GameObject quest = Tag("Level1FinishedText"), images = Tag("PrisonersImages");
        PlayerPrefs.SetInt("PrisonersLevel001", 3);
        PlayerPrefs.SetInt("localPrisoners", 1);

        TestLevel.Tap(exit.transform.position);
        Engine.RunFor(30);
        // The saved best of 3 is kept over this run's 1. The quest text is shown and the prisoner
        // images are hidden.
        Assert.Equal(3, PlayerPrefs.GetInt("PrisonersLevel001"));
        Assert.True(quest.activeSelf && !images.activeSelf);
    }
}
