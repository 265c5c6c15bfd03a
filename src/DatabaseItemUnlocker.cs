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
        // Returns at the first entry already set in the database. Entries after it get no unlock
        // event or notification.
        for (int a = 0; a < unlockedConstructs.Length; a++)
        {
            if (DataBase_Manager.ConstructDataBase[unlockedConstructs[a]])
            {
                return;
            }
            EventHandler.OnUnlockConstruct(unlockedConstructs[a].name);
            InventoryUI.Instance.CreateNotification(unlockedConstructs[a].constructName + " Unlocked");


        }
    }
}
