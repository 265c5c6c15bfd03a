using UnityEngine;

[CreateAssetMenu(menuName = "NPC Profile")]
public class NPCProfile : ScriptableObject
{
    public string m_NPCName;
    public Sprite icon;
    
    // TIME BASED SENTENCES
    public string[] greetingSentences;
    public string[] helpSentences;
    public string[] goodbyeSentences;
    public string[] purchaseSentences;
    /// <summary>
    /// Shown when the shop is sold out; the built-in fallback is used when this is empty.
    /// </summary>
    public string endOfStockSentence;

    public AnimIdleType idleAnim;

    public AnimActionType[] greetingAnims;
    public AnimActionType[] helpAnims;
    public AnimActionType[] goodbyeAnims;
    public AnimActionType[] purchaseAnims;

    // sentence replacements
    public TimeOfReplacement timeReplacements = new TimeOfReplacement
    {
        { TimeOfDay.Morning, "morning" },
        { TimeOfDay.Midday, "day" },
        { TimeOfDay.Afternoon, "afternoon" },
        { TimeOfDay.Night, "night" },
        
    };

    /// <summary>
    /// Throws if the current time of day has no entry in timeReplacements.
    /// </summary>
    public string GetTimeReplacement => timeReplacements[TimeData.timeOfDay];
}
