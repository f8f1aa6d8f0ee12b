using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIGrenadeButtonView : thelab.mvc.View<MainGameApplication>
{

	[SerializeField]
	private Image _glowImage;
	[SerializeField]
	private TextMeshProUGUI _countText;

	[SerializeField]
	private Transform _disabledCover;

	private void Reset()
	{
		_glowImage = transform.Find("Edge_Glow").GetComponent<Image>();
		_countText = transform.Find("CountText").GetComponent<TextMeshProUGUI>();
		_disabledCover = transform.Find("DisabledCover");
	}

	private void Start()
	{
		this._glowImage.color = OMTUtility.UISceneColor;
		this._countText.GetComponent<TextMeshProUGUI>().outlineColor = OMTUtility.UISceneColor;
		this.UpdateUI();
	}

    public void UpdateUI()
    {
        // 최대 수량은 (1 + [유저가 가지고 있는 Stage Passive Skill에
        // 존재하는 StatType.GrenadeCount에 해당하는 Stat값의 합 (옵션 있음)][1-base])
        int maxGrenadeCount = 1 + Mathf.RoundToInt(app.model.GameData.GetStatValue(User.StatType.GrenadeCount));
        // 현재 stage에서 보유한 Grenade 수량
        int curGrenadeCount = app.model.GrenadeCount;
        // Count is formatted as current against max, e.g. a GrenadeCount stat of 2.4 rounds to 2,
        // giving a max of 3.
        this._countText.text = OMTUtility.GetGameStringFormat(100010025, curGrenadeCount, maxGrenadeCount);

        // Each branch flips the cover only when its active state differs from the wanted one; it
        // stays on while a grenade is processing.
        if (app.model.OnGrenadeProcessing && !this._disabledCover.gameObject.activeSelf)
        {
            this._disabledCover.gameObject.SetActive(true);
        }
        else if ( curGrenadeCount <= 0 && !this._disabledCover.gameObject.activeSelf )
        {
            this._disabledCover.gameObject.SetActive(true);
        }
        else if ( curGrenadeCount > 0 && !app.model.OnGrenadeProcessing && this._disabledCover.gameObject.activeSelf )
        {
            this._disabledCover.gameObject.SetActive(false);
        }
    }

}
