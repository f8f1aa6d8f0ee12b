using System;
using System.Linq;
using System.Threading;
using AwsBackend;
using Facebook.Unity;
using GooglePlayGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The lobby menu and its windows (M30-M42) with the mailbox, reconnect, sound and guest id beneath
/// them (B8, B12, B14, B18), each from the start as a player meets it.
/// </summary>
public class LobbyMenuTests : GameTest
{
    const string Menu = "MainLobbyApplication/View/UI Canvas/MainLobby/UIMenuPanel";
    const string Sub = Menu + "/SubWindow/";
    const string Attendance = Menu + "/Window/Attendance/Window/Buttons";
    const string Settings = Sub + "SettingWindow(Clone)";
    const string Options = Settings + "/Window/UIContent/";
    const string Mail = Sub + "PostWindow(Clone)/Window/";
    const string Rows = Mail + "UIContent/Scroll View/Viewport/Content";
    const string ResetInput = "ResetDataWindow(Clone)/Window/InputButton/TextMeshPro - InputField/Text Area/Text";
    const string Ok = "click " + Alert + "/Window/Buttons/Button0";

    static string Game(ulong id) => OMTUtility.GetGameString(id);

    static T Get<T>(string path) => Find(path).GetComponent<T>();

    /// <summary>
    /// A first start as a guest, into the lobby.
    /// </summary>
    protected void ToLobby()
    {
        FirstStartAsGuest();
        EnterLobby();
        EngineHost.Run(0.5f);
    }

    protected void OpenMenu(string window = null)
    {
        Run("notify lobby.menu.button@click");
        if (window != null)
        {
            Run("notify menu." + window + ".button@click");
        }
    }

    /// <summary>
    /// The attendance element of the index, clicked as the player does.
    /// </summary>
    protected void ClickAttendance(int index)
    {
        Find(Attendance).transform.GetChild(index).GetComponent<Button>().onClick.Invoke();
        EngineHost.Step();
    }

    protected void ClickRow(int index = 0)
    {
        Find(Rows).transform.GetChild(index).SendMessage("OnClickPostElementReceive");
        EngineHost.Step();
    }

    [Fact]
    public void MenuOpensEachSubWindowAndBackClosesIt()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu();
        Assert.NotNull(Find("MainLobbyApplication/View/UI Canvas/MainLobby/BackgroundWall"));

        foreach (string window in new[] { "guide", "story", "creater", "setting", "post", "ranking", "coupon" })
        {
            Run("notify menu." + window + ".button@click");
            Assert.Equal(1, Find(Menu + "/SubWindow").transform.childCount);
            Assert.Null(Find(Menu + "/Window"));
            Run("notify lobby.menu.exit.button@click");
            Assert.NotNull(Find(Menu + "/Window"));
        }
        Run("notify menu.creater.button@click", "send \"" + Sub + "CreatorsWindow(Clone)\" OnHonoraryMembers false");
        Assert.Null(Find(Sub + "CreatorsWindow(Clone)/_honoraryMemberScrollView"));
        Run("notify lobby.menu.exit.button@click", "notify menu.guide.button@click", "send \"" + Sub + "GuideWindow(Clone)/Window/UIContent/Links/navercafe\" OnPointerClick");
        Assert.Equal(new[] { "http://cafe.naver.com/examplestudio" }, EngineHost.OpenedURLs);

        Run("notify lobby.menu.exit.button@click", "notify lobby.menu.exit.button@click");
        Assert.Null(Find(Menu));
        Assert.Null(Find("MainLobbyApplication/View/UI Canvas/MainLobby/BackgroundWall"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AttendanceRewardsArePostedAndTheListStartsOverWhenAllAreTaken()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu();
        ClickAttendance(0);

        Assert.True(User.Instance.ReceivedAttendanceRewards[0]);
        Assert.Equal(string.Format(Game(105000006), 1), User.Instance.PostList.Single().title);
        Assert.Contains(Game(105000004), Screen);
        Assert.False(Find(Attendance).transform.GetChild(0).GetComponent<Button>().interactable);

        Run(Ok);
        User.Instance.AttendanceCount = GameData.Instance.AttendanceRewards.Count;
        for (int i = 1; i < GameData.Instance.AttendanceRewards.Count; i++)
        {
            ClickAttendance(i);
            Run(Ok);
        }
        Assert.Equal(GameData.Instance.AttendanceRewards.Count, User.Instance.PostList.Count);
        Assert.DoesNotContain(true, User.Instance.ReceivedAttendanceRewards);
        Assert.Equal(0, User.Instance.AttendanceCount);
    }

    [Fact]
    public void AnAttendanceRewardNotReachedOrAlreadyTakenGivesNothing()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu();
        Assert.False(Find(Attendance).transform.GetChild(1).GetComponent<Button>().interactable);
        ClickAttendance(1);
        Assert.Empty(User.Instance.PostList);
        Assert.Null(Find(Alert));

        ClickAttendance(0);
        Run(Ok);
        ClickAttendance(0);
        Assert.Single(User.Instance.PostList);
        Assert.Null(Find(Alert));
    }

    [Fact]
    public void CouponInputCopiesTheKeyboardTextAndConfirmReadsIt()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu("coupon");
        Run("keyboard SPRING2017", "notify coupon.input.button@click");
        Assert.Equal("SPRING2017", Get<TextMeshProUGUI>(Sub + "CouponWindow(Clone)/Window/InputButton/Text").text);

