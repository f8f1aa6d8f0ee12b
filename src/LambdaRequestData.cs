using System;
using System.Globalization;
using System.Text;

/// <summary>
/// A Lambda call being put together: the function name, a flat JSON object payload (every value
/// written as a JSON string, like the hand-built payloads) and the callback run after the reply.
/// Sent with AwsManager.InvokeLambda(LambdaRequestData).
/// </summary>
public class LambdaRequestData
{
    readonly StringBuilder _payload = new StringBuilder();

    public LambdaRequestData(string functionName)
    {
        FunctionName = functionName;
    }

    public string FunctionName { get; private set; }

    public Action Callback { get; private set; }

    /// <summary>
    /// The payload JSON, e.g. {"AccountId":"...", "Kill":"12"}.
    /// </summary>
    public string Payload
    {
        get { return "{" + _payload + "}"; }
    }

    /// <summary>
    /// Adds "key":"value"; numbers are written in invariant culture.
    /// </summary>
    public void AppendPayload(string key, object value)
    {
        if (_payload.Length > 0)
        {
            _payload.Append(", ");
        }
        string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        _payload.Append('"').Append(Escape(key)).Append("\":\"").Append(Escape(text)).Append('"');
    }

    public void SetCallbackAction(Action callback)
    {
        Callback = callback;
    }

    static string Escape(string text)
    {
        return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }
}
