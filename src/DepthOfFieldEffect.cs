using UnityEngine;

/// <summary>
/// Camera image effect that blurs what lies outside focusRange around focusDistance (world units
/// from the camera); disabling the component turns it off.
/// </summary>
[RequireComponent(typeof(Camera))]
public class DepthOfFieldEffect : MonoBehaviour
{
    public Material dofMaterial;
    [Range(0f, 100f)]
    public float focusDistance = 10f;
    [Range(0f, 300f)]
    public float focusRange = 3f;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (dofMaterial == null)
        {
            return;
        }

        dofMaterial.SetFloat("_FocusDistance", focusDistance);
        dofMaterial.SetFloat("_FocusRange", focusRange);
        Graphics.Blit(source, destination, dofMaterial);
    }
}
