/*
 * Builds and refreshes the lobby's pet list, split into four tabs by pet type. Awake finds the
 * four content panels and fills them once from GameData.Instance.Pets, keeping one element list
 * per type. OnEnable redraws everything, selects the first type A pet and passes its id to the
 * child Info view. ChangePetPanel points the scroll view at one type's panel, selects and redraws
 * its pets, then shows only that panel. Each redraw goes through UpdatePetElement, which derives
 * selected, owned, equipped and cost-type flags from the pet data and User.
 */
using System.Collections.Generic;

using thelab.mvc;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DG.Tweening;

public class UIMainLobbyPetPanelView : View
{
    #region Constants
    /// <summary>
    /// Each member matches one Pet.PetType tab and one content panel below.
    /// </summary>
    public enum PetPanelType
    {
        A,
        B,
        C,
        D
    }
    #endregion

    #region Variables
    /// <summary>
    /// Starts as A, the enum's default value; only ChangePetPanel changes it and applies panel
    /// visibility.
    /// </summary>
    private PetPanelType _activatedPanel;
    private ScrollRect _scrollRect;

    /// <summary>
    /// Id of the highlighted pet; stays 0 until OnEnable or ChangePetPanel picks the first element
    /// of a list.
    /// </summary>
    public ulong selectId;

    private RectTransform _aTypeContentPanel;
    /// <summary>
    /// Elements are stored in spawn order, which follows the enumeration order of
    /// GameData.Instance.Pets; index 0 is the pet selected by default.
    /// </summary>
    private List<UIMainLobbyPetElement> _aTypeElementList;

    private RectTransform _bTypeContentPanel;
    private List<UIMainLobbyPetElement> _bTypeElementList;

    private RectTransform _cTypeContentPanel;
    private List<UIMainLobbyPetElement> _cTypeElementList;

    private RectTransform _dTypeContentPanel;
    private List<UIMainLobbyPetElement> _dTypeElementList;
    #endregion

    #region Initializer
    private void Awake()
    {
        selectId = 0;

        _aTypeContentPanel = transform.Find("ContentPanel/UIContent/Scroll View/Viewport/ATypeContentPanel").GetComponent<RectTransform>();
        _aTypeElementList = new List<UIMainLobbyPetElement>();

        _bTypeContentPanel = transform.Find("ContentPanel/UIContent/Scroll View/Viewport/BTypeContentPanel").GetComponent<RectTransform>();
        _bTypeElementList = new List<UIMainLobbyPetElement>();

        _cTypeContentPanel = transform.Find("ContentPanel/UIContent/Scroll View/Viewport/CTypeContentPanel").GetComponent<RectTransform>();
        _cTypeElementList = new List<UIMainLobbyPetElement>();

        _dTypeContentPanel = transform.Find("ContentPanel/UIContent/Scroll View/Viewport/DTypeContentPanel").GetComponent<RectTransform>();
        _dTypeElementList = new List<UIMainLobbyPetElement>();

        _scrollRect = transform.Find("ContentPanel/UIContent/Scroll View").GetComponent<ScrollRect>();

        // Must run after the lists exist, since Initialize adds to them; elements are built once
        // per component lifetime, not on each enable.
        Initialize();
    }
    #endregion

    #region Observer
    private void OnEnable()
    {
        // UpdatePanel draws with the previous selectId; the first A element is redrawn below once
        // the new id is set.
        UpdatePanel();

        // Reads index 0 of the A list, so at least one type A pet must have been spawned before
        // the panel is enabled.
        selectId = _aTypeElementList[0].ElementId;

        // The Info child must carry a UIMainLobbyPetInfoView, which loads the same pet into the
        // detail area.
        transform.Find("Info").GetComponent<UIMainLobbyPetInfoView>().UpdateInfo(selectId);

        UpdatePetElement(_aTypeElementList[0], GameData.Instance.GetPet(selectId));
    }
    #endregion

