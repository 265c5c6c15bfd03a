/*
 * NodeCanvas action that steers a NavMeshAgent toward a blackboard GameObject. OnExecute applies
 * speed and stopping distance, and succeeds at once if the agent is already close enough. OnUpdate
 * recalculates a path at most once per delay interval, and only when the target has moved since
 * the last request. It fails if the target is missing or no path can be built or applied. It
 * succeeds once the straight-line distance to the target is within the stopping distance.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using UnityEngine.AI;

namespace NodeCanvas.Tasks.Actions
{
    [Category("New Enemy Tasks")]
    [Name("Cheddar Seek (GameObject)")]
    public class SetNewPathGameObject : ActionTask<NavMeshAgent>
    {
        [RequiredField]
        public BBParameter<GameObject> target;

        public BBParameter<float> speed = 4;
        public BBParameter<float> keepDistance = 0.1f;
        public BBParameter<float> delay = 0.1f;

        /// <summary>
        /// Null until the first path is requested, so the first due tick always paths. OnStop
        /// clears it so a rerun paths again.
        /// </summary>
        Vector3? lastRequest;
        float timepassed;

        protected override string info
        {
            get { return "Cheddar Seek " + target; }
        }

        protected override void OnExecute()
        {
            if(target.value == null)
            {
                EndAction(false);
                return;
            }

            agent.speed = speed.value;
            agent.stoppingDistance = keepDistance.value;

            var distance = Vector3.Distance(agent.transform.position, target.value.transform.position);
            if(distance <= agent.stoppingDistance)
            {
                EndAction(true);
                return;
            }
        }

        protected override void OnUpdate()
        {
            timepassed += Time.deltaTime;
            if(target.value == null)
            {
                EndAction(false);
                return;
            }

            // The timer throttles path requests. With delay 0.1 at 60 frames per second, a request
            // can happen about every sixth frame.
            if(timepassed >= delay.value)
            {
                var newPosition = target.value.transform.position;
                if(lastRequest != newPosition)
                {
                    NavMeshPath path = new NavMeshPath();
                    if(!NavMesh.CalculatePath(agent.transform.position, newPosition, NavMesh.AllAreas, path))
                    {
                        EndAction(false);
                        return;
                    }

                    if(!agent.SetPath(path))
                    {
                        EndAction(false);
                        return;
                    }
                }

                // Stored and the timer reset even when the target did not move, so the next check
                // waits a full delay.
                lastRequest = newPosition;
                timepassed = 0;
            }

            // Straight-line distance, so a target across a wall can count as reached.
            var distance = Vector3.Distance(agent.transform.position, target.value.transform.position);
            if(distance <= agent.stoppingDistance)
            {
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

        public override void OnDrawGizmosSelected()
        {
            if(target.value != null)
                Gizmos.DrawWireSphere(target.value.transform.position, keepDistance.value);
        }
    }
}
