/*
 * Builds and refreshes the costume collection screen. Every costume definition is sorted into one
 * of four rarity lists, each with its own content panel under one shared scroll view. Start spawns
 * one element per costume and selects the first common one; after that, OnEnable,
 * ChangeCostumePanel and UpdatePanel redraw the elements through UpdateCostumeElement. That method
 * also tallies unlocked costumes per rarity into enableCount, so each redraw pass zeroes the
 * counts first. UpdateCountText then shows the active panel's tally against the size of its list.
 */
using System.Collections.Generic;
using LorsaRio.AssetBundles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 의상 패널 VIEW
/// </summary>
public class UIMainLobbyCostumePanelView : thelab.mvc.View<MainLobbyApplication>
{
    /// <summary>
    /// 의상 유형 선택
    /// </summary>
    public enum CostumePanelType
    {
        /// <summary>
        /// These values double as indices into enableCount, alongside (int)Costume.RarityType in
        /// UpdateCostumeElement, so both enums must keep the same order: Common 0, Premium 1, Rare
        /// 2, Legend 3.
        /// </summary>
        Common,
        Premium,
        Rare,
        Legend
    }

    /// <summary>
    /// Defaults to Common (0) until ChangeCostumePanel runs; UpdatePanelVisible and UpdateCountText
    /// both key off this value.
    /// </summary>
    CostumePanelType _activatedPanel;

    ScrollRect _scrollRect;
    
    /// <summary>
    /// Unlocked-costume counts, one slot per rarity; they only ever increase inside
    /// UpdateCostumeElement, which is why every redraw pass resets them first.
    /// </summary>
    public int[] enableCount;

    /// <summary>
    /// Id of the highlighted costume; it stays 0 until Initialize picks the first common element.
    /// </summary>
    public ulong selectId;

    RectTransform _commonContentPanel;
    List<UIMainLobbyCostumeElement> _commonElementList;

    RectTransform _premiumContentPanel;
    List<UIMainLobbyCostumeElement> _premiumElementList;

    RectTransform _rareContentPanel;
    List<UIMainLobbyCostumeElement> _rareElementList;

    RectTransform _legendContentPanel;
    List<UIMainLobbyCostumeElement> _legendElementList;

    TextMeshProUGUI _countText;

    private void Awake()
    {
        selectId = 0;
        // Sized from the enum, which gives four slots for the current four types.
        enableCount = new int[System.Enum.GetValues(typeof(CostumePanelType)).Length];

        _commonContentPanel = transform.Find("ContentPanel/UIContent/Scroll View/Viewport/CommonContentPanel").GetComponent<RectTransform>();
        _commonElementList = new List<UIMainLobbyCostumeElement>();

        _premiumContentPanel = transform.Find("ContentPanel/UIContent/Scroll View/Viewport/PremiumContentPanel").GetComponent<RectTransform>();
        _premiumElementList = new List<UIMainLobbyCostumeElement>();

        _rareContentPanel = transform.Find("ContentPanel/UIContent/Scroll View/Viewport/RareContentPanel").GetComponent<RectTransform>();
        _rareElementList = new List<UIMainLobbyCostumeElement>();

        _legendContentPanel = transform.Find("ContentPanel/UIContent/Scroll View/Viewport/LegendContentPanel").GetComponent<RectTransform>();
        _legendElementList = new List<UIMainLobbyCostumeElement>();
        
        // All four content panels share this one ScrollRect; ChangeCostumePanel swaps which panel
        // it scrolls.
        _scrollRect = transform.Find("ContentPanel/UIContent/Scroll View").GetComponent<ScrollRect>();

        _countText = transform.Find("ContentPanel/UIContent/CountText").GetComponent<TextMeshProUGUI>();
    }

    private void Start()
    {
        // Unity calls OnEnable before Start on first activation, so the first UpdatePanel runs
        // against empty lists and only sets the count text to zero of zero.
        InitString();
        Initialize();
    }

    private void OnEnable()
    {
        UpdatePanel();
    }
    
    /// <summary>
    /// 각 의상 유형별 이름 초기화
    /// </summary>
    void InitString()
    {
        transform.Find("ContentPanel/ToggleGroupTypeTab/ToggleCommon/Text").
            GetComponent<TextMeshProUGUI>().text = GameData.Instance.GetString(100010026);

        transform.Find("ContentPanel/ToggleGroupTypeTab/TogglePremium/Text").
            GetComponent<TextMeshProUGUI>().text = GameData.Instance.GetString(100010027);
        
        transform.Find("ContentPanel/ToggleGroupTypeTab/ToggleRare/Text").
            GetComponent<TextMeshProUGUI>().text =  GameData.Instance.GetString(100010028);
        
        transform.Find("ContentPanel/ToggleGroupTypeTab/ToggleLegend/Text").
            GetComponent<TextMeshProUGUI>().text =  GameData.Instance.GetString(100010029);
    }
    
