using System;
using UnityEngine;
using Xunit;

public class DailyTests
{
    [Fact]
    public void ANewServerDayResetsTheDailyCountersAndTrimsFullProgress()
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
        float full = data.GetNowSchdule(1), other = data.GetNowSchdule(2);
        int remaining = data.mCommonData.MDaydata.RemainVideos;
        Assert.True(full > 1);

        Play.Restart();
        data = ShareRedSchduleData.Instance;
        Assert.Equal(1, MyGameInfo.Instance.DayLotteryTime);
        Assert.Equal(1, MyGameInfo.Instance.OnLineDays);
        Assert.Equal(remaining, data.mCommonData.MDaydata.RemainVideos);
        Assert.Equal(full, data.GetNowSchdule(1));

        Play.Server.Offset = TimeSpan.FromDays(1);
        Play.Restart();
        data = ShareRedSchduleData.Instance;
        Assert.Equal(0, MyGameInfo.Instance.DayLotteryTime);
        Assert.Equal(2, MyGameInfo.Instance.OnLineDays);
        Assert.Equal(20, data.mCommonData.MDaydata.RemainVideos);
        // Progress past 100 % keeps only what is over.
        Assert.Equal(full - 1, data.GetNowSchdule(1), 3);
        Assert.Equal(other, data.GetNowSchdule(2));
        Play.Click("btnClose");
        Play.Click("btnWithdraw3");
        Assert.Equal("今日剩余:(20/20)", Play.Get("PocketMoneyView", "txtHaveTimes").text);
        Play.NoErrors();
    }
}
