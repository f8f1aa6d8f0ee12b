// Stand-in for UnityEngine (Unity engine physics): colliders as world boxes and ray casts against them; nothing is simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Collider; a plain collider occupies only its object's position.</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>World-space box around the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    /// <summary>Box collider; Unity's default is a 1 x 1 x 1 box at the object's origin.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>The scaled, rotated box's eight corners, boxed along the world axes.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 p = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    /// <summary>What a ray cast struck.</summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>Ray and sphere casts against the enabled colliders of active objects.</summary>
    public class Physics
    {
        /// <summary>Nearest collider on the ray within maxDistance; colliders holding the origin are
        /// not hit, as in Unity.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = Cast(ray, 0f, maxDistance, layerMask, false).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        /// <summary>Every collider a sphere of the radius touches while swept along the ray.</summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            return Cast(ray, radius, maxDistance, layerMask, true).ToArray();
        }

        private static IEnumerable<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask, bool keepStartInside)
        {
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || ((1 << collider.gameObject.layer) & layerMask) == 0)
                {
                    continue;
                }
                Bounds box = collider.bounds;
                box.extents += Vector3.one * radius;
                float distance;
                if (!box.IntersectRay(ray, out distance) || distance > maxDistance || (distance == 0f && !keepStartInside))
                {
                    continue;
                }
                Vector3 point = ray.GetPoint(distance);
                yield return new RaycastHit { collider = collider, point = point, normal = FaceNormal(box, point), distance = distance };
            }
        }

        /// <summary>Outward normal of the box face nearest a point on it.</summary>
        private static Vector3 FaceNormal(Bounds box, Vector3 point)
        {
            Vector3 d = point - box.center;
            float x = box.extents.x > 0f ? Math.Abs(d.x) / box.extents.x : 0f;
            float y = box.extents.y > 0f ? Math.Abs(d.y) / box.extents.y : 0f;
            float z = box.extents.z > 0f ? Math.Abs(d.z) / box.extents.z : 0f;
            if (x >= y && x >= z)
            {
                return new Vector3(Math.Sign(d.x), 0f, 0f);
            }
            return y >= z ? new Vector3(0f, Math.Sign(d.y), 0f) : new Vector3(0f, 0f, Math.Sign(d.z));
        }
    }
}
