// Stand-in for UnityEngine (Unity UI module): Canvas, CanvasGroup, RenderMode and RectTransformUtility.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>
    /// Root of a UI hierarchy; keeps its render settings (nothing is drawn).
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        // Not serialized, so a placeholder canvas has no camera rather than a blank one (an
        // overlay canvas has none).
        private Camera m_Camera;
        [SerializeField] private int m_SortingOrder;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }

        /// <summary>The camera of a ScreenSpaceCamera or WorldSpace canvas.</summary>
        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }

    /// <summary>
    /// Alpha and interaction switches for a UI subtree; Selectables below a non-interactable
    /// group are not interactable.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }

    public sealed class RectTransformUtility
    {
        /// <summary>
        /// Turns a screen point into a point in the rect's local space. Without a camera (overlay
        /// canvas) screen pixels are world units on the rect's plane; with one, the camera ray is
        /// cut with the rect's plane, and false means the ray misses it.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (cam == null)
            {
                world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            }
            else
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
                float enter;
                if (!plane.Raycast(ray, out enter))
                {
                    return false;
                }
                world = ray.GetPoint(enter);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
