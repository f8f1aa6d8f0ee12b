/*
 * One cell of the pet grid. Awake finds the child widgets and caches the gem sprite of the require
 * icon. UpdateElement fills a cell from values the caller has already computed: id, name, level
 * text, icon, cost, selection, equip and dim flags, and whether the cost is in pet coins. The cell
 * holds no pet data of its own beyond ElementId. A click flashes the cell and raises
 * PetElementClick with that id.
 */
using thelab.mvc;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using LorsaRio.AssetBundles;


public class UIMainLobbyPetElement : View
{
	public enum ElementType
	{
		Pet,
	};

	private Image _iconUI;
	private Image _elementCoverUI;
	private Image _elementFlashUI;

	private Image _dim;
	private Image _requireIconUI;

	private TextMeshProUGUI _requireUI;
	private TextMeshProUGUI _lvUI;
	private TextMeshProUGUI _equipUI;
	private TextMeshProUGUI _petNameUI;

	private Transform _select;

	[SerializeField]
	private ElementType _elementType;

	public ulong ElementId { get; set; }
    Sprite _gemIconSprite;

	private void Awake()
	{
		_iconUI = transform.Find("ImageIcon/PetImage").GetComponent<Image>();
		_requireUI = transform.Find("RequireUI/TextValue").GetComponent<TextMeshProUGUI>();

		_requireIconUI = transform.Find("RequireUI/GemImage").GetComponent<Image>();
        // Holds the cell's original gem icon so UpdateElement can restore it when a cell is reused
        // for a gem-priced pet.
        _gemIconSprite = _requireIconUI.sprite;
		_petNameUI = transform.Find("PetNameText").GetComponent<TextMeshProUGUI>();
        _equipUI = transform.Find("EquipText").GetComponent<TextMeshProUGUI>();
		_lvUI = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
		_select = transform.Find("Select_bg");
		_elementCoverUI = transform.Find("ElementCover").GetComponent<Image>();
		_elementFlashUI = transform.Find("ElementFlash").GetComponent<Image>();
		_dim = transform.Find("Dim").GetComponent<Image>();
		_select.gameObject.SetActive(false);
	}

	public void UpdateElement(ElementType elementType, ulong id, bool isSelect, bool isEquip, string petName, string level, Sprite icon, double requireValue, bool isDim, bool needPetCoin)
	{
		_elementType = elementType;
		ElementId = id;
		// requireValue is rounded to a whole number, so 1499.6 shows as 1500.
		_requireUI.text = requireValue.ToString("0");
		_petNameUI.text = petName;
		_lvUI.text = level;
		_iconUI.sprite = icon;
		// preserveAspect is set only when a sprite is given and is never cleared, so a later null
		// icon leaves it on.
		if (_iconUI.sprite != null)
		{
			_iconUI.preserveAspect = true;
		}
        _equipUI.text = isEquip ? OMTUtility.GetGameString(StringKey.STRING_ID_100010019) : string.Empty;
		_select.gameObject.SetActive(isSelect);
		_dim.gameObject.SetActive(isDim);
        // The pet-coin icon is reloaded from the preloaded bundle on each call for pet-coin pets.
        // Gem pets get the cached sprite back only if it was swapped.
        if (needPetCoin)
        {
            _requireIconUI.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("ui@icon", "1605000030");
        }
        else
        {
            if (_requireIconUI.sprite != _gemIconSprite)
            {
                _requireIconUI.sprite = _gemIconSprite;
            }
        }
	}

	public void NotifyElementClicked()
	{
		// The 0.3-second flash starts before the notify, so the click feedback begins even if
		// handling the key changes the grid.
		OMTUtility.StartFlashUITween(_elementFlashUI, 0.3f);
		Notify(MainLobbyEventKey.PetElementClick, ElementId);
	}
}
