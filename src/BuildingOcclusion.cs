/*
 * Every checkTime seconds, sweeps a sideways capsule from a point near the target toward the main
 * camera and keeps playerOccluders equal to the Construct components it hit. The capsule spans
 * length across the camera's right axis, and the same end points are drawn as gizmos when the
 * object is selected. Start finds target by the Player tag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuildingOcclusion : MonoBehaviour
{
    [Header("Capsule Casting")]
    public Transform target;

    public Vector3 _offset = Vector3.zero;
    /// <summary>
    /// _offset is given in camera axes, e.g. (0, 1, 0) moves the start along the camera's up
    /// direction.
    /// </summary>
    Vector3 offset { get { return Camera.main.transform.TransformDirection(_offset); } }

    public float length;
    public float radius;
    private Vector3[] capEnds = new Vector3[2];
    List<Construct> playerOccluders = new List<Construct>();
    List<Construct> mouseOccluders = new List<Construct>();
    [Tooltip("How often to perform this check. We don't want to do this every frame.")]
    public float checkTime = 0.25f;
    private float nextCheck;
    public LayerMask constructMask;
    private Ray ray;

    void Start()
    {
        target = GameObject.FindGameObjectWithTag("Player").transform;
    }

    private void Update()
    {
        CheckForOccluders();
    }

    public void CheckForOccluders()
    {
        
        if (Time.time > nextCheck)
        {
            nextCheck = Time.time + checkTime;
            ray.origin = target.position + offset;
            ray.direction = Camera.main.transform.position - target.position;
            float dist = Vector3.Distance(target.position, Camera.main.transform.position);
            SetCapsuleEnds();
            // The sweep covers the full distance from target to camera. Each hit collider is
            // expected to carry a Construct, since GetComponent gives null otherwise and that null
            // is stored like any other entry.
            List<RaycastHit> hits = Physics.CapsuleCastAll(capEnds[0], capEnds[1], radius, ray.direction, dist, constructMask).ToList();
            List<Construct> oneFrameOccluders = new List<Construct>();
            foreach (var hit in hits)
            {
                oneFrameOccluders.Add(hit.collider.GetComponent<Construct>());
            }
            // Loop through the list backwards
            for (int i = playerOccluders.Count - 1; i >= 0; i--)
            {
                var c = playerOccluders[i];
                // Walking backwards keeps the indices still to be visited valid after a removal.
                if (!oneFrameOccluders.Contains(c))
                {
                    playerOccluders.Remove(c);
                }
            }
            // After both passes the list matches this check's hits without duplicates, and
            // surviving entries keep their old order.
            foreach (var occluder in oneFrameOccluders)
            {
                if (!playerOccluders.Contains(occluder))
                {
                    playerOccluders.Add(occluder);
                }
            }
        }
    }
    /// <summary>
    /// The ends sit length/2 to each side along the camera's right axis, e.g. length 4 puts them 2
    /// units left and right of target + offset.
    /// </summary>
    private void SetCapsuleEnds()
    {
        capEnds[0] = target.position + offset + length / 2 * Camera.main.transform.TransformDirection(Vector3.right);
        capEnds[1] = target.position + offset + length / 2 * Camera.main.transform.TransformDirection(Vector3.left);
    }

    void OnDrawGizmosSelected()
    {
        // Draw target radius
        Gizmos.color = Color.red;
        
        Vector3 t = target.position + offset;
        Vector3 c = Camera.main.transform.position;
        Gizmos.DrawWireSphere(t, radius);
        Gizmos.DrawWireSphere(c, radius);

        int precisionCount = 36;
        float degreeInC = 360 / precisionCount;

        for (int i = 0; i < precisionCount; i++)
        {
            float sin = Mathf.Sin(i * degreeInC);
            float cos = Mathf.Cos(i * degreeInC);

            Vector3 yFix = new Vector3(cos * radius, sin * radius, 0);
            yFix = Camera.main.transform.TransformDirection(yFix);

            Gizmos.DrawLine(t + yFix, c + yFix);
        }
        // Draw Capsule endpoints
        Gizmos.color = Color.blue;
        // Recomputes the capsule ends so the gizmo follows the current camera even when no check
        // has run.
        SetCapsuleEnds();
        foreach (Vector3 end in capEnds)
        {
            Gizmos.DrawWireSphere(end, radius);
        }
        for (int i = 0; i < precisionCount; i++)
        {
            float sin = Mathf.Sin(i * degreeInC);
            float cos = Mathf.Cos(i * degreeInC);

            Vector3 yFix = new Vector3(0, sin * radius, cos * radius);
            yFix = Camera.main.transform.TransformDirection(yFix);

            Gizmos.DrawLine(capEnds[0] + yFix, capEnds[1] + yFix);
        }
    }
}
