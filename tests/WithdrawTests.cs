/*
 * Drives the cash-out screens through the UI harness: the tiered WithdrawView, the milestone-based
 * NewWithdarwView, the daily video quotas of PocketMoneyView, the day-by-day WelfareView tasks and
 * the NewRedView packets. Each test starts a fresh player, usually closing the rules window so
 * that level one is in front. It then clicks named buttons or list items, where a path such as
 * "list/0/btnGet" addresses a child of a list row. It checks both MyGameInfo or the data
 * singletons and the text, touchable and visible state of the widgets. Tips are read with
 * Board.Tip, and a wait of just over a second follows a tip before another tip is checked.
 */
using System.IO;
using FairyGUI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class WithdrawTests
{
    static MyGameInfo Info { get { return MyGameInfo.Instance; } }

    /// <summary>
    /// Starts a new player and closes the rules window shown on first launch, which leaves level
    /// one in front.
    /// </summary>
    static void InLevelOne()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
    }

    [Fact]
    public void WithdrawViewPaysTiersInOrderOnlyAfterThirtyDaysSignedIn()
    {
        InLevelOne();
        Play.Click("btnWithdraw2");
        // With no balance, the tier controller must sit at index 4, and a withdraw attempt must
        // only show the low-balance tip and disable the button.
        Assert.Equal(4, Play.View<WithdrawView>().UiCtrls["c1"].selectedIndex);
        Play.Click("btnWithdraw");
        Assert.Equal("余额不足，继续通关，赚取红包！", Board.Tip());
        Assert.False(Play.Get("WithdrawView", "btnWithdraw").touchable);
        Play.Wait(1.1f);

        // 160.5 covers the 150 tier, yet that tier is refused until the 100 tier has been paid.
        Info.Golds = 160.5f; // as after many levels
        Assert.Equal("160.50元", Play.Get("WithdrawView", "txtAllGolds").text);
        Play.Click("btn150");
        Play.Click("btnWithdraw");
        Assert.Equal("请先提现100元！", Board.Tip());
        Play.Wait(1.1f);

        Play.Click("btn100");
        Play.Click("btnWithdraw");
        // Choosing 100 opens the sign-in requirement page (c2 = 1), which asks for 30 consecutive
        // days and 20 videos a day, both still at 0. One video here raises TodayVideos but pays
        // nothing yet.
        Assert.Equal(1, Play.View<WithdrawView>().UiCtrls["c2"].selectedIndex);
        Assert.Equal("需连续签到（0/30）天，\n每日看（0/20）视频。\n是否立即看视频签到？", Play.Get("WithdrawView", "txtStr").text);
        Play.Click("btnVideo");
        Assert.Equal(1, Info.TodayVideos);
        Assert.Equal(0, Info.IsWD100);
        Play.Click("btnGet");

        // Setting LoginNum to 30 meets the requirement. The withdraw then sets IsWD100 to 1 and
        // resets LoginNum to 0. After confirming, the balance must read 60.51, the 100 tier must
        // be grayed and c1 must move to 5.
        Info.LoginNum = 30; // thirty days of twenty videos
        Play.Click("btnWithdraw");
        Assert.Equal(1, Info.IsWD100);
        Assert.Equal(0, Info.LoginNum);
        Play.Click("btnSure");
        Assert.Equal(60.51f, Info.Golds, 3);
        Assert.Equal("60.51元", Play.Get("WithdrawView", "txtAllGolds").text);
        Assert.True(Play.Get("WithdrawView", "btn100").grayed);
        Assert.Equal(5, Play.View<WithdrawView>().UiCtrls["c1"].selectedIndex);
        Play.NoErrors();
    }

    [Fact]
    public void NewWithdrawMilestonesUnlockByLevelAndVideosAndPayOutOnceADay()
    {
        InLevelOne();
        // Ten upgrades take the player from level 1 to level 11, which unlocks milestone rows 0
        // and 1 but not row 2.
        for (int i = 0; i < 10; i++)
            Play.Click("btnUpdate");
        Assert.Equal(11, Info.currLevel);
        Play.Click("btnWithdraw");
        Assert.Equal("通关5关", Board.Item("NewWithdarwView", "list", 0, "txtLevel").text);
        Assert.True(Board.Item("NewWithdarwView", "list", 1, "btnGet").touchable);
        Assert.False(Board.Item("NewWithdarwView", "list", 2, "btnGet").touchable);
        Assert.False(Play.Get("NewWithdarwView", "btnVideo").shown);

        // Claiming row 0 opens its video progress at 0/3. Three videos complete it, add 0.3 to
        // HaveGold and mark the row as taken.
        Play.Click("list/0/btnGet");
        Assert.Equal(0, Play.View<NewWithdarwView>().UiCtrls["c1"].selectedIndex);
        Assert.Equal("当前进度0/3个", Play.Get("NewWithdarwView", "txtCurr").text);
        for (int i = 0; i < 3; i++)
            Play.Click("btnVideo");
        Assert.Equal(0.3f, NewWithdrawData.instance.HaveGold);
        Assert.True(Board.Item("NewWithdarwView", "list", 0, "btnHaveGet").visible);
        Assert.True(Play.Get("NewWithdarwView", "groupWD").visible);

        // Row 1 asks for 8 videos in total. The 3 already watched count toward it, so 5 more reach
        // 8 and HaveGold becomes 0.3 + 0.3 = 0.6.
        Play.Click("list/1/btnGet");
        Assert.Equal("累计观看视频8个", Play.Get("NewWithdarwView", "txtNeed").text);
        for (int i = 0; i < 5; i++)
            Play.Click("btnVideo");
        Assert.Equal(0.6f, NewWithdrawData.instance.HaveGold, 4);
        Assert.Equal(1, Play.View<NewWithdarwView>().UiCtrls["c1"].selectedIndex);
        Assert.False(Play.Get("NewWithdarwView", "btnVideo").shown);

        // One payout takes 0.3 and counts one withdrawal for today. A second attempt on the same
        // day only shows the once-a-day tip.
        Play.Click("btnWD");
        Assert.Equal(1, Info.HaveWDTimes);
        Assert.Equal(0.3f, NewWithdrawData.instance.HaveGold, 4);
        Play.Wait(1.1f);
        Play.Click("btnWD");
        Assert.Equal("今日已完成提现,请明日再来！", Board.Tip());
        Assert.Equal(1, Info.HaveWDTimes);
        Play.NoErrors();
    }

    [Fact]
    public void PocketMoneyVideosFillTheQuotasAndAFullQuotaPaysOut()
    {
        InLevelOne();
        Play.Click("btnWithdraw3");
        // A new day starts with 20 of 20 videos left.
        Assert.Equal("今日剩余:(20/20)", Play.Get("PocketMoneyView", "txtHaveTimes").text);
        Assert.Equal("5元", Board.Item("PocketMoneyView", "list", 2, "txtReward").text);
        Assert.False(Board.Item("PocketMoneyView", "list", 0, "btnWD").touchable);

        int videos = 0;
        // Watches videos until row 0's quota unlocks, with a cap of 20 so that a quota that never
        // unlocks still ends the loop. The quota must need between 4 and 11 videos, and the
        // remaining count must drop by one per video.
        while (!Board.Item("PocketMoneyView", "list", 0, "btnWD").touchable && videos < 20)
        {
            Play.Click("btnVideo");
            videos++;
        }
        Assert.InRange(videos, 4, 11);
        Assert.Equal("今日剩余:(" + (20 - videos) + "/20)", Play.Get("PocketMoneyView", "txtHaveTimes").text);
        Assert.False(Board.Item("PocketMoneyView", "list", 2, "btnWD").touchable);

        // Paying row 0 records one withdrawal for quota 1 and locks the row again.
        Play.Click("list/0/btnWD");
        Assert.Equal(1, ShareRedSchduleData.Instance.GetWDTimes(1));
        Assert.False(Board.Item("PocketMoneyView", "list", 0, "btnWD").touchable);

        // Uses up the rest of the 20 videos. The 21st video is refused with a tip and must not
        // raise AllVideo.
        for (; videos < 20; videos++)
            Play.Click("btnVideo");
        int watched = Info.AllVideo;
        Play.Click("btnVideo");
        Assert.Equal("今日视频次数已经用完,请明日再来", Board.Tip());
        Assert.Equal(watched, Info.AllVideo);
        Play.NoErrors();
    }

    [Fact]
    public void AQuotaMissingFromASavedRecordFillsFromZero()
    {
        Play.NewPlayer();
        // As saved before the third quota was in the sheet.
        string file = Path.Combine(EngineHost.SaveFolder, ShareRedSchduleData.Instance.DicDataKey + ".json");
        JObject record = JObject.Parse(File.ReadAllText(file));
        ((JObject)record["Dic_video_schdule"]).Remove("3");
        ((JObject)record["DicWDHistory"]).Remove("3");
        File.WriteAllText(file, record.ToString());

        Play.Restart();
        Play.Click("btnClose");
        Play.Click("btnWithdraw3");
        Play.Click("btnVideo");
        // One video must then fill quota 3 from zero, as well as quota 1.
        Assert.True(ShareRedSchduleData.Instance.GetNowSchdule(3) > 0);
        Assert.True(ShareRedSchduleData.Instance.GetNowSchdule(1) > 0);
        Play.NoErrors();
    }

    [Fact]
    public void WelfareTaskPaysOnceItsTargetIsMetAndLaterDaysStayLocked()
    {
        InLevelOne();
        Play.Click("btn12");
        // Task row 1 needs 5 videos. Each Go opens ObtainView, and claiming there and reopening
        // the welfare view advances the count by one, so five rounds reach 5/5.
        Assert.Equal("（0/5）", Board.Item("WelfareView", "listTask", 1, "txtPro").text);
        Assert.True(Board.Item("WelfareView", "listTask", 1, "btnGo").visible);
        for (int i = 0; i < 5; i++)
        {
            Play.Click("listTask/1/btnGo");
            Assert.Equal("ObtainView", Play.Top);
            Play.Click("btnGet");
            Play.Click("btn12");
        }
        Assert.Equal("（5/5）", Board.Item("WelfareView", "listTask", 1, "txtPro").text);
        Assert.True(Board.Item("WelfareView", "listDay", 0, "red").visible);

        // Claiming adds 1 to NewWDPro and swaps the claim button for the done title. After a 2.1 s
        // wait, the cash progress bar must read 10.
        Play.Click("listTask/1/btnGet");
        Assert.Equal(1f, Info.NewWDPro);
        Assert.Equal("恭喜获得1元", Play.Get("WelfareView", "txtAddPro").text);
        Assert.True(Board.Item("WelfareView", "listTask", 1, "title").visible);
        Assert.False(Board.Item("WelfareView", "listTask", 1, "btnGet").visible);
        Play.Click("btnSure");
        Assert.False(Play.Get("WelfareView", "btnSure").shown);
        Play.Wait(2.1f);
        Assert.Equal(10, ((GProgressBar)Play.Get("WelfareView", "proCash")).value, 3);

        // On the first day, day 2 stays locked, and tapping it only shows the unlock-rule tip.
        Play.Click("listDay/1");
        Assert.Equal("登陆2天并完成前一天任务解锁。", Board.Tip());
        Play.NoErrors();
    }

    [Fact]
    public void AnEarlierDaysFinishedTaskIsClaimedForThatDay()
    {
        Play.NewPlayer();
        // Claiming every task for day index 1 and moving OnLineDays to 2 makes currPropDay 2 after
        // the restart. Day 0's video task, with AllVideo at 5, is still complete but unclaimed.
        foreach (string task in new[] { "levelTask", "videoTask", "cashTask", "propTask" })
            Info.GetNewTask(1, task);
        Info.OnLineDays = 2;
        Info.AllVideo = 5;
        Play.Restart();
        Play.Click("btnClose");
        Assert.Equal(2, Info.currPropDay);
        Play.Click("btn12");
        Play.Click("listDay/0");
        Assert.Equal("（5/5）", Board.Item("WelfareView", "listTask", 1, "txtPro").text);

        // The claim is recorded under day 0, not the current day, and the progress text stays at
        // 5/5.
        Play.Click("listTask/1/btnGet");
        Assert.True(Info.IsNewWDGet(0, "videoTask"));
        Assert.Equal(1f, Info.NewWDPro);
        Assert.True(Board.Item("WelfareView", "listTask", 1, "title").visible);
        Assert.Equal("（5/5）", Board.Item("WelfareView", "listTask", 1, "txtPro").text);
        Play.NoErrors();
    }

    [Fact]
    public void NewRedViewOpensSixPacketsFreeThenEachNeedsAVideo()
    {
        InLevelOne();
        Play.Click("btnWithdraw6.66");
        // Opening NewRedView blocks tile input until the view is quit.
        Assert.False(TileButton.CanTouch);
        for (int k = 1; k <= 7; k++)
        {
            // Each packet k adds 6.66, so the balance reaches 6.66 × k. Packets 1 to 6 open
            // without a video, while packet 7 adds one to AllVideo.
            int videos = Info.AllVideo;
            Play.Click("redClose" + k);
            Assert.Equal("ObtainView", Play.Top);
            Assert.Equal(k == 7 ? videos + 1 : videos, Info.AllVideo);
            Assert.Equal(6.66f * k, Info.Golds, 3);
            Play.Click("btnGet");
            Assert.True(Play.Get("NewRedView", "redOpen" + k).visible);
            Assert.False(Play.Get("NewRedView", "redClose" + k).visible);
        }
        // Packet 8 stays closed after the loop, and quitting returns to RuleView and restores tile
        // input.
        Assert.True(Play.Get("NewRedView", "redClose8").visible);

        Play.Click("btnQuit");
        Assert.Equal("RuleView", Play.Top);
        Assert.True(TileButton.CanTouch);
        Play.NoErrors();
    }
}
