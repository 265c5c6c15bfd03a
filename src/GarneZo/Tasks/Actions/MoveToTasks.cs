/*
 * Two NodeCanvas action tasks move a NavMeshAgent, one toward a GameObject and one toward a fixed
 * Vector3. OnExecute sets the speed and succeeds at once if the agent is within stoppingDistance
 * plus keepDistance; otherwise it unstops the agent. OnUpdate throttles path work, recomputes only
 * when the target point differs from the last request, and falls back to sampled navmesh points.
 * It succeeds once the remaining path distance is in range. Pausing or stopping clears the last
 * request, so the next run computes a fresh path.
 */
using GarneZo.Tasks;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;
using UnityEngine.AI;

namespace GarneZo.Tasks.Actions
{
    /// <summary>
    /// MoveToGameObject is a custom Seeker
    /// </summary>
    [Category("GarneZo/Movement/Pathfinding")]
    [Name("Flow Seek (GameObject)")]
    public class MoveToGameObject : ActionTask<UnityEngine.AI.NavMeshAgent>
    {

        [RequiredField]
        public BBParameter<GameObject> target;
        public BBParameter<float> speed = 4;
        public BBParameter<float> keepDistance = 0.1f;
        public BBParameter<float> recalculateDelay = 0.2f;
        public BBParameter<bool> logMsg = false;


        protected override string info => "Flow Seek GO" + target;

        /// <summary>
        /// Earliest Time.time at which OnUpdate does path work again.
        /// </summary>
        private float nextRecalc;
        /// <summary>
        /// Target point of the current path. Null forces a new path on the next check.
        /// </summary>
        private Vector3? lastRequest;

        protected override void OnExecute()
        {
            agent.updateRotation = true;

            // A missing target makes the task fail.
            if (target.value == null)
            {
                EndAction(false);
                return;
            }

            agent.speed = speed.value;

            // Inclusive check here, while the Vector3 task uses a strict comparison.
            if (Vector3.Distance(agent.transform.position, target.value.transform.position) <= (agent.stoppingDistance + keepDistance.value))
            {
                if (logMsg.value)
                {
                    Debug.LogFormat("FLOW Seek GO Execute: {0}", agent.name);
                }
                lastRequest = null;
                EndAction(true);
            }
            else
            {
                agent.isStopped = false;
            }
        }

        protected override void OnUpdate()
        {
            if (Time.time < nextRecalc)
                return;

            // The low 4 bits of the instance ID add 0 to 0.15 s, which spreads agents across
            // frames. ID 37 has low bits 5, so with the default 0.2 s the next check comes 0.25 s
            // later.
            nextRecalc = Time.time + recalculateDelay.value + (agent.GetInstanceID() & 15) * 0.01f;

            // Checked again on every pass, since the target may be destroyed mid-move.
            if (target.value == null)
            {
                EndAction(false);
                return;
            }

            var targetPos = target.value.transform.position;

            // Nullable comparison, true on the first pass and whenever the target has moved at
            // all.
            if (lastRequest != targetPos)
            {
                var newPath = new NavMeshPath();

                // Try the straight target point
                bool complete = NavMesh.CalculatePath(agent.transform.position, targetPos, agent.areaMask, newPath);

                // With no path to the exact point, sample the navmesh within 5 units of the
                // target, then of the point halfway between agent and target, and path to that
                // hit. If every attempt fails, the task ends in failure.
                if (!complete)
                {
                    // Fallback: sample near target
                    NavMeshHit hit = new NavMeshHit();
                    if (!NavMesh.SamplePosition(targetPos, out hit, 5f, agent.areaMask))
                    {
                        // If that failed too, try sampling midway (to get a partial path)
                        if (!NavMesh.SamplePosition((targetPos - agent.transform.position) * 0.5f + agent.transform.position, out hit, 5f, agent.areaMask))
                        {
                            lastRequest = null;
                            EndAction(false);
                            return;
                        }
                    }

                    if (!NavMesh.CalculatePath(agent.transform.position, hit.position, agent.areaMask, newPath))
                    {
                        lastRequest = null;
                        EndAction(false);
                        return;
                    }
                }

                // Hands the computed path straight to the agent.
                agent.SetPath(newPath);
            }

            // Recorded after every throttled check, while the Vector3 task records it only after a
            // new path is set.
            lastRequest = targetPos;

            // Arrival is only judged once no path is pending, and remainingDistance is measured
            // along the current path.
            if (!agent.pathPending && agent.remainingDistance <= (agent.stoppingDistance + keepDistance.value))
            {
                lastRequest = null;
                EndAction(true);
            }
        }

