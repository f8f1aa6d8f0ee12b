/*
 * Records the crosshair's world position at Awake so movement helpers can keep its starting depth.
 */
using UnityEngine;

public class UICrossHair : thelab.mvc.View
{

	private Vector3 _startingPosition;
	public Vector3 StartingPosition { get { return _startingPosition; } }

	private void Awake()
	{
		_startingPosition = gameObject.transform.position;
	}

}
