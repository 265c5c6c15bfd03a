using UnityEngine;

public class StairDisable : MonoBehaviour
{
    /// <summary>
    /// Hides its renderers while a BuildStair collider overlaps, and any other overlap shows them again.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if(other.gameObject.tag == "BuildStair")
        {
            SetShown(false);
        }
        else
        {
            SetShown(true);
        }
    }

    private void SetShown(bool shown)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = shown;
        }
    }

}
