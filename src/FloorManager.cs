using UnityEngine;
using System.Collections;
using System.Collections.Generic;	// Using a List

/// <summary>
/// Floors are sorted by floorNumber, so a list index equals a floor number. RotateFloor,
/// IsFloorLocked and FloorBelow/FloorAbove all index by it.
/// </summary>
public class FloorManager : MonoBehaviour {
	
	// Lock rotation of a floor when the player is on that floor
	public bool lockPlayerFloor;
	public bool notifySubscribersWhenRotating = true;

	private GameObject player;
	private PlayerController playerController;

	// Stores the GameObjects
	private List<GameObject> floors = new List<GameObject>();
    /// <summary>
    /// floorCon is not sorted; it keeps the order FindGameObjectsWithTag returned.
    /// </summary>
    private List<FloorController> floorCon = new List<FloorController>();
    // Used to prevent spam rotating the entire tower
    private bool bFloorRotating = false;
    // Floors still turning; the flag above is cleared only when the last one finishes
    private int floorsRotating = 0;


	// Subscribers
	[HideInInspector]
	public List<IFloorCallbacks> subscribers = new List<IFloorCallbacks>();

	// Prisoner count
	private int prisoners = 0;

	// Used to generate the floor names
	private string[] numbers = {"1", "2", "3", "4", "5", "6", "7", "8", "9", "0"};

