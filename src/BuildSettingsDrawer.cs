/*
 * Draws editor gizmos that preview the box volumes held in the assigned BuildSettings asset.
 * OnDrawGizmos walks five volume lists in turn: terrain, separator, check, player and contact. For
 * each BoxCastInfo it places the volume in world space through drawOverride or this object's
 * transform. It then draws a translucent cube and three short axis rays. Each list gets its own
 * fill colour, and only playerVolumes is checked for null before it is iterated.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class BuildSettingsDrawer : MonoBehaviour
{
    public Mesh cubeMesh;
    public BuildSettings buildSettings = null;
    public Transform drawOverride;

    private void OnDrawGizmos()
    {
        // Without a mesh, nothing is drawn at all, including the axis rays.
        if (!cubeMesh)
        {
            return;
        }

        // drawOverride lets the volumes be previewed against another transform; when it is unset,
        // this object's own transform is used. Both the world position and the orientation below
        // come from this choice.
        Transform t            = drawOverride ? drawOverride : transform;

        // Green, kept as a Vector3 and turned into a Color with alpha 0.5 inside the loop.
        Vector3 terrainColor = new Vector3(0f, 1f, 0f);

        foreach (BoxCastInfo terrainVolume in buildSettings.terrainVolumes)
        {
            Gizmos.color = new Color(terrainColor.x, terrainColor.y, terrainColor.z, 0.5f);
            // The volume position is local to the chosen transform; TransformPoint applies that
            // transform's position, rotation and scale.
            Vector3 pos = t.TransformPoint(terrainVolume.position);
            // BoxCastInfo computes the orientation from the same transform, so the cube and its
            // rays share one rotation.
            Quaternion r = terrainVolume.CastOrientation(t);
            // The volume size is passed as the mesh scale, so a unit cube mesh is drawn at exactly
            // the volume's dimensions.
            Gizmos.DrawMesh(cubeMesh, pos, r, terrainVolume.size);

            // The axis rays are half a unit long along the volume's forward (blue), right (red)
            // and up (green), matching the editor's usual axis colours.
            Gizmos.color = Color.blue;
            Gizmos.DrawRay(pos, r * Vector3.forward * 0.5f);
            Gizmos.color = Color.red;
            Gizmos.DrawRay(pos, r * Vector3.right * 0.5f);
            Gizmos.color = Color.green;
            Gizmos.DrawRay(pos, r * Vector3.up * 0.5f);
        }

        foreach (BoxCastInfo seperatorVolume in buildSettings.buildSeperator)
        {
            // Separator volumes use a faint white with alpha 0.125, so they cover less than the
            // 0.5-alpha fills of the other lists.
            Gizmos.color = new Color(1f, 1f, 1f, 0.125f);
            Vector3 pos = t.TransformPoint(seperatorVolume.position);
            Quaternion r = seperatorVolume.CastOrientation(t);
            Gizmos.DrawMesh(cubeMesh, pos, r, seperatorVolume.size);

            Gizmos.color = Color.blue;
            Gizmos.DrawRay(pos, r * Vector3.forward * 0.5f);
            Gizmos.color = Color.red;
            Gizmos.DrawRay(pos, r * Vector3.right * 0.5f);
            Gizmos.color = Color.green;
            Gizmos.DrawRay(pos, r * Vector3.up * 0.5f);
        }

        foreach (BoxCastInfo checkVolume in buildSettings.checkVolumes)
        {
            Gizmos.color = new Color(1f, 0, 0, 0.5f);
            Vector3 pos = t.TransformPoint(checkVolume.position);
            Quaternion r = checkVolume.CastOrientation(t);
            Gizmos.DrawMesh(cubeMesh, pos, r, checkVolume.size);

            Gizmos.color = Color.blue;
            Gizmos.DrawRay(pos, r * Vector3.forward * 0.5f);
            Gizmos.color = Color.red;
            Gizmos.DrawRay(pos, r * Vector3.right * 0.5f);
            Gizmos.color = Color.green;
            Gizmos.DrawRay(pos, r * Vector3.up * 0.5f);
        }

        // A null playerVolumes list is skipped; the other four lists are iterated without this
        // check.
        if (buildSettings.playerVolumes != null)
        {
            foreach (BoxCastInfo playerVolume in buildSettings.playerVolumes)
            {
                // Magenta with alpha lowered to 0.5, the same translucency as the terrain, check
                // and contact fills.
                Color color = Color.magenta;
                color.a = 0.5f;
                Gizmos.color = color;
                Vector3 pos = t.TransformPoint(playerVolume.position);
                Quaternion r = playerVolume.CastOrientation(t);
                Gizmos.DrawMesh(cubeMesh, pos, r, playerVolume.size);

                Gizmos.color = Color.blue;
                Gizmos.DrawRay(pos, r * Vector3.forward * 0.5f);
                Gizmos.color = Color.red;
                Gizmos.DrawRay(pos, r * Vector3.right * 0.5f);
                Gizmos.color = Color.green;
                Gizmos.DrawRay(pos, r * Vector3.up * 0.5f);
            }
        }

        foreach (BoxCastInfo contactVolume in buildSettings.contactVolumes)
        {
            Gizmos.color = new Color(0, 0, 1, 0.5f);
            Vector3 pos = t.TransformPoint(contactVolume.position);
            Quaternion r = contactVolume.CastOrientation(t);
            Gizmos.DrawMesh(cubeMesh, pos, r, contactVolume.size);

            Gizmos.color = Color.blue;
            Gizmos.DrawRay(pos, r * Vector3.forward * 0.5f);
            Gizmos.color = Color.red;
            Gizmos.DrawRay(pos, r * Vector3.right * 0.5f);
            Gizmos.color = Color.green;
            Gizmos.DrawRay(pos, r * Vector3.up * 0.5f);
        }
    }
}
