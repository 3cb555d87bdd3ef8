/*
 * Runs the red-envelope reward popup: OnShown reads shared MyGameInfo state to pick one of three
 * layouts. The layouts are the first-envelope layout, the big-envelope offer ("groupPB") and the
 * default layout. The buttons write currHongbao, currHongbaoType and currHBID back to MyGameInfo,
 * usually only after a rewarded video finishes, and then open ObtainView and hide this view.
 * closeNum links the calls across showings: OnClose increments it, and OnShown offers the big
 * envelope once it reaches 4. Taking or dismissing that offer resets it to 0.
 */
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using FUIFramework;

public class OpenHongbaoView : UiBase {
    /// <summary>
    /// One-shot override for OnGet's regular branch: when nonzero it becomes currHongbao and is
    /// cleared back to 0.
    /// </summary>
    float golds;
    public override string WinName
    {
        get
        {
            return "OpenHongbaoView";
        }
    }

    public override string PanelName
    {
        get
        {
            return "MainPanel";
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        UiObjs["btnOpen"].asButton.onClick.Add(OnOpen);
        UiObjs["btnGet"].asButton.onClick.Add(OnGet);
        UiObjs["btnClose"].asButton.onClick.Add(OnClose);
        UiObjs["btnClose2"].asButton.onClick.Add(OnClose2);
        GGraph graph = UiObjs["holder"].asGraph;
        // The effect is spawned from the pool once per init, not per showing. It is wrapped in a
        // GoWrapper so the GameObject renders inside the FairyGUI graph.
        GoWrapper wrapper = new GoWrapper(Util.Singleton<MyGameManager>.Instance.pool.Spawn("effect_hongbao",Vector3.zero ,Quaternion.identity).gameObject);
        graph.SetNativeObject(wrapper);
    }
    

    protected override void OnShown()
    {
        base.OnShown();
        // Clears any message ad from an earlier showing; ShowAD at the end shows one again after
        // the layout is set.
        HideAD();
        // Every group is hidden first so each showing starts from the same state. The
        // first-envelope branch reveals no close group, so opening is the only exit there.
        UiObjs["groupClose"].asGroup.visible = false;
        UiObjs["groupClose2"].asGroup.visible = false;
        UiObjs["groupDefult"].asGroup.visible = false;
        UiObjs["groupPB"].asGroup.visible = false;
        // Zero means the first big envelope has not been opened yet; OnOpen sets it to 1.
        if (Util.Singleton<MyGameInfo>.Instance.haveNewHongbao == 0)
        {//第一个大红包
            UiObjs["groupDefult"].asGroup.visible = true;
            UiObjs["groupNew"].asGroup.visible = true;
            UiObjs["groupOther"].asGroup.visible = false;
        }
        else
        {
            string btnName = "";
            // The currHBID bound keeps bigHongbaos[currHBID] in range. For example, at grade 1
            // after four plain closes the offer appears, as long as big envelopes remain.
            if(Util.Singleton<MyGameInfo>.Instance.currHBID < Util.Singleton<MyGameInfo>.Instance.bigHongbaos.Length
                && Util.Singleton<MyGameInfo>.Instance.grade ==1 
                && Util.Singleton<MyGameInfo>.Instance.closeNum >=4)
            {
                UiObjs["groupPB"].asGroup.visible = true;
                UiObjs["txtGold"].asTextField.text = Util.Singleton<MyGameInfo>.Instance.bigHongbaos[Util.Singleton<MyGameInfo>.Instance.currHBID] + "元";
                // Formats the current balance with two decimals, so 3.456 shows as 3.46.
                UiObjs["txtHave"].asTextField.text = "当前拥有红包：" + Util.Singleton<MyGameInfo>.Instance.Golds.ToString("f2") + "元";
                btnName = "groupClose2";
                SendUM("new_break", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
            }
            else
            {
                UiObjs["groupDefult"].asGroup.visible = true;
                UiObjs["groupNew"].asGroup.visible = false;
                UiObjs["groupOther"].asGroup.visible = true;
                btnName = "groupClose";
            }
            // Tweens a throwaway int from 0 to 1 over 1.5 s purely as a timer. OnComplete then
            // reveals the close group chosen above, so the popup cannot be dismissed at once.
            int n = 0;
            DOTween.To(() => n, x => n = x, 1, 1.5f).OnComplete(()=> {
                UiObjs[btnName].asGroup.visible = true;
            } );
        }
       
        // Shows the gap to 100; for example, Golds 37.5 displays 62.50. At 100 or above the text
        // is cleared.
        if(Util.Singleton<MyGameInfo>.Instance.Golds < 100)
        {
            UiObjs["txtGap"].asTextField.text = "还差"+(100- Util.Singleton<MyGameInfo>.Instance.Golds).ToString("f2")+"元提现！";
        }
        else
        {
            UiObjs["txtGap"].asTextField.text = "";
        }
        UmengDisMgr.Instance.CountOnPeoples("level_hb_show", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());

        AudioController.Play("hongbao2");
        ShowAD();
    }

    /// <summary>
    /// Shows the small message ad; during a win it also hides the banner.
    /// </summary>
    void ShowAD()
    {
        Util.Singleton<AdControl>.Instance.ShowMessageAd("msg_small", 0, 0);
        if (Util.Singleton<MyGameInfo>.Instance.isWining)
        {
            Util.Singleton<AdControl>.Instance.HideBanner();
        }
    }
    void HideAD()
    {
        Util.Singleton<AdControl>.Instance.HideMessageAd();
    }

    /// <summary>
    /// Dismisses the big-envelope offer, and resetting closeNum means four more plain closes are
    /// needed before it is offered again.
    /// </summary>
    private void OnClose2(EventContext context)
    {
        Util.Singleton<MyGameInfo>.Instance.closeNum = 0;
        if (Util.Singleton<MyGameInfo>.Instance.currHBID < Util.Singleton<MyGameInfo>.Instance.bigHongbaos.Length
              && Util.Singleton<MyGameInfo>.Instance.grade == 1 &&
              !Util.Singleton<MyGameInfo>.Instance.IsClick(112))
        {
            SendUM("fix_hbu", (Util.Singleton<MyGameInfo>.Instance.currHBID + 1).ToString());
        }
        // After a win, WinView is opened before this view starts hiding.
        if (Util.Singleton<MyGameInfo>.Instance.isWining)
        {
            Util.Singleton<UiManager>.Instance.ShowWind("WinView");
        }
        DoHideAnimation();
        HideAD();
    }

    private void OnClose(EventContext context)
    {
        HideAD();
        MainGame.m_this.HaveIntAd("level_win", Util.Singleton<MyGameInfo>.Instance.currLevel);
        if (Util.Singleton<MyGameInfo>.Instance.isWining)
        {
            Util.Singleton<UiManager>.Instance.ShowWind("WinView");
            // The level_up interstitial is only considered on the win path.
            if (MainGame.m_this.HaveIntAd("level_up", Util.Singleton<MyGameInfo>.Instance.currLevel))
            {
                Util.Singleton<SDKManager>.Instance.ShowInterstitialAd("level_up");
            }
        }
        if(Util.Singleton<MyGameInfo>.Instance.currHongbaoType == 3 && MainGame.m_this.HaveIntAd("gj_half_int", Util.Singleton<MyGameInfo>.Instance.currLevel) )
        {
            Util.Singleton<SDKManager>.Instance.ShowInterstitialAd("gj_half_int");
        }
        // Feeds the closeNum >= 4 check in OnShown.
        Util.Singleton<MyGameInfo>.Instance.closeNum++;
        DoHideAnimation();
    }

    private void OnGet(EventContext context)
    {
        // All state changes happen inside the completion callback given to ShowVideo.
        Util.Singleton<SDKManager>.Instance.ShowVideo("level_up_hb_video", () => {
            SendUM("new_break_get", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
            Util.Singleton<MyGameInfo>.Instance.closeNum = 0;
            Util.Singleton<MyGameInfo>.Instance.IsPB = 1;
            // The bound is rechecked here because currHBID may have advanced since OnShown. The
            // amount is read before the index moves on, and type 5 marks a big envelope.
            if (Util.Singleton<MyGameInfo>.Instance.currHBID < Util.Singleton<MyGameInfo>.Instance.bigHongbaos.Length
               && Util.Singleton<MyGameInfo>.Instance.grade == 1)
            {
                Util.Singleton<MyGameInfo>.Instance.currHongbao = Util.Singleton<MyGameInfo>.Instance.bigHongbaos[Util.Singleton<MyGameInfo>.Instance.currHBID];
                Util.Singleton<MyGameInfo>.Instance.currHBID++;
                Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 5;
            }
            else
            {
                // Otherwise a regular amount is used: the one-shot golds value if set, else a
                // fresh GetHongbao draw, marked as type 1.
                if (golds!=0)
                {
                    Util.Singleton<MyGameInfo>.Instance.currHongbao = golds;
                    golds = 0;
                }
                else
                {
                    Util.Singleton<MyGameInfo>.Instance.currHongbao = Util.Singleton<MyGameInfo>.Instance.GetHongbao();
                }
                Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 1;
            }
           
            // currHongbao and currHongbaoType are written before ObtainView is shown.
            Util.Singleton<UiManager>.Instance.ShowWind("ObtainView");
            DoHideAnimation();
        }, null);
    }

    private void OnOpen(EventContext context)
    {
        HideAD();
        // playerLevel + 1 == 1 holds only at level 0. Together with haveNewHongbao == 0, this
        // video-free path runs once and then sets the flag to 1.
        if(Util.Singleton<MyGameInfo>.Instance.playerLevel+1 ==1 && Util.Singleton<MyGameInfo>.Instance.haveNewHongbao ==0)
        {
            // Reads bigHongbaos[currHBID] before the increment below, so the first envelope uses
            // the current index.
            Util.Singleton<MyGameInfo>.Instance.currHongbao = Util.Singleton<MyGameInfo>.Instance.bigHongbaos[Util.Singleton<MyGameInfo>.Instance.currHBID];
            Util.Singleton<UiManager>.Instance.ShowWind("ObtainView");
            Util.Singleton<MyGameInfo>.Instance.currHBID++;
            Util.Singleton<MyGameInfo>.Instance.haveNewHongbao = 1;
            DoHideAnimation();
        }
        else
        {
            // Each typed branch uses its own video placement and event name, advances currHBID,
            // draws a GetHongbao amount and sets haveVideoing. These branches leave
            // currHongbaoType unchanged, which OnHide checks.
            if (Util.Singleton<MyGameInfo>.Instance.currHongbaoType == 3)
            {
                Util.Singleton<SDKManager>.Instance.ShowVideo("free_time_video", () => {
                    Util.Singleton<MyGameInfo>.Instance.currHBID++;
                    Util.Singleton<MyGameInfo>.Instance.currHongbao = Util.Singleton<MyGameInfo>.Instance.GetHongbao();
                    Util.Singleton<UiManager>.Instance.ShowWind("ObtainView");
                    Util.Singleton<MyGameInfo>.Instance.haveVideoing = true;
                    DoHideAnimation();
                    UmengDisMgr.Instance.CountOnNumber("xz_hb_get", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
                }, null);
            }
            else if (Util.Singleton<MyGameInfo>.Instance.currHongbaoType == 4)
            {
                Util.Singleton<SDKManager>.Instance.ShowVideo("game_awaken_video", () => {
                    Util.Singleton<MyGameInfo>.Instance.currHBID++;
                    Util.Singleton<MyGameInfo>.Instance.currHongbao = Util.Singleton<MyGameInfo>.Instance.GetHongbao();
                    Util.Singleton<UiManager>.Instance.ShowWind("ObtainView");
                    Util.Singleton<MyGameInfo>.Instance.haveVideoing = true;
                    DoHideAnimation();
                    UmengDisMgr.Instance.CountOnNumber("awaken_hb_get");
                }, null);
            }
            else if (Util.Singleton<MyGameInfo>.Instance.currHongbaoType == 5)
            {
                Util.Singleton<SDKManager>.Instance.ShowVideo("fk_hb_video", () => {
                    Util.Singleton<MyGameInfo>.Instance.currHBID++;
                    Util.Singleton<MyGameInfo>.Instance.currHongbao = Util.Singleton<MyGameInfo>.Instance.GetHongbao();
                    Util.Singleton<UiManager>.Instance.ShowWind("ObtainView");
                    Util.Singleton<MyGameInfo>.Instance.haveVideoing = true;
                    DoHideAnimation();
                    UmengDisMgr.Instance.CountOnNumber("fk_hb_get", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
                }, null);
            }
            
            else
            {
                Util.Singleton<SDKManager>.Instance.ShowVideo("level_up_hb_video", () => {
                    Util.Singleton<MyGameInfo>.Instance.currHBID++;
                    Util.Singleton<MyGameInfo>.Instance.currHongbao = Util.Singleton<MyGameInfo>.Instance.GetHongbao();
                    // Only this default branch resets the type to 1.
                    Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 1;
                    Util.Singleton<UiManager>.Instance.ShowWind("ObtainView");
                    Util.Singleton<MyGameInfo>.Instance.haveVideoing = true;
                    DoHideAnimation();
                    UmengDisMgr.Instance.CountOnPeoples("level_hb_get", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
                }, null);

                // Counted as soon as the video is requested, before its outcome is known.
                UmengDisMgr.Instance.CountOnPeoples("level_hb_click", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
            }
            
        }
    }

    private void CountDown()
    {
        int n = 3;
        DOTween.To(() => n, x => n = x, 0, 3).SetEase(Ease.Linear).OnUpdate(()=> {
            UiObjs["txtTime"].text = n.ToString();
        }).OnComplete(()=> {
            UiObjs["txtTime"].text = "";
            UiObjs["btnClose"].asButton.visible = true;
        });
    }
    void SendUM(string id , string v) {

    }
    /// <summary>
    /// TileButton touches are re-enabled here only when the current envelope type is 5.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        if (Util.Singleton<MyGameInfo>.Instance.currHongbaoType == 5)
        {
            TileButton.CanTouch = true;
        }
    }
}
