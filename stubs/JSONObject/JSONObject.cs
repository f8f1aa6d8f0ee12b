// Replacement for JSONObject (the Defective Studios / Matt Schoen JSON class, old version): parse, fields, print.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>
/// A JSON value: object, array, string, number, bool or null. Parsing is done by System.Text.Json;
/// strings keep their escapes as raw text (the game unescapes "\\n", "\\t" and "\"" itself), object
/// keys keep their order, and a number sets <see cref="i"/> only when its text has no '.'.
/// </summary>
public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    private static readonly char[] Whitespace = { ' ', '\r', '\n', '\t', '\uFEFF' };

    private Type type = Type.NULL;
    private List<string> keys;
    // Strings made by code are escaped on Print; parsed strings already hold their escapes.
    private bool rawString;
    private bool useInt;

    public List<JSONObject> list;
    public string str;
    public double n;
    public long i;
    public bool b;

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY)
        {
            list = new List<JSONObject>();
        }
        if (t == Type.OBJECT)
        {
            keys = new List<string>();
        }
    }

    /// <summary>
    /// Parses <paramref name="str"/>. Empty or badly formed text gives a null value (the bad case
    /// is logged). maxDepth -2 means no depth limit, which is the only value the game passes.
    /// </summary>
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        str = str.Trim(Whitespace);
        if (str.Length == 0)
        {
            return;
        }
        var reader = new Utf8JsonReader(Encoding.UTF8.GetBytes(str), new JsonReaderOptions
        {
            AllowTrailingCommas = !strict,
            CommentHandling = strict ? JsonCommentHandling.Disallow : JsonCommentHandling.Skip
        });
        try
        {
            reader.Read();
            Read(ref reader);
        }
        catch (JsonException)
        {
            type = Type.NULL;
            list = null;
            keys = null;
            this.str = null;
            UnityEngine.Debug.LogWarning("improper JSON formatting:" + str);
        }
    }

    private JSONObject(ref Utf8JsonReader reader)
    {
        Read(ref reader);
    }

    private static JSONObject Wrap(Type t, string s = null, double num = 0, long whole = 0, bool flag = false, bool isInt = false)
    {
        return new JSONObject { type = t, str = s, n = num, i = whole, b = flag, useInt = isInt };
    }

    /// <summary>Reads the value the reader stands on, children included.</summary>
    private void Read(ref Utf8JsonReader reader)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.StartObject:
                type = Type.OBJECT;
                list = new List<JSONObject>();
                keys = new List<string>();
                while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
                {
                    keys.Add(Encoding.UTF8.GetString(reader.ValueSpan));
                    reader.Read();
                    list.Add(new JSONObject(ref reader));
                }
                break;
            case JsonTokenType.StartArray:
                type = Type.ARRAY;
                list = new List<JSONObject>();
                while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                {
                    list.Add(new JSONObject(ref reader));
                }
                break;
            case JsonTokenType.String:
                type = Type.STRING;
                str = Encoding.UTF8.GetString(reader.ValueSpan);
                rawString = true;
                break;
            case JsonTokenType.Number:
                type = Type.NUMBER;
                string text = Encoding.UTF8.GetString(reader.ValueSpan);
                n = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                if (text.IndexOf('.') < 0 && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long whole))
                {
                    i = whole;
                    useInt = true;
                }
                break;
            case JsonTokenType.True:
            case JsonTokenType.False:
                type = Type.BOOL;
                b = reader.TokenType == JsonTokenType.True;
                break;
            default:
                type = Type.NULL;
                break;
        }
    }

    public bool IsNull
    {
        get { return type == Type.NULL; }
    }

    public bool IsArray
    {
        get { return type == Type.ARRAY; }
    }

    /// <summary>The number as a float.</summary>
    public float f
    {
        get { return (float)n; }
    }

    /// <summary>Number of elements of an array or fields of an object; -1 for other values.</summary>
    public int Count
    {
        get { return list == null ? -1 : list.Count; }
    }

    /// <summary>Element or field value by position; null past the end.</summary>
    public JSONObject this[int index]
    {
        get { return list != null && index < list.Count ? list[index] : null; }
    }

    /// <summary>Appends to an array (a null value becomes an empty array first). Null is ignored.</summary>
    public void Add(JSONObject obj)
    {
        if (!obj)
        {
            return;
        }
        if (type != Type.ARRAY)
        {
            type = Type.ARRAY;
            list ??= new List<JSONObject>();
            keys = null;
        }
        list.Add(obj);
    }

    public void Add(bool val)
    {
        Add(Wrap(Type.BOOL, flag: val));
    }

    public void Add(int val)
    {
        Add(Wrap(Type.NUMBER, num: val, whole: val, isInt: true));
    }

    /// <summary>Appends a field (a non-object becomes an object first). A null value is ignored.</summary>
    public void AddField(string name, JSONObject obj)
    {
        if (!obj)
        {
            return;
        }
        if (type != Type.OBJECT)
        {
            keys = new List<string>();
            if (type == Type.ARRAY)
            {
                for (int index = 0; index < list.Count; index++)
                {
                    keys.Add(index.ToString(CultureInfo.InvariantCulture));
                }
            }
            list ??= new List<JSONObject>();
            type = Type.OBJECT;
        }
        keys.Add(name);
        list.Add(obj);
    }

    public void AddField(string name, bool val)
    {
        AddField(name, Wrap(Type.BOOL, flag: val));
    }

    public void AddField(string name, float val)
    {
        AddField(name, Wrap(Type.NUMBER, num: val));
    }

    public void AddField(string name, int val)
    {
        AddField(name, Wrap(Type.NUMBER, num: val, whole: val, isInt: true));
    }

    public void AddField(string name, string val)
    {
        AddField(name, Wrap(Type.STRING, s: val));
    }

    /// <summary>The first field of that name, or null if there is none or this is not an object.</summary>
    public JSONObject GetField(string name)
    {
        int index = IndexOf(name);
        return index < 0 ? null : list[index];
    }

    private int IndexOf(string name)
    {
        return type == Type.OBJECT ? keys.IndexOf(name) : -1;
    }

    public bool GetField(out bool field, string name, bool fallback = false)
    {
        int index = IndexOf(name);
        field = index < 0 ? fallback : list[index].b;
        return index >= 0;
    }

    public bool GetField(out int field, string name, int fallback = 0)
    {
        int index = IndexOf(name);
        field = index < 0 ? fallback : (int)list[index].n;
        return index >= 0;
    }

    public bool GetField(out string field, string name, string fallback = null)
    {
        int index = IndexOf(name);
        field = index < 0 ? fallback : list[index].str;
        return index >= 0;
    }

    /// <summary>Writes the value as JSON text; pretty adds line breaks and tab indents.</summary>
    public string Print(bool pretty = false)
    {
        var builder = new StringBuilder();
        Stringify(builder, pretty, 0);
        return builder.ToString();
    }

    private void Stringify(StringBuilder builder, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.STRING:
                builder.Append('"').Append(rawString || str == null ? str : Escape(str)).Append('"');
                break;
            case Type.NUMBER:
                // A value that is exactly a float (set from a float field) prints as that float.
                builder.Append(useInt ? i.ToString(CultureInfo.InvariantCulture)
                    : n == (float)n ? ((float)n).ToString("R", CultureInfo.InvariantCulture)
                    : n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                builder.Append(b ? "true" : "false");
                break;
            case Type.NULL:
                builder.Append("null");
                break;
            default:
                bool isObject = type == Type.OBJECT;
                builder.Append(isObject ? '{' : '[');
                for (int index = 0; index < list.Count; index++)
                {
                    if (index > 0)
                    {
                        builder.Append(',');
                    }
                    if (pretty)
                    {
                        builder.Append('\n').Append('\t', depth + 1);
                    }
                    if (isObject)
                    {
                        builder.Append('"').Append(keys[index]).Append("\":");
                    }
                    list[index].Stringify(builder, pretty, depth + 1);
                }
                if (pretty && list.Count > 0)
                {
                    builder.Append('\n').Append('\t', depth);
                }
                builder.Append(isObject ? '}' : ']');
                break;
        }
    }

    private static string Escape(string text)
    {
        var builder = new StringBuilder(text.Length + 8);
        foreach (char c in text)
        {
            switch (c)
            {
                case '"': builder.Append("\\\""); break;
                case '\\': builder.Append("\\\\"); break;
                case '\n': builder.Append("\\n"); break;
                case '\r': builder.Append("\\r"); break;
                case '\t': builder.Append("\\t"); break;
                default:
                    if (c < ' ')
                    {
                        builder.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        builder.Append(c);
                    }
                    break;
            }
        }
        return builder.ToString();
    }

    public override string ToString()
    {
        return Print();
    }

    /// <summary>True for any JSONObject, false for a null reference.</summary>
    public static implicit operator bool(JSONObject o)
    {
        return (object)o != null;
    }
}
