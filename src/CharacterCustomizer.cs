/*
 * Drives a character customization screen that can also act as a clothing shop, over a
 * PlayerClothing model. It keeps one current Cosmetic for each of hair, jacket, shirt and pants,
 * and rebuilds a list of ColorButton children for each from that cosmetic's skins. The Swap
 * methods step a style, refresh the matching current cosmetic and then rebuild its colour list.
 * Preview methods show a skin for a moment, Reset methods reapply the stored one, and PurchaseSkin
 * or SetSkin commit a choice and rebuild every list. The code relies on equippedCosmetics being
 * indexed by the numeric CosmeticType value.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.TextCore;
using UnityEngine.UI;
using DG.Tweening;
using Stem;
using MackySoft.SerializeReferenceExtensions;
using UnityEngine.SceneManagement;

public class CharacterCustomizer : MonoBehaviour
{
    /// <summary>
    /// When true, UpdateColorList creates a button for every skin, locked ones included; when
    /// false, each list stops at the first locked skin.
    /// </summary>
    public bool clothingShop;
    public PlayerClothing clothing;
    public LayerMask rayLayer;
    public GameObject colorButtonPrefab;

    /// <summary>
    /// No code here reads or writes this hit.
    /// </summary>
    RaycastHit camHit;

    [SoundID]
    public ID increaseSound;
    [SoundID]
    public ID decreaseSound;
    [SoundID]
    public ID purchaseSound;
    [SoundID]
    public ID equipSound;

    public GameObject craftingSlotParent;
    /// <summary>
    /// SetupCraftingCost fills these in order, so their count is the largest cost array it can
    /// show.
    /// </summary>
    public CostSlot[] craftingSlots;

    /// <summary>
    /// Parents for the generated ColorButton objects; UpdateColorList destroys their children
    /// before adding new ones.
    /// </summary>
    public Transform hairList;
    public Transform jacketList;
    public Transform shirtList;
    public Transform pantList;

    /// <summary>
    /// Each circle's first child Image shows the colour of the skin that is now equipped for its
    /// category.
    /// </summary>
    public Transform hairCircle;
    public Transform jacketCircle;
    public Transform shirtCircle;
    public Transform pantCircle;

    /// <summary>
    /// These cosmetics supply the skin count, costs and colours when the lists are built, so each
    /// must be refreshed after its style changes and before UpdateColorList runs.
    /// </summary>
    public Cosmetic curHair;
    public Cosmetic curJacket;
    public Cosmetic curShirt;
    public Cosmetic curPants;

    void Awake()
    {
        // Plain Log messages are written without stack traces.
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
        // Special scene management so that they only show the correct starting state.
        if (SceneManager.GetActiveScene().buildIndex > 2)
        {
            // In scenes with a build index above 2, the model is taken from the first child of the
            // Player instance instead of the inspector value.
            clothing = Player.Instance.transform.GetChild(0).GetComponent<PlayerClothing>();
        }

        HideCraftingCost();

        // OnEnable removes this handler and adds it again, so the subscription made here stays
        // single.
        EventHandler.CharacterCreationStart += ActivateLenModel;
    }

    void Start()
    {
        Debug.LogFormat("Database Manager is present? {0}", DataBase_Manager.CosmeticDataBase != null);
        if (DataBase_Manager.CosmeticDataBase != null)
        {
            // The style is passed by reference, so the lookup can write a changed style back into
            // equippedCosmetics.
            curHair = DataBase_Manager.CosmeticDataBase.GetCosmetic(CosmeticType.Hair, ref clothing.equippedCosmetics[0].style);
            curJacket = DataBase_Manager.CosmeticDataBase.GetCosmetic(CosmeticType.Jackets, ref clothing.equippedCosmetics[1].style);
            curShirt = DataBase_Manager.CosmeticDataBase.GetCosmetic(CosmeticType.Shirts, ref clothing.equippedCosmetics[2].style);
            curPants = DataBase_Manager.CosmeticDataBase.GetCosmetic(CosmeticType.Pants, ref clothing.equippedCosmetics[3].style);
        }

        

        // This needs all four current cosmetics; if the database is absent they keep whatever they
        // held before.
        UpdateColorList(AppearanceCategory.All);
        // disable all circles
        hairCircle.GetComponent<Toggle_Elements>().Disable();
        jacketCircle.GetComponent<Toggle_Elements>().Disable();
        shirtCircle.GetComponent<Toggle_Elements>().Disable();
        pantCircle.GetComponent<Toggle_Elements>().Disable();

        // Apply every equipped cosmetic
        for (int i = 0; i < clothing.equippedCosmetics.Length; i++) 
        {
            // Example: i = 2 becomes the enum value 2, which the lookups above pair with the shirt
            // entry.
            CosmeticType type = (CosmeticType)i;

            clothing.SetStyle(type, clothing.equippedCosmetics[i].style);
            clothing.SetSkin(type, clothing.equippedCosmetics[i].skin);
        }

        // if there is a menu environment...
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            // In build index 1 the model stays hidden until CharacterCreationStart calls
            // ActivateLenModel.
            clothing.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        EventHandler.CharacterCreationStart -= ActivateLenModel;
        EventHandler.CharacterCreationStart += ActivateLenModel;
    }

    void OnDisable()
    {
        EventHandler.CharacterCreationStart -= ActivateLenModel;
    }

    void ActivateLenModel()
    {
        clothing.gameObject.SetActive(true);
    }

    /// <summary>
    /// Works on flags: each category bit set in type rebuilds its own list, so
    /// AppearanceCategory.All rebuilds all four.
    /// </summary>
    public void UpdateColorList(AppearanceCategory type)
    {
        if ((type & AppearanceCategory.Hair) != 0)
        {
                        // Clear out old list
            for (int i = 0; i < hairList.childCount; i++)
            {
                if (hairList.childCount == 0) { break; }
                // Unity destroys objects only at the end of the frame, so childCount stays the
                // same during this loop and every old button is removed.
                Destroy(hairList.GetChild(i).gameObject);
            }

            for (int i = 0; i < curHair.skins.Length; i++)
            {
                // The unlocked flag comes from the database entry for the equipped style, while
                // cost and colour come from curHair. Example: if skins 0 and 1 are unlocked and
                // skin 2 is locked, only two buttons are made, even if skin 3 is unlocked.
                if (!clothingShop && !DataBase_Manager.CosmeticDataBase.cosmetics[CosmeticType.Hair].cosmetics[clothing.equippedCosmetics[0].style].skins[i].unlocked) { break; }
                GameObject j = Instantiate(colorButtonPrefab, hairList);
                j.GetComponent<ColorButton>().index = i;
                j.GetComponent<ColorButton>().category = AppearanceCategory.Hair;
                j.GetComponent<ColorButton>().type = CosmeticType.Hair;
                j.GetComponent<ColorButton>().cost = curHair.skins[i].cost;
                j.GetComponent<ColorButton>().customizer = this;
                j.GetComponent<ColorButton>().SetButton();
                j.transform.GetChild(0).GetComponent<Image>().color = curHair.skins[i].color;
            }

            // If the equipped skin is locked, the first unlocked skin takes its place, and the
            // style is kept. If no skin is unlocked, the skin is left as it was.
            if (curHair.skins[clothing.hair.skin].unlocked == false)
            {
                for (int i = 0; i < curHair.skins.Length; i++)
                {
                    if (curHair.skins[i].unlocked)
                    {
                        clothing.hair = (clothing.hair.style, i);
                        break;
                    }
                }
            }

            // Get newest color and adjust circle colour
            hairCircle.GetChild(0).GetComponent<Image>().color = curHair.skins[clothing.hair.skin].color;
        }
        if ((type & AppearanceCategory.Jacket) != 0)
        {
            // Clear out old list
            for (int i = 0; i < jacketList.childCount; i++)
            {
                if (jacketList.childCount == 0) { break; }
                Destroy(jacketList.GetChild(i).gameObject);
            }

            // A jacket with only one skin has no colour choice, so its list is not rebuilt and its
            // circle is hidden and turned off.
            if (curJacket.skins.Length > 1) 
            {
                for (int i = 0; i < curJacket.skins.Length; i++)
                {
                    if (!clothingShop && !DataBase_Manager.CosmeticDataBase.cosmetics[CosmeticType.Jackets].cosmetics[clothing.equippedCosmetics[1].style].skins[i].unlocked) 
                    {
                        break;
                    }
                    GameObject j = Instantiate(colorButtonPrefab, jacketList);
                    j.GetComponent<ColorButton>().index = i;
                    j.GetComponent<ColorButton>().category = AppearanceCategory.Jacket;
                    j.GetComponent<ColorButton>().type = CosmeticType.Jackets;
                    j.GetComponent<ColorButton>().cost = curJacket.skins[i].cost;
                    j.GetComponent<ColorButton>().customizer = this;
                    j.GetComponent<ColorButton>().SetButton();
                    j.transform.GetChild(0).GetComponent<Image>().color = curJacket.skins[i].color;
                }

                if (curJacket.skins[clothing.jacket.skin].unlocked == false)
                {
                    for (int i = 0; i < curJacket.skins.Length; i++)
                    {
                        if (curJacket.skins[i].unlocked)
                        {
                            clothing.jacket = (clothing.jacket.style, i);
                            break;
                        }
                    }
                }

                jacketCircle.GetChild(0).GetComponent<Image>().color = curJacket.skins[clothing.jacket.skin].color;
                jacketCircle.gameObject.SetActive(true);
                jacketCircle.GetComponent<Toggle_Elements>().enabled = true;
            }
            else
            {
                jacketCircle.gameObject.SetActive(false);
                jacketCircle.GetComponent<Toggle_Elements>().Disable();
                jacketCircle.GetComponent<Toggle_Elements>().enabled = false;
            }
        }
        if ((type & AppearanceCategory.Shirt) != 0)
        {
            // Clear out old list
            for (int i = 0; i < shirtList.childCount; i++)
            {
                if (shirtList.childCount == 0) { break; }
                Destroy(shirtList.GetChild(i).gameObject);
            }

            for (int i = 0; i < curShirt.skins.Length; i++)
            {
                if (!clothingShop && !DataBase_Manager.CosmeticDataBase.cosmetics[CosmeticType.Shirts].cosmetics[clothing.equippedCosmetics[2].style].skins[i].unlocked)
                {
                    break;
                }

                GameObject j = Instantiate(colorButtonPrefab, shirtList);
                j.GetComponent<ColorButton>().index = i;
                j.GetComponent<ColorButton>().category = AppearanceCategory.Shirt;
                j.GetComponent<ColorButton>().type = CosmeticType.Shirts;
                j.GetComponent<ColorButton>().cost = curShirt.skins[i].cost;
                j.GetComponent<ColorButton>().customizer = this;
                j.GetComponent<ColorButton>().SetButton();
                j.transform.GetChild(0).GetComponent<Image>().color = curShirt.skins[i].color;
            }

            if (curShirt.skins[clothing.shirt.skin].unlocked == false)
            {
                for (int i = 0; i < curShirt.skins.Length; i++)
                {
                    if (curShirt.skins[i].unlocked)
                    {
                        clothing.shirt = (clothing.shirt.style, i);
                        break;
                    }
                }
            }

            shirtCircle.GetChild(0).GetComponent<Image>().color = curShirt.skins[clothing.shirt.skin].color;
        }
        if ((type & AppearanceCategory.Pants) != 0)
        {
            // Clear out old list
            for (int i = 0; i < pantList.childCount; i++)
            {
                if (pantList.childCount == 0) { break; }
                Destroy(pantList.GetChild(i).gameObject);
            }

            for (int i = 0; i < curPants.skins.Length; i++)
            {
                if (!clothingShop && !DataBase_Manager.CosmeticDataBase.cosmetics[CosmeticType.Pants].cosmetics[clothing.equippedCosmetics[3].style].skins[i].unlocked)
                {
                    break;
                }

                GameObject j = Instantiate(colorButtonPrefab, pantList);
                j.GetComponent<ColorButton>().index = i;
                j.GetComponent<ColorButton>().category = AppearanceCategory.Pants;
                j.GetComponent<ColorButton>().type = CosmeticType.Pants;
                j.GetComponent<ColorButton>().cost = curPants.skins[i].cost;
                j.GetComponent<ColorButton>().customizer = this;
                j.GetComponent<ColorButton>().SetButton();
                j.transform.GetChild(0).GetComponent<Image>().color = curPants.skins[i].color;
            }

            if (curPants.skins[clothing.pants.skin].unlocked == false)
            {
                for (int i = 0; i < curPants.skins.Length; i++)
                {
                    if (curPants.skins[i].unlocked)
                    {
                        clothing.pants = (clothing.pants.style, i);
                        break;
                    }
                }
            }

            pantCircle.GetChild(0).GetComponent<Image>().color = curPants.skins[clothing.pants.skin].color;
        }
    }

    /// <summary>
    /// Only +1 and -1 play a sound; any other value, such as 0, plays nothing.
    /// </summary>
    void PlaySounds(int changeDirection)
    {
        if (changeDirection == 1)
        {
            SoundManager.Play(increaseSound);
        }
        else if (changeDirection == -1)
        {
            SoundManager.Play(decreaseSound);
        }
    }

    /// <summary>
    /// The same index is applied as the skin of body, head, hair and eyebrows.
    /// </summary>
    public void SetRace(int i)
    {
        clothing.SetSkin(CosmeticType.BodyType, i);
        clothing.SetSkin(CosmeticType.Head, i);
        clothing.SetSkin(CosmeticType.Hair, i);
        clothing.SetSkin(CosmeticType.Eyebrows, i);
    }

    /// <summary>
    /// i is used both as the sound direction and as a style index. Example: i = 1 plays the
    /// increase sound and sets head and eyebrow style 1 and hair style 3, while i = 0 plays nothing
    /// and uses hair style 0.
    /// </summary>
    public void SwapGender(int i)
    {
        PlaySounds(i);

        // The skins are read before the style change so they can be reapplied to the new head and
        // eyebrows afterwards.
        var head = clothing.head.skin;
        var eyebrows = clothing.eyebrows.skin;

        clothing.SetStyle(CosmeticType.Head, i);
        clothing.SetStyle(CosmeticType.Eyebrows, i);
        
        clothing.SetSkin(CosmeticType.Head, head);
        clothing.SetSkin(CosmeticType.Eyebrows, eyebrows);

        
        if (i == 0)
            clothing.SetStyle(CosmeticType.Hair, 0);
        else 
            clothing.SetStyle(CosmeticType.Hair, 3);

        // The hair takes the eyebrow skin that was saved, so both keep the same colour.
        clothing.SetSkin(CosmeticType.Hair, eyebrows);
    }

    public void PreviewHairColour(int i)
    {
        // i is passed by reference, so the eyebrow preview gets whatever value the hair preview
        // left in it.
        clothing.PreviewSkin(CosmeticType.Hair, ref i);
        clothing.PreviewSkin(CosmeticType.Eyebrows, ref i);
    }

    public void ResetHairColour()
    {
        clothing.SetSkin(CosmeticType.Hair, clothing.hair.skin);
        clothing.SetSkin(CosmeticType.Eyebrows, clothing.eyebrows.skin);
    }

    public void SwapHair(int i)
    {
        PlaySounds(i);

        // Eyebrows step by the same amount as the hair.
        clothing.SetStyle(CosmeticType.Hair, clothing.hair.style + i);
        clothing.SetStyle(CosmeticType.Eyebrows, clothing.eyebrows.style + i);

        curHair = DataBase_Manager.CosmeticDataBase.GetCosmetic(CosmeticType.Hair, ref clothing.equippedCosmetics[0].style);

        UpdateColorList(AppearanceCategory.Hair);
 
        // The skins are reapplied after the rebuild, because UpdateColorList can change the stored
        // hair skin to an unlocked one.
        clothing.SetSkin(CosmeticType.Hair, clothing.hair.skin);
        clothing.SetSkin(CosmeticType.Eyebrows, clothing.eyebrows.skin);
    }

    public void PreviewJacketSkin(int i)
    {
        clothing.PreviewSkin(CosmeticType.Jackets, ref i);
    }

    public void ResetJacketSkin()
    {
        clothing.SetSkin(CosmeticType.Jackets, clothing.jacket.skin);
    }

    public void SwapJacket(int i)
    {
        PlaySounds(i);

        clothing.SetStyle(CosmeticType.Jackets, clothing.jacket.style + i);
        curJacket = DataBase_Manager.CosmeticDataBase.GetCosmetic(CosmeticType.Jackets, ref clothing.equippedCosmetics[1].style);
        
        UpdateColorList(AppearanceCategory.Jacket);
        clothing.SetSkin(CosmeticType.Jackets, clothing.jacket.skin);
    }

    public void PreviewShirtSkin(int i)
    {
        clothing.PreviewSkin(CosmeticType.Shirts, ref i);
    }

    public void ResetShirtSkin()
    {
        clothing.SetSkin(CosmeticType.Shirts, clothing.shirt.skin);
    }

    public void SwapShirt(int i)
    {
        PlaySounds(i);

        clothing.SetStyle(CosmeticType.Shirts, clothing.shirt.style + i);
        curShirt = DataBase_Manager.CosmeticDataBase.GetCosmetic(CosmeticType.Shirts, ref clothing.equippedCosmetics[2].style);
        UpdateColorList(AppearanceCategory.Shirt);
        
        clothing.SetSkin(CosmeticType.Shirts, clothing.shirt.skin);
    }

    public void PreviewPantsSkin(int i)
    {
        clothing.PreviewSkin(CosmeticType.Pants, ref i);
    }

    public void ResetPantsSkin(int i)
    {
        clothing.SetSkin(CosmeticType.Pants, clothing.pants.skin);
    }

    public void SwapPants(int i)
    {
        PlaySounds(i);

        clothing.SetStyle(CosmeticType.Pants, clothing.pants.style + i);
        curPants = DataBase_Manager.CosmeticDataBase.GetCosmetic(CosmeticType.Pants, ref clothing.equippedCosmetics[3].style);
        UpdateColorList(AppearanceCategory.Pants);

        clothing.SetSkin(CosmeticType.Pants, clothing.pants.skin);
    }

    /// <summary>
    /// A hair preview also previews the eyebrows with the same index, as PreviewHairColour does.
    /// </summary>
    public void PreviewSkin(CosmeticType t, int i)
    {
        if (t == CosmeticType.Hair) 
        {
            clothing.PreviewSkin(CosmeticType.Hair, ref i);
            clothing.PreviewSkin(CosmeticType.Eyebrows, ref i);
        }
        else
        {
            clothing.PreviewSkin(t, ref i);
        }
    }

    public void ResetSkin(CosmeticType t)
    {
        if (t == CosmeticType.Hair || t == CosmeticType.Eyebrows)
        {
            // Hair and eyebrows are reset together, from equippedCosmetics slots 0 and 5.
            clothing.SetSkin(CosmeticType.Hair, clothing.equippedCosmetics[0].skin);
            clothing.SetSkin(CosmeticType.Eyebrows, clothing.equippedCosmetics[5].skin);
        }
        else
        {
            clothing.SetSkin(t, clothing.equippedCosmetics[(int)t].skin);
        }
    }

    /// <summary>
    /// The steps run in a fixed order: apply the skin, charge its cost, play the sound, unlock it,
    /// then rebuild every list so the new skin counts as unlocked, and hide the cost panel.
    /// </summary>
    public void PurchaseSkin(CosmeticType t, int index)
    {
        if (t == CosmeticType.Hair)
        {
            clothing.SetSkin(CosmeticType.Hair, index);
            clothing.SetSkin(CosmeticType.Eyebrows, index);
        }
        else
        {
            clothing.SetSkin(t, index);
        }
        // The cosmetic is looked up for the equipped style of type t, so its skin costs belong to
        // the style now worn.
        Cosmetic c = DataBase_Manager.CosmeticDataBase.GetCosmetic(t, ref clothing.equippedCosmetics[(int)t].style);

        Player_ResourceManager.Instance.Purchase(c.GetSkin(ref index).cost);

        SoundManager.Play(purchaseSound);

        DataBase_Manager.UnlockCosmetic(t, clothing.equippedCosmetics[(int)t].style, index);

        UpdateColorList(AppearanceCategory.All);
        HideCraftingCost();
    }

    /// <summary>
    /// This equips a skin without any charge or unlock, then rebuilds all lists.
    /// </summary>
    public void SetSkin(CosmeticType t, int index)
    {
        if (t == CosmeticType.Hair)
        {
            clothing.SetSkin(CosmeticType.Hair, index);
            clothing.SetSkin(CosmeticType.Eyebrows, index);
        }
        else
        {
            clothing.SetSkin(t, index);
        }
        
        SoundManager.Play(equipSound);

        UpdateColorList(AppearanceCategory.All);
    }

    /// <summary>
    /// An empty cost array returns early and leaves the panel as it was; otherwise the panel moves
    /// to the world position of t.
    /// </summary>
    public void ShowCraftingCost(RectTransform t, Cost[] c)
    {
        if (c.Length == 0) { return; }
        craftingSlotParent.SetActive(true);
        craftingSlotParent.transform.position = t.position;
        SetupCraftingCost(c);
    }

    public void HideCraftingCost()
    {
        craftingSlotParent.SetActive(false);
    }

    /// <summary>
    /// Every slot is hidden first, so slots left over from a longer earlier cost stay hidden.
    /// curCost may not be longer than craftingSlots, or indexing a missing slot throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void SetupCraftingCost(Cost[] curCost)
    {
        for (int i = 0; i < craftingSlots.Length; i++)
        {
            craftingSlots[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < curCost.Length; i++)
        {
            craftingSlots[i].gameObject.SetActive(true);
            craftingSlots[i].SetupSlot(curCost[i].resource, curCost[i].amount);
        }
    }

    public void ResetPlayerClothes()
    {
        // Unity's bool check skips a missing or destroyed clothing component.
        if (clothing)
        {
            clothing.ResetCosmetics();
        }
    }
}
