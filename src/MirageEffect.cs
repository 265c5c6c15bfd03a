/*
 * Applies a mirage image effect to the camera. Each frame it copies the inspector values into
 * mirageMaterial, blits the source through that material into a temporary texture, and then blits
 * again into the destination. The temporary texture is released afterwards. When there is no
 * material, the method returns before drawing anything.
 */
using UnityEngine;

public class MirageEffect : MonoBehaviour
{
	public Material mirageMaterial;
	[Range(0f, .01f)]
	public float strength = .0035f;
	[Range(0f, 100f)]
	public float depth = 40;
	[Range(0f, 500f)]
	public float tiling = 1.5f;
	[Range(0f, .1f)]
	public float speed = .03f;
	[Range(0f, .1f)]
	public float distMultiplier = .05f;

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if (mirageMaterial == null) return;

		mirageMaterial.SetFloat("_Strength", strength);
		mirageMaterial.SetFloat("_Depth", depth);
		mirageMaterial.SetFloat("_Tiling", tiling);
		mirageMaterial.SetFloat("_Speed", speed);
		mirageMaterial.SetFloat("_DistanceMultiplier", distMultiplier);
		// _Texture stays bound to the original source during both blits, while the second blit's
		// input is the temporary buffer.
		mirageMaterial.SetTexture("_Texture", source);

		// The temporary buffer is a single-channel half-float texture in linear space with a
		// 16-bit depth buffer, and it matches the source size.
		RenderTexture tempBuffer = RenderTexture.GetTemporary(source.width, source.height, 16, RenderTextureFormat.RHalf, RenderTextureReadWrite.Linear);
		Graphics.Blit(source, tempBuffer, mirageMaterial);
		Graphics.Blit(tempBuffer, destination, mirageMaterial);
		RenderTexture.ReleaseTemporary(tempBuffer);
	}
}
