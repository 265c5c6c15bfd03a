/*
 * Spawns a follower object that drifts smoothly toward this object's position plus a random
 * offset, and re-rolls that offset on a timer. The follower survives scene loads, so it is snapped
 * back on each active-scene change and destroyed together with this component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FloatingFollow : MonoBehaviour
{
    [SerializeField] private float smoothTime = 1.0f;
    [SerializeField] private GameObject followerPrefab;
    [SerializeField] private float randomizeRange = 0.2f;
    [SerializeField] private float randomizeTime = 1.0f;

    private UnityEngine.GameObject follower;
    private Vector3 velocity = Vector3.zero;
    private Vector3 target = Vector3.zero;
    private float time = 0;

    private void Start()
    {
        follower = Instantiate(followerPrefab, transform.position + target, Quaternion.identity);
        // Kept across scene loads; OnDestroy is what removes it.
        DontDestroyOnLoad(follower);

        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
    }

    private void OnDestroy()
    {
        if (follower)
        {
            Destroy(follower);
        }
        follower = null;

        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
    }

    private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
    {
        // Snapping and zeroing the velocity stop SmoothDamp from gliding the whole distance of a
        // scene jump.
        follower.transform.position = transform.position + target;
        velocity = Vector3.zero;
    }

    private void Update()
    {
        time += Time.deltaTime;

        if (time >= randomizeTime)
        {
            // Subtracting instead of resetting keeps the overshoot: with randomizeTime 1 and time
            // 1.02, the next roll comes 0.98 s later.
            time -= randomizeTime;
            target = Random.insideUnitSphere * randomizeRange;
        }

        follower.transform.position = Vector3.SmoothDamp(follower.transform.position, transform.position + target, ref velocity, smoothTime);
    }
}
