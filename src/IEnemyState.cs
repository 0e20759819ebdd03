using UnityEngine;

/// <summary>
/// One state of a StatePatternEnemy. The enemy runs UpdateState each frame, and the states swap
/// currentState among themselves.
/// </summary>
public interface IEnemyState {
    void UpdateState();
    void OnTriggerEnter(Collider other);
    void ToAlertState();
    void ToChaseState();
    void ToShootState();
    void ToPatrolState();
    void ToGuardState();
}
