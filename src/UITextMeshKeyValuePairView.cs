/*
 * Shows a localized key label beside a value text and can flash either or both. The two texts come
 * from the inspector or are looked up by child name when first needed. The key starts as the game
 * string for defaultKeyStringId, and ResetUpdateKey restores it. Values are set by UpdateValue, or
 * by an outside UpdateCallback that UpdateByCallback invokes. The pop tweens enlarge and whiten
 * the text, then ease back to the value text's scale and color as recorded in Awake.
 */
using UnityEngine;
using thelab.mvc;

using TMPro;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class UITextMeshKeyValuePairView : View
{
    public Action UpdateCallback;
    public ulong defaultKeyStringId;

    [SerializeField]
    private TextMeshProUGUI _keyText;

    [SerializeField]
    private TextMeshProUGUI _valueText;

    private Vector3 _originalScaleValueText;
    private Color _originalColorValueText;

    /// <summary>
    /// Multiplies the recorded scale at the start of a pop; for example, 1.2 on a scale of 1 starts
    /// the text at 1.2.
    /// </summary>
    public float PopTweenTextScaleFactor = 1.2f;

    void Awake()
    {
        LoadComponents();
        // Captured once the value text is known, whether looked up here or assigned in the inspector.
        _originalScaleValueText = _valueText.transform.localScale;
        _originalColorValueText = _valueText.color;
        UpdateKey(OMTUtility.GetGameString(defaultKeyStringId));
    }

    void LoadComponents()
    {
        if (_keyText == null)
        {
            _keyText = transform.Find("TextKey").GetComponent<TextMeshProUGUI>();
        }

        if (_valueText == null)
        {
            _valueText = transform.Find("TextValue").GetComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// 키를 업데이트합니다.
    /// </summary>
    public void UpdateKey(string key)
    {
        LoadComponents();
        _keyText.text = key;
    }

    /// <summary>
    /// 값을 업데이트합니다.
    /// </summary>
    public void UpdateValue(string value)
    {
        LoadComponents();
        _valueText.text = value;
    }

    public void UpdateByCallback()
    {
        if (UpdateCallback != null)
            UpdateCallback();
    }

    public void PopTweenValueText()
    {
        // The enlarged scale is set before DOKill; since DOKill is called without completion, it
        // stops an earlier pop without snapping the scale back, and the new tween starts from the
        // enlarged size.
        _valueText.transform.localScale = _originalScaleValueText * PopTweenTextScaleFactor;
        _valueText.transform.DOKill();
        _valueText.transform.DOScale(_originalScaleValueText, 0.5f).SetEase(Ease.OutExpo).SetAutoKill(true);
        _valueText.color = Color.white;
        _valueText.DOKill();
        _valueText.DOColor(_originalColorValueText, 0.5f).SetEase(Ease.OutExpo).SetAutoKill(true);
    }

    public void PopTweenBothText()
    {
        _keyText.transform.DOKill(true);
        _keyText.DOKill(true);
        // The key text is reset to the value text's recorded scale and color, so both texts finish
        // matching the value text. DOKill(true) completes any running tweens before the new ones
        // start.
        _keyText.transform.localScale = _originalScaleValueText * PopTweenTextScaleFactor;
        _keyText.transform.DOScale(_originalScaleValueText, 0.5f).SetEase(Ease.OutExpo);
        _keyText.color = Color.white;
        _keyText.DOColor(_originalColorValueText, 0.5f).SetEase(Ease.OutExpo);
        _valueText.transform.DOKill(true);
        _valueText.DOKill(true);
        _valueText.transform.DORewind(true);
        _valueText.transform.localScale = _originalScaleValueText * PopTweenTextScaleFactor;
        _valueText.transform.DOScale(_originalScaleValueText, 0.5f).SetEase(Ease.OutExpo).SetAutoKill(true);
        _valueText.color = Color.white;
        _valueText.DOColor(_originalColorValueText, 0.5f).SetEase(Ease.OutExpo).SetAutoKill(true);
    }

    public void ResetUpdateKey()
    {
        LoadComponents();
        UpdateKey(OMTUtility.GetGameString(defaultKeyStringId));
    }
}
