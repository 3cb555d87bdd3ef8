/*
 * Checks game rules held by the MyGameInfo singleton and the Lottery helper against the loaded
 * config tables, with each test starting from a fresh player through Play.NewPlayer. Tests write
 * state straight onto MyGameInfo.Instance and read back the derived values, such as the grade, the
 * red-packet row, the star totals and the clamped counters, or they drive the UI with Play.Click
 * and Board lookups. Random draws are checked statistically over many trials with fixed
 * tolerances, and the weights and bounds they are checked against come from the tables.
 */
using System.Collections.Generic;
using System.Linq;
using EasyExcelGenerated;
using Xunit;

public class RuleTests
{
    [Fact]
    public void RedPacketAmountFallsInTheHongBaoRowOfTheCoinsGrade()
    {
        Play.NewPlayer();
        MyGameInfo info = MyGameInfo.Instance;
        foreach (HongBaoConfig row in info.GetConfigList<HongBaoConfig>())
        {
            // Probes both ends of each row's Section: its lower bound, and just under its upper
            // bound, with the upper probe capped at 5000 for rows whose bound lies above that.
            foreach (float golds in new[] { row.Section[0], System.Math.Min(row.Section[1] - 0.01f, 5000f) })
            {
                info.Golds = golds;
                Assert.Equal(row.ID, info.grade);
                Assert.Same(row, info.gradeConfig);
                // GetHongbao is random, so 30 draws per purse sample its range; the 0.0001 margin
                // absorbs float rounding at Min and Max.
                for (int i = 0; i < 30; i++)
                {
                    float amount = info.GetHongbao();
                    Assert.Same(row, info.hbConfig);
                    Assert.InRange(amount, row.Min - 0.0001f, row.Max + 0.0001f);
                    // The half amount must be at least 0.01 and at most half of the row's Max, or
                    // at most 0.01 when half of Max is smaller.
                    Assert.InRange(info.GetHongbaoHalf(), 0.01f, System.Math.Max(0.01f, row.Max / 2) + 0.0001f);
                }
            }
        }
    }

    [Fact]
    public void LevelStarsOnlyRiseAndTheTotalGrowsByTheDifference()
    {
        Play.NewPlayer();
        MyGameInfo info = MyGameInfo.Instance;
        // A level's stars must keep the highest value set. Setting 1, then 3, then 2 leaves 3, and
        // level 4 adds 2, so AllGetStars is 3 + 2 = 5.
        info.SetLevelStar(3, 1);
        info.SetLevelStar(3, 3);
        info.SetLevelStar(3, 2);
        info.SetLevelStar(4, 2);
        Assert.Equal(3, info.GetLevelStar(3));
        Assert.Equal(2, info.GetLevelStar(4));
        Assert.Equal(5, info.AllGetStars);
    }

    [Fact]
    public void KeysStopAtThreeAndPiggyProgressAtHundred()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        MyGameInfo info = MyGameInfo.Instance;
        // keys must clamp at 3 both when incremented past it (2, 3, then still 3) and when
        // assigned a larger value.
        info.keys = 2;
        info.keys++;
        info.keys++;
        Assert.Equal(3, info.keys);
        info.keys = 7;
        Assert.Equal(3, info.keys);

        // 95 + 10 would give 105, so the setter must clamp it to 100, and the GameView pig button
        // label must follow the value.
        info.PigProgress = 95;
        info.PigProgress += 10;
        Assert.Equal(100, info.PigProgress);
        Assert.Equal("100%", Play.Get("GameView", "btnPig").asCom.GetChild("text").text);
    }

    [Fact]
    public void LotteryDrawsTheTurntableSlicesByTheirWeights()
    {
        Play.NewPlayer();
        List<TurntableConfig> rows = MyGameInfo.Instance.GetConfigList<TurntableConfig>();
        Dictionary<int, int> weights = rows.ToDictionary(r => r.ID, r => r.prob);
        int total = weights.Values.Sum();
        // The array is indexed by config ID, so it assumes IDs run from 1 to rows.Count. Slot 0
        // counts draws of ID 0, which must never occur while the weights are non-empty.
        int[] drawn = new int[rows.Count + 1];
        for (int i = 0; i < 20000; i++)
            drawn[Lottery.GetRewardID_Int(weights)]++;
        Assert.Equal(0, drawn[0]);
        // Each slice's observed share of the 20000 draws must lie within 1.5 percentage points of
        // prob/total.
        foreach (TurntableConfig row in rows)
            Assert.InRange(drawn[row.ID] / 20000f, row.prob / (float)total - 0.015f, row.prob / (float)total + 0.015f);

        // Zeroing the weight of every type-3 slice must leave only type-1 slices drawable.
        foreach (TurntableConfig row in rows.Where(r => r.type == 3))
            weights[row.ID] = 0;
        for (int i = 0; i < 2000; i++)
            Assert.Equal(1, MyGameInfo.Instance.GetTurntableConfig(Lottery.GetRewardID_Int(weights)).type);
        // An empty weight table yields 0, the same value that slot 0 guards against above.
        Assert.Equal(0, Lottery.GetRewardID_Int(new Dictionary<int, int>()));
    }

    [Fact]
    public void FragmentSlicesDropOutPastFortyFiveFragments()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        // With 46 fragments, every spin must land on a type-1 slice, and claiming it must leave
        // the fragment count unchanged.
        MyGameInfo.Instance.HaveDebris = 46;
        Play.Click("btnTurntable");
        for (int i = 0; i < 10; i++)
        {
            Assert.Equal(1, RewardScreenTests.Spin().type);
            Play.Click("btnGet");
        }
        Assert.Equal(46, MyGameInfo.Instance.HaveDebris);
    }

    [Fact]
    public void OnTheEighthDayWithEveryWelfareDayClaimedALevelStartsOnTheLastDay()
    {
        Play.NewPlayer();
        MyGameInfo info = MyGameInfo.Instance;
        // Claims all four tasks for every Money12 day row, then moves OnLineDays to 8 and
        // restarts. currPropDay must then stay at 7, and opening WelfareView must raise no error.
        for (int day = 0; day < info.GetConfigList<Money12>().Count; day++)
            foreach (string task in new[] { "levelTask", "videoTask", "cashTask", "propTask" })
                info.GetNewTask(day, task);
        info.OnLineDays = 8;
        Play.Restart();
        Assert.Equal(7, MyGameInfo.Instance.currPropDay);
        Play.NoErrors();
        Assert.Contains("GameView", Play.Windows);
        Play.Click("btnClose");
        Play.Click("btn12");
        Assert.Equal("WelfareView", Play.Top);
        // The first task row shows the level target of that last day.
        Assert.Equal("通关30关", Board.Item("WelfareView", "listTask", 0, "txtTask").text);
        Play.NoErrors();
    }
}
