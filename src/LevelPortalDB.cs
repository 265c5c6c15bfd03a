/*
 * Defines a creatable asset that holds a serializable dictionary mapping strings to strings, keyed
 * for level portals.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Cheddar/LevelPortalDB")]
public class LevelPortalDB : ScriptableObject {

    public LevelPortalDictionary levelPortalDictionary = new LevelPortalDictionary();

}

[Serializable]
public class LevelPortalDictionary : UnitySerializedDictionary<string, string> { }
