/*
 * Uses Odin's SerializedMonoBehaviour so the two 1-by-2 bool[,] fields can be serialized.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class MultiDimensionalArrayTester : SerializedMonoBehaviour {
    public bool[] singleArray;
    public bool[,] diffArray = new bool[1, 2];
    public bool[,] pooArray = new bool[1,2];
}
