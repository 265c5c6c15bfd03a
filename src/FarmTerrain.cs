/*
 * Farm construct that extends Foundation with its FarmPlot's soil: the soil joins the preview
 * meshes and style changes, placing activates the plot as dry with its plant zones enabled, and
 * deleting refunds crops before the base deletion.
 */
using System.Linq;
using UnityEngine;

public class FarmTerrain : Foundation
{
    [SerializeField] protected FarmPlot farmPlot;

    public override ConstructType GetConstructType() => ConstructType.Farm;

    protected override void Awake()
    {
        base.Awake();
        // Keeps any serialized farmPlot unless a FarmPlot sits on this same object.
        if (GetComponent<FarmPlot>())
            farmPlot = GetComponent<FarmPlot>();
    }

    public override MeshRenderer[] GetPreviewMeshes()
    {
        var renderers = base.GetPreviewMeshes().ToList();

        renderers.Add(farmPlot.soil);

        return renderers.ToArray();
    }

    public override void SetStyle(bool b)
    {
        base.SetStyle(b);

        if (farmPlot)
            farmPlot.soil.sharedMaterial = b ? styleLibrary.valid : styleLibrary.invalid;
    }

    public override void SetStyle(Style style = null, Skin skin = null)
    {
        base.SetStyle(style, skin);

        if (farmPlot)
            farmPlot.ChangeSoilMaterial();
    }

    public override void PlaceDown(Style s, bool playEffects = true)
    {
        // This flag must be set here, because FarmPlot.Update only changes the soil material while
        // active.
        farmPlot.active = true;

        // default to dry
        farmPlot.soil.sharedMaterial = farmPlot.unWatered;

        farmPlot.EnablePlantZones(true);

        base.PlaceDown(s, playEffects);

        // if has an occluder, set up
        if (parentOccluder)
        {
            var o = new MeshRenderer[] { farmPlot.soil };
            parentOccluder.SetUp(o);
        }
    }

    public override void Delete()
    {
        // The refund runs first, so planted zones are harvested while the plot still exists.
        farmPlot.RefundAllZones();
        base.Delete();
    }
}
