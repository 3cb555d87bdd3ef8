/*
 * Tests the reward screens reached from the game view: the sign-in calendar over two server days,
 * the turntable with its daily limit and fragment rewards, the piggy bank, the key-and-box view
 * and the level list. Play.Server.Offset moves the server clock so Play.Restart sees a new day,
 * and Board.Item reads a child of a list item.
 */
using System;
using FairyGUI;
using FUIFramework;
using UnityEngine;
using Xunit;

public class RewardScreenTests
{
    static MyGameInfo Info { get { return MyGameInfo.Instance; } }

    static GObject Wheel(string name)
    {
        return Board.Item("TurntableView", "list", 0, name);
    }

    /// <summary>Spins the open turntable, waits it out and answers the slice it stopped on.</summary>
    internal static EasyExcelGenerated.TurntableConfig Spin()
    {
        Play.Click("list/0/btnLucky");
        // The close button cannot be touched during the spin.
        Assert.False(Play.Get("TurntableView", "btnClose").touchable);
        Play.Wait(5.1f);
        // The wheel stops at five full turns plus 45° per slice, so a rotation of -1935 gives
        // angle 1935, (1935 - 1800) / 45 + 1 = 4, and config 4.
        int angle = -(int)Math.Round(Wheel("pan").rotation);
        Assert.Equal(0, (angle - 1800) % 45);
        return Info.GetTurntableConfig((angle - 1800) / 45 + 1);
    }

    [Fact]
    public void SignInCalendarPaysOncePerDayAndMarksTheDay()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        Play.Click("btnSign");
        Assert.Equal("SignInView", Play.Top);
        // Before signing, day one's loader shows signin_2.
        Assert.Equal(UIPackage.GetItemURL("MainPanel", "signin_2"), ((GLoader)Play.Get("SignInView", "loder1")).url);

        Play.Click("btnGet");
        Assert.Equal("ObtainView", Play.Top);
        Assert.Equal(2, Info.currHongbaoType);
        Assert.InRange(Info.Golds, 0.999f, 3.001f);
        Assert.Equal(1, Info.SignNum);
        // Signing pays a type 2 packet and shows both of day one's masks.
        Assert.True(Play.Get("SignInView", "imgMask1").visible && Play.Get("SignInView", "imgMask11").visible);
        Play.Click("btnGet");
        Play.Click("btnClose");
        Assert.False(Play.Get("GameView", "imgHint1").visible);

        Play.Click("btnSign");
        // Signing again the same day is greyed out and cannot be touched.
        Assert.True(Play.Get("SignInView", "btnGet").grayed);
        Assert.False(Play.Get("SignInView", "btnGet").touchable);

