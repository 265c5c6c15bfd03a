/*
 * Spawns floating damage, heal and block numbers as children of this object. Each comes from a
 * prefab whose first child holds the text and whose root carries UI_DamageNumberDisplay to follow
 * the hit target. A static Instance gives other code access, and ListenForDamageEvent matches a
 * damage event's signature and forwards only the hit object and the amount.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_HitDamageDisplay : MonoBehaviour
{

    public static UI_HitDamageDisplay Instance { get; private set; }
    void Awake()
    {
        // The first instance to wake keeps the slot; later ones never replace it.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public GameObject numberPrefab;

    public GameObject blockPrefab;

    public Color damageColor;
    public Color critColor;
    public Color healColor;
    public Color playerColor;

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void CreateDamageNumber(int damageAmount, Transform location, DamageColor dmgCol)
    {
        // Heals get a plus sign and everything else a minus, so 12 damage shows -12. The color
        // comes from UIColorLibrary by damage type, not from the Color fields here.
        string damageString = "-";

        if (dmgCol == DamageColor.Heal)
        {
            damageString = "+";
        }

        GameObject damageNumber = Instantiate(numberPrefab, gameObject.transform);


        damageNumber.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = damageString + damageAmount.ToString();
        damageNumber.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = UIColorLibrary.damageColor[dmgCol];
        damageNumber.GetComponent<UI_DamageNumberDisplay>().targetTransform = location;
    }

    public void CreateBlockNumber(int damageAmount, Transform location, DamageColor dmgCol)
    {
        // Block numbers put a TextMeshPro sprite tag (sprite index 0) before the amount and are
        // always gray; dmgCol is not used.
        string damageString = "  <sprite index=0> ";

        GameObject damageNumber = Instantiate(blockPrefab, gameObject.transform);


        damageNumber.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = damageString + damageAmount.ToString();
        damageNumber.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = Color.gray;
        damageNumber.GetComponent<UI_DamageNumberDisplay>().targetTransform = location;
    }

    public void ListenForDamageEvent(GameObject hit, GameObject agressor, float DMG, Vector3 hitDir, DamageColor dmgCol)
    {
        // The cast truncates toward zero, so 7.9 damage shows as 7.
        CreateDamageNumber((int)DMG, hit.transform, dmgCol);
    }
}
