/*
 * Drives one inventory slot. The owning view calls one of three UpdateElement overloads to fill
 * the icon, value, equip and type texts and to store which item the slot stands for. A click
 * handler later reads that stored state to send a lobby notification. Slots keyed by a numeric id
 * use ElementId. Slots built from user items use ElementGuid and leave ElementId as it was, so a
 * freshly spawned user-item slot keeps ElementId at 0. The disable overload blanks the slot and
 * blocks clicks until a later fill call enables it again.
 */
using System;

using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using LorsaRio.AssetBundles;

public class UIInventoryItemElement : thelab.mvc.View<MainLobbyApplication>
{
    /// <summary>
    /// Set by each fill call and read by NotifyElementClicked to choose which notification a click
    /// sends.
    /// </summary>
    [SerializeField]
    private ElementType _elementType;

    public enum ElementType
    {
        Normal = 0,
        Costume,
        Pet,
        Event,
        ScrambleWeapon,
		SpecialWeapon
    }

    /// <summary>
    /// Set only by the ulong fill overload and reset to 0 when the slot is disabled. A value of 0
    /// makes clicks either fall back to ElementGuid or be ignored.
    /// </summary>
    public ulong ElementId;
    /// <summary>
    /// Set only by the Guid fill overload and never cleared, so a disabled slot keeps its last
    /// Guid.
    /// </summary>
    public Guid ElementGuid;

    /// <summary>
    /// Kept so that clicks on an equipped costume are ignored and pet clicks can report the equip
    /// state.
    /// </summary>
    private bool isEquip;

    private Image _iconUI;
    private TextMeshProUGUI _equipUI;
    private TextMeshProUGUI _valueUI;

    private Image _elementCoverUI;
    private Image _elementFlashUI;
    private Image _alertIcon;
    private TextMeshProUGUI _typeText;
    private TextMeshProUGUI _subText;
    private UIToolTipView _toolTip = null;

    /// <summary>
    /// Cleared by UpdateElement(false) and set again by any fill call; while it is false, clicks do
    /// nothing.
    /// </summary>
    private bool isEnable = true;

    /// <summary>
    /// The type, value, title, sub and alert children are optional and stay null when absent. The
    /// icon, cover and flash children are looked up without a check, so a prefab missing any of
    /// them throws here.
    /// </summary>
    private void Awake()
    {
        Transform typeText = transform.Find("TypeText");
        Transform valueUI = transform.Find("ImageIcon/TextValue");
        Transform equipText = transform.Find("TextElementTitle");
        Transform subText = transform.Find("SubText");

        if (typeText)
        {
            _typeText = typeText.GetComponent<TextMeshProUGUI>();
        }

        if (valueUI)
        {
            _valueUI = valueUI.GetComponent<TextMeshProUGUI>();
        }

        if (equipText)
        {
            _equipUI = equipText.GetComponent<TextMeshProUGUI>();
        }

        if (subText)
        {
            _subText = subText.GetComponent<TextMeshProUGUI>();

        }

        _iconUI = transform.Find("ImageIcon/Image").GetComponent<Image>();
        _elementCoverUI = transform.Find("ElementCover").GetComponent<Image>();
        _elementFlashUI = transform.Find("ElementFlash").GetComponent<Image>();

        var alert = transform.Find("AlertIcon");
        if (alert)
        {
            _alertIcon = alert.GetComponent<Image>();
        }

        _toolTip = null;
    }

    public void UpdateElement(ElementType elementType, ulong id, bool isSelect, bool isEquip, string level, Sprite icon, bool isAlert)
    {
        if(_alertIcon)
        {
            _alertIcon.gameObject.SetActive(isAlert);
        }

        isEnable = true;

        this._elementType = elementType;
        this.ElementId = id;

        if (_valueUI)
        {
            _valueUI.text = level;
        }

        if (_iconUI)
        {
            if (icon != null)
            {
                _iconUI.sprite = icon;
            }

            // With no sprite given, the old sprite is kept but tinted fully transparent, which
            // hides it.
            _iconUI.color = (icon != null) ? Color.white : Color.clear;
        }

        this.isEquip = isEquip;

        if (_equipUI)
        {
            _equipUI.text = (isEquip) ? OMTUtility.GetGameString(StringKey.STRING_ID_100010019) : string.Empty;
        }

        if (_typeText)
        {
            switch (elementType)
            {
                case ElementType.Normal:
                {
                    _typeText.text = string.Empty;
                }
                break;
                case ElementType.Costume:
                {
                    // Pads the id to at least ten digits and takes the first two. For example,
                    // 812345678 becomes "0812345678" and gives "08", which selects the first label
                    // and a grey outline. A prefix matching no branch leaves the type text from
                    // the previous fill.
                    string groupId = id.ToString("0000000000").Substring(0, 2);

                    if ("08" == groupId)
                    {
                        _typeText.text = OMTUtility.GetGameString(100010135);
                        _typeText.outlineColor = Color.grey;
                    }
                    else if("11" == groupId)
                    {
                        _typeText.text = OMTUtility.GetGameString(100010136);
                        _typeText.outlineColor = Color.green;
                    }
                    else if("12" == groupId)
                    {
                        _typeText.text = OMTUtility.GetGameString(100010137);
                        _typeText.outlineColor = Color.blue;
                    }
                    else if("13" == groupId)
                    {
                        _typeText.text = OMTUtility.GetGameString(100010138);
                        _typeText.outlineColor = Color.red;
                    }
                }
                break;
                case ElementType.Pet:
                {
                    // Shows the pet's type as its enum name, looked up from game data by id.
                    _typeText.text = GameData.Instance.GetPet(id).type.ToString();
                }
                break;
                case ElementType.Event:
                {
                    _typeText.text = string.Empty;
                }
                break;
                case ElementType.SpecialWeapon:
                {
                    // Ignores the icon argument and loads the icon listed for the user's current
                    // body id, padded to ten digits; for example, 123 gives "UI/Icon/0000000123".
                    _iconUI.color = Color.white;
					_iconUI.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", GameData.SpecialWeaponIconIds[app.model.User.BodyId]));
                }
                break;
                // ScrambleWeapon has no case in this switch, so it lands here and only logs an
                // error.
                default:
                {
                    Debug.LogError("모든 ElementType이 정의되지 않았습니다.");
                }
                break;
            }
        }
    }

