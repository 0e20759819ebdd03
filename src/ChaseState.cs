/*
 * Each update recasts from the eyes toward the current chaseTarget, clearing lostTimer on a
 * sighting and adding the frame time otherwise, then either hands over to alert or steers the
 * agent. Only the move to alert is allowed, and the other To calls just log and leave the state
 * unchanged.
 */
using UnityEngine;

/// <summary>
/// Chase state: follows chaseTarget with the agent at chaseSpeed while the enemy sees it; out of
/// sight for chaseDuration, the enemy turns to alert.
/// </summary>
public class ChaseState : IEnemyState {
    private readonly StatePatternEnemy enemy;
    private float lostTimer;

    public ChaseState(StatePatternEnemy statePatternEnemy) {
        enemy = statePatternEnemy;
    }

    public void UpdateState() {
        Look();
        Chase();
    }

    public void OnTriggerEnter(Collider other) { }

    public void ToAlertState() {
        lostTimer = 0f;
        enemy.currentState = enemy.alertState;
    }

    public void ToChaseState() {
        Debug.Log("Enemy: Can't transition to the same state");
    }

    public void ToShootState() {
        Debug.Log("Enemy: Can't transition to this state");
    }

    public void ToPatrolState() {
        Debug.Log("Enemy: Can't transition to this state");
    }

    public void ToGuardState() {
        Debug.Log("Enemy: Can't transition to this state");
    }

    private void Look() {
        RaycastHit hit;
        // The cast aims at the target itself rather than along eyes.forward, so the enemy keeps
        // sight while facing away; chaseTarget must already be set, as AlertState does just before
        // switching here.
        Vector3 toTarget = enemy.chaseTarget.position - enemy.eyes.transform.position;
        if (Physics.SphereCast(enemy.eyes.transform.position, 0.5f, toTarget, out hit, enemy.sightRange, LayerMask.GetMask("Enemy", "Wall")) && hit.collider.CompareTag("Player")) {
            enemy.chaseTarget = hit.transform;
            lostTimer = 0f;
        } else {
            lostTimer += Time.deltaTime;
        }
    }

    private void Chase() {
        // The check uses the lostTimer that Look has just updated; with a chaseDuration of 2, that
        // is 120 frames at 60 a second without a sighting.
        if (lostTimer >= enemy.chaseDuration) {
            ToAlertState();
            return;
        }
        if (enemy.navmeshAgent.enabled) {
            enemy.navmeshAgent.speed = enemy.chaseSpeed;
            enemy.navmeshAgent.destination = enemy.chaseTarget.position;
            // AlertState stops the agent on every frame of its search, so Resume is needed here or
            // the agent would keep standing after it has a destination.
            enemy.navmeshAgent.Resume();
        }
    }
}
