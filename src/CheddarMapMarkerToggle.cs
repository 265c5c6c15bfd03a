/*
 * Keeps exactly one marker-type child active and cycles through them when toggled. Every instance
 * subscribes to the UI manager's static SetMarkerPosition event, so zooming scales each marker's
 * anchored position by the same ratio. Load restores a saved type and converts a position saved at
 * one map width to the current width.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheddarMapMarkerToggle : MonoBehaviour
{
	[SerializeField] private List<GameObject> m_markerTypes = new();
	[SerializeField] private RectTransform m_rectTransform;

	private int _currentMarkerTypeIndex;
	
	private float _defaultMapZoomSize;
	private float _loadSizeratio;

	public List<GameObject> MarkerTypes => m_markerTypes;
	public RectTransform RectTransform => m_rectTransform;

	#region Toggle Methods
	void Awake()
	{
		CheddarMapUIManager.SetMarkerPosition += SetMarkerPosition;
		// If no UI manager instance exists yet, the default size is 0.
		_defaultMapZoomSize = !CheddarMapUIManager.Instance ? 0 : CheddarMapUIManager.Instance.MapRawImage.sizeDelta.x;
	}

	public void Load(int type, float defaultMapZoomSize)
	{
		_currentMarkerTypeIndex = type;
		_defaultMapZoomSize = defaultMapZoomSize;
		// As a worked example, a marker saved at width 2048 and loaded at width 4096 gives a ratio
		// of 2, so its position (100, 50) becomes (200, 100).
		_loadSizeratio = CheddarMapUIManager.Instance.MapRawImage.sizeDelta.x / _defaultMapZoomSize;
		SetMarkerPosition(_loadSizeratio);

		foreach (var item in m_markerTypes)
		{
			item.SetActive(false);
		}
		// type has to be a valid index into m_markerTypes.
		m_markerTypes[type].SetActive(true);
	}

	void SetMarkerPosition(float sizeratio)
	{
		m_rectTransform.anchoredPosition *= sizeratio;
	}

	void OnDestroy()
	{
		CheddarMapUIManager.SetMarkerPosition -= SetMarkerPosition;
	}

	public void ToggleMarkerType()
	{
		m_markerTypes[_currentMarkerTypeIndex].SetActive(false);
		// The index wraps around, so with three types it goes 0, 1, 2 and back to 0.
		_currentMarkerTypeIndex = (_currentMarkerTypeIndex + 1) % m_markerTypes.Count;
		m_markerTypes[_currentMarkerTypeIndex].SetActive(true);
	}

	public void DestroyMarker(RectTransform markerParent)
	{
		// The marker is taken out of the current map's list before it is destroyed, so the map
		// will not save or hide it later.
		Singleton<CheddarMapManager>.Instance._currentMapData.RemoveMarker(markerParent);
		Destroy(gameObject);
	}
	#endregion
}
