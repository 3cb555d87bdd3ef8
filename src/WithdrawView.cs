/*
 * Runs the cash-withdrawal window, where the player picks a 100, 150 or 200 tier and claims it
 * against the MyGameInfo balance. OnShown shows the balance and keeps it current through the
 * UpdataGolds event, then calls CheckItem to grey out claimed tiers and move the amount field on
 * to the next unclaimed one. OnClick checks the balance and that tiers are claimed in order, then
 * ShowTip either confirms the claim (enough login days) or offers a rewarded video. Confirming
 * runs CloseTip, which deducts the amount and re-runs CheckItem. OnHide removes the handlers that
 * OnShown added, and OnBack closes the window and hides its ad.
 */
using System;
using UnityEngine;

using FairyGUI;
using FUIFramework;
using Util;
using DG.Tweening;
using UniRx;

public class WithdrawView : UiBase
{
    /// <summary>
    /// The selected tier in yuan, compared with Golds in OnClick and deducted in CloseTip; only
    /// OnSelect100/150/200, CheckItem and OnChanged change it, and OnShown does not reset it.
    /// </summary>
    private int amount = 100;

    public override string WinName
    {
        get
        {
            return "WithdrawView";
        }
    }

    public override string PanelName
    {
        get
        {
            return "MainPanel";
        }
    }

