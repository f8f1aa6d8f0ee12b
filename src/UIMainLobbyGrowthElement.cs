using System.Collections.Generic;
using LorsaRio.AssetBundles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A lobby row (stat or mission) with a title, description, icon and one or more require slots.
/// Each slot shows an event label and a value with its currency icon; a click on an enabled slot
/// is sent to the controller with the slot's event and require type.
/// </summary>
public class UIMainLobbyGrowthElement : thelab.mvc.View<MainLobbyApplication>
{
    public enum ElementType
    {
        Quest,
        Weapon,
        Pet,
        Stat
    }

    /// <summary>
    /// The two Korean names are the stat panel's labels for the same actions: 보상받기 for an owned
    /// stat (level up) and 강화하기 for one not bought yet (buy).
    /// </summary>
    public enum EventType
    {
        Link,
        Complete,
        Reward,
        LevelUp,
        Buy,
        보상받기 = LevelUp,
        강화하기 = Buy
    }

    public enum RequireType
    {
        Exp,
        Gem,
        Relic
    }

    private class RequireSlot
    {
        public Image icon;
        public TextMeshProUGUI text;
        public Image flash;
    }

    private static readonly Color SlotDisabledColor = new Color(0.8f, 0.8f, 0.8f, 0.8f);
    private static readonly Color SlotEnabledColor = new Color(0f, 0.78f, 1f);
    private static readonly Color DisabledColor = new Color(0f, 0f, 0f, 0.5f);

    private TextMeshProUGUI _mainText;
    private Image _iconUI;
    private Image _elementCoverUI;
    private readonly List<RequireSlot> _slots = new List<RequireSlot>();

    private EventType[] _eventTypes = new EventType[0];
    private RequireType[] _requireTypes = new RequireType[0];
    private bool[] _slotEnables = new bool[0];
    private bool[] _slotMax = new bool[0];

    public ElementType Type { get; private set; }

    public ulong ElementId { get; private set; }

    private void Awake()
    {
        _mainText = transform.Find("MainText").GetComponent<TextMeshProUGUI>();
        _iconUI = transform.Find("Icon").GetComponent<Image>();
        _iconUI.preserveAspect = true;
        _elementCoverUI = transform.Find("ElementCover").GetComponent<Image>();
    }

    /// <summary>
    /// Fills the row and its first eventTypes.Length slots (children RequireSlot0, RequireSlot1...).
    /// </summary>
    public void UpdateElement(ElementType type, ulong id, bool isPurchasable, string title, string description, Sprite icon, EventType[] eventTypes, double[] requireValues, RequireType[] requireTypes, bool[] slotEnables)
    {
        Type = type;
        ElementId = id;
        _eventTypes = eventTypes;
        _requireTypes = requireTypes;
        _slotEnables = slotEnables;
        if (_slotMax.Length != eventTypes.Length)
        {
            _slotMax = new bool[eventTypes.Length];
        }

        _mainText.text = OMTUtility.GetGameStringFormat(101000032, title, description);
        if (icon != null)
        {
            _iconUI.sprite = icon;
        }
        _elementCoverUI.color = isPurchasable ? Color.clear : DisabledColor;

        for (int i = 0; i < eventTypes.Length; i++)
        {
            RequireSlot slot = GetSlot(i);
            slot.icon.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/icon_" + requireTypes[i].ToString().ToLower());

            Color slotColor = slotEnables[i] ? SlotEnabledColor : SlotDisabledColor;
            slot.icon.color = slotColor;
            slot.text.color = slotColor;

            if (_slotMax[i])
            {
                continue;
            }
            // Gem costs are whole numbers; the others use the suffix format.
            string valueText = requireTypes[i] == RequireType.Gem ? requireValues[i].ToString("0") : requireValues[i].ToSuffixString(2);
            slot.text.alignment = TextAlignmentOptions.Right;
            slot.text.text = OMTUtility.GetGameStringFormat(101000033, GetEventText(eventTypes[i]), valueText);
        }
    }

    /// <summary>
    /// A maxed slot shows the max label and takes no clicks.
    /// </summary>
    public void UpdateSlotMax(int slotIndex, bool isMax)
    {
        RequireSlot slot = GetSlot(slotIndex);
        bool wasMax = _slotMax[slotIndex];
        _slotMax[slotIndex] = isMax;

        slot.icon.gameObject.SetActive(!isMax);
        if (isMax && !wasMax)
        {
            slot.flash.color = new Color(1f, 0.5f, 0f, 0.5f);
            slot.text.alignment = TextAlignmentOptions.Center;
            slot.text.text = OMTUtility.GetGameString(101000034);
        }
        else if (!isMax && wasMax)
        {
            slot.flash.color = Color.clear;
            slot.text.text = string.Empty;
        }
    }

    /// <summary>
    /// Require slot button (scene wiring, slot index as argument).
    /// </summary>
    public void OnRequireSlotClick(int idx)
    {
        if (idx >= _eventTypes.Length || !_slotEnables[idx] || _slotMax[idx])
        {
            return;
        }
        OMTUtility.StartFlashUITween(GetSlot(idx).flash, 0.3f);
        Notify(MainLobbyEventKey.RequireSlotClick, _eventTypes[idx], _requireTypes[idx]);
    }

    private RequireSlot GetSlot(int index)
    {
        while (_slots.Count <= index)
        {
            Transform slotTransform = transform.Find("RequireSlot" + _slots.Count);
            _slots.Add(new RequireSlot
            {
                icon = slotTransform.Find("Icon").GetComponent<Image>(),
                text = slotTransform.Find("Text").GetComponent<TextMeshProUGUI>(),
                flash = slotTransform.Find("Flash").GetComponent<Image>(),
            });
        }
        return _slots[index];
    }

    private static string GetEventText(EventType eventType)
    {
        switch (eventType)
        {
            case EventType.LevelUp:
                return GameData.Instance.GetString(101000009);
            case EventType.Buy:
                return GameData.Instance.GetString(101000010);
            default:
                // Link, Complete and Reward are told apart by the slot colour and state.
                return string.Empty;
        }
    }
}
