/*
 * Fills the costume detail panel from GameData whenever UpdateInfo gets a nonzero id, and
 * remembers that id and whether it may be equipped, so that a click on the event button can tell
 * the controller through CostumeEventClick. Ownership comes from the costume's level, and the
 * equipped state comes from the user model's equipped id list. GetStatText is static so the equip
 * popup can build the same stat lines. UpdateInfo relies on the children that Awake looks up, so
 * it cannot run before Awake.
 */
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using LorsaRio.AssetBundles;

/// <summary>
/// Detail panel of the selected costume: name, level, stats at that level, image, level-up
/// button and an equip button shown only for owned costumes.
/// </summary>
public class UIMainLobbyCostumeInfoView : View<MainLobbyApplication>
{
    private ulong _selectId;
    private bool _canEquip;

    private TextMeshProUGUI _titleText;
    private TextMeshProUGUI _levelText;
    private TextMeshProUGUI _descriptionPanelText;
    private TextMeshProUGUI _eventButtonText;
    private Image _mainImage;
    private Transform _levelUpButton;
    private Transform _levelUpButtonAlert;
    private Transform _eventButton;

    private void Awake()
    {
        _titleText = transform.Find("TitleText").GetComponent<TextMeshProUGUI>();
        _levelText = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
        _mainImage = transform.Find("MainImage/Image").GetComponent<Image>();
        _descriptionPanelText = transform.Find("Description/Panel").GetComponent<TextMeshProUGUI>();
        _levelUpButton = transform.Find("LevelUpButton");
        _levelUpButtonAlert = transform.Find("LevelUpButton/AlertIcon");
        _eventButton = transform.Find("EventButton");
        _eventButtonText = transform.Find("EventButton/TextValue").GetComponent<TextMeshProUGUI>();
    }

    public void UpdateInfo(ulong id)
    {
        // An id of 0 leaves the panel and the stored selection unchanged, so a later event-button
        // click still acts on the previous costume.
        if (id == 0)
        {
            return;
        }

        _selectId = id;
        Costume costume = GameData.Instance.GetCostume(id);
        // Level 0 means not owned; the stats are shown as they are at level 1.
        int level = costume.Level;

        _titleText.text = costume.Name;
        _levelText.text = OMTUtility.GetGameStringFormat(100010042, level);
        _mainImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", costume.Id));
        _descriptionPanelText.text = GetStatText(costume, Mathf.Max(1, level));

        bool isOwned = level > 0;
        // Level-up is offered only for owned costumes below GameData.MaxCostumeLevel, while the
        // alert icon follows costume.CanLevelup alone.
        _levelUpButton.gameObject.SetActive(isOwned && level < GameData.MaxCostumeLevel);
        _levelUpButtonAlert.gameObject.SetActive(costume.CanLevelup);

        bool isEquipped = false;
        // Checks every equipped id, so the costume counts as equipped whichever entry of the list
        // holds it.
        foreach (var equippedId in app.model.User.EquippedCostumeIds)
        {
            isEquipped |= (equippedId == id);
        }

        _eventButton.gameObject.SetActive(isOwned);
        // Only an owned costume that is not equipped can be equipped. For an equipped one the
        // button stays visible with the equipped label, but OnClickEventButton sends nothing.
        _canEquip = isOwned && !isEquipped;
        _eventButtonText.text = isEquipped ? OMTUtility.GetGameString(StringKey.STRING_ID_100010019) : OMTUtility.GetGameString(105000104);
    }

    public void OnClickEventButton()
    {
        if (_canEquip)
        {
            Notify(MainLobbyEventKey.CostumeEventClick, _selectId);
        }
    }

    /// <summary>
    /// The costume's stat lines at a level (the equip popup shows them too).
    /// </summary>
    public static string GetStatText(Costume costume, int level)
    {
        // Each stat id the costume has adds one formatted string, in the order 702000001,
        // 702000002, 702000003. A costume with none of them gets an empty string.
        string statText = string.Empty;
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
        return statText;
    }
}
