using UnityEngine;

public class Storage : MonoBehaviour
{
    public GameObject storePointParent;
    public GameObject player;

    /// <summary>
    /// Cleared every frame in Update, so AddItem accepts at most one item per frame.
    /// </summary>
    private bool isColliding;

    public int nullsOpen;

    public bool enablePickup = false;

    public bool hasPickedUp = true;
    public bool nullFound = true;

    /// <summary>
    /// Position of store points
    /// </summary>
    public Transform[] storePoints;

    /// <summary>
    /// Array of objects in the store points.
    /// </summary>
    public GameObject[] storePointObjects;

    /// <summary>
    /// Get store points and length of player store array and children.
    /// </summary>
    private void Start()
    {
        // There is one slot per child of storePointParent, all empty. nullsOpen grows by that
        // count on top of any inspector value.
        storePoints = new Transform[storePointParent.transform.childCount];
        storePointObjects = new GameObject[storePointParent.transform.childCount];
        for (int i = 0; i < storePointParent.transform.childCount; ++i)
        {
            storePoints[i] = storePointParent.transform.GetChild(i);
            if(storePointObjects[i] == null)
            {
                nullsOpen += 1;
            }
        }
    }

    /// <summary>
    /// Used to ensure player only picks up 1 item at a time.
    /// </summary>
    private void Update()
    {
        isColliding = false;
    }

    public void AddItem(GameObject curOjbect)
    {
        // nullsOpen must equal the number of empty slots. While it is above zero, IndexOf finds a
        // real slot.
        if (nullsOpen > 0 && enablePickup)
        {
            if (isColliding == false)
            {
                isColliding = true;
                //Find the first empty slot in the array.
                int index = System.Array.IndexOf(storePointObjects, null);

                //Set the first null Store item to the current object.
                storePointObjects[index] = curOjbect.gameObject;
                nullsOpen -= 1;

                curOjbect.gameObject.transform.position = storePoints[index].position;
                // The item needs a Rigidbody. Kinematic keeps it fixed at the store point.
                curOjbect.gameObject.GetComponent<Rigidbody>().isKinematic = true;
                curOjbect.gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);

                hasPickedUp = true;
            }
        }
    }

    public void RemoveItem(GameObject curOjbect)
    {
        if (enablePickup)
        {
            for(int i = 0; i <storePointObjects.Length; ++i)
            {
                if(storePointObjects[i] == curOjbect.gameObject)
                {
                    // Drops the item 2 units along x and z from the player and hands it back to
                    // physics.
                    curOjbect.gameObject.transform.position = new Vector3(player.transform.position.x+2, player.transform.position.y, player.transform.position.z+2);
                    curOjbect.gameObject.GetComponent<Rigidbody>().isKinematic = false;
                    storePointObjects[i] = null;
                    nullsOpen += 1;
                }
            }
        }
    }

    /// <summary>
    /// Adding and removing work only while a Player-tagged collider is inside this trigger.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            enablePickup = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            enablePickup = false;
        }
    }
}
