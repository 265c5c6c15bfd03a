/*
 * Declares an empty MonoBehaviour that imports the Steamworks namespace.
 */
using UnityEngine;
using Steamworks; 

public class AchievementManager : MonoBehaviour
{
}
