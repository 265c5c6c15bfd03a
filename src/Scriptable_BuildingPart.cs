/*
 * Asset linking a building part's color and style library to the placeable object it builds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Building Part", menuName = "Building Part")]
public class Scriptable_BuildingPart : ScriptableObject
{
    public Color color;
    public StyleLibrary style;
    public PlaceableObject constructItem;
}
