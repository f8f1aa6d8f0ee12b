/*
 * Fills and runs the costume level-up confirmation popup. Awake caches its text, image and button
 * children by hierarchy path. UpdatePopUpWindow loads one costume by id into _costume and shows
 * its current-level and next-level values side by side. OnClickYes sends that costume with the
 * "lobby.costume.levelup" notification and hides the popup. While the popup is shown, its cancel
 * handler sits on the model's exit-function stack, so every enable has to be matched by a disable.
 */
using LorsaRio.AssetBundles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 의상 레벨업 팝업 VIEW
/// </summary>
public class UIMainLobbyCostumeLevelupPopView : thelab.mvc.View<MainLobbyApplication>
{
    TextMeshProUGUI _titleText;

    TextMeshProUGUI _beforeCostumeStatText;
    TextMeshProUGUI _beforeCostumeLevelText;

    TextMeshProUGUI _afterCostumeStatText;
    TextMeshProUGUI _afterCostumeAbilityText;
    TextMeshProUGUI _afterCostumeLevelText;

    TextMeshProUGUI _gemCostText;
    Image _beforeCostumeImage;
    Image _afterCostumeImage;

    Transform _gemButtonTransform;
    Transform _extraQuantityButtonTransform;
    Image _extraCostumeImage;

    /// <summary>
    /// Set by UpdatePopUpWindow and read by OnClickYes; until UpdatePopUpWindow has run it holds
    /// the field default of null.
    /// </summary>
    Costume _costume;

    private void Awake()
    {
        // Each path is relative to this object; if a child is renamed, Find returns null and the
        // chained GetComponent call throws here in Awake.
        _titleText = transform.Find("Window/TitleText").GetComponent<TextMeshProUGUI>();
        _gemCostText = transform.Find("Window/Button/Frame/GemText").GetComponent<TextMeshProUGUI>();

        _beforeCostumeLevelText = transform.Find("Window/Panel0/Image/Text").GetComponent<TextMeshProUGUI>();
        _beforeCostumeStatText = transform.Find("Window/Panel0/StatText").GetComponent<TextMeshProUGUI>();
        _beforeCostumeImage = transform.Find("Window/Panel0/Image").GetComponent<Image>();

        _afterCostumeLevelText = transform.Find("Window/Panel1/Image/Text").GetComponent<TextMeshProUGUI>();
        _afterCostumeStatText = transform.Find("Window/Panel1/StatText").GetComponent<TextMeshProUGUI>();
        _afterCostumeAbilityText = transform.Find("Window/Panel1/AbilityText").GetComponent<TextMeshProUGUI>();
        _afterCostumeImage = transform.Find("Window/Panel1/Image").GetComponent<Image>();

        _gemButtonTransform = transform.Find("Window/Button");
        _extraQuantityButtonTransform = transform.Find("Window/ButtonExtraCostume");
        // The extra-costume icon is looked up under the extra-quantity button, not directly under
        // Window.
        _extraCostumeImage = _extraQuantityButtonTransform.transform.Find("Image").GetComponent<Image>();
    }

    private void OnEnable()
    {
        // A push on enable and a pop on disable keep the stack balanced, but the pop removes
        // whatever entry is on top, so nothing else pushed afterwards may still be on the stack
        // when this popup hides.
        app.model.ExitFunctionStack.Push(OnClickCancel);
    }

    private void OnDisable()
    {
        app.model.ExitFunctionStack.Pop();
    }

