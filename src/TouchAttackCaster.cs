/*
 * Turns a pointer press into a ray from the camera and calls DamageForTouch with the hit point on
 * hit colliders that carry an ITouchAttackHandler. Without _castAll only the nearest hit is used;
 * with it, every collider along a sphere cast is.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchAttackCaster : MonoBehaviour, IPointerDownHandler
{
	[SerializeField] private Camera _camera;
	[SerializeField] private LayerMask _layerMask;
	[SerializeField] private bool _castAll;

	private void Awake()
	{
		// Camera.main replaces any camera assigned in the inspector.
		_camera = Camera.main;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		var ray = _camera.ScreenPointToRay(eventData.position);
		if (!_castAll)
		{
			RaycastHit hit;
			Physics.Raycast(ray, out hit, float.MaxValue, _layerMask);
			SELDELIAUtility.DebugDrawRaycast(ray, hit, 1, 1);
			if (hit.collider)
			{
				Debug.DrawRay(ray.origin, ray.direction, Color.red, 1);
				var handler = hit.collider.GetComponent<ITouchAttackHandler>();
				if (handler != null)
				{
					handler.DamageForTouch(hit.point);
				}
			}
		}
		else
		{
			// A radius-1 sphere widens the touch so that nearby colliders are also hit.
			var hits = Physics.SphereCastAll(ray, 1, float.MaxValue, _layerMask);
			if (hits != null)
			{
				Debug.DrawRay(ray.origin, ray.direction, Color.red, 1);
				foreach (var hit in hits)
				{
					SELDELIAUtility.DebugDrawRaycast(ray, hit, 1, 1);
					var handler = hit.collider.GetComponent<ITouchAttackHandler>();
					if (handler != null)
					{
						handler.DamageForTouch(hit.point);
					}
				}
			}
		}
	}
}
