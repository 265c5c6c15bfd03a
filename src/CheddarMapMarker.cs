/*
 * Handles a placed marker's right-click gesture. Pressing starts a coroutine that adds 0.15
 * seconds to a progress value every tick and fills the image to match. On release, a press shorter
 * than one tick toggles the marker's type, a press of at least m_rightClickHoldTime seconds
 * invokes removal, and anything in between only resets the fill.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CheddarMapMarker : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField] private int m_markerType;
	[SerializeField] private CheddarMapMarkerToggle m_maptoggler;
	[SerializeField] private RectTransform m_rectTransform;
	[SerializeField] private Button m_button;
	[SerializeField] private Image m_image;
	/// <summary>
	/// A value of 0 makes every right release reach removal, because the progress is never below 0.
	/// </summary>
	[SerializeField][Range(0, 5)] private int m_rightClickHoldTime = 2;
	[SerializeField] private UnityEvent m_onRemoveButton;
	[SerializeField] private UnityEvent m_onToggleButtonType;
	private float _removeButtonProgress = 0;

	public int MarkerType => m_markerType;
	public RectTransform RectTransform => m_rectTransform;
	public Button Button => m_button;
	public Image Image => m_image;

	public void SelectPlacedMarker(RectTransform markerParent)
	{
		if (m_rectTransform == null) return;
		CheddarMapUIManager.SelectPlacedMarker(markerParent);
	}

	#region Toggle Marker / Remove Marker

	public void OnPointerDown(PointerEventData eventData)
	{
		if (m_maptoggler == null) return;

		if (eventData.button == PointerEventData.InputButton.Right)
		{
			// The coroutine is started by name so that StopCoroutine with the same name can stop
			// it.
			StartCoroutine(nameof(CheckRightClickHold));
		}
	}
	public void OnPointerUp(PointerEventData eventData)
	{
		if (m_maptoggler == null) return;

		if (eventData.button == PointerEventData.InputButton.Right)
		{
			StopCoroutine(nameof(CheckRightClickHold));
			// As a worked example, with a hold time of 2, thirteen ticks give 1.95 and fourteen
			// give 2.1, so removal needs about 2.1 seconds of holding.
			if (_removeButtonProgress >= m_rightClickHoldTime)
			{
				m_onRemoveButton.Invoke();
			}
			else if (_removeButtonProgress >= .15f)
			{
				m_image.fillAmount = 0f;
			}
			else
			{
				// A release before the first tick counts as a click and cycles the marker type.
				m_image.fillAmount = 0;
				m_onToggleButtonType.Invoke();
			}
			_removeButtonProgress = 0;
		}
	}

	IEnumerator CheckRightClickHold()
	{
		while (true)
		{
			const float HOLD_TICK = .15f;
			yield return new WaitForSeconds(HOLD_TICK);
			_removeButtonProgress += HOLD_TICK;
			m_image.fillAmount = _removeButtonProgress / m_rightClickHoldTime;
		}
	}

	void OnDisable()
	{
		// Disabling the marker in the middle of a hold stops the timer and clears the fill.
		StopCoroutine(nameof(CheckRightClickHold));
		_removeButtonProgress = 0;
		m_image.fillAmount = 0;
	}
	#endregion
}
