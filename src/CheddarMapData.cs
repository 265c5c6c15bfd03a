/*
 * Holds the map settings for one scene: the build index it belongs to, its material, the world
 * centre and the reveal radius. It also holds runtime state: a reveal alpha for each vertex and
 * the marker RectTransforms placed on this map.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class CheddarMapData
{
    [SerializeField] private int m_mapBuildIndex;
    public int MapBuildIndex => m_mapBuildIndex;

    [SerializeField] private Material m_mapMaterial;

    /// <summary>
    /// This auto-property is not serialized, so alphas stays null until SetAlphaArray runs, and
    /// SetAlphaVal needs it allocated and an index within range.
    /// </summary>
    public float[] alphas { get; private set; }
    public void SetAlphaVal(int index, float val)
    {
        alphas[index] = val;
    }
    public void SetAlphaArray(int length)
    {
        alphas = new float[length];
    }

    private List<RectTransform> _placedMapMarkers = new();
    public List<RectTransform> PlacedMapMarkers => _placedMapMarkers;
    public void AddNewMarker(RectTransform newmarker)
    {
        _placedMapMarkers.Add(newmarker);
    }
    public void RemoveMarker(RectTransform marker)
    {
        _placedMapMarkers.Remove(marker);
        // TrimExcess shrinks the list's capacity down to its count.
        _placedMapMarkers.TrimExcess();
    }

    [SerializeField] private Vector3 m_centerPos;
    /// <summary>
    /// The job compares this radius with a squared distance in map space.
    /// </summary>
    [SerializeField] private float m_radius = .015f;
    
    public Material MapMaterial => m_mapMaterial;

    public Vector3 CenterPos => m_centerPos;
    public float Radius => m_radius;
}
