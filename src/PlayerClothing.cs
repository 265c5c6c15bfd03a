/*
 * Holds the equipped style and skin for each cosmetic slot and applies them to mesh holders.
 * equippedCosmetics and cosmeticSlots are parallel seven-entry arrays indexed by
 * (int)CosmeticType, and the named properties are fixed-index views onto them. SetStyle fetches
 * the cosmetic, swaps the mesh for the current body style, then reapplies the stored skin through
 * SetSkin and PreviewSkin. Disabling the object in the scene named MainMenu copies the look into a
 * static snapshot that outlives the instance. Changes are ignored while the object is inactive in
 * build index 1.
 */
using Stem;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerClothing : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Static snapshot filled by OnDisable; it stays empty until then.
    /// </summary>
    public static (int, int)[] newCharacterClothing = new (int, int)[0];

    public (int style, int skin)[] equippedCosmetics = new (int, int)[7];

    //00 - Hair
    //01 - Jacket
    //02 - Shirt
    //03 - Pants
    //04 - Body
    //05 - Eyebrows
    private CosmeticMeshHolder bodySlot
    {
        get => cosmeticSlots[4];
        set => cosmeticSlots[4] = value;
    }

    private CosmeticMeshHolder eyeBrowsSlot
    {
        get => cosmeticSlots[5];
        set => cosmeticSlots[5] = value;
    }

    private CosmeticMeshHolder hairSlot
    {
        get => cosmeticSlots[0];
        set => cosmeticSlots[0] = value;
    }

    private CosmeticMeshHolder jacketSlot
    {
        get => cosmeticSlots[1];
        set => cosmeticSlots[1] = value;
    }

    private CosmeticMeshHolder shirtSlot
    {
        get => cosmeticSlots[2];
        set => cosmeticSlots[2] = value;
    }

    private CosmeticMeshHolder pantsSlot
    {
        get => cosmeticSlots[3];
        set => cosmeticSlots[3] = value;
    }

    private CosmeticMeshHolder headSlot
    {
        get => cosmeticSlots[6];
        set => cosmeticSlots[6] = value;
    }
    
    /// <summary>
    /// The body's style (Item1) selects which mesh variant SetStyle requests for every slot.
    /// </summary>
    public (int style, int skin) body
    {
        get => equippedCosmetics[4];
        set => equippedCosmetics[4] = value;
    }

    public (int style, int skin) eyebrows
    {
        get => equippedCosmetics[5];
        set => equippedCosmetics[5] = value;
    }

    public (int style, int skin) hair
    {
        get => equippedCosmetics[0];
        set => equippedCosmetics[0] = value;
    }

    public (int style, int skin) jacket
    {
        get => equippedCosmetics[1];
        set => equippedCosmetics[1] = value;
    }

    public (int style, int skin) shirt
    {
        get => equippedCosmetics[2];
        set => equippedCosmetics[2] = value;
    }

    public (int style, int skin) pants
    {
        get => equippedCosmetics[3];
        set => equippedCosmetics[3] = value;
    }

    public (int style, int skin) head
    {
        get => equippedCosmetics[6];
        set => equippedCosmetics[6] = value;
    }
    #endregion

    #region Debugging
    /// <summary>
    /// Each of the seven entries needs a holder, because SetStyle and PreviewSkin call into it
    /// without a null check.
    /// </summary>
    [HideInInspector] public CosmeticMeshHolder[] cosmeticSlots = new CosmeticMeshHolder[7];
    #endregion

    #region Unity Built-in Methods
    private bool IgnoreMainMenuChanges()
    {
        // True only when build index 1 is the active scene and this GameObject is inactive; either
        // condition alone allows changes.
        return SceneManager.GetActiveScene().buildIndex == 1 && gameObject.activeSelf == false;
    }
    
    public void SetStyle(CosmeticType t, int style)
    {
        if (IgnoreMainMenuChanges()) return;

        // Stored before the mesh lookup, so when t is Body, body.Item1 below already reads the new
        // style.
        equippedCosmetics[(int) t].style = style;

        // The array element is passed by ref, so any change GetCosmetic makes to the style lands
        // directly in equippedCosmetics.
        Cosmetic c = DataBase_Manager.CosmeticDataBase.GetCosmetic(t, ref equippedCosmetics[(int) t].style);
        
        // For example, with body style 1, picking hair style 2 sets the hair slot to style 2's
        // mesh for body type 1.
        cosmeticSlots[(int) t].SetMesh(c.GetMeshForBodyType(body.Item1));
            
        // The existing skin is reapplied so the new mesh receives materials.
        var oldSkin = equippedCosmetics[(int) t].skin;

        SetSkin(t, oldSkin);
    }

    public void SetSkin(CosmeticType t, int skin)
    {
        if (IgnoreMainMenuChanges()) return;
        
        // Changes a Unity-wide setting: from here on, Log messages record only script frames in
        // their stack traces.
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.ScriptOnly);
        
        equippedCosmetics[(int) t].skin = skin;

        // Passing the stored skin by ref lets any index change made by GetSkin persist in
        // equippedCosmetics.
        PreviewSkin(t, ref equippedCosmetics[(int) t].skin);
    }

    /// <summary>
    /// A caller passing its own variable changes only the rendered materials and leaves the stored
    /// skin alone; the style is always read from equippedCosmetics.
    /// </summary>
    public void PreviewSkin(CosmeticType t, ref int skin)
    {
        Cosmetic c = DataBase_Manager.CosmeticDataBase.GetCosmetic(t, ref equippedCosmetics[(int)t].style);
        
        cosmeticSlots[(int) t].SetMaterials(c.GetSkin(ref skin));
    }

    public void ResetCosmetics()
    {
        if (SaveManager.activeSave == null) return;

        // The bound comes from the save's equipedIndexes length, but the values reapplied are the
        // in-memory ones in equippedCosmetics.
        for (int i = 0; i < SaveManager.activeSave.playerData.equipedIndexes.Length; i++)
        {
            var t = ((CosmeticType) i);
            // Captured before SetStyle, which can rewrite the stored skin through ref; SetSkin
            // then restores this value.
            var skin = equippedCosmetics[i].skin;
            var styel = equippedCosmetics[i].style;

            SetStyle(t, styel);
            SetSkin(t, skin);
        }
    }


    #endregion Unity Built-in Methods

    #region Private Methods

    private void OnDisable()
    {
        //Keep track of MainMenu to store the last look
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            // A new array of value tuples, so later edits to equippedCosmetics do not alter the
            // snapshot.
            newCharacterClothing = new (int, int)[equippedCosmetics.Length];
            
            for (int i = 0; i < equippedCosmetics.Length; i++)
            {
                newCharacterClothing[i] = (equippedCosmetics[i].style, equippedCosmetics[i].skin);
            }
        }
    }


    #endregion

    #region Testing

    private void WriteToDebbugger()
    {
        string msg = "--- Player Clothing ---";

        string newLine = "\n";
        msg += newLine;

        msg += "--- STATIC ---";
        msg += newLine;

        // Each label comes from casting the index to CosmeticType.
        for (int i = 0; i < newCharacterClothing.Length; i++)
        {
            msg += $"{(CosmeticType) i} - Style:{newCharacterClothing[i].Item1}, Skin: {newCharacterClothing[i].Item2}";
            msg += newLine;
        }

        msg += "--- Instance ---";
        msg += newLine;

        for (int i = 0; i < equippedCosmetics.Length; i++)
        {
            msg += $"{(CosmeticType) i} - Style:{equippedCosmetics[i].style}, Skin: {equippedCosmetics[i].skin}";
            msg += newLine;
        }

        CustomDebugger.WriteToDebugger(msg);
    }
    #endregion
}

[System.Serializable]
public class CosmeticMeshHolder
{
    public SkinnedMeshRenderer skinnedMesh;
    public MeshFilter staticMeshFilter;
    public MeshRenderer staticMeshRend;

    /// <summary>
    /// A skinned renderer takes priority over the static mesh filter; with neither set, nothing
    /// happens.
    /// </summary>
    public void SetMesh(Mesh m)
    {
        if (skinnedMesh)
        {
            skinnedMesh.sharedMesh = m;
            return;
        }

        if (staticMeshFilter)
        {
            staticMeshFilter.sharedMesh = m;
            return;
        }
        
    }

    /// <summary>
    /// Uses the same priority, but the static path checks the MeshRenderer rather than the filter.
    /// </summary>
    public void SetMaterials(CosmeticSkin skin)
    {
        if (skinnedMesh)
        {
            skinnedMesh.sharedMaterials = skin.materials;
        }
        else if (staticMeshRend)
        {
            staticMeshRend.sharedMaterials = skin.materials; 
        }
    }
}
