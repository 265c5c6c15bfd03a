/*
 * Holds grass gradients and a sky reference set in the inspector, with no behaviour.
 */
using TOD;
using UnityEngine;

public class GrassColour : MonoBehaviour
{
	public Gradient grassGradient;
	public Gradient grassTop1a;
	public Gradient grassTop1b;
	public Gradient grassTop2a;
	public Gradient grassTop2b;
	public TOD_Sky skyDome;
}
