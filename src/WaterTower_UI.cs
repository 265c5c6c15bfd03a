/*
 * Moves a tower's fill bar toward its water ratio and disables the fill button with a "Tower Full"
 * label when the tower cannot take more.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WaterTower_UI : MonoBehaviour
{
    public Image waterFill;
    public Button fillButton;
    public float fillSpeed = 1;
    public WaterTower waterTower;

    private float targetFill { get { return (float)waterTower.waterLevel / waterTower.maxWater; } }

    private void OnEnable()
    {
        waterFill.fillAmount = targetFill;
    }

    private void Update()
    {
        // Moves at most fillSpeed per second: at 1, going from 0.2 to 0.6 takes 0.4 s.
        waterFill.fillAmount = Mathf.MoveTowards(waterFill.fillAmount, targetFill, fillSpeed * Time.deltaTime);

        // The raw _waterLevel ignores autoRefill, so autoRefill is checked separately.
        if (waterTower.autoRefill || waterTower._waterLevel == waterTower.maxWater)
        {
            fillButton.interactable = false;
            fillButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Tower Full";
        }
        else
        {
            fillButton.interactable = true;
            fillButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Fill";
        }
    }
}
