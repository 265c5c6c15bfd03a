/*
 * Picks an inner-glow colour. Caves always use the night colour; elsewhere the day colour applies
 * only while the hour is strictly between 7 and 17.
 */
using UnityEngine;

public class HighlightColour : MonoBehaviour
{
    public bool usesInnerGlow = false;

    public Color innerDayColor = new Color32(96, 96, 96, 255);
    public Color innerNightColor = new Color32(44, 46, 55, 255);

    public Color InnerGlowColour()
    {
        if (SceneUtils.IsCave())
        {
            return innerNightColor;
        }

        return (Singleton<GameManager>.Instance.timeHour > 7 && Singleton<GameManager>.Instance.timeHour < 17) ? innerDayColor : innerNightColor;
    }
}
