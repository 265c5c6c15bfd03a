/*
 * Runs the map panel. It keeps a static Instance, zooms by resizing the map RectTransform within
 * set limits, and smoothly moves the map to follow either the player or a selected marker. It also
 * places new markers under the cursor. The static center, centralizing and selectedmarker fields
 * are shared with CheddarMapManager and the marker scripts. Any scene change hides the panel.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class CheddarMapUIManager : MonoBehaviour
{
	public static CheddarMapUIManager Instance { get; private set; }
	/// <summary>
	/// The map counts as open only while the singleton's GameObject is itself active.
	/// </summary>
	public static bool MapOpen => Instance && Instance.gameObject.activeSelf;

	[SerializeField] private RectTransform m_mapRectTransform;
	public RectTransform MapRawImage => m_mapRectTransform;
	[SerializeField] private RectTransform m_markerPrefab;
	public RectTransform MarkerPrefab => m_markerPrefab;
	[SerializeField] private float m_sensitivity = 250f;
	[SerializeField] private float m_minsize = 2048;
	[SerializeField] private float m_maxsize = 4096;

	public static RectTransform newmarker;
	public static RectTransform selectedmarker;
    /// <summary>
    /// CheddarMapManager writes map-local coordinates here. This class then multiplies center in
    /// place by half the map size, and the result stays until the manager overwrites it on its next
    /// Update.
    /// </summary>
    public static Vector2 center = new(0,0);
    public static bool centralizing = false;

    private CheddarMapManager _mapManager;

    private float _prevsize, _size;
    private Vector2 _newSizeDela;
    private float _sizeratio;
    private Vector2 _refanchor;

	#region zoom in and out of maps
	public delegate void SetMarkerPositionHandler(float sizeratio);
	public static event SetMarkerPositionHandler SetMarkerPosition;
	public static void OnSetMarkerPosition(float sizeratio)
	{
		SetMarkerPosition?.Invoke(sizeratio);
	}
	#endregion

	#region Awake, OnDestroy and Toggle
	void Awake()
	{
		SceneManager.activeSceneChanged += SceneChange;
		// Only the first instance becomes Instance and hides itself. Any later instance still
		// subscribes to scene changes.
		if (!Instance)
		{
			Instance = this;
			SetActive(false);
		}
	}

    void SceneChange(Scene scene1, Scene scene2)
    {
		gameObject.SetActive(false);
    }

	void Start()
	{
		_mapManager = Singleton<CheddarMapManager>.Instance;

		_prevsize = m_mapRectTransform.sizeDelta.x;
        _size = _prevsize;
	}

	void OnEnable()
	{
        Centralize();
	}
	#endregion

	void Update()
    {
        if (centralizing) // because OnEnable doesnt work correctly with the first Centralize call, Update was used instead.
        {
            Centralize();
            centralizing = false;
        }

		// Following a selected marker takes priority, and player following is skipped for that
		// frame.
		if (selectedmarker != null) // if there was a selected marker move the map to the pos of the marker
		{
			m_mapRectTransform.anchoredPosition = Vector2.SmoothDamp(m_mapRectTransform.anchoredPosition, -selectedmarker.anchoredPosition, ref _refanchor, .015f, 2000, Time.deltaTime);
			return;
		}

		// The map follows the player only while the player is moving.
		if (Singleton<Player>.Instance.motor.BaseVelocity != Vector3.zero) // if it doesnt the map will follow the player normally.
        {
            // As a worked example, a center of (0.1, -0.2) at size 2048 becomes (102.4, -204.8).
            center *= (_size * .5f);
			m_mapRectTransform.anchoredPosition = Vector2.SmoothDamp(m_mapRectTransform.anchoredPosition, center, ref _refanchor, .015f, 2000, Time.deltaTime);
		}
	}

    public void ScrollMap(float direction)
    {
        // Zooming is ignored while newmarker is set. PlaceNewMarker sets it and clears it again
        // within the same call.
        if (newmarker == null)
        {
			_prevsize = m_mapRectTransform.sizeDelta.x;
			_size = _prevsize;
			_size += direction * m_sensitivity;
			_size = Mathf.Clamp(_size, m_minsize, m_maxsize);
			_newSizeDela.x = _size;
			_newSizeDela.y = _size;

			m_mapRectTransform.sizeDelta = _newSizeDela;

			// As a worked example, at size 2048 with direction 1 and sensitivity 250, the new size
			// is 2298 and the ratio is about 1.122. The map position and every marker are scaled
			// by that ratio. At the 4096 cap the ratio is 1, so markers are not notified.
			_sizeratio = _size / _prevsize;
			m_mapRectTransform.anchoredPosition *= _sizeratio;

			if (_mapManager != null && _mapManager._currentMapData.PlacedMapMarkers.Count > 0 && _sizeratio != 1)
				OnSetMarkerPosition(_sizeratio);
		}
    }

    public void PlaceNewMarker()
    {
        // If the cursor cannot be mapped onto the map's plane, nothing is placed.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
			m_mapRectTransform, Mouse.current.position.ReadValue(), Camera.main, out var localPos
			))
        {
            newmarker = Instantiate(m_markerPrefab, m_mapRectTransform);
            newmarker.anchoredPosition = localPos;
            // When there is no map data, the marker is still created but is not tracked, so it is
            // neither saved nor hidden on a scene change.
            _mapManager._currentMapData?.AddNewMarker(newmarker);
            newmarker = null;
        }
    }

    public void Centralize()
    {
        selectedmarker = null;
		center *= (_size * .5f);
		m_mapRectTransform.anchoredPosition = center;
    }

    public static void SelectPlacedMarker(RectTransform marker)
    {
        // Selecting the already selected marker again deselects it.
        if (selectedmarker == marker)
        {
            selectedmarker = null;
            return;
        }
        selectedmarker = marker;
    }

    void OnDestroy()
	{
		SceneManager.activeSceneChanged -= SceneChange;
	}

	#region Others & Toggles
	public static void SetActive(bool state)
	{
		if (!Instance) return;

		Instance.gameObject.SetActive(state);
	}

	public static void ToggleMap()
	{
		if (!Instance) return;
        // Clearing the selection means the map goes back to following the player.
        selectedmarker = null;

		Instance.gameObject.SetActive(!Instance.gameObject.activeSelf);
	}
	#endregion
}
