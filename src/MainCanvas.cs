using UnityEngine;

/// <summary>
/// Marks the main UI canvas and exposes it, its RectTransform and the camera it renders with to
/// code that converts screen points into the canvas (cursor, drag icon).
/// </summary>
[RequireComponent(typeof(Canvas))]
public class MainCanvas : MonoBehaviour
{
    public static Canvas canvas { get; private set; }
    public static RectTransform rectTransform { get; private set; }
    public static Camera UICamera { get; private set; }

    private static MainCanvas current;

    /// <summary>
    /// Left empty for a screen-space overlay canvas.
    /// </summary>
    [SerializeField]
    private Camera uiCamera;

    void Awake()
    {
        current = this;
        canvas = GetComponent<Canvas>();
        rectTransform = GetComponent<RectTransform>();
        UICamera = uiCamera;
    }

    void OnDestroy()
    {
        if (current != this)
            return;

        current = null;
        canvas = null;
        rectTransform = null;
        UICamera = null;
    }
}