    public void UpdateElement(ElementType elementType, ulong itemId, Guid id, bool isSelect, bool isEquip, string level, Sprite icon)
    {
        if (_alertIcon)
        {
            _alertIcon.gameObject.SetActive(false);
        }

        // This overload never changes ElementId, so the slot keeps whatever id it held before,
        // which is 0 for a new slot.
        isEnable = true;

        this._elementType = elementType;
        this.ElementGuid = id;

        if (_valueUI)
        {
            _valueUI.text = level;
        }

        if (_iconUI)
        {
            if (icon != null)
            {
                _iconUI.sprite = icon;
            }

            _iconUI.color = (icon != null) ? Color.white : Color.clear;
        }

        this.isEquip = isEquip;

        if (_equipUI)
        {
            _equipUI.text = (isEquip) ? OMTUtility.GetGameString(StringKey.STRING_ID_100010019) : string.Empty;
        }

        // Only Normal and Event get type text here; any other type logs an error and leaves the
        // text unchanged.
        if (_typeText)
        {
            switch (elementType)
            {
                case ElementType.Normal:
                {
                    _typeText.text = string.Empty;
                }
                break;
                case ElementType.Event:
                {
                    _typeText.text = string.Empty;
                }
                break;
                default:
                {
                    Debug.LogError("모든 ElementType이 정의되지 않았습니다.");
                }
                break;
            }
        }


        // The tooltip is added once per slot; its text id follows the item of each refresh.
        if (_toolTip == null)
        {
            _toolTip = transform.Find("ElementCover").gameObject.AddComponent<UIToolTipView>();
            _toolTip.type = UIToolTipView.Type.B;
            _toolTip.direction = UIToolTipView.Direction.Right;
            _toolTip.SetRectOffset(-10f, -10f, -80, 120f);
        }
        // The tooltip text follows itemId rather than the Guid, so two stacks of the same item
        // show one description.
        _toolTip.textId = GameData.Instance.GetItem(itemId).DescriptionId;
    }

    /// <summary>
    /// Passing true only re-enables clicks and leaves the shown content as it is. Passing false
    /// blanks the value, icon and equip text and zeroes ElementId, but leaves ElementGuid, the type
    /// text and the alert icon untouched.
    /// </summary>
    public void UpdateElement(bool isEnable)
    {
        this.isEnable = isEnable;
        if (isEnable)
        {
            return;
        }

        this.ElementId = 0;

        if (_valueUI)
        {
            _valueUI.text = string.Empty;
        }

        if (_iconUI)
        {
            var color = Color.white;
            color.a = 0f;

            _iconUI.sprite = null;
            _iconUI.color = color;
        }

        if (_equipUI)
        {
            _equipUI.text = string.Empty;
        }
    }

    public void NotifyElementClicked()
    {
        if (!isEnable)
        {
            return;
        }

        // The flash plays before the icon check, so a slot without an icon child still flashes on
        // click.
        OMTUtility.StartFlashUITween(_elementFlashUI, 0.3f);

        if (_iconUI == null)
        {
            return;
        }

        switch (_elementType)
        {
            case ElementType.Normal:
            {
                ulong itemId;

                // A 0 id marks a slot filled through the Guid overload, so the item id comes from
                // the user's item for that Guid. The equipped-metal slot is filled by id instead,
                // so it sends its ElementId directly.
                if (ElementId == 0)
                {
                    var selectedItem = User.Instance.GetUserItem(ElementGuid);
                    itemId = selectedItem.ItemId;
                }
                else
                {
                    itemId = ElementId;
                }
                
                Notify("lobby.inventory.normal.element@click", itemId);
            }
            break;
            case ElementType.Costume:
            {
                // Clicks on the equipped costume send nothing.
                if (isEquip)
                {
                    return;
                }

                Notify("lobby.inventory.costume.element@click", ElementId);
            }
            break;
            case ElementType.Pet:
            {
                // An id of 0 means the slot was disabled, as for an empty pet slot, so no
                // notification is sent.
                if (ElementId == 0)
                {
                    return;
                }

                Notify("lobby.inventory.pet.element@click", ElementId, isEquip);
            }
            break;
            case ElementType.Event:
            {
                ulong itemId;

                if (ElementId == 0)
                {
                    var selectedItem = User.Instance.GetUserItem(ElementGuid);
                    itemId = selectedItem.ItemId;
                }
                else
                {
                    itemId = ElementId;
                }
                
                // Event slots resolve their item the same way as Normal slots and send the same
                // notification name.
                Notify("lobby.inventory.normal.element@click", itemId);
            }
            break;
			// Clicks on special weapon slots pass the checks above but send nothing.
			case ElementType.SpecialWeapon:
            break;
            default:
            {
                Debug.LogError("모든 ElementType이 정의되지 않았습니다.");
            }
            break;
        }
    }
}