    /// <summary>
    /// 커스텀 초기화
    /// </summary>
    void Initialize()
    {
        //Informations
        Dictionary<ulong,Costume> costumes = GameData.Instance.Costumes;

        // Dictionary enumeration order decides the element order within each panel and which
        // common costume comes first; any rarity that is not Common, Premium or Rare goes into the
        // legend list.
        using (var e = costumes.GetEnumerator())
        {
            while (e.MoveNext())
            {
                if (e.Current.Value.Rarity == Costume.RarityType.Common)
                {
                    UIMainLobbyCostumeElement element = SpawnCostumeElement(_commonContentPanel);
            
                    UpdateCostumeElement(element, e.Current.Value);
            
                    _commonElementList.Add(element);
                }
                else if (e.Current.Value.Rarity == Costume.RarityType.Premium)
                {
                    UIMainLobbyCostumeElement element = SpawnCostumeElement(_premiumContentPanel);
            
                    UpdateCostumeElement(element, e.Current.Value);
            
                    _premiumElementList.Add(element);
                }
                else if (e.Current.Value.Rarity == Costume.RarityType.Rare)
                {
                    UIMainLobbyCostumeElement element = SpawnCostumeElement(_rareContentPanel);
            
                    UpdateCostumeElement(element, e.Current.Value);
            
                    _rareElementList.Add(element);
                }
                else
                {
                    UIMainLobbyCostumeElement element = SpawnCostumeElement(_legendContentPanel);
            
                    UpdateCostumeElement(element, e.Current.Value);
            
                    _legendElementList.Add(element);
                }
            }
        }
        
        // Needs at least one common costume; the first one becomes the selection, and the info
        // child view is filled for it.
        selectId = _commonElementList[0].ElementId;
        
        UpdateCountText();
        
        transform.Find("Info").GetComponent<UIMainLobbyCostumeInfoView>().UpdateInfo(selectId);
        // This element was drawn before selectId was set, so it is redrawn here to show its
        // selected state.
        UpdateCostumeElement(_commonElementList[0],GameData.Instance.GetCostume(selectId));
    }

    /// <summary>
    /// 의상 요소 생성
    /// </summary>
    UIMainLobbyCostumeElement SpawnCostumeElement(Transform parent)
    {
        // Each call instantiates a fresh copy of the preloaded prefab. SetParent keeps the world
        // transform by default, so local position, rotation and scale are reset afterwards to seat
        // the element at the parent's origin.
        GameObject originPrefab = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/MainLobby/ElementPrefabs/UIMainLobbyCostumeElement");
        GameObject createObject = Object.Instantiate(originPrefab);

        UIMainLobbyCostumeElement element = createObject.GetComponent<UIMainLobbyCostumeElement>();

        element.transform.SetParent(parent);
        element.transform.localPosition = Vector3.zero;
        element.transform.localEulerAngles = Vector3.zero;
        element.transform.localScale = Vector3.one;

        return element;
    }

    /// <summary>
    /// 의상 유형별 변경
    /// </summary>
    /// <param name="panelType"></param>
    public void ChangeCostumePanel(CostumePanelType panelType)
    {
        // Every count is zeroed but only the chosen panel's elements are redrawn, so afterwards
        // only that panel's slot holds a count, and that is the slot UpdateCountText reads.
        for (int i = 0; i < System.Enum.GetValues(typeof(CostumePanelType)).Length; i++)
        {
            enableCount[i] = 0;
        }
        
        switch (panelType)
        {
            case CostumePanelType.Common:
                _activatedPanel = CostumePanelType.Common;
                _scrollRect.content = _commonContentPanel;

                if (_commonElementList.Count > 0)
                {
                    // Switching tabs moves the selection to the panel's first element, which the
                    // loop below then draws as selected; an empty list keeps the previous
                    // selectId.
                    selectId = _commonElementList[0].ElementId;
                    
                    for (int i = 0; i < _commonElementList.Count; ++i)
                    {
                        UpdateCostumeElement(_commonElementList[i],GameData.Instance.GetCostume(_commonElementList[i].ElementId));
                    }
                }
                break;
            case CostumePanelType.Premium:
                _activatedPanel = CostumePanelType.Premium;
                _scrollRect.content = _premiumContentPanel;

                if (_premiumElementList.Count > 0)
                {
                    selectId = _premiumElementList[0].ElementId;
                    
                    for (int i = 0; i < _premiumElementList.Count; ++i)
                    {
                        UpdateCostumeElement(_premiumElementList[i],GameData.Instance.GetCostume(_premiumElementList[i].ElementId));
                    }
                }
                break;
            case CostumePanelType.Rare:
                _activatedPanel = CostumePanelType.Rare;
                _scrollRect.content = _rareContentPanel;

                if (_rareElementList.Count > 0)
                {
                    selectId = _rareElementList[0].ElementId;
                    
                    for (int i = 0; i < _rareElementList.Count; ++i)
                    {
                        UpdateCostumeElement(_rareElementList[i],GameData.Instance.GetCostume(_rareElementList[i].ElementId));
                    }
                }
                break;
            case CostumePanelType.Legend:
                _activatedPanel = CostumePanelType.Legend;
                _scrollRect.content = _legendContentPanel;

                if (_legendElementList.Count > 0)
                {
                    selectId = _legendElementList[0].ElementId;
                    
                    for (int i = 0; i < _legendElementList.Count; ++i)
                    {
                        UpdateCostumeElement(_legendElementList[i],GameData.Instance.GetCostume(_legendElementList[i].ElementId));
                    }
                }
                break;
        }

        // Shows only the chosen content panel and refreshes the count text for it.
        UpdatePanelVisible();
    }

