using UnityEngine;

public class StairDisable : MonoBehaviour
{
    /// <summary>
    /// Deactivates while a BuildStair collider overlaps, and any other overlap reactivates it.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if(other.gameObject.tag == "BuildStair")
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

}
