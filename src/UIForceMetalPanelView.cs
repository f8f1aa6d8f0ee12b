/*
 * Shows the force metal equipped for the current body, its item count and whether it is in use,
 * and lets the player toggle its use. Start tints the panel with the scene color, draws it, and
 * subscribes UpdatePanel to User.OnValuesChange; OnDestroy removes that subscription. UpdatePanel
 * reads the equipped metal from User and clears the in-use flag when none is equipped. It then
 * either blanks the panel or fills in its icon, count, tint and advantage text.
 * ToggleUseForceMetal flips the flag, redraws, and plays a sound when switching on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using LorsaRio.AssetBundles;

public class UIForceMetalPanelView : thelab.mvc.View
{
	[SerializeField]
	private Image _backgroundOnEnabledImage;
	[SerializeField]
	private Image _forceMetalImage;
	[SerializeField]
	private Image _glowImage;
	[SerializeField]
	private Transform _enabledEffectTransform;
	[SerializeField]
	private TextMeshProUGUI _countText;
	[SerializeField]
	private TextMeshProUGUI _advantageText;
	[SerializeField]
	private Animator _effectAnimator;
	
	private string _forceMetalName;
	private ForceMetal _forceMetal;
	private bool _isUseForceMetal;

	/// <summary>
	/// Runs when the component is added or reset in the editor, wiring the serialized references by
	/// child name.
	/// </summary>
	private void Reset()
	{
		_backgroundOnEnabledImage = transform.Find("BackgroundOnEnabled").GetComponent<Image>();
		_forceMetalImage = transform.Find("Image").GetComponent<Image>();
		_glowImage = transform.Find("Edge_Glow").GetComponent<Image>();
		_enabledEffectTransform = transform.Find("EnabledEffect");
		_countText = transform.Find("CountText").GetComponent<TextMeshProUGUI>();
		_advantageText = transform.Find("Advantage").GetComponent<TextMeshProUGUI>();
		_effectAnimator = transform.Find("EffectImage").GetComponent<Animator>();
	}

    private void Start()
    {
        _backgroundOnEnabledImage.color = OMTUtility.UISceneColor;
        _backgroundOnEnabledImage.gameObject.SetActive(false);
        transform.Find("Text").GetComponent<TextMeshProUGUI>().outlineColor = OMTUtility.UISceneColor;
        transform.Find("Edge_Glow").GetComponent<Image>().color = OMTUtility.UISceneColor;
        _countText.GetComponent<TextMeshProUGUI>().outlineColor = OMTUtility.UISceneColor;
        // Subtracting this color lowers only alpha, by 0.5, so the advantage outline is more
        // transparent than the others.
        _advantageText.GetComponent<TextMeshProUGUI>().outlineColor = OMTUtility.UISceneColor - new Color(0, 0, 0, 0.5f);

        UpdatePanel();
        User.Instance.OnValuesChange += UpdatePanel;
    }

	private void OnDestroy()
	{
        User.Instance.OnValuesChange -= UpdatePanel;
    }


    private void UpdatePanel()
	{
        // 갯수가 없으면 인벤토리에서 착용한 메탈 없앰.
        _forceMetal = User.Instance.EquippedForceMetalCurrentBodyId;
        if (_forceMetal == null)
        {
            // With nothing equipped, the in-use flag is forced off, so the panel never shows an
            // active state for a missing metal.
            User.Instance.IsUseForceMetal = false;
        }
        else
        {
            _forceMetalName = GameData.Instance.GetItem(_forceMetal.ItemId).Name;
        }

        User.Instance.UpdateForceMetalCurrentBodyId(0);
        // Read after the calls above, so the cached flag reflects any change they made.
        _isUseForceMetal = User.Instance.IsUseForceMetal;

        if (_forceMetal == null)
        {
            _forceMetalImage.sprite = null;
            _forceMetalImage.color = Color.clear;
            _countText.text = string.Empty;
            _enabledEffectTransform.gameObject.SetActive(false);
            _backgroundOnEnabledImage.gameObject.SetActive(false);
            _advantageText.gameObject.SetActive(false);
        }
        else
        {
            // The icon path is built from the item's IconId under UI/Icon.
            _forceMetalImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>($"UI/Icon/{GameData.Instance.GetItem(_forceMetal.ItemId).IconId}");
            // Shows the held quantity, for example x3 for three items.
            _countText.text = "x" + User.Instance.GetQuantityOfItem(_forceMetal.ItemId).ToString();
            // An equipped but unused metal is drawn at half brightness; one in use is drawn in
            // full color.
            _forceMetalImage.color = _isUseForceMetal ? Color.white : new Color(0.5f, .5f, .5f, 1);
            _enabledEffectTransform.gameObject.SetActive(_isUseForceMetal);
            _backgroundOnEnabledImage.gameObject.SetActive(_isUseForceMetal);
            _advantageText.gameObject.SetActive(_isUseForceMetal);

            if (_isUseForceMetal)
            {
                _backgroundOnEnabledImage.DORestart(true);
                // The localized pattern receives the item name as argument 0 and the metal's Value
                // as argument 1.
                _advantageText.text = string.Format(GameData.Instance.Strings[101000040], _forceMetalName, _forceMetal.Value);
            }
        }
    }

    public void PlayHitEffect()
    {
        _effectAnimator.SetTrigger("Play");
    }

    public void ToggleUseForceMetal()
    {
        // There is nothing to toggle without an equipped metal.
        if (_forceMetal == null) return;
        User.Instance.IsUseForceMetal = !User.Instance.IsUseForceMetal;
        UpdatePanel();

        // Sfx 재생
        if (User.Instance.IsUseForceMetal)
        {
            CRSoundManager.PlaySfx(CRSoundManager.GetSfxClipAsync("sounds/sfx/effect", "Forcemetal_On"));
        }
    }


}
