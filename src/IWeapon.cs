/// <summary>
/// Weapon contract: settable id, name, knockback and body class; read-only attack power, level-up
/// cost and level.
/// </summary>
public interface IWeapon
{
    ulong Id { get; set; }
    string Name { get; set; }
    float KnockbackPower { get; set; }
    User.ClassType BodyId { get; set; }
    double AttackPower { get; }
    double LevelUpCost { get; }
    int Level { get; }
}
