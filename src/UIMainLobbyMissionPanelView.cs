/*
 * Builds and refreshes the mission list for whichever tab is open. Awake caches the scroll
 * contents and hides the completion panel. OnEnable pushes a back-button handler and rebuilds the
 * list, and a tab change rebuilds it again. UpdatePanel walks GameData's mission container, keeps
 * the missions whose concrete type matches the tab, and places one pooled row per mission down the
 * scroll contents. Each row gets its slot state, reward amount, description and icon from
 * UpdateMissionElement and GetRewardIcon.
 */
using System.Collections.Generic;
using LorsaRio.AssetBundles;
using UnityEngine;

/// <summary>
/// Lobby mission panel: one tab each for daily, weekly, monthly and tutorial missions. Each
/// mission is a row whose slot links to where the mission is played, claims its reward once it is
/// complete, or shows it done after the reward was taken.
/// </summary>
public class UIMainLobbyMissionPanelView : thelab.mvc.View<MainLobbyApplication>
{
    public enum MissionPanelType
    {
        Daily,
        Weekly,
        Monthly,
        Tutorial
    }

    /// <summary>
    /// Shown by the controller after a reward is claimed.
    /// </summary>
    public UIMainLobbyMissionCompletePanel completeInfoPanel;

    /// <summary>
    /// OnEnable does not reset this field, so a reopened panel shows the tab that was last chosen
    /// rather than Daily.
    /// </summary>
    private MissionPanelType _activatedPanel = MissionPanelType.Daily;
    private RectTransform _contentPanel;
    /// <summary>
    /// Pool of rows that only grows. Entry i shows the i-th visible mission of the current tab, and
    /// entries past that are hidden rather than destroyed.
    /// </summary>
    private readonly List<UIMainLobbyGrowthElement> _elementList = new List<UIMainLobbyGrowthElement>();

    private void Awake()
    {
        _contentPanel = transform.Find("ContentPanel/Scroll View/Viewport/Contents").GetComponent<RectTransform>();
        completeInfoPanel = transform.Find("CompleteInfoPanel").GetComponent<UIMainLobbyMissionCompletePanel>();
        // Kept hidden until it is explicitly shown.
        completeInfoPanel.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Back closes the panel; OnDisable pops it.
        app.model.ExitFunctionStack.Push(delegate ()
        {
            Notify(MainLobbyEventKey.MissionExitClick);
        });
        // Rebuilding on every enable lets progress that changed while the panel was closed show
        // up.
        UpdatePanel();
    }

    private void OnDisable()
    {
        // This pops whatever handler is on top. Any panel that pushed after this one must be
        // disabled first, or the wrong handler is removed.
        app.model.ExitFunctionStack.Pop();
    }

    public void ChangeMissionPanel(MissionPanelType type)
    {
        _activatedPanel = type;
        // Choosing the tab that is already open still rebuilds it.
        UpdatePanel();
    }

    /// <summary>
    /// Rebuilds the rows of the open tab, in table order, reusing the rows already made.
    /// </summary>
    public void UpdatePanel()
    {
        // count is the number of rows used so far. cursor is where the next row goes, moving down.
        // size is the widest row by the summed row heights.
        int count = 0;
        Vector2 cursor = Vector2.zero;
        Vector2 size = Vector2.zero;

        // Rows follow the container's iteration order.
        foreach (var pair in GameData.Instance.MissionContainer)
        {
            IMission mission = pair.Value;
            if (!IsInPanel(mission))
            {
                continue;
            }

            if (_elementList.Count <= count)
            {
                // A new row is made only when this tab has more missions than any earlier build
                // needed.
                _elementList.Add(SpawnMissionElement());
            }
            UIMainLobbyGrowthElement element = _elementList[count++];
            element.gameObject.SetActive(true);

            RectTransform elementTransform = (RectTransform)element.transform;
            elementTransform.anchoredPosition = cursor;
            // For three rows of height 120 and width 800, the rows sit at y 0, -120 and -240, and
            // size ends as (800, 360).
            cursor.y -= elementTransform.sizeDelta.y;
            size = new Vector2(Mathf.Max(size.x, elementTransform.sizeDelta.x), size.y + elementTransform.sizeDelta.y);

            UpdateMissionElement(element, mission);
        }

        for (int i = count; i < _elementList.Count; i++)
        {
            // Rows left over from a longer tab are hidden so they stay in the pool.
            _elementList[i].gameObject.SetActive(false);
        }
        // The contents take the stacked rows' size, which sets how far the scroll view can move.
        _contentPanel.sizeDelta = size;
    }

