using UnityEngine;
using System.Collections;

/// <summary>
/// Drives one floor toward localRotationToGo. Pans and flicks only move that target, and Update
/// eases the transform toward it each frame.
/// </summary>
public class FloorController : MonoBehaviour, IFloorCallbacks, Inputs {
	// Gestures
	private TouchScript.Gestures.Simple.SimplePanGesture panGesturer;
	private TouchScript.Gestures.FlickGesture flickGesture;
	// Managers
	protected FloorManager fm;

	// Floor Settings
	[SerializeField]
	public int floorNumber;
	public bool floorLocked = false;

	// Player Object
	protected PlayerController pc;

	public float Speed = 10f;
	public float PanMultiplier = 180f;

	// Rotation
	[HideInInspector]
	public Quaternion localRotationToGo;
	[HideInInspector]
	public Quaternion lastLocalRotation;
	protected bool dragTurn;
	private bool notifySubscribersTrigger = false;
	private Quaternion startPanRotation;

    // Used for when the towerGesture is called
    [HideInInspector]
    public bool companionLockingValue = false;
    public bool AllowChangingFromOutside = true;

    /// <summary>
    /// The gestures are fetched here because OnEnable runs after Awake and hooks them. If a gesture
    /// component is missing, it stays null and its hooks are skipped.
    /// </summary>
    void Awake(){
		panGesturer = GetComponent<TouchScript.Gestures.Simple.SimplePanGesture>();
		flickGesture = GetComponent<TouchScript.Gestures.FlickGesture>();
	}

    void Start() {
		fm = GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>();
		
		GameObject p = GameObject.FindGameObjectWithTag("Player");
		if (p != null) {
			pc = p.GetComponent<PlayerController>();
		}

		// Subscribes itself to the FloorManager
		fm.Subscribe(this);

		// Subscribes itself to the InputController
		GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>().Subscribe(this);

		// Sets intial rotation
		localRotationToGo = lastLocalRotation = transform.localRotation;

        // Set up the initial booleans that we need
        companionLockingValue = floorLocked;
	}

	void OnEnable() {

		if (panGesturer != null) {
			panGesturer.Panned += HandlePanned;
			panGesturer.PanStarted += HandlePanStarted;
			panGesturer.PanCompleted += HandlePanCompleted;
		}

		if (flickGesture != null) {
			flickGesture.Flicked += HandleFlicked;
		}
	}

	void OnDisable() {

		if (panGesturer != null) {
			panGesturer.Panned -= HandlePanned;
			panGesturer.PanStarted -= HandlePanStarted;
			panGesturer.PanCompleted -= HandlePanCompleted;
		}

		if (flickGesture != null) {
			flickGesture.Flicked -= HandleFlicked;
		}
	}

	void OnDestroy() {

	}

	void Update() {

		// Quaternion.Lerp clamps t to 1. With Speed 10 at 60 fps, t is about 0.17, so each frame
		// covers about a sixth of the remaining angle. Below 10 fps the floor jumps straight to
		// the target.
		float step = Speed * Time.deltaTime;
		
		// Only notify subscribers once when they stop rotating
		if (Quaternion.Angle(transform.localRotation, localRotationToGo) <= 0.5f && notifySubscribersTrigger == true) {

			// Within half a degree the rotation is forced onto the exact target, so the stored
			// rotations stay on the snapped angle.
			transform.localRotation = localRotationToGo;			// Get rid of negligble off rotation
			lastLocalRotation = localRotationToGo;

            // Notify FloorManager FloorStoppedRotating
            fm.NotifySubscribersFloorStopRotating(floorNumber);

			// Notification
			var userInfo = new Hashtable();
			userInfo.Add("floorNumber", floorNumber);
			NotificationCenter.DefaultCenter.PostNotification(this, "FloorPanningStopped", userInfo);

			// Clearing the trigger makes the stop notifications fire once per completed pan.
			notifySubscribersTrigger = false;
		}

        // lastLocalRotation is written every frame below. If the transform differs from it,
        // something else turned the floor, and that rotation becomes the target so Update does not
        // pull it back.
        if (AllowChangingFromOutside)
        {
            if (this.transform.localRotation != lastLocalRotation)
            {
                // this has to mean that we are being companioned in some way
                localRotationToGo = this.transform.localRotation;
            }
            
        }

		// Writing lastLocalRotation here is what lets the check above spot outside changes next
		// frame.
		transform.localRotation = lastLocalRotation = Quaternion.Lerp(transform.localRotation, localRotationToGo, step);
        
	}

    /// <summary>
    /// FloorManager callbacks are received but ignored here, including those this floor triggers
    /// itself.
    /// </summary>
    public void FloorStartRotating(int floorNumber, bool clockwise)
    {
        
    }

    public void FloorStopRotating(int floorNumber, bool clockwise)
    {
        
    }

	public void HandleFlicked(object sender, System.EventArgs e) {
		// Don't allow a flick to affect the floors rotation if the player is currently on that floor
		// Or if either rotators are locked
		if ((fm.lockPlayerFloor && pc != null && floorNumber == pc.GetFloorNumber()) || floorLocked) {	return; }

		TouchScript.Gestures.FlickGesture gesture = (TouchScript.Gestures.FlickGesture)sender;

		// Vector gives the direction of travel applicable to screen coordinate system
		Vector2 flickDirectionOnScreen = gesture.ScreenFlickVector;

		Quaternion newRotation;
		// A rightward flick turns -90 degrees about up. A zero x counts as left.
		if (flickDirectionOnScreen.x > 0) {
			// Flick right
			newRotation = Quaternion.AngleAxis(-90, Vector3.up);
		}
		else {
			// Flick left
			newRotation = Quaternion.AngleAxis(90, Vector3.up);
		}

		// Pre-multiplying stacks the turn onto any pending target, so two quick flicks add up to
		// 180 degrees.
		localRotationToGo = newRotation * localRotationToGo;
	}

