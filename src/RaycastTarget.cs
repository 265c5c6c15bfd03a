/*
 * A Graphic that draws nothing but can still be hit by UI raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaycastTarget : Graphic
{
    public override void SetMaterialDirty() { return; }
    public override void SetVerticesDirty() { return; }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();

    }
}
