using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Turns mouse button 0 into tap, hold or drag states and sends them to every subscriber, itself
/// included.
/// </summary>
public class InputController : MonoBehaviour,Inputs {

	public Camera c;
	
	public enum InputType {
		None,
		Tap,
		DoubleTap,
		Hold,
		Dragging,
		Detecting
	};

	private InputType inputState;
	private InputType previousState;
	private Vector3 startPoint;

	private struct Subscription {
		public Inputs input;
		public int mask;
		public RaycastHit hit;
		public bool bHit;
	}
	private List<Subscription> subscribers = new List<Subscription>();
	
	private Coroutine tapRoutine;
	private Coroutine holdRoutine;
	private Coroutine dragRoutine;
	
	private int dragSensitivity = 1;

    //This will stop the player from being able to manipulate the game world
    public bool isDisabled = false;

	void Start() {
		if (c == null) {c = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();}

		NotificationCenter.DefaultCenter.AddObserver(this, "FloorPanningStarted");
		NotificationCenter.DefaultCenter.AddObserver(this, "FloorPanningStopped");

		Subscribe(this);

	}
	
	void Update() {
		CheckInput();
	}

	void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "Game_Controller-512.png", true);
	}

	public void Subscribe(Inputs subscriber, int mask = 0) {
		Subscription temp = new Subscription();
		temp.input = subscriber;
		temp.mask = mask;
		subscribers.Add(temp);
	}
	
	// Check what the player clicked
	IEnumerator DrawDebugRayCastHit(Ray ray) {

        // The ray is drawn 100 units long and stays visible for 10 seconds.
        Debug.DrawRay(ray.origin, ray.direction * 100, Color.red, 10);
        yield return null;
    }

    public void enable() {
        isDisabled = false;
    }

    public void disable() {
        isDisabled = true;
    }

	private void CheckInput() {
		
		// A new press is taken only when no gesture is in progress.
		if (Input.GetMouseButtonDown(0) && inputState == InputType.None) {
			
			Ray ray = c.ScreenPointToRay(Input.mousePosition);
			StartCoroutine(DrawDebugRayCastHit(ray));

			startPoint = Input.mousePosition;

            //Here we have to check if the pointer is over an event so we nmust then now inform the subscribers
            //For instance, if we are hitting the close on a UI window we don't want the scene to start turning
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) {
                
            }

			
			for (int i = 0; i < subscribers.Count; i++) {
				Subscription temp = subscribers[i];
				temp.bHit = false;
				
				// A mask of 0 casts against all layers; otherwise the mask is a layer mask.
				if (subscribers[i].mask == 0) {
					if (Physics.Raycast(ray, out temp.hit)){
						temp.bHit = true;
					}
				}
				else {
					if (Physics.Raycast(ray, out temp.hit, float.MaxValue, temp.mask)){
						temp.bHit = true;
					}
				}

				// Subscription is a struct and the indexer returns a copy, so the updated hit must
				// be written back.
				subscribers[i] = temp;
			}

			// The drag check fires at 0.1 s and the hold check at 0.2 s. Movement of more than
			// dragSensitivity (1 pixel) by then turns the press into a drag and cancels the hold.
			dragRoutine = StartCoroutine(dragDetection());
			holdRoutine = StartCoroutine(holdDetection());
		}

        // The press handling above still runs while disabled; a release there ends the gesture
        // and its pending checks, and only dispatch is skipped.
        if (isDisabled)
        {
            if (Input.GetMouseButtonUp(0)) {
                if (holdRoutine != null) {StopCoroutine(holdRoutine);}
                if (dragRoutine != null) {StopCoroutine(dragRoutine);}
                inputState = InputType.None;
            }
            return;
        }
		
		// A release before the hold or drag check has fired counts as a tap.
		if (Input.GetMouseButtonUp(0) && inputState == InputType.None) {
			if (holdRoutine != null) {StopCoroutine(holdRoutine);}
			if (dragRoutine != null) {StopCoroutine(dragRoutine);}
			inputState = InputType.Tap;
		}
		
		// Captured before a release resets Hold or Dragging, so Released receives the gesture that
		// just ended.
		previousState = inputState;
		
		if (Input.GetMouseButtonUp(0)) {
			if (inputState == InputType.Hold || inputState == InputType.Dragging) {
				inputState = InputType.None;
				if (holdRoutine != null) {StopCoroutine(holdRoutine);}
			}
		}
		switch (inputState) {
			case InputType.None:
				
				break;
				
			// Hold and Dragging are sent every frame until release.
			case InputType.Hold:
				
				for (int i = 0; i < subscribers.Count; i++) {
					Subscription temp = subscribers[i];
					temp.input.Hold(temp.hit, temp.bHit);
					subscribers[i] = temp;
				}
				break;
				
			case InputType.Dragging:

				for (int i = 0; i < subscribers.Count; i++) {
					Subscription temp = subscribers[i];
					temp.input.Dragging(temp.hit, temp.bHit, startPoint, Input.mousePosition);
					subscribers[i] = temp;
				}
				break;
				
			case InputType.Tap:
				// A tap is sent for one frame only.
				inputState = InputType.None;

				for (int i = 0; i < subscribers.Count; i++) {
					Subscription temp = subscribers[i];
					temp.input.Tap(temp.hit, temp.bHit);
					subscribers[i] = temp;
				}
				break;
		}
		
		if (Input.GetMouseButtonUp(0)) {

			for (int i = 0; i < subscribers.Count; i++) {
				Subscription temp = subscribers[i];
				temp.input.Released(previousState);
				subscribers[i] = temp;
			}

		}
		
	}
	
	
	IEnumerator TapDetection() {
		yield return new WaitForSeconds(0.15f);
		inputState = InputType.Tap;
	}
	
	/// <summary>
	/// Detects if the player is holding the mouse.
	/// </summary>
	/// <returns>The detection.</returns>
	IEnumerator holdDetection() {
		
		yield return new WaitForSeconds(0.2f);
		
		inputState = InputType.Hold;
	}
	
	/// <summary>
	/// Detects if the player has moved their cursor over distance
	/// which is considered a drag.
	/// </summary>
	/// <returns>The detection.</returns>
	IEnumerator dragDetection() {
		
		yield return new WaitForSeconds(0.1f);
		
		if(Vector3.Distance(startPoint, Input.mousePosition) > dragSensitivity) {
			
			StopCoroutine(holdRoutine);
			inputState = InputType.Dragging;
			
		}
	}

    #region Inputs
    public void Tap(RaycastHit hit, bool bHit) {
        
    }
    
    public void Hold(RaycastHit hit, bool bHit) {
        
    }
    
    public void Dragging(RaycastHit hit, bool bHit, Vector3 startPoint, Vector3 currentPoint) {
        
    }

    public void Released(InputController.InputType previousType) {
        
    }
    #endregion
    
    #region Notification Observers
    public void FloorPanningStarted(NotificationCenter.Notification notif) {
		// Input stays off from the start of a floor pan until that floor settles, so a swipe does
		// not also act as a tap or drag.
		disable();	
	}
	
	public void FloorPanningStopped(NotificationCenter.Notification notif) {
		enable();	
	}
    #endregion
}
