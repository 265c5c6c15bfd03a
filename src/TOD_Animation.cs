using UnityEngine;

public class TOD_Animation : MonoBehaviour {
    /// <summary>
    /// Speed of the wind that is acting on the clouds.
    /// </summary>
    [Tooltip("Speed of the wind that is acting on the clouds.")]
    public float WindSpeed = 1f;
    /// <summary>
    /// Wind direction in degrees.
    /// </summary>
    [Tooltip("Wind direction in degrees.")]
    public float WindDegrees = 0f;

    /// <summary>
    /// Cloud UV coefficients.
    /// </summary>
    public Vector3 CloudUV { get; set; }
    /// <summary>
    /// Offset within the sky.
    /// </summary>
    public Vector3 OffsetUV {
        get {
            Vector3 offset = this.transform.position * 0.0001f;
            // Scaled by 1/10000 and rotated by the inverse yaw, e.g. unrotated position (10000, 0,
            // 0) gives (1, 0, 0).
            return Quaternion.Euler(0f, -this.transform.rotation.eulerAngles.y, 0f) * offset;
        }
    }

    private TOD_Sky sky;

    /// <summary>
    /// Performs initialization on startup.
    /// </summary>
    protected void Start()
    {
        // Get sky component
        this.sky = GetComponent<TOD_Sky>();

        // Update cloud UV coefficients
        this.CloudUV = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
    }

    /// <summary>
    /// Updates the GameObject every frame.
    /// </summary>
    protected void Update()
    {
        // Wind direction components (x/z)
        float dirX = Mathf.Sin(Mathf.Deg2Rad * this.WindDegrees);
        float dirZ = Mathf.Cos(Mathf.Deg2Rad * this.WindDegrees);

        // Animate volumes (using time in seconds)
        float dist = 0.001f * Time.deltaTime;
        // Base rate is 0.001 units per second; WindSpeed scales only x and z.
        float disp = this.WindSpeed * dist;

        float x = this.CloudUV.x;
        float y = this.CloudUV.y;
        float z = this.CloudUV.z;

        // y ignores wind and advances 0.0001 per second, so the billboard turns once every 10000
        // seconds.
        y += dist * 0.1f;

        x -= disp * dirX;
        z -= disp * dirZ;

        // Wrap into [0, 1); Floor also handles negatives, e.g. -0.2 becomes 0.8.
        x -= Mathf.Floor(x);
        y -= Mathf.Floor(y);
        z -= Mathf.Floor(z);

        this.CloudUV = new Vector3(x, y, z);

        // Rotate billboard for the clouds
        this.sky.Components.BillboardTransform.localRotation = Quaternion.Euler(0f, y * 360f, 0f);
    }
}
