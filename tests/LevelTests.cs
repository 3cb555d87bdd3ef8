/*
 * Drives the level screen end to end: each fact boots a player, taps tiles or clicks buttons,
 * advances engine time with Play.Wait, and checks tile counts, the countdown bar and which windows
 * are open. Tiles is re-read from the scene on every access, so counts fall as soon as matched
 * tiles are destroyed after their flight. PrefabTiles takes expected counts from each level's JSON
 * prefab rather than from fixed numbers. Most facts end with Play.NoErrors, which fails if the
 * engine logged any error during the run.
 */
using System;
using System.IO;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Queries the scene on each read, so a removed tile drops out at the next read; a reference
    /// taken earlier compares equal to null once Unity has destroyed its object, which
    /// PlayingLevelOneByTaps relies on.
    /// </summary>
    internal static TileButton[] Tiles => UnityEngine.Object.FindObjectsOfType<TileButton>();

    static TileButton[] Open => Board.Open();

    /// <summary>
    /// Matches x and y within 0.01 and ignores z; Single throws unless exactly one tile sits there,
    /// so a spot shared by two layers would fail.
    /// </summary>
    static TileButton At(float x, float y) => Tiles.Single(t => Math.Abs(t.transform.position.x - x) < 0.01f && Math.Abs(t.transform.position.y - y) < 0.01f);

    /// <summary>
    /// Split yields one more piece than there are matches, hence the minus one: a file naming the
    /// tile prefab twelve times splits into 13 pieces and gives 12.
    /// </summary>
    static int PrefabTiles(int level) =>
        File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Prefabs/Levels/level" + level + ".json")).Split("Prefabs/Tile").Length - 1;

    static GObject Game(string path) => Play.Get("GameView", path);

    /// <summary>
    /// The countdown is read from the proTime progress bar, which the facts compare with 60, the
    /// full time of a level.
    /// </summary>
    static double TimeLeft => Game("proTime").asProgress.value;

    /// <summary>Taps two open tiles of one type (red-packet type 0 last) and waits out the flight; false when no pair is open.</summary>
    internal static bool TapOpenPair(float wait = 1.6f) => Board.TapPair(t => true, wait);

    /// <summary>Removes pairs until the board is won, giving up a mid-level red packet.</summary>
    static void ClearBoard()
    {
        // The 200-round cap stops a board that never empties from looping for ever; the loop also
        // ends once no tile is left or the win flag is set.
        for (int i = 0; i < 200 && Tiles.Length > 0 && !MyGameInfo.Instance.isWining; i++)
        {
            // A red packet that pops up mid-level is closed unopened after 1.5 s, so the board can
            // be touched again.
            if (Play.Top == "OpenHongbaoView")
            {
                Play.Wait(1.5f);
                Play.Click("btnClose");
            }
            // No open pair can mean the board is reshuffling, so half a second passes before the
            // next try.
            if (!TapOpenPair())
                Play.Wait(0.5f);
        }
        Play.Wait(0.5f);
    }

    /// <summary>
    /// The level is set between NewPlayer and Restart so the new boot reads it; the start button
    /// then opens level playerLevel + 1, as the facts show for 29 and 1.
    /// </summary>
    static void ReturningPlayerStarts(int playerLevel)
    {
        Play.NewPlayer();
        MyGameInfo.Instance.playerLevel = playerLevel;
        Play.Restart();
        Play.Click("btnStart");
        Play.Wait(1);
    }

    [Fact]
    public void PlayingLevelOneByTaps()
    {
        Play.NewPlayer(3);
        Play.Click("btnClose");

        Assert.Equal(PrefabTiles(1), Tiles.Length);
        // Six pairs, every type present exactly twice.
        Assert.Equal(new[] { 0, 0, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10 }, Tiles.Select(t => t.type).OrderBy(t => t));
        // The lower layer (z 1) lies under the upper one: all of it is grey, the upper layer bright.
        Assert.All(Tiles, t => Assert.Equal(t.transform.position.z == 1, t.isGray));

        // The tap point is off the grey tile's centre but still hits it; the tile shakes (non-zero
        // z rotation), is not selected, and the countdown stays full because no pair has gone yet.
        TileButton grey = At(-1, -1.2f);
        Assert.True(EngineHost.Tap(new Vector2(-1.3f, -1.5f)));
        EngineHost.Frames(5);
        Assert.NotEqual(0f, grey.transform.localEulerAngles.z);
        Assert.Null(MyGameManager.Instance.clickTile);
        Assert.Equal(60, TimeLeft);

        // First throws if the dealt board has no open pair.
        TileButton[] pair = Open.GroupBy(t => t.type).First(g => g.Count() > 1).Take(2).ToArray();
        Vector3 start = pair[0].transform.position;
        foreach (TileButton tile in pair)
            EngineHost.Tap(tile.transform.position);
        Play.Wait(0.3f);
        // At 0.3 s the first tile still exists but has left its place mid-flight; by 1.6 s both
        // tiles are destroyed.
        Assert.True(pair[0] != null && pair[0].transform.position != start);
        Play.Wait(1.3f);
        Assert.True(pair[0] == null && pair[1] == null);
        Assert.Equal(10, Tiles.Length);
        // The countdown only starts once the first pair is removed.
        Assert.True(TimeLeft < 60);
        Assert.False(Game("groupHit").visible);

        // A second pair within the combo window shows the hit group with a count of 2; it hides
        // again within 5 s.
        Assert.True(TapOpenPair(0.6f));
        Assert.True(Game("groupHit").visible);
        Assert.Equal("2", Game("txtHit").text);
        Play.Wait(5);
        Assert.False(Game("groupHit").visible);
        Assert.False(Game("paopao1").visible);
        Assert.Equal(8, Tiles.Length);
        Play.NoErrors();
    }

    [Fact]
    public void StarsDropWithTheCountdownAndEachPairAddsTimeUpToTheLimit()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        // Counts how many of star1, star2 and star3 are visible.
        Func<int> stars = () => Enumerable.Range(1, 3).Count(i => Game("star" + i).visible);

        // Assumes the bar falls one unit per second of engine time: at 59.4 left,
        // waitUntilLeft(36.3) waits 23.1 s.
        Action<double> waitUntilLeft = left => Play.Wait((float)(TimeLeft - left));

        TapOpenPair(1);
        TapOpenPair(0);
        Play.Wait(0.6f);
        // The second pair's 5 s bonus is capped at the level's 60 s.
        Assert.InRange(TimeLeft, 59, 60);
        // Three stars just above 36.3 s and two 0.6 s later put the first threshold near 36 s.
        waitUntilLeft(36.3);
        Assert.Equal(3, stars());
        Play.Wait(0.6f);
        Assert.Equal(2, stars());

        // Retries while the board is reshuffling and has no open pair.
        while (!TapOpenPair(0))
            Play.Wait(0.2f);
        Play.Wait(0.6f);
        // About 35.7 s plus the 5 s bonus lands in 38..41, and the third star returns, so stars
        // follow the time left.
        Assert.InRange(TimeLeft, 38, 41);
        Assert.Equal(3, stars());

        // The second threshold lies near 18 s and the last near 3 s.
        waitUntilLeft(18.3);
        Assert.Equal(2, stars());
        Play.Wait(0.6f);
        Assert.Equal(1, stars());
        waitUntilLeft(3.3);
        Assert.Equal(1, stars());
        Play.Wait(0.6f);
        Assert.Equal(0, stars());
        Play.NoErrors();
    }

    [Fact]
    public void RemovingAPairUncoversTheTilesBelowAndABoardWithoutAnOpenPairIsReshuffled()
    {
        Play.NewPlayer(3);
        Play.Click("btnClose");
        // Deal a known board (same types, other places): the open tiles left after the 6s go are all different.
        (float x, float y, int type)[] deal = {
            (-0.5f, -0.6f, 6), (0.5f, -0.6f, 6), (-0.5f, 0.6f, 7), (0.5f, 0.6f, 8),
            (-1, -1.2f, 9), (0, -1.2f, 10), (1, -1.2f, 0),
            (-1, 0, 0), (1, 0, 7), (-1, 1.2f, 8), (0, 1.2f, 9), (1, 1.2f, 10) };
        // SetType recolours the tile already at each place, so positions and layers stay those of
        // level one.
        foreach (var d in deal)
            At(d.x, d.y).SetType(d.type);

        EngineHost.Tap(new Vector2(-0.5f, -0.6f));
        EngineHost.Tap(new Vector2(0.5f, -0.6f));
        // Only 0.1 s after the taps, while the pair is still flying, the tiles below already count
        // as open.
        Play.Wait(0.1f);
        var open = new[] { (-0.5f, 0.6f), (0.5f, 0.6f), (-1f, -1.2f), (0f, -1.2f), (1f, -1.2f) };
        Assert.Equal(open.OrderBy(p => p), Open.Select(t => (t.transform.position.x, t.transform.position.y)).OrderBy(p => p));

        // After the flight the five open places are unchanged, yet an open type now appears twice:
        // the board kept its places and types but dealt the types anew.
        Play.Wait(2);
        Assert.Equal(10, Tiles.Length);
        Assert.Equal(new[] { 0, 0, 7, 7, 8, 8, 9, 9, 10, 10 }, Tiles.Select(t => t.type).OrderBy(t => t));
        Assert.Equal(open.OrderBy(p => p), Open.Select(t => (t.transform.position.x, t.transform.position.y)).OrderBy(p => p));
        Assert.Contains(Open.GroupBy(t => t.type), g => g.Count() > 1);
        Assert.True(TapOpenPair());
        Assert.Equal(8, Tiles.Length);
        Play.NoErrors();
    }

    [Fact]
    public void HelpHintsAndTheNextLevelButton()
    {
        Play.NewPlayer(3);
        Play.Click("btnClose");
        Play.Click("btnHelp");
        Assert.Equal("RuleView", Play.Top);
        Play.Click("btnClose");

        // Three free hints each remove a pair: left 2, 1, 0 gives 10, 8 and 6 tiles, and the
        // counter text is empty at zero.
        for (int left = 2; left >= 0; left--)
        {
            Play.Click("btnHint");
            Play.Wait(2);
            Assert.Equal(10 - 2 * (2 - left), Tiles.Length);
            Assert.Equal(left == 0 ? "" : left.ToString(), Game("txtHint").text);
        }
        // With no hints left, the next hint costs a video, refills the counter to 3 and removes no
        // pair, so 6 tiles remain.
        Assert.True(Game("imgVideoHint").visible);
        int videos = MyGameInfo.Instance.AllVideo;
        Play.Click("btnHint");
        Play.Wait(2);
        Assert.Equal(videos + 1, MyGameInfo.Instance.AllVideo);
        Assert.Equal("3", Game("txtHint").text);
        Assert.False(Game("imgVideoHint").visible);
        Assert.Equal(6, Tiles.Length);

        // The next-level button goes straight to level 2 and deals its prefab.
        Play.Click("btnUpdate");
        Play.Wait(0.5f);
        Assert.Equal(2, MyGameInfo.Instance.currLevel);
        Assert.Equal(PrefabTiles(2), Tiles.Length);
        Play.NoErrors();
    }

    [Fact]
    public void PastTheTopLevelARandomLevelFollows()
    {
        ReturningPlayerStarts(29);
        Assert.Equal("关卡30", Game("txtLevel").text);
        Assert.Equal(PrefabTiles(30), Tiles.Length);

        // Past the last level, the next button picks a random level from 20 to 29.
        Play.Click("btnUpdate");
        Play.Wait(0.5f);
        int level = MyGameInfo.Instance.currLevel;
        Assert.InRange(level, 20, 29);
        Assert.Equal(PrefabTiles(level), Tiles.Length);
        Play.NoErrors();
    }

    [Fact]
    public void WithTheRewardPopupSwitchOnALevelStillPlays()
    {
        // A short start-up lets the switch be set before the start-up popups finish.
        Play.NewPlayer(0.5f);
        MyGameInfo.Instance.isSHUCAI = true;
        Play.Wait(1.5f);
        Play.Click("btnClose");
        // With the switch on, the turntable button stays hidden.
        Assert.False(Game("btnTurntable").visible);
        Assert.True(TapOpenPair());
        Play.Click("btnCountTime");
        Play.Click("btnGet");
        Play.Wait(2);
        Play.NoErrors();
    }

    [Fact]
    public void PauseMenuContinuesRestartsOrGoesHome()
    {
        ReturningPlayerStarts(1);
        Assert.Equal("关卡2", Game("txtLevel").text);
        TapOpenPair();
        int tiles = Tiles.Length;
        // The continue button only shows while paused.
        Assert.False(Game("btnGoOn").shown);

        Play.Click("btnPause");
        // Page 1 of controller c1 is the pause menu page.
        Assert.Equal(1, Play.View<GameView>().UiCtrls["c1"].selectedIndex);
        Assert.True(Game("btnHome").shown);
        double paused = TimeLeft;
        Play.Wait(2);
        // While paused the countdown is frozen and tile taps remove nothing.
        Assert.Equal(paused, TimeLeft);
        TapOpenPair();
        Assert.Equal(tiles, Tiles.Length);

        Play.Click("btnGoOn");
        Assert.False(Game("btnHome").shown);
        Play.Wait(2);
        // After continuing, 2 s of play takes more than 1 s off the countdown.
        Assert.True(TimeLeft < paused - 1);
        Assert.True(TapOpenPair());
        Assert.Equal(tiles - 2, Tiles.Length);

        Play.Click("btnPause");
        // Restarting deals the level's prefab again with a full 60 s.
        Play.Click("btnReStart");
        Play.Wait(2);
        Assert.Equal(PrefabTiles(2), Tiles.Length);
        Assert.Equal(60, TimeLeft);
        Assert.True(TapOpenPair());

        Play.Click("btnPause");
        // Going home closes GameView and destroys every tile.
        Play.Click("btnHome");
        Play.Wait(1);
        Assert.Contains("MainView", Play.Windows);
        Assert.DoesNotContain("GameView", Play.Windows);
        Assert.Empty(Tiles);
        Play.NoErrors();
    }

    [Fact]
    public void BubblesRiseFromLevelFiveAndPayAfterAVideo()
    {
        ReturningPlayerStarts(5);
        GObject bubble = Game("paopao1");
        // Stops after 40 rounds, once the bubble shows, or when only the last pair is left.
        for (int i = 0; i < 40 && !bubble.visible && Tiles.Length > 2; i++)
            if (!TapOpenPair())
                Play.Wait(0.5f);
        Assert.True(bubble.visible);

        float golds = MyGameInfo.Instance.Golds;
        Play.Click("paopao1");
        Assert.Equal("ObtainView", Play.Top);
        Assert.False(bubble.visible);
        // Clicking the bubble pays the current packet amount, compared to three decimals.
        Assert.Equal(golds + MyGameInfo.Instance.currHongbao, MyGameInfo.Instance.Golds, 3);
        Play.NoErrors();
    }

    [Fact]
    public void WinningPaysTheRedPacketAndMovesOn()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        // Clearing level one shows the new-player packet group.
        ClearBoard();
        Assert.Equal("OpenHongbaoView", Play.Top);
        Assert.True(Play.Get("OpenHongbaoView", "groupNew").visible);
        // The first packet is free: 66.66, the first of MyGameInfo.bigHongbaos.
        Play.Click("btnOpen");
        Assert.Equal("ObtainView", Play.Top);
        Assert.Equal(66.66f, MyGameInfo.Instance.Golds);
        // The free packet offers no double.
        Assert.False(Play.Get("ObtainView", "btnDouble").visible);
        Play.Click("btnGet");
        // Each win adds 10 to PigProgress: 10 after level one, 20 after level two.
        Assert.Equal(1, MyGameInfo.Instance.playerLevel);
        Assert.Equal(10, MyGameInfo.Instance.PigProgress);
        Board.NextFromWinView();
        Assert.Equal("关卡2", Game("txtLevel").text);
        Assert.Equal(PrefabTiles(2), Tiles.Length);

        // From the second win the packet is the other group and opening it costs a video.
        ClearBoard();
        Assert.True(Play.Get("OpenHongbaoView", "groupOther").visible);
        int videos = MyGameInfo.Instance.AllVideo;
        Play.Click("btnOpen");
        Assert.Equal(videos + 1, MyGameInfo.Instance.AllVideo);
        float first = MyGameInfo.Instance.currHongbao;
        Assert.InRange(first, 1, 3);
        Assert.Equal(66.66f + first, MyGameInfo.Instance.Golds, 3);
        // While the double is offered, the take button is hidden; the double pays the amount shown
        // in txtGet.
        Assert.False(Play.Get("ObtainView", "btnGet").visible);
        Play.Click("btnDouble");
        float second = float.Parse(Play.Get("ObtainView", "txtGet").text);
        Assert.InRange(second, 1, 3);
        Assert.Equal(66.66f + first + second, MyGameInfo.Instance.Golds, 3);
        Play.Click("btnGet");
        Assert.Equal(2, MyGameInfo.Instance.playerLevel);
        Assert.Equal(20, MyGameInfo.Instance.PigProgress);
        Board.NextFromWinView();
        Assert.Equal("关卡3", Game("txtLevel").text);
        // MainView was disposed on the way into level 1; its avatar handler still finds its children.
        Play.Click("btnPause");
        Play.Click("btnHome");
        Assert.Equal("MainView", Play.Top);
        Play.NoErrors();
    }

    [Fact]
    public void WhenTimeRunsOutTheLevelCanBeRestartedOrRevived()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        TapOpenPair();
        // 60 s after the first pair leaves only FailView open, with touches blocked.
        Play.Wait(60);
        Assert.Equal(new[] { "FailView" }, Play.Windows);
        Assert.False(Play.Get("FailView", "btnRestart").visible);
        Assert.False(TileButton.CanTouch);
        // The restart button appears after a further 3 s.
        Play.Wait(3);
        Play.Click("btnRestart");
        Play.Wait(1);
        Assert.Contains("GameView", Play.Windows);
        Assert.DoesNotContain("FailView", Play.Windows);
        Assert.Equal(PrefabTiles(1), Tiles.Length);
        Assert.Equal(60, TimeLeft);

        TapOpenPair();
        int tiles = Tiles.Length;
        Play.Wait(60);
        Assert.Equal("FailView", Play.Top);
        // Reviving keeps the remaining tiles and refills the countdown to 60.
        Play.Click("btnResurrection");
        Play.Wait(1);
        Assert.Contains("GameView", Play.Windows);
        Assert.DoesNotContain("FailView", Play.Windows);
        Assert.True(TileButton.CanTouch);
        Assert.Equal(tiles, Tiles.Length);
        Assert.Equal(60, TimeLeft);
        // Time ran out twice, yet the list holds this fail event exactly once.
        Assert.Single(AdControl.Instance.SentEvents, "level_fail:1");
        Play.NoErrors();
    }
}
