/*
 * Turns the camera container around its vertical axis from touch gestures: pans rotate it by
 * horizontal finger travel and flicks by quarter turns. The handlers only change the target
 * rotation, and Update eases the container toward it each frame. Each change is announced through
 * NotificationCenter with the turn applied and the yaw relative to where the last pan began. All
 * input is ignored while LockCameraPan is set or the camera is zoomed in.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;

namespace TouchScript.Behaviors {
	/// <summary>
	/// This class allows to control a GameObject's transformation with a pan gesture.
	/// </summary>
	public class FloorBasePanController : MonoBehaviour {
		public float Speed = 10.0f;
		
		public float PanMultiplier = 360.0f;

		public bool AllowChangingFromOutside = true;
		
		public bool LockCameraPan = false;
		
		SimplePanGesture panGesturer;
		
		FlickGesture flickGesture;
		
		GameObject cameraContainer;
		
		private AudioManager am;
		
		Quaternion startPanRotation;
		
		[HideInInspector]
		public Quaternion localRotationToGo;
		
		[HideInInspector]
		public Quaternion lastLocalRotation;

		void Awake () {
			// The container must be found before setDefaults, which reads its rotation.
			cameraContainer = GameObject.FindGameObjectWithTag("CameraContainer");
			setDefaults();
			
			panGesturer = GetComponent<SimplePanGesture>();
			flickGesture = GetComponent<FlickGesture>();
			am = GameObject.FindGameObjectWithTag ("AudioController").GetComponent<AudioManager>();
		}
		
		void OnEnable()
		{
			if (panGesturer != null) {
				// Handlers subscribe here and unsubscribe in OnDisable, so a re-enabled component
				// gets each event once.
				panGesturer.Panned += rotateHandler;
				panGesturer.PanStarted += HandlePanStarted;
				panGesturer.PanCompleted += HandlePanCompleted;
			}

			if(flickGesture != null) {
				flickGesture.Flicked += HandleFlicked;
			}
		}
		
		void OnDisable()
		{
			if (panGesturer != null) {
				panGesturer.Panned -= rotateHandler;
				panGesturer.PanStarted -= HandlePanStarted;
				panGesturer.PanCompleted -= HandlePanCompleted;
			}
			
			if(flickGesture != null) {
				flickGesture.Flicked -= HandleFlicked;
			}
		}

		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			var step = Speed*Time.deltaTime;
			// If the container's rotation differs from what this method last wrote, something else
			// turned it, and that rotation becomes the new target.
			if (AllowChangingFromOutside && cameraContainer.transform.localRotation != lastLocalRotation)
				localRotationToGo = cameraContainer.transform.localRotation;
			// The Lerp factor is Speed times frame time, e.g. 10 at 60 fps moves about 0.17 of the
			// remaining turn per frame.
			lastLocalRotation = cameraContainer.transform.localRotation = Quaternion.Lerp(cameraContainer.transform.localRotation, localRotationToGo, step);
		}
		
		void setDefaults() {
			localRotationToGo = lastLocalRotation = cameraContainer.transform.localRotation;
		}
		
		void HandleFlicked (object sender, EventArgs e)
		{
			if(LockCameraPan || cameraContainer.GetComponent<DynamicCamera>().zoomedIn) return;
			
			FlickGesture gest = (FlickGesture)sender;
			Vector2 screenFlickVector = gest.ScreenFlickVector;
			
			Quaternion localQuaternionToRotate;
			
			// A rightward flick turns -90 degrees about up; any other flick, including zero, turns
			// +90.
			if (screenFlickVector.x > 0)
			{
				localQuaternionToRotate = Quaternion.AngleAxis(-90, Vector3.up);
			}
			else
			{
				localQuaternionToRotate = Quaternion.AngleAxis (90, Vector3.up);
			}
			
			localRotationToGo = localQuaternionToRotate * localRotationToGo;
			
			Hashtable args = new Hashtable();
			args["rotation"] = localQuaternionToRotate;
			// Wraps the yaw difference into -180 to 180, e.g. target 350 and start 10:
			// 350-10+540=880, mod 360 is 160, minus 180 gives -20.
			args["rotationRelativeToStartY"] = (localRotationToGo.eulerAngles.y - startPanRotation.eulerAngles.y + 540f) % 360f - 180f;
			NotificationCenter.DefaultCenter.PostNotification(this, "BaseFloorFlicked", args);
		}
		
		void HandlePanCompleted (object sender, EventArgs e)
		{
			// The stop sound plays even when rotation is locked, matching the start sound in
			// HandlePanStarted.
			am.TriggerEvent ("Stop_Camera_Rotation");
			
			if(LockCameraPan || cameraContainer.GetComponent<DynamicCamera>().zoomedIn) return;
			NotificationCenter.DefaultCenter.PostNotification(this, "BaseFloorPanStopped", new Hashtable());
		}
		
		void HandlePanStarted (object sender, EventArgs e)
		{
			am.TriggerEvent ("Play_Camera_Rotation");
			
			if(LockCameraPan || cameraContainer.GetComponent<DynamicCamera>().zoomedIn) return;
			startPanRotation = cameraContainer.transform.localRotation;
			NotificationCenter.DefaultCenter.PostNotification(this, "BaseFloorPanStarted", new Hashtable());
		}

		/// <summary>
		/// Called when a pan gesture is in progress.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event.</param>
		void rotateHandler (object sender, EventArgs e)
		{
			if(LockCameraPan || cameraContainer.GetComponent<DynamicCamera>().zoomedIn) return;
			
			SimplePanGesture gesture = (SimplePanGesture)sender;
			
			Quaternion localQuaternionToRotate;
			
			if(cameraContainer.transform.parent == null) {
				// Horizontal travel in normalized screen units times PanMultiplier gives degrees,
				// e.g. a quarter of the screen width at 360 gives 90.
				localQuaternionToRotate = Quaternion.AngleAxis((gesture.NormalizedScreenPosition.x - gesture.PreviousNormalizedScreenPosition.x) * PanMultiplier, gesture.ProjectionNormal);
			} else {
				// With a parent, the axis is converted into the parent's space, because
				// localRotation is relative to the parent.
				localQuaternionToRotate = Quaternion.AngleAxis((gesture.NormalizedScreenPosition.x - gesture.PreviousNormalizedScreenPosition.x) * PanMultiplier, cameraContainer.transform.parent.InverseTransformDirection(gesture.ProjectionNormal));
			}
			
			localRotationToGo = localQuaternionToRotate * localRotationToGo;
			
			Hashtable args = new Hashtable();
			args["rotation"] = localQuaternionToRotate;
			args.Add("rotationRelativeToStartY", (localRotationToGo.eulerAngles.y - startPanRotation.eulerAngles.y + 540f) % 360f - 180f);
			NotificationCenter.DefaultCenter.PostNotification(this, "BaseFloorPanning", args);
		}
	}
}
