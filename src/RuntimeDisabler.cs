/*
 * Deactivates its GameObject every time it is enabled outside the editor.
 */
using UnityEngine;

public class RuntimeDisabler : MonoBehaviour
{
    public int ignoreThisInt;
    private void OnEnable()
    {
        gameObject.SetActive(Application.isEditor);
    }
}