	void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "floormanager.png", true);
	}

    // These will lock the floors from input, but will stop the individualisgation
    // of the value, keeping it static until its unlocked for the next input
    // This will stop a travelling spinning bug and increases the value of our code
    #region tower Rotation Methods

    public void LockAllFloors()
    {
        foreach (FloorController floor in floorCon)
        {
            floor.CompanionLocking();
        }
    }

    public void UnlockAllFloors()
    {
        foreach (FloorController floor in floorCon)
        {
            floor.CompanionUnlocking();
        }
    }

    #endregion

	/// <summary>
	/// NumberFloors must run before the sort below, which reads the floorNumber values it assigns.
	/// </summary>
	void Awake(){
		
		// Name our floors
		NumberFloors();
		
		// Get the player
		player = GameObject.FindGameObjectWithTag("Player");
		if (player != null) {
			playerController = player.GetComponent<PlayerController>();
		}
		
		// Get the floors
		GameObject[] tempFloors = GameObject.FindGameObjectsWithTag("Floor");
		foreach (GameObject temp in tempFloors) {
			floors.Add(temp);
			floorCon.Add(temp.GetComponent<FloorController>());
		}

		// Sort floors based on floorNumber
		floors.Sort(delegate(GameObject a, GameObject b){
			return a.GetComponent<FloorController>().floorNumber - b.GetComponent<FloorController>().floorNumber;
		});
	}
	
	// Called by the FloorController so that it will be told of when to notify subscribers
	public void Subscribe(IFloorCallbacks subscriber) {
		subscribers.Add(subscriber);
	}
	
	// Returns true if the floor is locked
	public bool IsFloorLocked(int floorNumber) {
		// floorNumber is used directly as an index; a value outside 0..Count-1 throws.
		return floors[floorNumber].GetComponent<FloorController>().floorLocked;
	}
	
	// Rotate a single floor
	public void RotateFloor(int number, bool clockwise) {
		// With lockPlayerFloor set, the floor the player stands on cannot be turned this way.
		if (!lockPlayerFloor || playerController.GetFloorNumber() != number) {
			StartCoroutine(RotateFloor(floors[number], number, clockwise));
		}
	}
	
	// Rotate the entire tower
	public void RotateTower(bool clockwise) {

        // Don't allow the rotate tower method to be spammed
        if (bFloorRotating == false)
        {
            for (int i = 0; i < floors.Count; i++)
            {
                // Passing override true lets every floor start even though the first coroutine has
                // already set bFloorRotating. This path does not check lockPlayerFloor. The flag
                // is cleared by the last floor to finish.
                StartCoroutine(RotateFloor(floors[i], i, clockwise, true));           
            }
        }

	}
	
	public FloorController FloorBelow(int currentFloorNumber) {
		if (currentFloorNumber >= 1) {
			return floors[currentFloorNumber - 1].GetComponent<FloorController>();
		}
		// At the bottom floor this returns the same floor, never null.
		return floors[currentFloorNumber].GetComponent<FloorController>();
	}
	
	public FloorController FloorAbove(int currentFloorNumber) {
		if (currentFloorNumber + 1 < floors.Count) {
			return floors[currentFloorNumber + 1].GetComponent<FloorController>();
		}
		// At the top floor this returns the same floor, never null.
		return floors[currentFloorNumber].GetComponent<FloorController>();
	}

	//This method is job is to collect the prisoner
	public void CollectPrisoner(){
		prisoners++;

	}

	IEnumerator RotateFloor(GameObject floor, int floorNumber, bool clockwise, bool overrideBool = false) {

        // If we are currently trying to rotate the floor
        if (bFloorRotating == true)
        {
            //If the override method has NOT been called, exit the co-routine
            if (overrideBool != true)
            {
                // A single-floor request is dropped while any rotation is running.
                yield break;
            }
        }


        // Prevent the spamming of tower rotation
        bFloorRotating = true;
        floorsRotating++;

        // Call the floorStartRotating method for each subscrier
        foreach (IFloorCallbacks subscriber in subscribers) {
            subscriber.FloorStartRotating(floorNumber, clockwise);
        }

		// Only a floor named exactly "RoundFloor" turns 60 degrees; all others turn 90.
		float degrees = (floor.name == "RoundFloor") ? 60f : 90f;
		Quaternion newRotation = Quaternion.Euler(new Vector3(floor.transform.localRotation.eulerAngles.x, floor.transform.localRotation.eulerAngles.y + (clockwise ? degrees : -degrees), floor.transform.localRotation.eulerAngles.z));

		// Frame rate independent IEnumerator to smoothly turn
		var startTime = Time.time;
		float turnTime = 1.0f / 2.0f;
		
		// While the difference in angle between the current rotation and the new rotation is greater than or equal to 1 degree
		while (Quaternion.Angle(floor.transform.localRotation, newRotation) >= 1) {
			// The Slerp fraction is applied from the current rotation each frame, so the turn
			// eases out. The loop ends once the floor is within 1 degree.
			floor.transform.localRotation = Quaternion.Slerp(floor.transform.localRotation, newRotation, Toolbox.TimeClamped(startTime, turnTime) / 8);
			yield return null;
		}

		// Get rid of marginal rotation offset
		floor.transform.localRotation = newRotation;

        // Allow the rotate tower to operate again once no floor is turning
        floorsRotating--;
        bFloorRotating = floorsRotating > 0;

		// Call the floorStopRotating method for each subscriber
		foreach (IFloorCallbacks subscriber in subscribers) {
			subscriber.FloorStopRotating(floorNumber, clockwise);
		}
	}

	public void NotifySubscribersFloorStartRotating(int floorNumber) {
		if (notifySubscribersWhenRotating) {
			foreach (IFloorCallbacks subscriber in subscribers) {
				// Pan-driven notifications always report clockwise as true, whatever the
				// direction.
				subscriber.FloorStartRotating(floorNumber, true);
			}
		}
	}
	
	public void NotifySubscribersFloorStopRotating(int floorNumber) {
		if (notifySubscribersWhenRotating) {
			foreach (IFloorCallbacks subscriber in subscribers) {
				subscriber.FloorStopRotating(floorNumber, true);
			}
		}
	}

	private void NumberFloors() {
		
		List<GameObject> temp = new List<GameObject>(GameObject.FindGameObjectsWithTag("Floor"));
		temp.Sort(delegate(GameObject a, GameObject b){
			// Floors are ordered bottom-up, so the lowest floor becomes 0. Height differences are
			// truncated to int, so floors less than one unit apart compare as equal.
			return (int)(a.GetComponent<FloorController>().transform.position.y - b.GetComponent<FloorController>().transform.position.y);
		});
		
		int count = 0;
		foreach (GameObject obj in temp) {
			obj.GetComponent<FloorController>().floorNumber = count;
			count++;
		}
	}
	
}
