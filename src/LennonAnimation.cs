/*
 * Ties the companion's thruster particles, animator and looping sound to its navmesh speed,
 * starting the sound in Start and stopping it on destroy.
 */
using UnityEngine;

public class LennonAnimation : MonoBehaviour
{
	NavMeshAgent navAgent;
	Animator anim;
	AudioManager am;

	ParticleSystem blueBackFire;

	public float initialStartLifeTime = 1.0f;
	public float fireScale = 1.0f;

	void Start ()
	{
		blueBackFire = GameObject.FindGameObjectWithTag ("BlueBackFire").GetComponent<ParticleSystem> ();
		blueBackFire.startLifetime = 0.0f;
		navAgent = GetComponent<NavMeshAgent>();
		anim = GetComponentInChildren<Animator>();
		am = GameObject.FindGameObjectWithTag ("AudioController").GetComponent<AudioManager> ();
		am.TriggerEvent ("Play_Sidekick", this.gameObject);
	}

	void OnDestroy()
	{
		if(am != null)
		{
			am.TriggerEvent ("Stop_Sidekick", this.gameObject);
		}
	}

	void Update()
	{
		// Speed as a fraction of the agent's maximum: velocity 1.5 at speed 3 gives 0.5, which
		// sizes the flame (capped at 0.25) and drives animator and sound.
		float velocity = (Vector3.Distance(Vector3.zero, navAgent.velocity) / navAgent.speed);
		if(velocity != 0) 
		{
			blueBackFire.startLifetime = initialStartLifeTime;
			blueBackFire.startSize = Mathf.Clamp(fireScale * velocity, 0.0f, 0.25f);
		}
		else 
		{
			blueBackFire.startLifetime = 0.0f;
			blueBackFire.startSize = 0.0f;
		}
		anim.SetFloat("velocity", velocity);
		am.UpdateEvent ("Update_Sidekick", velocity);
	}
}
