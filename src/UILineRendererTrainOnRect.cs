/*
 * Animates a short line segment that runs around the edges of its RectTransform and is drawn
 * through a UILineRenderer. Value marks a place on the outline, and each whole unit of it is one
 * edge of the unit square in Points. Update advances Value by speed and frame time, and
 * UpdateTrainPoints maps it into rect space and builds a four-point line that bends when it
 * crosses a corner. Disabling the component clears the renderer's points.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

[RequireComponent(typeof(UILineRenderer))]
public class UILineRendererTrainOnRect : MonoBehaviour
{
	public bool counterClockWise;

	public bool ignoreTimeScale = true;

	public float _trainLength;

	public float trainLengthRate = 0.3f;

	public float speed = 10f;

	[SerializeField]
	[Range(0f, 3.999f)]
	private float _value;

	private Vector2[] _train = new Vector2[4];

	private Vector2[] _aPoints;

	private int _currentPointIdx;

	private int _nextPointIdx;

	private static Vector2[] Points = new Vector2[4]
	{
		new Vector2(0f, 0f),
		new Vector2(0f, 1f),
		new Vector2(1f, 1f),
		new Vector2(1f, 0f)
	};

	private UILineRenderer _lineRenderer;

	private RectTransform _rectTransform;

	public float Value
	{
		get
		{
			return _value;
		}
		set
		{
			// Wraps the value into [0, 3.999), so the floored index is always 0 to 3; e.g. setting
			// 4.5 gives about 0.501.
			_value = Mathf.Repeat(value, 3.999f);
		}
	}

	private Vector2 CurrentPoint
	{
		get
		{
			return Points[_currentPointIdx];
		}
	}

	private Vector2 CurrentAPoint
	{
		get
		{
			return _aPoints[_currentPointIdx];
		}
	}

	private Vector2 NextPoint
	{
		get
		{
			return Points[_nextPointIdx];
		}
	}

	private Vector2 NextAPoint
	{
		get
		{
			return _aPoints[_nextPointIdx];
		}
	}

	private Vector2 CurrentDirection
	{
		get
		{
			return (NextPoint - CurrentPoint).normalized;
		}
	}

	private Vector2 NextDirection
	{
		get
		{
			int afterNextPointIdx = (int)Mathf.Repeat(_nextPointIdx + 1, Points.Length);
			return (Points[afterNextPointIdx] - NextPoint).normalized;
		}
	}

	private Vector2 TrainVector
	{
		get
		{
			return CurrentDirection * _trainLength;
		}
	}

	private void LoadComponents()
	{
		if (!_lineRenderer)
		{
			_lineRenderer = GetComponent<UILineRenderer>();
		}
		if (!_rectTransform)
		{
			_rectTransform = GetComponent<RectTransform>();
		}
		if (_aPoints == null || _aPoints.Length != Points.Length)
		{
			_aPoints = new Vector2[Points.Length];
		}
	}

	private void UpdateTrainLength()
	{
		// The length is trainLengthRate times the rect's diagonal, clamped between 5 and the
		// shorter side; e.g. a 200 by 100 rect gives 0.3 × 223.6 ≈ 67.1, under the cap of 100.
		_trainLength = Mathf.Min(_rectTransform.rect.width, _rectTransform.rect.height);
		if (_trainLength < 0f)
		{
			_trainLength = 100f;
		}
		else
		{
			_trainLength = Mathf.Clamp(trainLengthRate * _rectTransform.rect.size.magnitude, 5f, _trainLength);
		}
	}

	private void Awake()
	{
		LoadComponents();
	}

	private void Start()
	{
		UpdateTrainLength();
	}

	private void Update()
	{
		UpdateValueAnimation();
	}

	private void OnValidate()
	{
		LoadComponents();
		UpdateTrainPoints();
	}

	private void OnDisable()
	{
		LoadComponents();
		_lineRenderer.Points = null;
		_lineRenderer.SetAllDirty();
	}

	private void UpdateValueAnimation()
	{
		// One unit of Value is one edge, so speed counts edges per second; counterClockWise makes
		// the segment run backwards.
		Value += ((!counterClockWise) ? 1 : (-1)) * speed * ((!ignoreTimeScale) ? Time.deltaTime : Time.unscaledDeltaTime);
		UpdateTrainPoints();
	}

	private void UpdateTrainPoints()
	{
		for (int i = 0; i < _aPoints.Length; i++)
		{
			_aPoints[i].x = Points[i].x * _rectTransform.rect.width;
			_aPoints[i].y = Points[i].y * _rectTransform.rect.height;
		}
		UpdatePointIndex();
		_train[0] = GetStartPoint();
		// When the segment is longer than what remains of the current edge, the rest goes onto the
		// next edge, and points 1 and 2 sit one unit before and one unit after the corner.
		// Otherwise points 1 and 2 repeat the start, so the renderer still gets four points.
		float leftoverLength = _trainLength - Vector2.Distance(NextAPoint, _train[0]);
		if (leftoverLength > 0f)
		{
			_train[1] = NextAPoint - CurrentDirection.normalized;
			_train[2] = NextAPoint + NextDirection.normalized;
			_train[3] = NextAPoint + NextDirection * leftoverLength;
		}
		else
		{
			_train[1] = _train[0];
			_train[2] = _train[0];
			_train[3] = _train[0] + TrainVector;
		}
		_lineRenderer.Points = _train;
		_lineRenderer.SetAllDirty();
	}

	private void UpdatePointIndex()
	{
		_currentPointIdx = Mathf.FloorToInt(Value);
		_nextPointIdx = (int)Mathf.Repeat(_currentPointIdx + 1, Points.Length);
	}

	private Vector2 GetStartPoint()
	{
		// The fractional part of Value places the start on the current edge; e.g. Value 1.25 lies
		// a quarter of the way from (0, height) to (width, height).
		float t = Value - _currentPointIdx;
		return Vector2.Lerp(CurrentAPoint, NextAPoint, t);
	}
}
