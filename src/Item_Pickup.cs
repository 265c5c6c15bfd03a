/*
 * World resource pickup that is added to the player on touch. Its trigger collider turns on 0.6
 * seconds after Start, or after a pooled re-enable, so fresh drops are not collected at once. If
 * the whole item fits it is taken; otherwise only the space up to the resource cap is filled and
 * the rest stays on the ground. A full pickup hides the mesh, stops gravity and collision, and may
 * equip a consumable. Two seconds later it restores its quantity and hands itself to
 * GarbageManager, and Reload prepares a cached instance to be shown again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Stem;

/// <summary>
/// Serializable pair of a prefab and an amount that can be edited in the inspector.
/// </summary>
[System.Serializable]
public class Item_Drop
{
    public int amount;
    public GameObject prefab;
    
}
public class Item_Pickup : MonoBehaviour
{

    public bool dontChangeLayer;

    [SoundID]
    [SerializeField]
    private ID pickupSound = ID.None;
    [SerializeField]
    private Scriptable_Resource item;
    [SerializeField]
    private int itemQuantity;

    public int ItemQuantity { get => itemQuantity; set => itemQuantity = value; }

    [SerializeField]
    private GameObject activeMesh;

    [SerializeField]
    private bool useRandomMeshes;

    [SerializeField]
    private GameObject[] meshes = new GameObject[] { };

    [SerializeField]
    private Collider triggerCol;

    [SerializeField]
    private Collider hitCol;

    /// <summary>
    /// Blocks a second full pickup while the Pickup coroutine runs; it is cleared before the object
    /// is cached.
    /// </summary>
    private bool beenTriggered = false;

    private Player_ResourceManager resourceManager;

    public Color dayColor;
    public Color nightColor;

    private Rigidbody rb;


    /// <summary>
    /// Set by Reload, so only objects that have come back from the cache rerun mesh selection and
    /// the collider delay in OnEnable.
    /// </summary>
    private bool pooled;


    /// <summary>
    /// The prefab's quantity, captured in Awake and restored after a pickup and in Reload, because
    /// partial pickups lower itemQuantity.
    /// </summary>
    private int originalitemquantity;

    public UnityEvent pickup;

    private void Awake()
    {
        originalitemquantity = itemQuantity;
    }
    void Start()
    {
        triggerCol.enabled = false;
        rb = gameObject.GetComponent<Rigidbody>();
        if (useRandomMeshes)
        {
            SelectMesh();
        }

        Invoke("EnableCollider", 0.6f);
    }

   

    private void OnEnable()
    {
        if (pooled)
        {
            Restart();
        }
    }

    private void Restart()
    {
        if (useRandomMeshes)
        {
            SelectMesh();
        }
        Invoke("EnableCollider", 0.6f);
    }

    public void Reload()
    {
        pooled = true;
        if (rb != null)
        {
            rb.useGravity = true;
        }

        if(hitCol)
        {
            hitCol.enabled = true;
        }

        // The object sits on layer 18 while it is available and on layer 13 once collected, unless
        // dontChangeLayer leaves the layer alone.
        if(!dontChangeLayer)
        gameObject.layer = 18;
        if (!useRandomMeshes)
        {
            activeMesh.SetActive(true);
        }
        itemQuantity = originalitemquantity;
    }

    private void SelectMesh()
    {
        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].SetActive(false);
        }

        // The upper bound of the integer Random.Range is exclusive, so any of the meshes can be
        // picked.
        var ran = Random.Range(0, meshes.Length);

        meshes[ran].SetActive(true);

        activeMesh = meshes[ran];
    }

    private void EnableCollider()
    {
        triggerCol.enabled = true;
    }
    private IEnumerator Pickup()
    {
        activeMesh.SetActive(false);
        if (rb != null)
        {
            rb.useGravity = false;
            
        }
        triggerCol.enabled = false;

        if (hitCol)
        {
            hitCol.enabled = false;
        }

        if (!dontChangeLayer)
            gameObject.layer = 13;

       // Consumables that have an activation source are equipped straight away as food, using the
       // picked-up quantity.
       if(item.itemProfile != null)
            if(item.itemProfile.useType == ItemUseType.Consumable)
        if(item.itemProfile.Item.activationSource != ActivationType.None)
        {
                Player.Instance.EquipFood(item.itemProfile, itemQuantity,-1, false, true);
        }

        if (item.itemName == ResourceTypes.Glass)
        {
            EventHandler.OnAddStat("Bottles Collected", 1, null);
        }

        pickup.Invoke();

        yield return new WaitForSeconds(2f);

        itemQuantity = originalitemquantity;

        beenTriggered = false;

        GarbageManager.CacheDestructible(gameObject, this);
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (resourceManager == null)
            {
                resourceManager = Player_ResourceManager.Instance;
            }

            // Gold is never blocked by the cap; other resources already at maxAmount only report
            // full.
            if (resourceManager.GetResourceAmount(item, true) == resourceManager.maxAmount && item.itemName != ResourceTypes.GoldCoins)
            {
                resourceManager.FullResource(item);
            }
            else
            {
                if (!beenTriggered)
                {
                    if (item.itemName == ResourceTypes.GoldCoins)
                    {
                        beenTriggered = true;
                        SoundManager.Play3D(pickupSound, transform.position);
                        resourceManager.AddResource(item, itemQuantity, true);
                        StartCoroutine(Pickup());
                        return;
                    }

                    // A pickup that fits is taken whole; for example, at 90 of a 100 cap, 10 fits
                    // exactly.
                    if (resourceManager.GetResourceAmount(item, true) + itemQuantity <= resourceManager.maxAmount)
                    {

                        if (!beenTriggered)
                        {
                            beenTriggered = true;
                            SoundManager.Play3D(pickupSound, transform.position);
                            resourceManager.AddResource(item, itemQuantity, true);
                            StartCoroutine(Pickup());

                        }
                    }
                    else if (resourceManager.GetResourceAmount(item, true) + itemQuantity > resourceManager.maxAmount)
                    {

                        // Overflow fills only the space left: at 95 of 100 with 12 on the ground,
                        // 5 are added and the pickup stays with 7, still collectable.
                        int amountDiff = resourceManager.maxAmount - resourceManager.GetResourceAmount(item, true);
                        itemQuantity -= amountDiff;
                        resourceManager.AddResource(item, amountDiff, true);
                        SoundManager.Play3D(pickupSound, transform.position);

                    }
                }

            }
        }
    }

    private void OnBecameVisible()
    {
        // Re-enabling runs OnEnable, which for a pooled pickup reruns Restart and so picks a new
        // random mesh.
        this.enabled = true;
    }

    private void OnBecameInvisible()
    {

        this.enabled = false;
    }

}
