/*
 * NodeCanvas action that steers a NavMeshAgent to a blackboard Vector3. It works like the
 * GameObject variant: it paths only when the position has changed, at most once per delay
 * interval, and fails when a path cannot be built or applied. Success is judged by the agent's
 * remaining path distance rather than straight-line distance, and the target is not checked for
 * null.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using UnityEngine.AI;

namespace NodeCanvas.Tasks.Actions
{
    [Category("New Enemy Tasks")]
    [Name("Cheddar Seek (Vector3)")]

    public class SetNewPathPosition : ActionTask<NavMeshAgent>
    {
        public BBParameter<Vector3> targetPosition;

        public BBParameter<float> speed = 4;
        public BBParameter<float> keepDistance = 0.1f;
        public BBParameter<float> delay = 0.1f;
        Vector3? lastRequest;
        float timepassed;

        protected override string info
        {
            get { return "Cheddar Seek " + targetPosition; }
        }

        protected override void OnExecute()
        {
            agent.speed = speed.value;
            agent.stoppingDistance = keepDistance.value;

            var distance = Vector3.Distance(agent.transform.position, targetPosition.value);
            if(distance <= agent.stoppingDistance)
            {
                EndAction(true);
                return;
            }
        }

        protected override void OnUpdate()
        {
            timepassed += Time.deltaTime;
            if(timepassed >= delay.value)
            {
                // A null lastRequest never equals a Vector3, so the first due tick always requests
                // a path.
                if(lastRequest != targetPosition.value)
                {
                    NavMeshPath path = new NavMeshPath();
                    if(!NavMesh.CalculatePath(agent.transform.position, targetPosition.value, NavMesh.AllAreas, path))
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

                lastRequest = targetPosition.value;
                timepassed = 0;
            }

            // remainingDistance is measured along the agent's current path, not straight to the
            // target.
            if(agent.remainingDistance <= agent.stoppingDistance)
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
    }
}
