/*
 * Level-failed screen offering a restart or a revive, with both paths logging analytics counts
 * keyed by the current level and then hiding the screen. Restart may show an interstitial first.
 * Revive runs Resurrection only inside the callback of the ad shown under the "revive_video" name.
 * Showing the screen opens a message ad, which OnHide closes, and reveals the restart button after
 * three seconds.
 */
using DG.Tweening;
using FUIFramework;
using UnityEngine;

public class FailView : UiBase
{


    public override string WinName { get { return "FailView"; } }
    public override string PanelName { get { return "MainPanel"; } }
    bool isDouble;
    protected override void OnInit()
    {
        base.OnInit();
        UiObjs["btnResurrection"].asButton.onClick.Add(OnResurrection);
        UiObjs["btnRestart"].asButton.onClick.Add(OnRestart);
    }

    void OnRestart(FairyGUI.EventContext context)
    {
        // The interstitial appears only when HaveIntAd allows it for this placement and level; the
        // restart below does not wait for it.
        if (MainGame.m_this.HaveIntAd("restart_half", Util.Singleton<MyGameInfo>.Instance.currLevel))
        {
            Util.Singleton<SDKManager>.Instance.ShowInterstitialAd("restart_half");
        }
        //失败页,玩家点击再玩一次人数和人次
        UmengDisMgr.Instance.CountOnPeoples("restartp", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
        UmengDisMgr.Instance.CountOnNumber("restartu", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
        Util.Singleton<MyGameManager>.Instance.ReStart();
        DoHideAnimation();
    }

    void OnResurrection(FairyGUI.EventContext context)
    {
        // Resurrection, hiding and the revive counts all happen only inside the ad callback.
        Util.Singleton<SDKManager>.Instance.ShowInterstitialAd("revive_video", () => {
            Util.Singleton<MyGameManager>.Instance.Resurrection();
            DoHideAnimation();
            //失败页,玩家点击复活人数和人次
            UmengDisMgr.Instance.CountOnPeoples("revivep", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
            UmengDisMgr.Instance.CountOnNumber("reviveu", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
        });
    }

    protected override void OnShown()
    {
        base.OnShown();
        UiObjs["btnRestart"].asButton.visible = false;
       int a = 0;
        // A throwaway 0-to-1 tween of a local int acts as a 3-second timer whose completion
        // reveals the restart button.
        DOTween.To(() => a, x => a = x,1, 3f).OnComplete(()=> {
            UiObjs["btnRestart"].asButton.visible = true;
        });

        ShowAD();
       


        UmengDisMgr.Instance.CountOnPeoples("level_failp", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());//失败页面展示次数(level_fail_show)，展示人数(level_failp)
        UmengDisMgr.Instance.CountOnNumber("level_fail_showu", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
    }

    void ShowAD()
    {
      
        Util.Singleton<AdControl>.Instance.ShowMessageAd("msg");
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
