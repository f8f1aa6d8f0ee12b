/// <summary>
/// Holds an item's value, attack-count consumption, per-entry consumption amounts and linked effect
/// id, exactly as they are passed to the constructor.
/// </summary>
public class ForceMetal
{
	public ulong ItemId;
	public float Value;
	public int ConsumeAttackCount;
	public int[] Consumptions;
	public ulong EffectId;

	public ForceMetal(ulong itemId, float value, int consumeAttackCount, int[] consumptions, ulong effectId)
	{
		this.ItemId = itemId;
		this.Value = value;
		this.ConsumeAttackCount = consumeAttackCount;
		this.Consumptions = consumptions;
		this.EffectId = effectId;
	}
}
