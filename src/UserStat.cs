/*
 * The level a player has reached in one stat, identified by its id.
 */
using System;

[Serializable]
public struct UserStat
{
    public ulong id;
    public int level;

    public UserStat(ulong id, int level)
    {
        this.id = id;
        this.level = level;
    }
}
