/*
 * A player's weapon record: the weapon id and its current level.
 */
using UnityEngine;
using System;

[Serializable]
public struct UserWeapon
{
    public ulong id;
    public int level;

    public UserWeapon(ulong id, int level)
    {
        this.id = id;
        this.level = level;
    }
}