    /// <summary>
    /// 업그레이드 버튼
    /// </summary>
    public void OnClickYes()
    {
        // Hiding runs OnDisable, which pops the exit handler pushed in OnEnable.
        Notify("lobby.costume.levelup", _costume);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 취소 버튼
    /// </summary>
    public void OnClickCancel()
    {
        // Reached both from the cancel button and through the exit-function stack; both paths hide
        // the popup, and hiding pops the stack entry through OnDisable.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 의상 정보 업데이트
    /// </summary>
    public void UpdatePopUpWindow(ulong id)
    {
        // The GameData definition supplies the price, name and current Level; the User record can
        // be null, and that case is checked below.
        _costume = GameData.Instance.GetCostume(id);

        UserCostume userCostume = User.Instance.GetUserCostume(id);

        // Spare copies switch which button is shown: extraQuantity 2 shows the extra-costume
        // button and leaves the gem text untouched, while a null record or 0 shows the gem button
        // with Price formatted without decimals, so a price of 1200 shows "1200".
        if (userCostume != null && userCostume.extraQuantity > 0)
        {
            _gemButtonTransform.gameObject.SetActive(false);
            _extraQuantityButtonTransform.gameObject.SetActive(true);
        }
        else
        {
            _gemButtonTransform.gameObject.SetActive(true);
            _extraQuantityButtonTransform.gameObject.SetActive(false);

            _gemCostText.text = _costume.Price.ToString("0");
        }

        _titleText.text = OMTUtility.GetGameStringFormat(105000136, _costume.Name);

        // Both panels and the extra button use the same icon, addressed by the costume id
        // zero-padded to ten digits, so id 12345 loads UI/Icon/0000012345.
        _afterCostumeImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}",_costume.Id));
        _beforeCostumeImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}",_costume.Id));

        // The before panel shows Level and the after panel shows Level+1 through the same game
        // string, so Level 3 shows 3 and 4.
        _beforeCostumeLevelText.text = OMTUtility.GetGameStringFormat(100010042, _costume.Level);
        _afterCostumeLevelText.text = OMTUtility.GetGameStringFormat(100010042, _costume.Level + 1);

        _extraCostumeImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", _costume.Id));

        // Both stat texts come from the level overload, so before and after list the same stats in
        // the same order, with values taken at Level and Level+1.
        _beforeCostumeStatText.text = GetDescriptionText(_costume, _costume.Level);
        _afterCostumeStatText.text = GetDescriptionText(_costume, _costume.Level+1);
    }
    
    /// <summary>
    /// 텍스트 설정
    /// </summary>
    string GetDescriptionText(Costume costume)
    {
        // Starts as null; += with a null string concatenates as if it were empty, so the first
        // match simply becomes the text.
        string statText = null;

        // Reads the stored Stats values directly rather than per level; the three keys are checked
        // in a fixed order and appended with no separator.
        if (costume.Stats.ContainsKey(702000001))
        {
            statText += OMTUtility.GetGameStringFormat(101011015, costume.Stats[702000001]);
        }
        if (costume.Stats.ContainsKey(702000002))
        {
            statText += OMTUtility.GetGameStringFormat(101011002, costume.Stats[702000002]);
        }
        if (costume.Stats.ContainsKey(702000003))
        {
            statText += OMTUtility.GetGameStringFormat(101011004, costume.Stats[702000003]);
        }

        return statText;
    }
    
    /// <summary>
    /// 해당 레벨 스텟 문자열 가져오기
    /// </summary>
    string GetDescriptionText(Costume costume, int level)
    {
        string statText = null;

        // Only the stat keys present in costume.Stats contribute; each value comes from
        // GetStatValueToLevel for the given level, not from the stored Stats value.
        if (costume.Stats.ContainsKey(702000001))
        {
            statText += OMTUtility.GetGameStringFormat(101011015, costume.GetStatValueToLevel(702000001, level));
        }
        if (costume.Stats.ContainsKey(702000002))
        {
            statText += OMTUtility.GetGameStringFormat(101011002, costume.GetStatValueToLevel(702000002, level));
        }
        if (costume.Stats.ContainsKey(702000003))
        {
            statText += OMTUtility.GetGameStringFormat(101011004, costume.GetStatValueToLevel(702000003, level));
        }

        // If none of the three keys is present, the result stays null.
        return statText;
    }

}
