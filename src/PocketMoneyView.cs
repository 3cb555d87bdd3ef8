/*
 * Shows withdrawal tiers from the PocketMoneyKey config, a level progress bar out of 500, and a
 * daily rewarded-video counter. A row's progress is (GetNowSchdule − withdrawals already made) ×
 * 100, and its withdraw button is enabled from 100 upward. The button passes the key for the next
 * withdrawal to WeChatContral.Withdraw and refreshes every row afterwards. A successful withdrawal
 * is also recorded first. A finished video adds to ShareRedSchduleData, refreshes the rows, and
 * pushes progress for the first three tiers.
 */
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using FUIFramework;
using EasyExcelGenerated;

public class PocketMoneyView : UiBase
{
   
    GList list;
    /// <summary>
    /// Config rows in display order; row i of the list is always drawn from entry i.
    /// </summary>
    List<PocketMoneyKey> allShareConfigInfo;
    public override string WinName
    {
        get
        {
            return "PocketMoneyView";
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
        UiObjs["btnQuestion"].asButton.onClick.Add(OnQuestion);
        UiObjs["btnClose"].asButton.onClick.Add(OnClose);
        UiObjs["btnVideo"].asButton.onClick.Add(OnVideo);
        UiObjs["btnWD2"].asButton.onClick.Add(OnWD2);

        list = UiObjs["list"].asList;

        allShareConfigInfo = Util.Singleton<MyGameInfo>.Instance._eeDataManager.GetList<PocketMoneyKey>();
        list.itemRenderer += OnItemRenderer;
        // Row count is fixed once at init from the config list; UpdateUI later assumes the list's
        // children match that order.
        list.numItems = allShareConfigInfo.Count;
        // Matches the 500f divisor used for bar2's fillAmount in OnShown.
        UiObjs["pro"].asProgress.max = 500;
    }

    protected override void OnShown()
    {
        base.OnShown();
        ShareRedSchduleData.DayData dm = Util.Singleton<ShareRedSchduleData>.Instance.mCommonData.MDaydata;
        // Day data may be null; the texts are then left as they were.
        if (dm != null)
        {
            UiObjs["txtReward"].asTextField.text = dm.TodayRandomValue;
            UiObjs["txtHaveTimes"].asTextField.text = string.Format("今日剩余:({0}/{1})", dm.RemainVideos, dm.MaxVideos);
        }
        UiObjs["pro"].asProgress.value = Util.Singleton<MyGameInfo>.Instance.playerLevel;
        // Fills the second bar proportionally; for example, level 125 gives 125/500 = 0.25.
        UiObjs["pro"].asProgress.GetChild("bar2").asImage.fillAmount = Util.Singleton<MyGameInfo>.Instance.playerLevel/500f;
        UiObjs["pro"].asProgress.GetChild("txt").asTextField.text = string.Format("已通过{0}关", Util.Singleton<MyGameInfo>.Instance.playerLevel);
        UmengDisMgr.Instance.CountOnNumber("lhq_show") ;
        Util.Singleton<SDKManager>.Instance.HideBanner();
    }

    private void OnItemRenderer(int index, GObject item)
    {
        // Resetting to 0 makes the tween below animate up from empty on every render.
        item.asCom.GetChild("pro").asProgress.value = 0;
        int times = Util.Singleton<ShareRedSchduleData>.Instance.GetWDTimes(allShareConfigInfo[index].QuotaId);
        PocketMoneyKey info = allShareConfigInfo[index];
        // The schedule counts completed withdrawals as whole units. For example, a schedule of 2.4
        // with 2 withdrawals gives 0.4 × 100 = 40.
        float percent = (Util.Singleton<ShareRedSchduleData>.Instance.GetNowSchdule(info.QuotaId) -times)*100;
        if (percent >= 100)
        {
            item.asCom.GetChild("btnWD").asButton.touchable = true;
            item.asCom.GetChild("btnWD").asButton.grayed = false;
        }
        else
        {
            item.asCom.GetChild("btnWD").asButton.touchable = false;
            item.asCom.GetChild("btnWD").asButton.grayed = true;
        }
        item.asCom.GetChild("txtReward").asTextField.text =string.Format("{0}元",info.Value);
        item.asCom.GetChild("txtReward2").asTextField.text = string.Format("{0}元奖励进度", info.Value);
        item.asCom.GetChild("btnWD").asButton.onClick.Add(AddCallback(info));
        GProgressBar p1 = item.asCom.GetChild("pro").asProgress;
        // Animates to the percent over one second, showing the live value with three decimals in
        // "title11".
        p1.TweenValue(percent, 1).OnUpdate((GTweener v) => { p1.GetChild("title11").asTextField.text = string.Format("{0}%", v.value.d.ToString("f3")); });
    }

    /// <summary>
    /// Captures the tier, and reads the withdrawal count at click time rather than render time. The
    /// key is therefore the next unused entry of GetMoneyKey.
    /// </summary>
    private EventCallback1 AddCallback(PocketMoneyKey info)
    {
        return (EventContext c) =>
        {
            int times = Util.Singleton<ShareRedSchduleData>.Instance.GetWDTimes(info.QuotaId);
            string key = info.GetMoneyKey[times];
            WeChatContral.Instance.Withdraw(key,b=> {
                Debug.Log("key:" + key);
                Debug.Log(b);
                if (b)
                {
                    Util.Singleton<ShareRedSchduleData>.Instance.UpdateWithdrawInfo(info.QuotaId,true);
                    UmengDisMgr.Instance.CountOnPeoples("lhq_tx_get",info.Value.ToString());
                }
                // Runs on both success and failure, so the rows always reflect the latest
                // schedule.
                UpdateUI();
            });
        };
    }

    private void OnWD2(EventContext context)
    {
        // Only shows a tip; which one depends on whether the level reached 500.
        if (Util.Singleton<MyGameInfo>.Instance.playerLevel >= 500)
        {
            FGUIUtil.ShowTip("今日提现名额已满，请明天再来。");
        }
        else
        {
            FGUIUtil.ShowTip("通过关卡数不足，请继续闯关。");
        }
    }

    private void OnVideo(EventContext context)
    {
        if (Util.Singleton<ShareRedSchduleData>.Instance.mCommonData.MDaydata.RemainVideos <= 0)
        {
            FGUIUtil.ShowTip("今日视频次数已经用完,请明日再来");
            return ;
        }

        Util.Singleton<AdControl>.Instance.ShowRwAd("lhq_video",delegate ()
        {
            ShareRedSchduleData.DayData dm = Util.Singleton<ShareRedSchduleData>.Instance.mCommonData.MDaydata;
            // Read before AddVideoNumbers, so it is the number of videos already watched today,
            // not counting this one.
            int times =dm.MaxVideos-dm.RemainVideos;
            UmengDisMgr.Instance.CountOnPeoples("divident_video_click", times.ToString()) ;
            Util.Singleton<ShareRedSchduleData>.Instance.AddVideoNumbers(1);
            // Rebuilt after AddVideoNumbers, so it shows whatever dm holds after that call.
            UiObjs["txtHaveTimes"].asTextField.text = string.Format("今日剩余:({0}/{1})", dm.RemainVideos, dm.MaxVideos);
            UpdateUI();
            UmengDisMgr.Instance.CountOnPeoples("lhq_video", times.ToString());
            UpdatePush();
        });
      
    }

    private void OnClose(EventContext context)
    {
        DoHideAnimation();
    }

    private void OnQuestion(EventContext context)
    {
    }

    void UpdateUI()
    {
        // Walks the rendered children and indexes the config with the same i.
        int numChildren = list.numChildren;
        for (int i = 0; i < numChildren; i++)
        {
            int times = Util.Singleton<ShareRedSchduleData>.Instance.GetWDTimes(allShareConfigInfo[i].QuotaId);
            PocketMoneyKey info = allShareConfigInfo[i];
            float percent = (Util.Singleton<ShareRedSchduleData>.Instance.GetNowSchdule(info.QuotaId) - times) * 100;
            if (percent >= 100)
            {
                // Clamped to 100 so the bar and label stop at full. The achieve event is counted
                // on every refresh for each complete row.
                percent = 100;
                list.GetChildAt(i).asCom.GetChild("btnWD").asButton.touchable = true;
                list.GetChildAt(i).asCom.GetChild("btnWD").asButton.grayed = false;
                UmengDisMgr.Instance.CountOnPeoples("lhq_tx_achieve", info.Value.ToString()) ;
            }
            else
            {
                list.GetChildAt(i).asCom.GetChild("btnWD").asButton.touchable = false;
                list.GetChildAt(i).asCom.GetChild("btnWD").asButton.grayed = true;
            }
            list.GetChildAt(i).asCom.GetChild("txtReward").asTextField.text = string.Format("{0}元", info.Value);
            list.GetChildAt(i).asCom.GetChild("txtReward2").asTextField.text = string.Format("{0}元奖励进度", info.Value);
            GProgressBar p1 = list.GetChildAt(i).asCom.GetChild("pro").asProgress;
            p1.TweenValue(percent, 1).OnUpdate((GTweener v) => { p1.GetChild("title11").asTextField.text = string.Format("{0}%", v.value.d.ToString("f3")); });
        }
        
    }

    void UpdatePush()
    {
        // Only the first three tiers are pushed. A tier whose keys are all used ends the loop with
        // return, so later tiers are skipped too: if tier 0 is exhausted, nothing is pushed.
        for (int i = 0; i < 3; i++)
        {
            int times = Util.Singleton<ShareRedSchduleData>.Instance.GetWDTimes(allShareConfigInfo[i].QuotaId);
            if (times >= allShareConfigInfo[i].GetMoneyKey.Length)
            {
                return;
            }
                string key = allShareConfigInfo[i].GetMoneyKey[times];
            float progress = Util.Singleton<ShareRedSchduleData>.Instance.GetNowSchdule(allShareConfigInfo[i].QuotaId)-times;
            WeChatContral.Instance.PushCoins(0,0,0,key,progress*100,b=> { });
        }
    }

    /// <summary>
    /// Re-enables TileButton touches, then may show the lhq_half interstitial.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        TileButton.CanTouch = true;
        if (MainGame.m_this.HaveIntAd("lhq_half", Util.Singleton<MyGameInfo>.Instance.playerLevel))
        {
            Util.Singleton<SDKManager>.Instance.ShowInterstitialAd("lhq_half");
        }
    }
}
