/*
 * Moves forward at 5 units per second while steering toward a ray hit. Once its trigger touches
 * "Terrain", it stops and instantiates enemyPrefab at each spawn point of a child
 * SpawnPointCreator. Each frame it casts three 100-unit rays on raycastLayer: straight ahead, 45
 * degrees left and 45 degrees right. Any hit no farther than shortestDist becomes the steering
 * target. It then turns part way toward that target and keeps only the yaw.
 */
using UnityEngine;

public class OceanSpawnableEnemy : MonoBehaviour
{
    public SpawnPointCreator spawnPointGroup;
    bool isMoving = true;
    public GameObject enemyPrefab;

   public LayerMask raycastLayer;

    public float dist1;
    public float dist2;
    public float dist3;
    /// <summary>
    /// shortestDist is a fixed threshold and is never updated here: with 20, a hit at 15 units
    /// qualifies and one at 25 does not.
    /// </summary>
    public float shortestDist;
    RaycastHit camHit;
    RaycastHit camHit2;
    RaycastHit camHit3;
    Vector3 shortestPos;
    /// <summary>
    /// Holds a label for which of the three rays last set the target.
    /// </summary>
    public string disty;

    Quaternion enemyRot;
    Vector3 lookAtTarget;
    private void Update()
    {
        if (isMoving == true)
        {
            if (isMoving == true)
            {
                transform.Translate(Vector3.forward * Time.deltaTime * 5);

                // forward and right are perpendicular unit vectors, so their difference (or sum)
                // normalized points 45 degrees left (or right) of forward.
                Vector3 fwdAngle45Left = (transform.forward - transform.right).normalized;
                Vector3 fwdAngle45Right = (transform.forward + transform.right).normalized;

                if (Physics.Raycast(transform.position, transform.forward, out camHit, 100, raycastLayer))
                {

                    dist1 = Vector3.Distance(camHit.point, transform.position);

                    if (dist1 <= shortestDist)
                    {

                        // Rays are tested in the order forward, left, right, so when several
                        // qualify in one frame the later one wins.
                        shortestPos = camHit.point;
                        disty = "distance1";

                    }
                }

                if (Physics.Raycast(transform.position, fwdAngle45Left, out camHit2, 100, raycastLayer))
                {

                    dist2 = Vector3.Distance(camHit2.point, transform.position);

                    if (dist2 <= shortestDist)
                    {

                        shortestPos = camHit2.point;
                        disty = "distance2";
                    }
                }

                if (Physics.Raycast(transform.position, fwdAngle45Right, out camHit3, 100, raycastLayer))
                {

                    dist3 = Vector3.Distance(camHit3.point, transform.position);

                    if (dist3 <= shortestDist)
                    {

                        shortestPos = camHit3.point;
                        disty = "distance3";
                    }
                }

                // If no ray has qualified yet, shortestPos keeps its default of the world origin,
                // and the object steers toward the origin.
                Vector3 shortestPosZero;
                shortestPosZero = new Vector3(shortestPos.x, transform.position.y, shortestPos.z);
                lookAtTarget = new Vector3(shortestPosZero.x - transform.position.x, transform.position.y, shortestPosZero.z - transform.position.z);
                enemyRot = Quaternion.LookRotation(lookAtTarget);
                // t is 2 times the frame time, so at 60 fps each frame covers about 3.3 percent of
                // the remaining turn, and the turn eases in.
                transform.rotation = Quaternion.Slerp(transform.rotation, enemyRot, 2 * Time.deltaTime);
                // Rebuilding the rotation from the yaw alone drops any pitch or roll the look
                // rotation introduced, so the object stays upright.
                transform.rotation = Quaternion.Euler(new Vector3(0, transform.rotation.eulerAngles.y, 0));
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Terrain")
        {
            // Stopping first also ends the raycasting and steering in Update.
            isMoving = false;
            SpawnEnemies();
        }

    }

    void SpawnEnemies()
    {
        // The field is overwritten with the child component found at spawn time, replacing any
        // value set in the inspector.
        spawnPointGroup = GetComponentInChildren<SpawnPointCreator>();
        spawnPointGroup.CreateSpawnPoints();
        // Each spawn point gets one enemy with no rotation.
        foreach (Transform spawnPoints in spawnPointGroup.spawnPoints)
        {
            UnityEngine.GameObject.Instantiate(enemyPrefab, spawnPoints.position, Quaternion.identity);
        }

    }

}
