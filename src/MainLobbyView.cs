/*
 * Root view of the main lobby scene. Awake finds each sub-panel by a fixed child path, stores it
 * in a property for controllers, and starts the panels hidden. Start and Update post system
 * messages through OMTUtility. Start covers the tutorial, first entry, giftbox coins and VIP
 * level. Update covers login-time checkpoints and an hourly repeat of the coin and VIP reminders,
 * timed from DummyServer timestamps. The loading panel canvas is switched only by ShowLoadingPanel
 * and HideLoadingPanel.
 */
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;
using System;

public class MainLobbyView : GameView<MainLobbyApplication>
{
    private UIUserInfoHudView _hudView = null;

    public UIUserInfoHudView HUDView
    {
        // The view is resolved through Assert on first read and cached in the field, so later
        // reads reuse the stored reference.
        get { return _hudView = this.Assert(_hudView, false); }
    }


    /// <summary>
    /// 게시물 View
    /// </summary>
    private UIUserInfoPostView _postView;

    public UIUserInfoPostView PostView
    {
        get { return _postView = this.Assert(_postView, false); }
    }


    public System.Action OnAlertUpdate;
	public PetLobby petLobby { get; set; }
	public AlbumLobby albumLobby { get; set; }
	public UIMainLobbyMissionPanelView missionPanelView { get; set; }
	public UIMainLobbyVipPanelView vipPanelView { get; set; }
	public UIMainLobbyMenuPanelView menuPanelView { get; set; }
    public UIMainLobbyAgitView AgitView { get; set; }


    /// <summary>
    /// 인앱 결제기 View
    /// </summary>
	InAppPurchaserView _iapView;

	public InAppPurchaserView IapView
	{
		get { return _iapView; }
	}

	public UIMainLobbyCharacterSelector characterSelectView { get; set; }
    public TutorialView tutorialView { get; set; }
	public Transform VipButton { get; set; }
	public TMPro.TextMeshProUGUI VipButtonText { get; set; }
    public Transform BackgroundWall { get; private set; }
	public UIInventoryView InventoryView { get; set; }
    public UIMainLobbyGiftPanelView GiftPanel { get; private set; }
    public UIMainLobbyShopView ShopPanel { get; private set; }
    public UIMainLobbyAdsView AdsPanel { get; private set; }
    public Transform EnvironmentEffectTransform { get; private set; }


    Canvas _loadingPanelCanvas;


	/// <summary>
	/// Static, so the three flags outlive this view and a reload of the lobby scene. Each login
	/// reminder is shown at most once while the process runs.
	/// </summary>
	private static bool[] _loginCheckPoints = new bool[3];
	private double _oneHour = 3600;

	protected override void Awake()
	{
		base.Awake();

		// Each lookup assumes the path exists. A renamed or moved child makes Find return null,
		// and GetComponent then throws during Awake.
		petLobby = transform.Find("UI Canvas/PetLobby").GetComponent<PetLobby>();
		albumLobby = transform.Find("UI Canvas/Album").GetComponent<AlbumLobby>();
		missionPanelView = transform.Find("UI Canvas/MainLobby/UIMissionPanel").GetComponent<UIMainLobbyMissionPanelView>();
		vipPanelView = transform.Find("UI Canvas/MainLobby/UIVipPanel").GetComponent<UIMainLobbyVipPanelView>();
		menuPanelView = transform.Find("UI Canvas/MainLobby/UIMenuPanel").GetComponent<UIMainLobbyMenuPanelView>();
		characterSelectView = transform.Find("UI Canvas/MainLobby/CharacterSelectPanel").GetComponent<UIMainLobbyCharacterSelector>();
		VipButton = transform.Find("UI Canvas/MainLobby/LobbyVipButton").GetComponent<Transform>();
		VipButtonText = transform.Find("UI Canvas/MainLobby/LobbyVipButton/CurrentIcon/Text").GetComponent<TMPro.TextMeshProUGUI>();
        BackgroundWall = transform.Find("UI Canvas/MainLobby/BackgroundWall");
        // Added at runtime rather than found, so Start can call TutorialStart on it in the same
        // scene load.
        tutorialView = gameObject.AddComponent<TutorialView>();
		InventoryView = transform.Find("UI Canvas/Inventory").GetComponent<UIInventoryView>();
        GiftPanel = transform.Find("UI Canvas/UIGiftboxPanel").GetComponent<UIMainLobbyGiftPanelView>();
        ShopPanel = transform.Find("UI Canvas/UIShopPanel").GetComponent<UIMainLobbyShopView>();
        AgitView = transform.Find("UI Canvas/MainLobby/AgitPanel").GetComponent<UIMainLobbyAgitView>();
        AdsPanel = transform.Find("UI Canvas/UIAdsPanel").GetComponent<UIMainLobbyAdsView>();

		// Every sub-panel starts inactive. Panels such as the pet lobby push onto the exit stack
		// only in OnEnable, so the stack stays empty until one is opened.
		petLobby.gameObject.SetActive(false);
		missionPanelView.gameObject.SetActive(false);
		vipPanelView.gameObject.SetActive(false);
		menuPanelView.gameObject.SetActive(false);
		albumLobby.gameObject.SetActive(false);
        BackgroundWall.gameObject.SetActive(false);
		InventoryView.gameObject.SetActive(false);
        GiftPanel.gameObject.SetActive(false);
        ShopPanel.gameObject.SetActive(false);
        AgitView.gameObject.SetActive(false);
        AdsPanel.gameObject.SetActive(false);

        EnvironmentEffectTransform = transform.Find("EnvironmentEffect");

        UpdateDayNight();

        _iapView = gameObject.AddComponent<InAppPurchaserView>();
        UnityEngine.EventSystems.EventSystem eventSystem = UnityEngine.Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
        // Drag threshold set to 0.2 inch in pixels: at 320 dpi that is 64 px. If Screen.dpi
        // reports 0 the event system keeps its own threshold.
        if (Screen.dpi > 0)
        {
            eventSystem.pixelDragThreshold = (int)(Screen.dpi * 0.2f);
        }


        // The loading canvas is found last and hidden. Until Awake reaches this line,
        // ShowLoadingPanel and HideLoadingPanel would fail on a null field.
        _loadingPanelCanvas = transform.Find("LoadingPanelCanvas").GetComponent<Canvas>();
        _loadingPanelCanvas.gameObject.SetActive(false);
    }

