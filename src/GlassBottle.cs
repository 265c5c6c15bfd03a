using UnityEngine;

/// <summary>
/// Has no behaviour, so adding it to an object changes nothing.
/// </summary>
public class GlassBottle : MonoBehaviour
{
    #region Variables
    #endregion
    #region Unity Built-in Methods
    // Start is called before the first frame update
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }
    #endregion
}
