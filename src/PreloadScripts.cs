/*
 * Initializes the Febucci text-animation global database when this object starts.
 */
using Febucci.UI.Core;
using UnityEngine;

public class PreloadScripts : MonoBehaviour
{
    #region Unity Built-in Methods

    private void Start()
    {
        TAnimBuilder.InitializeGlobalDatabase();
    }

    #endregion
}
