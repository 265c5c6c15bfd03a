/*
 * An empty MonoBehaviour that can be attached but has no fields or logic.
 */
using UnityEngine;

public class MapManager : MonoBehaviour
{
    
}
