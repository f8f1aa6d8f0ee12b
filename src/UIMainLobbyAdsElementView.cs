/*
 * Fills one ad reward row in the main lobby. UpdateElement reads the reward at an index from the
 * game data and takes its name and icon from the item table, or from a fixed string and icon when
 * the reward id is 2. It then writes a label with the reward count and the views left, and dims
 * the row when the ad can't be played. ShowAds, the button handler, reports the index that
 * UpdateElement stored, so UpdateElement has to run first.
 */
using thelab.mvc;
using LorsaRio.AssetBundles;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIMainLobbyAdsElementView : View<MainLobbyApplication>
{
    #region Variables
    /// <summary>
    /// Gets the index stored by the last UpdateElement call; with no subscriber a click does
    /// nothing.
    /// </summary>
    public System.Action<int> OnClickShowAdsButton;

    private int _index;

    [SerializeField]
    private TextMeshProUGUI _nameText;
    [SerializeField]
    private Image _iconImage;
    [SerializeField]
    private Button _showAdsButton;
    [SerializeField]
    private TextMeshProUGUI _showAdsButtonText;
    #endregion

    #region Properties
    public string ElementName => _nameText.text;
    #endregion

    #region Initializer
    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, filling the serialized
    /// fields from children with these exact names.
    /// </summary>
    private void Reset()
    {
        _nameText = transform.Find("NameText").GetComponent<TextMeshProUGUI>();
        _iconImage = transform.Find("Icon").GetComponent<Image>();
        _showAdsButton = transform.Find("Button").GetComponent<Button>();
        _showAdsButtonText = _showAdsButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();
    }
    #endregion

    #region Update UI
    public void UpdateElement(int index, bool overridePlayable = true)
    {
        _index = index;
        bool isPlayable = app.model.User.IsAdsPlayable(index);

        var ad = app.model.GameData.AdsRewards[index];
        // A false overridePlayable forces the row off even when the user could still watch the ad.
        isPlayable &= overridePlayable;

        Item item = null;
        string name = string.Empty;

        // 젬 인지 판단 
        if(ad.rewardId == 2ul)
        {
            name = OMTUtility.GetGameString(100010075);
            _iconImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/" + 1605000001.ToString("D10"));
        }
        else
        {
            item = GameData.Instance.GetItem(ad.rewardId);
            name = item.Name;

            // D10 pads the icon id to ten digits, so an id of 42 loads UI/Icon/0000000042.
            _iconImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/" + item.IconId.ToString("D10"));
        }

        _nameText.text = OMTUtility.GetGameStringFormat(105020018, name, ad.rewardCount, app.model.User.GetAdsRemainCount(index));
        // Unplayable rows get a disabled button, white button text and a grey icon and name;
        // playable rows use the blue (0, 0.7, 1) for the name and button text.
        _showAdsButton.interactable = isPlayable;
        _showAdsButtonText.color = !isPlayable ? Color.white : new Color(0f, 0.7f, 1f);
        _iconImage.color = !isPlayable ? Color.gray : Color.white;
        _nameText.color = !isPlayable ? Color.gray : new Color(0f, 0.7f, 1f);
    }

    public void ShowAds()
    {
        OnClickShowAdsButton?.Invoke(_index);
    }
    #endregion
}
