/*
 * Lists withdrawal tiers from NewWithdrawData and lets the player claim a tier's rmb into
 * HaveGold, then withdraw it through WeChatContral. OnShown fetches the tiers into configs and
 * sets list.numItems, and FairyGUI then calls OnItemRenderer for each row. OnGet either credits
 * the tier at once or, when AllVideo is below the tier's video count, stores openIndex and
 * switches controller c1 to 0. OnVideo later credits that same tier, so it reads the openIndex
 * that OnGet set. Both credit paths share the same steps, and OnWD takes 0.3 from HaveGold for
 * each successful withdrawal.
 */
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using EasyExcelGenerated;

public class NewWithdarwView : FUIFramework.UiBase {
	public override string WinName { get { return "NewWithdarwView"; } }
	public override string PanelName { get { return "MainPanel"; } }
    /// <summary>
    /// Lists "t0", the transition name that ShowWDHint plays and HideWD stops through UiTions.
    /// </summary>
    public override string[] TionNameArray
    {
        get
        {
            return new string[]{ "t0" };
        }
    }

    GList list;
    /// <summary>
    /// Snapshot of tiers taken from GetWDList; a row's position in list is used as its index into
    /// this list.
    /// </summary>
    List<NewWithdrawConfig> configs;
    /// <summary>
    /// Index of the tier waiting for videos, written in OnGet's else branch and read by OnVideo's
    /// callback.
    /// </summary>
    int openIndex;

    protected override void OnInit() {
        base.OnInit();

        UiObjs["btnClose"].asButton.onClick.Add(OnClose);
        UiObjs["btnWD"].asButton.onClick.Add(OnWD);
        UiObjs["btnVideo"].asButton.onClick.Add(OnVideo);

        list = UiObjs["list"].asList;
        // The renderer must be set before UpdateList assigns numItems, because that assignment is
        // what fills the rows.
        list.itemRenderer = OnItemRenderer;
    }

