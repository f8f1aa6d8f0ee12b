/*
 * A player's level in one quest, identified by the quest id.
 */
using System;

[Serializable]
public struct UserQuest
{
    public ulong id;
    public int level;

    public UserQuest(ulong id, int level)
    {
        this.id = id;
        this.level = level;
    }
}
