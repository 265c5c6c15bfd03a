// Stand-in for the Unity engine (UnityEngine): Physics, queries over the colliders' world boxes and the fixed-step world.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Queries over the colliders' world boxes; each fixed step it moves the bodies and sends trigger and collision messages.</summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        private static readonly List<Collider> colliders = new List<Collider>();
        private static readonly Dictionary<Collider, int> colliderIds = new Dictionary<Collider, int>(ReferenceEqualityComparer.Instance);
        private static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        private static readonly HashSet<Rigidbody> bodySet = new HashSet<Rigidbody>(ReferenceEqualityComparer.Instance);
        private static readonly Dictionary<long, Collider[]> triggerPairs = new Dictionary<long, Collider[]>();
        private static readonly HashSet<long> collisionPairs = new HashSet<long>();
        private static readonly HashSet<long> ignoredPairs = new HashSet<long>();
        private static readonly HashSet<long> ignoredLayers = new HashSet<long>();
        private static int nextId;

        static Physics()
        {
            Engine.RegisterReset(Clear);
        }

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Sweep(origin, direction, maxDistance, Vector3.zero, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Hits come sorted nearest first, an order Unity does not promise for RaycastAll, so
            // code that works here may come to rely on it.
            return Sweep(origin, direction, maxDistance, Vector3.zero, layerMask, queryTriggerInteraction, false).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(Sweep(origin, direction, maxDistance, Vector3.zero, layerMask, queryTriggerInteraction, false), results);
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastNonAlloc(ray.origin, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Linecast(start, end, out _, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 line = end - start;
            return Raycast(start, line, out hitInfo, line.magnitude, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The sphere is swept as a cube of half size radius against each world box, so it can
            // report hits near box corners that Unity's sphere would pass by; like Unity,
            // colliders it starts inside are not returned.
            return First(Sweep(origin, direction, maxDistance, Vector3.one * radius, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCast(ray.origin, radius, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sweep(origin, direction, maxDistance, Vector3.one * radius, layerMask, queryTriggerInteraction, true).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CapsuleCast(point1, point2, radius, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The capsule is swept as the axis-aligned box enclosing both end spheres: ends
            // (0,0,0) and (0,2,0) with radius 0.5 give half size (0.5, 1.5, 0.5) about (0,1,0),
            // wider than Unity's capsule at its corners.
            Vector3 half = Abs(point2 - point1) * 0.5f + Vector3.one * radius;
            return First(Sweep((point1 + point2) * 0.5f, direction, maxDistance, half, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 half = Abs(point2 - point1) * 0.5f + Vector3.one * radius;
            return Sweep((point1 + point2) * 0.5f, direction, maxDistance, half, layerMask, queryTriggerInteraction, true).ToArray();
        }

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // A rotated box is replaced by the world box enclosing it, so half extents (1,1,1)
            // turned 45 degrees about y sweep with half size about (1.41, 1, 1.41), not as Unity's
            // oriented box.
            Vector3 half = OrientedHalfExtents(orientation, halfExtents);
            return Sweep(center, direction, maxDistance, half, layerMask, queryTriggerInteraction, true).ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
        {
            return OverlapBox(center, halfExtents, Quaternion.identity);
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation,
            int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Same enclosing box as BoxCastAll, tested against world boxes, so OverlapBox can
            // return colliders Unity would not.
            Vector3 half = OrientedHalfExtents(orientation, halfExtents);
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                collider.GetWorldBox(out Vector3 min, out Vector3 max);
                if (BoxesOverlap(min, max, center - half, center + half))
                {
                    found.Add(collider);
                }
            }
            return found.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius,
            int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapCapsule(position, position, radius, layerMask, queryTriggerInteraction);
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius,
            int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 segment = point1 - point0;
            // Sample points along the segment are tested instead of the exact capsule, about half
            // the radius apart (at least 0.01) with at most 64 steps: length 10 with radius 1
            // gives 20 steps and 21 points, while length 100 is capped at 64 steps and can pass a
            // thin collider between samples.
            int steps = Mathf.Min(64, Mathf.CeilToInt(segment.magnitude / Mathf.Max(radius * 0.5f, 0.01f)));
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                collider.GetWorldBox(out Vector3 min, out Vector3 max);
                for (int i = 0; i <= steps; i++)
                {
                    Vector3 point = steps == 0 ? point0 : point0 + segment * ((float)i / steps);
                    if ((Clamp(point, min, max) - point).sqrMagnitude <= radius * radius)
                    {
                        found.Add(collider);
                        break;
                    }
                }
            }
            return found.ToArray();
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents)
        {
            return CheckBox(center, halfExtents, Quaternion.identity);
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapBox(center, halfExtents, orientation, layerMask, queryTriggerInteraction).Length > 0;
        }

        public static bool CheckSphere(Vector3 position, float radius,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapCapsule(start, end, radius, layerMask, queryTriggerInteraction).Length > 0;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            long key = PairKey(Id(collider1), Id(collider2));
            if (ignore)
            {
                ignoredPairs.Add(key);
            }
            else
            {
                ignoredPairs.Remove(key);
            }
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return ignoredPairs.Contains(PairKey(Id(collider1), Id(collider2)));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            long key = PairKey(layer1, layer2);
            if (ignore)
            {
                ignoredLayers.Add(key);
            }
            else
            {
                ignoredLayers.Remove(key);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return ignoredLayers.Contains(PairKey(layer1, layer2));
        }

        internal static void Track(Collider collider)
        {
            if (!colliderIds.ContainsKey(collider))
            {
                colliderIds[collider] = ++nextId;
                colliders.Add(collider);
            }
            Hook();
        }

        internal static void Track(Rigidbody body)
        {
            if (bodySet.Add(body))
            {
                bodies.Add(body);
            }
            Hook();
        }

        /// <summary>Slab test of a ray against a box: the entry distance (negative when the origin is inside) and face normal.</summary>
        internal static bool IntersectRay(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max, out float enter, out Vector3 normal)
        {
            enter = float.NegativeInfinity;
            normal = Vector3.zero;
            float exit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Get(origin, axis);
                float d = Get(direction, axis);
                float low = Get(min, axis);
                float high = Get(max, axis);
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < low || o > high)
                    {
                        return false;
                    }
                    continue;
                }
                float near = (low - o) / d;
                float far = (high - o) / d;
                if (near > far)
                {
                    (near, far) = (far, near);
                }
                if (near > enter)
                {
                    enter = near;
                    float side = d > 0f ? -1f : 1f;
                    normal = new Vector3(axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f);
                }
                exit = Mathf.Min(exit, far);
            }
            return enter <= exit && exit >= 0f;
        }

        internal static Vector3 Clamp(Vector3 point, Vector3 min, Vector3 max)
        {
            return new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
        }

        private static void Hook()
        {
            Engine.AfterFixedUpdate -= Step;
            Engine.AfterFixedUpdate += Step;
        }

        private static void Clear()
        {
            colliders.Clear();
            colliderIds.Clear();
            bodies.Clear();
            bodySet.Clear();
            triggerPairs.Clear();
            collisionPairs.Clear();
            ignoredPairs.Clear();
            ignoredLayers.Clear();
            nextId = 0;
            gravity = new Vector3(0f, -9.81f, 0f);
            queriesHitTriggers = true;
        }

        private static void Step()
        {
            foreach (Rigidbody body in bodies.ToArray())
            {
                if (body == null)
                {
                    bodies.Remove(body);
                    bodySet.Remove(body);
                }
                else if (body.gameObject.activeInHierarchy)
                {
                    body.Simulate(Time.fixedDeltaTime);
                }
            }
            UpdateTriggers();
        }

        /// <summary>Finds the overlapping pairs with a trigger and sends Enter, Stay and Exit against the last step.</summary>
        private static void UpdateTriggers()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider collider in colliders.ToArray())
            {
                if (collider == null)
                {
                    colliders.Remove(collider);
                    colliderIds.Remove(collider);
                }
                else if (collider.Counts)
                {
                    live.Add(collider);
                }
            }
            int count = live.Count;
            Vector3[] mins = new Vector3[count];
            Vector3[] maxs = new Vector3[count];
            Rigidbody[] owners = new Rigidbody[count];
            for (int i = 0; i < count; i++)
            {
                live[i].GetWorldBox(out mins[i], out maxs[i]);
                owners[i] = live[i].attachedRigidbody;
            }
            Dictionary<long, Collider[]> current = new Dictionary<long, Collider[]>();
            for (int i = 0; i < count; i++)
            {
                // Pairs form with no Rigidbody on either side, unlike Unity, where trigger
                // messages need a Rigidbody on at least one collider; here a trigger and a static
                // collider that overlap get OnTriggerEnter.
                if (!live[i].isTrigger)
                {
                    continue;
                }
                for (int j = 0; j < count; j++)
                {
                    Collider a = live[i];
                    Collider b = live[j];
                    if (j == i || (b.isTrigger && j < i) || a.gameObject == b.gameObject
                        || (owners[i] != null && owners[i] == owners[j])
                        || !BoxesOverlap(mins[i], maxs[i], mins[j], maxs[j]))
                    {
                        continue;
                    }
                    long key = PairKey(colliderIds[a], colliderIds[b]);
                    if (!ignoredPairs.Contains(key) && !ignoredLayers.Contains(PairKey(a.gameObject.layer, b.gameObject.layer)))
                    {
                        current[key] = new[] { a, b };
                    }
                }
            }
            List<Collider[]> exits = new List<Collider[]>();
            List<Collider[]> enters = new List<Collider[]>();
            List<Collider[]> stays = new List<Collider[]>();
            foreach (KeyValuePair<long, Collider[]> pair in triggerPairs)
            {
                if (!current.ContainsKey(pair.Key))
                {
                    // A pair also ends when either collider is disabled, deactivated or destroyed,
                    // and OnTriggerExit is still sent (only to the remaining side for a destroyed
                    // one), whereas Unity registers no exit when a collider is deactivated or
                    // destroyed inside the trigger.
                    exits.Add(pair.Value);
                }
            }
            foreach (KeyValuePair<long, Collider[]> pair in current)
            {
                (triggerPairs.ContainsKey(pair.Key) ? stays : enters).Add(pair.Value);
            }
            triggerPairs.Clear();
            foreach (KeyValuePair<long, Collider[]> pair in current)
            {
                triggerPairs.Add(pair.Key, pair.Value);
            }
            Send("OnTriggerExit", exits);
            Send("OnTriggerEnter", enters);
            Send("OnTriggerStay", stays);
            UpdateCollisions(live, mins, maxs, owners);
        }

        /// <summary>
        /// Finds the overlapping pairs of solid colliders where one belongs to a moving (non-kinematic) Rigidbody and sends
        /// OnCollisionEnter for each pair that did not touch in the last step (the scripts use no Stay or Exit).
        /// </summary>
        private static void UpdateCollisions(List<Collider> live, Vector3[] mins, Vector3[] maxs, Rigidbody[] owners)
        {
            HashSet<long> current = new HashSet<long>();
            List<Collider[]> enters = new List<Collider[]>();
            for (int i = 0; i < live.Count; i++)
            {
                if (live[i].isTrigger || owners[i] == null || owners[i].isKinematic)
                {
                    continue;
                }
                for (int j = 0; j < live.Count; j++)
                {
                    Collider a = live[i];
                    Collider b = live[j];
                    bool bMoving = owners[j] != null && !owners[j].isKinematic;
                    if (j == i || b.isTrigger || (bMoving && j < i) || a.gameObject == b.gameObject || owners[i] == owners[j]
                        || !BoxesOverlap(mins[i], maxs[i], mins[j], maxs[j]))
                    {
                        continue;
                    }
                    long key = PairKey(colliderIds[a], colliderIds[b]);
                    if (!ignoredPairs.Contains(key) && !ignoredLayers.Contains(PairKey(a.gameObject.layer, b.gameObject.layer)))
                    {
                        current.Add(key);
                        if (!collisionPairs.Contains(key))
                        {
                            enters.Add(new[] { a, b });
                        }
                    }
                }
            }
            collisionPairs.Clear();
            collisionPairs.UnionWith(current);
            // Each side's relativeVelocity is the other's velocity less its own.
            foreach (Collider[] pair in enters)
            {
                Vector3 relative = Velocity(pair[0]) - Velocity(pair[1]);
                // Each Collision is built with no contact points, so contactCount is 0 and
                // GetContact(0) throws, unlike Unity, where an OnCollisionEnter collision carries
                // its contact points.
                SendTo("OnCollisionEnter", pair[0], new Collision(pair[1], -relative));
                SendTo("OnCollisionEnter", pair[1], new Collision(pair[0], relative));
            }
        }

        private static Vector3 Velocity(Collider collider)
        {
            Rigidbody body = collider.attachedRigidbody;
            return body != null ? body.velocity : Vector3.zero;
        }

        private static void Send(string message, List<Collider[]> pairs)
        {
            foreach (Collider[] pair in pairs)
            {
                SendTo(message, pair[0], pair[1]);
                SendTo(message, pair[1], pair[0]);
            }
        }

        /// <summary>Sends to the collider's object and, if another, to the object of the Rigidbody it belongs to.</summary>
        private static void SendTo(string message, Collider self, object value)
        {
            if (self == null)
            {
                return;
            }
            GameObject target = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            target.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != target)
            {
                body.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
            }
        }

        private static List<Collider> Candidates(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
                || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in colliders)
            {
                if (collider.Counts && (triggers || !collider.isTrigger) && ((1 << collider.gameObject.layer) & layerMask) != 0)
                {
                    found.Add(collider);
                }
            }
            return found;
        }

        /// <summary>Moves a box of the given half size along the ray: the colliders it meets, nearest first.</summary>
        private static List<RaycastHit> Sweep(Vector3 origin, Vector3 direction, float maxDistance, Vector3 halfSize,
            int layerMask, QueryTriggerInteraction queryTriggerInteraction, bool keepStartOverlaps)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0f)
            {
                return hits;
            }
            Vector3 unit = direction.normalized;
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                collider.GetWorldBox(out Vector3 min, out Vector3 max);
                if (!IntersectRay(origin, unit, min - halfSize, max + halfSize, out float distance, out Vector3 normal))
                {
                    continue;
                }
                if (distance < 0f)
                {
                    if (keepStartOverlaps)
                    {
                        hits.Add(new RaycastHit(collider, Vector3.zero, -unit, 0f));
                    }
                }
                else if (distance <= maxDistance)
                {
                    // The normal is always an axis face normal of the world box and the point is
                    // the sweep's centre at impact clamped into that box, where Unity gives the
                    // collider's real surface normal and contact point.
                    hits.Add(new RaycastHit(collider, Clamp(origin + unit * distance, min, max), normal, distance));
                }
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        private static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        private static int Fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            int count = Mathf.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }

        private static bool BoxesOverlap(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
        {
            return minA.x < maxB.x && maxA.x > minB.x && minA.y < maxB.y && maxA.y > minB.y && minA.z < maxB.z && maxA.z > minB.z;
        }

        private static Vector3 OrientedHalfExtents(Quaternion orientation, Vector3 halfExtents)
        {
            return Abs(orientation * new Vector3(halfExtents.x, 0f, 0f))
                + Abs(orientation * new Vector3(0f, halfExtents.y, 0f))
                + Abs(orientation * new Vector3(0f, 0f, halfExtents.z));
        }

        private static Vector3 Abs(Vector3 value)
        {
            return new Vector3(Mathf.Abs(value.x), Mathf.Abs(value.y), Mathf.Abs(value.z));
        }

        private static float Get(Vector3 value, int axis)
        {
            return axis == 0 ? value.x : axis == 1 ? value.y : value.z;
        }

        private static int Id(Collider collider)
        {
            Track(collider);
            return colliderIds[collider];
        }

        private static long PairKey(int first, int second)
        {
            return first < second ? ((long)first << 32) | (uint)second : ((long)second << 32) | (uint)first;
        }
    }
}
