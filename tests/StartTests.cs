/*
 * Exercises start-up: a new player's first launch, the game clock, and ad pacing read from an
 * environment variable. Play.NewPlayer takes a wait time and, optionally, a clock offset.
 * Play.Wait advances time so that windows and timers can be checked at set moments, and
 * Play.Restart reloads the saved state so a returning player can be compared with a new one.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewPlayerSignsInAndGoesStraightIntoLevelOneWithTheRules()
    {
        // After 0.5 s only the loading window is open, yet sign-in and server time must already be
        // done, and the clock must read within five seconds of local time.
        Play.NewPlayer(0.5f);
        Assert.Equal(new[] { "LoadingView" }, Play.Windows);
        Assert.True(GameClock.ServerTimeSuccess.Value);
        Assert.InRange((GameClock.GetGameTime - DateTime.Now).TotalSeconds, -5, 5);
        Assert.True(WeChatContral.Instance.mWexinIsLogin.Value);
        Assert.Equal("Player", WeChatContral.Instance.UserName.Value);

        // Another 1.5 s brings up the rules window over level one, which has 12 tiles.
        Play.Wait(1.5f);
        Assert.Equal(new[] { "RuleView", "GameView" }, Play.Windows);
        Assert.Equal("关卡1", Play.Get("GameView", "txtLevel").text);
        Assert.Equal(12, LevelTests.Tiles.Length);
        // The red-packet table's first row covers a purse of 0.
        Assert.Equal(1, MyGameInfo.Instance.hbConfig.ID);
        Assert.Contains("FirstEnterGameLoading", AdControl.Instance.SentEvents);
        Assert.Null(WeChatContral.Instance.UserUrl_sprite.Value);
        Play.NoErrors();

        // Raising playerLevel to 1 makes the restart a returning player: MainView opens, the
        // first-entry event is not sent again, and the avatar sprite and head loader texture get
        // filled.
        MyGameInfo.Instance.playerLevel = 1;
        Play.Restart();
        Assert.Contains("MainView", Play.Windows);
        Assert.DoesNotContain("FirstEnterGameLoading", AdControl.Instance.SentEvents);
        Assert.NotNull(WeChatContral.Instance.UserUrl_sprite.Value);
        Assert.NotNull(Play.Get("MainView", "head/loderHead").asLoader.texture);
        Play.NoErrors();
    }

    [Fact]
    public void TheGameClockRunsFromTheLastDayOfFebruaryIntoMarch()
    {
        DateTime eve = new DateTime(2027, 2, 28, 23, 59, 50);
        // The offset shifts the game clock to start ten seconds before midnight on the last day of
        // February, so after 15 s it must show the first of March.
        Play.NewPlayer(2, new DateTimeOffset(eve) - DateTimeOffset.UtcNow);
        Play.Wait(15);
        Assert.Equal(new DateTime(2027, 3, 1), GameClock.GetGameTime.Date);
        Play.NoErrors();
    }

    [Fact]
    public void InterstitialsArePacedByTheAdSetting()
    {
        // The variable is set only around NewPlayer, whose start-up the assertions below depend
        // on. The finally block clears it so that later tests start without it.
        Environment.SetEnvironmentVariable("GAME_AD_INT_PARAMS", "level_up=4,2");
        try
        {
            Play.NewPlayer();
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_AD_INT_PARAMS", null);
        }
        MainGame game = MainGame.m_this;
        // From level 4, every second level.
        Assert.Equal(new[] { false, false, false, true, false, true }, new[] { 1, 2, 3, 4, 5, 6 }.Select(l => game.HaveIntAd("level_up", l)));
        // Placements absent from the setting must allow an interstitial at any level.
        Assert.True(game.HaveIntAd("home", 1));
        Assert.True(game.HaveIntAd("level_win_half_int", 1));
        Play.NoErrors();
    }
}
