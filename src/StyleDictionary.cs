/// <summary>
/// Construct unlock flags of the ConstructDatabase: each building style and whether it is unlocked.
/// </summary>
[System.Serializable]
public class StyleDictionary : UnitySerializedDictionary<StyleLibrary, bool>
{
}
