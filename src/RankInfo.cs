/// <summary>
/// 유저 랭킹 정보.
/// </summary>
public struct RankInfo
{
    public string name;
    public int ranking;

    public int level;
    public int chapter;

    /// <summary>
    /// Stores the values exactly as given; nothing checks ranking, level or chapter against any
    /// range.
    /// </summary>
    public RankInfo(string name, int ranking, int level, int chapter)
    {
        this.name = name;
        this.ranking = ranking;

        this.level = level;
        this.chapter = chapter;
    }
}
