using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Called from scene events to show and hide the shared boss bar. BossUI.instance must exist
/// whenever either method runs.
/// </summary>
public class BossHealthUIBridge : MonoBehaviour
{
    public string bossName = "BOSS";
    public Health bossHP;

    public UnityEvent OnBegin, OnEnd;

    /// <summary>
    /// USED BY UNITY EVENT - MUST BE PUBLIC
    /// </summary>
    public void StartBossFight()
    {
        BossUI.instance.EnableBossUI(bossName, bossHP);
        // The boss UI is set up before the OnBegin listeners run.
        OnBegin.Invoke();
    }

    /// <summary>
    /// USED BY UNITY EVENT - MUST BE PUBLIC
    /// </summary>
    public void EndBossFight()
    {
        BossUI.instance.DisableBossUI();
        OnEnd.Invoke();
    }
}
