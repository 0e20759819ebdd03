/*
 * Holds a list of scene names set in the inspector and has no behaviour.
 */
using UnityEngine;

public class ReadSceneNames : MonoBehaviour
{
    public string[] scenes;
}
