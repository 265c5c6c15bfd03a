/*
 * Shows one status effect in the effect bar: its icon and colour, plus a fill that drains as the
 * effect's elapsed time approaches its duration. Hovering starts a half-second delay before the
 * details popup appears, and unfocusing cancels the delay and hides the popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using Flow;
using Flow.StatusEffects;

public class StatusEffectSlot : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Image remainingFill;
    [SerializeField] private Image border;
    [SerializeField] private EffectStatsGroup popup;

    private StatusEffect statusEffect;
    private UnityEngine.Coroutine popupDelayCoroutine;

    public void OnFocus()
    {
        popupDelayCoroutine = StartCoroutine(PopupDelay());
    }

    public void OnUnfocus()
    {
        if(popupDelayCoroutine != null)
        {
            StopCoroutine(popupDelayCoroutine);
			// Cleared so a later unfocus does not try to stop a coroutine that has already
			// finished.
			popupDelayCoroutine = null;
		}
        popup.gameObject.SetActive(false);
    }

    private IEnumerator PopupDelay()
    {
        yield return new WaitForSeconds(0.5f);
        popup.gameObject.SetActive(true);
        popupDelayCoroutine = null;
    }

    public void SetStatusEffect(StatusEffect statusEffect)
    {
        this.statusEffect = statusEffect;
        if(statusEffect != null)
        {
            gameObject.SetActive(true);

			icon.sprite = statusEffect.descriptor.icon;
			remainingFill.fillAmount = 1;
            remainingFill.color = statusEffect.descriptor.color;
			popup.SetStatusEffect(statusEffect);
        }
    }

    private void Start()
    {
        popup.gameObject.SetActive(false);
    }

    void Update()
    {
        // Effects with zero or negative duration keep a full bar. With duration 10 and elapsed 4,
        // the fill is (10 - 4) / 10 = 0.6.
        if(statusEffect.duration > 0)
        {
            remainingFill.fillAmount = (statusEffect.duration - statusEffect.elapsed)/statusEffect.duration;
        }
    }
}
