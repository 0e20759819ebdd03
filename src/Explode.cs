/*
 * Five seconds after starting, breaks every active object in the scene into loose physics pieces
 * and blasts them outward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Explode : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine(TimedExplode());
	}

	// Update is called once per frame
	void Update () {

	}

	IEnumerator TimedExplode() {
		yield return new WaitForSeconds(5.0f);
		Debug.Log ("EXPLODE");
		ExplodeFloors ();
		yield return null;
	}

	void ExplodeFloors()
	{
		//Find all game objects
		GameObject[] searching = FindObjectsOfType <GameObject>();
		foreach (GameObject target in searching)
		{
			if (target.activeInHierarchy == true) //only active
			{
				TearApart(target.transform);
			}
		}
	}

	void TearApart(Transform parent)
	{
		List<Rigidbody> pieces = new List<Rigidbody>();

		// A copy of the child list, as each child leaves the parent inside the loop.
		foreach(Transform child in parent.Cast<Transform>().ToList())
		{
			// Depth first: grandchildren are detached before their parent, and each child gets a
			// Rigidbody and leaves its parent.
			TearApart(child);
			child.gameObject.AddComponent<Rigidbody>();
			child.parent = null;
			pieces.Add(child.GetComponent<Rigidbody> ());
		}

		foreach (Rigidbody rb in pieces) 
		{
			// Force 1000 from the world origin with radius 1000, pushing every piece away from the
			// origin.
			rb.AddExplosionForce (1000, Vector3.zero, 1000);
		}
	}
}
