/*
 * Runs the gift box shop panel. Awake finds the window, the back button, the open effect, and the
 * four box and four coin-text children by name and order, and UpdatePanel fills them from the
 * user's coin counts. Slot i pairs the i-th coin type (in wood, bronze, silver, gold order) with
 * GiftboxRequireCoins[i] and box i. Opening a box goes through a confirmation alert and then the
 * controller. ShowOpenEffect replaces the window with the reward icon, and the next enable
 * restores the window.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using thelab.mvc;
using LorsaRio.AssetBundles;

public class UIMainLobbyGiftPanelView : View<MainLobbyApplication>
{
    private Transform _windowTransform;
    private Transform _backButtonTransform;
    private Transform _openEffectTransform;
    private Image _openEffectItemImage;

    private UIMainLobbyGiftboxView[] _giftBoxes;

    private TextMeshProUGUI[] _currentCoinTexts;

    private int[] _currentCoins;
    private int _index;

    private void Awake()
    {
        _windowTransform = transform.Find("Window");
        _backButtonTransform = transform.Find("BackButton");
        _openEffectTransform = transform.Find("OpenEffect");
        _openEffectTransform.gameObject.SetActive(false);
        _openEffectItemImage = _openEffectTransform.Find("ItemImage").GetComponent<Image>();

        var giftBoxParent = _windowTransform.Find("GiftboxPanel");
        _giftBoxes = new UIMainLobbyGiftboxView[4];
        for (int i = 0; i < 4; i++)
        {
            _giftBoxes[i] = giftBoxParent.GetChild(i).GetComponent<UIMainLobbyGiftboxView>();
        }

        var currentCoinParent = _windowTransform.Find("CurrentCoinPanel");
        _currentCoinTexts = new TextMeshProUGUI[4];
        for (int i = 0; i < 4; i++)
        {
            _currentCoinTexts[i] = currentCoinParent.GetChild(i).GetComponentInChildren<TextMeshProUGUI>(true);
        }

        _currentCoins = new int[4];
    }

    private void OnEnable()
    {
        // Each enable pushes one exit action and each disable pops one, which keeps the shared
        // exit stack balanced across show and hide.
        app.model.ExitFunctionStack.Push(new UnityEngine.Events.UnityAction(() => { Notify("lobby.personalagit.exit.button@click"); }));
        _windowTransform.gameObject.SetActive(true);
        _backButtonTransform.gameObject.SetActive(true);
        UpdatePanel();
    }
    private void OnDisable()
    {
        app.model.ExitFunctionStack.Pop();
    }

    public void UpdatePanel()
    {
        _currentCoins[0] = app.model.User.GetQuantityOfItem(Item.WoodCoinId);
        _currentCoins[1] = app.model.User.GetQuantityOfItem(Item.BronzeCoinId);
        _currentCoins[2] = app.model.User.GetQuantityOfItem(Item.SilverCoinId);
        _currentCoins[3] = app.model.User.GetQuantityOfItem(Item.GoldCoinId);
        _currentCoinTexts[0].text = _currentCoins[0].ToString();
        _currentCoinTexts[1].text = _currentCoins[1].ToString();
        _currentCoinTexts[2].text = _currentCoins[2].ToString();
        _currentCoinTexts[3].text = _currentCoins[3].ToString();

        for (int i = 0; i < _giftBoxes.Length; i++)
        {
            int currentCoin = _currentCoins[i];
            int reqCoin = GameData.GiftboxRequireCoins[i];
            int possessCount = app.model.GetNotOwnedCostumeList((Costume.RarityType)i).Count;
            _giftBoxes[i].UpdateGiftboxPanel(GameData.GiftboxRequireCoins[i]);
            // A box is purchasable once the coins held reach the cost. For example, 5 coins held
            // against 5 required enables it, but 4 do not.
            _giftBoxes[i].SetPurchasable(currentCoin >= reqCoin);
        }
    }

    public void OpenGiftbox(int index)
    {
        // The index is stored because the alert callback takes no argument; InvokeOpenGiftbox
        // reads it when the player confirms.
        _index = index;
        OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000176), OMTUtility.GetGameString(105000177),InvokeOpenGiftbox);
    }

    public void InvokeOpenGiftbox()
    {
        app.controller.ShowGiftBox(_index);
    }

    public void ShowOpenEffect(ulong costumeId)
    {
        // D10 zero-pads the id to ten digits, so id 42 loads "UI/Icon/0000000042".
        var itemSprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/" + costumeId.ToString("D10"));
        _openEffectItemImage.sprite = itemSprite;
        _windowTransform.gameObject.SetActive(false);
        _backButtonTransform.gameObject.SetActive(false);
        _openEffectTransform.gameObject.SetActive(true);
    }
}
