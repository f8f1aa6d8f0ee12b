/// <summary>
/// String keys for main-stage events: growth toggle, element clicks, timeslip, touch attacks,
/// grenade use, and appear, hit, exit and dead for gold and rescue monsters. All but
/// TutorialTimeslip use a dotted subject, then '@' and the action. TouchAttackToDeuwalki uses the
/// 'warp.' prefix, so it is a different key from TouchAtack. Values are const and get inlined into
/// callers at compile time.
/// </summary>
public static class MainGameEventKey
{
    public const string GrowthToggleChange = "main.growth.toggle@change";
    public const string ElementRequireClick = "main.element.require@click";
    public const string ElementClick = "main.element@click";
    public const string TimeslipClick = "main.timeslip@click";
    public const string TutorialTimeslip = "tutorial.timeslip";
    public const string TouchAtack = "main.touchattack@click";
    public const string TouchAttackToDeuwalki = "warp.touchattack@click";
    public const string UseGrenade = "main.grenade@click";

    public const string GoldMonsterAppear = "main.goldmonster@appear";
    public const string GoldMonsterHit = "main.goldmonster@hit";
    public const string GoldMonsterExit = "main.goldmonster@exit";
    public const string GoldMonsterDead = "main.goldmonster@dead";
    public const string RescueMonsterAppear = "main.rescuemonster@appear";
    public const string RescueMonsterHit = "main.rescuemonster@hit";
    public const string RescueMonsterExit = "main.rescuemonster@exit";
    public const string RescueMonsterDead = "main.rescuemonster@dead";
}
