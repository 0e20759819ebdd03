/*
 * Runs each frame as the enemy's current state, first a sight check that can hand control to chase
 * or shoot, then the wait-and-turn cycle. Timer and turn progress live in the fields, so every
 * call picks up where the previous frame left off.
 */
using UnityEngine;

/// <summary>
/// Guard state: stands still, waits lookingTime seconds, then turns parentLAZER 180 degrees and
/// starts waiting again. A sighting switches a shooting enemy to the shoot state, any other to chase.
/// </summary>
public class GuardState : IEnemyState {
    private readonly StatePatternEnemy enemy;
    /// <summary>
    /// Seconds counted since the last turn finished. It is reset to 0 once the heading reaches
    /// endRot.
    /// </summary>
    private float guardTime;
    private float lookingTime = 2.0f;
    private float timeSpentRotating;
    private Vector3 newRot;
    private Vector3 oldRot;
    private Vector3 endRot;
    /// <summary>
    /// Stays true until the first frame of a turn captures oldRot and endRot, so the start heading
    /// stays fixed for the whole turn.
    /// </summary>
    private bool firstIteration = true;
    public GuardState(StatePatternEnemy statePatternEnemy) {
        enemy = statePatternEnemy;
    }
    public void UpdateState() {
        // Look runs before Guard, so on a sighting currentState changes but this state's timer or
        // turn still advances for the current frame.
        Look();
        Guard();
    }
    private void Guard() {
        if (guardTime > lookingTime) {
            if (firstIteration) {
                firstIteration = false;
                timeSpentRotating = 0;
                oldRot = enemy.parentLAZER.transform.localEulerAngles;
                newRot = new Vector3(0f, 180f, 0f);
                endRot = oldRot + newRot;
            }
            // Both headings are rounded to whole degrees and compared modulo 360. For example,
            // with oldRot.y 270 the target endRot.y is 450. Once the engine reports 90, |90-450| =
            // 360, and 360 % 360 = 0, so the turn ends.
            if (Mathf.Abs(Mathf.Round(enemy.parentLAZER.transform.localEulerAngles.y) - Mathf.Round(endRot.y)) % 360f > 0.1f) {
                timeSpentRotating += Time.deltaTime;
                // Lerp clamps its factor to 1, so the offset grows linearly from 0 to 180 degrees
                // over 1/patrolRotationSpeed seconds. At a speed of 1, the half-turn takes one
                // second.
                enemy.parentLAZER.transform.localEulerAngles = oldRot + new Vector3(0f, Vector3.Lerp(Vector3.zero, newRot, timeSpentRotating * enemy.patrolRotationSpeed).y, 0f);
            } else {
                firstIteration = true;
                guardTime = 0;
            }
        } else {
            guardTime += Time.deltaTime;
        }
    }
    private void Look() {
        Debug.DrawRay(enemy.eyes.transform.position, enemy.eyes.forward);
        RaycastHit hit;
        if (Physics.SphereCast(enemy.eyes.transform.position, 0.5f, enemy.eyes.forward, out hit, enemy.sightRange, LayerMask.GetMask("Enemy", "Wall")) && hit.collider.CompareTag("Player")) {
            enemy.am.TriggerEvent("Play_Detecting_Enemy");
            if (!enemy.canShoot) {
                enemy.animator.SetTrigger("detect");
                enemy.chaseTarget = hit.transform;
                ToChaseState();
            } else {
                enemy.shootTowards = hit.transform;
                ToShootState();
            }
        }
    }
    public void ToAlertState() {
        Debug.Log("Enemy: Can't transition to this state");
    }
    public void ToChaseState() {
        enemy.currentState = enemy.chaseState;
    }
    public void ToShootState() {
        enemy.currentState = enemy.shootState;
    }
    public void ToPatrolState() {
        Debug.Log("Enemy: Can't transition to this state");
    }
    public void ToGuardState() {
        Debug.Log("Enemy: Can't transition to this state");
    }
    public void OnTriggerEnter(Collider other) {
        return;
    }
}
