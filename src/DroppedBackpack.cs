/*
 * World pickup holding the resources from a dropped backpack. Setup rebuilds the resource list
 * from the saved name-to-amount map by matching names against the player's resource list. Touching
 * it with a living player refunds the resources, destroys the pickup and tells the manager to drop
 * its record. Becoming visible re-enables it and asks the manager whether it has expired.
 */
using UnityEngine;
using StarterAssets;
using Stem;

public class DroppedBackpack : MonoBehaviour
{
    [SerializeField] [SoundID]
    ID pickupSound;

    Cost[] resources;

    DroppedBackpackInfo backpackInfo;
    public DroppedBackpackInfo BackpackInfo
	{
		get { return backpackInfo; }
	}

    public void Setup(DroppedBackpackInfo info)
	{
		Player player = Player.Instance;

		// Convert the resource names back to the actual scriptable objects

		backpackInfo = info;
		System.Collections.Generic.List<Cost> resources = new System.Collections.Generic.List<Cost>();
		foreach (System.Collections.Generic.KeyValuePair<string, int> j in info.resources)
		{
			Scriptable_Resource resource = null;
			// Linear search per saved entry; a name with no match is skipped with a warning
			// instead of failing the whole setup.
			foreach (Cost resourceCost in player.playerRecources.resources)
			{
				if (resourceCost.resource.name == j.Key)
				{
					resource = resourceCost.resource;
					break;
				}
			}
			if (resource)
			{
				resources.Add(new Cost()
				{
					resource = resource,
					amount = j.Value
				});
			}
			else
			{
				Debug.LogWarning("DroppedBackpack.Setup: Could not find resource for name '" + j.Key + "'");
			}
		}
		this.resources = resources.ToArray();
	}

    public void Place()
	{
        Rigidbody rb = GetComponent<Rigidbody>();
    }

    public void Spawn()
	{
        Rigidbody rb = GetComponent<Rigidbody>();
    }

    public void SetResources(Cost[] resources)
	{
		this.resources = resources;
	}

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Player player = other.GetComponent<Player>();

            // Don't pickup while dead
            if (player.currentState.state == States.Dead)
			{
				return;
			}

            // The refund happens before Destroy. OnPickedUp removes the record keyed by the id of
            // the player who touched it, not the id stored in this backpack's info.
            Player_ResourceManager.Instance.RefundWithOverflow(resources, transform);

            SoundManager.Play3D(pickupSound, transform.position);

            Destroy(gameObject);

            DroppedBackpackManager.OnPickedUp(player);
        }
    }

    private void OnBecameVisible()
    {
        enabled = true;
        DroppedBackpackManager.CheckExpired(this);
    }

    private void OnBecameInvisible()
    {
        enabled = false;
    }
}
