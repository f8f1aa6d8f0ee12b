/// <summary>
/// Holds a class name together with its maximum level.
/// </summary>
public class ClassNameInfo
{
	public string name;
	public int maxLevel;

	public ClassNameInfo(string name, int maxLevel)
	{
		this.name = name;
		this.maxLevel = maxLevel;
	}
}
