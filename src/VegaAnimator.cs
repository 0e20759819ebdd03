/*
 * Declares an animator state behaviour with no code of its own.
 */
using UnityEngine;

public class VegaAnimator : StateMachineBehaviour {
}
