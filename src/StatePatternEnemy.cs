/*
 * Hosts one enemy, builds its five state objects in Awake and calls the current state's
 * UpdateState each frame while activeBots is true. The states read and write the shared fields
 * here, including currentState, nextWayPoint, oneShot, chaseTarget and shootTowards. Start picks
 * guard or patrol, reads the floor number, then collects this floor's waypoints and picks the
 * starting index, in that order. Floor rotation events disable the NavMeshAgent on this enemy's
 * floor. ShootLazer spawns shots that report a player hit back by clearing activeBots.
 */
using UnityEngine;
using System.Collections;

public class StatePatternEnemy : MonoBehaviour, IFloorCallbacks {
    [HideInInspector]
    public int floorNumber = 1;
    [HideInInspector]
    public bool oneShot = true;
    [HideInInspector]
    public bool activeBots = true;

    //-------Script references--------
    [Header("Technical setup")]
    private FloorManager floorManager;
    public Transform eyes;
    public GameObject lazerShot;
    public GameObject parentLAZER;
    public ParticleSystem particle;
    public ParticleSystem particle2;
    /// <summary>
    /// Picks the reaction to a sighting: shooters switch to the shoot state, and all others trigger
    /// the detect animation and chase.
    /// </summary>
    public bool canShoot;
    public bool isGuarding;

    private PlayerController player;
    [HideInInspector]
    public Transform[] wayPoints;
    [HideInInspector]
    public Transform chaseTarget;
    [HideInInspector]
    public LineRenderer lineRenderer;
    [HideInInspector]
    public Transform shootTowards;

    //------State pattern--------
    [HideInInspector]
    public IEnemyState currentState;
    [HideInInspector]
    public PatrolState patrolState;
    [HideInInspector]
    public AlertState alertState;
    [HideInInspector]
    public ChaseState chaseState;
    [HideInInspector]
    public ShootState shootState;
    [HideInInspector]
    public GuardState guardState;

    //------Navmesh--------
    [HideInInspector]
    public NavMeshAgent navmeshAgent;
    [HideInInspector]
    public int nextWayPoint;

    //------Animation--------
    [HideInInspector]
    public Animator animator;

    //------Sound--------
    [HideInInspector]
    public AudioManager am;



    //-------Patrol behavior Settings--------

    public bool cirkularPatrol = true;
    [Tooltip("Only needed if cirkular Patrol is on")]
    public bool clockWise = true;
    [Header("Patrol setup")]
    public float sightRange = 1000.0f;
    public float patrolRotationSpeed = 1.0f;
    public float patrolspeed = 3.5f;

    //-------Alert behavior Settings------
    [Header("Alert setup")]
    public float searchingTurnSpeed = 180.0f;
    public float searchingDuration = 4.0f;

    //-------Chase behavior Settings------
    [Header("Chase setup")]
    public float chaseDuration = 2.0f;
    public float chaseSpeed = 5.0f;

    //-------Shoot behavior Settings------
    [Header("Shoot setup")]
    [Tooltip("Only needed if enemy can shoot")]
    public float reloadTime = 1.0f;
    public float speedOfShot = 10.0f;


    void Awake() {
        //--------Assign State pattern------
        am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();
        patrolState = new PatrolState(this);
        alertState = new AlertState(this);
        chaseState = new ChaseState(this);
        shootState = new ShootState(this);
        guardState = new GuardState(this);
        navmeshAgent = GetComponentInParent<NavMeshAgent>();
        lineRenderer = GetComponent<LineRenderer>();
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        // The animator is looked up under the parent, not under this object.
        animator = transform.parent.GetComponentInChildren<Animator>();
    }
    void Start() {
        if (!isGuarding) {
            currentState = patrolState;
        } else {
            currentState = guardState;
        }
        floorManager = GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>();
        floorManager.Subscribe(this);

        navmeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
        // floorNumber must be read before FindWaypoints, which filters by it.
        floorNumber = gameObject.GetComponentInParent<FloorController>().floorNumber;
        NestToRoot();
        FindWaypoints();
        // Runs after FindWaypoints, because it indexes the finished wayPoints array.
        FindNextWaypoint();
        if (!canShoot) {
            particle.Stop();
            particle2.Stop();
        }
    }

