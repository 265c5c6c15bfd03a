// Stand-in for the Unity engine (UnityEngine): RectTransformUtility, screen points to RectTransform space.
namespace UnityEngine
{
    /// <summary>Screen-to-rectangle conversions over RectTransform positions.</summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// Casts the screen point onto the rectangle's plane (straight in for a null camera, that is an
        /// overlay canvas, else along the camera's ray) and gives the hit in the rectangle's local space.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Ray ray = cam == null
                ? new Ray(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - 1000f), Vector3.forward)
                : cam.ScreenPointToRay(screenPoint);
            Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!plane.Raycast(ray, out float distance))
            {
                return false;
            }
            Vector3 local = rect.InverseTransformPoint(ray.GetPoint(distance));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
