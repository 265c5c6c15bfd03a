using UnityEngine;

/// <summary>
/// Holds inventory panels and a toggle key; Start and Update are empty, so this only stores
/// settings.
/// </summary>
public class Player_InventoryUIController : MonoBehaviour
{
    [Header("Inventory Attributes")]
    public GameObject[] inventoryUIElements;

    public KeyCode inventoryToggleKey;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
