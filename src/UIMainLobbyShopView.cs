/*
 * Shows the shop window with the user's exp and currency totals and a list of package rows for the
 * selected tab. Each time the window is enabled, it pushes an exit handler onto ExitFunctionStack
 * and refreshes the panel. It pops that handler when disabled, so pushes and pops stay paired.
 * UpdateShopPanel reuses row views across tabs, creating them only when a tab needs more rows than
 * have been built so far. Tab toggles change _currentPage and trigger a refresh.
 */
using LorsaRio.AssetBundles;
using System.Collections.Generic;
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIMainLobbyShopView : View<MainLobbyApplication>
{
    private Transform _contentPanelTransform; //엘리먼트 프리팹을 가질 트랜스폼
    private GameObject _elementPrefabObject; //붙일 엘리먼트 프리팹
    private Toggle[] _toggles; //토글 들
    private TextMeshProUGUI _expText;
    private TextMeshProUGUI _gemText;
    private TextMeshProUGUI _blueGemText;
    private int _currentPage;

    private List<UIMainLobbyShopElementView> _elements = new List<UIMainLobbyShopElementView>(); //만들어진 콘텐츠들

    private void Awake()
    {
        _expText = transform.Find("Window/CurrentInfoPanel/ExpPanel/Text").GetComponent<TextMeshProUGUI>();
        _gemText = transform.Find("Window/CurrentInfoPanel/GemPanel/Text").GetComponent<TextMeshProUGUI>();
        _blueGemText = transform.Find("Window/CurrentInfoPanel/BlueGemPanel/Text").GetComponent<TextMeshProUGUI>();
        _contentPanelTransform = transform.Find("Window/ShopContentPanel/Scroll View/Viewport/Content");
        _elementPrefabObject = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/MainLobby/ElementPrefabs/UIShopItemElement");
        Transform toggleGroup = transform.Find("Window/ToggleGroupTypeTab");
        _toggles = new Toggle[toggleGroup.childCount];

        for (int i = 0; i < _toggles.Length; ++i)
        {
            _toggles[i] = toggleGroup.GetChild(i).GetComponent<Toggle>();
        }
    }

    private void OnEnable()
    {
        //Prev, Bind To Exit Button
        app.model.ExitFunctionStack.Push(() =>
        {
            Notify("lobby.personalagit.exit.button@click");
        });
        UpdateShopPanel();
    }

    private void OnDisable()
    {
        app.model.ExitFunctionStack.Pop();
    }

    public void UpdateShopPanel()
    {
        _expText.text = DoubleToString.ToSuffixString(app.model.User.Exp);
        _gemText.text = app.model.User.Gem.ToString("0");
        _blueGemText.text = app.model.User.BlueGem.ToString("0");
        _blueGemText.transform.parent.gameObject.SetActive(false); // off for release
        var snList = app.model.GameData.GetShopPackageIds(_currentPage, false);

        // Rows beyond the current tab's package count are hidden, not destroyed, so a later tab
        // with more packages can reuse them.
        for (int i = 0; i < _elements.Count; ++i)
        {
            _elements[i].gameObject.SetActive(i < snList.Count);
        }

        for (int i = 0; i < snList.Count; ++i)
        {
            ShopPackageItem item = app.model.GameData.GetShopPackage(snList[i]);

            if (_elements.Count <= i)
            {
                //엘리먼트가 없으면 생성
                GameObject element = Instantiate(_elementPrefabObject);
                UIMainLobbyShopElementView script = element.GetComponent<UIMainLobbyShopElementView>();
                //요소 붙이고 뷰 리스트에 등록
                script.transform.SetParent(_contentPanelTransform);
                script.transform.localPosition = Vector3.zero;
                script.transform.eulerAngles = Vector3.zero;
                script.transform.localScale = Vector3.one;
                _elements.Add(script);
            }

            _elements[i].UpdateShopElement(item);
        }
    }

    public void OnChangedPageToggle()
    {
        // The last toggle that is on sets the page. If none is on, the page stays as it was.
        for (int i = 0; i < _toggles.Length; ++i)
        {
            if (_toggles[i].isOn)
            {
                _currentPage = i;
            }
        }

        UpdateShopPanel();
    }

    /// <summary>
    /// This only turns the toggle on. The page and the panel change only when OnChangedPageToggle
    /// runs.
    /// </summary>
    public void ChangePage(int pageIndex)
    {
        _toggles[pageIndex].isOn = true;
    }
}
