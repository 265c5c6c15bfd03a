/*
 * Stores two gradients and a sky reference; it defines no behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShorelineColour : MonoBehaviour
{
    public Gradient shoreGradient;
    public Gradient waterGradient;
    public TOD_Sky skyDome;
}
