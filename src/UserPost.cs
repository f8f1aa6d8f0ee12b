/*
 * Represents a mailbox post carrying item rewards, with a sender, category, title, expiry time and
 * received flag. A post is built either from parallel arrays of item ids and quantities or from
 * JSON. ToJson writes it back under the same field names, with numbers carried as strings.
 * SystemSenderId defines negative sender ids for reward sources. The received flag travels under
 * the JSON key isChecked in both directions.
 */
using System;
using LorsaRio.Utility;

public class UserPost
{
    public enum Category
    {
        Normal,
        Guild
    }

    public enum SystemSenderId
    {
        MissionReward = -1,
        AttendanceReward = -2,
        GuildReward = -3,
    }

    public int senderId;
    public Category category;
    public string senderName;
    public string title;
    public ItemPackage[] itemPackages;
    public DateTime expireTime;
    public bool isReceived;

    /// <summary>
    /// quantities must be at least as long as items, or indexing throws. New posts start unreceived.
    /// </summary>
    public UserPost(Category category, int senderId, string senderName, string title, ulong[] items, int[] quantities, DateTime expireTime)
    {
        this.senderId = senderId;
        this.title = title;
        this.senderName = senderName;
        this.category = category;

        // The array length follows items, so any quantities beyond items.Length are ignored.
        itemPackages = new ItemPackage[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            itemPackages[i] = new ItemPackage(items[i], quantities[i]);
        }
        this.expireTime = expireTime;
        isReceived = false;
    }

    public UserPost(JSONObject json)
    {
        string value = string.Empty;
        // Every field is read as a string with a fallback given as the last argument. A missing
        // senderId or category becomes 0, and a missing title or senderName becomes the text NULL.
        json.GetField(out value, "senderId", "0");
        senderId = ConvertUtility.ToInt(value);
        json.GetField(out title, "title", "NULL");
        json.GetField(out senderName, "senderName", "NULL");
        json.GetField(out value, "category", "0");
        // Any integer is accepted; values other than 0 and 1 produce a Category with no named
        // member.
        category = (Category)ConvertUtility.ToInt(value);

        var jsonPackages = json.GetField("itemPackages");
        // A missing itemPackages field leaves the array null rather than empty, and ToJson has a
        // separate branch for that case.
        if (jsonPackages != null)
        {
            ulong itemId = 0;
            int quantity = 0;
            // Each package falls back to "0" for a missing itemId or quantity, so it gets 0 for
            // that value.
            itemPackages = new ItemPackage[jsonPackages.Count];
            for (int i = 0; i < itemPackages.Length; i++)
            {
                jsonPackages[i].GetField(out value, "itemId", "0");
                itemId = ConvertUtility.ToUnsignedLong(value);
                jsonPackages[i].GetField(out value, "quantity", "0");
                quantity = ConvertUtility.ToInt(value);
                itemPackages[i] = new ItemPackage(itemId, quantity);
            }
        }
        else
        {
            itemPackages = null;
        }

        // The time is written with DateTime.ToString and read with DateTime.Parse, both in the
        // current culture, so reading and writing must use the same culture. A missing field falls
        // back to the default DateTime.
        json.GetField(out value, "expireTime", default(DateTime).ToString());
        expireTime = DateTime.Parse(value);
        json.GetField(out isReceived, "isChecked", false);
    }

    public JSONObject ToJson()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("senderId", senderId.ToString());
        json.AddField("senderName", senderName);
        json.AddField("title", title);
        json.AddField("category", ((int)category).ToString());

        JSONObject jsonPackages = new JSONObject(JSONObject.Type.ARRAY);
        if (itemPackages != null)
        {
            for (int i = 0; i < itemPackages.Length; i++)
            {
                JSONObject jsonPackage = new JSONObject(JSONObject.Type.OBJECT);
                jsonPackage.AddField("itemId", itemPackages[i].itemId.ToString()); // json은 64bit 숫자를 지원하지 않아서 string으로.
                jsonPackage.AddField("quantity", itemPackages[i].quantity.ToString());
                jsonPackages.Add(jsonPackage);
            }
            json.AddField("itemPackages", jsonPackages);
        }
        else
        {
            // A null package array is written as an empty string rather than an empty array, so
            // the key is always present.
            json.AddField("itemPackages", string.Empty);
        }

        json.AddField("expireTime", expireTime.ToString());
        json.AddField("isChecked", isReceived);
        return json;
    }
}
