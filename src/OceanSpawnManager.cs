/*
 * Keeps one persistent instance that spawns a prefab on a circle of radius spawnRadius around the
 * world origin. The prefab is placed at the height of the object named "Water Plane" and turned to
 * face the origin. G spawns the crate prefab and H the enemy prefab, and SpawnEntity is public so
 * other code can spawn any prefab the same way.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OceanSpawnManager : MonoBehaviour
{
    public static OceanSpawnManager instance;


    public float spawnRadius = 50;
    public GameObject cratePrefab;
    public GameObject enemyPrefab;

    GameObject curSpawnPrefab;
    GameObject lastSpawnedObject;
    Vector3 spawnCircumfrance;

    GameObject waterPlane;

    void Awake()
    {

        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // A second manager removes itself, so the first instance keeps the static reference.
            Destroy(gameObject);
        }

        // Start runs only once, so waterPlane is looked up again when the scene changes.
        DontDestroyOnLoad(gameObject);

    }

    // Start is called before the first frame update
    void Start()
    {

        waterPlane = GameObject.Find("Water Plane");
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("g"))
        {


            SpawnEntity(cratePrefab);

        }

        if (Input.GetKeyDown("h"))
        {


            SpawnEntity(enemyPrefab);
        }

    }

    public void SpawnEntity(GameObject spawnPrefab)
    {

        // The plane is looked up again when the cached reference is null, for example after the
        // scene holding it was unloaded.
        if (waterPlane == null)
        {
            waterPlane = GameObject.Find("Water Plane");
        }
        // Normalizing a point inside the unit circle moves it onto the edge, so with radius 50 a
        // sample of (0.3, 0.4) becomes (0.6, 0.8) and then (30, 40).
        var spawnDirection = Random.insideUnitCircle.normalized * spawnRadius;
        spawnCircumfrance = new Vector3(spawnDirection.x, waterPlane.transform.position.y, spawnDirection.y);

        lastSpawnedObject = Instantiate(spawnPrefab, spawnCircumfrance, Quaternion.identity);
        // The look target sits at the spawn height, so the object turns only around its vertical
        // axis and its forward axis points at the origin.
        lastSpawnedObject.transform.LookAt(new Vector3(0, waterPlane.transform.position.y, 0));

    }
}
