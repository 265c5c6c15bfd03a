using UnityEngine;
using TMPro;


/// <summary>
/// Has no behaviour yet.
/// </summary>
public class RadialMenuManager : MonoBehaviour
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
