using UnityEngine;
using System;

/// <summary>
/// Nothing here sets isChanged beyond the constructor, so callers own that flag.
/// </summary>
[Serializable]
public class UserPet
{
    public ulong id; // 펫 id.
    public int level; // 현재레벨 (코스튬레벨과 펫레벨은 동일하다. id숫자의 일치는 아님. 값은 코스튬마스터에 기록한다.)
    public bool isChanged; // 펫 정보 변경여부

    public UserPet()
    {
    }

    public UserPet(ulong id, int level, bool isChanged)
    {
        this.id = id;
        this.level = level;
        this.isChanged = isChanged;
    }
}
