/*
 * Runs a tower level editor and saves the tower to PlayerPrefs key "EditorLevel" as text. Each
 * floor is written as "F" followed by 16 characters: four hallways (North, East, South, West) with
 * four module slots each, where a slot holds an inventory identifier or "0" for empty.
 * EnterPlayMode saves the tower and loads the "LevelEditorPlaymode" scene. There, with playMode
 * true, Start reads the string back, cuts the tower to the saved height and rebuilds the modules.
 * Input comes through the Inputs interface, and in editor mode a long horizontal drag turns the
 * camera 90 degrees.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelEditorManager : MonoBehaviour, Inputs {
	public GameObject cameraObject;
	public bool playMode = false;

	List<GameObject> floors;
	LevelEditorInventory inventory;
	Coroutine rotateCameraRoutine;

	GameObject selectedModule;

	/// <summary>
	/// The order of these two arrays fixes the character layout: side i takes characters i*4 to
	/// i*4+3 of a floor, and module j is character j within that block.
	/// </summary>
	string[] sides = new string[] {"North", "East", "South", "West"};
	string[] modules = new string[] {"Module1", "Module2", "Module3", "Module4"};

	// Use this for initialization
	void Start () {
		inventory = new LevelEditorInventory();

		GameObject.FindGameObjectWithTag ("InputController").GetComponent<InputController>().Subscribe(this, 0);	
		floors = Toolbox.GetFloors();
		
		// The editor starts with three floors; play mode takes its height from the saved string
		// instead.
		if (!playMode) {
			PruneTower(3);
		}
		if (playMode) {
			UnmarshalTower();
		}

		for (int i = 0; i < floors.Count; i++) {
			DisableFloor(floors[i]);
			// Floors stack 2.5 units apart by list index; the third floor, for example, sits at y
			// = 5.
			floors[i].transform.position = new Vector3 (0, i*2.5f, 0);
		}
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Only heights 1 to 4 change anything. For example, height 3 deactivates floors[3] and
	/// floors[4]. The list is then fetched again from Toolbox.
	/// </summary>
	public void PruneTower(int height) {
		// The guard rejects heights 0 and below and 6 and above; height 5 passes but deactivates
		// nothing.
		if (height <= 0 || height >= 6) return; // Outside paramterers

		//Disable floors not included in tower
		if (height < 5) floors[4].SetActive(false);
		if (height < 4) floors[3].SetActive(false);
		if (height < 3) floors[2].SetActive(false);
		if (height < 2) floors[1].SetActive(false);

		floors = Toolbox.GetFloors();
	}
	
	public void UnmarshalTower() {
		// The string starts with "F", so element 0 is empty. For example,
		// "FabcdefghijklmnopF0000..." splits into ["", "abcd...", "0000..."], giving length 3 and
		// height 2.
		string[] towerString = PlayerPrefs.GetString("EditorLevel").Split(new char[] {'F'});

		if (playMode) {
			// Get height by checking length of tower minus first separating character
			PruneTower(towerString.Length-1);
		}
		// Load File into height
		for (int i = 1; i < towerString.Length; i++) {
			// Split element i belongs to floor i-1 because of the leading empty element.
			UnmarshalFloor(floors[i-1].transform, towerString[i]);
		}
	}

	private void UnmarshalFloor(Transform floor, string level) {
		for (int i = 0; i < sides.Length; i++) {
			// Each floor string must hold at least 16 characters, or Substring throws.
			UnmarshalModules(Toolbox.GetHallway(floor, sides[i]), level.Substring(i*4, 4));
		}
	}

	private void UnmarshalModules(Transform hallway, string level) {
		for(int i = 0; i < modules.Length; i++) {
			string moduleCode = level.Substring(i, 1);
			// A "0" slot is left empty. A code whose inventory lookup has a null identifier is
			// also skipped, so nothing is created for it.
			if(moduleCode != "0") {
				LevelEditorInventory.Item foundItem = inventory.FindItem(moduleCode);
				if(foundItem.identifier != null) 
					CreateModule(foundItem, hallway.FindChild("Mechanics").FindChild(modules[i]));
			}
		}
	}
	
	public void SetSelectedModule(GameObject module) {
		// Only one module is highlighted at a time: the old selection loses its "Highlight"
		// children before the new one gets a sphere at local height 1.25.
		if(selectedModule != null) {
			foreach (Transform t in selectedModule.transform) {
				if(t.name == "Highlight") Destroy(t.gameObject);
			}
		}
		selectedModule = module;
		GameObject highLightObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		highLightObject.name = "Highlight";
		highLightObject.transform.parent = module.transform;
		highLightObject.transform.localPosition = new Vector3 (0, 1.25f, 0);
	}

	private void DisableFloor(GameObject floor) {
	}

	private string MarshalTower() {
		string output = string.Empty;
		for(int i = 0; i < floors.Count; i++) {
			// The "F" before each floor is the separator that UnmarshalTower splits on.
			output += "F";
			output += MarshalFloor(floors[i].transform);
		}

		PlayerPrefs.SetString("EditorLevel", output);
		return output;
	}

	private string MarshalFloor(Transform floor) {
		string output = string.Empty;
		for(int i = 0; i < sides.Length; i++) {
			output += MarshalModules(Toolbox.GetHallway(floor, sides[i]));
		}
		return output;
	}

	private string MarshalModules(Transform hallway) {
		string output = string.Empty;
		for(int i = 0; i < modules.Length; i++) {
			if(hallway.FindChild("Mechanics").FindChild(modules[i]).childCount > 0) {
				// The highlight sphere can be a slot's first child. In that case the module's name
				// is read from the second child, so selection does not change the saved code.
				if(hallway.FindChild("Mechanics").FindChild(modules[i]).GetChild(0).name == "Highlight" && hallway.FindChild("Mechanics").FindChild(modules[i]).childCount > 1) {
					output += inventory.GetIdentifier(hallway.FindChild("Mechanics").FindChild(modules[i]).GetChild(1).name);
				} else {
					output += inventory.GetIdentifier(hallway.FindChild("Mechanics").FindChild(modules[i]).GetChild(0).name);
				}
			} else {
				output += "0";
			}
		}
		return output;
	}

	public void EnterPlayMode() {
		// The tower is saved first, so the play-mode scene can read it from PlayerPrefs.
		MarshalTower();
		Application.LoadLevel("LevelEditorPlaymode");
	}
	
	public void InsertWire() {
		if(selectedModule == null) return;
		// "B" is the inventory code inserted here; InsertTeleporter uses "A".
		CreateModule(inventory.FindItem("B"), selectedModule.transform);
	}

	public void InsertTeleporter() {
		if(selectedModule == null) return;
		CreateModule(inventory.FindItem("A"), selectedModule.transform);
	}
	
	public void RemoveModules() {
		if(selectedModule == null) return;
		foreach (Transform t in selectedModule.transform) {
			// The highlight survives, so the slot stays selected after it is emptied.
			if(t.name != "Highlight") Destroy(t.gameObject);
		}
	}

	private void CreateModule(LevelEditorInventory.Item item, Transform parent) {
		Debug.LogWarning("Trying to create" + item.path);
		GameObject newObj = Instantiate(Resources.Load(item.path)) as GameObject;

		newObj.transform.name = item.name;
		// The prefab's local position and rotation are saved before reparenting and restored
		// after, so its own offset is applied relative to the slot and not kept in world space.
		Vector3 localPosition = newObj.transform.localPosition;
		Quaternion localRotation = newObj.transform.localRotation;
		newObj.transform.parent = parent;
		newObj.transform.localPosition = localPosition;
		newObj.transform.localRotation = localRotation;
	}

	public void Tap(RaycastHit hit, bool bHit) {
	}

	public void Hold(RaycastHit hit, bool bHit) {
	}

	public void Dragging(RaycastHit hit, bool bHit, Vector3 startPoint, Vector3 currentPoint) {		
		// A rotation starts only when no other one is running and the drag is longer than 50
		// units. Dragging toward larger x gives left = true, which adds +90 degrees of yaw.
		if(!this.playMode && rotateCameraRoutine == null && Vector3.Distance(startPoint, currentPoint) > 50) {
			rotateCameraRoutine = StartCoroutine(RotateCamera(startPoint.x-currentPoint.x < 0));
		}
	}

	public void Released(InputController.InputType previousType) {
	}

	IEnumerator RotateCamera (bool left) {
		float startTime = Time.time;
		float turnTime = 2.0f;
		
		// The target is the camera's current world yaw plus or minus 90 degrees, with pitch and
		// roll set to zero.
		Quaternion rotation = Quaternion.Euler( 0, cameraObject.transform.rotation.eulerAngles.y + (left ? 90f : -90f), 0);

		while( Quaternion.Angle(cameraObject.transform.localRotation, rotation) >= 0.5f )
		{
			// Each frame slerps from the current rotation toward the target with a factor that
			// grows with elapsed time over turnTime. The loop ends within 0.5 degrees, and the
			// line after the loop sets the exact target.
			cameraObject.transform.localRotation = Quaternion.Slerp( cameraObject.transform.localRotation, rotation, Toolbox.TimeClamped( startTime, turnTime ) / turnTime );
			yield return null;
		}
		cameraObject.transform.localRotation = rotation;
		
		// Clearing the handle lets the next drag start a new turn.
		rotateCameraRoutine = null;
		yield return null;
	}
}
