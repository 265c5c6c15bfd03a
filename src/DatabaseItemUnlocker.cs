using UnityEngine;

public class DatabaseItemUnlocker : MonoBehaviour
{
    public StyleLibrary[] unlockedConstructs;

    public void UnlockAll()
    {
        UnlockConstruct();
    }

    public void UnlockConstruct()
    {
        // Skips entries already set in the database. Every other entry gets an unlock
        // event and notification.
        for (int a = 0; a < unlockedConstructs.Length; a++)
        {
            if (DataBase_Manager.ConstructDataBase[unlockedConstructs[a]])
            {
                continue;
            }
            EventHandler.OnUnlockConstruct(unlockedConstructs[a].name);
            InventoryUI.Instance.CreateNotification(unlockedConstructs[a].constructName + " Unlocked");


        }
    }
}
