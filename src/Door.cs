/*
 * A force-field door that wires only to computers and toggles on each Activate, using its
 * NavMeshObstacle's enabled flag as its on/off state. Awake caches the animator, the obstacle and
 * two particle systems from the door object. Start can shut the field down silently, then turns
 * sounds on for later toggles.
 */
using UnityEngine;

/*
Changes and Additions to the WirePart class
 */
public class Door : WirePart, IFloorCallbacks, Activateable
{
	public GameObject door;
	public bool startDisabled;
    private Animator anim;
    private InputController inputController;
    private ParticleSystem particles;
    private ParticleSystem sparks;
    private NavMeshObstacle obstacle;
    /// <summary>
    /// Stays false through Start's initial Shutdown, so a door that starts disabled makes no sound.
    /// </summary>
    private bool playSounds = false;

	/// <summary>
	/// Search range reported for doors; a computer reports 0.8.
	/// </summary>
	private float BsearchRange = 0.3f;


    new void Awake()
    {
        base.Awake();
		anim = GetComponentInChildren<Animator>();
		obstacle = door.GetComponentInChildren <NavMeshObstacle>();
		particles = door.transform.FindChild("Particle System").GetComponent<ParticleSystem>();
		sparks = door.transform.FindChild("Sparks").GetComponent<ParticleSystem>();
    }

    void Start()
    {
		base.Start();
		if (startDisabled) {
			Shutdown();		
		}

        playSounds = true;
    }

	protected override float getSearchRange() { return BsearchRange; }


	public void Activate() 
	{
		if (door != null) 
		{
			// An enabled obstacle means the field is up, so Activate takes it down; otherwise it
			// brings the field back.
			if (obstacle.enabled)
			{
				Shutdown ();			
			}
			else
			{
                PowerUp ();			
			}
		
		}
        
		
	}
	private void Shutdown()
    {
        if (playSounds)
        {

            am.TriggerEvent("Play_Forcefield_Up");
        }
		anim.SetBool("shutdown", true);
		obstacle.enabled = false;
        particles.Stop();
        // Turning off the particles' collider goes with disabling the obstacle so the field stops
        // blocking.
        particles.GetComponent<BoxCollider>().enabled = false;
        sparks.Stop();
		
	}
	private void PowerUp()
	{
        if (playSounds)
        {
            am.TriggerEvent("Play_Forcefield_Down");
        }
        obstacle.enabled = true;
        particles.Play();
        particles.GetComponent<BoxCollider>().enabled = true;
        sparks.Play();
		anim.SetBool("shutdown", false);
	}

	protected override void InactiveWireColor() 
	{
	}
	protected override void ActiveWireColor() 
	{
	}
    protected override bool validConnection(GameObject endPoint)
    {
		// Only objects with a ComputerScript component are valid wire targets.
		return endPoint.GetComponent<ComputerScript>() ? true : false;
    }
}
