using UnityEngine;

public class PlaceableRangeIndicator : MonoBehaviour
{
    public static int rangIndicatorRangeCutoff = 20; // range a valid spot will show an indicator

    public Canvas canvas;
    public LineRenderer line;
    public RangeIndicatorType type;

    public RangeIndicatorDictionary rangeIndicators = new RangeIndicatorDictionary();

    public void Awake()
    {
    }

    public void StartRangePreview(RangeIndicatorType t)
    {
        // Unknown types keep the previous type, and DrawValidStatus then uses that.
        if (!rangeIndicators.ContainsKey(t)) return;
        type = t;
    }

    public void DrawValidStatus(bool status, Vector3 pos, RangeIndicatorInfo info)
    {
        // sets correct material on beam
        line.material = status ? rangeIndicators[type].trueMaterial : rangeIndicators[type].falseMaterial;

        // set indicator to move to opposing object (if this is receiver, start at position, else start in position)
        canvas.transform.position = (info.reciever ? transform.position : pos) + info.startOffset;

        Vector3 startPos = info.reciever ? canvas.transform.position : pos + info.startOffset;
        Vector3 endPos = info.reciever ? pos + info.endOffset : transform.position + info.endOffset;

        // Index 0 is the start point, index 1 the end.
        line.SetPosition(0, startPos);
        line.SetPosition(1, endPos);
    }
}

[System.Serializable]
public class RangeIndicatorGroup
{
    public Sprite icon;
    public Material trueMaterial;
    public Material falseMaterial;
}

[System.Serializable]
public class RangeIndicatorDictionary : UnitySerializedDictionary<RangeIndicatorType, RangeIndicatorGroup>
{
}
