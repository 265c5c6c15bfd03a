// Stand-in for the Steamworks.NET sample script SteamManager: the Steam client is up and signed in unless a test says otherwise.
using UnityEngine;

/// <summary>Starts the Steam API in the real sample; here the local client is initialized unless set otherwise (reset to true).</summary>
public class SteamManager : MonoBehaviour
{
    static SteamManager()
    {
        Engine.RegisterReset(() => Initialized = true);
    }

    public static bool Initialized { get; set; } = true;
}
