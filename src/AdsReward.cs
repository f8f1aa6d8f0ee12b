/// <summary>
/// Reads an ad reward from a JSON object whose four fields hold numbers as strings, and casts
/// ProviderType's integer straight to the enum.
/// </summary>
public class AdsReward
{
	public enum ProviderType
	{
		UnityAds,
		AdMob,
	}

	public ulong rewardId;
	public int rewardCount;
	public int rewardLimit;
	public ProviderType providerType;

	public AdsReward(JSONObject jsonObject)
	{
		rewardId = ulong.Parse(jsonObject.GetField("RewardId").str);
		rewardCount = int.Parse(jsonObject.GetField("RewardCount").str);
		rewardLimit = int.Parse(jsonObject.GetField("RewardLimit").str);
		providerType = (ProviderType)int.Parse(jsonObject.GetField("ProviderType").str);
	}
}
