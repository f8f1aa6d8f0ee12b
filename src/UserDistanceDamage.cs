/// <summary>
/// A maximum distance paired with a damage multiplier, each read as a float from the JSON field of
/// the same name.
/// </summary>
public struct UserDistanceDamage
{
    public float MaxDistance;
    public float DamageMultiplier;

    public UserDistanceDamage(JSONObject json)
    {
        this.MaxDistance = json.GetField("MaxDistance").f;
        this.DamageMultiplier = json.GetField("DamageMultiplier").f;
    }
}
