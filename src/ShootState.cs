/*
 * Fires at the player on a reload cycle. Each frame adds to downTime, and once downTime passes
 * reloadTime the enemy's oneShot flag is set so Shoot runs. ShootLazer clears oneShot after
 * spawning a shot. A failed sight check sends a non-guarding enemy to alert, and a guarding enemy
 * returns to guard.
 */
using UnityEngine;

public class ShootState : IEnemyState {
    private readonly StatePatternEnemy enemy;
    private float searchTimer;

    private bool keepShooting;
    private float downTime;

    LineRenderer lineRenderer;
    RaycastHit hit;

    public ShootState(StatePatternEnemy statePatternEnemy) {
        enemy = statePatternEnemy;
    }
    public void OnTriggerEnter(Collider other) { }

    public void ToAlertState() {
        enemy.currentState = enemy.alertState;
    }
    public void ToChaseState() {
        Debug.Log("Enemy: Can't transition to this state");
    }

    public void ToShootState() {
        Debug.Log("Enemy: Can't transition to the same state");
    }
    public void ToPatrolState() {
        Debug.Log("Enemy: Can't transition to this state");
    }
    public void ToGuardState() {
        enemy.currentState = enemy.guardState;
    }



    public void UpdateState() {
        searchTimer += Time.deltaTime;
        downTime += Time.deltaTime;

        // For example, with a reloadTime of 1, oneShot is raised on the first frame after one
        // second and the count restarts from 0.
        if (downTime > enemy.reloadTime) {
            downTime = 0;
            enemy.oneShot = true;
        }
        if (enemy.oneShot)
            Shoot();

    }
    /// <summary>
    /// Each call rechecks sight along the eyes. On a hit it stops the agent and fires at the exact
    /// hit point, and keepShooting records whether this call fired.
    /// </summary>
    private void Shoot() {
        keepShooting = false;
        if (Physics.SphereCast(enemy.eyes.transform.position, 0.5f, enemy.eyes.forward, out hit, enemy.sightRange, LayerMask.GetMask("Enemy", "Wall")) && hit.collider.CompareTag("Player")) {
            enemy.am.TriggerEvent("Play_Shoot");
            enemy.animator.SetTrigger("Fire");
            enemy.GetComponent<MeshRenderer>().material.color = Color.red;
            if (enemy.navmeshAgent.enabled) {
                enemy.navmeshAgent.Stop();
            }
            enemy.ShootLazer(hit.point);
            keepShooting = true;
        }
        if (!keepShooting && !enemy.isGuarding) {
            ToAlertState();
        }
        // A guard goes back to guarding after every Shoot call, hit or miss.
        if (enemy.isGuarding)
            ToGuardState();
    }
}
