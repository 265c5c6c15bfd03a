/*
 * Lets a Dictionary be saved by Unity by copying its pairs into two parallel serialized lists
 * before saving and rebuilding the dictionary from them after loading.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UnitySerializedDictionary<TKey, TValue>
    : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField, HideInInspector]
    private List<TKey> keyData = new List<TKey>();

    [SerializeField, HideInInspector]
    private List<TValue> valueData = new List<TValue>();

    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        Clear();

        // Pairs are matched by index up to the shorter list, and a repeated key keeps its last
        // value: keys [a,b,a] with values [1,2,3] give a=3, b=2.
        for (int i = 0; i < keyData.Count && i < valueData.Count; i++)
        {
            this[keyData[i]] = valueData[i];
        }
    }

    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
        keyData.Clear();
        valueData.Clear();

        foreach (var item in this)
        {
            keyData.Add(item.Key);
            valueData.Add(item.Value);
        }
    }
}

[System.Serializable]
public class StringMeshDictionary : UnitySerializedDictionary<string, Mesh>
{ }

[System.Serializable]
public class StringMaterialDictionary : UnitySerializedDictionary<string, Material>
{ }
