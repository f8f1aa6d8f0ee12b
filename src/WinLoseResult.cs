/// <summary>
/// Tracks wins, losses and the current win streak, read from and written to JSON under the keys
/// WinCount, LoseCount and StraightWin. Win extends the streak; Lose and Draw reset it, and a draw
/// counts toward neither total. WinRate is wins over wins plus losses, so 3 wins and 1 loss give
/// 0.75, and no games give 0. A null or JSON-null input leaves every count at 0.
/// </summary>
public class WinLoseResult
{
    public int winCount;
    public int loseCount;
    public int straightWin;

    public float WinRate
    {
        get
        {
            int total = winCount + loseCount;
            return total == 0 ? 0f : (float)winCount / total;
        }
    }

    public WinLoseResult()
    {
    }

    public WinLoseResult(JSONObject json)
    {
        if (json == null || json.IsNull)
            return;
        json.GetField(out winCount, "WinCount");
        json.GetField(out loseCount, "LoseCount");
        json.GetField(out straightWin, "StraightWin");
    }

    public void Win()
    {
        winCount++;
        straightWin++;
    }

    public void Lose()
    {
        loseCount++;
        straightWin = 0;
    }

    public void Draw()
    {
        straightWin = 0;
    }

    public JSONObject ToJson()
    {
        JSONObject json = new JSONObject();
        json.AddField("WinCount", winCount);
        json.AddField("LoseCount", loseCount);
        json.AddField("StraightWin", straightWin);
        return json;
    }
}
