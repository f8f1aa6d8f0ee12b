/*
 * Builds and refreshes the growth panel, a scrolling list of stats, quests and weapons drawn from
 * GameData. Initialize must run once after Awake. It filters each data table by panel type, caches
 * sorted ids and icons, and pre-spawns rows: stat rows go in their own content panel below a
 * time-slip row, and quest and weapon rows share a second panel. ChangeGrowthPanel swaps the
 * visible panel, rebinds rows to the chosen type's ids, stacks them top to bottom and restores
 * that type's saved scroll offset. UpdatePanel refreshes text and state of rows already bound,
 * without relayout.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using LorsaRio.AssetBundles;

public class UIMainGameGrowthPanelView : thelab.mvc.View<MainGameApplication>
{
	/// <summary>
	/// Stat rows live in their own content panel. Quest and Weapon share one panel and one row
	/// list.
	/// </summary>
	public enum GrowthPanelType { Stat, Quest, Weapon }

	/// <summary>
	/// Its active state is what IsLoading reports.
	/// </summary>
	private Transform _loadingPanel;

	private ScrollRect _scrollRect;

	/// <summary>
	/// Both panels sit under the same viewport. Switching hides one through its CanvasGroup rather
	/// than deactivating it.
	/// </summary>
	private CanvasGroup _statContentPanel;
	private CanvasGroup _contentPanel;

	/// <summary>
	/// The stat list starts with the time-slip row, so stat id i-1 maps to row i. In the shared
	/// list, id i maps to row i.
	/// </summary>
	private List<UIMainGamePanelElement> _statElementList;
	private List<UIMainGamePanelElement> _elementList;

	private UIMainGamePanelElement _timeSlipElement;

	private GameObject _toggleGroup;

	private TextMeshProUGUI _sizeButtonText;

	private Dictionary<string, GameObject> _elementPrefabContainer = new Dictionary<string, GameObject>();

	/// <summary>
	/// Sorted ids that passed IsValidElementData during Initialize. The Stat key exists only in the
	/// stat container, and Quest and Weapon keys exist only in the other container.
	/// </summary>
	private Dictionary<GrowthPanelType, List<ulong>> _statIdContainer = new Dictionary<GrowthPanelType, List<ulong>>();
	private Dictionary<GrowthPanelType, List<ulong>> _idContainer = new Dictionary<GrowthPanelType, List<ulong>>();
	/// <summary>
	/// Anchored y of each content panel, saved when switching away and restored when switching
	/// back. Every type starts at 0.
	/// </summary>
	private Dictionary<GrowthPanelType, float> _scrollValues;

	/// <summary>
	/// Awake levels are reread on each panel switch and refresh, then added to the displayed level
	/// of quest and weapon rows.
	/// </summary>
	private int _questAwakeLevel;
	private int _weaponAwakeLevel;

	//=========================================================================
	// Properties
	//=========================================================================
	public bool IsLoading { get { return _loadingPanel.gameObject.activeSelf; } }
	/// <summary>
	/// Before the first switch this holds Stat, the first enum value, so the first
	/// ChangeGrowthPanel saves the stat panel's offset.
	/// </summary>
	public GrowthPanelType ActivatedPanelType { get; private set; }
	public List<UIMainGamePanelElement> ElementList { get { return _elementList; } }
	public GameObject ToggleGroup { get { return _toggleGroup; } }

	//=========================================================================
	private void Awake()
	{
		_loadingPanel = transform.Find("LoadingPanel");
		_loadingPanel.gameObject.SetActive(false);
		_scrollRect = transform.Find("UIContent/Scroll View").GetComponent<ScrollRect>();
		_statContentPanel = transform.Find("UIContent/Scroll View/Viewport/StatContentPanel").GetComponent<CanvasGroup>();
		_contentPanel = transform.Find("UIContent/Scroll View/Viewport/ContentPanel").GetComponent<CanvasGroup>();
		_statElementList = new List<UIMainGamePanelElement>();
		_elementList = new List<UIMainGamePanelElement>();
		// Searched by name across the whole scene, not under this transform.
		_toggleGroup = GameObject.Find("ToggleGroupGrowthTab");
		_sizeButtonText = transform.Find("SizeButton/Text").GetComponent<TextMeshProUGUI>();
		_scrollValues = new Dictionary<GrowthPanelType, float>();
		// One scroll slot per enum value, so ChangeGrowthPanel's lookups always find a key.
		var types = Enum.GetValues(typeof(GrowthPanelType)) as GrowthPanelType[];
		foreach (var t in types)
		{
			_scrollValues.Add(t, 0);
		}
	}
	
	public void Initialize()
	{
		var types = Enum.GetValues(typeof(GrowthPanelType)) as GrowthPanelType[];
		foreach (var type in types)
		{
			// Each type gets its list in exactly one of the two containers, matching which panel
			// shows it.
			if (type == GrowthPanelType.Stat) _statIdContainer.Add(type, new List<ulong>());
			else _idContainer.Add(type, new List<ulong>());

			// The copy lets the loop enumerate a snapshot of the GameData table.
			var hashTable = GetHashTableForPanel(type);
			foreach (DictionaryEntry entry in hashTable)
			{
				if (IsValidElementData(type, entry.Value))
				{
					var mId = (ulong)entry.Key;
					if (type == GrowthPanelType.Stat) _statIdContainer[type].Add(mId);
					else _idContainer[type].Add(mId);
					// The icon path is the id zero-padded to ten digits, so id 42 loads
					// UI/Icon/0000000042.
					var icon = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", mId));
					app.view.GrowthIconContainer.Add(mId, icon);
				}
			}

			// Hashtable order is arbitrary, so ids are sorted ascending, and rows appear in id
			// order.
			if (_statIdContainer.ContainsKey(type)) _statIdContainer[type].Sort();
			if (_idContainer.ContainsKey(type)) _idContainer[type].Sort();
		}

		// Quest and Weapon share one row pool, so it is sized for the longer list. For example, 12
		// quests and 8 valid weapons spawn 12 rows, and 4 are hidden on the weapon tab.
		var statTypeMaxCount = 0;
		var typeMaxCount = 0;
		foreach (var type in types)
		{
			if (type == GrowthPanelType.Stat) statTypeMaxCount = Mathf.Max(statTypeMaxCount, _statIdContainer[type].Count);
			else typeMaxCount = Mathf.Max(typeMaxCount, _idContainer[type].Count);
		}

		// The time-slip row is spawned first so it sits at index 0 and is laid out at the top.
		_timeSlipElement = SpawnGrowthElement(_statContentPanel.transform, "UI/MainGame/UIMainGameTimeSlipElement");
		_statElementList.Add(_timeSlipElement);
		for (int i = 0; i < statTypeMaxCount; i++)
		{
			_statElementList.Add(SpawnGrowthElement(_statContentPanel.transform));
		}
		for (int i = 0; i < typeMaxCount; i++)
		{
			_elementList.Add(SpawnGrowthElement(_contentPanel.transform));
		}

		// Quest is the first tab shown. Because ActivatedPanelType is still Stat here, this call
		// stores the stat panel's offset before switching.
		ChangeGrowthPanel(GrowthPanelType.Quest);
	}

	public void ChangeGrowthPanel(GrowthPanelType panelType)
	{
		// The outgoing panel's scroll offset is stored before ActivatedPanelType changes, because
		// the restore below reads this dictionary.
		var rectTr = ActivatedPanelType == GrowthPanelType.Stat ? _statContentPanel.transform as RectTransform : _contentPanel.transform as RectTransform;
		_scrollValues[ActivatedPanelType] = rectTr.anchoredPosition.y;
		
		// Both panels are hidden first, then only the chosen one is shown. Zero alpha plus no
		// interaction or raycasts keeps hidden rows from catching clicks.
		_statContentPanel.alpha = _contentPanel.alpha = 0;
		_statContentPanel.interactable = _contentPanel.interactable = false;
		_statContentPanel.blocksRaycasts = _contentPanel.blocksRaycasts = false;

		ActivatedPanelType = panelType;

		switch (panelType)
		{
			case GrowthPanelType.Stat:
				// The ScrollRect must point at the visible panel, or dragging would move the
				// hidden one.
				_scrollRect.content = _statContentPanel.GetComponent<RectTransform>();
				_sizeButtonText.text = GameData.Instance.Strings[101000036];
				_statContentPanel.alpha = 1;
				_statContentPanel.interactable = true;
				_statContentPanel.blocksRaycasts = true;
				break;
			case GrowthPanelType.Quest:
			case GrowthPanelType.Weapon:
				_scrollRect.content = _contentPanel.GetComponent<RectTransform>();
				_sizeButtonText.text = GameData.Instance.Strings[101000037];
				_contentPanel.alpha = 1;
				_contentPanel.interactable = true;
				_contentPanel.blocksRaycasts = true;
				break;
		}

		// These are read before rows are rebound because the quest and weapon row text adds them
		// to each level.
		_questAwakeLevel = GameData.Instance.GetStat(GameData.QuestAwakeStatId).Level;
		_weaponAwakeLevel = GameData.Instance.GetStat(GameData.WeaponAwakeStatId).Level;
		
		var position = new Vector2();
		var size = new Vector2();
		var hashTable = GetHashTableForPanel(panelType);
		
		if (ActivatedPanelType == GrowthPanelType.Stat)
		{
			// Row 0 is the time-slip row, so row i takes ids[i-1]. The stat pool was sized to the
			// stat id count, so every stat id has a row.
			var ids = _statIdContainer[ActivatedPanelType];
			for (int i = 0; i < _statElementList.Count; i++)
			{
				var uiElement = _statElementList[i];
				if (uiElement.Type != UIMainGamePanelElement.ElementType.TimeSlip)
				{
					uiElement.ElementId = ids[i - 1];
					uiElement.SetIcon(app.view.GrowthIconContainer[ids[i - 1]]);
					UpdateTimeSlipSlot();
				}

				var uiElementRectTr = uiElement.transform as RectTransform;
				// Width is the widest row and height the sum of heights. Rows of height 100 and
				// 120 are placed at y 0 and -100, giving a content height of 220.
				size = new Vector2(Mathf.Max(size.x, uiElementRectTr.sizeDelta.x), size.y + uiElementRectTr.sizeDelta.y);

				uiElementRectTr.anchoredPosition = position;
				position.y -= uiElementRectTr.sizeDelta.y;
				if (uiElement.Type != UIMainGamePanelElement.ElementType.TimeSlip)
				{
					// The time-slip row is laid out but not bound to a data entry.
					UpdateElementForCurrentPanel(uiElement, hashTable[ids[i - 1]]);
				}
			}
			(_statContentPanel.transform as RectTransform).sizeDelta = size;
		}
		else
		{
			var ids = _idContainer[ActivatedPanelType];
			for (int i = 0; i < _elementList.Count; i++)
			{
				var uiElement = _elementList[i];
				// Rows beyond this type's id count are hidden and take no layout space.
				if (i >= ids.Count)
				{
					uiElement.SetVisible(false);
				}
				else
				{
					uiElement.ElementId = ids[i];
					uiElement.SetIcon(app.view.GrowthIconContainer[ids[i]]);
					var uiElementRectTr = uiElement.transform as RectTransform;
					size = new Vector2(Mathf.Max(size.x, uiElementRectTr.sizeDelta.x), size.y + uiElementRectTr.sizeDelta.y);

					uiElementRectTr.anchoredPosition = position;
					position.y -= uiElementRectTr.sizeDelta.y;
					// Data failing IsValidElementData at this point is hidden by
					// UpdateElementForCurrentPanel, yet its slot was already counted in the layout
					// above.
					UpdateElementForCurrentPanel(uiElement, hashTable[ids[i]]);
				}
			}
			(_contentPanel.transform as RectTransform).sizeDelta = size;
		}

		// Restores this type's saved vertical offset and keeps the current x.
		var targetRectTr = ActivatedPanelType == GrowthPanelType.Stat ? _statContentPanel.transform as RectTransform : _contentPanel.transform as RectTransform;
		targetRectTr.anchoredPosition = new Vector2(targetRectTr.anchoredPosition.x, _scrollValues[ActivatedPanelType]);
	}

	/// <summary>
	/// Returns a new Hashtable copied from the matching GameData table. An unlisted type gives
	/// null.
	/// </summary>
	private Hashtable GetHashTableForPanel(GrowthPanelType panelType)
	{
		switch (panelType)
		{
			case GrowthPanelType.Stat: return new Hashtable(GameData.Instance.Stats);
			case GrowthPanelType.Quest: return new Hashtable(GameData.Instance.Quests);
			case GrowthPanelType.Weapon: return new Hashtable(GameData.Instance.Weapons);
			default: return null;
		}
	}

	/// <summary>
	/// Stats qualify only in the MainGame category, and weapons only when their body id matches the
	/// user's. Quests need only the right runtime type, and types outside the switch pass.
	/// </summary>
	private bool IsValidElementData(GrowthPanelType type, object data)
	{
		switch (type)
		{
			case GrowthPanelType.Stat:
				if (!(data is Stat)) return false;
				if ((data as Stat).categoryType != Stat.CategoryType.MainGame) return false;
				break;
			case GrowthPanelType.Quest:
				if (!(data is Quest)) return false;
				break;
			case GrowthPanelType.Weapon:
				if (!(data is CommonWeapon)) return false;
				if ((int)(data as CommonWeapon).BodyId != User.Instance.BodyId) return false;
				break;
		}
		return true;
	}

	/// <summary>
	/// Checks against the panel type currently shown.
	/// </summary>
	private bool IsValidElementData(object data)
	{
		return IsValidElementData(ActivatedPanelType, data);
	}

	/// <summary>
	/// Acts only while the quest tab is shown, since the shared rows hold quest ids only then. It
	/// calls the matching row's OnRequireSlotClick with 0, and an id with no row is ignored.
	/// </summary>
	public void ClickQuestPanelElement(ulong questId)
	{
		if (ActivatedPanelType != GrowthPanelType.Quest) return;
		var element = _elementList.Find(a => a.ElementId == questId);
		if (element != null)
		{
			element.OnRequireSlotClick(0);
		}
	}

	/// <summary>
	/// Same as the quest case, but only while the weapon tab is shown.
	/// </summary>
	public void ClickWeaponPanelElement(ulong weaponId)
	{
		if (ActivatedPanelType != GrowthPanelType.Weapon) return;
		var element = _elementList.Find(a => a.ElementId == weaponId);
		if (element != null)
		{
			element.OnRequireSlotClick(0);
		}
	}

	//=========================================================================
	// UI Methods
	//=========================================================================
	private UIMainGamePanelElement SpawnGrowthElement(Transform parent, string path = "UI/MainGame/UIMainGameGrowthElement")
	{
		// Instantiates a preloaded prefab, by default the ordinary growth row, then resets its
		// local transform under parent so ChangeGrowthPanel alone decides placement.
		var prefab = CRAssetBundleManager.LoadAssetPreloaded<GameObject>(path);
		var instance = Instantiate(prefab);
		var element = instance.GetComponent<UIMainGamePanelElement>();
		element.transform.SetParent(parent);
		element.transform.localPosition = Vector3.zero;
		element.transform.localEulerAngles = Vector3.zero;
		element.transform.localScale = Vector3.one;
		return element;
	}

	/// <summary>
	/// Rows keep their current ids and positions. Only data-driven text, costs and states are
	/// refreshed.
	/// </summary>
	public void UpdatePanel()
	{
		_questAwakeLevel = GameData.Instance.GetStat(GameData.QuestAwakeStatId).Level; //퀘스트 어웨이크 수치 계산
		_weaponAwakeLevel = GameData.Instance.GetStat(GameData.WeaponAwakeStatId).Level; //웨폰 어웨이크 수치 계산
		switch (ActivatedPanelType)
		{
			case GrowthPanelType.Stat:
				for (int i = 0; i < _statElementList.Count; i++)
				{
					UpdateElementForCurrentPanel(_statElementList[i]);
				}
				break;
			case GrowthPanelType.Quest:
			case GrowthPanelType.Weapon:
				for (int i = 0; i < _elementList.Count; i++)
				{
					UpdateElementForCurrentPanel(_elementList[i]);
				}
				break;
		}
	}

	/// <summary>
	/// Looks up the row's id in the table for the active type. An id missing from that table leaves
	/// the row unchanged.
	/// </summary>
	private void UpdateElementForCurrentPanel(UIMainGamePanelElement element)
	{
		var id = element.ElementId;
		switch (ActivatedPanelType)
		{
			case GrowthPanelType.Stat:
				if (GameData.Instance.Stats.ContainsKey(id))
				{
					UpdateElementForCurrentPanel(element, GameData.Instance.Stats[id]);
				}
				break;
			case GrowthPanelType.Quest:
				if (GameData.Instance.Quests.ContainsKey(id))
				{
					UpdateElementForCurrentPanel(element, GameData.Instance.Quests[id]);
				}
				break;
			case GrowthPanelType.Weapon:
				if (GameData.Instance.Weapons.ContainsKey(id))
				{
					UpdateElementForCurrentPanel(element, GameData.Instance.Weapons[id]);
				}
				break;
		}
	}

	/// <summary>
	/// Invalid data hides the row. Valid data shows it and dispatches to the type-specific updater.
	/// </summary>
	private void UpdateElementForCurrentPanel(UIMainGamePanelElement element, object data)
	{
		if (!IsValidElementData(data))
		{
			element.SetVisible(false);
			return;
		}
		element.SetVisible(true);

        switch (ActivatedPanelType)
		{
			case GrowthPanelType.Stat:
				UpdateStatElement(element, data as Stat);
				break;
			case GrowthPanelType.Quest:
				UpdateQuestElement(element, data as Quest);
				break;
			case GrowthPanelType.Weapon:
				UpdateWeaponElement(element, data as CommonWeapon);
				break;
		}
	}

	private void UpdateStatElement(UIMainGamePanelElement element, Stat stat)
	{
		var isBought = stat.IsBought;
		var state = UIMainGamePanelElement.ElementState.NotBought;
		// State priority is max level, then can buy, then bought, then not bought. Level 5 of
		// limit 5 is SlotMax even when affordable.
		if (stat.Level >= stat.LevelLimit)
		{
			state = UIMainGamePanelElement.ElementState.SlotMax;
		}else if(stat.CanBuy)
		{
			state = UIMainGamePanelElement.ElementState.CanBuy;
		}else if (stat.IsBought)
		{
			state = UIMainGamePanelElement.ElementState.Bought;
		}else
		{
			state = UIMainGamePanelElement.ElementState.NotBought;
		}
		var statProperty = stat.statProperty;
		// The grenade-count stat shows as NotBought while the user is below level 9, overriding
		// any state including SlotMax.
		if (statProperty.type == User.StatType.GrenadeCount)
		{
			state = User.Instance.Level < 9 ? UIMainGamePanelElement.ElementState.NotBought : state;
		}
		var requireType = UIMainGamePanelElement.RequireType.Exp;
        // All three Exp cost types are displayed as Exp, and an unlisted cost type keeps the Exp
        // default.
        switch (stat.costType)
		{
			case Stat.CostType.Exp:
			case Stat.CostType.ExpPowTwo:
			case Stat.CostType.ExpPowFour:
				requireType = UIMainGamePanelElement.RequireType.Exp;
				break;
			case Stat.CostType.Gem:
				requireType = UIMainGamePanelElement.RequireType.Gem;
				break;
			case Stat.CostType.Relic:
				requireType = UIMainGamePanelElement.RequireType.Relic;
				break;
		}

		// At level 0 the description shows the base property value, since no levelled value exists
		// yet; scaled by 100 for display, as in the lobby, so 0.1 reads 10.
		var statValue = (stat.Level <= 0 ? stat.statProperty.value : stat.StatValue) * 100f;
		element.UpdateElement(UIMainGamePanelElement.ElementType.Stat,
			stat.Id,
			stat.Name + " Lv. " + stat.Level,
			string.Format(stat.Description, statValue),
			isBought ? UIMainGamePanelElement.EventType.LevelUp : UIMainGamePanelElement.EventType.Buy,
			stat.Cost,
			requireType,
			state);
	}

	public void UpdateQuestElement(UIMainGamePanelElement element, Quest quest, bool forcedUpdate = false)
	{
		var isActive = false;
		// A bought quest is active when money covers its level-up cost. An unbought quest needs
		// the base cost and, if GameData returns a preceding quest, that quest must be bought.
		if (quest.IsBought)
		{
			isActive = app.model.Money >= quest.LevelupCost;
		}
		else
		{
			var lastQuest = GameData.Instance.GetLastQuest(quest);
			if (lastQuest != null)
			{
				isActive = app.model.Money >= quest.BaseCost && lastQuest.IsBought;
			}
			else
			{
				isActive = app.model.Money >= quest.BaseCost;
			}
		}
		// Quests never show SlotMax. An inactive quest shows Bought once its level is above 0,
		// otherwise NotBought.
		var state = isActive ? UIMainGamePanelElement.ElementState.CanBuy : (quest.Level > 0 ? UIMainGamePanelElement.ElementState.Bought : UIMainGamePanelElement.ElementState.NotBought);
		// The displayed level adds the awake level, so level 7 with awake 3 shows 10. All three
		// numbers go to the format string.
		var level = quest.Level + _questAwakeLevel;
		element.UpdateElement(UIMainGamePanelElement.ElementType.Quest,
			quest.Id,
			quest.Name + " " + OMTUtility.GetGameStringFormat(101000016, level, quest.Level, _questAwakeLevel),
			OMTUtility.GetGameStringFormat(101000017, DoubleToString.ToSuffixString(quest.Reward, 2)),
			quest.IsBought ? UIMainGamePanelElement.EventType.LevelUp : UIMainGamePanelElement.EventType.Buy,
            !quest.IsBought ? quest.BaseCost : quest.LevelupCost,
			UIMainGamePanelElement.RequireType.Money,
			state);
	}

	public void UpdateWeaponElement(UIMainGamePanelElement element, CommonWeapon weapon, bool forcedUpdate = false)
	{
		if (element == null)
		{
			print("UpdateWeaponElement : NULL");
		}
		var isActive = false;
		var isEquipped = app.model.EquippedWeaponId == weapon.Id;
		// A bought weapon is active when affordable and below WeaponLevelLimit. An unbought one
		// needs the base cost and, if a preceding weapon exists, that weapon at the limit.
		if (weapon.IsBought)
		{
			isActive = app.model.Money >= weapon.LevelUpCost && weapon.Level < CommonWeapon.WeaponLevelLimit;
		}
		else
		{
			var lastWeapon = GameData.Instance.GetLastWeapon(weapon) as CommonWeapon;
			if (lastWeapon != null)
			{
				isActive = app.model.Money >= weapon.BaseCost && lastWeapon.Level >= CommonWeapon.WeaponLevelLimit;
			}
			else
			{
				isActive = app.model.Money >= weapon.BaseCost;
			}
		}
		// Reaching WeaponLevelLimit yields SlotMax whatever the money. Otherwise the order is
		// CanBuy, then Bought, then NotBought.
		var state = (weapon.Level >= CommonWeapon.WeaponLevelLimit) ? UIMainGamePanelElement.ElementState.SlotMax : (isActive ? UIMainGamePanelElement.ElementState.CanBuy : (weapon.IsBought ? UIMainGamePanelElement.ElementState.Bought : UIMainGamePanelElement.ElementState.NotBought));
		var level = weapon.Level + _weaponAwakeLevel;
		// The equipped weapon gets a prefix string before its name, and the level line goes below
		// the name.
		element.UpdateElement(UIMainGamePanelElement.ElementType.Weapon,
			weapon.Id,
			(isEquipped ? OMTUtility.GetGameString(StringKey.STRING_ID_100010019) : string.Empty) + weapon.Name + "\n" + OMTUtility.GetGameStringFormat(101000016, level, weapon.Level, _weaponAwakeLevel),
			OMTUtility.GetGameStringFormat(101000018, DoubleToString.ToSuffixString(weapon.AttackPower, 2)),
			weapon.IsBought ? UIMainGamePanelElement.EventType.LevelUp : UIMainGamePanelElement.EventType.Buy,
			!weapon.IsBought ? weapon.BaseCost : weapon.LevelUpCost,
			UIMainGamePanelElement.RequireType.Money,
			state);
	}

	public void UpdateTimeSlipSlot()
	{
		// The row exists only after Initialize. It shows the time-slip exp and is CanBuy only
		// while MainGameModel.CanTimeslip holds.
		if (_timeSlipElement != null)
			_timeSlipElement.UpdateElement(UIMainGamePanelElement.ElementType.TimeSlip,
										   0,
										   GameData.Instance.GetString(101010000),
										   GameData.Instance.GetString(101011000) + " " + DoubleToString.ToSuffixString(MainGameModel.TimeslipExp, 2),
										   UIMainGamePanelElement.EventType.LevelUp,
										   0,
										   UIMainGamePanelElement.RequireType.Money,
										   MainGameModel.CanTimeslip ? UIMainGamePanelElement.ElementState.CanBuy : UIMainGamePanelElement.ElementState.NotBought);
	}

	public void ShowGrowthPanelLoading()
	{
		SetVisibleLoadingPanel(true);
	}

	public void HideGrowthPanelLoading()
	{
		SetVisibleLoadingPanel(false);
	}

	private void SetVisibleLoadingPanel(bool visible)
	{
		// SetActive is called only when the state actually changes.
		if (_loadingPanel.gameObject.activeSelf != visible)
			_loadingPanel.gameObject.SetActive(visible);
	}
}