    protected override void OnShown() {
        base.OnShown();

        // The withdrawal hint starts hidden on every show and reappears only through ShowWDHint.
        UiObjs["groupWD"].asGroup.visible = false;

        UpdateList();

        // "f2" keeps two decimals, so a HaveGold of 1.5 shows as 1.50.
        UiObjs["txtHave"].asTextField.text = string.Format("可提现[color=#FF0000]{0}[/color]元", NewWithdrawData.instance.HaveGold.ToString("f2"));

        // Index 1 is the list state; OnGet sets 0 for the video-progress state, and OnVideo
        // returns to 1 after a claim.
        UiCtrls["c1"].selectedIndex = 1;

        ShowAD();

        UmengDisMgr.Instance.CountOnPeoples("xrcg_showp", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
        UmengDisMgr.Instance.CountOnNumber("xrcg_showu", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
        UmengDisMgr.Instance.CountOnPeoples("xrcg_tx_arrive", NewWithdrawData.instance.HaveGold.ToString());
    }

    void UpdateList() {
        configs = NewWithdrawData.instance.GetWDList();

        list.numItems = configs.Count;
    }

    void OnItemRenderer(int index, GObject item) {
        NewWithdrawConfig c = configs[index];
        item.asCom.GetChild("txtLevel").asTextField.text = string.Format("通关{0}关", c.condition);
        item.asCom.GetChild("txtCash").asTextField.text = string.Format("{0}元", c.rmb);

        // Only amounts strictly above 0.5 get redBig, so a 0.5 tier uses redLittle.
        if (c.rmb > 0.5f) {
            item.asCom.GetChild("n2").asLoader.url = UIPackage.GetItemURL("MainPanel", "redBig");
        } else {
            item.asCom.GetChild("n2").asLoader.url = UIPackage.GetItemURL("MainPanel", "redLittle");
        }

		// The comparison is strict: with condition 10, the button becomes active only once
		// currLevel reaches 11.
		if (Util.Singleton<MyGameInfo>.Instance.currLevel > c.condition) {
            ShowGet(true, item);
            item.asCom.GetChild("btnGet").asButton.onClick.Add(OnGet);
            UmengDisMgr.Instance.CountOnPeoples("xrcg_arrive", string.Format("通{0}关,{1}元", c.condition, c.rmb));
        } else {
            ShowGet(false, item);
        }
    }

    void ShowAD() {
		Util.Singleton<AdControl>.Instance.ShowMessageAd("msg_small");
    }

    void HideAD() {
		Util.Singleton<AdControl>.Instance.HideMessageAd();
    }

    /// <summary>
    /// The clicked button's parent is the row, and its child index in list selects the matching
    /// entry in configs.
    /// </summary>
    void OnGet(EventContext context) {
        GComponent sender = context.sender as GComponent;
        int index = list.GetChildIndex(sender.parent);
		if (Util.Singleton<MyGameInfo>.Instance.AllVideo >= configs[index].video) {
            // The hint appears only when HaveGold is still 0 before this credit, which is the
            // player's first claim.
            if (NewWithdrawData.instance.HaveGold == 0) {
                ShowWDHint();
            }
            NewWithdrawData.instance.HaveGold += configs[index].rmb;
            NewWithdrawData.instance.SetIdGet(configs[index].id);
            UiObjs["txtHave"].asTextField.text = string.Format("可提现[color=#FF0000]{0}[/color]元", NewWithdrawData.instance.HaveGold.ToString("f2"));

            sender.parent.GetChild("btnGet").asButton.visible = false;
            sender.parent.GetChild("btnHaveGet").asButton.visible = true;
            FGUIUtil.ShowTip("领取成功！");
			Util.Singleton<AdControl>.Instance.SendEvent("level_withdraw", configs[index].condition.ToString());
			// Reports HaveGold plus 0.3 for each past withdrawal; for example, HaveGold 0.5 with
			// HaveWDTimes 2 sends 1.1.
			Util.Singleton<AdControl>.Instance.SendEvent("max_withdraw", (NewWithdrawData.instance.HaveGold + Util.Singleton<MyGameInfo>.Instance.HaveWDTimes * 0.3f).ToString());

            // The amount is scaled by 10000 and cast to int, so a 0.5 tier pushes 5000.
            WeChatContral.Instance.PushCoins((int)(configs[index].rmb * 10000), 0, 0, null, 0, (b) => { });
        } else {
            // Not enough videos yet, so the tier is remembered and the progress view shows
            // AllVideo against the tier's video count.
            openIndex = index;

            UiCtrls["c1"].selectedIndex = 0;

            UiObjs["txtNeed"].asTextField.text = string.Format("累计观看视频{0}个", configs[index].video);
			UiObjs["txtCurr"].asTextField.text = string.Format("当前进度{0}/{1}个", Util.Singleton<MyGameInfo>.Instance.AllVideo, configs[index].video);

            UmengDisMgr.Instance.CountOnPeoples("xrcg_no_arrive", string.Format("通{0}关,{1}元", configs[index].condition, configs[index].rmb));
        }
    }

    /// <summary>
    /// Every render resets btnHaveGet to hidden and btnGet to shown; b only decides whether btnGet
    /// is grayed and touchable.
    /// </summary>
    void ShowGet(bool b, GObject item) {
        item.asCom.GetChild("btnHaveGet").asButton.visible = false;
        item.asCom.GetChild("btnGet").asButton.visible = true;
        if (b) {
            item.asCom.GetChild("btnGet").asButton.grayed = false;
            item.asCom.GetChild("btnGet").asButton.touchable = true;
        } else {
            item.asCom.GetChild("btnGet").asButton.grayed = true;
            item.asCom.GetChild("btnGet").asButton.touchable = false;
        }
    }

    /// <summary>
    /// Runs OnItemRenderer again over the rows already in list, using each child's position as its
    /// config index.
    /// </summary>
    void UpdateList2() {
        GObject[] children = list.GetChildren();
        for (int i = 0; i < children.Length; i++) {
            OnItemRenderer(i, children[i]);
        }
    }

    void OnVideo(EventContext context) {
		// The callback first refreshes the progress text, then credits the tier only if AllVideo
		// now meets the tier's video count.
		Util.Singleton<SDKManager>.Instance.ShowVideo("xcrg_video", () => {
            UiObjs["txtCurr"].asTextField.text = string.Format("当前进度{0}/{1}个", Util.Singleton<MyGameInfo>.Instance.AllVideo, configs[openIndex].video);
			if (Util.Singleton<MyGameInfo>.Instance.AllVideo >= configs[openIndex].video) {
                if (NewWithdrawData.instance.HaveGold == 0) {
                    ShowWDHint();
                }
                NewWithdrawData.instance.HaveGold += configs[openIndex].rmb;
                NewWithdrawData.instance.SetIdGet(configs[openIndex].id);
                UiObjs["txtHave"].asTextField.text = string.Format("可提现[color=#FF0000]{0}[/color]元", NewWithdrawData.instance.HaveGold.ToString("f2"));

                // Uses openIndex as a row index, so this relies on rows staying in the same order
                // as configs.
                GObject item = list.GetChildAt(openIndex);
                item.asCom.GetChild("btnGet").asButton.visible = false;
                item.asCom.GetChild("btnHaveGet").asButton.visible = true;

                UiCtrls["c1"].selectedIndex = 1;
                FGUIUtil.ShowTip("领取成功！");
				Util.Singleton<AdControl>.Instance.SendEvent("level_withdraw", configs[openIndex].condition.ToString());
				Util.Singleton<AdControl>.Instance.SendEvent("max_withdraw", (NewWithdrawData.instance.HaveGold + Util.Singleton<MyGameInfo>.Instance.HaveWDTimes * 0.3f).ToString());

                WeChatContral.Instance.PushCoins((int)(configs[openIndex].rmb * 10000), 0, 0, null, 0, (b) => { });
            }

			// warm_prompt_videop is sent only while IsClick(105) is false, but warm_prompt_videou
			// is sent after every video.
			if (!Util.Singleton<MyGameInfo>.Instance.IsClick(105)) {
				Util.Singleton<AdControl>.Instance.SendEvent("warm_prompt_videop", configs[openIndex].condition.ToString());
            }
			Util.Singleton<AdControl>.Instance.SendEvent("warm_prompt_videou", configs[openIndex].condition.ToString());
        }, null);
    }

    void ShowWDHint() {
        UiObjs["groupWD"].asGroup.visible = true;
        UiTions["t0"].Play();
    }
    void HideWD() {
        UiObjs["groupWD"].asGroup.visible = false;
        UiTions["t0"].Stop();
    }

    /// <summary>
    /// The button stops taking touches at once, and each exit path below turns it back on.
    /// </summary>
    void OnWD(EventContext context) {
        UmengDisMgr.Instance.CountOnNumber("xrcg_tx_click", NewWithdrawData.instance.HaveGold.ToString());

        UiObjs["btnWD"].asButton.touchable = false;

        HideWD();

        // Amounts under 0.3 are refused; exactly 0.3 passes.
        if (NewWithdrawData.instance.HaveGold < 0.3f) {
            FGUIUtil.ShowTip("提现金额不足！");
            UiObjs["btnWD"].asButton.touchable = true;
			return;
        }

		// This allows one withdrawal per day (TodayWD 0) and three in total (HaveWDTimes 0 to 2).
		// The request id counts up, so HaveWDTimes 0 sends "New1".
		if (Util.Singleton<MyGameInfo>.Instance.TodayWD == 0 && Util.Singleton<MyGameInfo>.Instance.HaveWDTimes < 3) {
            WeChatContral.Instance.Withdraw("New" + (Util.Singleton<MyGameInfo>.Instance.HaveWDTimes + 1).ToString(), (b) => {
                if (b) {
                    UmengDisMgr.Instance.CountOnPeoples("xrcg_tx_get", string.Format("金额：{0}，关卡：{1}", NewWithdrawData.instance.HaveGold.ToString(), Util.Singleton<MyGameInfo>.Instance.currLevel));
					Util.Singleton<MyGameInfo>.Instance.TodayWD = 1;
					Util.Singleton<MyGameInfo>.Instance.HaveWDTimes += 1;
                    // The 0.3 is taken off only after the wallet reports success.
                    NewWithdrawData.instance.HaveGold -= 0.3f;
                    UiObjs["txtHave"].asTextField.text = string.Format("可提现[color=#FF0000]{0}[/color]元", NewWithdrawData.instance.HaveGold.ToString("f2"));
                    FGUIUtil.ShowTip("提现请求已提交,请留意微信信息！");
                }
                // The button comes back only with the wallet's answer, so no second request goes
                // out while this one is pending.
                UiObjs["btnWD"].asButton.touchable = true;
            });
        } else {
            FGUIUtil.ShowTip("今日已完成提现,请明日再来！");
            UiObjs["btnWD"].asButton.touchable = true;
        }
    }

    void OnClose(EventContext context) {
        DoHideAnimation();

        HideAD();

        // The interstitial shows only when HaveIntAd allows xrcg_half for the current level.
        if (MainGame.m_this.HaveIntAd("xrcg_half", Util.Singleton<MyGameInfo>.Instance.currLevel)) {
			Util.Singleton<SDKManager>.Instance.ShowInterstitialAd("xrcg_half", null);
        }
    }


    protected override void OnHide() {
        base.OnHide();

        // Touch on tiles is turned back on whenever this window hides.
        TileButton.CanTouch = true;

    }
}
