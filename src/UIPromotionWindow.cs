/*
 * Shows a single promotion popup with an optional title, image, main text and sub text, and one
 * button; helpers build tier and chapter promotions on top of it. Awake caches the children and
 * hides them. Show first runs CloseWindow to clear earlier text and button listeners, then fills
 * only the parts it was given. The button runs the caller's action and then closes the window,
 * which removes all listeners so the next Show starts clean.
 */
using System;
using LorsaRio.AssetBundles;
using thelab.mvc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIPromotionWindow : View
{
	private static UIPromotionWindow _instance;

	private Transform _dimTransform;

	private Transform _windowTransform;

	private Text _titleText;

	private Text _contentMainText;

	private Text _contentSubText;

	private Image _contentImage;

	private const int MaxButtonCount = 3;

	private Button _button;

	private Text _buttonLabel;

	private string _notification;

	public static void CreatePromotionWindow()
	{
		if (_instance == null)
		{
			GameObject windowObject = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/Common/PromotionWindow");
			windowObject = UnityEngine.Object.Instantiate(windowObject);
			_instance = windowObject.GetComponent<UIPromotionWindow>();
		}
		_instance.transform.localPosition = Vector3.zero;
		_instance.transform.localScale = Vector3.one;
	}

	public static void Show(string title, Sprite contentSprite, string contentMainText, string contentSubText, string buttonLabel, UnityAction buttonAction)
	{
		CreatePromotionWindow();
		// Clearing before filling matters: without it, listeners from an earlier Show would stay
		// on the button and fire again.
		_instance.CloseWindow();
		_instance._windowTransform.gameObject.SetActive(true);
		_instance._dimTransform.gameObject.SetActive(true);
		if (!string.IsNullOrEmpty(title))
		{
			_instance._titleText.gameObject.SetActive(true);
			_instance._titleText.text = title;
		}
		else
		{
			_instance._titleText.gameObject.SetActive(false);
		}
		// Each optional part is shown only when its argument is non-empty, and its content is set
		// only while that part is active.
		_instance._contentMainText.gameObject.SetActive(!string.IsNullOrEmpty(contentMainText));
		if (_instance._contentMainText.gameObject.activeSelf)
		{
			_instance._contentMainText.text = contentMainText;
		}
		_instance._contentSubText.gameObject.SetActive(!string.IsNullOrEmpty(contentSubText));
		if (_instance._contentSubText.gameObject.activeSelf)
		{
			_instance._contentSubText.text = contentSubText;
		}
		_instance._contentImage.gameObject.SetActive(contentSprite != null);
		if (_instance._contentImage.gameObject.activeSelf)
		{
			_instance._contentImage.sprite = contentSprite;
		}
		_instance._buttonLabel.text = buttonLabel;
		if (buttonAction != null)
		{
			_instance._button.onClick.AddListener(buttonAction);
		}
		// Listeners run in the order they were added, so buttonAction runs before the window
		// closes.
		_instance._button.onClick.AddListener(_instance.CloseWindow);
	}

	public static void ShowTierPromotion(int newTier, UnityAction closeAction)
	{
		// The tier number picks both the icon path and the name id from GameData.TierNameIds, so
		// newTier must be a valid index there.
		Sprite contentSprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/Tier/icon_tier" + newTier);
		Show(OMTUtility.GetGameString(100010161u), contentSprite, null, OMTUtility.GetGameString(GameData.TierNameIds[newTier]), OMTUtility.GetGameString(100010008u), closeAction);
	}

	public static void ShowChapterPromotion(int newChapter, UnityAction closeAction)
	{
		ClassNameInfo classNameInfo = GameData.Instance.GetClassNameInfo(newChapter);
		// No image is shown here; the main text is built from a game string and the chapter
		// number, and the sub text is the chapter's class name.
		Show(OMTUtility.GetGameString(100010161u), null, OMTUtility.GetGameStringFormat(100010060u, newChapter), classNameInfo.name, OMTUtility.GetGameString(100010008u), closeAction);
	}

	public static void Close()
	{
		// Unlike Show, this does nothing when no window exists yet.
		if (_instance != null)
		{
			_instance.CloseWindow();
		}
	}

	private void Awake()
	{
		_dimTransform = transform.Find("Dim");
		_windowTransform = transform.Find("Window");
		_titleText = transform.Find("Window/TitleText").GetComponent<Text>();
		_contentMainText = transform.Find("Window/ContentGroup/Text").GetComponent<Text>();
		_contentSubText = transform.Find("Window/ContentGroup/SubText").GetComponent<Text>();
		_contentImage = transform.Find("Window/ContentGroup/Image").GetComponent<Image>();
		Transform buttonTransform = transform.Find("Window/Button");
		_button = buttonTransform.GetComponent<Button>();
		_button.colors = OMTUtility.UISceneColorBlock;
		_buttonLabel = buttonTransform.Find("Text").GetComponent<Text>();
		_dimTransform.gameObject.SetActive(false);
		_windowTransform.gameObject.SetActive(false);
	}

	private void CloseWindow()
	{
		// The texts are emptied but the image sprite is left in place; the image stays hidden
		// until a later Show passes a sprite.
		_notification = string.Empty;
		_titleText.text = string.Empty;
		_contentMainText.text = string.Empty;
		_contentSubText.text = string.Empty;
		_button.onClick.RemoveAllListeners();
		_windowTransform.gameObject.SetActive(false);
		_dimTransform.gameObject.SetActive(false);
	}
}
