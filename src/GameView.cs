/*
 * Runs the in-level screen of a timed tile puzzle. OnInit binds the buttons and attaches pooled
 * particle effects, OnShown refreshes counters, subscribes to game-manager and player-info events
 * and resets the timer through SetData, and OnHide removes those subscriptions and kills the
 * countdown. Each ClickStart event adds a time bonus and rebuilds a linear DOTween countdown that
 * removes stars as time falls and reports failure at zero. Each ClickStart event also counts rapid
 * clicks as a combo and may fly in a reward bubble. Buttons that open other windows call OnPause,
 * which blocks tile touches and pauses the countdown, and OnGoOn resumes both.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FairyGUI;
using FUIFramework;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GameView : UiBase {
    /// <summary>
    /// Level countdown tween. While it is null, the next ClickStart builds a fresh countdown and
    /// skips the time bonus.
    /// </summary>
    Tween tween;
    Tween tween3;
    /// <summary>
    /// Seconds left in the level, mirrored on the proTime bar. A bonus never lifts it above
    /// levelTime.
    /// </summary>
    float currTime;
    float addTime;
    /// <summary>
    /// Remaining time at the moment the current countdown began. The countdown's OnUpdate subtracts
    /// elapsed seconds from it.
    /// </summary>
    float lastTime;
    /// <summary>
    /// Star count from 0 to 3. The countdown lowers it and UpdateStars raises it after a time
    /// bonus.
    /// </summary>
    int currStars;
    /// <summary>
    /// Tutorial overlay. ShowGuide fits its n1 child over a target rect, and HideGuide removes it
    /// together with finger.
    /// </summary>
    GComponent hintLayer;
    GComponent finger;
    /// <summary>
    /// Read by index clickN in the first-level tutorial, where clickN is at most 2, so at least
    /// three entries are needed.
    /// </summary>
    List<TileButton> guideTiles;
    bool isGuide;
    int clickN;
    int redIconClick;
    int clickTurn;
    float currPro;
    /// <summary>
    /// Pending red-packet amount. OnRedIcon sets it, OnDouble can multiply it, and OnBtnGet or
    /// OnClose adds it to Golds.
    /// </summary>
    float reward;
    /// <summary>
    /// Length in seconds of the combo window that tween3 measures between start clicks.
    /// </summary>
    float inv=5;
    /// <summary>
    /// Start clicks made within inv seconds of each other. tween3 completing resets it to zero.
    /// </summary>
    int hits;

    /// <summary>
    /// The effect wrappers are created only when isSHUCAI is false, so they stay null otherwise.
    /// </summary>
    GoWrapper wrapper3;
    GoWrapper wrapper2;
    GoWrapper wrapper4;
    GoWrapper wrapperGold;
    Tween tween2;
    /// <summary>
    /// Countdown to the next limited-time reward. isCanGetLimit turns true when it completes.
    /// </summary>
    Tween limitTween;
    bool isCanGetLimit;
    System.Random random=new System.Random();
    public override string WinName { get { return "GameView"; } }
    public override string PanelName { get { return "MainPanel"; } }
    /// <summary>
    /// Transition names looked up in UiTions. t0 flags the piggy bank, t3 plays on show, t4 and t5
    /// show the combo, t6 marks a ready limited reward, and t0 to t2 also play when bubbles 1 to 3
    /// arrive.
    /// </summary>
    public override string[] TionNameArray {
        get { return new string[] { "t0", "t1", "t2", "t3" , "t4", "t5","t6" }; }
    }

    /// <summary>
    /// Runs once per window instance, so handlers bound here are not added again on each showing.
    /// </summary>
    protected override void OnInit() {
        base.OnInit();
        UiObjs["btnPause"].asButton.onClick.Add(OnBtnPause);

        UiObjs["btnPig"].asButton.onClick.Add(OnPig);
        UiObjs["btnHint"].asButton.onClick.Add(OnHint);
        UiObjs["btnUpdate"].asButton.onClick.Add(OnBtnUpdate);
        UiObjs["btnClose"].asButton.onClick.Add(OnGoOn);
        UiObjs["btnGoOn"].asButton.onClick.Add(OnGoOn);
        UiObjs["btnReStart"].asButton.onClick.Add(OnRestart);
        UiObjs["btnHome"].asButton.onClick.Add(OnHome);
        UiObjs["btnWithdraw"].asButton.onClick.Add(OnWithdraw);
        UiObjs["btnWithdraw2"].asButton.onClick.Add(OnWithdraw2);
        UiObjs["btnWithdraw3"].asButton.onClick.Add(OnWithdraw3);
        UiObjs["btnWithdraw6.66"].asButton.onClick.Add(OnWithdraw6);
        UiObjs["btnSign"].asButton.onClick.Add(OnSigin);
        UiObjs["btnTurntable"].asButton.onClick.Add(OnTurntable);
        UiObjs["btnHelp"].asButton.onClick.Add(OnHelp);
        UiObjs["btn12"].asButton.onClick.Add(On12);
        UiObjs["btnCountTime"].asButton.onClick.Add(OnLimitReward);
        // Each effect is spawned from the pool and wrapped in a GoWrapper so the Unity object
        // renders inside a FairyGUI graph holder. The jinzhu wrapper is kept only as a local.
        if (!Util.Singleton<MyGameInfo>.Instance.isSHUCAI) {
            var holder1 = UiObjs["holder1"].asGraph;
            var holder2 = UiObjs["holder2"].asGraph;
            var holder3 = UiObjs["holder3"].asGraph;
            var qp1 = Util.Singleton<MyGameManager>.Instance.pool.Spawn("effect_jinzhu", Vector3.zero, Quaternion.identity);
            var qp2 = Util.Singleton<MyGameManager>.Instance.pool.Spawn("effect_baoxianghongbao", Vector3.zero, Quaternion.identity);
            var qp3 = Util.Singleton<MyGameManager>.Instance.pool.Spawn("effect_baoxiang", Vector3.zero, Quaternion.identity);
            GoWrapper qp1Wrapper = new GoWrapper(qp1.gameObject);
            wrapper2 = new GoWrapper(qp2.gameObject);
            wrapper3 = new GoWrapper(qp3.gameObject);
            holder1.SetNativeObject(qp1Wrapper);
            holder2.SetNativeObject(wrapper2);
            holder3.SetNativeObject(wrapper3);

            // The fire effect sits on child n2 of the time bar. OnShown hides it and the first
            // start click shows it.
            var fireHolder = UiObjs["proTime"].asProgress.GetChild("n2").asGraph;

            var qp4 = Util.Singleton<MyGameManager>.Instance.pool.Spawn("effect_huo", Vector3.zero, Quaternion.identity);
            wrapper4 = new GoWrapper(qp4.gameObject);
            fireHolder.SetNativeObject(wrapper4);

            var goldHolder = UiObjs["effetGold"].asGraph;
            var qp5 = Util.Singleton<MyGameManager>.Instance.pool.Spawn("effect_dianji", Vector3.zero, Quaternion.identity);
            wrapperGold = new GoWrapper(qp5.gameObject);
            goldHolder.SetNativeObject(wrapperGold);
            // The gold effect stays hidden until ShowRedAnim switches it off and on.
            wrapperGold.visible = false;
        }
        // These reactive subscriptions are made once here. They keep the two hint markers in sync
        // across showings instead of following OnShown and OnHide.
        Util.Singleton<MyGameInfo>.Instance.NewWdHint.Subscribe(b => UiObjs["imgHint3"].asImage.visible = b);
        Util.Singleton<MyGameInfo>.Instance.NewRedOpenHint.Subscribe(b => UiObjs["group666"].asGroup.visible = b);
        // Each bubble, paopao1 to paopao3, gets its own handler. AddPaopao takes id as a
        // parameter, so each closure keeps its own number.
        for (var i = 1; i < 4; i++) {
            UiObjs["paopao" + i].asCom.onClick.Add(AddPaopao(i));
        }
    }

    /// <summary>
    /// The reward is granted only inside the video callback. The handler sets red-packet type 9,
    /// opens ObtainView and hides the bubble, which frees it for Instance_ClickStart to launch
    /// again.
    /// </summary>
    EventCallback0 AddPaopao(int id) {
        return () => {
            Util.Singleton<SDKManager>.Instance.ShowVideo("qp_hb_video", () => {
                Util.Singleton<MyGameInfo>.Instance.currHongbao = Util.Singleton<MyGameInfo>.Instance.GetHongbao();
                Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 9;
                Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("ObtainView");
                UiObjs["paopao" + id].asCom.visible = false;
                UmengDisMgr.Instance.CountOnNumber("qp_hb_get");

            });
        };
    }

    /// <summary>
    /// Resets the view for a level. Event handlers added here are removed in OnHide, and that
    /// pairing keeps repeated showings from stacking handlers. SetData runs near the end and also
    /// resets the timer and stars.
    /// </summary>
    protected override void OnShown() {
        base.OnShown();
        // playerLevel is zero-based, so level 0 is displayed as 1.
        UiObjs["txtLevel"].asTextField.text = "关卡" + (Util.Singleton<MyGameInfo>.Instance.playerLevel + 1);
        UiObjs["txtGold2"].asTextField.text = Util.Singleton<ShareRedSchduleData>.Instance.mCommonData.MDaydata.TodayRandomValue + "元";
        UiObjs["txtGold"].asTextField.text = Util.Singleton<MyGameInfo>.Instance.Golds.ToString("f2") + "元";
        UiObjs["txtHint"].asTextField.text = Util.Singleton<MyGameInfo>.Instance.HintNum.ToString();
        UiObjs["txtUpdate"].asTextField.text = Util.Singleton<MyGameInfo>.Instance.UpdateNum.ToString();

        UiObjs["btnPig"].asButton.GetChild("text").asTextField.text = Util.Singleton<MyGameInfo>.Instance.PigProgress + "%";
        UiObjs["btnWithdraw"].asButton.visible = true;
        UiObjs["WDHint"].asImage.visible = true;
        UiObjs["groupHit"].asGroup.visible = false;
        // wrapper3 and wrapper4 are only created when isSHUCAI is false.
        if (wrapper3 != null) {
            wrapper3.visible = true;
            wrapper4.visible = false;
        }
        UiTions["t3"].Play();
        // The piggy-bank transition t0 plays once progress reaches 80 percent.
        if (Util.Singleton<MyGameInfo>.Instance.PigProgress >= 80) {
            UiTions["t0"].Play();
        }
        // With no charges left, the count is blanked and a video icon appears, and pressing the
        // button then offers a video instead of a use (see OnHint).
        if (Util.Singleton<MyGameInfo>.Instance.UpdateNum > 0) {
            UiObjs["imgVideoUpdate"].asImage.visible = false;
        }
        else {
            UiObjs["imgVideoUpdate"].asImage.visible = true;
            UiObjs["txtUpdate"].asTextField.text = "";
        }
        if (Util.Singleton<MyGameInfo>.Instance.HintNum > 0) {
            UiObjs["imgVideoHint"].asImage.visible = false;
        }
        else {
            UiObjs["imgVideoHint"].asImage.visible = true;
            UiObjs["txtHint"].asTextField.text = "";
        }
        // All bubbles start hidden on each showing so that ClickStart can launch them again.
        for (var i = 0; i < 3; i++) {
            UiObjs["paopao" + (i + 1)].asCom.visible = false;
        }

        MyGameManager.Instance.ClickStart += Instance_ClickStart;
        MyGameManager.Instance.ClickStart2 += Instance_ClickStart2;
        MyGameManager.Instance.OnWin += Instance_OnWin;
        MyGameManager.Instance.OnFail += Instance_OnFail;
        MyGameInfo.Instance.UpdataGolds += Instance_UpdataGolds;
        MyGameInfo.Instance.UpdataHint += Instance_UpdataHint;
        MyGameInfo.Instance.UpdataPig += Instance_UpdataPig;
        CheckLimitTime();
        // The sign-in marker shows while IsOneDay reports that the stored sign date is not today.
        UiObjs["imgHint1"].asImage.visible = !Util.Singleton<MyGameInfo>.Instance.IsOneDay(Util.Singleton<MyGameInfo>.Instance.today, Convert.ToDateTime(Util.Singleton<MyGameInfo>.Instance.SignData));
        if (Util.Singleton<MyGameInfo>.Instance.LuckyTimes < 10) {
            UiObjs["imgHint2"].asImage.visible = true;
        }
        else {
            UiObjs["imgHint2"].asImage.visible = false;
        }
        UiObjs["btnPause"].asButton.visible = true;
        UiObjs["btnHint"].asButton.visible = true;
        UiObjs["btnUpdate"].asButton.visible = true;
        UiObjs["txtHint"].asTextField.visible = true;
        UiObjs["txtUpdate"].asTextField.visible = true;
        UiObjs["n62"].asGroup.visible = true;

        // On the first level, playerLevel 0, the pause button and group n62 are hidden.
        if (Util.Singleton<MyGameInfo>.Instance.playerLevel == 0) {
            UiObjs["n62"].asGroup.visible = false;
            UiObjs["btnPause"].asButton.visible = false;
        }
        else {
            UiObjs["n62"].asGroup.visible = true;
            UiObjs["btnPause"].asButton.visible = true;
        }
        SetData();
        // In isSHUCAI mode, the three info handlers added above are removed at once and the
        // money-related entries are hidden.
        if (Util.Singleton<MyGameInfo>.Instance.isSHUCAI) {
            Util.Singleton<MyGameInfo>.Instance.UpdataGolds -= Instance_UpdataGolds;
            Util.Singleton<MyGameInfo>.Instance.UpdataHint -= Instance_UpdataHint;
            Util.Singleton<MyGameInfo>.Instance.UpdataPig -= Instance_UpdataPig;
            UiObjs["btnPig"].asButton.visible = false;
            UiObjs["btnWithdraw"].asButton.visible = false;
            UiObjs["btnSign"].asButton.visible = false;
            UiObjs["btnTurntable"].asButton.visible = false;
            UiObjs["imgHint1"].asImage.visible = false;
            UiObjs["imgHint2"].asImage.visible = false;
            UiObjs["n35"].asImage.visible = false;
        }
        if (Util.Singleton<MyGameInfo>.Instance.currLevel == 1) {
            Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("RuleView");
        }

        // Opens the withdraw window on every fifth level after the first. For example, currLevel
        // 11 gives (11-1)%5 = 0, so it opens, while 12 gives 1, so it does not. Levels 6, 11, 16
        // and so on qualify.
        if (Util.Singleton<MyGameInfo>.Instance.currLevel > 1 && (Util.Singleton<MyGameInfo>.Instance.currLevel - 1) % 5 == 0) {
            Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("NewWithdarwView");
        }

        // Hidden on every showing. The NewRedOpenHint subscription can show it again when it emits
        // true.
        UiObjs["group666"].asGroup.visible = false;
    }

    /// <summary>
    /// Like the other buttons that open a window, this one pauses first, so tiles cannot be tapped
    /// and the clock stops until OnGoOn.
    /// </summary>
    void On12(EventContext context) {
        OnPause();
        Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("WelfareView");
    }
    void OnHelp(EventContext context) {
        Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("RuleView");
    }

    void OnSigin(EventContext context) {
        OnPause();
        Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("SignInView");
        // Both events carry currLevel. The second passes an extra true flag.
        UMManager.SendEvent("sign_u", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
        UMManager.SendEvent("sign_p", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString(), true);
    }

    void OnTurntable(EventContext context) {
        OnPause();
        Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("TurntableView");
        UMManager.SendEvent("drawp", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
        UMManager.SendEvent("drawu", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString(), true);
    }

    void OnWithdraw(EventContext context) {
        OnPause();
        Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("NewWithdarwView");
        UMManager.SendEvent("three_iconu", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
        UMManager.SendEvent("three_iconp", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString(),true);
    }

    void OnWithdraw2(EventContext context) {
        OnPause();
        Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("WithdrawView");
    }


    void OnWithdraw3(EventContext context) {
        OnPause();
        Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("PocketMoneyView");
    }
    void OnWithdraw6(EventContext context) {
        OnPause();
        Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("NewRedView");
    }
    /// <summary>
    /// Destroys the level, returns controller c1 to page 0 and hides this view, after which
    /// MainView takes over.
    /// </summary>
    void OnHome(EventContext context) {
        MyGameManager.Instance.DestoryLevel();
        Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("MainView");
        UiCtrls["c1"].selectedIndex = 0;
        DoHideAnimation();
        UmengDisMgr.Instance.CountOnPeoples("pause_home", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
    }

    /// <summary>
    /// SetData resets time and stars before the old countdown is killed. The next start click then
    /// builds a fresh tween, because tween is null and the time bonus is skipped.
    /// </summary>
    void OnRestart(EventContext context) {
        MyGameManager.Instance.ReStart();
        SetData();
        if (tween != null) {
            tween.Kill();
            tween = null;
        }
        // Touch must be re-enabled here because the pause that led to this button disabled it.
        TileButton.CanTouch = true;
        UiCtrls["c1"].selectedIndex = 0;
        UmengDisMgr.Instance.CountOnPeoples("pause_restart", Util.Singleton<MyGameInfo>.Instance.playerLevel.ToString());
    }

    /// <summary>
    /// Bound to both btnClose and btnGoOn. If no countdown exists yet, it only re-enables touch.
    /// </summary>
    void OnGoOn(EventContext context) {
        TileButton.CanTouch = true;
        if (tween != null) {
            tween.Play();
        }
        UmengDisMgr.Instance.CountOnPeoples("pause_goon", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
    }

    void OnBtnUpdate() {
        MyGameManager.Instance.NextLevel();
    }

    /// <summary>
    /// A charge is spent only when Hint() reports success, so a hint that fails costs nothing. For
    /// example, HintNum 1 and a successful hint leave 0, which blanks the label and shows the video
    /// icon. With no charges, a finished video grants 3.
    /// </summary>
    void OnHint() {
        if (Util.Singleton<MyGameInfo>.Instance.HintNum > 0) {
            if (MyGameManager.Instance.Hint()) {
                Util.Singleton<MyGameInfo>.Instance.HintNum -= 1;
                if (Util.Singleton<MyGameInfo>.Instance.HintNum > 0) {
                    UiObjs["txtHint"].asTextField.text = Util.Singleton<MyGameInfo>.Instance.HintNum.ToString();
                }
                else {
                    UiObjs["txtHint"].asTextField.text = "";
                    UiObjs["imgVideoHint"].asImage.visible = true;
                }
                UmengDisMgr.Instance.CountOnPeoples("dj_tsp", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
                UmengDisMgr.Instance.CountOnNumber("dj_tsu", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
            }
        }
        else {
            Util.Singleton<SDKManager>.Instance.ShowVideo("dj_point_video", () => {
                Util.Singleton<MyGameInfo>.Instance.HintNum += 3;
                UiObjs["txtHint"].asTextField.text = Util.Singleton<MyGameInfo>.Instance.HintNum.ToString();
                UiObjs["imgVideoHint"].asImage.visible = false;
            });
        }
        // On level 2 (zero-based), any press of the hint button ends the tutorial.
        if (Util.Singleton<MyGameInfo>.Instance.playerLevel == 2 && isGuide) {
            HideGuide();
        }
    }
    /// <summary>
    /// Follows the same pattern as OnHint for WDNum and WithdrawTile, except that a finished video
    /// grants only 1 charge.
    /// </summary>
    void OnBackOne() {
        if (Util.Singleton<MyGameInfo>.Instance.WDNum > 0) {
            if (MyGameManager.Instance.WithdrawTile()) {
                Util.Singleton<MyGameInfo>.Instance.WDNum -= 1;
                if (Util.Singleton<MyGameInfo>.Instance.WDNum > 0) {
                    UiObjs["txtBack"].asTextField.text = Util.Singleton<MyGameInfo>.Instance.WDNum.ToString();
                }
                else {
                    UiObjs["txtBack"].asTextField.text = "";
                    UiObjs["imgVideoBack"].asImage.visible = true;
                }
            }
        }
        else {
            Util.Singleton<SDKManager>.Instance.ShowVideo("dj_cx_video", () => {
                Util.Singleton<MyGameInfo>.Instance.WDNum += 1;
                UiObjs["txtBack"].asTextField.text = Util.Singleton<MyGameInfo>.Instance.WDNum.ToString();
                UiObjs["imgVideoBack"].asImage.visible = false;
            });
        }
        // On level 1 (zero-based), pressing this button ends the tutorial that
        // Instance_OnClickTile opened.
        if (Util.Singleton<MyGameInfo>.Instance.playerLevel == 1 && isGuide) {
            HideGuide();
        }
    }
    /// <summary>
    /// Credits the pending reward, returns controller c1 to page 0, re-enables touch and removes
    /// the message ad that OnRedIcon showed.
    /// </summary>
    void OnBtnGet(EventContext context) {
        Util.Singleton<MyGameInfo>.Instance.Golds += reward;
        UiCtrls["c1"].selectedIndex = 0;
        TileButton.CanTouch = true;
        HideAD();
    }

    void OnPig(EventContext context) {
        OnPause();
        Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("MoneyBoxView");
        UiTions["t0"].Stop();
    }

    /// <summary>
    /// Multiplies the reward only after the rewarded ad completes, for example 0.05 becomes 0.50.
    /// It then leaves only the Get button, which credits the amount through OnBtnGet.
    /// </summary>
    void OnDouble(EventContext context) {
        Util.Singleton<AdControl>.Instance.ShowRwAd("click_hb_double_video",
        () => {
            reward *= 10;
            UiObjs["btnSure2"].asButton.visible = false;
            UiObjs["btnDoubule"].asButton.visible = false;
            UiObjs["btnGet"].asButton.visible = true;
            UiObjs["txtReward"].asTextField.text = string.Format("+{0}元", reward.ToString("f2"));
            UmengDisMgr.Instance.CountOnNumber("click_icon_double", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
        },null);
    }

    /// <summary>
    /// Credits the undoubled reward. An interstitial is shown only when HaveIntAd allows it for the
    /// current level.
    /// </summary>
    void OnClose(EventContext context) {
        HideAD();
        Util.Singleton<MyGameInfo>.Instance.Golds += reward;
        TileButton.CanTouch = true;
        if (MainGame.m_this.HaveIntAd("click_hb_half_int", Util.Singleton<MyGameInfo>.Instance.currLevel)) {
            Util.Singleton<AdControl>.Instance.ShowIntAd("click_hb_half_int");
        }
        UmengDisMgr.Instance.CountOnNumber("click_icon_single", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
    }

    /// <summary>
    /// Opens the red-packet panel on controller page 2, pauses the level and schedules ShowFinger
    /// through ShowFingerAsync.
    /// </summary>
    void OnRedIcon(EventContext context) {
        redIconClick++;
        currPro += 10;
        wrapper2.visible = false;
        wrapper2.visible = true;
        UiObjs["finger"].asLoader.visible = false;
        // The amount is truncated to hundredths of a tenth of GetHongbao. For example, 0.37 gives
        // 3.7, truncated to 3, which gives 0.03. A value that truncates to 0 fails the 0.01 check
        // and opens OpenHongbaoView with type 5 instead.
        reward = (int)(MyGameInfo.Instance.GetHongbao() * 10) * 0.01f;
        if (reward >= 0.01f) {
            UiCtrls["c1"].selectedIndex = 2;
            UiObjs["groupCool"].asGroup.visible = false;
            UiObjs["groupRed"].asGroup.visible = false;
            UiObjs["btnSure2"].asButton.visible = false;
            UiObjs["btnGet"].asButton.visible = false;
            UiObjs["btnDoubule"].asButton.visible = true;
            UiObjs["groupRed"].asGroup.visible = true;
            UiObjs["txtReward"].asTextField.text = string.Format("+{0}元", reward.ToString("f2"));
            // For the first second only the double option is offered. Then btnSure2 appears.
            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ => {
                UiObjs["btnSure2"].asButton.visible = true;
            });
            UmengDisMgr.Instance.CountOnNumber("click_icon_get", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
            // The message ad and the pause both last until OnBtnGet or OnClose undoes them.
            ShowAD();
            OnPause();
        }
        else {
            Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 5;
            Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("OpenHongbaoView");
        }
        ShowFingerAsync();
    }
    /// <summary>
    /// A 30-second dummy tween that calls ShowFinger when it completes. If one is already playing,
    /// it restarts from zero, so each red-icon click pushes ShowFinger back by a full 30 seconds.
    /// </summary>
    void ShowFingerAsync() {
        if (tween2 != null && tween2.IsPlaying()) {
            tween2.Restart(true, -1);
        }
        else {
            float t = 0;
            tween2 = DOTween.To(() => { return t; }, x => t = x, 30, 30).OnComplete(() => {
                ShowFinger();
            });
        }
    }

    /// <summary>
    /// Readiness is measured from LimitClickDataTime, which is stored as a string, against
    /// limitTime in seconds. If not ready, a linear tween counts down the remainder and shows it as
    /// "00:ss". The seconds are never split into minutes, so only values under 100 fit the
    /// two-digit display. A countdown left from an earlier showing is killed first.
    /// </summary>
    void CheckLimitTime() {
        if (limitTween != null) {
            limitTween.Kill();
        }
        // Elapsed time since the last claim. Both DateTime.Now.ToString in OnLimitReward and
        // Convert.ToDateTime here use the current culture.
        var nowTime = DateTime.Now - Convert.ToDateTime(Util.Singleton<MyGameInfo>.Instance.LimitClickDataTime);

        if (nowTime.TotalSeconds >= Util.Singleton<MyGameInfo>.Instance.limitTime) {
            UiObjs["canGet"].asLoader.visible = true;
            UiObjs["txtCountTime"].asTextField.visible = false;
            isCanGetLimit = true;
            UiTions["t6"].Play();
            UmengDisMgr.Instance.CountOnNumber("djs_hb_achieve");
        }
        else {
            // For example, limitTime 60 and 45.5 seconds elapsed give time = 14.5. The linear
            // tween then runs 14.5 seconds down to 0, and the label starts at 00:14.
            var time = Util.Singleton<MyGameInfo>.Instance.limitTime - (float)nowTime.TotalSeconds;
            isCanGetLimit = false;
            UiTions["t6"].Stop();
            UiObjs["canGet"].asLoader.visible = false;
            UiObjs["txtCountTime"].asTextField.visible = true;
            limitTween = DOTween.To(() => { return time; }, x => time = x, 0, time).SetEase(Ease.Linear).OnUpdate(() => {
                UiObjs["txtCountTime"].asTextField.text = string.Format("00:{0}", ((int)time).ToString("d2"));
            }).OnComplete(() => {
                    UiObjs["canGet"].asLoader.visible = true;
                    UiObjs["txtCountTime"].asTextField.visible = false;
                    isCanGetLimit = true;
                    UiTions["t6"].Play();
                UmengDisMgr.Instance.CountOnNumber("djs_hb_achieve");
            });
        }
    }

    /// <summary>
    /// Works only once the countdown has finished. After the rewarded ad, it sets red-packet type
    /// 7, opens ObtainView, stores now as the claim time and calls CheckLimitTime to start the next
    /// countdown.
    /// </summary>
    public void OnLimitReward() {
        if (isCanGetLimit) {
            UmengDisMgr.Instance.CountOnNumber("djs_hb_icon");
            Util.Singleton<AdControl>.Instance.ShowRwAd("djs_hb_video", () => {
                Util.Singleton<MyGameInfo>.Instance.currHongbao = Util.Singleton<MyGameInfo>.Instance.GetHongbao();
                Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 7;
                Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("ObtainView");
                Util.Singleton<MyGameInfo>.Instance.LimitClickDataTime = DateTime.Now.ToString();
                CheckLimitTime();
                UmengDisMgr.Instance.CountOnNumber("djs_hb_get");
            });
        }
        else {
            // Shown when the countdown has not yet finished.
            FGUIUtil.ShowTip("还需稍等片刻才能领取红包哦。");
        }
    }

    void ShowAD() {
        Util.Singleton<AdControl>.Instance.ShowMessageAd("msg");
    }

    void HideAD() {
        Util.Singleton<AdControl>.Instance.HideMessageAd();
    }

    /// <summary>
    /// CanTouch is static on TileButton, so this blocks every tile at once.
    /// </summary>
    void OnPause() {
        TileButton.CanTouch = false;
        if (tween != null) {
            tween.Pause();
        }
    }

    void OnBtnPause() {
        OnPause();
        UmengDisMgr.Instance.CountOnPeoples("pause_click", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
    }
    void ShowFinger() {
    }

    /// <summary>
    /// Recomputes the sign-in marker with the same rule that OnShown uses.
    /// </summary>
    void Instance_UpdataHint() {
        UiObjs["imgHint1"].asImage.visible = !Util.Singleton<MyGameInfo>.Instance.IsOneDay(Util.Singleton<MyGameInfo>.Instance.today, Convert.ToDateTime(Util.Singleton<MyGameInfo>.Instance.SignData));
    }

    void Instance_UpdataGolds() {
    }

    /// <summary>
    /// Animates the redLittle effect from the screen centre to the gold label. The label text and
    /// gold effect update after 1.5 seconds, so the new total appears when the animation arrives.
    /// </summary>
    public void ShowRedAnim() {
        var pos = UiObjs["txtGold"].asTextField.position;
        GoldAnim.DoAnim(contentPane, new Vector2(GRoot.inst.width / 2, GRoot.inst.height / 2), pos, "redLittle");
        Observable.Timer(TimeSpan.FromSeconds(1.5)).Subscribe(_ => {
            UiObjs["txtGold"].asTextField.text = Util.Singleton<MyGameInfo>.Instance.Golds.ToString("f2") + "元";
            if (wrapperGold != null) {
                wrapperGold.visible = false;
                wrapperGold.visible = true;
            }
        });
    }

    /// <summary>
    /// Tutorial step run on a tile click. On level 1 it frames btnBackOne with the overlay,
    /// converting the button's rect into hintLayer coordinates. On level 0 it walks the finger
    /// through guideTiles.
    /// </summary>
    void Instance_OnClickTile() {
        if (Util.Singleton<MyGameInfo>.Instance.playerLevel == 1 && isGuide) {
            GRoot.inst.AddChild(hintLayer);
            hintLayer.GetChild("text").asTextField.text = "点击了错误的方块？试一试撤销工具吧！它可以取消一次点击。";
            var rect = UiObjs["btnBackOne"].TransformRect(new Rect(0, 0, UiObjs["btnBackOne"].width, UiObjs["btnBackOne"].height), hintLayer);
            ShowGuide(rect);
        }

        // clickN 0, 1 and 2 each place the finger 20 units above the matching guide tile. After
        // 0.2 seconds, clicks are limited to tile 0 and clickN advances. At clickN 3 the finger is
        // removed and all tiles become clickable.
        if (Util.Singleton<MyGameInfo>.Instance.playerLevel == 0 && isGuide) {
            if (clickN > 2) {
                finger.RemoveFromParent();
                MyGameManager.Instance.levelControll.SetAllTilesClick(true);
                return;
            }
            finger.position = FGUIUtil.WorldToUIPos(guideTiles[clickN].transform.position) + new Vector2(0, -20);
            var t = 0;
            DOTween.To(() => { return t; }, x => t = x, 1, 0.2f).OnComplete(() => {
                MyGameManager.Instance.levelControll.SetAllTilesClick(false);
                MyGameManager.Instance.levelControll.SetClickTile(0);
                clickN++;
            });
        }
    }

    /// <summary>
    /// Resizes n1 to the rect, truncated to whole units, and slides it there over 0.5 seconds. The
    /// finger is added to the root only after the slide, offset 60 by 60 from the rect's corner.
    /// Touch stays on for level 0 and is blocked on other levels until HideGuide.
    /// </summary>
    void ShowGuide(Rect rect) {
        GObject n1 = hintLayer.GetChild("n1");
        n1.size = new Vector2((int)rect.size.x, (int)rect.size.y);
        n1.TweenMove(new Vector2((int)rect.position.x, (int)rect.position.y), 0.5f).OnComplete(() => {
            GRoot.inst.AddChild(finger);
        });
        finger.position = rect.position + new Vector2(60, 60);
        if (Util.Singleton<MyGameInfo>.Instance.playerLevel == 0) {
            return;
        }
        TileButton.CanTouch = false;
    }

    void HideGuide() {
        isGuide = false;
        hintLayer.RemoveFromParent();
        finger.RemoveFromParent();
        TileButton.CanTouch = true;
    }
    /// <summary>
    /// Plays t0 at 80 percent or more. Nothing here stops it, and OnPig stops it.
    /// </summary>
    void Instance_UpdataPig() {
        UiObjs["btnPig"].asButton.GetChild("text").asTextField.text = Util.Singleton<MyGameInfo>.Instance.PigProgress + "%";
        if (Util.Singleton<MyGameInfo>.Instance.PigProgress >= 80) {
            UiTions["t0"].Play();
        }
    }
    /// <summary>
    /// Removes all windows first, so FailView opens alone, and then hides this view.
    /// </summary>
    void Instance_OnFail() {
        Util.Singleton<FUIFramework.UiManager>.Instance.DeleteAllWindows();
        Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("FailView");
        DoHideAnimation();
    }

    /// <summary>
    /// Marks the win, opens OpenHongbaoView as red-packet type 1, and reports the one-based level
    /// number with an empty result callback.
    /// </summary>
    void Instance_OnWin() {
        Util.Singleton<MyGameInfo>.Instance.isWining = true;
        Util.Singleton<FUIFramework.UiManager>.Instance.DeleteAllWindows();
        Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 1;
        Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("OpenHongbaoView");

        WeChatContral.Instance.PushCoins(0, Util.Singleton<MyGameInfo>.Instance.playerLevel + 1, 0, null, 0, b => { });
    }

    /// <summary>
    /// Called from OnShown and OnRestart. It refills the time bar to levelTime, resets the
    /// countdown origin and bonus and restores 3 stars.
    /// </summary>
    void SetData() {
        currTime = MyGameInfo.Instance.levelTime;
        lastTime = MyGameInfo.Instance.levelTime;
        addTime = MyGameInfo.Instance.addTime;
        currStars = 3;
        UiObjs["proTime"].asProgress.max = currTime;
        UiObjs["proTime"].asProgress.value = currTime;
        SetStars(currStars);
        SetKeys(MyGameInfo.Instance.keys);
        MyGameInfo.Instance.UpdateNewWD();
    }

    /// <summary>
    /// Called on each start click. For example, with levelTime 60 and addTime 5, a click at 40
    /// seconds left gives 45, and a click at 58 gives 63, which is capped to 60. The new tween runs
    /// t from 0 to currTime over currTime seconds with linear easing, so t grows one unit per
    /// second and OnUpdate shows lastTime - t.
    /// </summary>
    void Instance_ClickStart() {
        if (tween != null) {
            tween.Kill();
            currTime += addTime;
            if (currTime > MyGameInfo.Instance.levelTime) {
                currTime = MyGameInfo.Instance.levelTime;
            }
            lastTime = currTime;
        }
        if (wrapper4 != null) {
            wrapper4.visible = true;
        }
        float t = 0;
        tween = DOTween.To(() => { return t; }, x => t = x, currTime, currTime).SetEase(Ease.Linear).OnUpdate(() => {
            currTime = lastTime - t;
            UiObjs["proTime"].asProgress.value = currTime;
            // With levelTime 60, the thresholds are 36, 18 and 3 seconds. Each check needs the
            // previous star count, and all three sit in one update, so a big jump can drop several
            // stars at once.
            if (currStars == 3 && currTime < MyGameInfo.Instance.levelTime * 0.6f) {
                currStars = 2;
                SetStars(2);
            }
            if (currStars == 2 && currTime < MyGameInfo.Instance.levelTime * 0.3f) {
                currStars = 1;
                SetStars(1);
            }
            if (currStars == 1 && currTime < MyGameInfo.Instance.levelTime * 0.05f) {
                currStars = 0;
                SetStars(0);
            }
        }).OnComplete(() => {
            MyGameManager.Instance.OnFailing();
        });
        // Restores stars that the bonus time has earned back. For example, at 17 seconds with 1
        // star, +5 gives 22, which is above 18, so the count returns to 2.
        UpdateStars();

        // Each start click restarts the inv-second combo window. For clicks at 0, 3 and 7 seconds,
        // hits becomes 1, 2 and 3, and the combo shows from the second click. A gap over 5 seconds
        // resets the count.
        if (tween3 != null) {
            tween3.Kill();
        }
        hits++;
        float t3 = 0;
        tween3 = DOTween.To(() => { return t3; }, x => t3 = x, inv, inv).OnComplete(()=> {
            hits = 0;
            HideHit();
        });
        if (hits > 1) {
            ShowHit();
        }
        // From level 5 (zero-based), random.Next(100) returns 0 to 99, so 51 of 100 values pass.
        // The first hidden bubble of the three is launched, and none is launched if all are
        // visible.
        if (Util.Singleton<MyGameInfo>.Instance.playerLevel >= 5 && random.Next(100) <= 50) {
            for (var i = 1; i < 4; i++) {
                if (!UiObjs["paopao" + i].asCom.visible) {
                    var paopao = UiObjs["paopao" + i].asCom;
                    var x = paopao.size.x / 2;
                    var y = paopao.size.y / 2;
                    var toP = paopao.position;
                    // The bubble starts centred on the screen position of openPos and then moves
                    // and scales back to its laid-out position over 2 seconds.
                    paopao.position = FGUIUtil.WorldToUIPos(MyGameManager.Instance.openPos) + new Vector2(-x, -y);
                    paopao.TweenMove(toP,2).OnComplete(() => {
                        // The closure captures loop variable i. The loop breaks right after, so i
                        // still holds this bubble's number when the move completes, and bubble i
                        // plays transition t(i-1).
                        UiTions["t" + (i - 1)].Play();
                    });
                    paopao.scale = new Vector2(0.2f, 0.2f);
                    paopao.TweenScale(Vector2.one,2);
                    paopao.visible = true;
                    UmengDisMgr.Instance.CountOnNumber("qp_hb_achieve");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removes itself after its first call and is re-added in OnShown, so it runs once per showing.
    /// From currLevel 30, it hides the withdraw entry and its effect.
    /// </summary>
    void Instance_ClickStart2() {
        if (Util.Singleton<MyGameInfo>.Instance.currLevel >= 30) {
            UiObjs["btnWithdraw"].asButton.visible = false;
            UiObjs["WDHint"].asImage.visible = false;
            wrapper3.visible = false;
        }
        MyGameManager.Instance.ClickStart2 -= Instance_ClickStart2;
    }

    void ShowHit() {
        UiObjs["groupHit"].asGroup.visible = true;
        UiObjs["txtHit"].asTextField.text = hits.ToString();
        UiTions["t4"].Play();
        UiTions["t5"].Play();
    }
    void HideHit() {
        UiObjs["groupHit"].asGroup.visible = false;
    }

    /// <summary>
    /// Only raises the star count. The else-if chain picks the highest band that currTime exceeds.
    /// With levelTime 60, above 36 gives 3, above 18 gives 2, and above 3 gives 1.
    /// </summary>
    void UpdateStars() {
        if (currTime > MyGameInfo.Instance.levelTime * 0.6f && currStars < 3) {
            currStars = 3;
            SetStars(3);
        }
        else if (currTime > MyGameInfo.Instance.levelTime * 0.3f && currStars < 2) {
            currStars = 2;
            SetStars(2);
        }
        else if (currTime > MyGameInfo.Instance.levelTime * 0.05f && currStars < 1) {
            currStars = 1;
            SetStars(1);
        }
    }

    /// <summary>
    /// Also writes the count to MyGameManager.currStars. Stars 1 to n are shown and the rest
    /// hidden, so 0 hides all three.
    /// </summary>
    void SetStars(int n) {
        MyGameManager.Instance.currStars = n;
        for (var i = 1; i < 4; i++) {
            if (i <= n) {
                UiObjs["star"+i].asLoader.visible = true;
            }
            else {
                UiObjs["star" + i].asLoader.visible = false;
            }
        }
    }

    void SetKeys(int n) {
    }

    /// <summary>
    /// Killing the countdown and nulling it means the next showing's first start click builds a
    /// fresh timer without the bonus.
    /// </summary>
    protected override void OnHide() {
        base.OnHide();
        MyGameManager.Instance.ClickStart -= Instance_ClickStart;
        MyGameManager.Instance.ClickStart2 -= Instance_ClickStart2;
        MyGameInfo.Instance.UpdataPig -= Instance_UpdataPig;
        MyGameManager.Instance.OnClickTile -= Instance_OnClickTile;
        MyGameInfo.Instance.UpdataGolds -= Instance_UpdataGolds;
        MyGameInfo.Instance.UpdataHint -= Instance_UpdataHint;
        MyGameManager.Instance.OnWin -= Instance_OnWin;
        MyGameManager.Instance.OnFail -= Instance_OnFail;
        if (tween != null) {
            tween.Kill();
            tween = null;
        }
    }
}
