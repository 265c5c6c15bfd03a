using UnityEngine;

/// <summary>
/// Every consumable (food) item, looked up by the name saves store for hotbar items.
/// </summary>
[System.Serializable]
[CreateAssetMenu(menuName = "DataBases/ConsumablesDB")]
public class ConsumablesDataBase : ScriptableObject
{
    public ItemProfile[] consumables = new ItemProfile[0];

    /// <summary>
    /// Compares the item's ToString text, as saves write it; null when nothing matches.
    /// </summary>
    public ItemProfile GetFoodByName(string itemName)
    {
        foreach (ItemProfile i in consumables)
        {
            if (i != null && i.ToString() == itemName)
                return i;
        }

        return null;
    }
}
