// Stand-in for the Steamworks.NET sample script SteamManager: the Steam client is always up and signed in.
using UnityEngine;

/// <summary>Starts the Steam API in the real sample; here the local client is always initialized.</summary>
public class SteamManager : MonoBehaviour
{
    public static bool Initialized => true;
}
