using System;
using UnityEngine;
using Xunit;

public class DailyTests
{
    [Fact]
    public void ANewServerDayResetsTheDailyCountersAndKeepsAPaidQuotaAtItsPercentage()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        Play.Click("btnTurntable");
        Play.Click("list/0/btnLucky");
        Play.Wait(6);
        Assert.Equal(1, MyGameInfo.Instance.DayLotteryTime);

        Play.Click("btnWithdraw3");
        Assert.Equal("PocketMoneyView", Play.Top);
        ShareRedSchduleData data = ShareRedSchduleData.Instance;
        for (int i = 0; i < 20 && data.GetNowSchdule(1) <= 1; i++)
            Play.Click("btnVideo");
        Play.Click("list/0/btnWD");
        Assert.Equal(1, data.GetWDTimes(1));
        Play.Wait(1);
        string paid = Board.Item("PocketMoneyView", "list", 0, "pro").asCom.GetChild("title11").text;
        float progress = data.GetNowSchdule(1), other = data.GetNowSchdule(2);
        int remaining = data.mCommonData.MDaydata.RemainVideos;
        Assert.True(remaining < 20);

        Play.Restart();
        data = ShareRedSchduleData.Instance;
        Assert.Equal(1, MyGameInfo.Instance.DayLotteryTime);
        Assert.Equal(1, MyGameInfo.Instance.OnLineDays);
        Assert.Equal(remaining, data.mCommonData.MDaydata.RemainVideos);

        Play.Server.Offset = TimeSpan.FromDays(1);
        Play.Restart();
        data = ShareRedSchduleData.Instance;
        Assert.Equal(0, MyGameInfo.Instance.DayLotteryTime);
        Assert.Equal(2, MyGameInfo.Instance.OnLineDays);
        Assert.Equal(progress, data.GetNowSchdule(1));
        Assert.Equal(other, data.GetNowSchdule(2));
        Play.Click("btnClose");
        Play.Click("btnWithdraw3");
        Play.Wait(1);
        Assert.Equal("今日剩余:(20/20)", Play.Get("PocketMoneyView", "txtHaveTimes").text);
        Assert.Equal(paid, Board.Item("PocketMoneyView", "list", 0, "pro").asCom.GetChild("title11").text);
        Assert.DoesNotContain("-", paid);
        Play.NoErrors();
    }
}
