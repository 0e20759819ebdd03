using UnityEngine;

/// <summary>
/// Something the teleporters can carry from floor to floor.
/// </summary>
public class Teleportable : MonoBehaviour {
}
