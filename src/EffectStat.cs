/*
 * Fills one status-effect row from an IEffect, using its icon, its name, and its ToString result
 * as the modifier text.
 */
using Flow.StatusEffects;
using Stem;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Serialization;

public class EffectStat : MonoBehaviour
{
    [SerializeField] private Image iconImage;
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private TMP_Text modifierText;

    public void SetEffect(IEffect effect)
    {
        iconImage.sprite = effect.Icon;
        nameText.text = effect.Name;
        modifierText.text = effect.ToString();
    }
}
