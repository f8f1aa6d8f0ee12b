using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Local stand-in for the server-side clock bookkeeping: the session login time, the last daily,
/// weekly and monthly resets (saved in the user's local save), the time of the last system
/// message, and the bot players read from the bot table (bundle "jsondata", asset "Bots").
/// Plain C#; created on first use, before User loads its save into it.
/// </summary>
public class DummyServer
{
    const string BotBundleName = "jsondata";
    const string BotAssetName = "Bots";

    static DummyServer _instance;

    public static DummyServer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DummyServer();
            }
            return _instance;
        }
    }

    private DummyServer()
    {
        LoginTime = DateTime.Now;
        CheckTime = LoginTime;
        SystemMessageTime = LoginTime;
    }

    /// <summary>
    /// When this process first asked for the server (the session start).
    /// </summary>
    public DateTime LoginTime { get; private set; }

    /// <summary>
    /// Time of the last reset check; the Is*WithCurrent checks compare it with the last resets.
    /// </summary>
    public DateTime CheckTime { get; set; }

    public DateTime DailyLogoutTime { get; set; }
    public DateTime WeeklyLogoutTime { get; set; }
    public DateTime MonthlyLogoutTime { get; set; }
    public DateTime SystemMessageTime { get; set; }

    /// <summary>
    /// Bot players from the bot table, in table order.
    /// </summary>
    List<BotInfo> _bots = new List<BotInfo>();

    public bool IsSameDayWithCurrent()
    {
        return CheckTime.Date == DailyLogoutTime.Date;
    }

    /// <summary>
    /// Weeks start on Monday.
    /// </summary>
    public bool IsSameWeekWithCurrent()
    {
        return StartOfWeek(CheckTime) == StartOfWeek(WeeklyLogoutTime);
    }

    public bool IsSameMonthWithCurrent()
    {
        return CheckTime.Year == MonthlyLogoutTime.Year && CheckTime.Month == MonthlyLogoutTime.Month;
    }

    static DateTime StartOfWeek(DateTime time)
    {
        int daysSinceMonday = ((int)time.DayOfWeek + 6) % 7;
        return time.Date.AddDays(-daysSinceMonday);
    }

    /// <summary>
    /// Replaces the bots with the rows of the bot table (a JSON array of BotInfo objects). A missing
    /// table leaves the list empty and logs an error.
    /// </summary>
    public void LoadBotJson()
    {
        _bots = new List<BotInfo>();

        JSONObject json = OMTUtility.LoadJsonAsset(BotBundleName, BotAssetName);
        if (json == null)
        {
            Debug.LogError("DummyServer : bot table " + BotBundleName + "/" + BotAssetName + " is missing.");
            return;
        }

        for (int i = 0; i < json.Count; i++)
        {
            _bots.Add(new BotInfo(json[i]));
        }
    }
}
