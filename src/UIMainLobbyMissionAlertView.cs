/*
 * Keeps the mission alert badge and the per-type tab icons in line with the mission data. Awake
 * maps each mission class to its tab's alert icon, then subscribes UpdateAlert to the shared alert
 * event. Each update clears every icon, then lights the badge and the matching tab icon for any
 * mission that is complete but not yet rewarded; boss missions are left out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 메인 로비 미션 알림 View
/// </summary>
public class UIMainLobbyMissionAlertView : thelab.mvc.View<MainLobbyApplication>, IAlertUpdateHandler
{
    /// <summary>
    /// Keyed by the exact runtime class of each mission, taken by constructing an instance and
    /// calling GetType.
    /// </summary>
    public Dictionary<Type, Transform> MissionTypeContainer { get; set; }

    public bool IsAlertOn
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    void Awake()
    {
        MissionTypeContainer = new Dictionary<Type, Transform>();
        
        LoadComponents();
        
        app.view.OnAlertUpdate += UpdateAlert;
    }
    
    void OnDestroy()
    {
        app.view.OnAlertUpdate -= UpdateAlert;
    }

    /// <summary>
    /// 각 미션별 Transform 컨테이너 초기화
    /// </summary>
    public void LoadComponents()
    {
        // Filled only once; later calls return early, so Add never meets a duplicate key.
        if (MissionTypeContainer.Count > 0)
            return;

        Transform rootCanvas = GameObject.Find("UI Canvas/MainLobby").transform;

        Transform toggleContainer = rootCanvas.Find("UIMissionPanel/ToggleGroupGrowthTab");
        
        MissionTypeContainer.Add(new DailyMission().GetType(), toggleContainer.Find("ToggleDaily/AlertIcon"));
        MissionTypeContainer.Add(new WeeklyMission().GetType(), toggleContainer.Find("ToggleWeekly/AlertIcon"));
        MissionTypeContainer.Add(new MonthlyMission().GetType(), toggleContainer.Find("ToggleMonthly/AlertIcon"));
        MissionTypeContainer.Add(new TutorialMission().GetType(), toggleContainer.Find("ToggleTutorial/AlertIcon"));
    }
    
    /// <summary>
    /// 알림 업데이트
    /// </summary>
    public void UpdateAlert()
    {
        Dictionary<ulong, IMission> missions = GameData.Instance.MissionContainer;
        
        IMission mission = null;
        
        using (var missionType = MissionTypeContainer.GetEnumerator())
        {
            while (missionType.MoveNext())
            {
                missionType.Current.Value.gameObject.SetActive(false);
            }
        }

        // The badge starts off, and any single qualifying mission turns it back on.
        IsAlertOn = false;
        
        using (var e = missions.GetEnumerator())
        {
            while (e.MoveNext())
            {
                mission = e.Current.Value;

                // GetType equality is an exact class match, so only missions whose class is
                // exactly BossMission are skipped.
                if (mission.IsComplete && 
                    !mission.IsReward && 
                    mission.GetType() != new BossMission().GetType())
                {
                    IsAlertOn = true;
                    
                    // The lookup expects a map entry for every non-boss mission class in
                    // MissionContainer; several missions of one type just switch on the same icon
                    // again.
                    MissionTypeContainer[mission.GetType()].gameObject.SetActive(true);
                }
            }
        }
    }
}
