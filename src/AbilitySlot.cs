/*
 * Drives one ability icon in the HUD: SetIcon tints the border and cooldown fill by item set,
 * either SetCoolDown overload records a start and end time, and UpdateCoolDowns turns the current
 * time into fill progress and icon color.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AbilitySlot : MonoBehaviour
{

    public Image boarder;
    public Image icon;
    public Image coolDownFill;
    public TextMeshProUGUI text;

    ItemSet itemSet;

    float start, end;

    public void SetIcon(Sprite image, ItemSet set)
    {
        itemSet = set;
        icon.sprite = image;

        Color c = UIColorLibrary.weaponSetColors[set];
        boarder.color = c;
        coolDownFill.color = c;
    }

    public void SetCoolDown(float duration)
    {
        start = Time.time;
        end = start + duration;
    }

    public void SetCoolDown(float s, float e)
    {
        start = s;
        end = e;
    }

    public void UpdateCoolDowns()
    {
        // InverseLerp clamps to 0..1, so with start 10 and end 14 the fill at time 12 is 0.5; the
        // icon switches to the active color only when the fill reaches exactly 1.
        coolDownFill.fillAmount = Mathf.InverseLerp(start, end, Time.time);
        icon.color = coolDownFill.fillAmount == 1 ? UIColorLibrary.abilityAtiveColors[itemSet] : UIColorLibrary.weaponSetColors[itemSet];
    }
}