    public override string[] TionNameArray
    {
        get
        {
            return new string[] { "t0" };
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        UiObjs["btnBack"].asButton.onClick.Add(OnBack);
        UiObjs["btnWithdraw"].asButton.onClick.Add(OnClick);
        UiObjs["btnProtocol"].asButton.onClick.Add(OnProtocol);
        UiObjs["btnUser"].asButton.onClick.Add(OnUser);
        UiObjs["btn100"].asButton.onClick.Add(OnSelect100);
        UiObjs["btn150"].asButton.onClick.Add(OnSelect150);
        UiObjs["btn200"].asButton.onClick.Add(OnSelect200);
        UiObjs["btnSure"].asButton.onClick.Add(CloseTip);
        UiObjs["btnVideo"].asButton.onClick.Add(ShowVideo);
        // Whenever the avatar sprite arrives as non-null, the head loader and user name label are
        // filled; null values are ignored, so the labels keep their old contents.
        WeChatContral.Instance.UserUrl_sprite.Subscribe(v => {
            if (v!=null)
            {
                UiObjs["head"].asCom.GetChild("loderHead").asLoader.texture = new NTexture(v);
                UiObjs["txtUserName"].asTextField.text = WeChatContral.Instance.UserName.Value;
                Debug.Log(WeChatContral.Instance.UserName.Value);
            }
        });
    }
    protected override void OnShown()
    {
        base.OnShown();
        // Golds is shown with two decimals plus the yuan suffix, e.g. 120.5 becomes "120.50元";
        // Instance_UpdataGolds uses the same format.
        UiObjs["txtAllGolds"].asTextField.text = MyGameInfo.Instance.Golds.ToString("F2") + "元";
        this.UiObjs["group1"].asGroup.visible = true;
        // Page 4 is the default when no tier is claimed; CheckItem below overrides it with 5, 6 or
        // 0 as tiers turn out to be claimed.
        UiCtrls["c1"].selectedIndex = 4;
        // Both handlers are removed in OnHide, so each show/hide cycle adds and removes exactly
        // one subscription of each.
        MyGameInfo.Instance.UpdataGolds += Instance_UpdataGolds;
        MyGameManager.Instance.OnAwaken += Instance_OnAwaken;

        this.UiObjs["group1"].asGroup.visible = false;
        CheckItem();
        // A sprite that is already loaded is used at once; otherwise, if only the URL is known,
        // GetHead is asked to fetch it, and any later non-null sprite is applied by the
        // subscription made in OnInit.
        if (WeChatContral.Instance.UserUrl_sprite.Value != null)
        {
            UiObjs["head"].asCom.GetChild("loderHead").asLoader.texture = new NTexture(WeChatContral.Instance.UserUrl_sprite.Value);
            UiObjs["txtUserName"].asTextField.text = WeChatContral.Instance.UserName.Value;
            Debug.Log(WeChatContral.Instance.UserName.Value);
        }
        else if (WeChatContral.Instance.UserUrl.Value != null)
        {
            MainGame.m_this.GetHead();
        }
        UmengDisMgr.Instance.CountOnPeoples("withdraw_showp", null);
        UmengDisMgr.Instance.CountOnNumber("withdraw_showu", null);
        ShowAD();
        // The ID arrives through a callback, so the user ID label is filled only after
        // GetAndroidID answers.
        AdControl.Instance.GetAndroidID((string inf) => {
            UiObjs["txtUserID"].asTextField.text = string.Format("用户ID：{0}", inf);
        }, null, null);
    }
    void ShowAD()
    {
        AdControl.Instance.ShowMessageAd("msg_small", 0, 0, null, null, null);
    }
    void HideAD()
    {
        AdControl.Instance.HideMessageAd();
    }
    /// <summary>
    /// Tiers are checked in ascending order, so the last claimed tier sets the final amount and c1
    /// page. With 100 and 150 claimed, amount ends at 200 and c1 at 6. With all three claimed,
    /// amount stays 200 and the withdraw button is disabled.
    /// </summary>
    void CheckItem()
    {
        // A nonzero flag means that tier was claimed; SetWD sets these flags to 1.
        if (MyGameInfo.Instance.IsWD100 != 0)
        {
            UiObjs["btn100"].asButton.touchable = false;
            UiObjs["btn100"].asButton.grayed = true;
            UiObjs["txt100"].asTextField.grayed = true;
            UiCtrls["c1"].selectedIndex = 5;
            OnSelect150();
        }
        if (MyGameInfo.Instance.IsWD150 != 0)
        {
            UiObjs["btn150"].asButton.touchable = false;
            UiObjs["btn150"].asButton.grayed = true;
            UiObjs["txt150"].asTextField.grayed = true;
            UiCtrls["c1"].selectedIndex = 6;
            OnSelect200();
        }
        if (MyGameInfo.Instance.IsWD200 != 0)
        {
            UiObjs["btn200"].asButton.touchable = false;
            UiObjs["btn200"].asButton.grayed = true;
            UiObjs["txt200"].asTextField.grayed = true;
            UiCtrls["c1"].selectedIndex = 0;
            UiObjs["btnWithdraw"].asButton.touchable = false;
            UiObjs["btnWithdraw"].asButton.grayed = true;
        }
    }
    private void Instance_OnAwaken()
    {
        // OnClick makes the withdraw button untouchable at its start; this handler, attached only
        // while the window is shown, makes it touchable again.
        UiObjs["btnWithdraw"].asButton.touchable = true;
    }

    //协议
    private void OnProtocol(EventContext context)
    {
        AdControl.Instance.ShowProtocol();
        UMManager.SendEvent("protocol", false);
        HintVideo();
    }
    //隐私政策
    private void OnUser(EventContext context)
    {
        AdControl.Instance.ShowUser();
        UMManager.SendEvent("user", false);
        HintVideo();
    }
    void HintVideo()
    {
        // The flag stays true for two seconds after the protocol or privacy page is opened, then
        // the timer clears it.
        MyGameInfo.isVedioing = true;
        Observable.Timer(TimeSpan.FromSeconds(2.0)).Subscribe(_ => { MyGameInfo.isVedioing = false; });
    }
    void MoveUI()
    {
        UiObjs["btn0.3"].asButton.visible = false;
        UiObjs["n4"].asImage.visible = false;
        UiObjs["n29"].asImage.visible = false;
        UiObjs["n7"].asTextField.visible = false;
        UiObjs["txt0.3"].asTextField.visible = false;
        UiObjs["btn100"].asButton.position = new Vector3( UiObjs["btn100"].asButton.position.x,GRoot.inst.height/2-100, UiObjs["btn100"].asButton.position.z);
        UiObjs["btn150"].asButton.position = new Vector3(UiObjs["btn150"].asButton.position.x, GRoot.inst.height / 2 - 100, UiObjs["btn150"].asButton.position.z);
        UiObjs["btn200"].asButton.position = new Vector3(UiObjs["btn200"].asButton.position.x, GRoot.inst.height / 2 - 100, UiObjs["btn200"].asButton.position.z);
        UiObjs["n8"].asImage.position = new Vector3(UiObjs["n8"].asImage.position.x, GRoot.inst.height / 2 - 200, UiObjs["n8"].asImage.position.z);
        UiObjs["n9"].asTextField.position = new Vector3(UiObjs["n9"].asTextField.position.x, GRoot.inst.height / 2 - 200, UiObjs["n9"].asTextField.position.z);
    }
    /// <summary>
    /// 选择i
    /// </summary>
    /// <param name="context"></param>
    private void OnChanged(EventContext context)
    {
        if (this.UiCtrls["c1"].selectedIndex == 3)
        {
            amount = 3000;
        }
        else
        {
            amount = 0;
        }
    }
    private void OnSelect100()
    {
        amount = 100;
    }
    private void OnSelect150()
    {
        amount = 150;
    }
    private void OnSelect200()
    {
        amount = 200;
    }
    /// <summary>
    /// 条件1
    /// </summary>
    /// <param name="context"></param>
    private void OnButton2(EventContext context)
    {
        if (MyGameInfo.Instance.TodayLevels < MyGameInfo.Instance.dayLevel||MyGameInfo.Instance.LoginNum < MyGameInfo.Instance.dayLogin)
        {
            this.UiObjs["proNow1"].asProgress.max = MyGameInfo.Instance.dayLevel;
            this.UiObjs["proNow2"].asProgress.max = MyGameInfo.Instance.dayLogin;
            ShowCondition(0f);
            this.UiObjs["txtCondition1"].asTextField.text = "1.每天通关" + MyGameInfo.Instance.dayLevel + "关！";
            this.UiObjs["txtConditionNow1"].asTextField.text = "当前通关" + MyGameInfo.Instance.TodayLevels + "/" + MyGameInfo.Instance.dayLevel;
            this.UiObjs["txtCondition2"].asTextField.text = "2.连续闯关" + MyGameInfo.Instance.dayLogin + "天！";
            this.UiObjs["txtConditionNow2"].asTextField.text = "已登录" + MyGameInfo.Instance.LoginNum + "/" + MyGameInfo.Instance.dayLogin;

            this.UiObjs["proNow1"].asProgress.value = MyGameInfo.Instance.TodayLevels;
            this.UiObjs["proNow2"].asProgress.value = MyGameInfo.Instance.LoginNum;
        }
        else
        {
            if (MyGameInfo.Instance.playerLevel < MyGameInfo.Instance.allLevel||MyGameInfo.Instance.SignNum<MyGameInfo.Instance.allSigin)
            {
                this.UiObjs["proNow1"].asProgress.max = MyGameInfo.Instance.allLevel;
                this.UiObjs["proNow2"].asProgress.max = MyGameInfo.Instance.allSigin;
                ShowCondition(0f);
                this.UiObjs["txtCondition1"].asTextField.text = "1.累计通关" + MyGameInfo.Instance.allLevel + "关！";
                this.UiObjs["txtConditionNow1"].asTextField.text = "当前通关" + MyGameInfo.Instance.playerLevel + "/" + MyGameInfo.Instance.allLevel;
                this.UiObjs["txtCondition2"].asTextField.text = "2.累计签到" + MyGameInfo.Instance.allSigin + "天！";
                this.UiObjs["txtConditionNow2"].asTextField.text = "当前签到" + MyGameInfo.Instance.SignNum + "/" + MyGameInfo.Instance.allSigin;

                this.UiObjs["proNow1"].asProgress.value = MyGameInfo.Instance.playerLevel;
                this.UiObjs["proNow2"].asProgress.value = MyGameInfo.Instance.SignNum;
            }
            else
            {
                UiObjs["btnLogin"].asButton.touchable = true;
                UiObjs["btnLogin"].asButton.grayed = false;
            }
        }
    }
    /// <summary>
    /// 条件2
    /// </summary>
    private void OnButton3()
    {

        if (MyGameInfo.Instance.taskLevel <= MyGameInfo.Instance.playerLevel)
        {
            UiObjs["btnLogin"].asButton.touchable = true;
            UiObjs["btnLogin"].asButton.grayed =false;
        }
        else
        {
            ShowCondition(0f);
            UiObjs["txtTongguo"].asTextField.text = "通过" + MyGameInfo.Instance.taskLevel + "关！";
            UiObjs["txtJindu"].asTextField.text = "当前关卡" + MyGameInfo.Instance.playerLevel + "/" + MyGameInfo.Instance.taskLevel;
            this.UiObjs["proLevel"].asProgress.value = MyGameInfo.Instance.playerLevel;
        }
    }

    private void ShowCondition(float num)
    {
        if (num == 0.3f)
        {
            UiObjs["groupHint0.3"].asGroup.visible = true;
            UiObjs["groupHint15"].asGroup.visible = false;
        }
        else if (num == 20)
        {
            UiObjs["groupHint0.3"].asGroup.visible = false;
            UiObjs["groupHint15"].asGroup.visible = true;
        }
        else
        {
            UiObjs["groupHint0.3"].asGroup.visible = false;
            UiObjs["groupHint15"].asGroup.visible = false;
        }
    }
    void OnLogin(EventContext context)
    {
        WeChatContral.Instance.Login(delegate (bool b) 
        {
            UiObjs["btnWithdraw"].asButton.visible = true;
            UiObjs["btnLogin"].asButton.visible = false;
        });
    }
    void GetHistory()
    {
        //获取提现记录andriod
        WeChat_AndroidHelps.Callback historyCallback = delegate (string historyMessage)
        {
            if (historyMessage == null || historyMessage.Length < 1)
                return;

            string[] arr = historyMessage.Replace("{", "").Replace("}", "").Split(',');
            int index = 0;
            foreach (string item in arr)
            {
                index++;
                string[] arrs = item.Split(':');
                string value = arrs[1];
                MyGameInfo.Instance.SetWithdrawHistory(index.ToString(), int.Parse(value));
            }
            UpdateList();
        };

        //获取提现记录失败
        WeChat_AndroidHelps.Callback historyFailCallback = delegate (string historyMessage)
        {
            Debug.Log("获取提现记录失败：" + historyMessage);
        };

        WeChatContral.Instance.WithdrawHistory(historyCallback, historyFailCallback);
    }
    void UpdateList()
    {
        if (MyGameInfo.Instance.GetWithdrawHistory("1") == 1)
        {
            UiObjs["btn0.3"].asButton.touchable = false;
            UiObjs["btn0.3"].asButton.grayed = true;
            UiObjs["txt0.3"].asTextField.grayed = true;
            UiObjs["n29"].asImage.grayed = true;
            UiCtrls["c1"].selectedIndex = 0;
            UiObjs["n34"].asGroup.visible = true;
        }
        else
        {
            UiObjs["btn0.3"].asButton.touchable = true;
            UiObjs["btn0.3"].asButton.grayed = false;
            UiObjs["txt0.3"].asTextField.grayed = false;
            UiObjs["n29"].asImage.grayed = false;
            UiObjs["n34"].asGroup.visible = false;
            UiCtrls["c1"].selectedIndex = 3;
        }
    }
    /// <summary>
    /// 提现按钮
    /// </summary>
    /// <param name="context"></param>
    private void OnClick(EventContext context)
    {
        // The button is disabled first to block repeated taps; ShowTip, ShowHint's one-second
        // completion or Instance_OnAwaken re-enable it.
        UiObjs["btnWithdraw"].asButton.touchable = false;
        // For example, Golds 99.5 with amount 100 shows the low-balance hint and stops here.
        if (MyGameInfo.Instance.Golds < amount)
        {
            ShowHint("余额不足，继续通关，赚取红包！");
            return;
        }

        // The amount matches at most one of these three branches, and each branch runs only while
        // its tier is unclaimed.
        if (amount == 100 && MyGameInfo.Instance.IsWD100 == 0)
        {
            ShowTip();
            UMManager.SendEvent("over_cash100", true);
        }
        // Tiers must be claimed in order: with amount 150 and IsWD100 still 0, the player is told
        // to withdraw 100 first and no tip opens.
        if (amount == 150 && MyGameInfo.Instance.IsWD150 == 0)
        {
            UMManager.SendEvent("over_cash150", true);
            if (MyGameInfo.Instance.IsWD100==0)
            {
                ShowHint("请先提现100元！");
            }
            else
            {
                ShowTip();
            }
        }
        // The same ordering rule applies one level up: 200 needs IsWD150 set before ShowTip runs.
        if (amount == 200 && MyGameInfo.Instance.IsWD200 == 0)
        {
            if (MyGameInfo.Instance.IsWD150 == 0)
            {
                ShowHint("请先提现150元！");
            }
            else
            {
                ShowTip();
            }
        }

    }
    void ShowTip()
    {
        // Page 1 of c2 shows the tip popup; CloseTip sets it back to 0.
        UiCtrls["c2"].selectedIndex = 1;
        UiObjs["btnWithdraw"].asButton.touchable = true;
        // Only LoginNum against loginDaysWD decides success; with LoginNum 3 and loginDaysWD 7 the
        // else branch shows "3/7" and offers the video button instead.
        if (MyGameInfo.Instance.LoginNum >= MyGameInfo.Instance.loginDaysWD)
        {
            UiObjs["btnSure"].asButton.visible = true;
            UiObjs["btnVideo"].asButton.visible = false;
            UiObjs["txtStr"].asTextField.text = "恭喜您，提现成功！\n将在7个工作日内登记处理。\n如有疑问，请联系客服QQ：100000001";
            UiObjs["txtxx"].asTextField.text = "确定";
            // The tier flag is set here, but Golds is only deducted when btnSure triggers
            // CloseTip; CheckItem then sees the new flag and advances the tier.
            SetWD();
            UMManager.SendEvent("cash_qq", true);
            // The event name is built from the amount, e.g. amount 150 gives "cash150_suc".
            UMManager.SendEvent("cash"+ amount + "_suc" , true);
            return;
        }
        else
        {
            UiObjs["btnSure"].asButton.visible = false;
            UiObjs["btnVideo"].asButton.visible = true;
            UiObjs["txtStr"].asTextField.text = $"需连续签到（{MyGameInfo.Instance.LoginNum}/{MyGameInfo.Instance.loginDaysWD}）天，\n每日看（{MyGameInfo.Instance.TodayVideos}/{MyGameInfo.Instance.dayVideos}）视频。\n是否立即看视频签到？";
            UiObjs["txtxx"].asTextField.text = "视频签到";
        }
    }
    void CloseTip()
    {
        // Hiding the popup and deducting use the amount as it stands when the tip was confirmed.
        UiCtrls["c2"].selectedIndex = 0;
        // Deduct before CheckItem, because CheckItem moves amount on to the next unclaimed tier.
        // For example, claiming 100 with Golds 120.5 leaves 20.5, and only then does amount become
        // 150.
        MyGameInfo.Instance.Golds -= amount;
        CheckItem();
    }
    void ShowVideo()
    {
        // Both events carry the current amount in their names, such as "cash200_click" for the 200
        // tier.
        UMManager.SendEvent("cash" + amount + "_signin", MyGameInfo.Instance.LoginNum.ToString(), true);
        UMManager.SendEvent("cash" + amount + "_click" , true);
        // The reward callback runs after the ad; TodayVideos is only displayed in the tip text, so
        // calling ShowTip again re-checks LoginNum alone.
        AdControl.Instance.ShowRwAd("hundred_twenty_video", delegate () { 
            MyGameInfo.Instance.TodayVideos += 1;
            ShowTip();
            // The reward values are set before ObtainView is shown, in the same callback.
            MyGameInfo.Instance.currHongbao = 0.01f;
            MyGameInfo.Instance.currHongbaoType = 3;
            UiManager.Instance.ShowWind("ObtainView");
            UMManager.SendEvent("cash" + amount + "_get" , MyGameInfo.Instance.TodayVideos.ToString(), false);
        }, null, null);
    }
    void SetWD()
    {
        // Only an amount of exactly 100, 150 or 200 sets a flag; any other value leaves all three
        // untouched.
        if (amount == 100) {
            MyGameInfo.Instance.IsWD100 = 1;
        }
        if (amount == 150) {
            MyGameInfo.Instance.IsWD150 = 1;
        }
        if (amount == 200) {
            MyGameInfo.Instance.IsWD200 = 1;
        }
    }
    /// <summary>
    /// 显示Tip
    /// </summary>
    /// <param name="msg"></param>
    private void ShowHint(string msg)
    {
        FGUIUtil.ShowTip(msg);
        var i = 0;
        // The dummy int is tweened from 0 to 1 over one second as a timer; on completion group1 is
        // hidden and the withdraw button becomes touchable again.
        DOTween.To(() => i, x => i = x, 1, 1).OnComplete(
            delegate () { 
                this.UiObjs["group1"].asGroup.visible = false;
                UiObjs["btnWithdraw"].asButton.touchable = true;
            }
        );
    }

    private void OnBack(EventContext context)
    {
        // When the main or game view is already open, the window simply hides; otherwise WinView
        // is opened first if isWining is set, then this window hides.
        if (UiManager.Instance.IsOpenWindow("MainView")|| UiManager.Instance.IsOpenWindow("GameView"))
        {
            DoHideAnimation();
        }
        else
        {
            if (MyGameInfo.Instance.isWining)
            {
                UiManager.Instance.ShowWind("WinView");
            }
            DoHideAnimation();
        }
        // An interstitial is shown only when HaveIntAd allows it for the current level.
        if (MainGame.m_this.HaveIntAd("tx_half", MyGameInfo.Instance.currLevel))
        {
            SDKManager.Instance.ShowInterstitialAd("tx_half", null);
        }
        // Removes the message ad that ShowAD placed in OnShown.
        HideAD();
        
    }
    private void Instance_UpdataGolds()
    {
        // Called through the UpdataGolds event while the window is shown, including after
        // CloseTip's deduction, e.g. 20.5 shows as "20.50元".
        UiObjs["txtAllGolds"].asTextField.text = MyGameInfo.Instance.Golds.ToString("F2")+"元";
    }
    protected override void DoHideAnimation()
    {
        base.DoHideAnimation();
        // OnWinMSG is called after the base hide animation starts, on every route through
        // DoHideAnimation, including both paths in OnBack.
        MyGameManager.Instance.OnWinMSG();
    }
    protected override void OnHide()
    {
        base.OnHide();
        // These removals mirror the additions in OnShown; without them, a reopened window would
        // receive each event twice.
        MyGameInfo.Instance.UpdataGolds -= Instance_UpdataGolds;
        MyGameManager.Instance.OnAwaken -= Instance_OnAwaken;
        TileButton.CanTouch = true;
    }

}
