/*
 * Shows a key label and a value label, looked up by child name when not set in the inspector, and
 * can play a short pop animation on the value. The update methods load the components themselves,
 * so they work even before Awake has run. An owner can set an action on UpdateCallback and fire it
 * through UpdateByCallback.
 */
using System;
using DG.Tweening;
using thelab.mvc;
using TMPro;
using UnityEngine;

public class UIKeyValuePairView : View
{
	public Action UpdateCallback;

	[SerializeField]
	private TextMeshProUGUI _keyText;

	[SerializeField]
	private TextMeshProUGUI _valueText;

	private Vector3 _originalScaleValueText;

	private Color _originalColorValueText;

	public float PopTweenTextScaleFactor = 1.2f;

	private void Awake()
	{
		LoadComponents();
	}

	/// <summary>
	/// Each lookup runs only while its field is null, so repeated calls from the update methods
	/// cost only null checks.
	/// </summary>
	private void LoadComponents()
	{
		if (_keyText == null)
		{
			_keyText = transform.Find("TextKey").GetComponent<TextMeshProUGUI>();
		}
		if (_valueText == null)
		{
			_valueText = transform.Find("TextValue").GetComponent<TextMeshProUGUI>();
		}
		// The rest values are captured once, whether the value text was found by name or assigned
		// in the inspector.
		if (_originalScaleValueText == Vector3.zero)
		{
			_originalScaleValueText = _valueText.transform.localScale;
			_originalColorValueText = _valueText.color;
		}
	}

	public void UpdateKey(string key)
	{
		LoadComponents();
		_keyText.text = key;
	}

	public void UpdateValue(string value)
	{
		LoadComponents();
		_valueText.text = value;
	}

	public void UpdateByCallback()
	{
		if (UpdateCallback != null)
		{
			UpdateCallback();
		}
	}

	public void PopTweenValueText()
	{
		_valueText.transform.DORewind();
		// With the default factor the value text starts at 1.2 times its rest scale, e.g. (1,1,1)
		// becomes (1.2,1.2,1.2), then eases back over half a second.
		_valueText.transform.localScale = _originalScaleValueText * PopTweenTextScaleFactor;
		_valueText.transform.DOScale(_originalScaleValueText, 0.5f).SetEase(Ease.OutExpo);
		_valueText.color = Color.white;
		_valueText.DOColor(_originalColorValueText, 0.5f).SetEase(Ease.OutExpo);
	}
}
