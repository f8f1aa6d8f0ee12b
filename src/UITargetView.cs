/*
 * Keeps a UI rectangle framed around a world object. Initialize stores the canvas, the owner and
 * two corner offsets. Each frame both corners are projected through the main camera into canvas
 * coordinates, which set the rect's position and size. The inner image takes the scene UI color
 * but keeps its own alpha, and PlayClickTween briefly enlarges the rect.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UITargetView : thelab.mvc.View 
{
	public Transform ownerTransform;

    private RectTransform _rectTransform;
    private Image _targetImage;

    private RectTransform _canvasRect;
    private Vector3 _leftBottomOffset;
    private Vector3 _rightTopOffset;

	public Vector3 ownerCenterPosition{
		get{
			// The world-space midpoint of the two offset corners.
			return Vector3.Lerp (_leftBottomOffset + ownerTransform.position, _rightTopOffset + ownerTransform.position, 0.5f);
		}
	}

	void Start()
	{
        Transform imageTransform = transform.Find("Image");
        if (imageTransform)
        {
            _targetImage = transform.Find("Image").GetComponent<Image>();
        }

        if (_targetImage)
        {
            Color color = OMTUtility.UISceneColor;
            color.a = _targetImage.color.a;
            _targetImage.color = color;
        }
        _rectTransform = transform as RectTransform;
	}

	void Update()
	{
		UpdatePosition ();
	}

    public void Initialize(RectTransform canvasRect, Transform ownerTransform, Vector3 leftBottomOffset, Vector3 rightTopOffset)
    {
        // Start is called directly so that _rectTransform and the image are ready before the first
        // UpdatePosition; Unity still calls Start on its own later, which repeats the same setup.
        Start();

		_canvasRect = canvasRect;
		this.ownerTransform = ownerTransform;
		_leftBottomOffset = leftBottomOffset;
		_rightTopOffset = rightTopOffset;

		UpdatePosition ();
	}

	public void UpdatePosition()
	{
		Vector2 leftBottom = WorldToUIPosition (ownerTransform.position + _leftBottomOffset);
		Vector2 rightTop = WorldToUIPosition (ownerTransform.position + _rightTopOffset);
		Vector2 sizeDelta = rightTop - leftBottom; 

		_rectTransform.anchoredPosition = leftBottom;
		_rectTransform.sizeDelta = sizeDelta;
        Vector3 localPosition = _rectTransform.localPosition;
        // Flattening z keeps the rect on the canvas plane after anchoredPosition has been set.
        localPosition.z = 0.0f;
        _rectTransform.localPosition = localPosition;
	}

    public void PlayClickTween()
    {
        _rectTransform.transform.localScale = Vector3.one * 1.2f;
        _rectTransform.transform.DOScale(1, 0.5f);
        _rectTransform.transform.DORestart(true);
    }

	Vector2 WorldToUIPosition(Vector3 worldPosition)
	{
        Vector3 viewportPoint = Camera.main.WorldToViewportPoint(worldPosition);
        viewportPoint.z = 0.0f;

        // Scales the 0..1 viewport point to canvas size, makes the canvas centre the origin, then
        // adds half of the rect's current size. For example, with a canvas 1000 wide, viewport x
        // 0.25 and a rect 100 wide, the result is 250 - 500 + 50 = -200. The size used is the one
        // from the previous update.
        return new Vector2(viewportPoint.x * _canvasRect.sizeDelta.x - (_canvasRect.sizeDelta.x * 0.5f) + _rectTransform.sizeDelta.x * 0.5f,
            viewportPoint.y * _canvasRect.sizeDelta.y - (_canvasRect.sizeDelta.y * 0.5f) + _rectTransform.sizeDelta.y * 0.5f);
	}
}
