/// <summary>
/// Mission kinds with explicit values 0 to 13, so reordering members never changes any kind's
/// number.
/// </summary>
public enum MissionType
{
    AllClear = 0,
    MonsterKill = 1,
    TimeSlip = 2,
    WeaponUpgrade = 3,
    QuestComplete = 4,
    QuestUpgrade = 5,
    PremiumCostumeCollection = 6,
    Attendance = 7,
    DailyMission = 8,
    TutorialClear = 9,
    WeeklyMission = 10,
    FirstBossKill = 11,
    AcquiredCostumeCoin = 12,
    CommonCostumeCollection = 13,
}
