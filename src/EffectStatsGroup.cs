/*
 * Displays one status effect as a titled, tinted panel that lists a row for each contained effect,
 * plus an optional countdown. SetStatusEffect must run before the first Update, because Update
 * reads the stored effect every frame. Only effects with a positive duration show the timer, whose
 * bar and label Update refreshes from duration and elapsed.
 */
using Flow.StatusEffects;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EffectStatsGroup : MonoBehaviour
{
    [SerializeField] private EffectStat effectStatPrefab;
    [SerializeField] private Transform listParent;

    [SerializeField] private Image headerImage;
    [SerializeField] private TMP_Text titleText;

    [SerializeField] private GameObject timer;
    [SerializeField] private Image timerBar;
    [SerializeField] private TMP_Text timerText;
    
    
    
    private StatusEffect statusEffect;

    private int lastSeconds;
    
    public void SetStatusEffect(StatusEffect statusEffect)
    {
        this.statusEffect = statusEffect;
        
        titleText.text = statusEffect.descriptor.name;
        headerImage.color = statusEffect.descriptor.color;
        foreach (var effect in statusEffect.effectInstances)
        {
            // New rows are added under listParent without removing its existing children.
            var effectStat = Instantiate(effectStatPrefab, listParent);
            effectStat.SetEffect(effect);
        }

        timerBar.color = statusEffect.descriptor.color;
        timer.SetActive(statusEffect.duration > 0);
        // Resetting to zero makes the first Update write the label, because any positive remaining
        // time gives at least 1.
        lastSeconds = 0;
    }
    
    private void Update()
    {
        if (statusEffect.duration > 0)
        {
            // The bar drains from full to empty, e.g. duration 10 and elapsed 2.5 give a fill of
            // 0.75.
            float remaining = statusEffect.duration - statusEffect.elapsed;
            timerBar.fillAmount = remaining / statusEffect.duration;
            // Truncating and adding one rounds fractional times up, so 4.3 seconds left shows 5
            // and 0.2 shows 1.
            int seconds = (int)remaining + 1;
            // The label string is rebuilt only when the displayed whole second changes, not every
            // frame.
            if (lastSeconds != seconds)
            {
                string value;
                if (seconds >= 60)
                {
                    // 75 seconds gives 1m 15s, and the 00 format pads 65 seconds to 1m 05s.
                    value = $"{seconds / 60}m {seconds % 60:00}s";
                }
                else
                {
                    value = $"{seconds}s";
                }
                timerText.text = $"{value}<sprite index=0>"; // time sprite
                lastSeconds = seconds;
            }
        }
    }
}
