/*
 * Points a tutorial arrow up, down, left or right and bobs it endlessly with DOTween. Call
 * OnInitialized first to store the direction and both rects, then call SetTween to rotate and
 * place the arrow and start the loop.
 */
using UnityEngine;
using DG.Tweening;
using static TutorialView;

public class UITutorialArrow : MonoBehaviour 
{
	public TutorialEvent.Direction dic;

	public RectTransform parentRect;
	public RectTransform rect;

	void Start () 
	{
	}
	
	void Update () 
	{
	}


	public void OnInitialized(TutorialEvent.Direction dic, RectTransform parentRect)
	{
		this.dic = dic;
		this.parentRect = parentRect;
		this.rect = gameObject.GetComponent<RectTransform> ();

	}

	public void SetTween()
	{

		Tweener tweener;
		switch(dic)
		{
		case TutorialEvent.Direction.Up:
			
			transform.localEulerAngles = new Vector3 (0, 0, 90);
			// With a parent height of 100, the arrow drops 80 units, sits below the target rotated
			// to point up, and bobs one arrow-height further down and back.
			transform.localPosition += new Vector3 (0, parentRect.rect.height * 0.8f * -1);
			tweener = transform.DOLocalMoveY(transform.localPosition.y - this.rect.rect.height, 2);
			break;
		case TutorialEvent.Direction.Down:
			transform.localEulerAngles = new Vector3 (0, 0, -90);
			transform.localPosition += new Vector3 (0, parentRect.rect.height * 0.8f);
			tweener = transform.DOLocalMoveY(transform.localPosition.y + this.rect.rect.height, 2);
			break;
		case TutorialEvent.Direction.Left:
			transform.localEulerAngles = new Vector3 (0, 0, 180);
			transform.localPosition += new Vector3 (parentRect.rect.width * 0.8f, 0);
			tweener = transform.DOLocalMoveX(transform.localPosition.x - this.rect.rect.width, 2);
			break;
		case TutorialEvent.Direction.Right:
			transform.localEulerAngles = Vector3.zero;
			transform.localPosition += new Vector3 (parentRect.rect.width * 0.8f * -1, 0);
			tweener = transform.DOLocalMoveX(transform.localPosition.x + this.rect.rect.width, 2);
			break;
		default:
			// For any other direction value, the arrow only moves in world space toward x = -10.
			tweener = transform.DOMoveX(-10, 2);
			break;
		}

		// SetUpdate(true) runs the tween on unscaled time, so it keeps moving while Time.timeScale
		// is 0, and the yoyo repeats forever.
		tweener.SetUpdate (true)
			.SetEase(Ease.InSine)
			.SetLoops(-1, LoopType.Yoyo);
	}
}
