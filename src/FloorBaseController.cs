/*
 * Adds nothing to FloorController; it gives the base floor its own component type.
 */
using UnityEngine;

public class FloorBaseController : FloorController {


}
