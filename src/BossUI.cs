/*
 * Drives one boss health bar. EnableBossUI shows it and sets which Health to track. Each frame
 * instantFill snaps to the HP fraction, while lerpFill trails it at one full bar per second; with
 * no Health tracked the fraction reads as 1.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BossUI : MonoBehaviour
{
    public static BossUI instance;

    public GameObject uiGroup;

    public TMPro.TextMeshProUGUI bossText;

    public Image instantFill;
    public Image lerpFill;

    public Health bossHP;
    private float targetHP { get { if (!bossHP) { return 1; } return (bossHP.HP / bossHP.maxHP); } }

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
    }
    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
    public void EnableBossUI(string bossName, Health hp)
    {
        uiGroup.SetActive(true);
        bossText.text = bossName;
        bossHP = hp;
    }
    public void DisableBossUI()
    {
        uiGroup.SetActive(false);
    }
    void Update()
    {
        instantFill.fillAmount = targetHP;
        // A drop from 1.0 to 0.6 takes lerpFill 0.4 seconds to catch up.
        lerpFill.fillAmount = Mathf.MoveTowards(lerpFill.fillAmount, targetHP, 1 * Time.deltaTime);
    }
}
