/*
 * Holds a player's costume record: id, level, bonus quantity and a flag telling whether the last
 * server update changed anything. UpdateFromLambdaJson merges a JSON response into this record
 * only when the ids match. It sets isChanged by comparing the old and new level and extra
 * quantity.
 */
using UnityEngine;
using System;
using LorsaRio.Utility;

[Serializable]
public class UserCostume
{
    public ulong id;
    public int level;
    public bool isChanged; // 변경 여부
    public int extraQuantity; // 장착 아이템의 수량에 유저의 코스튬 레벨에 따른 보너스 추가수량.

    public UserCostume()
    {
    }

    public UserCostume(ulong id, int level, int extraQuantity, bool isChanged)
    {
        this.id = id;
        this.level = level;
        this.isChanged = isChanged;
        this.extraQuantity = extraQuantity;
    }

    /// <summary>
    /// Returns false and leaves every field untouched when the JSON id differs. For example, a
    /// record at level 3 with extra 2 that receives level 4 with extra 2 ends with isChanged true
    /// and level 4.
    /// </summary>
    public bool UpdateFromLambdaJson(string response)
    {
        var json = new JSONObject(response);
        ulong tmpId = ConvertUtility.ToUnsignedLong(json.GetField("Id").str);

        if(tmpId != id)
        {
            Debug.LogError("The ID in JSON does not match the existing ID.\nJson Id : " + tmpId + "\nId : " + id);
            return false;
        }
        
        int tmpLevel = 0;
        int tmpQuantity = 0;

        json.GetField(out tmpLevel, "CostumeLevel");
        json.GetField(out tmpQuantity, "ExtraQuantity");
        // Must run before level and extraQuantity are overwritten, since it compares against their
        // old values.
        isChanged = !(tmpLevel == level && tmpQuantity == extraQuantity);
        level = tmpLevel;
        extraQuantity = tmpQuantity;

        return true;
    }

    public override string ToString()
    {
        return string.Format("[UserCostume] id = {0}, level = {1}, isChanged = {2}, extraQuantity = {3}", id, level, isChanged, extraQuantity);
    }
}
