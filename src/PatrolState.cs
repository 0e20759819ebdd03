/*
 * Patrols waypoints with a NavMeshAgent, checking sight on every frame first. Each UpdateState
 * either walks toward wayPoints[nextWayPoint] or, after arrival, turns the agent toward the next
 * waypoint. reachedNewWaypoint switches between these two phases. PointPatrol and CirkularPatrol
 * choose the next index, either back and forth or around a ring, and isDestinationReachable
 * filters out waypoints that have no full path. A sighting hands control to chase or shoot, and
 * touching the player hands it to alert.
 */
using UnityEngine;

public class PatrolState : IEnemyState
{
    private readonly StatePatternEnemy enemy;

    /// <summary>
    /// False while walking and true while turning after arrival. Patrol sets it and Rotate clears
    /// it when the turn ends.
    /// </summary>
    private bool reachedNewWaypoint;
    private float timeSpentRotating;
    /// <summary>
    /// Direction of travel for back-and-forth patrol. PointPatrol flips it at either end of the
    /// list.
    /// </summary>
    private bool patrolPositive = true;
    private Vector3 newRot;
    private Vector3 oldRot;

    public PatrolState(StatePatternEnemy statePatternEnemy)
    {
        enemy = statePatternEnemy;
    }

    public void UpdateState()
    {
        // Look runs before movement, so a sighting switches state while this frame's walk or turn
        // still runs.
        Look();
        if (!reachedNewWaypoint)
            Patrol();
        else
            Rotate();
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            ToAlertState();
        }
    }

    public void ToAlertState()
    {
        enemy.currentState = enemy.alertState;
    }

    public void ToPatrolState()
    {
        Debug.Log("Enemy: Can't transition to the same state");
    }

    public void ToGuardState()
    {
        Debug.Log("Enemy: Can't transition to this state");
    }

    public void ToChaseState()
    {
        // Entering chase also starts both particle systems, which Start stops for non-shooting
        // enemies.
        enemy.currentState = enemy.chaseState;
        enemy.particle.Play();
        enemy.particle2.Play();
    }

    public void ToShootState()
    {
        enemy.currentState = enemy.shootState;
    }

    private void Look()
    {
        Debug.DrawRay(enemy.eyes.transform.position, enemy.eyes.forward);
        RaycastHit hit;

        if (Physics.SphereCast(enemy.eyes.transform.position, 0.5f, enemy.eyes.forward, out hit, enemy.sightRange, LayerMask.GetMask("Enemy", "Wall")) && hit.collider.CompareTag("Player"))
        {
            enemy.am.TriggerEvent("Play_Detecting_Enemy");
            if (!enemy.canShoot)
            {
                enemy.animator.SetTrigger("detect");
                enemy.chaseTarget = hit.transform;
                ToChaseState();
            }
            else
            {
                enemy.shootTowards = hit.transform;
                ToShootState();
            }
        }
        return;
    }

    private void Patrol()
    {
        // Patrol needs an enabled agent and at least one waypoint. Otherwise it only stops the
        // first particle system, if one is set.
        if (enemy.navmeshAgent.enabled && enemy.wayPoints.Length != 0)
        {
            enemy.navmeshAgent.speed = enemy.patrolspeed;
            enemy.GetComponent<MeshRenderer>().material.color = Color.green;
            // If the current target has no complete path, the index first advances to the next
            // usable waypoint, so the destination set below is reachable when one exists.
            if (!isDestinationReachable(enemy.wayPoints[enemy.nextWayPoint].position))
            {
                if (enemy.cirkularPatrol)
                    CirkularPatrol();
                else
                    PointPatrol();
            }

            if (enemy.wayPoints.Length != 0)
            {
                enemy.navmeshAgent.destination = (enemy.wayPoints[enemy.nextWayPoint].position);
            }

            enemy.navmeshAgent.enabled = true;
            enemy.navmeshAgent.Resume();

            // Arrival requires the remaining distance to be within stoppingDistance and no path
            // still being computed, so a destination set this frame is not counted as reached
            // before its path exists.
            if (enemy.navmeshAgent.remainingDistance <= enemy.navmeshAgent.stoppingDistance && !enemy.navmeshAgent.pathPending && enemy.wayPoints.Length != 0)
            {
                reachedNewWaypoint = true;
                enemy.navmeshAgent.Stop();

                // The index advances on arrival, so the turn below faces the waypoint after the
                // one just reached.
                if (enemy.cirkularPatrol)
                    CirkularPatrol();
                else
                    PointPatrol();

                Vector3 targetRot = (enemy.wayPoints[enemy.nextWayPoint].position - enemy.navmeshAgent.transform.position);
                // newRot is the turn from the current heading, the short way round. eulerAngles.y
                // lies in [0,360) and the cast truncates, so a heading below 1 (e.g. 0.7) falls back
                // to a fixed 90-degree turn whose sign follows clockWise.
                if ((int)Quaternion.LookRotation(targetRot).eulerAngles.y != 0)
                {
                    newRot = Quaternion.LookRotation(targetRot).eulerAngles - enemy.navmeshAgent.transform.eulerAngles; //rotation for the navmesh
                    // Wraps the difference into [-180,180). For example, a target heading of 350
                    // from a heading of 10 gives 340, then (340+540)%360-180 = -20, which is a
                    // 20-degree turn the short way.
                    newRot.y = (newRot.y + 540f) % 360f - 180f;
                }
                else if (enemy.clockWise)
                {
                    newRot = new Vector3(0.0f, 90.0f, 0.0f);
                }
                else
                {
                    newRot = new Vector3(0.0f, -90.0f, 0.0f);
                }
                
                // Start heading for Rotate, which adds an interpolated share of newRot to it. The
                // timer is reset so each turn starts at zero offset.
                oldRot = enemy.navmeshAgent.transform.eulerAngles;
                timeSpentRotating = 0;
                // Shooters stop the first particle system while turning. Rotate plays it again
                // once the turn ends.
                if (enemy.canShoot)
                    enemy.particle.Stop();
            }
        }

        else if (enemy.particle != null)
        {
            enemy.particle.Stop();
        }
    }
    /// <summary>
    /// Steps nextWayPoint one place along the list and reverses at either end. With 3 waypoints
    /// starting at 0, the order is 1,2,1,0,1. clockWise is set to match the current direction.
    /// </summary>
    private void PointPatrol(int tries = 0)
    {
        if (enemy.nextWayPoint + 1 == enemy.wayPoints.Length)
        {
            patrolPositive = false;
            enemy.clockWise = false;
        }
        if (enemy.nextWayPoint - 1 < 0)
        {
            patrolPositive = true;
            enemy.clockWise = true;
        }
        if (enemy.wayPoints.Length != 0)
        {
            if (patrolPositive)
            {
                enemy.nextWayPoint = (enemy.nextWayPoint + 1) % enemy.wayPoints.Length;
            }
            else
                enemy.nextWayPoint = (enemy.nextWayPoint - 1) % enemy.wayPoints.Length;

            // An unreachable waypoint is skipped by stepping again in the current direction, until
            // a back-and-forth round has tried every waypoint.
            if (tries < 2 * enemy.wayPoints.Length && !isDestinationReachable(enemy.wayPoints[enemy.nextWayPoint].position))
            {
                PointPatrol(tries + 1);
            }
        }
    }
    /// <summary>
    /// Steps nextWayPoint one place around the ring and wraps at both ends. With 4 waypoints,
    /// clockwise goes from 3 to 0 and counter-clockwise goes from 0 to 3.
    /// </summary>
    private void CirkularPatrol(int tries = 0)
    {
        if (enemy.clockWise)
        {
            enemy.nextWayPoint = (enemy.nextWayPoint + 1) % enemy.wayPoints.Length;
        }
        else
        {
            if (enemy.nextWayPoint - 1 < 0)
                enemy.nextWayPoint = (enemy.wayPoints.Length - 1) % enemy.wayPoints.Length;
            else
                enemy.nextWayPoint = (enemy.nextWayPoint - 1) % enemy.wayPoints.Length;
        }

        // Only non-shooting enemies skip unreachable waypoints, each tried once a round; shooters
        // keep them.
        if (!enemy.canShoot && tries < enemy.wayPoints.Length && !isDestinationReachable(enemy.wayPoints[enemy.nextWayPoint].position))
        {
            CirkularPatrol(tries + 1);
        }

    }
    /// <summary>
    /// Advances, by one frame, the turn set up in Patrol. The offset from oldRot reaches newRot
    /// after 1/patrolRotationSpeed seconds because Lerp clamps its factor at 1.
    /// </summary>
    private void Rotate()
    {

        if (enemy.navmeshAgent.enabled)
        {

            // The turn runs until the heading reaches oldRot + newRot, compared rounded and modulo
            // 360 as the engine reports eulerAngles.y in [0,360).
            if (Mathf.Abs(Mathf.Round(enemy.navmeshAgent.transform.eulerAngles.y) - Mathf.Round(newRot.y + oldRot.y)) % 360f > 0.1f)
            {
                timeSpentRotating = Time.deltaTime + timeSpentRotating;


                enemy.navmeshAgent.transform.eulerAngles = oldRot + new Vector3(0.0f, Vector3.Lerp(Vector3.zero, newRot, timeSpentRotating * enemy.patrolRotationSpeed).y, 0.0f);

                // During a clockwise turn, if the heading lands below 1 degree the turn ends here
                // and the heading snaps to the full target.
                if ((int)enemy.navmeshAgent.transform.eulerAngles.y == 0 && enemy.clockWise)
                {
                    reachedNewWaypoint = false;
                    enemy.navmeshAgent.transform.eulerAngles = oldRot + newRot;
                }
            }
            else
            {
                // Normal end of a turn. Shooters restart the particle system, and the next
                // UpdateState resumes walking.
                if (enemy.canShoot)
                {
                    enemy.particle.Play();
                }
                reachedNewWaypoint = false;
            }
        }

    }
    /// <summary>
    /// Only a complete path counts. Partial and invalid paths both return false.
    /// </summary>
    private bool isDestinationReachable(Vector3 destination)
    {

        var path = new NavMeshPath();
        enemy.navmeshAgent.CalculatePath(destination, path);
        if (path.status == NavMeshPathStatus.PathPartial || path.status == NavMeshPathStatus.PathInvalid)
            return false;
        return true;
    }

}
