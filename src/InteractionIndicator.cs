/*
 * Component with empty Start and Update, so it does no work each frame.
 */
using UnityEngine;

public class InteractionIndicator : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
    }
}
