/*
 * Holds objects loaded into a crafting station while the player stands in its trigger, shows a
 * child canvas meanwhile, and scatters the objects back out when B is pressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CraftingObject : MonoBehaviour
{
    public List<GameObject> craftingObjects;
    public bool enablePickup;

    public GameObject attachedCanvas;
    // Start is called before the first frame update
    void Start()
    {
        // Needs a direct child named Canvas, which stays hidden until the player enters.
        attachedCanvas = transform.Find("Canvas").gameObject;
        attachedCanvas.SetActive(false);
    }
    
    // Update is called once per frame
    void Update()
    {
        // Fires whenever B is pressed, whether or not the player is inside the trigger.
        if (Input.GetKeyDown("b")){
            EjectItems();

        }

    }

    public void AddObject(GameObject loadedObj){
        if (enablePickup){
            craftingObjects.Add(loadedObj);
            // Hidden while stored; EjectItems reactivates it.
            loadedObj.SetActive(false);
        }
    }

    public void EjectItems(){
        enablePickup = false;
        foreach(var v in craftingObjects){
            // Offsets each item by up to 1.3 toward negative x and z and up to 2.5 upward.
            v.transform.position = new Vector3(
                v.transform.position.x - Random.Range(0,1.3f),
                v.transform.position.y + Random.Range(0,2.5f),
                v.transform.position.z - Random.Range(0,1.3f)
            );
            v.SetActive(true);
        }
        // Cleared so each stored item is ejected only once.
        craftingObjects.Clear();
    }

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Player"){
        enablePickup = true;
        attachedCanvas.SetActive(true);
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.tag == "Player"){
        enablePickup = false;
        attachedCanvas.SetActive(false);
        }
    }
}
