using UnityEngine;

/// <summary>
/// Unlock flags of every building piece (style library), with the flags a new game starts with.
/// </summary>
[System.Serializable]
[CreateAssetMenu(menuName = "DataBases/ConstructDB")]
public class ConstructDatabase : ScriptableObject
{
    public StyleDictionary constructs = new StyleDictionary();
    /// <summary>
    /// Pieces unlocked at the start of a new game; only keys also in constructs are used.
    /// </summary>
    public StyleDictionary defaultConstructs = new StyleDictionary();

    /// <summary>
    /// Matches the style library's asset name; null when no piece has that name.
    /// </summary>
    public StyleLibrary GetConstructByName(string constructName)
    {
        foreach (StyleLibrary s in constructs.Keys)
        {
            if (s.name == constructName)
                return s;
        }

        return null;
    }

    public void SetToStartingValues()
    {
        StyleDictionary tempDict = new StyleDictionary();

        foreach (StyleLibrary key in constructs.Keys)
        {
            bool unlocked = defaultConstructs.ContainsKey(key) && defaultConstructs[key];
            tempDict.Add(key, unlocked);
        }

        constructs = tempDict;
    }

    /// <summary>
    /// Locks or unlocks every piece.
    /// </summary>
    public void SetLockState(bool unlocked)
    {
        StyleDictionary tempDict = new StyleDictionary();

        foreach (StyleLibrary key in constructs.Keys)
        {
            tempDict.Add(key, unlocked);
        }

        constructs = tempDict;
    }
}