    void Update() {
        if (activeBots) {
            currentState.UpdateState();
        } else {
            canShoot = false;
            // Stop is only called while the agent is on a NavMesh. The agent is off the mesh, for
            // example, while disabled during a floor rotation.
            if (navmeshAgent.isOnNavMesh) {
                navmeshAgent.Stop();
            }
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
            // The parent's name prefix chooses how the player dies, by laser contact or by being
            // caught. A parent matching neither prefix kills nobody.
            if (transform.parent.name.StartsWith("EnemyLazer")) {
                player.KillPlayer("LazerHit", parentLAZER.transform);
            }
            if (transform.parent.name.StartsWith("EnemyCatch")) {
                animator.SetTrigger("attack");
                parentLAZER.GetComponent<NavMeshAgent>().enabled = false;
                if (player.GetComponent<NavMeshAgent>() != null) {
                    player.transform.GetComponent<NavMeshAgent>().enabled = false;
                }
                player.KillPlayer("CatchHit", parentLAZER.transform);
                GameObject.FindGameObjectWithTag("VegaSpark").GetComponent<ParticleSystem>().Play();
            }
            // Only player contacts reach the current state.
            currentState.OnTriggerEnter(other);
        }
    }

    void OnDestroy() {
    }

    /// <summary>
    /// Events for other floors are ignored. The agent is off while this floor turns and back on
    /// once it stops.
    /// </summary>
    public void FloorStartRotating(int floorNumber, bool clockwise) {
        if (this.floorNumber == floorNumber) {
            navmeshAgent.enabled = false;
        }
    }

    public void FloorStopRotating(int floorNumber, bool clockwise) {
        if (this.floorNumber == floorNumber) {
            navmeshAgent.enabled = true;
        }
    }

    /// <summary>
    /// Spawns a shot at the eyes and orients it by heading. Headings in (55,135) or (220,300) set z
    /// to 90, and any other heading sets x to 90.
    /// </summary>
    public void ShootLazer(Vector3 hit) {
        GameObject shot = (GameObject)Instantiate(lazerShot, eyes.transform.position, Quaternion.Euler(Vector3.zero));
        shot.transform.parent = eyes.transform;
        if ((navmeshAgent.transform.eulerAngles.y % 360 < 135 && navmeshAgent.transform.eulerAngles.y  % 360 > 55) || (navmeshAgent.transform.eulerAngles.y % 360 < 300 && navmeshAgent.transform.eulerAngles.y  %360 > 220)) {
            shot.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
        } else
            shot.transform.eulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
        shot.SetActive(true);
        // Direction, speed and shooter reach LazerBehavior by message while the shot is still
        // parented at the eyes.
        shot.SendMessage("setDirection", hit);
        shot.SendMessage("setSpeed", speedOfShot);
        shot.SendMessage("whosYourDaddy", this.gameObject);
        // Unparenting lets the shot travel independently of the enemy's movement.
        shot.transform.parent = null;
        oneShot = false;
    }

    /// <summary>
    /// Draws a two-point line in steps of one tenth of the offset between the eyes and
    /// shootTowards, redrawing every 0.01 seconds, then hides it.
    /// </summary>
    private IEnumerator ShowLazer() {
        lineRenderer.SetVertexCount(2);
        lineRenderer.SetWidth(.2f, .2f);
        Vector3 oldPos = eyes.transform.position;
        Vector3 newPos = eyes.transform.position + ((eyes.transform.position - shootTowards.position) / 10);
        lineRenderer.enabled = true;
        for (float i = 0; i < 1; i += 0.1f) {
            yield return new WaitForSeconds(0.01f);
            lineRenderer.SetPosition(0, oldPos);
            lineRenderer.SetPosition(1, newPos);
            oldPos = newPos;
            newPos = newPos - ((eyes.transform.position - shootTowards.position) / 10);
        }
        lineRenderer.enabled = false;
    }

