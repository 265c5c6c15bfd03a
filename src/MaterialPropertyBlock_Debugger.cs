using UnityEngine;

/// <summary>
/// Both methods are empty, so this component does nothing at runtime.
/// </summary>
public class MaterialPropertyBlock_Debugger : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
