/// <summary>
/// Parses a body's id and six graph stats from JSON strings into read-only properties, while Name
/// and Description stay unset until something outside assigns them.
/// </summary>
public class BodyInformation
{
	private int _bodyId;
	private float _graphAttackPower;
	private float _graphAttackRange;
	private float _graphAttackSpeed;
	private float _graphAttackExtent;
	private float _graphKnockback;
	private float _graphCollisionSize;

	public BodyInformation(JSONObject json)
	{
		string strValue = string.Empty;
		// The same string is reused for each field; a missing BodyId falls back to "-1" and so
		// parses to -1, and each missing graph stat falls back to "0".
		json.GetField(out strValue, "BodyId", "-1");
		_bodyId = int.Parse(strValue);
		json.GetField(out strValue, "GraphAttackPower", "0");
		_graphAttackPower = float.Parse(strValue);
		json.GetField(out strValue, "GraphAttackRange", "0");
		_graphAttackRange = float.Parse(strValue);
		json.GetField(out strValue, "GraphAttackSpeed", "0");
		_graphAttackSpeed = float.Parse(strValue);
		json.GetField(out strValue, "GraphAttackExtent", "0");
		_graphAttackExtent = float.Parse(strValue);
		json.GetField(out strValue, "GraphKnockback", "0");
		_graphKnockback = float.Parse(strValue);
		json.GetField(out strValue, "GraphCollisionSize", "0");
		// A field whose text is not a valid number makes float.Parse throw, so construction fails
		// instead of storing a default.
		_graphCollisionSize = float.Parse(strValue);
	}

	public int BodyId { get { return _bodyId; } }
	public string Name { get; set; }
	public string Description { get; set; }
	public float GraphAttackPower { get { return _graphAttackPower; } }
	public float GraphAttackRange { get { return _graphAttackRange; } }
	public float GraphAttackSpeed { get { return _graphAttackSpeed; } }
	public float GraphAttackExtent { get { return _graphAttackExtent; } }
	public float GraphKnockback { get { return _graphKnockback; } }
	public float GraphCollisionSize { get { return _graphCollisionSize; } }
}
