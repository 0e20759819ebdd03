/*
 * A wire part that accepts no connections and leaves wire colours unchanged.
 */
using UnityEngine;

public class Box : WirePart 
{
    protected override void InactiveWireColor() 
	{
	}
	protected override void ActiveWireColor() 
	{
	}

    protected override bool validConnection(GameObject endPoint)
    {
        return false;
    }

}
