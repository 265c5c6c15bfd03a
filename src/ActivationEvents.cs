/*
 * Forwards Unity lifecycle callbacks to UnityEvents wired in the Inspector; Unity calls Awake,
 * then OnEnable, then Start, and OnDisable runs before OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;

public class ActivationEvents : MonoBehaviour
{
    public UnityEvent AwakeEvents;
    public UnityEvent StartEvents;
    public UnityEvent DestroyEvents;
    public UnityEvent EnableEvents;
    public UnityEvent DisableEvents;

    void Awake() => AwakeEvents.Invoke();
    void Start()=> StartEvents.Invoke();
    void OnEnable()=>  EnableEvents.Invoke();
    void OnDisable()=> DisableEvents.Invoke();
    private void OnDestroy() => DestroyEvents.Invoke();
}
