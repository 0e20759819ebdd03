/*
 * Moves a spawned shot in a straight line at a fixed speed. It removes the shot once it has
 * travelled maxDistance from where it spawned or touches a collider that has a MeshRenderer.
 * Hitting the player also deactivates the shooter and kills the player.
 */
using UnityEngine;

public class LazerBehavior : MonoBehaviour {
    private Vector3 startPos;
    private Vector3 direction = Vector3.zero;
    private float speed = 2.0f;
    private float maxDistance = 10.0f;
    private Rigidbody rb;
    private PlayerController pc;
    private GameObject parent;
    void Start() {
        pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        rb = GetComponent<Rigidbody>();
        startPos = transform.position;
    }
    void FixedUpdate() {
        // Velocity is reapplied every physics step, so until setDirection arrives the direction is
        // zero and the shot does not move.
        rb.velocity = direction * speed;

        if (Vector3.Distance(startPos, transform.position) > maxDistance) {
            Destroy(this.gameObject);
        }
    }


    void OnTriggerEnter(Collider trigger) {
        if (trigger.GetComponent<MeshRenderer>() != null && (trigger.name != "Enemy")) {
            Destroy(this.gameObject);
        }
        if (trigger.tag == "Player") {
            parent.GetComponent<StatePatternEnemy>().activeBots = false;
            Destroy(this.gameObject);
            // Destroy takes effect only at the end of the frame, so the kill still runs after it
            // and can use parent.
            pc.KillPlayer("LazerShot", parent.transform);
        }
    }

    /// <summary>
    /// The direction is taken from the shot's current position, which is the shooter's eyes when
    /// the shot is spawned.
    /// </summary>
    void setDirection(Vector3 hit) {
        direction = (hit - transform.position).normalized;
    }

    void setSpeed(float s) {
        speed = s;
    }

    void whosYourDaddy(GameObject GO) {
        parent = GO;
    }

}
