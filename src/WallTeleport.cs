/*
 * Handles a wall teleporter that, when tapped, walks the player to it and moves them and the
 * companion to another connected teleporter. Start finds the sibling points, subscribes to taps on
 * the Module layer and to floor rotation events, hides sibling modules' meshes and picks the
 * particle colour from the material name. A tap on the player's floor picks the destination
 * through findNext; on another floor, a connected teleporter on the player's floor walks the
 * player to this one. TurnToMirror, WalkIntoMirror and WalkOutOfMirror then run in sequence,
 * refused while a floor rotates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WallTeleport : MonoBehaviour, IFloorCallbacks, Inputs
{
	Transform interactionPoint;
	Transform insidePoint;
	PlayerController player;
	InputController inputController;
	AudioManager am;
	GameObject companion;
	Vector3 pDes;
	Teleport teleporter;
	Animator playerAnim;
	Material meshMaterial;
	public string teleCol;
	ParticleSystem loopingPart;

	/// <summary>
	/// Local height applied to the player on landing; TurnToMirror's local variable of the same
	/// name is separate.
	/// </summary>
	float playerY = 0.75f;

	public void Start ()
	{
		am = GameObject.FindGameObjectWithTag ("AudioController").GetComponent<AudioManager> ();

		teleporter = transform.parent.GetComponent<Teleport>();
		interactionPoint = transform.parent.FindChild ("InteractionPoint");
		insidePoint = transform.parent.FindChild ("InsidePoint");
		companion = GameObject.FindGameObjectWithTag ("Companion");
		player = GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerController>();
		playerAnim = player.GetComponentInChildren<Animator>();

		inputController = GameObject.FindGameObjectWithTag ("InputController").GetComponent<InputController>();

		inputController.Subscribe (this, LayerMask.GetMask("Module"));
		GameObject.FindGameObjectWithTag ("FloorManager").GetComponent<FloorManager> ().Subscribe (this);

		HideOtherModules();

		meshMaterial = transform.parent.FindChild ("MeshParent").GetComponentInChildren<Renderer> ().material;
		if (meshMaterial.name.Contains ("Blue")) 
		{
			teleCol = "blue";
			loopingPart = transform.parent.FindChild ("MeshParent").FindChild ("ParticleBlue").GetComponent<ParticleSystem> ();
		} 
		else 
		{
			teleCol = "orange";
			loopingPart = transform.parent.FindChild ("MeshParent").FindChild ("ParticleOrange").GetComponent<ParticleSystem> ();
		}
			
	}

	public void Update()
	{

	}
		
	/// <summary>
	/// Orders teleporters by floor number times 1000, plus 400, 300, 200 or 100 for North, West,
	/// South or East, plus 50 down to 10 for Module5 to Module1. It returns the one after this
	/// teleporter. Example: floor 2, West, Module3 scores 2330.
	/// </summary>
	GameObject findNext(IList<GameObject> teleporters)
	{

		if(teleporters == null)
		{
			Debug.Log("It's realy bad... you gave me a null! :O");
			return null;
		}

		if(teleporters.Count == 0)
		{
			Debug.Log("Trying to find next teleporter without teleporters connected");
			return null;
		}

		IDictionary<int, GameObject> teleportersSorted = new Dictionary<int, GameObject>();

		foreach(GameObject tele in teleporters)
		{

			int score = 0;

			score += (tele.GetComponentInParent<FloorController>().floorNumber * 1000);

			string module = tele.transform.parent.name;

			switch (module) 
			{
			case "Module5":
				score += 50;
				break;
			case "Module4":
				score += 40;
				break;
			case "Module3":
				score += 30;
				break;
			case "Module2":
				score += 20;
				break;
			case "Module1":
				score += 10;
				break;
			default:
				Debug.LogError ("Found a module called " + module);
				break;
			}

			string direction = tele.transform.parent.parent.parent.name;

			switch (direction) 
			{
			case "North":
				score += 400;
				break;
			case "West":
				score += 300;
				break;
			case "South":
				score += 200;
				break;
			case "East":
				score += 100;
				break;
			default:
				Debug.LogError ("Found a direction called " + direction);
				break;
			}
			// Equal scores make Dictionary.Add throw, since keys must be unique; unknown names add
			// nothing to the score.
			teleportersSorted.Add (score,tele);
		}

		List<int> keys = teleportersSorted.Keys.ToList();
		keys.Sort();

		for(int i = 0; i < keys.Count; ++i)
		{
			if (teleportersSorted[keys[i]] == transform.parent.gameObject)
			{
				// This teleporter has the highest score, so wrap to the lowest.
				if(i + 1 == keys.Count)
					return teleportersSorted[keys[0]];
				else
					return teleportersSorted[keys[i + 1]];
			}

		}

		Debug.LogWarning ("Didn't find itself in connected teleporters. where am i?!? :O Paniced and picked the first one");
		return teleporters[0];
	}

	/// <summary>
	/// True between rotation start and stop events; rotation of any floor blocks teleporting.
	/// </summary>
	bool panning = false;

	public void FloorStartRotating(int floorNumber, bool clockwise)
	{
		panning = true;
    }
	public void FloorStopRotating(int floorNumber, bool clockwise)
	{
		panning = false;
	}

	public void TeleportToWalk(GameObject teleport)
	{
		// The player walks to the interaction point, then TurnToMirror runs with the target
		// teleporter.
		player.MoveTo(this.transform.gameObject, interactionPoint.position,  TurnToMirror(teleport));
	}

	private IEnumerator TurnToMirror(GameObject teleport) 
	{
		// Captured before reparenting, so the landing keeps the player's original local height.
		float playerY = player.transform.localPosition.y;
		yield return StartCoroutine(Toolbox.PlayerLookAt(player.transform, insidePoint.transform, 0.5f));

		// A teleport needs more than one connected teleporter and no floor rotating; only then does
		// the player move to the destination floor.
		if(teleporter.connectedTo.Count > 1 && !panning)
		{
			// Reparenting first means the floor number update and later local-height sets refer to
			// the destination floor.
			player.transform.SetParent(teleport.GetComponent<Teleport> ().floor);
			player.UpdateFloorNumber ();
			am.TriggerEvent ("Play_TeleportWall");
			if (GetComponent<ClickEvent> () != null) 
			{
				GetComponent<ClickEvent>().SubtitlesOnSucces();
			}
			yield return StartCoroutine(WalkIntoMirror(teleport, playerY));
			yield return StartCoroutine(WalkOutOfMirror(teleport));
		}
		else
		{
			if (GetComponent<ClickEvent> () != null) 
			{
				GetComponent<ClickEvent>().SubtitlesOnFail();
			}
			am.TriggerEvent ("Play_Error_Rotation");
		}
		yield return null;
	}

	private IEnumerator WalkIntoMirror(GameObject teleportCur, float playerY)
	{
		pDes = teleportCur.transform.FindChild("InsidePoint").transform.position;

		// The agent is off so the transform can be moved directly; WalkOutOfMirror turns it on
		// again.
		player.GetComponent<NavMeshAgent> ().enabled = false;
		playerAnim.SetTrigger ("JumpInTeleporter");
		yield return new WaitForSeconds(0.15f);
		am.TriggerEvent ("Say_JumpIntoTeleport");
		loopingPart.Emit(250);
		yield return StartCoroutine(Toolbox.PlayerMoveTo(player.transform, insidePoint, 1.5f));

		// Jumps straight to the destination's inside point, then restores the captured local
		// height.
		player.transform.position = new Vector3(pDes.x, pDes.y, pDes.z);
		player.transform.localPosition = new Vector3 (player.transform.localPosition.x, playerY, player.transform.localPosition.z);
		StartCoroutine (Toolbox.PlayerLookAt (player.transform, teleportCur.transform.FindChild ("InteractionPoint").transform, 0.1f));
		// The companion is moved with its agent disabled and its queued tasks dropped, then its
		// agent is enabled again at the new spot.
		companion.GetComponent<NavMeshAgent> ().enabled = false;
		companion.transform.SetParent (teleportCur.GetComponent<Teleport> ().floor);
		companion.transform.position = new Vector3 (pDes.x, pDes.y, pDes.z);
		companion.GetComponent<CompanionController> ().ClearQueue ();
		companion.GetComponent<NavMeshAgent>().enabled = true;
		yield return null;
	}

	public IEnumerator WalkOutOfMirror(GameObject teleportDestination)
	{
		// Plays the destination's particle burst, not this teleporter's.
		teleportDestination.transform.GetComponentInChildren<WallTeleport> ().loopingPart.Emit (250);
		player.transform.localPosition = new Vector3 (player.transform.localPosition.x, playerY, player.transform.localPosition.z);
		playerAnim.SetTrigger ("JumpOutTeleporter");
		yield return StartCoroutine(Toolbox.PlayerMoveTo(player.transform, teleportDestination.transform.FindChild("InteractionPoint"), 1f));
		am.TriggerEvent ("Say_LandFromTeleport");
		player.GetComponent<NavMeshAgent> ().enabled = true;
		yield return null;
	}

    public void Tap(RaycastHit hit, bool bHit)
    {
        if (bHit && hit.transform == transform)
        {
            // Same floor: this teleporter is the departure and findNext picks the destination.
            // Other floor: this one becomes the destination.
            if (hit.transform.gameObject.GetComponentInParent<FloorController>().floorNumber == player.GetComponent<PlayerController>().GetFloorNumber())
            {
                TeleportToWalk(findNext(teleporter.connectedTo));

            }
            else
            {
                TeleporterWithValidPath(transform.parent.GetComponent<Teleport>().connectedTo);
            }
        }
    }

	public bool TeleporterWithValidPath(IList<GameObject> teleporters)
	{
		foreach(GameObject telego in teleporters)
		{
			// Only connected teleporters on the player's current floor qualify; the first match
			// starts the walk, and false means none did.
			WallTeleport teletry = telego.GetComponentInChildren<WallTeleport> ();

			if (teletry != null && telego.GetComponent<Teleport>().floorNum == player.GetComponent<PlayerController>().GetFloorNumber())
			{
				teletry.TeleportToWalk (transform.parent.gameObject);
				return true;
			}
		}
		return false;
		
	}

    /// <summary>
    /// Disables every mesh renderer in sibling modules except those whose name contains Corner,
    /// leaving this module visible.
    /// </summary>
    void HideOtherModules()
    {

        foreach (Transform module in transform.parent.parent)
        {
            if (module != transform.parent)
            {
                if (!module.name.Contains("Corner"))
                {
                    foreach (MeshRenderer meshr in module.GetComponentsInChildren<MeshRenderer>())
                    {
                        meshr.enabled = false;
                    }

                }


            }
        }
    }

	/// <summary>
	/// Only taps matter; the remaining input callbacks do nothing.
	/// </summary>
	public void Hold(RaycastHit hit, bool bHit)
	{
		
	}


	public void Dragging(RaycastHit hit, bool bHit, Vector3 startPoint, Vector3 currentPoint)
	{
		
	}

	public void Released (InputController.InputType previousType)
	{
		
	}
}