        // One day later on the server clock, the same save finds day one marked and day two
        // offered.
        Play.Server.Offset = TimeSpan.FromDays(1);
        Play.Restart();
        Play.Click("btnClose");
        Play.Click("btnSign");
        Assert.True(Play.Get("SignInView", "imgMask1").visible);
        Assert.Equal(UIPackage.GetItemURL("MainPanel", "signin_2"), ((GLoader)Play.Get("SignInView", "loder2")).url);
        Play.Click("btnGet");
        Assert.Equal(2, Info.SignNum);
        Play.NoErrors();
    }

    [Fact]
    public void TurntableSpinsPayTheirSliceUpToTenADayAndCheckInGivesFragments()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        Play.Click("btnTurntable");
        Assert.Equal("今日剩余次数：10", Wheel("txtTimes").text);

        // Checking in gives 5 fragments, marks the day and disables the button.
        Play.Click("list/0/btnSigin");
        Assert.Equal(5, Info.HaveDebris);
        Assert.True(Wheel("mark1").visible);
        Assert.False(Wheel("btnSigin").touchable);

        for (int i = 1; i <= 10; i++)
        {
            int debris = Info.HaveDebris;
            float golds = Info.Golds;
            var slice = Spin();
            // A type 3 slice adds its reward to the fragments and the bar; any other slice pays
            // 0.5 to 1.5 through ObtainView.
            if (slice.type == 3)
            {
                Assert.Equal(debris + slice.reward, Info.HaveDebris);
                Assert.Equal(Info.HaveDebris, ((GProgressBar)Wheel("Pro")).value);
            }
            else
            {
                Assert.Equal("ObtainView", Play.Top);
                Assert.InRange(Info.Golds - golds, 0.499f, 1.501f);
                Play.Click("btnGet");
            }
            Assert.Equal("今日剩余次数：" + (10 - i), Wheel("txtTimes").text);
        }
        int videos = Info.AllVideo;
        // The eleventh spin only shows a tip and plays no video.
        Play.Click("list/0/btnLucky");
        Assert.Equal("次数不足，请明日再来。", Board.Tip());
        Assert.Equal(videos, Info.AllVideo);
        Play.NoErrors();
    }

    [Fact]
    public void PiggyBankPaysOnTheThirdVideoOnceEightyFull()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        Play.Click("btnPig");
        // With an empty bank the video button cannot be touched.
        Assert.False(Play.Get("MoneyBoxView", "btnVideo").touchable);
        Play.Click("btnNo");

        Info.PigProgress = 80; // as after eight wins
        Assert.Equal("80%", Play.Get("GameView", "btnPig").asCom.GetChild("text").text);
        Play.Click("btnPig");
        Assert.False(Play.Get("MoneyBoxView", "imgRed2").grayed);
        Assert.True(Play.Get("MoneyBoxView", "imgRed3").grayed);
        // At 80% the first two videos pay nothing and the loader shows the count; the third video
        // pays 2.4 to 7.2 and empties the bank.
        Play.Click("btnVideo");
        Play.Click("btnVideo");
        Assert.Equal(UIPackage.GetItemURL("MainPanel", "2_3"), ((GLoader)Play.Get("MoneyBoxView", "btnVideo").asCom.GetChild("loderNum")).url);
        Assert.DoesNotContain("ObtainView", Play.Windows);

        Play.Click("btnVideo");
        Assert.Equal("ObtainView", Play.Top);
        Assert.InRange(Info.Golds, 2.399f, 7.201f);
        Assert.Equal(0, Info.PigProgress);
        Assert.Equal(0, Info.PigVideo);
        Assert.Equal("0%", Play.Get("GameView", "btnPig").asCom.GetChild("text").text);
        Assert.False(Play.Get("MoneyBoxView", "btnVideo").touchable);
        Play.NoErrors();
    }

    static float Box(int index)
    {
        // Strips the plus and the unit character from the shown amount before parsing it.
        return float.Parse(Board.Item("BoxView", "listBox", index, "txtGold").text.Trim('+', '元'));
    }

    [Fact]
    public void BoxViewOpensABoxPerKeyAndAVideoGivesThreeKeys()
    {
        Board.TakeFirstPacket();
        // The first packet leaves the player with one key.
        Assert.Equal(1, Info.keys);
        UiManager.Instance.ShowWind("BoxView");
        Assert.True(Play.Get("BoxView", "key1").visible && !Play.Get("BoxView", "key2").visible);
        float golds = Info.Golds;

        // The key opens box 4 and pays it; afterwards the unopened boxes show the video icon and
        // tapping the opened box again plays no video.
        Play.Click("listBox/4");
        Assert.True(Board.Item("BoxView", "listBox", 4, "GroupOpen").visible);
        Assert.Equal("ObtainView", Play.Top);
        Assert.Equal(golds + Box(4), Info.Golds, 3);
        Assert.True(Play.Get("BoxView", "btnDouble").visible && Play.Get("BoxView", "n19").visible);
        Assert.True(Board.Item("BoxView", "listBox", 1, "imgVideo").visible);
        Play.Click("btnGet");
        int videos = Info.AllVideo;
        Play.Click("listBox/4");
        Assert.Equal(videos, Info.AllVideo);

        // Without a key a video gives three keys, one of which opens the box, leaving 2.
        Play.Click("listBox/0");
        Assert.Equal(2, Info.keys);
        Assert.True(Board.Item("BoxView", "listBox", 0, "GroupOpen").visible);
        Assert.True(Play.Get("BoxView", "key2").visible && !Play.Get("BoxView", "key3").visible);
        Assert.False(Play.Get("BoxView", "btnDouble").visible);
        // The two keys open boxes 8 and 1; the double then pays the total of all four boxes again
        // and closes the box view.
        Play.Click("listBox/8");
        Play.Click("listBox/1");
        Assert.Equal("ObtainView", Play.Top);
        float all = Box(4) + Box(0) + Box(8) + Box(1);
        Assert.Equal(golds + all, Info.Golds, 3);

        Play.Click("btnGet");
        Play.Click("btnDouble");
        Assert.Equal(golds + 2 * all, Info.Golds, 3);
        Assert.DoesNotContain("BoxView", Play.Windows);
        Play.NoErrors();
    }

    [Fact]
    public void BoxViewShownWithNoKeysOpensTheTappedBoxAfterTheVideo()
    {
        Play.NewPlayer();
        Play.Click("btnClose");
        Info.keys = 0;
        UiManager.Instance.ShowWind("BoxView");
        // With no keys the tapped box opens after the video, leaving two keys and a plus-amount
        // label.
        Play.Click("listBox/3");
        Assert.True(Board.Item("BoxView", "listBox", 3, "GroupOpen").visible);
        Assert.Equal(2, Info.keys);
        Assert.True(Play.Get("BoxView", "key1").visible && Play.Get("BoxView", "key2").visible && !Play.Get("BoxView", "key3").visible);
        Assert.Matches(@"^\+[0-9.]+元$", Board.Item("BoxView", "listBox", 3, "txtGold").text);
        Play.NoErrors();
    }

    [Fact]
    public void LevelsViewShowsStarsAndOpensOnlyReachedLevels()
    {
        Board.TakeFirstPacket();
        UiManager.Instance.ShowWind("LevelsView");

        // Only level one's three stars count after the first win.
        Assert.Equal("3/90", Play.Get("LevelsView", "txtStars").text);
        Assert.True(Board.Item("LevelsView", "list", 0, "star3").visible);
        // Level 2 is open, level 3 greyed; tapping it leaves the list open.
        Assert.False(Board.Item("LevelsView", "list", 1, "n0").grayed);
        Assert.True(Board.Item("LevelsView", "list", 2, "n0").grayed);
        Play.Click("list/2");
        Assert.Equal("LevelsView", Play.Top);

        Play.Click("list/0");
        Assert.DoesNotContain("LevelsView", Play.Windows);
        Assert.Equal(1, Info.currLevel);
        Play.Wait(1);
        // Level one from the list deals its 12 tiles.
        Assert.Equal(12, UnityEngine.Object.FindObjectsOfType<TileButton>().Length);
        Play.NoErrors();
    }
}
