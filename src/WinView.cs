/*
 * Runs the level-complete screen: each showing raises playerLevel and PigProgress, draws up to
 * three stars and blocks both buttons for one second. Next advances through MyGameManager, and
 * Home returns to MainView, possibly after an interstitial. Both clear haveVideoing and close
 * through DoHideAnimation, which also hides the message ad.
 */
using DG.Tweening;
using FairyGUI;
using FUIFramework;
using UnityEngine;

public class WinView : UiBase
{
    public override string WinName
    {
        get { return "WinView"; }
    }

    public override string PanelName
    {
        get { return "MainPanel"; }
    }

    protected override void OnInit()
    {
        base.OnInit();
        UiObjs["btnHome"].asButton.onClick.Add(OnHome);
        UiObjs["btnNext"].asButton.onClick.Add(OnNext);
    }


    void OnNext()
    {
        UmengDisMgr.Instance.CountOnPeoples("page_next", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
        Util.Singleton<MyGameInfo>.Instance.haveVideoing = false;
        Util.Singleton<MyGameManager>.Instance.NextLevel();
        DoHideAnimation();
    }

    /// <summary>
    /// The message ad is hidden as soon as the hide animation starts, and again in OnHide.
    /// </summary>
    protected override void DoHideAnimation()
    {
        base.DoHideAnimation();
        HideAD();
    }

    void OnHome(EventContext context)
    {
        // The interstitial is skipped if haveVideoing is set; the flag is cleared either way
        // before leaving.
        if (!Util.Singleton<MyGameInfo>.Instance.haveVideoing && MainGame.m_this.HaveIntAd("home", Util.Singleton<MyGameInfo>.Instance.currLevel))
        {
            Util.Singleton<SDKManager>.Instance.ShowInterstitialAd("home");
        }
        Util.Singleton<MyGameInfo>.Instance.haveVideoing = false;
        Util.Singleton<UiManager>.Instance.ShowWind("MainView");
        DoHideAnimation();
    }

    protected override void OnShown()
    {
        base.OnShown();
        SetStars(Util.Singleton<MyGameManager>.Instance.currStars);
        // These increments run on every showing, so each time the window opens adds one level and
        // 10 PigProgress.
        Util.Singleton<MyGameInfo>.Instance.playerLevel += 1;
        Util.Singleton<MyGameInfo>.Instance.PigProgress += 10;
        Util.Singleton<MyGameInfo>.Instance.isWining = false;
        SetClick(false);
        var i = 0;
        // A throwaway tween of a local int from 0 to 1 acts as a one-second timer that re-enables
        // the buttons.
        DOTween.To(() => i, x => i = x, 1, 1f).OnComplete(() => { SetClick(true); });
        UmengDisMgr.Instance.CountOnPeoples("page_show", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
    }

    void SetClick(bool b)
    {
        UiObjs["btnHome"].asButton.touchable = b;
        UiObjs["btnNext"].asButton.touchable = b;
    }


    void Instance_OnWinMsg()
    {
        ShowAD();
    }

    void SetStars(int n)
    {
        // Each star shows if its number is at most n: n = 2 shows star1 and star2 and hides star3.
        for (int i = 1; i < 4; i++)
        {
            if (i <= n)
            {
                UiObjs[$"star{i}"].asLoader.visible = true;
            }
            else
            {
                UiObjs[$"star{i}"].asLoader.visible = false;
            }
        }
    }

    void ShowAD()
    {
        Util.Singleton<AdControl>.Instance.ShowMessageAd("msg", 0, 0);
    }

    void HideAD()
    {
        Util.Singleton<AdControl>.Instance.HideMessageAd();
    }

    protected override void OnHide()
    {
        base.OnHide();
        HideAD();
    }
}
