/*
 * Builds enemies, waypoints and test-level props in code, runs frames, and checks each enemy's
 * current state, its transforms and animator flags, the player's death flags, posted sounds and
 * the camera. The constructor resets the engine, and xUnit creates a new instance for every test,
 * so each test starts from a fresh harness. Each enemy has two parts. Its NavMeshAgent root,
 * parentLAZER, moves and turns, while the child holding StatePatternEnemy carries the eyes,
 * trigger body and animator. Tests therefore read position and heading from parentLAZER and read
 * state from the component. Flat drops height so that arrivals are judged on the ground plane.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using TouchScript.Behaviors;
using Xunit;

/// <summary>Enemies, death and the camera, in the test level.</summary>
public class EnemyTests
{
    public EnemyTests() { Engine.Reset(); }

    /// <summary>
    /// These getters search on every access, so after a reload they return the new player and its
    /// animator.
    /// </summary>
    static GameObject Player { get { return GameObject.FindGameObjectWithTag("Player"); } }
    static Transform Floor(int n) { return GameObject.Find("Floor" + n).transform; }
    static Transform Container { get { return GameObject.FindGameObjectWithTag("CameraContainer").transform; } }
    static Animator PlayerAnim { get { return Player.GetComponentInChildren<Animator>(); } }

    /// <summary>An enemy as a level holds it: a root with the agent, and a child with the states,
    /// its eyes, a trigger body and particles.</summary>
    static StatePatternEnemy Enemy(string name, int floor, float x, float z, float yaw, bool shoot = false, bool guard = false)
    {
        var root = new GameObject(name, typeof(NavMeshAgent));
        root.transform.SetParent(Floor(floor), false);
        // Placed at local height 0.5 on the given floor. The yaw sets which way the enemy faces.
        root.transform.localPosition = new Vector3(x, 0.5f, z);
        root.transform.localEulerAngles = new Vector3(0, yaw, 0);
        var body = new GameObject("Enemy", typeof(MeshRenderer), typeof(BoxCollider), typeof(Animator));
        body.transform.SetParent(root.transform, false);
        body.GetComponent<BoxCollider>().isTrigger = true;
        var eyes = new GameObject("Eyes").transform;
        eyes.SetParent(body.transform, false);
        // The eyes sit 0.2 up and 0.6 ahead on local +z, so an enemy with yaw 0 looks along its
        // floor's +z.
        eyes.localPosition = new Vector3(0, 0.2f, 0.6f);
        var e = body.AddComponent<StatePatternEnemy>();
        e.eyes = eyes;
        e.parentLAZER = root;
        e.canShoot = shoot;
        e.isGuarding = guard;
        // The two particle systems are created at top level and then moved under the root.
        e.particle = new GameObject("Sparks", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        e.particle2 = new GameObject("Sparks2", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        e.particle.transform.SetParent(root.transform, false);
        e.particle2.transform.SetParent(root.transform, false);
        if (shoot)
        {
            // A shooter gets an inactive LazerShot template. The laser test looks for
            // "LazerShot(Clone)", the name Unity gives an instantiated copy. GameObject.Find skips
            // inactive objects, so it never returns the template itself.
            var shot = new GameObject("LazerShot", typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(LazerBehavior));
            shot.GetComponent<BoxCollider>().isTrigger = true;
            shot.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
            shot.SetActive(false);
            e.lazerShot = shot;
        }
        return e;
    }

    static Transform Waypoint(string name, int floor, float x, float z)
    {
        var w = new GameObject(name);
        w.tag = "Waypoint";
        w.transform.SetParent(Floor(floor), false);
        // Waypoints sit 0.1 above the floor, tagged Waypoint.
        w.transform.localPosition = new Vector3(x, 0.1f, z);
        return w.transform;
    }

    /// <summary>
    /// Ignores height, so a waypoint at y 0.1 and a root at y 0.5 can be compared within 0.2.
    /// </summary>
    static Vector3 Flat(Transform t) { return new Vector3(t.position.x, 0, t.position.z); }

    // The own floor's waypoints, in the order of their names' third character, back and forth.
    [Fact]
    public void EnemyPatrolsItsOwnFloorsWaypointsInOrder()
    {
        StatePatternEnemy e = null;
        var points = new List<Transform>();
        TestLevel.Load(() =>
        {
            // Added out of order, with third characters 3, 1, 0 and 2. Wd0 sorts first but is on
            // floor 0, so on floor 1 the expected order is Wc1, Wa2, Wb3 and then back.
            points.Add(Waypoint("Wb3", 1, 3, 3));
            points.Add(Waypoint("Wc1", 1, -3, -3));
            points.Add(Waypoint("Wd0", 0, -3, 3));
            points.Add(Waypoint("Wa2", 1, 3, -3));
            // The enemy starts at (-3, -2), 1 unit from Wc1, so the first recorded arrival is Wc1.
            e = Enemy("EnemyCatch1", 1, -3, -2, 0);
        });
        var seen = new List<string>();
        // Over 800 steps, a name is recorded when the enemy comes within 0.2 of that waypoint. A
        // repeat of the last name is skipped, so standing at a waypoint counts once.
        for (int i = 0; i < 800; i++)
        {
            Engine.Step();
            foreach (Transform w in points)
                if (Vector3.Distance(Flat(w), Flat(e.parentLAZER.transform)) < 0.2f && (seen.Count == 0 || seen[seen.Count - 1] != w.name))
                    seen.Add(w.name);
        }
        Assert.Equal(new[] { "Wc1", "Wa2", "Wb3", "Wa2", "Wc1" }, seen.GetRange(0, 5));
    }

    // At a waypoint the enemy stands and turns the short way toward the next, then walks on.
    [Fact]
    public void EnemyTurnsTowardTheNextWaypointBeforeWalkingOn()
    {
        StatePatternEnemy e = null;
        TestLevel.Load(() =>
        {
            // The enemy starts on Wa1 facing yaw 0. Wa2 lies along -x, a heading of 270.
            e = Enemy("EnemyCatch1", 1, 3, -3, 0);
            Waypoint("Wa1", 1, 3, -3);
            Waypoint("Wa2", 1, -3, -3);
        });
        Transform t = e.parentLAZER.transform;
        Engine.RunFor(0.5f);
        // The short way from 0 to 270 is minus 90, counting down from 360. At 0.5 seconds the
        // heading is between 300 and 330, and x is still 3 because the enemy has not started
        // walking.
        Assert.InRange(t.eulerAngles.y, 300f, 330f);
        Assert.Equal(3f, t.position.x, 2);
        Engine.RunFor(1);
        // By 1.5 seconds the heading is 270 and the enemy has walked past x 2.5.
        Assert.Equal(270f, t.eulerAngles.y, 0);
        Assert.True(t.position.x < 2.5f);
    }

    // A waypoint out of reach (a level up) leaves a back-and-forth and a round patroller on patrol.
    [Fact]
    public void EnemiesWithNoReachableWaypointKeepPatrolling()
    {
        StatePatternEnemy back = null, round = null;
        TestLevel.Load(() =>
        {
            back = Enemy("EnemyCatch1", 1, -3, -2, 0);
            round = Enemy("EnemyCatch2", 1, 3, -2, 0);
            back.cirkularPatrol = false;
            // Wa1 is raised 2 units, to y 2.1. The back-and-forth enemy has cirkularPatrol turned
            // off, while the round patroller keeps its default.
            Waypoint("Wa1", 1, 0, 3).localPosition += Vector3.up * 2;
        });
        Engine.RunFor(1);
        // Assert.Same checks that currentState is the same object as the enemy's patrol state.
        Assert.Same(back.patrolState, back.currentState);
        Assert.Same(round.patrolState, round.currentState);
    }

    // Sight of the player starts a chase that ends in the catch.
    [Fact]
    public void EnemyThatSeesThePlayerChasesAndCatchesIt()
    {
        StatePatternEnemy e = null;
        // Placed on floor 0 at (0, 3) with yaw 180, so its eyes face -z.
        TestLevel.Load(() => e = Enemy("EnemyCatch1", 0, 0, 3, 180));
        Engine.RunFor(1.5f);

        // e.transform is the body under the root, so the distance follows the root's movement.
        Assert.True(Vector3.Distance(Flat(e.transform), Flat(Player.transform)) < 1f);
        Assert.True(e.animator.GetBool("detect"));
        Assert.True(e.animator.GetBool("attack"));
        Assert.True(PlayerAnim.GetBool("DeathCatch"));
        Assert.Contains(AkSoundEngine.PostedEvents, s => s.name == "Play_DieElectric_WhenKilledBySpiderEnemy");
    }

    // A chaser and a shooter that lose the player search on the spot, then patrol again.
    [Fact]
    public void EnemiesThatLoseThePlayerSearchThenPatrolAgain()
    {
        StatePatternEnemy chaser = null, shooter = null;
        TestLevel.Load(() =>
        {
            chaser = Enemy("EnemyCatch1", 0, -4, -3, 90);
            // The chaser starts at (-4, -3) facing +x and the shooter at (0, 1.5) facing -z. Both
            // have a sight range of 4, and the chaser's speed is set to 1.
            shooter = Enemy("EnemyLazer1", 0, 0, 1.5f, 180, shoot: true);
            chaser.sightRange = shooter.sightRange = 4;
            chaser.chaseSpeed = 1;
            Waypoint("Wa1", 0, -4.5f, 1);
            Waypoint("Wa2", 0, -4.5f, 4.5f);
        });
        Engine.Step();
        Assert.Same(chaser.chaseState, chaser.currentState);
        // The tap walks the player toward (4.5, -4.5). After 3.5 seconds both enemies are alert,
        // and after 4 more both are back on patrol, with no laser death.
        TestLevel.Tap(new Vector3(4.5f, 0.1f, -4.5f));
        Engine.RunFor(3.5f);

        Assert.Same(chaser.alertState, chaser.currentState);
        Assert.Same(shooter.alertState, shooter.currentState);
        Engine.RunFor(4f);
        Assert.Same(chaser.patrolState, chaser.currentState);
        Assert.Same(shooter.patrolState, shooter.currentState);
        Assert.False(PlayerAnim.GetBool("DeathLaser"));
    }

    // A shooter's laser flies to the player and kills it; the bots then sleep.
    [Fact]
    public void ShootersLaserFliesToThePlayerAndKillsIt()
    {
        StatePatternEnemy e = null;
        TestLevel.Load(() => e = Enemy("EnemyLazer1", 0, -4, -3, 90, shoot: true));
        // After 10 steps a shot clone exists and is already past x -3, ahead of the shooter's x of
        // -4 along its +x heading.
        Engine.Step(10);
        GameObject shot = GameObject.Find("LazerShot(Clone)");
        Assert.NotNull(shot);
        Assert.True(shot.transform.position.x > -3f);
        Engine.RunFor(0.5f);

        // Within 0.5 more seconds the shot is gone, DeathLaser is set, the sound is posted and
        // activeBots is false.
        Assert.Null(GameObject.Find("LazerShot(Clone)"));
        Assert.True(PlayerAnim.GetBool("DeathLaser"));
        Assert.Contains(AkSoundEngine.PostedEvents, s => s.name == "Play_DeathShoot_KilledByFlyingEnemy");
        Assert.False(e.activeBots);
    }

    // A guard stands 2 s, then turns round.
    [Fact]
    public void GuardTurnsHalfRoundAfterTwoSeconds()
    {
        StatePatternEnemy e = null;
        TestLevel.Load(() => e = Enemy("EnemyCatch1", 1, 0, 0, 0, guard: true));
        Engine.RunFor(1.9f);
        // localEulerAngles is measured against the floor. The guard is unturned at 1.9 seconds and
        // has turned a total of 180 by 3.2 seconds.
        Assert.Equal(0f, e.parentLAZER.transform.localEulerAngles.y, 0);
        Engine.RunFor(1.3f);
        Assert.Equal(180f, e.parentLAZER.transform.localEulerAngles.y, 0);
    }

    // The agent rests while the enemy's own floor turns, then the patrol goes on.
    [Fact]
    public void EnemyAgentIsOffWhileItsFloorTurnsThenPatrolsOn()
    {
        StatePatternEnemy e = null;
        var points = new List<Transform>();
        TestLevel.Load(() =>
        {
            // A pan gesture is added to floor 1 so the drag can turn it.
            Floor(1).gameObject.AddComponent<SimplePanGesture>();
            e = Enemy("EnemyCatch1", 1, -3, -2, 0);
            points.Add(Waypoint("Wa1", 1, -3, 3));
            points.Add(Waypoint("Wa2", 1, 3, 3));
        });
        Engine.Step();
        NavMeshAgent agent = e.parentLAZER.GetComponent<NavMeshAgent>();
        // A 300-pixel drag starting 4 units in front of floor 1's origin. The agent is already off
        // right after Drag, before any step. After 2 seconds the agent is back on and the floor
        // sits at 270.
        TestLevel.Drag(Floor(1).position + new Vector3(0, 0.1f, -4), new Vector2(300, 0), 30);
        Assert.False(agent.enabled);
        Engine.RunFor(2);
        Assert.True(agent.enabled);
        Assert.Equal(270f, Floor(1).localEulerAngles.y, 0);

        var reached = new HashSet<string>();
        // Over 900 steps, each waypoint only has to be reached once, in any order.
        for (int i = 0; i < 900; i++)
        {
            Engine.Step();
            foreach (Transform w in points)
                if (Vector3.Distance(Flat(w), Flat(e.parentLAZER.transform)) < 0.2f)
                    reached.Add(w.name);
        }
        Assert.Equal(2, reached.Count);
    }

    static void FadeImage()
    {
        // The fade image starts as transparent black and disabled, with a ScreenFader on the same
        // object.
        var fade = new GameObject("FadeImg", typeof(Image));
        fade.tag = "FadeImg";
        fade.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        fade.GetComponent<Image>().enabled = false;
        fade.AddComponent<ScreenFader>();
    }

    // Caught from behind, the player dies, the screen fades to black and the level reloads.
    [Fact]
    public void CaughtPlayerDiesFadesToBlackAndLevelReloads()
    {
        TestLevel.Load(() =>
        {
            FadeImage();
            // Placed on floor 0 at (0, -4.5) facing +z.
            Enemy("EnemyCatch1", 0, 0, -4.5f, 0);
        });
        // These references are taken before the death because the reload replaces these objects.
        Image fade = GameObject.FindGameObjectWithTag("FadeImg").GetComponent<Image>();
        GameObject player = Player;
        Animator anim = PlayerAnim;
        InputController input = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
        Engine.RunFor(0.5f);
        // Within 0.5 seconds input is disabled, the player's NavMeshAgent has been removed and
        // DeathCatchForward is set.
        Assert.True(input.isDisabled);
        Assert.Null(player.GetComponent<NavMeshAgent>());
        Assert.True(anim.GetBool("DeathCatchForward"));
        Engine.RunFor(2f);

        // After 2 more seconds the fade image is enabled and fully opaque black.
        Assert.True(fade.enabled);
        Assert.Equal(Color.black, fade.color);
        // player == null uses Unity's overloaded equality for a destroyed object. The Player
        // getter then finds the reloaded player, and Level001 is the loaded level again.
        Assert.True(player == null);
        Assert.NotNull(Player);
        Assert.Equal("Level001", Application.loadedLevelName);
    }

    // A walk turns the camera round to the player's side of the tower; a pan on the base
    // turns it on from there.
    [Fact]
    public void WalkTurnsTheCameraToThePlayersSideThenBasePanTurnsIt()
    {
        TestLevel.Load(() =>
        {
            // A 14 by 14 base at y -1 with a pan gesture and FloorBasePanController.
            var floorBase = new GameObject("Base", typeof(BoxCollider), typeof(SimplePanGesture), typeof(FloorBasePanController));
            floorBase.GetComponent<BoxCollider>().size = new Vector3(14, 1, 14);
            floorBase.transform.position = new Vector3(0, -1, 0);
        });
        Engine.Step();
        // A tap at (4, 0) should leave the camera beyond x 12 on that side, and a tap at (0, 4)
        // should leave it beyond z 12.
        TestLevel.Tap(new Vector3(4, 0.1f, 0));
        Engine.RunFor(4);

        Assert.True(Camera.main.transform.position.x > 12f);
        // The next walk begins with the camera caught up.
        TestLevel.Tap(new Vector3(0, 0.1f, 4));
        Engine.RunFor(4);
        Assert.True(Camera.main.transform.position.z > 12f);

        Quaternion before = Container.rotation;
        // A 200-pixel drag on the base's +z edge at z 7. The container's turn is measured as the
        // angle between quaternions, so it passes anywhere from 80 to 100 degrees.
        TestLevel.Drag(new Vector3(0, -1, 7), new Vector2(200, 0), 30);
        Engine.RunFor(1);
        Assert.InRange(Quaternion.Angle(Container.rotation, before), 80f, 100f);
    }

    // The glove's cinematic zooms in and back out; a camera pan is refused while zoomed in.
    [Fact]
    public void CinematicZoomsInAndBackAndBlocksCameraPans()
    {
        TestLevel.Load(() =>
        {
            // Floor 0 gets a FlickGesture, and an object with the LevelEditor tag is added.
            Floor(0).gameObject.AddComponent<FlickGesture>();
            new GameObject("EditorBlock").tag = "LevelEditor";
            // The glove is on layer Module so taps can hit it. It carries an InteractionZone with
            // InteractionPoint, LookAtPoint and MeshParent, and the InteractionPoint is then moved
            // to world (0, 0.75, -3.5).
            var glove = new GameObject("GlovePickup", typeof(BoxCollider));
            glove.layer = LayerMask.NameToLayer("Module");
            glove.transform.SetParent(Floor(0), false);
            glove.transform.localPosition = new Vector3(0, 0.5f, -4.5f);
            var zone = new GameObject("InteractionZone").transform;
            zone.SetParent(glove.transform, false);
            foreach (string n in new[] { "InteractionPoint", "LookAtPoint", "MeshParent" })
                new GameObject(n).transform.SetParent(zone, false);
            zone.FindChild("InteractionPoint").position = new Vector3(0, 0.75f, -3.5f);
            new GameObject("Glove").transform.SetParent(zone.FindChild("MeshParent"), false);
            glove.AddComponent<GlovePickup>();
            var floorBase = new GameObject("Base", typeof(BoxCollider), typeof(SimplePanGesture));
            floorBase.GetComponent<BoxCollider>().size = new Vector3(10, 1, 10);
            floorBase.transform.position = new Vector3(0, -1, 0);
            floorBase.AddComponent<FloorBasePanController>();
        });
        Engine.Step();
        // far is the camera's starting local position. Zooming in is judged as the length dropping
        // below 80 percent of far's length.
        Vector3 far = Camera.main.transform.localPosition;
        TestLevel.Tap(new Vector3(0, 0.5f, -4.5f));
        Engine.RunFor(1.5f);

        Assert.True(Camera.main.transform.localPosition.magnitude < far.magnitude * 0.8f);
        // A drag on the base while zoomed in leaves the container's yaw at 0.
        TestLevel.Drag(new Vector3(0, -1, -5.1f), new Vector2(200, 0), 10);
        Assert.Equal(0f, Container.eulerAngles.y, 0);
        Engine.RunFor(2.5f);

        // After 2.5 seconds the camera is back exactly at far, and the same drag now turns the
        // container to 90.
        Assert.Equal(far, Camera.main.transform.localPosition);
        TestLevel.Drag(new Vector3(0, -1, -5.1f), new Vector2(200, 0), 10);
        Engine.RunFor(1f);
        Assert.Equal(90f, Container.eulerAngles.y, 0);
    }
}