    void Start()
    {
        // Slot 1 of IsTutorialClear decides whether the general tutorial runs. It starts on each
        // lobby entry until that slot is set.
        if (User.Instance.IsTutorialClear[1] == false)
        {
            tutorialView.TutorialStart(TutorialView.TutorialEvent.Type.General);
        }

        // FirstEnter is static on the model, so these two messages appear only on the first lobby
        // entry while the process runs.
        if (MainLobbyModel.FirstEnter == false)
        {
            OMTUtility.ShowSystemMessage(GameData.Instance.Strings[105050006]);
            OMTUtility.ShowSystemMessage(GameData.Instance.Strings[105050007]);
            MainLobbyModel.FirstEnter = true;
        }

        // Shows the reminder if any of the four costume coin counts reaches its giftbox cost, as
        // opening the box needs.
        if (User.Instance.GetQuantityOfItem(Item.CostumeCoinIds[0]) >= GameData.GiftboxRequireCoins[0] ||
            User.Instance.GetQuantityOfItem(Item.CostumeCoinIds[1]) >= GameData.GiftboxRequireCoins[1] ||
            User.Instance.GetQuantityOfItem(Item.CostumeCoinIds[2]) >= GameData.GiftboxRequireCoins[2] ||
            User.Instance.GetQuantityOfItem(Item.CostumeCoinIds[3]) >= GameData.GiftboxRequireCoins[3])
        {
            OMTUtility.ShowSystemMessage(GameData.Instance.Strings[105050003]);
        }
        
        if (User.Instance.VipLevel <= 2)
        {
            OMTUtility.ShowSystemMessage(GameData.Instance.Strings[105050005]);
        }
        
        // Restarts the hourly reminder timer from this entry, so Update's first repeat comes an
        // hour after the messages above.
        DummyServer.Instance.SystemMessageTime = System.DateTime.Now;
    }

    protected override void Update()
	{
        base.Update();

        // The checks are chained with else, so at most one checkpoint fires per frame. After 2.5
        // hours with no flags set, flag 0 fires on one frame, flag 1 on the next and flag 2 on the
        // third. All three show the same string.
        TimeSpan timeSpan = DummyServer.Instance.CheckTime - DummyServer.Instance.LoginTime;
        if (timeSpan.TotalSeconds >= 30 * 60 &&
            _loginCheckPoints[0] == false)
        {
            OMTUtility.ShowSystemMessage(GameData.Instance.Strings[105050008]);
            _loginCheckPoints[0] = true;
        }
        else
        {
            timeSpan = DummyServer.Instance.CheckTime - DummyServer.Instance.LoginTime;
            if (timeSpan.TotalSeconds >= 60 * 60 &&
                _loginCheckPoints[1] == false)
            {
                OMTUtility.ShowSystemMessage(GameData.Instance.Strings[105050008]);
                _loginCheckPoints[1] = true;
            }
            else
            {
                timeSpan = DummyServer.Instance.CheckTime - DummyServer.Instance.LoginTime;
                if (timeSpan.TotalSeconds >= 2 * 60 * 60 &&
                    _loginCheckPoints[2] == false)
                {
                    OMTUtility.ShowSystemMessage(GameData.Instance.Strings[105050008]);
                    _loginCheckPoints[2] = true;
                }
            }
        }
        
        // Once an hour has passed since the last reminder, both reminder conditions from Start are
        // checked again. The timestamp is then reset whether or not a message was shown.
        timeSpan = DummyServer.Instance.CheckTime - DummyServer.Instance.SystemMessageTime;
        if (timeSpan.TotalSeconds >= _oneHour)
        {
            if (User.Instance.GetQuantityOfItem(Item.CostumeCoinIds[0]) >= GameData.GiftboxRequireCoins[0] ||
                User.Instance.GetQuantityOfItem(Item.CostumeCoinIds[1]) >= GameData.GiftboxRequireCoins[1] ||
                User.Instance.GetQuantityOfItem(Item.CostumeCoinIds[2]) >= GameData.GiftboxRequireCoins[2] ||
                User.Instance.GetQuantityOfItem(Item.CostumeCoinIds[3]) >= GameData.GiftboxRequireCoins[3])
            {
                OMTUtility.ShowSystemMessage(GameData.Instance.Strings[105050003]);
            }

            if (User.Instance.VipLevel <= 2)
            {
                OMTUtility.ShowSystemMessage(GameData.Instance.Strings[105050005]);
            }

            DummyServer.Instance.SystemMessageTime = System.DateTime.Now;
        }
    }


    public void ShowLoadingPanel()
	{
        _loadingPanelCanvas.gameObject.SetActive(true);
	}

    public void HideLoadingPanel()
	{
        _loadingPanelCanvas.gameObject.SetActive(false);
	}
}
