// Plain stand-in for the Unity engine (5.x API): navigation. An agent walks straight toward its
// destination on the horizontal plane; a destination more than 1 unit above or below it is
// unreachable. Written for this project so its scripts run under .NET; not the engine's code.
using UnityEngine;

namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
    }

    public class NavMeshObstacle : Behaviour { }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        /// <summary>
        /// Never read in this stub, so agents avoid nothing; Unity uses this setting to choose the
        /// quality of obstacle avoidance.
        /// </summary>
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        Vector3 target;
        bool hasPath, stopped;

        public Vector3 velocity { get; private set; }
        /// <summary>
        /// Always false here, since a path is set at once; in Unity it is true while a requested
        /// path is still being computed.
        /// </summary>
        public bool pathPending { get { return false; } }
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }

        public float remainingDistance
        {
            get
            {
                float left = hasPath ? Flat(target - transform.position).magnitude : 0f;
                return left <= Mathf.Max(stoppingDistance, 1e-4f) ? 0f : left;
            }
        }

        public Vector3 destination
        {
            get { return hasPath ? target : transform.position; }
            set { SetDestination(value); }
        }

        static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0f, v.z); }

        public bool SetDestination(Vector3 point)
        {
            if (!isOnNavMesh || Mathf.Abs(point.y - transform.position.y) > 1f) return false;
            target = point;
            hasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            bool reachable = isOnNavMesh && Mathf.Abs(targetPosition.y - transform.position.y) <= 1f;
            path.status = reachable ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            path.corners = reachable ? new[] { transform.position, new Vector3(targetPosition.x, transform.position.y, targetPosition.z) } : new Vector3[0];
            return reachable;
        }

        public bool SetPath(NavMeshPath path)
        {
            if (path.corners.Length == 0) return false;
            return SetDestination(path.corners[path.corners.Length - 1]);
        }

        public void Stop() { stopped = true; velocity = Vector3.zero; }

        public void Resume() { stopped = false; }

        void OnEnable()
        {
            hasPath = false;
            stopped = false;
        }

        void OnDisable() { velocity = Vector3.zero; }

        void Update()
        {
            velocity = Vector3.zero;
            if (!hasPath || stopped) return;
            Vector3 toTarget = Flat(target - transform.position);
            if (toTarget.magnitude <= Mathf.Max(stoppingDistance, 1e-4f)) return;
            float step = Mathf.Min(speed * Time.deltaTime, toTarget.magnitude);
            Vector3 move = toTarget.normalized * step;
            transform.position += move;
            if (Time.deltaTime > 0f) velocity = move / Time.deltaTime;
            // Full speed and the new facing are reached at once here, unlike Unity, where the
            // agent's acceleration and angularSpeed limit both.
            transform.rotation = Quaternion.LookRotation(toTarget.normalized, Vector3.up);
        }
    }
}