    private bool IsInPanel(IMission mission)
    {
        switch (_activatedPanel)
        {
            case MissionPanelType.Daily:
                return mission is DailyMission;
            case MissionPanelType.Weekly:
                return mission is WeeklyMission;
            case MissionPanelType.Monthly:
                return mission is MonthlyMission;
            // Tutorial, and any value outside the four names, lands here.
            default:
                return mission is TutorialMission;
        }
    }

    private UIMainLobbyGrowthElement SpawnMissionElement()
    {
        GameObject prefab = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/MainLobby/ElementPrefabs/UIMainLobbyMissionElement");
        UIMainLobbyGrowthElement element = Instantiate(prefab).GetComponent<UIMainLobbyGrowthElement>();
        // SetParent keeps the world position by default, so the local position, rotation and scale
        // are reset to sit the row cleanly under the contents.
        element.transform.SetParent(_contentPanel);
        element.transform.localPosition = Vector3.zero;
        element.transform.localEulerAngles = Vector3.zero;
        element.transform.localScale = Vector3.one;
        return element;
    }

    /// <summary>
    /// Slot: Reward while complete and unclaimed, Complete once claimed, otherwise Link (enabled
    /// only when the mission has somewhere to go).
    /// </summary>
    private void UpdateMissionElement(UIMainLobbyGrowthElement element, IMission mission)
    {
        UIMainLobbyGrowthElement.EventType eventType;
        bool slotEnable;
        // IsReward is tested first, so a claimed mission shows Complete even though it is also
        // complete.
        if (mission.IsReward)
        {
            eventType = UIMainLobbyGrowthElement.EventType.Complete;
            slotEnable = false;
        }
        else if (mission.IsComplete)
        {
            eventType = UIMainLobbyGrowthElement.EventType.Reward;
            slotEnable = true;
        }
        else
        {
            eventType = UIMainLobbyGrowthElement.EventType.Link;
            // A mission that is not yet complete can be followed only when its status is Endless
            // or GiftBox. Any other status shows a disabled Link slot.
            slotEnable = mission.GetExecutionStatus() == ExecutionStatus.Endless || mission.GetExecutionStatus() == ExecutionStatus.GiftBox;
        }

        double rewardAmount;
        if (mission is DailyMission)
        {
            rewardAmount = (mission as DailyMission).GetReward();
        }
        else if (mission is WeeklyMission)
        {
            rewardAmount = (mission as WeeklyMission).GetReward();
        }
        else if (mission is MonthlyMission)
        {
            rewardAmount = (mission as MonthlyMission).GetReward();
        }
        else
        {
            // A pet reward's amount is the pet id, so one pet is shown.
            rewardAmount = mission.RewardType == RewardType.Pet ? 1 : mission.RewardAmount;
        }

        // Tutorial missions count a clear flag, not a number, so they show no progress.
        string description = mission.Explain;
        if (!(mission is TutorialMission))
        {
            // For example, a count of 3 against a completion count of 10 appends " (3/10)", with
            // both numbers passed through ToSuffixString.
            description += string.Format(" ({0}/{1})", User.Instance.GetUserMission(mission.Id).count.ToSuffixString(), mission.CompletionCount.ToSuffixString());
        }

        // Each array holds one entry, so the row shows a single slot. The third argument is true
        // only for a complete mission whose reward has not been taken.
        element.UpdateElement(UIMainLobbyGrowthElement.ElementType.Quest,
            mission.Id,
            mission.IsComplete && !mission.IsReward,
            mission.Name,
            description,
            GetRewardIcon(mission),
            new UIMainLobbyGrowthElement.EventType[] { eventType },
            new double[] { rewardAmount },
            new UIMainLobbyGrowthElement.RequireType[] { mission.RewardType == RewardType.Gem ? UIMainLobbyGrowthElement.RequireType.Gem : UIMainLobbyGrowthElement.RequireType.Relic },
            new bool[] { slotEnable });
    }

    private static Sprite GetRewardIcon(IMission mission)
    {
        switch (mission.RewardType)
        {
            case RewardType.Gem:
                return CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/icon_gem");
            case RewardType.Pet:
                // The pet id is zero-padded to ten digits, so a reward amount of 1234 loads
                // "UI/Icon/0000001234".
                return CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/" + mission.RewardAmount.ToString("D10"));
            case RewardType.ForceMetal:
                return CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/1600000002");
            case RewardType.InchantForceMetal:
                return CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/1600000003");
            case RewardType.GraetFoceMetal:
                return CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/1600000004");
            default:
                // Relic, and any reward type not listed above, uses the relic icon.
                return CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/icon_relic");
        }
    }
}
