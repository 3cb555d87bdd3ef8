/*
 * Shows a multi-day task board whose four tasks per day pay amounts into a shared progress total,
 * NewWDPro, on MyGameInfo. OnInit binds the two lists to renderers, and OnShown selects the
 * current day by firing its tab click. Each tab click, handled by AddDayCB, recomputes whether
 * every task row shows Get, Go or the claimed label. Claiming through AddTaskCB adds the reward,
 * records it, shows the reward text and re-clicks the selected tab to refresh, and OnSure then
 * animates the bar to the new total. selectDay links the chosen tab to the claim handlers, and
 * taskStrs fixes the order of the four task kinds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DG.Tweening;
using FUIFramework;
using UniRx;
using UnityEngine;
using EasyExcelGenerated;
using FairyGUI;
using Newtonsoft.Json;

public class WelfareView : UiBase
{
    /// <summary>
    /// Array order is the task id used by AddTaskGo, AddTaskCB, AddDayCB and the claim records: 0
    /// level, 1 video, 2 turntable, 3 cash total.
    /// </summary>
    private string[] taskStrs = new[] {"levelTask", "videoTask", "propTask", "cashTask"};

    public override string WinName
    {
        get { return "WelfareView"; }
    }

    public override string PanelName
    {
        get { return "MainPanel"; }
    }

    private GList listDay;
    private GList listTask;
    private GProgressBar pro;

    List<Money12> newMenConfigs;
    /// <summary>
    /// Zero-based index of the last tab accepted by AddDayCB; AddTaskCB reads its day config from
    /// here.
    /// </summary>
    int selectDay;

    protected override void OnInit()
    {
        base.OnInit();
        UiObjs["btnClose"].asButton.onClick.Add(OnClose);
        UiObjs["btnGetCash"].asButton.onClick.Add(OnGetCash);
        UiObjs["btnSure"].asButton.onClick.Add(OnSure);
        listDay = UiObjs["listDay"].asList;
        listTask = UiObjs["listTask"].asList;
        pro = UiObjs["proCash"].asProgress;
        listDay.itemRenderer = OnDayListRenderer;
        listTask.itemRenderer = OnTaskRenderer;
        newMenConfigs = Util.Singleton<MyGameInfo>.Instance.newMenConfigs;
        listDay.numItems = newMenConfigs.Count;
        listTask.numItems = taskStrs.Length;
        // The bar runs from 0 to 120 while its values are NewWDPro times 10, so 12 fills it,
        // matching the threshold in OnGetCash, and 4.5 shows as 45.
        pro.max = 120;
    }


    protected override void OnShown()
    {
        base.OnShown();
        pro.value = Util.Singleton<MyGameInfo>.Instance.NewWDPro * 10;
        // currPropDay is one-based, so day 1 selects tab 0; firing the click runs AddDayCB to fill
        // the task rows.
        listDay.GetChildAt(Util.Singleton<MyGameInfo>.Instance.currPropDay - 1).asButton.FireClick();
        UmengDisMgr.Instance.CountOnNumber("tx12_show");
    }

    void OnTaskRenderer(int index, GObject item)
    {
        // Both handlers are closures over the row index, which doubles as the task id.
        item.asCom.GetChild("btnGet").asButton.onClick.Add(AddTaskCB(index));
        item.asCom.GetChild("btnGo").asButton.onClick.Add(AddTaskGo(index));
    }

    void OnSure(EventContext context)
    {
        // Coins fly from the screen centre to the bar; the bar waits 1.5 seconds for them, then
        // eases over 0.5 seconds to the total AddTaskCB already raised.
        GoldAnim.DoAnim(this, new Vector2(GRoot.inst.width / 2, GRoot.inst.height / 2), pro.position, "rmbIcon");
        Observable.Timer(TimeSpan.FromSeconds(1.5)).Subscribe(_ =>
        {
            pro.TweenValue(Util.Singleton<MyGameInfo>.Instance.NewWDPro * 10f, 0.5f);
        });
    }

    /// <summary>
    /// Every branch closes this window first; id 1 then plays a video whose callback sets
    /// currHongbao from GetHongbao with type 8 and opens ObtainView, id 2 opens TurntableView, and
    /// ids 0 and 3 only show a tip.
    /// </summary>
    EventCallback1 AddTaskGo(int id)
    {
        return c =>
        {
            if (id == 0)
            {
                DoHideAnimation();
                FGUIUtil.ShowTip("请完成闯关");
            }

            if (id == 1)
            {
                DoHideAnimation();
                Util.Singleton<SDKManager>.Instance.ShowVideo("level_up_hb_video", () =>
                {
                    Util.Singleton<MyGameInfo>.Instance.currHongbao = Util.Singleton<MyGameInfo>.Instance.GetHongbao();
                    Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 8;
                    Util.Singleton<UiManager>.Instance.ShowWind("ObtainView");
                });
            }

            if (id == 2)
            {
                DoHideAnimation();
                Util.Singleton<UiManager>.Instance.ShowWind("TurntableView");
            }

            if (id == 3)
            {
                DoHideAnimation();
                FGUIUtil.ShowTip("请赚取红包");
            }
        };
    }

    /// <summary>
    /// Claims a task reward for the day whose tab is selected. Each task array holds the target at
    /// [0] and the reward in yuan at [1].
    /// </summary>
    EventCallback1 AddTaskCB(int id)
    {
        return c =>
        {
            // The reward comes from the day in selectDay, not from currPropDay, so a claim on an
            // earlier unlocked day pays that day's amount.
            var config = newMenConfigs[selectDay];
            float rewardNum = 0;
            if (id == 0)
                rewardNum = config.levelTask[1];
            if (id == 1)
                rewardNum = config.videoTask[1];
            if (id == 2)
                rewardNum = config.propTask[1];
            if (id == 3)
                rewardNum = config.cashTask[1];

            Util.Singleton<MyGameInfo>.Instance.NewWDPro += rewardNum;
            // The claim is keyed by zero-based day (Id - 1) and the task string, the same pair
            // AddDayCB passes to IsNewWDGet to choose between the claimed label and the Get
            // button.
            Util.Singleton<MyGameInfo>.Instance.GetNewTask((config.Id - 1), taskStrs[id]);

            // Controller c1 moves to page 1 together with the reward text; the bar is not moved
            // here but in OnSure.
            UiCtrls["c1"].selectedIndex = 1;
            UiObjs["txtAddPro"].asTextField.text = $"恭喜获得{rewardNum}元";
            Debug.Log("currPropDay" + (Util.Singleton<MyGameInfo>.Instance.currPropDay - 1));
            Debug.Log(listDay.GetChildAt(Util.Singleton<MyGameInfo>.Instance.currPropDay - 1).asButton.GetChild("title1")
                .asTextField.text);
            // Re-clicking the selected tab reruns AddDayCB, so the row widgets and red dot reflect
            // the new claim state.
            listDay.GetChildAt(selectDay).asButton.FireClick();
            UmengDisMgr.Instance.CountOnNumber("tx12_get",
                string.Format("第{0}天：{1}", config.Id, taskStrs[id]));
        };
    }

    void OnDayListRenderer(int index, GObject item)
    {
        int day = index + 1;
        var config = newMenConfigs[index];
        // allPro is the day's total of the four rewards; rewards 0.3, 0.5, 0.2 and 1 show as 2.
        var allPro = config.levelTask[1] + config.propTask[1] + config.videoTask[1] + config.cashTask[1];

        item.asCom.GetChild("title1").asTextField.text = $"第{day}天";
        item.asCom.GetChild("title3").asTextField.text = $"第{day}天";
        item.asCom.GetChild("title2").asTextField.text = $"({allPro}元)";
        item.asCom.GetChild("title4").asTextField.text = $"({allPro}元)";
        // The red dot starts hidden; AddDayCB shows it when a task on that day is ready to claim.
        item.asCom.GetChild("red").asGraph.visible = false;
        item.asButton.onClick.Add(AddDayCB(index));
    }


    EventCallback1 AddDayCB(int index)
    {
        return c =>
        {
            // Tabs past currPropDay are locked: with currPropDay 2, tapping the third tab (index
            // 2) gives 2 < 3, shows the tip and re-fires tab 1, and selectDay is set only past
            // this check.
            if (Util.Singleton<MyGameInfo>.Instance.currPropDay < index + 1)
            {
                FGUIUtil.ShowTip($"登陆{index + 1}天并完成前一天任务解锁。");
                listDay.GetChildAt(Util.Singleton<MyGameInfo>.Instance.currPropDay - 1).asButton.FireClick();
                return;
            }

            selectDay = index;
            var config = newMenConfigs[index];
            // The dot is cleared first and set again below if any task is claimable, so it follows
            // the current state.
            listDay.GetChildAt(index).asButton.GetChild("red").asGraph.visible = false;
            for (int i = 0; i < taskStrs.Length; i++)
            {
                // All three widgets are hidden first so each row ends with exactly one of them
                // visible: the claimed label, Get or Go.
                listTask.GetChildAt(i).asCom.GetChild("btnGet").asButton.visible = false;
                listTask.GetChildAt(i).asCom.GetChild("title").asTextField.visible = false;
                listTask.GetChildAt(i).asCom.GetChild("btnGo").asButton.visible = false;
               
                float now = 0;
                float target = 0;
                float rewardNum = 0;
                
                if (i == 0)
                {
                    now = Util.Singleton<MyGameInfo>.Instance.playerLevel;
                    target = config.levelTask[0];
                    rewardNum = config.levelTask[1];
                    listTask.GetChildAt(i).asCom.GetChild("txtTask").asTextField.text = $"通关{config.levelTask[0]}关";
                }

                if (i == 1)
                {
                    now = Util.Singleton<MyGameInfo>.Instance.AllVideo;
                    target = config.videoTask[0];
                    rewardNum = config.videoTask[1];
                    listTask.GetChildAt(i).asCom.GetChild("txtTask").asTextField.text = $"观看视频{config.videoTask[0]}次";
                }

                if (i == 2)
                {
                    now = Util.Singleton<MyGameInfo>.Instance.AllLotteryTIme;
                    target = config.propTask[0];
                    rewardNum = config.propTask[1];
                    listTask.GetChildAt(i).asCom.GetChild("txtTask").asTextField.text = $"累计转盘{config.propTask[0]}次";
                }

                if (i == 3)
                {
                    now = Util.Singleton<MyGameInfo>.Instance.Golds;
                    target = config.cashTask[0];
                    rewardNum = config.cashTask[1];
                    listTask.GetChildAt(i).asCom.GetChild("txtTask").asTextField.text =
                        $"累计获得红包{config.cashTask[0]}元";
                }

                listTask.GetChildAt(i).asCom.GetChild("txtPro").asTextField.text = $"（{now}/{target}）";
                listTask.GetChildAt(i).asCom.GetChild("txtAddPro").asTextField.text = $"奖励：{rewardNum}元";
                // A task is done once its current value reaches the target, so a level count of 10
                // meets a target of 10.
                if (now >= target)
                {
                    if (Util.Singleton<MyGameInfo>.Instance.IsNewWDGet((config.Id - 1), taskStrs[i]))
                    {
                        listTask.GetChildAt(i).asCom.GetChild("title").asTextField.visible = true;
                    }
                    else
                    {
                        listTask.GetChildAt(i).asCom.GetChild("btnGet").asButton.visible = true;
                        listDay.GetChildAt(index).asButton.GetChild("red").asGraph.visible = true;
                        // This event fires each time the tab is shown with a finished, unclaimed
                        // task, not once per task.
                        UmengDisMgr.Instance.CountOnNumber("tx12_achieve",
                            string.Format("第{0}天：{1}", config.Id, taskStrs[i]));
                    }
                }
                else
                {
                    listTask.GetChildAt(i).asCom.GetChild("btnGo").asButton.visible = true;
                }
            }
        };
    }

    void OnGetCash(EventContext context)
    {
        // At 12 or more only a limit tip appears and below 12 only a threshold tip; neither path
        // pays anything out.
        if (Util.Singleton<MyGameInfo>.Instance.NewWDPro >= 12)
        {
            FGUIUtil.ShowTip("今日提现额度已满，请明日再来！");
            return;
        }

        FGUIUtil.ShowTip("满12元时可以提现。");
    }

    void OnClose(EventContext context)
    {
        DoHideAnimation();
    }

    protected override void OnHide()
    {
        base.OnHide();
        TileButton.CanTouch=true;
        // On close, TileButton input is re-enabled and UpdateNewWD runs before a possible
        // interstitial checked against the current playerLevel.
        Util.Singleton<MyGameInfo>.Instance.UpdateNewWD();
        if (MainGame.m_this.HaveIntAd("tx12_half",Util.Singleton<MyGameInfo>.Instance.playerLevel))
        {
            Util.Singleton<SDKManager>.Instance.ShowInterstitialAd("tx12_half");
        }
    }
}
