/*
 * A virtual joystick that turns drags inside its rect into a vector and sends it out as
 * notifications. Drag events move the stick image to the pointer, clamped to a circle of radius
 * _maxDistance. They store the offset scaled to a length of at most 1. A drag-starts notification
 * goes out at the start, a drag notification every frame while dragging, and a drag-end
 * notification with a zero vector when the drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using thelab.mvc;

public class UIJoystickView<T> : UIJoystickView where T : BaseApplication
{
    /// <summary>
    /// Casts the base app to T, so the app must actually be a T.
    /// </summary>
    public new T app
    {
        get
        {
            return (T)base.app;
        }
    }
}

[RequireComponent(typeof(RectTransform))]
public class UIJoystickView : NotificationView, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    private RectTransform _rectTransform;

    [SerializeField]
    private Camera _uiCamera;

    [SerializeField]
    private Image _stick;

    [SerializeField]
    private float _maxDistance = 250;

    [SerializeField]
    [Range(0, 1)]
    private float _threshold = 0.25f;

    [SerializeField]
    private bool _isNormalizeValue;

    private Vector2 _value;

    private bool _isDrag;


    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _stick = transform.Find("Stick").GetComponent<Image>();

        if (this._uiCamera == null)
        {
            // Falls back to the main camera when no UI camera is assigned.
            this._uiCamera = Camera.main;
        }
    }

    private void Update()
    {
        if (this._isDrag)
        {
            this.Notify(this.notification + "@drag", this._value);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        this._isDrag = true;
        this.UpdateByEventPosition(eventData.position);
        this.Notify(this.notification + "@drag-starts", this._value);
    }

    public void OnDrag(PointerEventData eventData)
    {
        this.UpdateByEventPosition(eventData.position);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        this._isDrag = false;
        // Recenters the stick, which also sets _value to zero for the end notification.
        this.UpdateValueByCenterPosition(Vector2.zero);
        this.Notify(this.notification + "@drag-end", this._value);
    }

    private void UpdateByEventPosition(Vector2 eventPosition)
    {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(this._rectTransform, eventPosition, this._uiCamera, out pos);
        this.UpdateValueByCenterPosition(pos);
    }

    private void UpdateValueByCenterPosition(Vector2 centerPosition)
    {
        // For example, a pointer at (300, 400) is 500 away and is clamped to (150, 200), which
        // gives a value of (0.6, 0.8).
        centerPosition = Vector2.ClampMagnitude(centerPosition, this._maxDistance);

        this._stick.rectTransform.anchoredPosition = centerPosition;

        this._value = centerPosition / this._maxDistance;
        // Offsets shorter than the threshold fraction count as zero: with 250 and 0.25, a pointer
        // at (50, 0) gives 0.2 and is dropped, while (100, 0) gives 0.4 and is kept.
        this._value = this._value.sqrMagnitude >= Mathf.Pow(this._threshold, 2) ? this._value : Vector2.zero;
        // Normalizing keeps only the direction, so (0.4, 0) becomes (1, 0); a zero value stays
        // zero.
        this._value = this._isNormalizeValue ? this._value.normalized : this._value;
    }

}
