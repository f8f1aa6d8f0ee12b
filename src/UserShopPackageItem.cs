/*
 * A player's record of one shop package: its id, creation and delivery times, and how many times
 * it has been delivered and purchased.
 */
using System;

[Serializable]
public struct UserShopPackageItem
{
    public ulong id;
    public DateTime createdTime;
    public DateTime deliveredTime;
    public int deliveredCount; // 지급횟수.
    public int purchasedCount; // 구매횟수.

    public UserShopPackageItem(ulong id, DateTime createdTime, DateTime deliveredTime, int deliveredCount, int purchasedCount)
    {
        this.id = id;
        this.createdTime = createdTime;
        this.deliveredTime = deliveredTime;
        this.deliveredCount = deliveredCount;
        this.purchasedCount = purchasedCount;
    }   
}
