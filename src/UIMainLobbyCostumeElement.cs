using thelab.mvc;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// One cell of the costume album. It shows the icon, name, level, equip label, selection and the
/// locked dim, and reports clicks by its id.
/// </summary>
public class UIMainLobbyCostumeElement : View
{
    public enum ElementType
    {
        Costume,
    };

    private Image _iconUI;
    private Image _elementFlashUI;
    private Image _dim;

    private TextMeshProUGUI _lvUI;
    private TextMeshProUGUI _equipUI;
    private TextMeshProUGUI _costumeNameUI;

    private Transform _select;

    public ulong ElementId { get; private set; }

    private void Awake()
    {
        _iconUI = transform.Find("ImageIcon/CostumeImage").GetComponent<Image>();
        _costumeNameUI = transform.Find("CostumeNameText").GetComponent<TextMeshProUGUI>();
        _equipUI = transform.Find("EquipText").GetComponent<TextMeshProUGUI>();
        _lvUI = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
        _select = transform.Find("Select_bg");
        _elementFlashUI = transform.Find("ElementFlash").GetComponent<Image>();
        _dim = transform.Find("Dim").GetComponent<Image>();
        _select.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every field is overwritten on each call; a costume not owned yet is dimmed.
    /// </summary>
    public void UpdateElement(ElementType type, ulong id, bool isSelected, bool isEquipped, string name, bool isUnlocked, string levelText, Sprite icon)
    {
        ElementId = id;
        _costumeNameUI.text = name;
        _lvUI.text = levelText;
        _iconUI.sprite = icon;
        if (_iconUI.sprite != null)
        {
            _iconUI.preserveAspect = true;
        }
        _equipUI.text = isEquipped ? OMTUtility.GetGameString(StringKey.STRING_ID_100010019) : string.Empty;
        _select.gameObject.SetActive(isSelected);
        _dim.gameObject.SetActive(!isUnlocked);
    }

    public void NotifyElementClicked()
    {
        OMTUtility.StartFlashUITween(_elementFlashUI, 0.3f);
        Notify(MainLobbyEventKey.CostumeElementClick, ElementId);
    }
}
