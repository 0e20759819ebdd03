using UnityEngine;

public class LennonRotateBeam : MonoBehaviour
{
    private float rotateZ;
    // Use this for initialization
    void Start ()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Spins at 360 degrees per second, one full turn a second; rotateZ keeps growing and is
        // never wrapped.
        rotateZ += 360 * Time.deltaTime;
        transform.localRotation = Quaternion.Euler(0, 0, rotateZ);
    }
}
