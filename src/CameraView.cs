using UnityEngine;
using DG.Tweening;
using thelab.mvc;

public class CameraView : View
{
	public Transform targetTransform;
	public Vector3 offset;
	public bool targetTracking = true;

	public Camera Camera { get; private set; }

	void Awake()
	{
		Camera = GetComponent<Camera>();
	}

	void LateUpdate()
	{
		if (targetTracking)
		{
			// Position only follows the target; rotation is left alone. targetTransform must be
			// set while tracking is on.
			transform.position = targetTransform.position + offset;
		}
	}

	public Tweener StartTweenFieldOfView(float targetFOV, float duration)
	{
		// Kills any running tween on the camera where it stands, so a new field-of-view tween does
		// not fight an earlier one nor jump back to its start.
		Camera.DOKill();
		return Camera.DOFieldOfView(targetFOV, duration).SetEase(Ease.OutQuad);
	}
}
