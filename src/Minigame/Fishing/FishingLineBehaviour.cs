/*
 * Draws a fishing line with a LineRenderer as a state machine stepped from Update. SetLineEndPoint
 * starts a throw, Throwing flies the end point through an aim point to the target and raises
 * WaterEnter, and Bending sags the two control points toward the water height. Bite pulls the
 * control points back straight, Wait bends the line again, and Reel draws every point back to the
 * rod's rest positions before parenting to the rod. The rendered points come from a quadratic or
 * cubic Bezier through start, pointB, pointC and end, except in Throwing and Fishing, where the
 * line is straight. While throwing and bending it linecasts the line against raycastLayer, and a
 * hit while bending cancels the FishingController game.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Minigame.Fishing
{
    public class FishingLineBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Raised when a throw reaches its target while FishingController has an active zone.
        /// </summary>
        public event Action WaterEnter;

        [SerializeField] private bool showGizmos = true;
        [SerializeField] private float reelSpeed = 1f;
        [SerializeField] private float shootSpeed = 5f;

        /// <summary>
        /// SetLineEndPoint places the aim point from maxDistFoward.
        /// </summary>
        [SerializeField] private float maxDistFoward = 10f;
        [SerializeField] private float maxDistDown = 10f;


        /// <summary>
        /// Straight distance from start to a point maxDistFoward ahead and maxDistDown below; with
        /// the defaults and a level forward it is about 14.14.
        /// </summary>
        private float maxDistToTarget => start == null ? 0 : Vector3.Distance(start.position, start.position + start.forward * maxDistFoward + -Vector3.up * maxDistDown);

        public void OnWaterEnter()
        {
            WaterEnter?.Invoke();
        }

        #region Call Methods

        /// <summary>
        /// Works only from Ready. Unparenting keeps the line where it lands instead of following
        /// its parent, and start moves to the rod's first rest position. The state stays Ready
        /// here; SetLineEndPoint begins the throw.
        /// </summary>
        public void Throw()
        {
            if (start == null || state != LineState.Ready)
            {
                Debug.Log("Return");
                return;
            }

            if (transform.parent != null)
            {
                transform.parent = null;
            }

            if (rod)
            {
                start.transform.position = rod.transform.TransformPoint(rod.lineRestPositions[0]);

            }
        }

        /// <summary>
        /// Switches to Reeling from any state, including mid-throw.
        /// </summary>
        public void Reel()
        {
            if (state != LineState.Reeling)
            {
                state = LineState.Reeling;
            }
        }

        /// <summary>
        /// Re-bends a line that is straight or being pulled straight; other states ignore it.
        /// </summary>
        public void Wait()
        {
            if (state is LineState.Fishing or LineState.Biting)
            {
                state = LineState.Bending;
            }
        }

        /// <summary>
        /// Starts straightening the line only when it is bent or still bending.
        /// </summary>
        public void Bite()
        {
            if (state is LineState.Waiting or LineState.Bending)
            {
                state = LineState.Biting;
            }
        }

        /// <summary>
        /// The aim point sits maxDistFoward/√2 along the direction halfway between start's forward
        /// and up, so with maxDistFoward 10 it lands 5 ahead and 5 up. The state becomes Throwing
        /// whatever it was before.
        /// </summary>
        public void SetLineEndPoint(Vector3 endPoint)
        {
            // Throwing raises this from 0 each frame.
            interpolationAmount = 0;
            aim.position = ((start.forward + start.up).normalized * (maxDistFoward / 1.41421f)) + start.position;
            interpolation1 = start.position;
            interpolation2 = start.position + start.forward * maxDistFoward;
            _endTargetPos = endPoint;
            state = LineState.Throwing;
        }

        Vector3 _endTargetPos;
        Vector3 newpoint;
        float _factor;

        #endregion

        /// <summary>
        /// Returns the squared distance, so thresholds are squares: 0.0004 means 0.02 units and
        /// 0.0025 means 0.05 units.
        /// </summary>
        private float GetDistance(Vector3 objPos, Vector3 targetPos)
        {
            return (targetPos - objPos).sqrMagnitude;
        }

        /// <summary>
        /// Evaluates the curve at _factor, which callers set first. The quadratic form uses only
        /// pointB as control and equals (1-t)²·start + 2(1-t)t·pointB + t²·end; the cubic uses both
        /// pointB and pointC.
        /// </summary>
        private Vector3 CalculateCurve()
        {
            if (bezierCurveType == Bezier.Quadratic)
            {
                return pointB.position + (1 - _factor) * (1 - _factor) * (start.position - pointB.position) + _factor * _factor * (end.position - pointB.position);
            }

            if (bezierCurveType == Bezier.Cubic)
            {
                return Mathf.Pow(1 - _factor, 3) * start.position +
                       3 * Mathf.Pow(1 - _factor, 2) * _factor * pointB.position +
                       3 * (1 - _factor) * Mathf.Pow(_factor, 2) * pointC.position +
                       Mathf.Pow(_factor, 3) * end.position;
            }

            return Vector3.zero;
        }

        #region Behaviour

        /// <summary>
        /// Each enable restarts in Ready with the line laid along the rod's rest points.
        /// </summary>
        private void OnEnable()
        {
            state = LineState.Ready;
            SetLineToRestingPosition();
        }

        /// <summary>
        /// Collapses every point onto start, so nothing is drawn until a state updates the line.
        /// </summary>
        private void Start()
        {
            if(line == null || line.positionCount < 2)
            {
                return;
            }
            
            for (int i = 0; i < line.positionCount; i++)
            {
                line.SetPosition(i, start.position);
            }
        }

        private void Update()
        {
            // At least two positions are needed because the curve samples divide by positionCount
            // - 1.
            if (line == null || line.positionCount < 2 || start == null || aim == null || end == null || pointB == null || pointC == null)
            {
                return;
            }

            switch (state)
            {
                // Ready redraws the resting curve every frame through Waiting.
                case LineState.Ready: 
                    Ready();
                    Waiting();
                    break;
                case LineState.Reeling: Reeling(); break;
                case LineState.Throwing: Throwing(); break;
                case LineState.Bending: Bending(); break;
                case LineState.Waiting: Waiting(); break;
                case LineState.Biting: Biting(); break;
                case LineState.Fishing: Fishing(); break;
            }
        }
        
        private void Ready()
        {
        }

        /// <summary>
        /// Samples the curve evenly: with 5 positions, _factor runs 0, 0.25, 0.5, 0.75, 1.
        /// </summary>
        private void Waiting()
        {
            for (var i = 0; i < line.positionCount; i++)
            {
                _factor = (float)i / (line.positionCount - 1);
                newpoint = CalculateCurve();
                line.SetPosition(i, newpoint);
            }
        }

        private void Reeling()
        {
            for (var i = 0; i < line.positionCount; i++)
            {
                _factor = (float)i / (line.positionCount - 1);
                newpoint = CalculateCurve();
                line.SetPosition(i, newpoint);
            }

            // The rod's rest positions are indexed 0 start, 1 pointB, 2 pointC, 3 end, in the
            // rod's local space.
            Vector3 restPoint = rod ? rod.transform.TransformPoint(rod.lineRestPositions[3]) : start.position;
            // Within 0.02 units of the rest point the reel is done: reattach to the rod and return
            // to Ready.
            if (GetDistance(end.position, restPoint) <= 0.0004f)
            {
                if (transform.parent == null && rod)
                {
                    transform.SetParent(rod.transform);
                }
                state = LineState.Ready;
                return;
            }
            
            
            if (rod)
            {
                // Each frame closes a fraction reelSpeed * deltaTime of the gap, so the approach
                // slows near the end; at reelSpeed 1 and 60 fps that is about 1.7% per frame.
                end.position = Vector3.Lerp(end.position, rod.transform.TransformPoint(rod.lineRestPositions[3]), reelSpeed * Time.deltaTime);
                pointC.position = Vector3.Lerp(pointC.position, rod.transform.TransformPoint(rod.lineRestPositions[2]), reelSpeed * Time.deltaTime);
                pointB.position = Vector3.Slerp(pointB.position, rod.transform.TransformPoint(rod.lineRestPositions[1]), reelSpeed * Time.deltaTime);
            }
            else
            {
                end.position = Vector3.Lerp(end.position, start.position, reelSpeed * Time.deltaTime);
                pointC.position = Vector3.Lerp(pointC.position, start.position, reelSpeed * Time.deltaTime);
                pointB.position = Vector3.Slerp(pointB.position, start.position, reelSpeed * Time.deltaTime);
            }
        }

        [SerializeField] private LineRenderer line;

        [SerializeField] private Bezier bezierCurveType;
        [SerializeField] public Transform start;
        [SerializeField] private Transform aim;
        [SerializeField] private Transform pointB;
        [SerializeField] private Transform pointC;
        [SerializeField] private Transform end;
        
        [SerializeField] public LineState state;
        [SerializeField] LayerMask raycastLayer;

        /// <summary>
        /// Seconds between obstruction checks.
        /// </summary>
        public float lineCheckRate = .25f;
        private float nextLineCheck = 0;
        
        /// <summary>
        /// Moves end toward the target; once within 0.02 units it raises WaterEnter if a zone is
        /// active and starts Bending.
        /// </summary>
        private void Throwing()
        {
            if (GetDistance(end.position, _endTargetPos) > 0.0004f)
            {
                if (LineIntersectEnvriontment(raycastLayer))
                {
                    Debug.Log("Blocked while throwing");
                    return;
                }

                #region new

                // Nested lerps trace a quadratic Bezier from start through aim to the target; with
                // shootSpeed 5 the parameter reaches 1 after 0.2 s, and Vector3.Lerp clamps it
                // there so end settles on the target.
                interpolationAmount += shootSpeed * Time.deltaTime;
                interpolation1 = Vector3.Lerp(start.position, aim.position, interpolationAmount);
                interpolation2 = Vector3.Lerp(aim.position, _endTargetPos, interpolationAmount);
                end.position = Vector3.Lerp(interpolation1, interpolation2, interpolationAmount);
                // The control points stay on the straight line at 30% and 70%, where Bending
                // starts sagging them.
                pointB.position = start.position + (end.position - start.position) * .3f;
                pointC.position = start.position + (end.position - start.position) * .7f;

                #endregion

                // Every point but the last sits on start, so the renderer draws one straight
                // segment from start to end.
                for (var i = 0; i < line.positionCount; i++)
                {
                    if(i < line.positionCount - 1)
                    {
                        line.SetPosition(i, start.position);
                    }
                    if(i == line.positionCount - 1)
                    {
                        line.SetPosition(line.positionCount - 1, end.position);
                    }
                }

                return;
            }
            
            if (FishingController.ActiveZone)
            {
                OnWaterEnter();
            }
            
            state = LineState.Bending;
        }

        private Vector3 interpolation1;
        private Vector3 interpolation2;
        private float interpolationAmount;

        /// <summary>
        /// Unlike Throwing, an obstruction here cancels the minigame.
        /// </summary>
        private void Bending()
        {
            if (LineIntersectEnvriontment(raycastLayer))
            {
                Lenstate_Fishing.fastCancel = false; 
                FishingController.Cancel();
                return;
            }
            
            // Lerps both control points vertically toward the target's height; the bend stops once
            // either is within 0.05 units of it, and the line then waits.
            if ((pointB.position.y - _endTargetPos.y) * (pointB.position.y - _endTargetPos.y) > .0025f && (pointC.position.y - _endTargetPos.y) * (pointC.position.y - _endTargetPos.y) > .0025f)
            {
                Vector3 pointBTarget = new Vector3(pointB.position.x, _endTargetPos.y, pointB.position.z);
                Vector3 pointCTarget = new Vector3(pointC.position.x, _endTargetPos.y, pointC.position.z);

                pointB.position = Vector3.Lerp(pointB.position, pointBTarget, shootSpeed * Time.deltaTime);
                pointC.position = Vector3.Lerp(pointC.position, pointCTarget, shootSpeed * Time.deltaTime);

                for (var i = 0; i < line.positionCount; i++)
                {
                    _factor = (float)i / (line.positionCount - 1);
                    newpoint = CalculateCurve();
                    line.SetPosition(i, newpoint);
                }

                return;
            }

            state = LineState.Waiting;
        }

        /// <summary>
        /// Pulls the control points back to 30% and 70% along the straight start-to-end line; once
        /// both are within 0.05 units the state becomes Fishing, though this frame still moves them
        /// and draws the curve.
        /// </summary>
        private void Biting()
        {
            if (GetDistance(pointB.position, start.position + (end.position - start.position) * .3f) <= 0.0025f && GetDistance(pointC.position, start.position + (end.position - start.position) * .7f) <= 0.0025f)
            {
                state = LineState.Fishing;
            }

            pointB.position = Vector3.Lerp(pointB.position, start.position + (end.position - start.position) * .3f, reelSpeed * Time.deltaTime);
            pointC.position = Vector3.Lerp(pointC.position, start.position + (end.position - start.position) * .7f, reelSpeed * Time.deltaTime);

            for (var i = 0; i < line.positionCount; i++)
            {
                _factor = (float)i / (line.positionCount - 1);
                newpoint = CalculateCurve();
                line.SetPosition(i, newpoint);
            }
        }

        /// <summary>
        /// Draws the line straight from start to end, as during the throw.
        /// </summary>
        private void Fishing()
        {
            for (var i = 0; i < line.positionCount; i++)
            {
                if(i < line.positionCount - 1)
                {
                    line.SetPosition(i, start.position);
                }
                if(i == line.positionCount - 1)
                {
                    line.SetPosition(line.positionCount - 1, end.position);
                }
            }
        }

        private void OnDrawGizmos()
        {
            if (!showGizmos)
            {
                return;
            }

            if(start != null)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(start.position, .1f);
            }
            if(end != null)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(end.position, .1f);
            }
            if(pointB != null)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawSphere(pointB.position, .1f);
            }
            if(pointC != null)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawSphere(pointC.position, .1f);
            }

            // A zero target is treated as not yet set.
            if (_endTargetPos != Vector3.zero && start != null)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(_endTargetPos, .1f);
                Gizmos.DrawRay(start.position, _endTargetPos - start.position);

            }

            if(interpolation1 != Vector3.zero && interpolation2 != Vector3.zero)
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawSphere(interpolation1, .1f);
                Gizmos.DrawSphere(interpolation2, .1f);
            }

            if (aim != null)
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawSphere(aim.position, .1f);
            }

        }

        #endregion
        public enum LineState
        {
            Ready,
            Reeling,
            Throwing, 
            Bending, 
            Waiting, 
            Biting, 
            Fishing
        }
        
        public FishingRod rod = default;
        enum Bezier
        {
            Quadratic,
            Cubic
        }

        /// <summary>
        /// Returns start in world space, then the other three points as this transform's local
        /// position plus each point's local position.
        /// </summary>
        public Vector3[] GetLinePositions()
        {
            return new Vector3[] { start.position, transform.localPosition + pointB.localPosition, transform.localPosition + pointC.localPosition, transform.localPosition + end.localPosition };
        }

        /// <summary>
        /// Lays pointB, pointC and end on the rod's rest positions and redraws the curve; without a
        /// rod it leaves them as they are.
        /// </summary>
        private void SetLineToRestingPosition()
        {
            if (!rod)
            {
                return;
            }

            pointB.position = rod.transform.TransformPoint(rod.lineRestPositions[1]);
            pointC.position = rod.transform.TransformPoint(rod.lineRestPositions[2]);
            end.position = rod.transform.TransformPoint(rod.lineRestPositions[3]);

            Waiting();
        }

        /// <summary>
        /// Linecasts each rendered segment against the mask, ignoring triggers, and stops at the
        /// first hit. It runs at most once per lineCheckRate seconds and returns false in between,
        /// so a hit is reported only on the frame a check runs.
        /// </summary>
        private bool LineIntersectEnvriontment(LayerMask obstructions)
        {
            if (Time.time < nextLineCheck)
            {
                return false;
            }

            nextLineCheck = Time.time + lineCheckRate;

            for (var i = 1; i < line.positionCount; i++)
            {
                Vector3 a = line.GetPosition(i - 1);
                Vector3 b = line.GetPosition(i);

                if (Physics.Linecast(a, b, obstructions, QueryTriggerInteraction.Ignore))
                {
                    Debug.DrawLine(a, b, Color.red, lineCheckRate);
                    return true;
                }

                Debug.DrawLine(a, b, Color.green, lineCheckRate);
            }

            return false;
        }
    }
}