    /// <summary>
    /// 패널 업데이트
    /// </summary>
    public void UpdatePanel()
    {
        // Redraws all four lists, so after this pass every enableCount slot is current, not just
        // the active one.
        Costume costume = null;

        for (int i = 0; i < System.Enum.GetValues(typeof(CostumePanelType)).Length; i++)
        {
            enableCount[i] = 0;
        }

        for (int i = 0; i < _commonElementList.Count; ++i)
        {
            // The same local variable is reused for every element; each TryGetValue call
            // overwrites it.
            GameData.Instance.Costumes.TryGetValue(_commonElementList[i].ElementId, out costume);
            UpdateCostumeElement(_commonElementList[i], costume);
        }

        for (int i = 0; i < _premiumElementList.Count; ++i)
        {
            GameData.Instance.Costumes.TryGetValue(_premiumElementList[i].ElementId, out costume);
            UpdateCostumeElement(_premiumElementList[i], costume);
        }

        for (int i = 0; i < _rareElementList.Count; ++i)
        {
            GameData.Instance.Costumes.TryGetValue(_rareElementList[i].ElementId, out costume);
            UpdateCostumeElement(_rareElementList[i], costume);
        }

        for (int i = 0; i < _legendElementList.Count; ++i)
        {
            GameData.Instance.Costumes.TryGetValue(_legendElementList[i].ElementId, out costume);
            UpdateCostumeElement(_legendElementList[i], costume);
        }

        UpdateCountText();
    }

    /// <summary>
    /// 의상 요소 업데이트
    /// </summary>
    void UpdateCostumeElement(UIMainLobbyCostumeElement element, Costume costume)
    {
        // A Level above zero means unlocked; a costume at Level 0 is drawn locked and adds nothing
        // to enableCount.
        bool isUnlocked = 0 < costume.Level;
        bool isSelected = (selectId == costume.Id);

        bool isEquipped = false;

        // Scans every equipped id and ORs the matches together, so the costume counts as equipped
        // if any one id matches.
        foreach (var activeCostumeId in app.model.User.EquippedCostumeIds)
        {
            isEquipped |= (costume.Id == activeCostumeId);
        }

        if (isUnlocked)
        {
            // Indexed by the costume's rarity, not by the active panel, so a pass over several
            // lists fills several slots.
            ++enableCount[(int)costume.Rarity];
        }

        UserCostume userCostume = app.model.User.GetUserCostume(costume.Id);

        string extraText = string.Empty;
        
        // Spare copies add a cyan count to the level label: Level 3 with extraQuantity 2 gives "Lv
        // 3<color=#00FFFF> (2)".
        if (userCostume != null && userCostume.extraQuantity > 0)
        {
            extraText = "<color=#00FFFF> (" + userCostume.extraQuantity + ")";
        }
        
        element.UpdateElement(UIMainLobbyCostumeElement.ElementType.Costume,
            costume.Id,
            isSelected,
            isEquipped,
            costume.Name,
            isUnlocked,
            string.Format("Lv {0}",costume.Level) + extraText,
            CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", costume.Id)));
    }

    /// <summary>
    /// 패널 오브젝트 활성화
    /// </summary>
    void UpdatePanelVisible()
    {
        // Exactly one content panel ends up active, the one matching _activatedPanel.
        _commonContentPanel.gameObject.SetActive(_activatedPanel == CostumePanelType.Common);
        _premiumContentPanel.gameObject.SetActive(_activatedPanel == CostumePanelType.Premium);
        _rareContentPanel.gameObject.SetActive(_activatedPanel == CostumePanelType.Rare);
        _legendContentPanel.gameObject.SetActive(_activatedPanel == CostumePanelType.Legend);

        UpdateCountText();
    }

    /// <summary>
    /// 카운트 텍스트 업데이트
    /// </summary>
    void UpdateCountText()
    {
        // max is the size of the active rarity's list; for Rare with 3 unlocked out of 8 elements,
        // the format receives 3 and 8.
        int max = 0;
        switch (_activatedPanel)
        {
            case CostumePanelType.Common:
                max = _commonElementList.Count;
                break;
            case CostumePanelType.Premium:
                max = _premiumElementList.Count;
                break;
            case CostumePanelType.Rare:
                max = _rareElementList.Count;
                break;
            case CostumePanelType.Legend:
                max = _legendElementList.Count;
                break;
        }

        _countText.text = OMTUtility.GetGameStringFormat(100010025, enableCount[(int)_activatedPanel], max);
    }
}
