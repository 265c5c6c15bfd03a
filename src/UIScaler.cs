/*
 * Keeps each UI element at its original scale times the shared static globalScale, reapplying it
 * on enable and on every UIScaleChange.
 */
using UnityEngine;

public class UIScaler : MonoBehaviour
{
    public static float globalScale = 1f;
    public Vector3 relativeScale;
    public RectTransform thisTransform;

    private void Awake()
    {
        thisTransform = GetComponent<RectTransform>();
        relativeScale = thisTransform.localScale;
    }

    private void OnEnable()
    {
        UpdateScale();
        EventHandler.UIScaleChange += UpdateScale;
    }
    private void OnDisable()
    {
        EventHandler.UIScaleChange -= UpdateScale;
    }

    private void UpdateScale()
    {
        // With relativeScale (2, 2, 1) and globalScale 1.5, the result is (3, 3, 1.5).
        thisTransform.localScale = new Vector3(relativeScale.x * globalScale, relativeScale.y * globalScale, relativeScale.z * globalScale);
    }
}
