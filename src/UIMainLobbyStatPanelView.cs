/*
 * Builds and refreshes a vertical list of rows, one for each stat in GameData whose category is
 * MainGame, inside the lobby scroll view's content panel. Awake caches the content RectTransform,
 * and Start builds the rows once. Each row is created from a preloaded prefab, stacked downward
 * and filled from its stat. UpdatePanel refills the rows that Initialize created, so rows exist
 * only after Start has run.
 */
using LorsaRio.AssetBundles;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using thelab.mvc;

public class UIMainLobbyStatPanelView : View
{
	#region Konstruktor & Setter & Getter

	private RectTransform _statContentPanel;

	private UIMainLobbyGrowthElement _timeSlipElement;
	private List<UIMainLobbyGrowthElement> _statElementList = new List<UIMainLobbyGrowthElement>();
	#endregion

	#region MonoBehaviour

	void Awake()
	{
		_statContentPanel = transform.Find("ContentPanel/Scroll View/Viewport/Contents").GetComponent<RectTransform>();
	}

	void Start()
	{
		Initialize();
	}
	#endregion

	private void Initialize()
	{
		Vector2 cursor = new Vector2();
		Vector2 size = new Vector2();

		Dictionary<ulong, Stat> stats = GameData.Instance.Stats;
		foreach (var stat in stats)
		{
			if (stat.Value.categoryType != Stat.CategoryType.MainGame) continue;

			UIMainLobbyGrowthElement statElement = null;
			statElement = SpawnStatElement(_statContentPanel);
			RectTransform statTransform = (RectTransform)statElement.transform;
			// Width tracks the widest row and height sums all rows; two rows of 300x80 and 320x80
			// give 320x160.
			size = new Vector2(Mathf.Max(size.x, statTransform.sizeDelta.x), size.y + statTransform.sizeDelta.y);
			statTransform.anchoredPosition = cursor;
			// Each row's top sits where the previous one ended: 0, then -80, and so on.
			cursor.y -= statTransform.sizeDelta.y;
			UpdateStatElement(statElement, stat.Value);
			_statElementList.Add(statElement);

		}

		// Resizing the content to the summed size lets the scroll view reach every row.
		_statContentPanel.sizeDelta = size;

	}

	public void UpdatePanel()
	{
		for(int i = 0; i < _statElementList.Count; i++)
		{
			// Relies on ElementId matching the stat Id passed to UpdateElement.
			Stat stat = GameData.Instance.GetStat(_statElementList[i].ElementId);
			UpdateStatElement(_statElementList[i], stat);
		}
	}

	private UIMainLobbyGrowthElement SpawnStatElement(Transform parent)
	{
		GameObject statElementPrefab = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/MainGame/UIMainGameStatElement");
		GameObject obj = Instantiate(statElementPrefab);
		UIMainLobbyGrowthElement element = obj.GetComponent<UIMainLobbyGrowthElement>();
		element.transform.SetParent(parent);
		// SetParent keeps world placement by default, so local position, rotation and scale are
		// reset to match the parent.
		element.transform.localPosition = Vector3.zero;
		element.transform.localEulerAngles = Vector3.zero;
		element.transform.localScale = Vector3.one;

		return element;
	}

	private void UpdateStatElement(UIMainLobbyGrowthElement element, Stat stat)
	{
		bool isPurchasable = stat.CanBuy;
		bool isBought = stat.IsBought;

		Sprite sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", stat.Id));
		if (element.ElementId == 701000015ul)
		{
			print(CRAssetBundleManager.LoadedAssetBundles["ui@icon"].assetBundle.Contains("0701000015"));
		}

		// Cost types not handled below keep the Exp default.
		UIMainLobbyGrowthElement.RequireType requireType = UIMainLobbyGrowthElement.RequireType.Exp;
		switch (stat.costType)
		{
			case Stat.CostType.Exp:
			case Stat.CostType.ExpPowTwo:
			case Stat.CostType.ExpPowFour:
				requireType = UIMainLobbyGrowthElement.RequireType.Exp;
				break;
			case Stat.CostType.Gem:
				requireType = UIMainLobbyGrowthElement.RequireType.Gem;
				break;
			case Stat.CostType.Relic:
				requireType = UIMainLobbyGrowthElement.RequireType.Relic;
				break;
		}

		// At level zero or below, the base property value is shown instead of the levelled value.
		float statValue = stat.Level <= 0 ? stat.statProperty.value : stat.StatValue;

		// Scales a fraction for the description text, so 0.05 becomes 5.
		statValue *= 100f;
		element.UpdateElement(
			UIMainLobbyGrowthElement.ElementType.Stat,
			stat.Id,
			isPurchasable,
			string.Format("{0} Lv. {1}", stat.Name, stat.Level),
			string.Format(stat.Description, statValue),
			sprite,
			new UIMainLobbyGrowthElement.EventType[] { isBought ? UIMainLobbyGrowthElement.EventType.보상받기 : UIMainLobbyGrowthElement.EventType.강화하기 },
			new double[] { stat.Cost },
			new UIMainLobbyGrowthElement.RequireType[] { requireType },
			new bool[] { isPurchasable });

		// Slot 0 is marked maxed once the level reaches LevelLimit.
		element.UpdateSlotMax(0, stat.Level >= stat.LevelLimit);
	}
}