    #region ElementsInitialize
    public void Initialize()
    {
        var pets = GameData.Instance.Pets;
        
        // Each entry's Value is a Pet, and its type decides which panel and list get the new
        // element.
        var enumerator = pets.GetEnumerator();

        while(enumerator.MoveNext())
        {
            if(enumerator.Current.Value.type == Pet.PetType.A)
            {
                var tempElement = SpawnPetElement(_aTypeContentPanel);
                UpdatePetElement(tempElement, enumerator.Current.Value);
                _aTypeElementList.Add(tempElement);
            }
            else if(enumerator.Current.Value.type == Pet.PetType.B)
            {
                var tempElement = SpawnPetElement(_bTypeContentPanel);
                UpdatePetElement(tempElement, enumerator.Current.Value);
                _bTypeElementList.Add(tempElement);
            }
            else if(enumerator.Current.Value.type == Pet.PetType.C)
            {
                var tempElement = SpawnPetElement(_cTypeContentPanel);
                UpdatePetElement(tempElement, enumerator.Current.Value);
                _cTypeElementList.Add(tempElement);
            }
            else
            {
                // Any type other than A, B or C goes to the D panel and list.
                var tempElement = SpawnPetElement(_dTypeContentPanel);
                UpdatePetElement(tempElement, enumerator.Current.Value);
                _dTypeElementList.Add(tempElement);
            }
        }
    }


    private UIMainLobbyPetElement SpawnPetElement(Transform parent)
    {
        // Loaded and instantiated once per spawn, so each pet in GameData gets its own element.
        var petElementPrefab = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/MainLobby/ElementPrefabs/UIMainLobbyPetElement");

        var tempObject = Instantiate(petElementPrefab);

        var tempElement = tempObject.GetComponent<UIMainLobbyPetElement>();

        // SetParent keeps world coordinates by default, so the local position, rotation and scale
        // are reset to place the element at the panel origin at unit scale.
        tempElement.transform.SetParent(parent);
        tempElement.transform.localPosition = Vector3.zero;
        tempElement.transform.localEulerAngles = Vector3.zero;
        tempElement.transform.localScale = Vector3.one;

        return tempElement;
    }
    #endregion

    #region Panel 
    public void ChangePetPanel(PetPanelType panelType)
    {
        Pet pet = null;

        switch (panelType)
        {
            case PetPanelType.A:
                _activatedPanel = PetPanelType.A;

                // The scroll view drags whatever RectTransform is its content, so the content must
                // follow the active panel.
                _scrollRect.content = _aTypeContentPanel;

                // An empty list leaves selectId unchanged and redraws nothing.
                if(_aTypeElementList.Count > 0)
                {
                    selectId = _aTypeElementList[0].ElementId;

                    for (int i = 0; i < _aTypeElementList.Count; i++)
                    {
                        // Each element's pet is looked up by id so the redraw shows the current
                        // level, equip and selection state.
                        GameData.Instance.Pets.TryGetValue(_aTypeElementList[i].ElementId, out pet);
                        UpdatePetElement(_aTypeElementList[i], pet);
                    }
                }

                break;
            case PetPanelType.B:
                _activatedPanel = PetPanelType.B;

                _scrollRect.content = _bTypeContentPanel;

                if (_bTypeElementList.Count > 0)
                {
                    selectId = _bTypeElementList[0].ElementId;

                    for (int i = 0; i < _bTypeElementList.Count; i++)
                    {
                        GameData.Instance.Pets.TryGetValue(_bTypeElementList[i].ElementId, out pet);
                        UpdatePetElement(_bTypeElementList[i], pet);
                    }
                }

                break;
            case PetPanelType.C:
                _activatedPanel = PetPanelType.C;

                _scrollRect.content = _cTypeContentPanel;

                if (_cTypeElementList.Count > 0)
                {
                    selectId = _cTypeElementList[0].ElementId;

                    for (int i = 0; i < _cTypeElementList.Count; i++)
                    {
                        GameData.Instance.Pets.TryGetValue(_cTypeElementList[i].ElementId, out pet);
                        UpdatePetElement(_cTypeElementList[i], pet);
                    }
                }

                break;
            case PetPanelType.D:
                _activatedPanel = PetPanelType.D;

                _scrollRect.content = _dTypeContentPanel;

                if (_dTypeElementList.Count > 0)
                {
                    selectId = _dTypeElementList[0].ElementId;

                    for (int i = 0; i < _dTypeElementList.Count; i++)
                    {
                        GameData.Instance.Pets.TryGetValue(_dTypeElementList[i].ElementId, out pet);
                        UpdatePetElement(_dTypeElementList[i], pet);
                    }
                }

                break;
            default:
                break;
        }

        // Runs after the switch so that only the chosen panel stays active.
        UpdatePanelVisible();
    }

