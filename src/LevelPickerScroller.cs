/*
 * Scrolls a vertical level picker by easing this object's local Y toward a target Y,
 * localPositionToGO. Pans add the finger movement to the target and flicks jump it by flickOffset;
 * both limit it to between 0 and lastModulePosition. A pan that ends above 100 may rest up to 225
 * in the planet area instead. Each frame the remaining gap is also added to every PlanetParallax
 * YOffset.
 */
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;

public class LevelPickerScroller : MonoBehaviour 
{
	// Speed of virtual mouse cursor and scene scrolling
	public float Speed = 10f;
	public float PanMultiplier = 10f;
	public float flickOffset = 100f;
	public bool AllowChangingFromOutside = true;

	// TouchScript gesture that recognizes user panning
	private SimplePanGesture panGesturer;
	private FlickGesture flickGesturer;

	/// <summary>
	/// The Y position the picker eases toward; Update moves the picker toward only its y.
	/// </summary>
	private Vector3 localPositionToGO;
	/// <summary>
	/// The lowest target allowed, set in Start to -13 * 9 = -117 because each level is 13 units
	/// apart.
	/// </summary>
	private float lastModulePosition;

	private PlanetParallax[] planetParallaxes;

	GameObject lightBeam;

	void Awake()
	{
		lightBeam = GameObject.FindGameObjectWithTag("LightBeam");
		// setDefaults reads lightBeam, so the beam must be found first.
		setDefaults();
	}

	// Use this for initialization
	void Start () 
	{
		panGesturer = GetComponent<SimplePanGesture>();
		if (panGesturer != null) 
		{
			panGesturer.Panned += HandlePanned;
			panGesturer.PanCompleted += HandlePanCompleted;
		}

		flickGesturer = GetComponent<FlickGesture>();
		if (flickGesturer != null){
			flickGesturer.Flicked += HandleFlicked;
		}

		lastModulePosition = -13.0f*9.0f;
		planetParallaxes = (PlanetParallax[])FindObjectsOfType(typeof(PlanetParallax));

		// This overrides the start position from setDefaults with the newest finished level.
		LookAtNewestLevel();
	}
	
	// Update is called once per frame
	void Update () 
	{
		float lerpSpeed = Speed * Time.deltaTime;

		for(int i =0; i < planetParallaxes.Length; i++){
			// The remaining gap is added every frame, so the parallax offsets keep growing for as
			// long as the picker is moving.
			planetParallaxes[i].YOffset += localPositionToGO.y - transform.localPosition.y;
		}

		// The lerp factor is Speed * deltaTime, for example 10 * 0.016 = 0.16, so each frame
		// covers 16% of the remaining gap. Only y changes.
		transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(transform.localPosition.x, localPositionToGO.y, transform.localPosition.z), lerpSpeed);
	}

	private void LookAtNewestLevel(){
		// With LastLevelFinished = 3 the picker jumps straight to y = -39; with no saved value it
		// goes to 0.
		Vector3 movement = new Vector3(0, PlayerPrefs.GetInt("LastLevelFinished", 0)*-13f, 0);
		localPositionToGO.y = movement.y;
		transform.localPosition = movement;
	}

	private void setDefaults()
	{
		// The start position is the negated TransformPoint of the beam's world position, raised by
		// 10; the target's y is then limited to at most 0.
		Vector3 fromTowerPos = - lightBeam.transform.TransformPoint(lightBeam.transform.position) + new Vector3(0, 10, 0);

		transform.localPosition = fromTowerPos;

		localPositionToGO = fromTowerPos;
		if(localPositionToGO.y > 0) localPositionToGO = new Vector3(localPositionToGO.x, 0, localPositionToGO.z);
	}

	private void HandleFlicked(object sender, System.EventArgs e)
	{
		FlickGesture f = (FlickGesture)sender;
		Vector2 velocity = f.ScreenFlickVector;
		Vector3 newPos = Vector3.zero;

		// A downward flick moves the target down by flickOffset. From 0, one flick gives -100 and
		// a second gives -200, which is limited to -117.
		if (velocity.y < 0) {
			newPos.y -= flickOffset;
		} else {
			newPos.y += flickOffset;
		}

		localPositionToGO.y += newPos.y;

		if(localPositionToGO.y > 0) {
			localPositionToGO.y = 0;
		} else if(localPositionToGO.y < lastModulePosition) { 
			localPositionToGO.y = lastModulePosition;
		}
	}			

	private void HandlePanCompleted(object sender, System.EventArgs e)
	{
		//if we are "off-screen" into the planets, don't make the level picker animation back up
		if (localPositionToGO.y > 100){
			int planetCount = 7;

			float extraPlanetDistance = 15f;
			float planetZero = 120f;
			// 120 + 7 * 15 = 225 is the highest target allowed in the planet area.
			float lastPlanetDistance = (planetZero + planetCount*extraPlanetDistance);

			if (localPositionToGO.y > lastPlanetDistance)
				 	localPositionToGO.y = lastPlanetDistance;
		}
		else if(localPositionToGO.y > 0) {
			localPositionToGO.y = 0;
		} else if(localPositionToGO.y < lastModulePosition) { 
			localPositionToGO.y = lastModulePosition;
		}
	}
	
	private void HandlePanned(object sender, System.EventArgs e)
	{	
		SimplePanGesture gesture = (SimplePanGesture)sender;
		// The scaled pan change is added to all three components of the target, but Update applies
		// only its y.
		localPositionToGO += gesture.LocalDeltaPosition * PanMultiplier;
	}
}
