/*
 * Vendor stand that shows and sells the next backpack tier. On Start it reads the player's
 * backpack level. At the maximum level it switches interaction off and closes the UI. Otherwise it
 * fills the panel and spawns a preview model of the next tier. OpenUI refreshes the panel each
 * time it opens, so the buy button reflects the resources held at that moment. PurchaseBackpack
 * charges the cost, removes the preview, raises the level and ends the interaction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VFX;
using TMPro;
using StarterAssets;
using Stem;


public class BackpackVendor : MonoBehaviour
{

    #region fields
    public BackpackProfile[] backpacks;
    public CheddarHighlight highlight;

    public GameObject uiCanvasParent;
    public Transform voidUITransform;
    public Transform prefabHolder;
    public Transform voidpackHolder;
    public TextMeshProUGUI title, description, flavourText;
    public Image icon;
    public Button buyButton;

    public GameObject costSlotsParent;
    public CostSlot[] costSlots;

    public InteractableObject interactor;

    int curLvl, maxLvl;

    /// <summary>
    /// Level after the player's current one; setting it stores the value minus one, e.g. setting 3
    /// stores backPackLvl 2.
    /// </summary>
    public int nextLvL { get { return PlayerInfo.backPackLvl + 1; } set { PlayerInfo.backPackLvl = value - 1; } }

    [SoundID]
    public ID purchaseSound;
    [SoundID]
    public ID openSound;
    public ParticleSystem unlockEffect;
    #endregion

    #region Properties
    /// <summary>
    /// Null when there is no player; otherwise the profile is looked up for nextLvL through a local
    /// copy, since a property cannot be passed by ref.
    /// </summary>
    public BackpackProfile activeBackpack
    {
        get
        {
            if (!PlayerInfo.player)
                return null;

            int t3Index = nextLvL;
            return DataBase_Manager.GetBackPackLvl(ref t3Index);
        }
    }
    #endregion

    #region Unity Methods
    void Start()
    {
        DisplayNextBackpack();
    }
    #endregion

    #region Custom Methods
    public void OpenUI()
    {
        SetUI(activeBackpack);
        uiCanvasParent.SetActive(true);
        SoundManager.Play(openSound);
    }
    public void CloseUI()
    {
        uiCanvasParent.SetActive(false);
    }

    void DisplayNextBackpack()
    {
        curLvl = PlayerInfo.backPackLvl;
        maxLvl = DataBase_Manager.MaxBackPackLevel();

        // When the player already owns the top tier, the vendor is switched off before any UI is
        // filled or preview spawned.
        if(curLvl == maxLvl)
        {
            interactor.forceOff = true;
            CloseUI();
            return;
        }
        else
        {
            interactor.enabled = true;
        }

        SetUI(activeBackpack);

        SpawnBackPack(activeBackpack);
    }

    void SetUI(BackpackProfile item)
    {
        title.text = item.name;
        description.text = item.description;
        flavourText.text = item.flavour;

        icon.sprite = item.icon;

        for (int i = 0; i < costSlots.Length; i++)
        {
            costSlots[i].gameObject.SetActive(false);
        }

        // With no cost entries the cost panel is hidden, and the buy button keeps whatever
        // interactable state it had.
        if (item.cost.Length < 1)
        {
            costSlotsParent.SetActive(false);
            return;
        }

        // costSlots needs at least as many slots as the profile has cost entries; slots past the
        // cost count stay hidden from the loop above.
        for (int i = 0; i < item.cost.Length; i++)
        {
            costSlots[i].gameObject.SetActive(true);
            costSlots[i].SetupSlot(item.cost[i].resource, item.cost[i].amount);
        }

        costSlotsParent.SetActive(true);

        buyButton.interactable = Player_ResourceManager.Instance.CanPurchase(item.cost);
    }

    void SpawnBackPack(BackpackProfile item)
    {
        prefabHolder.gameObject.SetActive(true);

        GameObject obj = Instantiate(item.prefab, prefabHolder);

        // The outline then covers only the meshes of the preview just spawned.
        highlight.meshesToOutline.Clear();
        highlight.meshesToOutline.AddRange(obj.GetComponentsInChildren<MeshFilter>());
    }

    public void PurchaseBackpack()
    {
        InventoryUI.Instance.CreateNotification(activeBackpack.name + " Unlocked");

        SoundManager.Play(purchaseSound);
        unlockEffect.Play();

        // The profile read here is still the tier being bought, because backPackLvl is only raised
        // further down.
        Player_ResourceManager.Instance.Purchase(activeBackpack.cost);

        buyButton.interactable = false;
        interactor.enabled = false;

        // Removes the first child of the preview holder, the object SpawnBackPack placed there.
        Destroy(prefabHolder.GetChild(0).gameObject);

        PlayerInfo.backPackLvl++;
        PlayerInfo.player.SetBackPack();

        InteractionManager.EndInteraction();
        interactor.forceOff = true;
    }
    #endregion
}