        protected override void OnPause()
        {
            // Pausing acts like stopping, so resuming computes a fresh path.
            OnStop();
        }

        protected override void OnStop()
        {
            lastRequest = null;
        }

        public override void OnDrawGizmosSelected()
        {
            if (target.value != null)
            {
                // Editor sphere showing keepDistance around the target. It leaves out
                // stoppingDistance.
                Gizmos.DrawWireSphere(target.value.transform.position, keepDistance.value);
            }
        }
    }

    /// <summary>
    /// MoveToPosition is a custom Seeker.
    /// It's based off of the MoveToGameObject but uses a Vector3 instead
    /// of a GameObject for its target.
    /// </summary>
    [Category("GarneZo/Movement/Pathfinding")]
    [Name("Flow Seek (Vector3)")]
    public class MoveToPosition : ActionTask<UnityEngine.AI.NavMeshAgent>
    {
        public BBParameter<Vector3> targetPosition;
        public BBParameter<float> speed = 4;
        public BBParameter<float> keepDistance = 0.1f;
        public BBParameter<float> recalculateDelay = 0.2f;
        public BBParameter<bool> logMsg = false;

        private float nextRecalc;
        private Vector3? lastRequest;

        protected override string info => "Flow Seek V3" + targetPosition;

        protected override void OnExecute() 
        {
            agent.updateRotation = true;
            agent.speed = speed.value;

            // Strict less-than, so an agent exactly at the limit still starts moving.
            if (Vector3.Distance(agent.transform.position, targetPosition.value) < (agent.stoppingDistance + keepDistance.value))
            {
                if (logMsg.value)
                {
                    Debug.LogFormat("FLOW Seek V3 Execute: {0}", agent.name);
                }
                lastRequest = null;
                EndAction(true);
            }
            else
            {
                agent.isStopped = false;
            }
        }

        protected override void OnUpdate() 
        {
            if (Time.time < nextRecalc)
                return;

            // Same per-agent stagger as the GameObject task.
            nextRecalc = Time.time + recalculateDelay.value + (agent.GetInstanceID() & 15) * 0.01f;

            // Changing the blackboard value leads to a new path on the next throttled check.
            if (lastRequest != targetPosition.value)
            {
                var newPath = new NavMeshPath();

                // Try the straight target point
                bool complete = NavMesh.CalculatePath(agent.transform.position, targetPosition.value, agent.areaMask, newPath);

                if (!complete)
                {
                    // Fallback: sample near target
                    NavMeshHit hit = new NavMeshHit();
                    if (!NavMesh.SamplePosition(targetPosition.value, out hit, 5f, agent.areaMask))
                    {
                        // If that failed too, try sampling midway (to get a partial path)
                        if (!NavMesh.SamplePosition((targetPosition.value - agent.transform.position) * 0.5f + agent.transform.position, out hit, 5f, agent.areaMask))
                        {
                            lastRequest = null;
                            EndAction(false);
                            return;
                        }
                    }

                    if (!NavMesh.CalculatePath(agent.transform.position, hit.position, agent.areaMask, newPath))
                    {
                        lastRequest = null;
                        EndAction(false);
                        return;
                    }
                }

                agent.SetPath(newPath);
                // Recorded only after a new path has been applied.
                lastRequest = targetPosition.value;
            }

            // Arrival uses <= here, unlike the strict check in OnExecute.
            if (!agent.pathPending && agent.remainingDistance <= (agent.stoppingDistance + keepDistance.value))
            {
                lastRequest = null;
                EndAction(true);
            }
        }

        protected override void OnPause()
        {
            OnStop();
        }

        protected override void OnStop()
        {
            lastRequest = null;
        }
    }
}
