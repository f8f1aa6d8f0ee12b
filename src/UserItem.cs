using System;

/// <summary>
/// One inventory stack of an item. A stack holds at most the item's QuantityGroupPer; User makes
/// more stacks for the rest. Stacks are told apart by GUID (the DynamoDB UUID).
/// </summary>
public class UserItem
{
    /// <summary>
    /// Set when the stack changed since the inventory was last viewed.
    /// </summary>
    public bool isChanged;

    public UserItem(ulong itemId, int quantity, string uuid)
    {
        ItemId = itemId;
        Quantity = quantity;
        Guid guid;
        GUID = Guid.TryParse(uuid, out guid) ? guid : Guid.NewGuid();
    }

    public UserItem(ulong itemId, int quantity, bool isChanged)
    {
        ItemId = itemId;
        Quantity = quantity;
        GUID = Guid.NewGuid();
        this.isChanged = isChanged;
    }

    public ulong ItemId { get; private set; }
    public int Quantity { get; private set; }
    public Guid GUID { get; private set; }

    public Item.ItemCategory Category
    {
        get { return GameData.Instance.GetItem(ItemId).Category; }
    }

    /// <summary>
    /// Stack limit from the item table; 0 or less means one unlimited stack.
    /// </summary>
    public int QuantityGroupPer
    {
        get
        {
            int limit = GameData.Instance.GetItem(ItemId).QuantityGroupPer;
            return limit > 0 ? limit : int.MaxValue;
        }
    }

    /// <summary>
    /// Adds up to the stack limit and returns what did not fit.
    /// </summary>
    public int AddQuantity(int num)
    {
        int added = Math.Min(num, QuantityGroupPer - Quantity);
        if (added <= 0)
        {
            return num;
        }
        Quantity += added;
        isChanged = true;
        return num - added;
    }

    /// <summary>
    /// Removes up to the stack's quantity and returns what is still to remove.
    /// </summary>
    public int SubQuantity(int num)
    {
        int removed = Math.Min(num, Quantity);
        Quantity -= removed;
        return num - removed;
    }
}
