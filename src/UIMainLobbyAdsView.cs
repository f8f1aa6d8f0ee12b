/*
 * Shows the lobby's rewarded-ad window: one element per ad reward, the player's exp, gem and relic
 * totals, and a countdown to the daily ad count reset that is refreshed once a second. Awake wires
 * the Unity Ads helper and loads the element prefab, and Update polls ad readiness and redraws the
 * panel whenever it changes. A click stages the reward index and raises a cover panel. The
 * helper's completion event lands in OnCompleteUnityAds, and a finished ad is reported to an AWS
 * Lambda function whose reply grants the item, hides the cover and clears the staged index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class UIMainLobbyAdsView : thelab.mvc.View<MainLobbyApplication>
{
    [SerializeField] private Transform _contentPanelTransform = null;
    [SerializeField] private UnityEngine.UI.Toggle[] _toggles = null;

    [SerializeField] private TMPro.TextMeshProUGUI _expText = null;
    [SerializeField] private TMPro.TextMeshProUGUI _gemText = null;
    [SerializeField] private TMPro.TextMeshProUGUI _relicText = null;
    [SerializeField] private TMPro.TextMeshProUGUI _totalRemainCountText = null;
    [SerializeField] private UnityEngine.UI.Image _coverPanel = null;

    /// <summary>
    /// Last readiness seen by Update. It is compared every frame, so UpdatePanel runs only when
    /// readiness changes.
    /// </summary>
    [SerializeField] private bool _isUnityAdsPlayable = false;

    private UnityAdsHelper      _unityAdsHelper         = null;

    private List<UIMainLobbyAdsElementView> _elements   = new List<UIMainLobbyAdsElementView>();
    private GameObject          _elementPrefabObject    = null;
    private int                 _currentPage            = 0;
    /// <summary>
    /// Index into both GameData.AdsRewards and _elements of the reward whose ad is playing. -1
    /// means nothing is staged, and OnCompleteUnityAds then ignores the callback.
    /// </summary>
    private int                 _stagedRewardIndex      = -1;
    /// <summary>
    /// Time.time at which the countdown text is next rebuilt, so the string is formatted once per
    /// second rather than every frame.
    /// </summary>
    private float               _nextResetTimeUpdate    = 0;
    
    private void Awake()
    {
        // Reuses a helper already on this object, otherwise adds one, so there is always a helper
        // for the completion event to come from.
        _unityAdsHelper = GetComponent<UnityAdsHelper>();

        if (_unityAdsHelper == null)
        {
            _unityAdsHelper = gameObject.AddComponent<UnityAdsHelper>();            
        }

        _unityAdsHelper.OnCompleteAds += OnCompleteUnityAds;
        
        _elementPrefabObject = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/MainLobby/ElementPrefabs/UIAdsElement");

        // The cover panel blocks input only while an ad is in progress, so it starts hidden.
        _coverPanel.gameObject.SetActive(false);
    }
    
    private void Update()
    {
        if( _nextResetTimeUpdate <= Time.time)
        {
            // A default DateTime means no first-play time is recorded, so dashes are shown instead
            // of a countdown.
            System.DateTime lastResetCountTime = User.Instance.TimeOfFirstUnityAdPlayed;
            if (lastResetCountTime != default(System.DateTime))
            {
                var resetTime = User.Instance.TimeOfFirstUnityAdPlayed;
                // Time left until 24 hours after the first ad. For example, a first ad at 10:00
                // with the time now 15:30 gives 18:30:00, passed on as hours, minutes and seconds.
                System.TimeSpan span = resetTime.AddHours(24) - System.DateTime.Now;

                _totalRemainCountText.text = OMTUtility.GetGameStringFormat(StringFormatDataIndex.TIMELEFTFORREWARDVIDEOCOUNTRESET, app.model.User.AdsTotalRemainCount, span.Hours, span.Minutes, span.Seconds);
            }
            else
            {
                _totalRemainCountText.text = OMTUtility.GetGameStringFormat(StringFormatDataIndex.TIMELEFTFORREWARDVIDEOCOUNTRESET, app.model.User.AdsTotalRemainCount, "--", "--", "--");
            }

            _nextResetTimeUpdate = Time.time + 1f;
        }

        // An ad can be shown only when Unity Ads has one ready and none is on screen. A change in
        // either one enables or disables the Unity Ads elements through UpdatePanel.
        bool isPlayable = Advertisement.IsReady() && !Advertisement.isShowing;
        if (_isUnityAdsPlayable != isPlayable)
        {
            _isUnityAdsPlayable = isPlayable;
            UpdatePanel();
        }
    }
    
    private void OnEnable()
    {
        // Registers this window's back action while it is open, and OnDisable pops it again. The
        // pop removes whatever is on top, so the pair stays matched only if nothing else is pushed
        // while this view is enabled.
        app.model.ExitFunctionStack.Push(() =>
        {
            Notify("lobby.backbutton@click");
        });
    }

    private void OnDisable()
    {
        app.model.ExitFunctionStack.Pop();
    }
    

    private void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset, and these
        // hierarchy paths fill the serialized references. If a child is renamed, Find returns null
        // and the GetComponent call on it throws.
        _expText = transform.Find("Window/CurrentInfoPanel/ExpPanel/Text").GetComponent<TMPro.TextMeshProUGUI>();
        _gemText = transform.Find("Window/CurrentInfoPanel/GemPanel/Text").GetComponent<TMPro.TextMeshProUGUI>();
        _relicText = transform.Find("Window/CurrentInfoPanel/RelicPanel/Text").GetComponent<TMPro.TextMeshProUGUI>();
        _totalRemainCountText = transform.Find("Window/TotalRemainCount").GetComponent<TMPro.TextMeshProUGUI>();
        _coverPanel = transform.Find("CoverPanel").GetComponent<UnityEngine.UI.Image>();
        _contentPanelTransform = transform.Find("Window/ContentPanel/Scroll View/Viewport/Content");

        var typeTab = transform.Find("Window/ToggleGroupTypeTab");

        // One toggle per child of the tab group, in sibling order, so a toggle's index equals the
        // page index in OnChangedPageToggle.
        _toggles = new UnityEngine.UI.Toggle[typeTab.childCount];

        for (int i = 0; i < _toggles.Length; i++)
        {
            _toggles[i] = typeTab.GetChild(i).GetComponent<UnityEngine.UI.Toggle>();
        }
    }
    
    public void UpdatePanel()
    {
        // Asks the user model to update remaining ads before any totals or elements are drawn.
        app.model.User.UpdateRemainAds();

        _expText.text = DoubleToString.ToSuffixString(app.model.User.Exp, 2);
        _gemText.text = app.model.User.Gem.ToString("0");
        _relicText.text = DoubleToString.ToSuffixString(app.model.User.Relic, 2);

        List<AdsReward> rewards = app.model.GameData.AdsRewards;
        
        // Elements built in earlier calls are hidden for AdMob rewards and otherwise shown while a
        // matching reward exists. _elements[i] always pairs with rewards[i].
        for (int i = 0; i < _elements.Count; i++)
        {
            if(rewards[i].providerType == AdsReward.ProviderType.AdMob)
            {
                _elements[i].gameObject.SetActive(false);
            }
            else
            {
                _elements[i].gameObject.SetActive(i < rewards.Count);
            }
        }

        for (int i = 0; i < rewards.Count; i++)
        {
            var each = rewards[i];

            // Elements are created lazily, one per reward index. The list only grows, so later
            // calls with the same reward list reuse the elements.
            if (_elements.Count <= i)
            {
                var newObject = Object.Instantiate<GameObject>(_elementPrefabObject);

                var newElement = newObject.GetComponent<UIMainLobbyAdsElementView>();

                newElement.transform.SetParent(_contentPanelTransform);
                newElement.transform.localPosition = Vector3.zero;
                newElement.transform.eulerAngles = Vector3.zero;
                newElement.transform.localScale = Vector3.one;

                // The element reports a click with its reward index, which OnClickShowAdsButton
                // uses for both lists.
                newElement.OnClickShowAdsButton += OnClickShowAdsButton;
                
                _elements.Add(newElement);

                if (rewards[i].providerType == AdsReward.ProviderType.AdMob)
                {
                    newElement.gameObject.SetActive(false);
                }
            }

            // Unity Ads elements are enabled only while an ad is ready. Every other provider is
            // passed true.
            switch (each.providerType)
            {
                case AdsReward.ProviderType.UnityAds:
                    _elements[i].UpdateElement(i, _isUnityAdsPlayable);
                    break;
                default:
                    _elements[i].UpdateElement(i, true);
                    break;
            }
        }
    }

    public void OnChangedPageToggle()
    {
        for (int i = 0; i < _toggles.Length; i++)
        {
            if (_toggles[i].isOn)
            {
                _currentPage = i;
            }
        }

        UpdatePanel();
    }

    public void OnClickShowAdsButton(int index)
    {
        // The daily limit check comes before the provider check, so an exhausted reward shows the
        // alert even when no ad is ready.
        if (false == app.model.User.IsAdsPlayable(index))
        {
            var message = OMTUtility.GetGameString(StringDataIndex.OMT_MAINLOBBY_TODAY_REWARD_MESSAGE);
            var description = OMTUtility.GetGameString(StringDataIndex.OMT_MAINLOBBY_ADS_COUNT_EXCEED);
            OMTUtility.ShowAlertWindow(message, description);
            return;
        }

        var reward = app.model.GameData.AdsRewards[index];
        if(reward.providerType == AdsReward.ProviderType.UnityAds && _isUnityAdsPlayable == false)
        {
            return;
        }
            
        // Staging the index before the ad starts tells the completion callback which reward to
        // claim. The cover panel stays up until a result handler hides it.
        _stagedRewardIndex = index;
        _coverPanel.gameObject.SetActive(true);

        switch(reward.providerType)
        {
            case AdsReward.ProviderType.UnityAds:
                _unityAdsHelper.ShowRewardedAd();
                break;
            case AdsReward.ProviderType.AdMob:
                break;
        }
    }
    
    public void OnCompleteUnityAds(ShowResult result)
    {
        // Rejects callbacks when no reward is staged, such as -1 after a successful claim.
        if (_stagedRewardIndex < 0 || _stagedRewardIndex >= GameData.Instance.AdsRewards.Count)
        {
            return;
        }
        UpdatePanel();
        var reward          = app.model.GameData.AdsRewards[_stagedRewardIndex];
        var rewardElement   = _elements[_stagedRewardIndex];


        switch (result)
        {
            case ShowResult.Failed:
                OMTUtility.ShowAlertWindow(
                    OMTUtility.GetGameString(StringDataIndex.OMT_MAINLOBBY_TODAY_REWARD_MESSAGE),
                    OMTUtility.GetGameString(StringDataIndex.OMT_POPUP_VIDEOAD_SHOW_FAIL));
                _coverPanel.gameObject.SetActive(false);
                break;
            case ShowResult.Skipped:
                OMTUtility.ShowAlertWindow(
                    OMTUtility.GetGameString(105000120ul),
                    OMTUtility.GetGameString(StringDataIndex.OMT_POPUP_VIDEOAD_SKIP));
                _coverPanel.gameObject.SetActive(false);
                break;
            case ShowResult.Finished:
                // Only a finished ad is reported to the server. Failed and skipped ads only show
                // an alert and hide the cover.
                SendToLambdaOnAdsComplete();
                break;
        }
    }
    
    private void SendToLambdaOnAdsComplete()
    {
        // The play is recorded locally before the server call, so the local count changes even if
        // the server later answers -1.
        User.Instance.RecordAdsPlay(_stagedRewardIndex);

        // Captured before the asynchronous call so the success alert names the element that was
        // staged.
        var element = _elements[_stagedRewardIndex];

        // Doubled braces are literal braces in string.Format. User "abc" with index 3 gives
        // {"AccountId":"abc", "Id":"3"}.
        AwsManager.Instance.InvokeLambda("OnAdsComplete",
            string.Format("{{\"AccountId\":\"{0}\", \"Id\":\"{1}\"}}", AwsManager.Instance.UserID, _stagedRewardIndex),
            (response) =>
            {
                // A reply of "-1" grants nothing: the cover is hidden and the staged index is
                // cleared.
                if (response == "-1")
                {
                    _coverPanel.gameObject.SetActive(false);
                    _stagedRewardIndex = -1;
                    return;
                }

                var json = new JSONObject(response);

                // The reply is read by position. The first value is the item id as a string, and
                // the second is its quantity as a number, truncated to int.
                ulong itemId = ulong.Parse(json[0].str);
                int quantity = (int)json[1].n;

                // Item id 2 assigns the quantity to User.Gem. Any other id is added through
                // AddQuantityOfItem.
                if (itemId == 2)
                {
                    User.Instance.Gem = quantity;
                }
                else
                {
                    User.Instance.AddQuantityOfItem(itemId, quantity);   
                }

                // 보상 처리
                _coverPanel.gameObject.SetActive(false);
                UpdatePanel();

                OMTUtility.ShowAlertWindow(
                    OMTUtility.GetGameString(StringDataIndex.REWARDED_SUCCESS),
                    OMTUtility.GetGameStringFormat(StringFormatDataIndex.YOU_GOT_ITEM, element.ElementName));
                
                // Clearing the index last makes any further completion callback a no-op until the
                // next click.
                _stagedRewardIndex = -1;
            });
    }
}