    private void NestToRoot() {
        this.transform.parent = GetComponentInParent<Transform>().transform;
    }

    /// <summary>
    /// Keeps each Waypoint-tagged object whose FloorController parent matches floorNumber. The
    /// matches are packed into an exactly sized array, sorted by name, and their transforms are
    /// stored.
    /// </summary>
    private void FindWaypoints() {
        GameObject[] allWayPoints = GameObject.FindGameObjectsWithTag("Waypoint");
        GameObject[] wayPointBuffer = new GameObject[allWayPoints.Length];
        int found = 0;
        for (int i = 0; i < allWayPoints.Length; i++) {
            // Every tagged waypoint needs a FloorController above it.
            if (allWayPoints[i].GetComponentInParent<FloorController>().floorNumber == floorNumber) {
                wayPointBuffer[found] = allWayPoints[i];
                found += 1;
            }
        }
        GameObject[] floorWayPoints = new GameObject[found];
        for (int i = 0; i < found; i++) {
            floorWayPoints[i] = wayPointBuffer[i];
        }

        BubbleSortGOArray(floorWayPoints);

        wayPoints = new Transform[found];

        for (int i = 0; i < found; i++) {
            wayPoints[i] = floorWayPoints[i].transform;
        }
        // If any waypoint belongs to another floor, circular patrol is turned off and the enemy
        // uses back-and-forth patrol.
        if (wayPoints.Length < allWayPoints.Length) // Enemy should NOT patrol around the floor
        {
            cirkularPatrol = false;
        }

    }

    /// <summary>
    /// Sorts in place by the third character of each name only, so every name needs at least three
    /// characters. For example, W_3, W_1, W_2 become W_1, W_2, W_3.
    /// </summary>
    private void BubbleSortGOArray(GameObject[] wayPoints) {
        int length = wayPoints.Length;
        bool flag = true;
        while (flag) {
            flag = false;
            for (int i = 0; i < length - 1; i++) {
                if (wayPoints[i].name[2] > wayPoints[i + 1].name[2]) {
                    GameObject temp = wayPoints[i];
                    wayPoints[i] = wayPoints[i + 1];
                    wayPoints[i + 1] = temp;
                    flag = true;
                }
            }
        }
    }

    /// <summary>
    /// Starts at the nearest waypoint within 1000 units, or at index 0 if none is that close. For
    /// parents named Module1 or Module2 going counter-clockwise, or Module3 to Module5 going
    /// clockwise, it picks the nearest waypoint at a different position instead.
    /// </summary>
    private void FindNextWaypoint() {
        Transform nearestWayPoint = this.transform;
        float dist = 1000f;
        for (int i = 0; i < wayPoints.Length; i++) {
            if (Vector3.Distance(transform.position, wayPoints[i].position) < dist) {
                nearestWayPoint = wayPoints[i];
                nextWayPoint = i;
                dist = Vector3.Distance(transform.position, wayPoints[i].position);
            }
        }
        string moduleName = transform.parent.name;
        if (((moduleName == "Module1" || moduleName == "Module2") && !clockWise) || ((moduleName == "Module3" || moduleName == "Module4" || moduleName == "Module5") && clockWise)) {
            dist = 1000f;
            for (int i = 0; i < wayPoints.Length; ++i) {
                if (Vector3.Distance(transform.position, wayPoints[i].position) < dist && wayPoints[i].position != nearestWayPoint.position) {
                    nextWayPoint = i;
                    dist = Vector3.Distance(transform.position, wayPoints[i].position);
                }
            }
        }
    }
}
