/*
 * Fence piece that skips the floor-height limit and, once placed, asks the FencePositioner on its
 * mesh object to adjust itself. Most of the code draws the build-setting volumes as editor gizmos,
 * each transformed through the positioner's buildSettingReaderObject so that they line up with the
 * adjusted mesh.
 */
using UnityEngine;

public class Fence : Construct
{
    public FencePositioner fence;

    public override ConstructType GetConstructType()
    {
        return ConstructType.Fence;
    }

    public override void PlaceDown(Style s, bool playEffects = true)
    {
        base.PlaceDown(s, playEffects);
        // This is where fence gets assigned; the gizmo code reads fence.buildSettingReaderObject
        // and needs this field set.
        fence = meshObject.GetComponent<FencePositioner>();
        fence.AdjustFence();
    }
    /// <summary>
    /// Always true, so fences ignore the floor-count checks in Construct.CheckHeight.
    /// </summary>
    public override bool CheckHeight()
    {
        return true;
    }

    protected override void OnDrawGizmosSelected()
    {
        // Nothing is drawn for NPC-owned fences or without a cube mesh to draw with.
        if(npcOwned || !cubeMesh){ return; }
        foreach(BoxCastInfo b in buildSettings.terrainVolumes)
        {
            // Terrain volumes are drawn half-transparent green; each volume also gets 0.5-unit
            // axis rays, blue forward, red right and green up.
            Gizmos.color = new Color(0f,1f,0f,0.5f);
            Vector3 pos = fence.buildSettingReaderObject.TransformPoint(b.position);
            Quaternion rot = b.CastOrientation(fence.buildSettingReaderObject);
            Gizmos.DrawMesh(cubeMesh, pos, rot, b.size);

            Gizmos.color = Color.blue;
            Gizmos.DrawRay(pos, rot * Vector3.forward * 0.5f);
            Gizmos.color = Color.red;
            Gizmos.DrawRay(pos, rot * Vector3.right * 0.5f);
            Gizmos.color = Color.green;
            Gizmos.DrawRay(pos, rot * Vector3.up * 0.5f);
        }

        foreach(BoxCastInfo b in buildSettings.buildSeperator)
        {
            // Build separators are drawn in faint white.
            Gizmos.color = new Color(1f,1f,1f,0.125f);
            Vector3 pos = fence.buildSettingReaderObject.TransformPoint(b.position);
            Quaternion rot = b.CastOrientation(fence.buildSettingReaderObject);
            Gizmos.DrawMesh(cubeMesh, pos, rot, b.size);

            Gizmos.color = Color.blue;
            Gizmos.DrawRay(pos, rot * Vector3.forward * 0.5f);
            Gizmos.color = Color.red;
            Gizmos.DrawRay(pos, rot * Vector3.right * 0.5f);
            Gizmos.color = Color.green;
            Gizmos.DrawRay(pos, rot * Vector3.up * 0.5f);
        }

        foreach(BoxCastInfo b in buildSettings.checkVolumes)
        {
            // Check volumes are drawn half-transparent red.
            Gizmos.color = new Color(1f,0f,0f,0.5f);
            Vector3 pos = fence.buildSettingReaderObject.TransformPoint(b.position);
            Quaternion rot = b.CastOrientation(fence.buildSettingReaderObject);
            Gizmos.DrawMesh(cubeMesh, pos, rot, b.size);

            Gizmos.color = Color.blue;
            Gizmos.DrawRay(pos, rot * Vector3.forward * 0.5f);
            Gizmos.color = Color.red;
            Gizmos.DrawRay(pos, rot * Vector3.right * 0.5f);
            Gizmos.color = Color.green;
            Gizmos.DrawRay(pos, rot * Vector3.up * 0.5f);
        }

        // Only playerVolumes is null-checked before iterating.
        if(buildSettings.playerVolumes != null)
        {
            foreach(BoxCastInfo b in buildSettings.playerVolumes)
            {
                Color c = Color.magenta;
                c.a = 0.5f;
                Gizmos.color = c;
                Vector3 pos = fence.buildSettingReaderObject.TransformPoint(b.position);
                Quaternion rot = b.CastOrientation(fence.buildSettingReaderObject);
                Gizmos.DrawMesh(cubeMesh, pos, rot, b.size);

                Gizmos.color = Color.blue;
                Gizmos.DrawRay(pos, rot * Vector3.forward * 0.5f);
                Gizmos.color = Color.red;
                Gizmos.DrawRay(pos, rot * Vector3.right * 0.5f);
                Gizmos.color = Color.green;
                Gizmos.DrawRay(pos, rot * Vector3.up * 0.5f);
            }
        }

        foreach(BoxCastInfo b in buildSettings.contactVolumes)
        {
            // Contact volumes are drawn half-transparent blue.
            Gizmos.color = new Color(0f,0f,1f,0.5f);
            Vector3 pos = fence.buildSettingReaderObject.TransformPoint(b.position);
            Quaternion rot = b.CastOrientation(fence.buildSettingReaderObject);
            Gizmos.DrawMesh(cubeMesh, pos, rot, b.size);

            Gizmos.color = Color.blue;
            Gizmos.DrawRay(pos, rot * Vector3.forward * 0.5f);
            Gizmos.color = Color.red;
            Gizmos.DrawRay(pos, rot * Vector3.right * 0.5f);
            Gizmos.color = Color.green;
            Gizmos.DrawRay(pos, rot * Vector3.up * 0.5f);
        }
    }
}