        Run("notify coupon.confirm.button@click");
        Assert.Contains("[Log] SPRING2017", Output.ToString());
    }

    [Fact]
    public void ACouponConfirmedWithAnEmptyFieldOnlyPrintsIt()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu("coupon");
        Run("notify coupon.confirm.button@click");

        Assert.Contains("[Log] " + Environment.NewLine, Output.ToString());
        Assert.Null(Find(Alert));
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// The first attendance reward taken, then the mailbox opened.
    /// </summary>
    protected void ToMailWithAReward()
    {
        ToLobby();
        OpenMenu();
        ClickAttendance(0);
        Run(Ok, "notify menu.post.button@click");
    }

    [Fact]
    public void MailTabsListThePostsAndAReceivedPostDeliversItsPackages()
    {
        if (Isolated())
            return;
        ToMailWithAReward();
        string row = Rows + "/UIPostElement(Clone)/";
        Assert.Equal(string.Format(Game(105000139), 60), Get<TextMeshProUGUI>(row + "Texts/Deadline").text);
        Run("click \"" + Mail + "ToggleGroupTab/ToggleGuild\"");
        Assert.Null(Find(row));
        Run("click \"" + Mail + "ToggleGroupTab/ToggleNormal\"");
        Assert.NotNull(Find(row + "Button"));

        ClickRow();
        Assert.Equal(10, User.Instance.Gem);
        Assert.True(User.Instance.PostList[0].isReceived);
        Assert.Contains(Alert + "/Window/MessageText: " + Game(100010005) + " " + string.Format(Game(100010038), 10), Screen);
        Assert.Null(Find(row + "Button"));
    }

    [Fact]
    public void APostAlreadyReceivedOrNoLongerThereGivesTheFailureAlert()
    {
        if (Isolated())
            return;
        ToMailWithAReward();
        ClickRow();
        Run(Ok);
        ClickRow();
        Assert.Contains(Alert + "/Window/MessageText: " + Game(105000180), Screen);
        Run(Ok);

        User.Instance.DeletePost(0);
        ClickRow();
        Assert.Contains(Alert + "/Window/MessageText: " + Game(105000180), Screen);
        Assert.Equal(10, User.Instance.Gem);
    }

    [Fact]
    public void TheMailboxKeepsFiftyDropsExpiredAndUntitledPostsAndSavesThem()
    {
        if (Isolated())
            return;
        ToLobby();
        var user = User.Instance;
        user.OnPostReceive(UserPost.Category.Normal, 1, "sender", string.Empty, new ulong[0], new int[0], DateTime.Now.AddDays(1));
        user.OnPostReceive(UserPost.Category.Normal, 1, string.Empty, "title", new ulong[0], new int[0], DateTime.Now.AddDays(1));
        Assert.Empty(user.PostList);
        for (int i = 0; i < User.MaxPostCount + 1; i++)
        {
            user.OnPostReceive(UserPost.Category.Guild, 1, "sender", "post" + i, new ulong[0], new int[0], DateTime.Now.AddSeconds(i == 1 ? -1 : 60));
        }
        Assert.Equal(User.MaxPostCount, user.PostList.Count);
        Assert.Equal("post1", user.PostList[0].title);

        OpenMenu("post");
        Assert.Equal("post2", user.PostList[0].title);
        Run("notify lobby.menu.exit.button@click");
        ClickAttendance(0);
        Restart(nameof(MailboxAfterRestart), user.PostList.Last().title);
    }

    void MailboxAfterRestart(string systemPost)
    {
        Assert.Equal(User.MaxPostCount, User.Instance.PostList.Count);
        Assert.Equal(systemPost, User.Instance.PostList.Last().title);
    }

    const string Ranks = Sub + "RankWindow(Clone)/Window/UIContent/RankElementGroup";

    static string RankRow(int row, string text) => Find(Ranks).transform.GetChild(row).Find(text).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void RankingShowsTheOwnRankAndTheTopTenThenTheSavedCopy()
    {
        if (Isolated())
            return;
        ToLobby();
        OpenMenu("ranking");
        EngineHost.Run(0.1f);
        Assert.Equal("1", RankRow(0, "Rank"));
        Assert.Equal(User.Instance.UserName, RankRow(1, "Name"));
        Assert.Equal("1", RankRow(1, "Level"));
        Assert.Equal(Game(100010112), Get<TextMeshProUGUI>(Sub + "RankWindow(Clone)/Window/UIContent/ItemTitle/Title0").text);

        LambdaService.SetReply("ShowRankInfo", "[7]");
        Run("notify lobby.menu.exit.button@click", "notify menu.ranking.button@click");
        Assert.Equal("1", RankRow(0, "Rank"));
        Assert.Equal(User.Instance.UserName, RankRow(1, "Name"));
    }

    [Fact]
    public void AFailedRankingReplyShowsTheSavedCopyOrElseAnAlert()
    {
        if (Isolated())
            return;
        ToLobby();
        LambdaService.SetReply("ShowRankInfo", "[7]");
        OpenMenu("ranking");
        EngineHost.Run(0.1f);
        Assert.Contains(Alert + "/Window/MessageText: " + Game(105020024), Screen);
        Run(Ok);
        Assert.Null(Find(Sub + "RankWindow(Clone)"));

        LambdaService.SetReply("ShowRankInfo", null);
        Run("notify menu.ranking.button@click", "wait 0.1", "notify lobby.menu.exit.button@click");
        User.Instance.Level = 2;
        LambdaService.SetReply("ShowRankInfo", "[7]");
        Run("notify menu.ranking.button@click", "wait 0.1");
        Assert.Null(Find(Alert));
        Assert.Equal("1", RankRow(0, "Rank"));
        Assert.Equal("1", RankRow(1, "Level"));
    }
}
