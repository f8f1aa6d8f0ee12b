// Stand-in for UnityEngine.UI.Extensions (Unity UI Extensions): scroll snap, line renderer, polygon and the VR input module.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Pages a ScrollRect's content one child at a time.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public abstract class ScrollSnapBase : MonoBehaviour
    {
        /// <summary>Distance between two pages, in page widths.</summary>
        public float PageStep = 1f;

        protected int _currentPage;

        /// <summary>Index of the page the content is snapped to.</summary>
        public int CurrentPage
        {
            get { return _currentPage; }
        }

        /// <summary>
        /// Snaps to a page; an index outside the content's children is ignored.
        /// </summary>
        public void GoToScreen(int screenIndex)
        {
            RectTransform content = GetComponent<ScrollRect>().content;
            if (content == null || screenIndex < 0 || screenIndex >= content.childCount)
            {
                return;
            }
            _currentPage = screenIndex;
            ShowPage(content, screenIndex);
        }

        protected abstract void ShowPage(RectTransform content, int page);
    }

    public class HorizontalScrollSnap : ScrollSnapBase
    {
        /// <summary>Moves the content left by one page step per page.</summary>
        protected override void ShowPage(RectTransform content, int page)
        {
            RectTransform view = transform as RectTransform;
            float pageWidth = view != null ? view.rect.width : 0f;
            Vector3 position = content.localPosition;
            position.x = -page * pageWidth * PageStep;
            content.localPosition = position;
        }
    }

    public class UIPrimitiveBase : MaskableGraphic
    {
    }

    /// <summary>
    /// A line through points in the rect's local space.
    /// </summary>
    public class UILineRenderer : UIPrimitiveBase
    {
        [SerializeField] private Vector2[] m_points;

        public Vector2[] Points
        {
            get { return m_points; }
            set
            {
                if (m_points != value)
                {
                    m_points = value;
                    SetAllDirty();
                }
            }
        }
    }

    /// <summary>
    /// A regular polygon whose corners sit at VerticesDistances (fractions of the radius); the
    /// last entry closes the shape. Defaults to a hexagon, the lobby stat graph's shape.
    /// </summary>
    public class UIPolygon : UIPrimitiveBase
    {
        public int sides = 6;
        public float rotation;
        public float[] VerticesDistances = { 1f, 1f, 1f, 1f, 1f, 1f, 1f };

        public void DrawPolygon(int _sides, float[] _VerticesDistances, float _rotation)
        {
            sides = _sides;
            VerticesDistances = _VerticesDistances;
            rotation = _rotation;
            SetAllDirty();
        }
    }

    /// <summary>
    /// Input from a world-space cursor: tracks the hovered object and clicks what is submitted.
    /// </summary>
    public class VRInputModule : BaseInputModule
    {
        public static Vector3 cursorPosition;

        /// <summary>The object the cursor is over, or null.</summary>
        public static GameObject targetObject { get; private set; }

        public static void PointerEnter(GameObject obj)
        {
            targetObject = obj;
        }

        public static void PointerExit(GameObject obj)
        {
            if (targetObject == obj)
            {
                targetObject = null;
            }
        }

        /// <summary>Delivers a click at the cursor to the object's click handlers.</summary>
        public static void PointerSubmit(GameObject obj)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current) { position = cursorPosition };
            foreach (MonoBehaviour behaviour in obj.GetComponents<MonoBehaviour>())
            {
                if (behaviour is IPointerClickHandler handler)
                {
                    handler.OnPointerClick(eventData);
                }
            }
        }
    }
}
