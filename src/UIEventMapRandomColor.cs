/*
 * Pulses one Image or all child Images between clear and a random bright, half-transparent color.
 * Each fade in and out runs over a random cycle time, and a new color is picked each time the fade
 * reaches clear.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventMapRandomColor : MonoBehaviour
{
	public bool includeChildren = true;
	public float cycleTimeMin = 0.8f;
	public float cycleTimeMax = 2.0f;

	private Image[] _images;
	private Color _targetColor;
	private Color _currentColor;
	private float _t;
	private float _cycleTime;
	private float _direction = 1.0f;

	private void Awake()
	{
		if (includeChildren)
		{
			_images = GetComponentsInChildren<Image>();
		}
		else
		{
			_images = new Image[] { GetComponent<Image>() };
		}
		_cycleTime = Random.Range(cycleTimeMin, cycleTimeMax);
		ChangeColor();
		// A random starting phase keeps several instances out of step.
		_t = Random.Range(0.0f, 0.6f);
	}

	private void Update()
	{
		_t += (Time.deltaTime / _cycleTime) * _direction;
		if (_t > 1.0f)
		{
			_t = 1.0f;
			_direction = -1.0f;
		}
		else if (_t < 0.0f)
		{
			_t = 0.0f;
			_direction = 1.0f;
			ChangeColor();
		}
		// At _t 0 the images are fully clear; at 1 they show the target color at its 0.5 to 0.6
		// alpha.
		_currentColor = Color.Lerp(Color.clear, _targetColor, _t);
		foreach (var image in _images)
		{
			image.color = _currentColor;
		}
	}

	private void ChangeColor()
	{
		_targetColor = Random.ColorHSV(0.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 0.5f, 0.6f);
	}
}
