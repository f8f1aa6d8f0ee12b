/*
 * Controls the lobby menu panel and the sub-windows opened from it, keeping back-button handling
 * on the model's shared exit stack. Opening the panel pushes one back handler, and each sub-window
 * pushes another. Every back press closes the topmost level and pops one entry. Sub-window prefabs
 * are loaded by name once and then reused from a dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using thelab.mvc;
using LorsaRio.AssetBundles;

public class UIMainLobbyMenuPanelView : View<MainLobbyApplication>
{
    private Transform _window;
    private Transform _subWindow;

    private Transform _subWindowChild;
    public Transform SubWindowChild{
        get{
            return _subWindowChild;
        }
    }

    private Dictionary<string, GameObject> _windowResourceContainer = new Dictionary<string, GameObject>();

    private Transform _couponButtonTransform;

    private void Awake()
    {
        _window = transform.Find("Window");
        _subWindow = transform.Find("SubWindow");
        _couponButtonTransform = _window.Find("Buttons/Coupon");
        if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)//모바일 쿠폰 없앰
        {
            _couponButtonTransform.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        app.model.ExitFunctionStack.Push(new UnityEngine.Events.UnityAction(OnClickBackButton));
    }

    public void SetVisibleMenuWindow(bool visible)
    {
        _window.gameObject.SetActive(visible);
    }

    public void ShowSubMenuWindow(string windowName)
    {
        if(!_windowResourceContainer.ContainsKey(windowName))
        {
            // A failed load is cached as well, so later requests for that name return at once
            // without retrying.
            _windowResourceContainer.Add(windowName, CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/MainLobby/MenuChild/" + windowName));
        }
        if (_windowResourceContainer[windowName] == null)
            return;
        SetVisibleMenuWindow(false);
        var windowInstance = Instantiate(_windowResourceContainer[windowName]);
        windowInstance.transform.SetParent(_subWindow);
        windowInstance.transform.localPosition = Vector3.zero;
        windowInstance.transform.localScale = Vector3.one;
        RectTransform instanceRectTransform = windowInstance.GetComponent<RectTransform>();
        // Full-stretch anchors with a zero size delta make the instance fill the sub-window.
        instanceRectTransform.anchorMin = Vector2.zero;
        instanceRectTransform.anchorMax = Vector2.one;
        instanceRectTransform.anchoredPosition = Vector2.zero;
        instanceRectTransform.sizeDelta = Vector2.zero;
        _subWindowChild = windowInstance.transform;
        app.model.ExitFunctionStack.Push(new UnityEngine.Events.UnityAction(OnClickBackButton));
    }
    
    public void OnClickBackButton()
    {
        // Unity's overloaded null check treats the destroyed child as null. As a result, after a
        // sub-window closes, the next back press hides the panel itself.
        if(_subWindowChild != null)
        {
            CloseSubMenuWindow();
        }
        else
        {
            app.view.BackgroundWall.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
        // Pops the entry that was pushed by whichever level was just closed.
        app.model.ExitFunctionStack.Pop();
    }

    public void CloseSubMenuWindow()
    {
        SetVisibleMenuWindow(true);
        Destroy(_subWindowChild.gameObject);
    }
}
