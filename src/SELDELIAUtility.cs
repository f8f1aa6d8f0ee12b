using UnityEngine;

/// <summary>
/// Debug drawing helpers (visible in the editor's scene view only).
/// </summary>
public static class SELDELIAUtility
{
    /// <summary>
    /// Draws the ray up to its hit (or 100 units when nothing was hit), a cross of the given size
    /// at the hit point and the hit normal.
    /// </summary>
    public static void DebugDrawRaycast(Ray ray, RaycastHit hit, float duration, float size)
    {
        bool isHit = hit.collider != null;
        float length = isHit ? hit.distance : 100f;
        Debug.DrawRay(ray.origin, ray.direction * length, isHit ? Color.green : Color.yellow, duration);

        if (!isHit)
        {
            return;
        }

        float half = size * 0.5f;
        Debug.DrawRay(hit.point - Vector3.right * half, Vector3.right * size, Color.red, duration);
        Debug.DrawRay(hit.point - Vector3.up * half, Vector3.up * size, Color.red, duration);
        Debug.DrawRay(hit.point - Vector3.forward * half, Vector3.forward * size, Color.red, duration);
        Debug.DrawRay(hit.point, hit.normal * size, Color.cyan, duration);
    }
}
