using UnityEngine;

/// <summary>
/// Inspector helper for trying out mask combinations of A and B.
/// </summary>
public class SaveLoadMask_Helper : MonoBehaviour
{
    public SaveLoadMask A;
    public SaveLoadMask B;

    public SaveLoadMask result;

    public void BitAND()
    {
        result = A & B;
    }

    public void BitOR()
    {
        result = A | B;
    }
    
    public void BitAndNot()
    {
        // Keeps the bits of A that are not set in B.
        result = A & ~B;
    }
}
