/*
 * Drives the player's Animator from the parent navigation agent and from floor-rotation callbacks.
 * Start finds the audio and floor managers by tag and subscribes this component to floor events.
 * Update feeds a normalized movement speed into the "velocity" parameter unless the player
 * controller reports an action in progress. When an unlocked floor starts or stops rotating, the
 * "FloorRotating" flag is set and the "Arms" layer weight is blended toward 1 or 0 by one
 * coroutine, whose handle is replaced on each change.
 */
using UnityEngine;
using System.Collections;

public class PlayerAnimation : MonoBehaviour, IFloorCallbacks
{
	private NavMeshAgent navAgent;
	private Animator anim;
	private PlayerController player;
	private AudioManager am;
    private FloorManager fm;
    private Coroutine armRoutine;

    void Start()
	{
        am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();
		navAgent = GetComponentInParent<NavMeshAgent>();
		anim = GetComponent<Animator>();
		player = GetComponentInParent<PlayerController>();
		GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>().Subscribe(this);
        fm = GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>();
    }

	void Update()
	{
		if (navAgent != null)
		{
			// Speed is the agent velocity magnitude divided by runSpeed, so moving at 2 with
			// runSpeed 4 gives 0.5, and full run speed gives 1.
			float movementSpeed = Vector3.Distance(Vector3.zero, navAgent.velocity) / player.runSpeed;
			// During an action the parameter keeps its last value; the controller sets it to 0
			// when the action begins.
			if (!player.actionInProgress)
			{
				anim.SetFloat("velocity", movementSpeed);
			}
		}
	}

	public void FloorStartRotating(int floorNumber, bool clockwise)
	{
        // Any floor that is not locked triggers this; the floor number is not compared with the
        // player's own floor here.
        if (!fm.IsFloorLocked(floorNumber))
        {
            anim.SetBool("FloorRotating", true);
            // Stopping the previous blend keeps two coroutines from writing the layer weight at
            // once; the new blend starts from whatever weight the old one had reached.
            if (armRoutine != null)
            {
                StopCoroutine(armRoutine);
            }
            armRoutine = StartCoroutine(SmoothWeight(anim.GetLayerWeight(anim.GetLayerIndex("Arms")), 1, "Arms"));
        }
	}

	public void FloorStopRotating(int floorNumber, bool clockwise)
	{
        if (!fm.IsFloorLocked(floorNumber))
        {
            if (armRoutine != null)
            {
                StopCoroutine(armRoutine);
            }
            armRoutine = StartCoroutine(SmoothWeight(anim.GetLayerWeight(anim.GetLayerIndex("Arms")), 0, "Arms", 0.25f));
            anim.SetBool("FloorRotating", false);
        }
	}

    public void NewEvent()
    {
        am.TriggerEvent("Play_Run",gameObject);
    }
    /// <summary>
    /// Moves the layer weight from 'from' to 'to' over 0.5 s after the optional delay. Mathf.Lerp
    /// clamps its factor at 1, so the weight reaches exactly 'to' and the loop ends. With from 0.4
    /// and to 1, the weight is 0.7 after 0.25 s.
    /// </summary>
    IEnumerator SmoothWeight(float from , float to, string layerName,float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        float startTime = Time.time;
        float weight = from;
        while(weight != to)
        {
            weight = Mathf.Lerp(from,to, (Time.time - startTime)/0.5f);
            anim.SetLayerWeight(anim.GetLayerIndex(layerName), weight);
            yield return null;
        }
        yield return null;
    }


}
