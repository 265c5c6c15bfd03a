/*
 * Holds a multi-line editor note; setting destroyOnLoad destroys the whole GameObject in Awake.
 */
using UnityEngine;

public class DevNote : MonoBehaviour
{
    public bool destroyOnLoad;

    [TextArea(10, 50)]
    public string note;

    private void Awake()
    {
        if (destroyOnLoad)
        {
            Destroy(gameObject);
        }
    }
}
