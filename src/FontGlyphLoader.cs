using UnityEngine;
using TMPro;

/// <summary>
/// This component does nothing.
/// </summary>
public class FontGlyphLoader : MonoBehaviour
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
