/*
 * Drives a repairable or upgradable structure. It shows a resource-cost panel, checks the player's
 * stock, and on upgrade spends the cost, swaps objects and colliders, and plays effects.
 * SetupObject lays the scene out from isUpgraded, both at Start and after an upgrade, and
 * ToggleObjects flips the before and after sets together. isUpgraded is saved to and restored from
 * a shared dictionary keyed by world position, through handlers hooked in Awake and removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class Interactable_UpgradeObject : MonoBehaviour
{
    public string m_UpgradeObjName;
    public UpgradeType upgradeType;
    public Cost[] upgradeCost;
    public string notifcationText;
    public CostSlot[] costSlots;
    public HighlightPlus.HighlightEffect outline;
    public GameObject canvasGroup;
    public Button upgradeButton;
    public Transform effectHolder;
    public Animator meshAnim;
    public GameObject beforeObj;
    public GameObject repairedObj;
    public Collider[] upgradedCols;
    public Collider[] inactiveCols;
    public GameObject[] upgradeObjects;
    public GameObject[] disableObjects;
    public float particleWaitTime;
    public ParticleSystem upgradeParticles;
    [Stem.SoundID]
    public Stem.ID upgradeSound;
    public UnityEvent onUpgrade;
    public bool isUpgraded;

    bool canUpgrade;
    Player_ResourceManager playerResources;
    AudioSource audioSource;

    [Header("OnLoadEvents")]
    public UnityEvent onActivate;
    public UnityEvent onDeactivate;

    public bool DebugSaveData = false;
    /// <summary>
    /// Subscribing in Awake rather than Start lets save and load events reach the object before its
    /// first frame.
    /// </summary>
    void Awake()
    {
        EventHandler.SaveRestoredStructure += SaveData;
        EventHandler.LoadRestoredStructure += LoadData;
    }

    private void OnDestroy()
    {
        EventHandler.SaveRestoredStructure -= SaveData;
        EventHandler.LoadRestoredStructure -= LoadData;
    }

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        playerResources = Player_ResourceManager.Instance;
        SetupObject();
    }

    /// <summary>
    /// Hides every slot, then shows and fills one slot per cost entry in order, so costSlots must
    /// be at least as long as upgradeCost.
    /// </summary>
    void SetupCraftingCost()
    {
        foreach (CostSlot slot in costSlots)
        {
            slot.gameObject.SetActive(false);
        }

        for (int i = 0; i < upgradeCost.Length; i++)
        {
            costSlots[i].gameObject.SetActive(true);
            costSlots[i].SetupSlot(upgradeCost[i].resource, upgradeCost[i].amount);
        }
    }

    /// <summary>
    /// Refreshes the slots that are already shown without changing which ones are visible.
    /// </summary>
    void UpdateCraftingCost()
    {
        for(int i = 0; i < upgradeCost.Length; i++)
        {
            costSlots[i].SetupSlot(upgradeCost[i].resource, upgradeCost[i].amount);
        }
    }

    /// <summary>
    /// Returns false as soon as any cost exceeds the player's amount of the matching resource. A
    /// cost whose resource has no entry in the list does not block. Example: needing 5 wood while
    /// holding 3 gives false.
    /// </summary>
    bool CheckIfCanBuild(bool canBuild)
    {
        for (int i = 0; i < upgradeCost.Length; i++)
        {
            for (int j = 0; j < Player_ResourceManager.Instance.resources.Length; j++)
            {
                if (Player_ResourceManager.Instance.resources[j].resource == upgradeCost[i].resource)
                {
                    if (Player_ResourceManager.Instance.resources[j].amount < upgradeCost[i].amount)
                    {
                        return false;
                    }
                }

            }
        }
        return true;
    }

    public void UpgradeObject()
    {
        GetComponent<InteractableObject>().EndInteraction();
        if (outline)
        {
            outline.enabled = false;
        }
        // This is set before SetupObject so that its upgraded branch runs, which destroys the cost
        // panel and forces the interactable off.
        isUpgraded = true;
        canvasGroup.SetActive(false);
        Stem.SoundManager.Play(upgradeSound);
        onUpgrade.Invoke();
        SetupObject();

        if (notifcationText != null)
        {
            LocationTitleController.Instance.Animate(notifcationText);
        }

        // Spends every cost entry from the player's stock.
        for (int i = 0; i < upgradeCost.Length; i++)
        {
            Player_ResourceManager.Instance.RemoveResource(upgradeCost[i].resource, upgradeCost[i].amount,false,true);
        }
       
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);

        // The coroutine is started by name, so the method must keep the name delayedEffects. The
        // particles appear particleWaitTime seconds later.
        StartCoroutine("delayedEffects", particleWaitTime);

        if(upgradeType == UpgradeType.animationObject)
        {
            // Sets the Build trigger. The load path sets InstantBuild instead.
            meshAnim.SetTrigger("Build");
        }
        ToggleObjects(true);
    }

    /// <summary>
    /// After the wait, spawns a copy of the particle prefab at effectHolder. Nothing is spawned
    /// when no prefab is set.
    /// </summary>
    IEnumerator delayedEffects(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        if(upgradeParticles)
        Instantiate(upgradeParticles, effectHolder.transform.position, effectHolder.transform.rotation);
    }

    /// <summary>
    /// When upgraded, it turns on the after-set, destroys the cost panel, swaps the before and
    /// repaired objects for switch objects, forces the interactable off and broadcasts the upgrade
    /// by name. When not upgraded, it turns on the reverse set, builds the cost slots and hides the
    /// panel until TurnOnUI shows it.
    /// </summary>
    void SetupObject()
    {
        if(isUpgraded)
        {
            ToggleObjects(true);
            Destroy(canvasGroup);
            if (upgradeType == UpgradeType.animationObject)
            {
                if(outline)
                    outline.enabled = false;
            }
            else if(upgradeType == UpgradeType.switchObject)
            {
                if(beforeObj)
                    beforeObj.SetActive(false);
                if(repairedObj)
                    repairedObj.SetActive(true);
            }
            GetComponent<InteractableObject>().forceOff = true;
            if (outline)
                outline.enabled = false;

            EventHandler.OnUpgradeObject(m_UpgradeObjName, true);
        }
        else
        {
            ToggleObjects(false);
            if (upgradeType == UpgradeType.switchObject)
            {
                if (beforeObj)
                    beforeObj.SetActive(true);
                if (repairedObj)
                    repairedObj.SetActive(false);
            }
            SetupCraftingCost();
            canvasGroup.SetActive(false);
            if (outline)
                outline.enabled = false;

            UpdateCraftingCost();
        }
    }

    /// <summary>
    /// True enables upgradeObjects and upgradedCols and disables disableObjects and inactiveCols;
    /// false does the opposite.
    /// </summary>
    void ToggleObjects(bool b)
    {
        for (int i = 0; i < upgradeObjects.Length; i++)
        {
            upgradeObjects[i].SetActive(b);
        }

        for (int i = 0; i < upgradedCols.Length; i++)
        {
            upgradedCols[i].enabled = b;
        }

        for (int i = 0; i < disableObjects.Length; i++)
        {
            disableObjects[i].SetActive(!b);
        }

        for (int i = 0; i < inactiveCols.Length; i++)
        {
            inactiveCols[i].enabled = !b;
        }
    }

    /// <summary>
    /// Shows the cost panel with fresh amounts. The upgrade button is clickable only when every
    /// cost is affordable.
    /// </summary>
    public void TurnOnUI()
    {
        UpdateCraftingCost();

        canUpgrade = true;

        canUpgrade = CheckIfCanBuild(canUpgrade);

        canvasGroup.SetActive(true);

        if (canUpgrade)
        {
            upgradeButton.interactable = true;
        }
        else
        {
            upgradeButton.interactable = false;
        }
    }

    public void TurnOffUI()
    {
        if (canvasGroup)
        {
            canvasGroup.SetActive(false);
        }
    }

    /// <summary>
    /// The flag is keyed by world position, so the structure must stay in place between save and
    /// load, and two structures at the same spot share one entry.
    /// </summary>
    void SaveData()
    {
        SerializableVector3 pos = new SerializableVector3(transform.position);
        if (SaveManager.restoredStrucures.structures.ContainsKey(pos))
        {
            SaveManager.restoredStrucures.structures[pos] = isUpgraded;
        }
        else
        {
            SaveManager.restoredStrucures.structures.Add(pos, isUpgraded);
        }

        if(DebugSaveData)
        PrintSavedData();
    }

    /// <summary>
    /// Restores only when a saved entry exists; otherwise isUpgraded keeps its serialized value and
    /// no event fires.
    /// </summary>
    void LoadData()
    {
        if (DebugSaveData)
            PrintSavedData();

        SerializableVector3 pos = new SerializableVector3(transform.position);
        if (SaveManager.restoredStrucures.structures.ContainsKey(pos))
        {
            isUpgraded = SaveManager.restoredStrucures.structures[pos];
            if (isUpgraded)
            {
                if (meshAnim)
                {
                    // A normalized time of 1 jumps the Upgrade state on layer 0 straight to its
                    // end.
                    meshAnim.Play("Upgrade", 0, 1);
                }
                if(upgradeType == UpgradeType.animationObject)
                meshAnim.SetTrigger("InstantBuild");
                onActivate.Invoke();
            }
            else
            {
                if (DebugSaveData)
                    Debug.Log("ON DE-activate");
                onDeactivate.Invoke();
            }
        }
    }

    void PrintSavedData()
    {
        if (!DebugSaveData) return;

        SerializableVector3 pos = new SerializableVector3(transform.position);
    }
}
