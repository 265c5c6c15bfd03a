/*
 * Declares two serializable dictionary types keyed by VendorItemType: one maps to lists of
 * transforms, the other to lists of item groups.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class VendorSpawnTransforms : UnitySerializedDictionary<VendorItemType, List<Transform>> { }


[System.Serializable]
public class VendorItems : UnitySerializedDictionary<VendorItemType, List<ItemVendorGroup>> { }
