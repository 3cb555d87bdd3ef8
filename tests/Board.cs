using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

/// <summary>Plays the board as a player: taps open (bright, not yet removed) tiles in pairs.</summary>
static class Board
{
    public static TileButton[] Open()
    {
        return Object.FindObjectsOfType<TileButton>().Where(t => !t.isGray && t.GetComponent<BoxCollider2D>().enabled).ToArray();
    }

    /// <summary>Taps two open tiles of one type the filter lets through (red-packet type 0 last), then waits out the flight; false if none.</summary>
    public static bool TapPair(System.Func<int, bool> type, float wait = 1.2f)
    {
        var pair = Open().Where(t => type(t.type)).GroupBy(t => t.type).Where(g => g.Count() > 1).OrderBy(g => g.Key == 0).FirstOrDefault();
        if (pair == null)
            return false;
        foreach (TileButton tile in pair.Take(2))
        {
            Assert.True(EngineHost.Tap(tile.transform.position));
            EngineHost.Frames(1);
        }
        Play.Wait(wait);
        return true;
    }

    /// <summary>A new player clears level 1 (waiting out a reshuffle) and faces the win's red packet.</summary>
    public static void WinFirstLevel()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        for (int tries = 0; Open().Length > 0 && tries < 3; tries++)
            while (TapPair(t => true))
                tries = 0;
        Assert.Equal("OpenHongbaoView", Play.Top);
    }

    /// <summary>Then takes the free packet and goes on to level 2 from the win screen.</summary>
    public static void TakeFirstPacket()
    {
        WinFirstLevel();
        Play.Click("btnOpen");
        Play.Click("btnGet");
        NextFromWinView();
        Assert.Equal(2, MyGameInfo.Instance.currLevel);
    }

    /// <summary>The win screen stays up; its buttons take a tap after a second.</summary>
    public static void NextFromWinView()
    {
        Assert.Equal("WinView", Play.Top);
        Play.Wait(1);
        Play.Click("btnNext");
        Play.Wait(1);
    }

    public static GObject Item(string window, string list, int index, string child)
    {
        return Play.Get(window, list).asCom.GetChildAt(index).asCom.GetChild(child);
    }

    /// <summary>The text of the newest tip on screen, or null.</summary>
    public static string Tip()
    {
        GObject tip = GRoot.inst.GetChildren().LastOrDefault(c => c.name == "TipView");
        return tip == null ? null : tip.asCom.GetChild("txt").text;
    }
}
