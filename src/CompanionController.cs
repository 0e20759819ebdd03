/*
 * Drives a navmesh companion that either runs queued move-then-act tasks or trails an anchor
 * object near the player. MoveTo queues a destination with an optional coroutine, and Update
 * starts one task at a time when idle. AreWeThereYet steers to the destination, runs the
 * coroutine, then calls ActionDone to restore the stopping distance and free the companion. With
 * nothing running, FollowPlayer re-targets the anchor, and WaitForCompanion lets other coroutines
 * wait until the queue drains.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CompanionController : MonoBehaviour 
{
	NavMeshAgent navmeshagent;
	GameObject player;
	GameObject anchor;
	FloorManager floorManager;
	Animator anim;
	AudioManager am;

	public float speed = 0.005f;
	public GameObject glow;
	/// <summary>
	/// Stopping distance read in Awake; FollowPlayer and task starts overwrite it, and ActionDone
	/// puts it back.
	/// </summary>
	float cachedStoppingDistance;


	/// <summary>
	/// True from dequeue until ActionDone; while set, Update starts no new task and FollowPlayer
	/// does nothing.
	/// </summary>
	public bool actionInProgress;
	/// <summary>
	/// Set as soon as a task is queued and cleared on arrival, so following stops while a queued
	/// move is pending or underway.
	/// </summary>
	public bool moveInProgress;

	public GameObject scan;


	/// <summary>
	/// When false, MoveTo drops new tasks, Update starts none and FollowPlayer stops re-targeting.
	/// </summary>
	bool bActivated = true;


	/// <summary>
	/// Set by ShotOut; Update then orbits the player each frame and raises the object by speed.
	/// </summary>
	public bool rotateAround = false;

	/// <summary>
	/// One queued task: where to walk and which coroutine to run there; a null coroutine is swapped
	/// for Empty.
	/// </summary>
	struct Action
	{
		public Vector3 destination;
		public IEnumerator action;
	}

	Action currentAction;
	Queue<Action> actions;


	void Awake()
	{
		actions = new Queue<Action> ();
		navmeshagent = GetComponent<NavMeshAgent>();
		anim = GetComponentInChildren<Animator> ();
		player = GameObject.FindGameObjectWithTag("Player");
		anchor = GameObject.FindGameObjectWithTag("CompanionAnchor");
		cachedStoppingDistance = navmeshagent.stoppingDistance;
		navmeshagent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
		scan.SetActive(false);
		am = GameObject.FindGameObjectWithTag ("AudioController").GetComponent<AudioManager> ();
		floorManager = GameObject.FindGameObjectWithTag ("FloorManager").GetComponent<FloorManager>();
	}

	public void Inactive()
	{
		anim.enabled = false;
		foreach (ParticleSystem part in GetComponentsInChildren<ParticleSystem>()) 
		{
			part.Stop ();
		}
		glow.SetActive (false);
	}

	public void Activate()
	{
		anim.enabled = true;
		foreach (ParticleSystem part in GetComponentsInChildren<ParticleSystem>()) 
		{
			part.Play ();
		}
		glow.SetActive (true);
	}

	void FixedUpdate()
	{
		// Locks all floors whenever the companion's root transform differs from the player's, and
		// unlocks them otherwise, checked every physics step.
		if (transform.root != player.transform.root) 
		{
			floorManager.LockAllFloors ();
		} 
		else 
		{
			floorManager.UnlockAllFloors ();
		}
	}

	public void ShotOut(int rescued)
	{
		rotateAround = true;
		// Only a count of 3 speeds up the climb and plays the sound; any other value starts the
		// orbit at the current speed.
		if (rescued == 3) 
		{
			speed = 0.15f;
			am.TriggerEvent ("Play_Lennon_ShotOut");
		}
	}
		

	void Update () 
	{

		if (rotateAround) 
		{
			transform.RotateAround (player.transform.position, Vector3.up, Time.deltaTime * -200);
			// The lift is applied per frame, not scaled by time: at speed 0.15 the companion rises
			// 0.15 units each frame.
			transform.position = new Vector3 (transform.position.x, transform.position.y + speed, transform.position.z);
		}

		// Runs FollowPlayer when no task can start, including while tasks wait on an inactive
		// companion or one off the navmesh.
		if(actionInProgress == false && actions.Count > 0 && GetActivated() == true && navmeshagent.isOnNavMesh == true)
		{
			actionInProgress = true;
			moveInProgress = true;
			currentAction = actions.Dequeue();
			
			// Zero stopping distance lets the agent get within AreWeThereYet's 0.1 arrival radius.
			navmeshagent.stoppingDistance = 0.0f;
			navmeshagent.SetDestination(currentAction.destination);
			if(object.ReferenceEquals(currentAction.action,null))
			{
				StartCoroutine(AreWeThereYet(currentAction.destination, Empty()));
			}
			else
			{
				StartCoroutine(AreWeThereYet(currentAction.destination, currentAction.action));
			}

		}
		else
		{
			FollowPlayer();
		}
	}

	public void ClearQueue()
	{
		actions.Clear();
	}

	/// <summary>
	/// Tasks run in the order queued; calls while deactivated are dropped silently.
	/// </summary>
	public void MoveTo(Vector3 dest, IEnumerator routine = null)
	{
		if(bActivated == false)
		{
			return;
		}
		else
		{
			moveInProgress = true;
			Action t = new Action();
			t.destination = dest;
			t.action = routine;
			actions.Enqueue(t);
		}
	}

	public IEnumerator DoScan()
	{
		anim.SetTrigger("Interact");
		yield return null;
	}

	public IEnumerator WaitForCompanion()
	{
		while(actionInProgress || actions.Count > 0)
		{
			yield return null;
		}
		yield return null;
	}

	public IEnumerator PerformHack()
	{
		scan.SetActive(true);
		am.TriggerEvent("Play_Hack_Computer");
		anim.SetTrigger("Interact");
		yield return new WaitForSeconds(2f);
		scan.SetActive(false);
		yield return null;
	}

	/// <summary>
	/// Disables the agent and slides to the target's x and z at the current height; ActionDone
	/// re-enables the agent.
	/// </summary>
	public IEnumerator LerpTo(Transform moveTo, float time = 5.0f)
	{
		navmeshagent.enabled = false;
		float startTime = Time.time;
		Vector3 movePoint = new Vector3(moveTo.position.x, transform.position.y, moveTo.position.z);
		anim.SetFloat("velocity", 0.5f);
		while (Vector3.Distance(transform.position, movePoint) >= 0.01f)
        {
            // Each frame lerps from the current position, not the start, so the approach slows
            // near the point; the loop ends within 0.01 units, then snaps.
            transform.position = Vector3.Lerp(transform.position, movePoint, Toolbox.TimeClamped(startTime, time) / time);
            yield return null;
        }
		transform.position = movePoint;
		anim.SetFloat("velocity", 0.0f);
		yield return null;
	}

	public void ActionDone()
	{
		navmeshagent.stoppingDistance = cachedStoppingDistance;
		actionInProgress = false;
		navmeshagent.enabled = true;
	}

	public IEnumerator Empty()
	{
		yield return null;
	}

	public void SetActivated(bool activated)
	{
		bActivated = activated;
	}

	public bool GetActivated()
	{
		return bActivated;
	}

	/// <summary>
	/// Compares only x and z, so an agent at height 2 over a point at height 0 still arrives. Under
	/// 0.1 units it clears moveInProgress, runs the routine to completion, then calls ActionDone.
	/// </summary>
	public IEnumerator AreWeThereYet(Vector3 destination, IEnumerator routine)
	{
		while(Vector3.Distance(new Vector3(navmeshagent.transform.position.x, 0.0f, navmeshagent.transform.position.z), new Vector3(destination.x, 0.0f, destination.z)) >= 0.1f)
		{
			if(navmeshagent.isOnNavMesh == true)
			{
				navmeshagent.SetDestination(destination);
			}
			yield return null;
		}
		moveInProgress = false;
		actionInProgress = true;
		yield return StartCoroutine(routine);
		ActionDone();
	}

	void FollowPlayer()
	{
		// Speed is three times the distance, capped at 20: 2.5 units away gives 7.5, 8 units gives
		// 20.
		if((transform.position - player.transform.position).magnitude > 1.9f && navmeshagent.isActiveAndEnabled == true && !actionInProgress && !moveInProgress && bActivated == true)
		{
			navmeshagent.stoppingDistance = 0.85f;
			navmeshagent.speed = Mathf.Clamp((transform.position - player.transform.position).magnitude * 3.0f, 0.0f, 20.0f);
			navmeshagent.destination = anchor.transform.position;
		}
	}

	void MoveToDestination(Vector3 destination)
	{
		navmeshagent.destination = destination;

	}
}
