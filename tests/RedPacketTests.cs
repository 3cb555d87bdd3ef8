/*
 * Tests the red-packet flows: the free packet after the first win and the offers on later returns
 * from the background, a red tile pair opening a packet, the timed packet button with its 60 s
 * wait, and a packet offered after a long pause. Board helpers set up level states, and Shown
 * reads a group of OpenHongbaoView, so that window must be open when it is called.
 */
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

public class RedPacketTests
{
    static MyGameInfo Info { get { return MyGameInfo.Instance; } }

    static bool Shown(string path)
    {
        return Play.Get("OpenHongbaoView", path).visible;
    }

    [Fact]
    public void FirstWinOpensTheFreePacketAndFourClosesBringTheBreakOffer()
    {
        Board.WinFirstLevel();
        Play.Wait(2);
        Assert.True(Shown("groupNew"));
        Assert.False(Shown("groupClose"));
        int videos = Info.AllVideo;

        Play.Click("btnOpen");
        Play.Wait(1);
        Assert.Equal("66.66元已存入", Play.Get("ObtainView", "txtGet2").text);
        Assert.Equal(66.66f, Info.Golds);
        // The free packet costs no video and sets currHBID to 1.
        Assert.Equal(videos, Info.AllVideo);
        Assert.Equal(1, Info.currHBID);
        Play.Click("btnGet");
        Play.Wait(1);

        // Each background-and-return brings the packet back with a close group; after four closes
        // the fifth return shows groupPB, whose take resets closeNum.
        for (int i = 0; i < 4; i++)
        {
            EngineHost.Pause();
            EngineHost.Resume();
            Play.Wait(1.6f);
            Assert.True(Shown("groupOther"));
            Assert.True(Shown("groupClose"));
            Play.Click("btnClose");
            Assert.DoesNotContain("OpenHongbaoView", Play.Windows);
        }
        EngineHost.Pause();
        EngineHost.Resume();
        Assert.True(Shown("groupPB"));
        Assert.Equal("18.88元", Play.Get("OpenHongbaoView", "txtGold").text);
        Assert.Equal("当前拥有红包：66.66元", Play.Get("OpenHongbaoView", "txtHave").text);

        Play.Click("btnGet");
        Assert.Equal("ObtainView", Play.Top);
        Assert.Equal(66.66f + 18.88f, Info.Golds, 3);
        Assert.Equal(2, Info.currHBID);
        Assert.Equal(0, Info.closeNum);
        Play.NoErrors();
    }

    /// <summary>In level 2, clears other pairs until the red pair is open; false if it would end the level.</summary>
    static bool RedPairOpenBeforeTheLastPair()
    {
        Board.TakeFirstPacket();
        // TapPair with t != 0 never takes the red type; the loop ends when both red tiles are open
        // or no other pair is open.
        while (Board.Open().Count(t => t.type == 0) < 2 && Board.TapPair(t => t != 0)) { }
        // More than two enabled colliders means the red pair is not the last one on the board.
        return Board.Open().Count(t => t.type == 0) == 2
            && Object.FindObjectsOfType<TileButton>().Count(t => t.GetComponent<BoxCollider2D>().enabled) > 2;
    }

    [Fact]
    public void RedTilePairOpensAPacketThatPaysAfterAVideo()
    {
        // Up to five boards, since a deal may not open the red pair early enough; Any stops at the
        // first success.
        Assert.True(Enumerable.Range(0, 5).Any(_ => RedPairOpenBeforeTheLastPair()));
        Assert.True(Board.TapPair(t => t == 0));

        Assert.Equal("OpenHongbaoView", Play.Top);
        Assert.Equal(5, Info.currHongbaoType);
        // Touches stay blocked while the packet window is open and return after it pays.
        Assert.False(TileButton.CanTouch);
        int videos = Info.AllVideo;
        Play.Click("btnOpen");

        Assert.Equal("ObtainView", Play.Top);
        Assert.Equal(videos + 1, Info.AllVideo);
        // The 66.66 from the first packet is taken off, leaving only this packet's pay.
        float paid = Info.Golds - 66.66f;
        Assert.InRange(paid, 0.999f, 3.001f);
        Assert.Equal(Info.currHongbao, paid, 3);
        Assert.True(TileButton.CanTouch);
        Play.NoErrors();
    }

    [Fact]
    public void TimedRedPacketPaysThenWaitsSixtySeconds()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        // The timed packet is ready at the start of a level.
        Assert.True(Play.Get("GameView", "canGet").visible);

        Play.Click("btnCountTime");
        Assert.Equal("ObtainView", Play.Top);
        Assert.Equal(7, Info.currHongbaoType);
        Assert.InRange(Info.Golds, 0.999f, 3.001f);
        Play.Click("btnGet");
        Play.Wait(1);
        Assert.False(Play.Get("GameView", "canGet").visible);
        // After paying, the button counts down from under a minute.
        Assert.StartsWith("00:5", Play.Get("GameView", "txtCountTime").text);

        float golds = Info.Golds;
        Play.Click("btnCountTime");
        Assert.Equal("还需稍等片刻才能领取红包哦。", Board.Tip());
        Assert.Equal("GameView", Play.Top);

        // With the earlier 1 s this makes 60 s, after which the packet is ready again.
        Play.Wait(59);
        Assert.True(Play.Get("GameView", "canGet").visible);
        Play.Click("btnCountTime");
        Assert.Equal("ObtainView", Play.Top);
        Assert.True(Info.Golds > golds);
        Play.NoErrors();
    }

    [Fact]
    public void ReturnFromBackgroundOffersATypeFourPacket()
    {
        // The countdown runs once a pair is gone; a new board until a pair other than the red one is open.
        bool running = false;
        // Up to ten new boards until a pair other than the red one can be taken.
        for (int i = 0; i < 10 && !running; i++)
        {
            Play.NewPlayer();
            Play.Click("btnClose");
            Play.Wait(5);
            running = Board.TapPair(t => t != 0);
        }
        Assert.True(running);
        // Seventy seconds paused do not run the level out.
        EngineHost.Pause();
        Play.Wait(70);
        EngineHost.Resume();
        Assert.Equal("GameView", Play.Top);
        Assert.DoesNotContain("FailView", Play.Windows);

        // The timed packet is taken first, so the return offers the type 4 packet.
        Play.Click("btnCountTime");
        Play.Click("btnGet");
        float golds = Info.Golds;
        EngineHost.Pause();
        EngineHost.Resume();
        Assert.Equal("OpenHongbaoView", Play.Top);
        Assert.Equal(4, Info.currHongbaoType);
        Assert.True(Shown("groupOther"));

        Play.Click("btnOpen");
        Assert.Equal("ObtainView", Play.Top);
        Assert.Equal(1, Info.currHBID);
        Assert.InRange(Info.Golds - golds, 0.999f, 3.001f);
        Play.NoErrors();
    }
}
