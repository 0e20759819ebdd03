/*
 * Makes a level thumbnail that opens and closes an animated menu with a click sound, and turns
 * about the world up axis when dragged. Input arrives through the Inputs interface, subscribed
 * with the "LevelButton" layer mask.
 */
using UnityEngine;

public class LevelThumbnails : MonoBehaviour, Inputs {
	public string levelName;
	public int prisonerCount;

	private InputController inputController;
	
	private bool openMenu;
	private Animator anim;
	private AudioManager am;

	void Start () {
		anim = gameObject.GetComponent<Animator>();
		
		inputController = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
		inputController.Subscribe(this, LayerMask.GetMask("LevelButton"));

		am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();
	}
	
	public void ToggleMenu(){
		// The "OpenMenu" animator bool follows openMenu, so repeated calls switch the menu open
		// and closed.
		openMenu = !openMenu;

		am.TriggerEvent("Play_LevelpickerClick");

		anim.SetBool("OpenMenu", openMenu);
	}
	
	
	public void Dragging(RaycastHit hit, bool bHit, Vector3 startPoint, Vector3 currentPoint) {		
		// The thumbnail turns only when the drag ray hits this thumbnail and the component is
		// enabled. Negated horizontal mouse movement times 2 gives the degrees to turn.
		if(bHit && hit.transform == transform && enabled) {
			float x = -Input.GetAxis ("Mouse X");
			
			transform.rotation *= Quaternion.AngleAxis(x * 2, Vector3.up);
		}
	}

	public void Hold(RaycastHit hit, bool bHit) {
	}

	public void Released(InputController.InputType previousType) {
	}

	public void Tap(RaycastHit hit, bool bHit) {
	}

	// Update is called once per frame
	void Update () {

	}
}
