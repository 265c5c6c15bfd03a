/*
 * Animates a light in two phases. On enable, a coroutine drives its intensity along a start-up
 * curve. Once that finishes, Update makes the light flicker and wobble. The start-up flag is the
 * only hand-off between the phases, and flicker and wobble each pick a new random target on their
 * own timer and ease toward it every frame.
 */
using UnityEngine;
using System.Collections;

public class DancingLight : MonoBehaviour
{
    
    [Header("Start Up Settings")]
    
    [SerializeField] private AnimationCurve startUpFlicker = new AnimationCurve();
    /// <summary>
    /// Seconds the start-up curve is spread over. At zero or less the loop never runs, and the
    /// coroutine finishes inside OnEnable, so flicker begins at once.
    /// </summary>
    [SerializeField] private float startDuration;
    private float start;
    private float end;
    private bool startUpOver;

    [Header("Flicker Settings")]

    [SerializeField] private float flickerSpeed;
    [SerializeField] private float baseIntensity;
    [Tooltip("min/max intensities as a percent devition from base, between 0 and 1")]
    [SerializeField] private float minIntensity;
    [Tooltip("min/max intensities as a percent devition from base, between 0 and 1")]
    [SerializeField] private float maxIntensity;
    [SerializeField] private float flickerUpdateTick = .2f;
    private float targetIntensity;
    private float nextFlicker;

    [Header("Wobble Settings")]

    [SerializeField] private float wobbleRange;
    [SerializeField] private float wobbleSpeed;
    [SerializeField] private float wobbleUpdateTick = .2f;
    private Vector3 wobblePos = Vector3.zero;
    private float nextWobble;

    [Header("Components")]

    [SerializeField] private Light light;

    void OnEnable()
    {
        // Looked up again on every enable, replacing any inspector value. The light may sit on
        // this object or on a child.
        light = GetComponentInChildren<Light>();
        // Re-enabling the object restarts the start-up curve from its beginning.
        StartCoroutine(StartUpSequence());
    }
    
    void Update()
    {
        if(startUpOver)
        {
            Flicker();
            Wobble();
        }
    }

    IEnumerator StartUpSequence()
    {
        start = Time.time;
        end = start + startDuration;
        float t = 0;
        startUpOver = false;
        while (Time.time < end)
        {
            // t runs from 0 to 1 across the start-up, so only that stretch of the curve's time
            // axis is ever sampled.
            t = Mathf.InverseLerp(start, end, Time.time);
            light.intensity = startUpFlicker.Evaluate(t);
            yield return null;
        }
        startUpOver = true;
    }

    private void Flicker()
    {
        if(Time.time > nextFlicker)
        {
            // Example: base 2, minIntensity 0.25 and maxIntensity 0.5 give random targets between
            // 1.5 and 3.
            float minFlicker = baseIntensity * (1 - minIntensity);
            float maxFlicker = baseIntensity * (1 + maxIntensity);
            targetIntensity = Random.Range(minFlicker, maxFlicker);
            // A new target is chosen only once every flickerUpdateTick seconds, and the light
            // keeps easing between picks.
            nextFlicker = Time.time + flickerUpdateTick;
        }

        // Change is capped at flickerSpeed intensity units per second. At a low speed the light
        // may not reach one target before the next is picked.
        light.intensity = Mathf.MoveTowards(light.intensity,
            targetIntensity, flickerSpeed * Time.deltaTime);
    }

    private void Wobble()
    {
        if (Time.time > nextWobble)
        {
            // The offset is in this object's local space, with radius wobbleRange before the
            // transform's scale is applied.
            wobblePos = Random.insideUnitSphere * wobbleRange;
            nextWobble = Time.time + wobbleUpdateTick;

        }
        Vector3 diff = light.transform.position;
        // Converted to world space every frame, so the target follows this object as it moves, and
        // its scale stretches the wobble range.
        Vector3 point = transform.TransformPoint(wobblePos);
        // The light moves at most wobbleSpeed world units per second toward the target.
        light.transform.position = Vector3.MoveTowards(diff,
            point, wobbleSpeed * Time.deltaTime);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(transform.position, wobbleRange);

        // The target point and the line to it are drawn only once a light is assigned. The range
        // sphere is always drawn.
        if(light)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(transform.TransformPoint(wobblePos), .05f);
            Gizmos.DrawLine(light.transform.position, transform.TransformPoint(wobblePos));
        }
    }
}
