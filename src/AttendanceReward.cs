/// <summary>
/// Pairs an attendance count with the item package, built from an item id and quantity, that is
/// given for it.
/// </summary>
public class AttendanceReward
{
	public int attendanceCount;
	public ItemPackage itemPackage;

	public AttendanceReward(int attendanceCount, ulong itemId, int quantity)
	{
		this.attendanceCount = attendanceCount;

		itemPackage = new ItemPackage(itemId, quantity);
	}
}
