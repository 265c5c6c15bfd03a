// Stand-in for the Unity engine (UnityEngine.AI): NavMeshAgent walks straight toward its destination at its speed.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    /// <summary>
    /// Agent on a flat world: after each fixed step it moves straight toward its destination at speed, stopping within
    /// stoppingDistance, and faces where it walks when updateRotation is set. Acceleration and avoidance are not modelled.
    /// </summary>
    public class NavMeshAgent : Component
    {
        private static readonly List<NavMeshAgent> all = new List<NavMeshAgent>();

        private Vector3 target;

        public NavMeshAgent()
        {
            all.Add(this);
        }

        public bool enabled { get; set; } = true;
        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public int avoidancePriority { get; set; } = 50;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool hasPath { get; private set; }
        /// <summary>
        /// Always false in this stub, since the destination is set at once; in Unity a path can
        /// stay pending for a while after SetDestination while it is computed.
        /// </summary>
        public bool pathPending => false;
        public Vector3 velocity { get; private set; }

        public Vector3 destination => hasPath ? target : transform.position;

        /// <summary>
        /// Straight-line distance to the target; Unity measures what is left along the path's
        /// corners.
        /// </summary>
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;

        /// <summary>Heads for the nearest ground point to target (NavMesh.SamplePosition); false where there is none.</summary>
        public bool SetDestination(Vector3 target)
        {
            if (!NavMesh.SamplePosition(target, out NavMeshHit hit, float.PositiveInfinity, areaMask))
            {
                return false;
            }
            this.target = hit.position;
            hasPath = true;
            return true;
        }

        public bool SetPath(NavMeshPath path)
        {
            if (path.corners.Length == 0)
            {
                ResetPath();
                return false;
            }
            return SetDestination(path.corners[path.corners.Length - 1]);
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            return NavMesh.CalculatePath(transform.position, targetPosition, areaMask, path);
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        public void Move(Vector3 offset)
        {
            // Adds the offset with no check; Unity's Move keeps the agent constrained to the
            // NavMesh.
            transform.position += offset;
        }

        private void Step(float deltaTime)
        {
            velocity = Vector3.zero;
            if (!enabled || !gameObject.activeInHierarchy || isStopped || !hasPath || deltaTime <= 0f)
            {
                return;
            }
            Vector3 toTarget = target - transform.position;
            float travel = Mathf.Min(speed * deltaTime, toTarget.magnitude - stoppingDistance);
            if (travel <= 0f)
            {
                return;
            }
            Vector3 step = toTarget.normalized * travel;
            transform.position += step;
            velocity = step / deltaTime;
            Vector3 flat = new Vector3(step.x, 0f, step.z);
            if (updateRotation && flat.sqrMagnitude > 0f)
            {
                transform.rotation = Quaternion.LookRotation(flat);
            }
        }

        private static void StepAll(float deltaTime)
        {
            all.RemoveAll(a => a == null);
            foreach (NavMeshAgent agent in all.ToArray())
            {
                agent.Step(deltaTime);
            }
        }

        static NavMeshAgent()
        {
            Engine.AfterFixedUpdate += () => StepAll(Time.deltaTime);
            Engine.RegisterReset(() => all.Clear());
        }
    }
}
