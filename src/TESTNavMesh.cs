/*
 * On a click, casts a ray from the camera through the mouse position for up to 50 units and moves
 * the NavMesh agent along a path to the hit point.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;

public class TESTNavMesh : MonoBehaviour
{
    [SerializeField] private NavMeshAgent agent;
    [SerializeField] private Camera cam;

    public void Clicked()
    {
        if (cam == null || agent == null)
            return;

        Debug.Log("Clicked");

        Vector2 viewPos = Mouse.current.position.ReadValue();
        // A depth of five far-plane distances yields a point on the cursor's ray, used only for
        // its direction.
        Vector3 worldPos = new Vector3(viewPos.x, viewPos.y, cam.farClipPlane * 5);
        worldPos = cam.ScreenToWorldPoint(worldPos);

        if (Physics.Raycast(cam.transform.position, worldPos - cam.transform.position, out var hit, 50))
        {
            Debug.Log("Hit");
            var path = new NavMeshPath();

            if (agent.CalculatePath(hit.point, path))
            {
                Debug.Log("Path set to" + agent.destination.ToString());
                agent.SetPath(path);
            }
        }
    }
}
