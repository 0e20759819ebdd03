/*
 * Static helpers for elapsed-time fractions, angle snapping and comparison, floor lookup,
 * coroutines that turn or move transforms, hallway lookup, compass directions under rotation, and
 * ancestor search by tag or name. PlayerMoveTo and MoveUpTo both step with a Lerp fraction from
 * TimeClamped and snap to the exact target once close enough.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;

public static class Toolbox 
{
	/// <summary>
	/// Clockwise order, used by GetDirectionWithRotation; each index step is 90 degrees.
	/// </summary>
	static string[] directions = {"North", "East", "South", "West"};

    /// <summary>
    /// Fraction of duration elapsed since startTime, not limited to 0..1. Starting at 10 with
    /// duration 2, it gives 0.5 at time 11 and 1.5 at time 13.
    /// </summary>
    public static float TimeClamped( float startTime, float duration )
    {
        return (Time.time - startTime) / duration;
    }

    /// <summary>
    /// Returns the nearest of 0, 90, 180, 270 and 360. A strict comparison lets the lower angle win
    /// a tie, so 350 gives 360, 45 gives 0 and -30 gives 0.
    /// </summary>
    public static float snapToClosestCardinalAngle(float angle)
    {
        float[] cardinalAngles = {0f, 90f, 180f, 270f, 360f};
        int index = 0;
        float differenceFromAngle = float.MaxValue;

        for(int i = 0; i < cardinalAngles.Length; i++) 
		{
            if (Mathf.Abs(angle - cardinalAngles[i]) < differenceFromAngle)
            {
                differenceFromAngle = Mathf.Abs(angle - cardinalAngles[i]);
                index = i;
            }
        }
        return cardinalAngles[index];
    }	
	
	public static bool V3Equal(Vector3 a, Vector3 b)
    {
        // A squared distance below 0.0001 means the points lie less than 0.01 apart.
        return Vector3.SqrMagnitude(a - b) < 0.0001;
    }

    public static bool Quat3Equal(Quaternion a, Quaternion b)
    {
        // Only an angle of exactly zero counts as equal.
        return Quaternion.Angle(a, b) == 0f;
    }

    public static float DeltaRotation(float previous, float next)
    {
        // The shortest turn between the two angles, without its sign: 350 and 10 give 20.
        return Mathf.Min(Mathf.Abs(next - previous), Mathf.Abs(next - previous + 360), Mathf.Abs(previous - next + 360));
    }

    public static List<GameObject> GetFloors()
    {
        List<GameObject> floors = new List<GameObject>(GameObject.FindGameObjectsWithTag("Floor"));
        // Orders floors by height, lowest first; the height difference is cut to an int before it
        // is compared.
        floors.Sort((GameObject a, GameObject b) => (int)(a.GetComponent<FloorController>().transform.position.y - b.GetComponent<FloorController>().transform.position.y));
        return floors;
    }

    public static IEnumerator PlayerLookAt(Transform player, Transform lookAt, float turnTime=2f)
    {

        float startTime = Time.time;
        // Keeps only the yaw toward the target, so the player turns about the vertical axis
        // without tilting.
        Quaternion rotation = Quaternion.Euler(0, Quaternion.LookRotation(lookAt.position - player.position).eulerAngles.y, 0);
        // Each frame slerps from the current rotation toward the target by a growing fraction, and
        // stops once within 1 degree, without a final snap.
        while (Quaternion.Angle(player.transform.rotation, rotation) >= 1)
        {
               player.rotation = Quaternion.Slerp(player.transform.rotation, rotation, TimeClamped(startTime, turnTime) / turnTime);
            yield return null;
        }
        yield return null;
    }

    public static IEnumerator PlayerMoveTo(Transform player, Transform moveTo, float time = 5f)
    {

		Animator anim = player.gameObject.GetComponentInChildren <Animator>();
        float startTime = Time.time;
        // The target keeps the player's own height, so the walk stays level until the final snap.
        Vector3 movePoint = new Vector3(moveTo.position.x, player.transform.position.y, moveTo.position.z);
		anim.SetFloat ("velocity", 0.5f);
        while(Vector3.Distance(player.transform.position, movePoint) >= 0.1f)
        {
            Vector3 v = Vector3.Lerp(player.transform.position, movePoint, TimeClamped(startTime, time) / time);
			// Sets the animator velocity to the per-frame speed divided by 10.
			anim.SetFloat("velocity", Vector3.Distance(player.transform.position, v) / Time.deltaTime / 10f);
			player.transform.position = v;
            yield return null;
        }
        // Snaps to the full target position, including its height.
        player.position = moveTo.position;
		anim.SetFloat ("velocity", 0f);
        yield return null;
    }

    /// <summary>
    /// Moves t toward movePoint until within 0.01, then sets it exactly.
    /// </summary>
    public static IEnumerator MoveUpTo(Transform t, Vector3 movePoint, float time=5f)
    {
        float startTime = Time.time;
        while(Vector3.Distance(t.transform.position, movePoint) >= 0.01f)
        {
            t.transform.position = Vector3.Lerp(t.transform.position, movePoint, TimeClamped(startTime, time) / time);
            yield return null;
        }
        t.position = movePoint;
        yield return null;
    }

    public static Transform GetHallway(Transform floor, string hallway)
    {
        // Expects the path Geometry, then Hallways, then the named hallway under the floor.
        return floor.transform.FindChild("Geometry").FindChild("Hallways").FindChild(hallway);


    }

    public static string GetDirectionWithRotation(string direction, float rotation)
    {
        int currentDirectionIndex = 0;
        for(int i = 0; i < directions.Length; i++)
        {
            if (directions[i] == direction)
                currentDirectionIndex = i;
        }
        // Each whole 90 degrees steps one place clockwise. For example, "East" with 180 gives 1 +
        // 2 = 3, which is "West". 135 counts as one step, and -90 one step back. An unknown
        // direction starts from "North".
        currentDirectionIndex = currentDirectionIndex + ((int)((rotation % 360f) / 90f));
        return directions[(currentDirectionIndex % 4 + 4) % 4];
    }
	
	/// <summary>
	/// Search starts at the parent, so the object's own tag is not checked. It returns the nearest
	/// ancestor with the tag, or null at the root.
	/// </summary>
	public static GameObject FindParentWithTag(GameObject childObject, string tag)
	{
		Transform t = childObject.transform;
		while (t.parent != null) 
		{
			if(t.parent.tag == tag)
			{
				return t.parent.gameObject;		
			}
			t = t.parent.transform;
		}
		return null;
	}
	
	/// <summary>
	/// Works like FindParentWithTag, matching the object name instead of the tag.
	/// </summary>
	public static GameObject FindParentWithName(GameObject childObject, string name)
	{
		Transform t = childObject.transform;
		while (t.parent != null) 
		{
			if(t.parent.name == name)
			{
				return t.parent.gameObject;		
			}
			t = t.parent.transform;
		}
		return null;
	}


}
