/// <summary>
/// Reward kinds numbered from 0, so Gem is the default value.
/// </summary>
public enum RewardType
{
    Gem = 0,
    Relic = 1,
    BossKey = 2,
    Pet = 3,
    ForceMetal = 4,
    InchantForceMetal = 5,
    GraetFoceMetal = 6,
}