    /// <summary>
    /// Redraws all four lists with the current selectId, without changing the tab or the selection.
    /// </summary>
    public void UpdatePanel()
    {
        Pet pet = null;

        for (int i = 0; i < _aTypeElementList.Count; i++)
        {
            GameData.Instance.Pets.TryGetValue(_aTypeElementList[i].ElementId, out pet);
            UpdatePetElement(_aTypeElementList[i], pet);
        }

        for (int i = 0; i < _bTypeElementList.Count; i++)
        {
            GameData.Instance.Pets.TryGetValue(_bTypeElementList[i].ElementId, out pet);
            UpdatePetElement(_bTypeElementList[i], pet);
        }

        for (int i = 0; i < _cTypeElementList.Count; i++)
        {
            GameData.Instance.Pets.TryGetValue(_cTypeElementList[i].ElementId, out pet);
            UpdatePetElement(_cTypeElementList[i], pet);
        }

        for (int i = 0; i < _dTypeElementList.Count; i++)
        {
            GameData.Instance.Pets.TryGetValue(_dTypeElementList[i].ElementId, out pet);
            UpdatePetElement(_dTypeElementList[i], pet);
        }
    }
    #endregion

    #region Update Element
    private void UpdatePetElement(UIMainLobbyPetElement element, Pet pet) // 펫 엘리먼트를 업데이트
    {
        // Comparing petId with selectId highlights only the element whose id was selected.
        var isSelected = selectId == pet.petId;
        var isLevelZero = 0 == pet.Level;
        // EquippedPetArray is indexed by the pet type's enum value and holds the equipped petId
        // for that type.
        var isEquipped = pet.petId == User.Instance.EquippedPetArray[(int)pet.type];
        var isPetCoinType = pet.costType == Pet.CostType.PetCoin;

        // A level 0 pet gets an empty level label and the isLevelZero flag, while level 3 shows
        // "lv 3". The icon path pads petId to ten digits, so 42 gives UI/Icon/0000000042.
        element.UpdateElement(UIMainLobbyPetElement.ElementType.Pet, pet.petId, isSelected, isEquipped, pet.name,
            !isLevelZero ? "lv " + pet.Level : string.Empty, LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>
                                                                           (string.Format("UI/Icon/{0:D10}", pet.petId)), pet.Cost, isLevelZero, isPetCoinType);
    }
    #endregion

    #region UI Visible
    private void UpdatePanelVisible()
    {
        // Afterwards exactly one panel is active, the one matching _activatedPanel.
        _aTypeContentPanel.gameObject.SetActive(_activatedPanel == PetPanelType.A);
        _bTypeContentPanel.gameObject.SetActive(_activatedPanel == PetPanelType.B);
        _cTypeContentPanel.gameObject.SetActive(_activatedPanel == PetPanelType.C);
        _dTypeContentPanel.gameObject.SetActive(_activatedPanel == PetPanelType.D);
    }
    #endregion
}
