/*
 * Builds one cutscene entry from a JSON object whose fields hold comma-separated lists, and keeps
 * a per-device record of which entries have been shown. The constructor fills every property and
 * then derives Key from the condition and its value. RecordCutsceneKey and ContainsRecord both
 * read the same PlayerPrefs string and match that Key wrapped in bars.
 */
using System;
using UnityEngine;
using LorsaRio.Utility;

public class GrowthModeCutsceneInfo
{
    public GrowthModeCutsceneInfo(JSONObject jsonObj)
    {
        var imageNames = jsonObj.GetField("ImageNames").str;
        // Spaces are stripped before splitting, so "a, b" yields "a" and "b"; this also removes
        // any space inside a single name.
        this.ImageNames = imageNames.Replace(" ", string.Empty).Split(',');

        // Enum.Parse throws ArgumentException when the text is not a name of EntryCondition, such
        // as Level or Chapter, which ends construction.
        this.Condition = (EntryCondition)Enum.Parse(typeof(EntryCondition), jsonObj.GetField("EntryCondition").str);
        this.ConditionValue = ConvertUtility.ToUnsignedLong(jsonObj.GetField("EntryConditionValue").str);

        var descriptionIds = jsonObj.GetField("Descriptions").str.Replace(" ", string.Empty).Split(',');
        this.DescriptionIds = new ulong[descriptionIds.Length];
        for (int i = 0; i < this.DescriptionIds.Length; i++)
        {
            this.DescriptionIds[i] = ConvertUtility.ToUnsignedLong(descriptionIds[i]);
        }

        // Each list field is split and parsed on its own, so TweenTypes and TweenDurations each
        // get as many entries as their own field lists.
        var tweenTypeString = jsonObj.GetField("EntryTweenTypes").str.Replace(" ", string.Empty).Split(',');
        this.TweenTypes = new EntryTweenType[tweenTypeString.Length];
        for (int i = 0; i < this.TweenTypes.Length; i++)
        {
            this.TweenTypes[i] = (EntryTweenType)Enum.Parse(typeof(EntryTweenType), tweenTypeString[i]);
        }

        var tweenDurationsString = jsonObj.GetField("EntryTweenDurations").str.Replace(" ", string.Empty).Split(',');
        this.TweenDurations = new float[tweenDurationsString.Length];
        for (int i = 0; i < this.TweenDurations.Length; i++)
        {
            // Durations may hold fractional seconds.
            this.TweenDurations[i] = (float)ConvertUtility.ToDouble(tweenDurationsString[i]);
        }

        // Key is set last because it needs Condition and ConditionValue: Level with 12 gives
        // "Level/12".
        this.Key = GetKey(this.Condition, this.ConditionValue);
    }

    public string Key
    {
        get;
        private set;
    }

    public string[] ImageNames
    {
        get;
        private set;
    }

    public ulong[] DescriptionIds
    {
        get;
        private set;
    }

    public enum EntryCondition
    {
        Level, Chapter,
    }

    public EntryCondition Condition
    {
        get;
        private set;
    }

    public ulong ConditionValue
    {
        get;
        private set;
    }

    public enum EntryTweenType
    {
        FromLeft, FromRight, FromUp, FromDown, FromCenterBig, FromCenterSmall, FadeIn,
    }

    public EntryTweenType[] TweenTypes
    {
        get;
        private set;
    }

    public float[] TweenDurations
    {
        get;
        private set;
    }
    
    public static string GetKey(EntryCondition condition, ulong conditionValue)
    {
        // Produces the same text the constructor stores in Key, so a key can be built from a
        // condition and value without an instance.
        return condition.ToString() + "/" + conditionValue.ToString();
    }

    public void RecordCutsceneKey()
    {
        string record = PlayerPrefs.GetString("CutsceneShowRecord", string.Empty);
        // Looks for the key with its bars, as ContainsRecord does, so "Level/12" does not hide
        // "Level/1".
        if(!record.Contains(string.Format("|{0}|", this.Key)))
        {
            // Each entry carries bars on both sides, so two records give "|Level/1||Chapter/2|",
            // and every key can be matched with bars around it.
            record += string.Format("|{0}|", this.Key);
        }
        Debug.Log(record);
        PlayerPrefs.SetString("CutsceneShowRecord", record);
    }

    public bool ContainsRecord()
    {
        string record = PlayerPrefs.GetString("CutsceneShowRecord", string.Empty);
        Debug.Log(record);
        // Returns false when nothing has been recorded, since the stored default is an empty
        // string.
        return record.Contains(string.Format("|{0}|", this.Key));
    }
}
