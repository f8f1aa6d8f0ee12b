/*
 * Fills a boss warning with the monster's image and name, and reveals them when
 * ShowBossNameAndImage is called; Initialize must run first so the sprite is set.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LorsaRio.AssetBundles;

public class UIBossWarningView : thelab.mvc.View
{
	[SerializeField]
	private Image _bossImage;
	[SerializeField]
	private Transform _bossNameTransform;
	[SerializeField]
	private TextMeshProUGUI _bossNameText;

	private DOTweenAnimation _animation;

	private void Awake() 
	{
		_animation = GetComponent<DOTweenAnimation>();
	}
	public void Initialize(Monster data)
	{
		// The asset name pads prefabId to ten digits, so 42 gives BossWarning_0000000042.
		Sprite sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("scenarioimage", "BossWarning_" + data.prefabId.ToString("D10"));
		_bossImage.sprite = sprite;
		_bossNameText.text = OMTUtility.GetGameString(data.nameId);
	}

	public void ShowBossNameAndImage()
	{
		if (_bossImage.sprite == null)
		{
			// With no sprite loaded, the warning animation jumps to its end instead of showing an
			// empty image.
			_animation.DOComplete();
		}
		else
		{
			_bossImage.gameObject.SetActive(true);
			_bossNameTransform.gameObject.SetActive(true);
		}
	}
}
