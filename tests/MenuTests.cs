/*
 * Checks the main menu and app-wide behaviour: a returning player's saved gold and level on the
 * menu, the music and sound toggles, each side view opening and closing, Escape's quit dialog, and
 * which analytics events repeat across runs. Saved values are written to MyGameInfo before
 * Play.Restart so the new boot reads them.
 */
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void ReturningPlayerUsesTheMainMenu()
    {
        Play.NewPlayer();
        MyGameInfo.Instance.playerLevel = 3;
        MyGameInfo.Instance.Golds = 12.5f;
        Play.Restart();
        // Gold shows with two decimals, and the menu's level is the saved playerLevel plus one.
        Assert.Equal("12.50元", Play.Get("MainView", "txtGolds").text);
        Assert.Equal("关卡：4", Play.Get("MainView", "txtLevel").text);

        // The music buttons set both the Music category and FairyGUI's sound volume, while the
        // sound buttons set the BGM category.
        Play.Click("btnCloseMusic");
        Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
        Assert.Equal(0f, GRoot.inst.soundVolume);
        Play.Click("btnOpenMusic");
        Assert.Equal(1f, AudioController.GetCategoryVolume("Music"));
        Assert.Equal(1f, GRoot.inst.soundVolume);
        Play.Click("btnCloseSound");
        Assert.Equal(0f, AudioController.GetCategoryVolume("BGM"));
        Play.Click("btnOpenSound");
        Assert.Equal(1f, AudioController.GetCategoryVolume("BGM"));

        // Each tuple holds the entry button, the view it opens and the button that closes it; the
        // 1 s wait lets the close finish.
        foreach (var (entry, view, back) in new[] {
            ("btnSign", "SignInView", "btnClose"), ("btnTurntable", "TurntableView", "btnClose"), ("btnWthdraw", "WithdrawView", "btnBack") })
        {
            Play.Click(entry);
            Assert.Equal(view, Play.Top);
            Play.Click(back);
            Play.Wait(1);
        }
        Play.Click("btnStart");
        Play.Wait(1);
        Assert.Equal("GameView", Play.Top);
        Assert.Equal("关卡4", Play.Get("GameView", "txtLevel").text);
        // Starting a level closes the main menu.
        Assert.DoesNotContain("MainView", Play.Windows);
        Assert.Equal(4, MyGameInfo.Instance.currLevel);
        Play.NoErrors();
    }

    [Fact]
    public void EscapeAsksWhetherToQuit()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        EngineHost.PressKey(KeyCode.Escape);
        Play.Wait(0.1f);
        Assert.Equal("ExitView", Play.Top);
        // The quit dialog blocks tile touches until it is answered.
        Assert.False(TileButton.CanTouch);

        Play.Click("btnNo");
        Assert.Equal(new[] { "GameView" }, Play.Windows);
        Assert.True(TileButton.CanTouch);
        Assert.False(EngineHost.QuitRequested);

        EngineHost.PressKey(KeyCode.Escape);
        Play.Wait(0.1f);
        Play.Click("btnYes");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void OnceOnlyEventsGoOutOncePerPlayerAcrossRuns()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        Play.Click("btnSign");
        Play.Click("btnClose");
        Play.Click("btnSign");
        List<string> sent = AdControl.Instance.SentEvents;
        // The sign event without p goes out on every opening, the p events once per player.
        Assert.Equal(2, sent.Count(e => e == "sign_u:1"));
        Assert.Single(sent, "sign_p:1");
        Assert.Single(sent, "level_startp:1");
        Assert.Single(sent, "level_startu:1");

        // The restart keeps the save folder; the sent list starts empty on each boot, since
        // sign_p:1 no longer appears in it.
        Play.Restart();
        Play.Click("btnClose");
        Play.Click("btnSign");
        sent = AdControl.Instance.SentEvents;
        Assert.Contains("sign_u:1", sent);
        Assert.DoesNotContain("sign_p:1", sent);
        Assert.Contains("level_startu:1", sent);
        Assert.DoesNotContain("level_startp:1", sent);
        Play.NoErrors();
    }
}