	public void HandlePanCompleted(object sender, System.EventArgs e) {
		// Don't allow a pan to affect the floors rotation if the player is currently on that floor
		if (fm.lockPlayerFloor && pc != null && floorNumber == pc.GetFloorNumber()) { return; }
		
		// The visible angle is snapped, not the accumulated target, so the floor settles from
		// where it actually is. It is read in the parent's space, as the target is local.
		Vector3 angles = transform.localEulerAngles;
		
		// Snaps the floor to the correct cardinal angle
		angles.y = Toolbox.snapToClosestCardinalAngle(angles.y);
		
		localRotationToGo = Quaternion.Euler(angles);

		// Allows Stop Rotating to only notify subscribers only once
		notifySubscribersTrigger = true;
	}

	public void HandlePanStarted(object sender, System.EventArgs e) {
		// Don't allow a pan to affect the floors rotation if the player is currently on that floor
		if (fm.lockPlayerFloor && pc != null && floorNumber == pc.GetFloorNumber()) { return; }

		// Saved for the relative value sent with each FloorPanning notification.
		startPanRotation = transform.localRotation;

		// Notifies the FloorManager of FloorStartRotating()
		fm.NotifySubscribersFloorStartRotating(floorNumber);

		// Notification
		var userInfo = new Hashtable();
		userInfo.Add("floorNumber", floorNumber);
		userInfo.Add("startPanRotation", startPanRotation);
		NotificationCenter.DefaultCenter.PostNotification(this, "FloorPanningStarted", userInfo);

		// A new pan cancels a stop notification still pending from an earlier pan that hasn't
		// settled.
		notifySubscribersTrigger = false;
	}

	// Called by the SimplePanGesture while panning
	private void HandlePanned(object sender, System.EventArgs e) {

		// Get the evenet arguments from the gesture, and in turn the gesture's delta change
		TouchScript.Gestures.Simple.SimplePanGesture gesture = (TouchScript.Gestures.Simple.SimplePanGesture)sender;
		
		Quaternion newRotationDelta;
		float degrees = 0.0f;
		Vector3 axis = Vector3.up;
		
		// Don't allow a pan to affect the floors rotation if the player is currently on that floor
		if (fm.lockPlayerFloor && pc != null && floorNumber == pc.GetFloorNumber()) { return; }

        // Floor is locked
		if (floorLocked) {
			if (transform.parent == null) {
				// A locked floor still turns, but only 15 degrees per full screen width. For
				// example, a drag of a quarter width to the right gives -3.75 degrees, against -45
				// unlocked with PanMultiplier 180.
				degrees = -(gesture.NormalizedScreenPosition.x - gesture.PreviousNormalizedScreenPosition.x) * 15f;
				axis = gesture.ProjectionNormal;
			}
			else {
				degrees = -(gesture.NormalizedScreenPosition.x - gesture.PreviousNormalizedScreenPosition.x) * 15f;
				// ProjectionNormal is a world direction. It is moved into the parent's space
				// because the result is applied to a local rotation.
				axis = transform.parent.InverseTransformDirection(gesture.ProjectionNormal);
			}
		}
		else {
			if (transform.parent == null) {
				degrees = -(gesture.NormalizedScreenPosition.x - gesture.PreviousNormalizedScreenPosition.x) * PanMultiplier;
				axis = gesture.ProjectionNormal;
			}
			else {
				degrees = -(gesture.NormalizedScreenPosition.x - gesture.PreviousNormalizedScreenPosition.x) * PanMultiplier;
				axis = transform.parent.InverseTransformDirection(gesture.ProjectionNormal);
			}
		}

		newRotationDelta = Quaternion.AngleAxis(degrees, axis);

		// The delta accumulates on the target, so fast drags run ahead of the visible floor, which
		// catches up in Update.
		localRotationToGo = newRotationDelta * localRotationToGo;

		// Notification
		var userInfo = new Hashtable();
		// The turn in degrees about y since the pan started, from -180 to 180.
		userInfo.Add("rotationRelativeToStartY", (localRotationToGo.eulerAngles.y - startPanRotation.eulerAngles.y + 540f) % 360f - 180f);
		userInfo.Add("floorNumber", floorNumber);
		NotificationCenter.DefaultCenter.PostNotification(this, "FloorPanning", userInfo);

		notifySubscribersTrigger = false;
	}

    //See the TowerController for an explanation as to why this is neccessary
    public void CompanionLocking()
    {
        // All floors should not be able to rotate, but they must store the value of their original locked value
        floorLocked = true;
    }

    /// <summary>
    /// companionLockingValue is copied from floorLocked only in Start, so any change to floorLocked
    /// made after Start is replaced here.
    /// </summary>
    public void CompanionUnlocking()
    {
        // Resume the wrongly overwritten value
        floorLocked = companionLockingValue;
    }

    #region Inputs

    /// <summary>
    /// These Inputs members are empty. The floor reacts only through its gestures.
    /// </summary>
    public void Tap(RaycastHit hit, bool bHit) {

    }

    public void Hold(RaycastHit hit, bool bHit) {

    }

    public void Dragging(RaycastHit hit, bool bHit, Vector3 startPoint, Vector3 currentPoint) {
        
    }
    
    public void Released(InputController.InputType previousType) {
        
    }

    #endregion
}
