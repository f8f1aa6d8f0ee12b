/*
 * Shows one browsed VIP level next to the user's own VIP state. OnEnable pushes a back-button
 * handler, and OnDisable pops it. UpdateVipPanel redraws everything from the level it is given.
 * The previous/next buttons re-enter it with the browsed level minus or plus one. The claim
 * buttons only notify with a level and leave the actual claiming to whoever handles the event.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// VIP panel: the user's VIP points, and for a browsed VIP level its benefits and its one-time
/// level-up reward; the daily reward always belongs to the user's own level.
/// </summary>
public class UIMainLobbyVipPanelView : thelab.mvc.View<MainLobbyApplication>
{
    /// <summary>
    /// This is the browsed level, always within 0..VipLevelMax after UpdateVipPanel. The
    /// previous/next buttons step from it.
    /// </summary>
    private int _shownLevel;

    private TextMeshProUGUI _levelText;
    private Image _pointGauge;
    private TextMeshProUGUI _pointText;
    private TextMeshProUGUI _benefitText;
    private TextMeshProUGUI _rateUpRewardText;
    private Button _rateUpRewardButton;
    private TextMeshProUGUI _dailyRewardText;
    private Button _dailyRewardButton;

    private void Awake()
    {
        _levelText = transform.Find("Window/LevelText").GetComponent<TextMeshProUGUI>();
        _pointGauge = transform.Find("Window/PointGauge").GetComponent<Image>();
        _pointText = transform.Find("Window/PointText").GetComponent<TextMeshProUGUI>();
        _benefitText = transform.Find("Window/BenefitText").GetComponent<TextMeshProUGUI>();
        _rateUpRewardText = transform.Find("Window/RateUpReward/Text").GetComponent<TextMeshProUGUI>();
        _rateUpRewardButton = transform.Find("Window/RateUpReward/Button").GetComponent<Button>();
        _dailyRewardText = transform.Find("Window/DailyReward/Text").GetComponent<TextMeshProUGUI>();
        _dailyRewardButton = transform.Find("Window/DailyReward/Button").GetComponent<Button>();
    }

    private void OnEnable()
    {
        // Back closes the panel; OnDisable pops it.
        app.model.ExitFunctionStack.Push(delegate ()
        {
            Notify(MainLobbyEventKey.VipExitClick);
        });
    }

    private void OnDisable()
    {
        app.model.ExitFunctionStack.Pop();
    }

    /// <summary>
    /// Shows VIP level vipLevel (clamped to 0..VipLevelMax).
    /// </summary>
    public void UpdateVipPanel(int vipLevel)
    {
        _shownLevel = Mathf.Clamp(vipLevel, 0, User.VipLevelMax);
        User user = User.Instance;
        GameData.VipInfo shownInfo = GameData.Instance.VipInfos[_shownLevel];
        // userInfo drives the point gauge and the daily reward. shownInfo drives the benefits and
        // the level-up rewards.
        GameData.VipInfo userInfo = GameData.Instance.VipInfos[user.VipLevel];

        _levelText.text = "VIP " + _shownLevel;

        // LevelUpPoint is what the user's level needs to reach the next one.
        _pointText.text = string.Format("{0}/{1}", user.VipPoint, userInfo.LevelUpPoint);
        // When LevelUpPoint is 0 the gauge is full instead of dividing by zero. Otherwise 30
        // points of 120 gives 0.25, and anything past the target stops at 1.
        _pointGauge.fillAmount = userInfo.LevelUpPoint == 0 ? 1f : Mathf.Clamp01((float)user.VipPoint / userInfo.LevelUpPoint);

        StringBuilder benefits = new StringBuilder();
        foreach (var stat in GameData.Instance.Stats.Values)
        {
            if (stat.categoryType != Stat.CategoryType.Vip)
            {
                continue;
            }
            // Only VIP-category stats are listed. GetVipValue returns 0 for unmapped types, and
            // zero values are left out.
            float value = GetVipValue(shownInfo, stat.statProperty.type);
            if (value != 0f)
            {
                // Descriptions take the value in percent, as in the stat panel.
                benefits.AppendLine(string.Format(stat.Description, value * 100f));
            }
        }
        _benefitText.text = benefits.ToString();

        StringBuilder rewards = new StringBuilder();
        // Keys 0, 1 and 2 of LevelUpReward are gems, relic and a ship item. AppendReward skips a
        // missing or zero entry.
        AppendReward(rewards, shownInfo, 0, OMTUtility.GetGameString(100010005));
        AppendReward(rewards, shownInfo, 1, OMTUtility.GetGameString(100010037));
        // The controller gives ship 1400000001 + (level / 3 - 1), never below 1400000001.
        ulong shipId = 1400000001 + (ulong)Mathf.Max(0, _shownLevel / 3 - 1);
        AppendReward(rewards, shownInfo, 2, GameData.Instance.GetItem(shipId).Name);
        _rateUpRewardText.text = rewards.ToString();
        // The level-up reward can be claimed only once the user has reached the browsed level and
        // its flag is still unset.
        _rateUpRewardButton.interactable = user.VipLevel >= _shownLevel && !user.IsVipRateUpRewards[_shownLevel];

        // The item depends on the user's level only: below 5, 5 to 8, or 9 and above.
        ulong dailyItemId = user.VipLevel < 5 ? 1400000005ul : (user.VipLevel < 9 ? 1400000006ul : 1400000007ul);
        _dailyRewardText.text = GameData.Instance.GetItem(dailyItemId).Name + " " + OMTUtility.GetGameStringFormat(100010038, userInfo.DailyReward);
        // This button ignores the browsed level and follows only the daily flag.
        _dailyRewardButton.interactable = !user.IsVipDailyReward;
    }

    public void OnClickPrevLevel()
    {
        // Stepping below 0 or above VipLevelMax is clamped inside UpdateVipPanel, so the edge
        // buttons redraw the same level.
        UpdateVipPanel(_shownLevel - 1);
    }

    public void OnClickNextLevel()
    {
        UpdateVipPanel(_shownLevel + 1);
    }

    public void OnClickRateUpReward()
    {
        // Sends the browsed level. The daily claim below sends the user's own level whatever level
        // is shown.
        Notify(MainLobbyEventKey.VipRateUpReward, _shownLevel);
    }

    public void OnClickDailyReward()
    {
        Notify(MainLobbyEventKey.VipDailyReward, User.Instance.VipLevel);
    }

    private static void AppendReward(StringBuilder builder, GameData.VipInfo info, int key, string name)
    {
        ulong amount;
        // A key the table lacks and an amount of 0 both add no line.
        if (info.LevelUpReward.TryGetValue(key, out amount) && amount > 0)
        {
            builder.AppendLine(name + " " + OMTUtility.GetGameStringFormat(100010038, amount));
        }
    }

    /// <summary>
    /// The VIP table column behind each VIP-category stat.
    /// </summary>
    private static float GetVipValue(GameData.VipInfo info, User.StatType type)
    {
        // Stat types not listed fall through to 0, and the benefit list drops zero values.
        switch (type)
        {
            case User.StatType.RescueTime: return info.LimiteTimeUp;
            case User.StatType.TimeslipExpGain: return info.TimeSlipAddExp;
            case User.StatType.BaseQuestReward: return info.QuestAddGold;
            case User.StatType.LobbyMonsterKillReward: return info.KillAddGold;
            case User.StatType.PetBuyCostReduce: return info.PetDiscount;
            case User.StatType.BaseMissionReward: return info.MissionAddRelic;
            case User.StatType.BossHealth: return info.BossDebuff;
            case User.StatType.PetHealth: return info.PetBuff;
            default: return 0f;
        }
    }
}
