using UnityEngine;

public class LoadLevels : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Each method loads one fixed scene by name, for use from UI buttons.
	/// </summary>
	public void loadCamera1(){
		Application.LoadLevel("KaspersCam1");
	}

	public void loadCamera2(){
		Application.LoadLevel("KaspersCam2");
	}

	public void loadCamera3(){
		Application.LoadLevel("KaspersCam3");
	}
}
