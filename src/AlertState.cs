/*
 * Each UpdateState looks ahead for the player first and then searches, so a sighting in the same
 * frame hands the enemy to chase or shoot before any turning or timing happens. The state reads
 * its settings from the shared StatePatternEnemy and writes only chaseTarget or shootTowards and
 * currentState. Every outgoing To call clears searchTimer before switching, so a later return to
 * this same instance begins a fresh search.
 */
using UnityEngine;

/// <summary>
/// Alert state: the enemy has lost the player. It turns on the spot at searchingTurnSpeed while it
/// looks, and after searchingDuration without a sighting goes back to patrol, or a guard to guard.
/// </summary>
public class AlertState : IEnemyState {
    private readonly StatePatternEnemy enemy;
    private float searchTimer;

    public AlertState(StatePatternEnemy statePatternEnemy) {
        enemy = statePatternEnemy;
    }

    public void UpdateState() {
        Look();
        Search();
    }

    public void OnTriggerEnter(Collider other) { }

    public void ToAlertState() {
        Debug.Log("Enemy: Can't transition to the same state");
    }

    public void ToChaseState() {
        searchTimer = 0f;
        enemy.currentState = enemy.chaseState;
    }

    public void ToShootState() {
        searchTimer = 0f;
        enemy.currentState = enemy.shootState;
    }

    public void ToPatrolState() {
        searchTimer = 0f;
        enemy.currentState = enemy.patrolState;
    }

    public void ToGuardState() {
        searchTimer = 0f;
        enemy.currentState = enemy.guardState;
    }

    private void Look() {
        RaycastHit hit;
        // The cast only hits colliders on the Enemy and Wall layers, so the player is seen only
        // when its collider lies on one of those layers with the Player tag and nothing nearer on
        // them blocks the sphere.
        if (Physics.SphereCast(enemy.eyes.transform.position, 0.5f, enemy.eyes.forward, out hit, enemy.sightRange, LayerMask.GetMask("Enemy", "Wall")) && hit.collider.CompareTag("Player")) {
            enemy.am.TriggerEvent("Play_Detecting_Enemy");
            // The target is stored before the switch so the next state already has it on its first
            // update.
            if (!enemy.canShoot) {
                enemy.chaseTarget = hit.transform;
                ToChaseState();
            } else {
                enemy.shootTowards = hit.transform;
                ToShootState();
            }
        }
    }

    private void Search() {
        // Look may already have switched state this frame; without this return the enemy would
        // keep turning and could even reach the duration and overwrite the new state with patrol
        // or guard.
        if (enemy.currentState != this) {
            return;
        }
        if (enemy.navmeshAgent.enabled) {
            // Stop is called only on an enabled agent, but the turn below runs either way.
            enemy.navmeshAgent.Stop();
        }
        // With a searchingTurnSpeed of 120 and a frame of 1/60 second, the enemy turns 2 degrees
        // per frame.
        enemy.navmeshAgent.transform.Rotate(0f, enemy.searchingTurnSpeed * Time.deltaTime, 0f);
        searchTimer += Time.deltaTime;

        // With a searchingDuration of 4 at 60 frames a second, the enemy leaves after about 240
        // frames without a sighting; the timer itself is cleared by the To method that is called.
        if (searchTimer >= enemy.searchingDuration) {
            if (enemy.isGuarding) {
                ToGuardState();
            } else {
                ToPatrolState();
            }
        }
    }
}
