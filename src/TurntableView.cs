/*
 * Runs a prize wheel and a seven-day sign-in that both feed a shared count of shard pieces kept on
 * the MyGameInfo singleton. OnInit registers the wheel panel's children by name and wires the
 * buttons. OnShown and each shard reward call UpdateUI to redraw from that shared state. A spin
 * goes through OnLucky, which checks the daily limit and plays a rewarded ad, and then Lucky,
 * which picks the prize with SetTargetConfig before animating. JieS applies the prize only when
 * the tween completes, and the config field carries the chosen prize from SetTargetConfig to the
 * animation and to JieS.
 */
using System.Collections.Generic;
using DG.Tweening;
using FUIFramework;
using EasyExcelGenerated;
using FairyGUI;
using UnityEngine;
using Random = UnityEngine.Random;

public class TurntableView : UiBase
{
    public override string WinName
    {
        get { return "TurntableView"; }
    }

    public override string PanelName
    {
        get { return "MainPanel"; }
    }

    public override string[] TionNameArray
    {
        get { return new string[] {"t0"}; }
    }

    private GComponent pan;
    private List<TurntableConfig> panConfigs;

    protected override void OnInit()
    {
        base.OnInit();
        // Children of the first item in the list are added to UiObjs under their own names, so
        // objects inside that item can be fetched by name in the same way as top-level ones.
        var root = UiObjs["list"].asList.GetChildAt(0).asCom;
        for (int i = 0; i < root.numChildren; i++)
        {
            var child = root.GetChildAt(i);
            UiObjs[child.name] = child;
        }

        //获取组件
        UiObjs["btnLucky"].asButton.onClick.Add(OnLucky);
        UiObjs["btnClose"].asButton.onClick.Add(OnBack);
        UiObjs["btnConvert"].asButton.onClick.Add(OnConvert);
        UiObjs["btnSigin"].asButton.onClick.Add(OnSigin);
        UiObjs["btnTake"].asButton.onClick.Add(OnTake);
        pan = UiObjs["pan"].asCom;
        panConfigs = Util.Singleton<MyGameInfo>.Instance._eeDataManager.GetList<TurntableConfig>();
    }

    protected override void OnShown()
    {
        base.OnShown();
        UpdateUI();
    }

    void UpdateUI()
    {
        // Seven sign-in days map to indices 0 to 6 of debrisList, and each day below
        // PhoneSiginTime shows its marks: with PhoneSiginTime 3, marks 1 to 3 show and 4 to 7 are
        // hidden.
        for (int i = 0; i < 7; i++)
        {
            UiObjs[$"txtDebris{i + 1}"].asTextField.text =
                $"碎片*{Util.Singleton<MyGameInfo>.Instance.debrisList[i]}";
            if (Util.Singleton<MyGameInfo>.Instance.PhoneSiginTime > i)
            {
                UiObjs[$"mark{i + 1}"].asLoader.visible = true;
                UiObjs[$"get{i + 1}"].asLoader.visible = true;
            }
            else
            {
                UiObjs[$"mark{i + 1}"].asLoader.visible = false;
                UiObjs[$"get{i + 1}"].asLoader.visible = false;
            }
        }

        // The sign-in button is grayed and untouchable once today's sign-in is done, matching the
        // check in OnSigin.
        if (Util.Singleton<MyGameInfo>.Instance.IsPhoneSigin())
        {
            UiObjs["btnSigin"].asButton.touchable = false;
            UiObjs["btnSigin"].asButton.grayed = true;
        }
        else
        {
            UiObjs["btnSigin"].asButton.touchable = true;
            UiObjs["btnSigin"].asButton.grayed = false;
        }

        UiObjs["Pro"].asProgress.value = Util.Singleton<MyGameInfo>.Instance.HaveDebris;
        UiObjs["txtTimes"].asTextField.text = $"今日剩余次数：{Util.Singleton<MyGameInfo>.Instance.maxLottery - Util.Singleton<MyGameInfo>.Instance.DayLotteryTime}";
    }

    void OnLucky(EventContext context)
    {
        UmengDisMgr.Instance.CountOnNumber("lottery_icon");
        // The limit is checked before the rewarded ad, so a player at the limit sees only the tip;
        // the spin itself runs only from the ad's completion callback.
        if (Util.Singleton<MyGameInfo>.Instance.DayLotteryTime >= Util.Singleton<MyGameInfo>.Instance.maxLottery)
        {
            FGUIUtil.ShowTip("次数不足，请明日再来。");
            return;
        }
        Util.Singleton<AdControl>.Instance.ShowRwAd("lucky_zp_video",() => { Lucky();});
    }
    #region 抽奖

    private void Lucky()
    {
        // Both buttons stay untouchable for the five-second spin, so neither a second spin nor
        // closing can happen before JieS applies the prize.
        UiObjs["btnLucky"].asButton.touchable = false;
        UiObjs["btnClose"].asButton.touchable = false;
        SetTargetConfig();
        // Resetting rotation makes the target angle absolute: ID 3 gives -(1800 + 2 * 45) = -1890
        // degrees, five full turns in the negative direction plus 90, so each ID step is 45
        // degrees.
        pan.rotation = 0;
        pan.TweenRotate(-(1800 + (config.ID - 1) * 45), 5f).OnComplete(() =>
        {
            UiObjs["btnLucky"].asButton.touchable = true;
            UiObjs["btnClose"].asButton.touchable = true;
            JieS();
            // Refreshed after JieS has added one to DayLotteryTime, so the remaining count already
            // includes this spin.
            UiObjs["txtTimes"].asTextField.text =
                $"今日剩余次数：{Util.Singleton<MyGameInfo>.Instance.maxLottery - Util.Singleton<MyGameInfo>.Instance.DayLotteryTime}";
        });
        UmengDisMgr.Instance.CountOnNumber("lottery");
    }

    private void JieS()
    {
        // The spin counts against the daily limit here, after the animation, not when the ad
        // finishes.
        Util.Singleton<MyGameInfo>.Instance.DayLotteryTime += 1;
        // Type 1 sets currHongbao from GetHongbaoHalf with currHongbaoType 3, opens ObtainView and
        // sets isPan; type 3 adds config.reward shard pieces; any other type changes only the spin
        // count.
        if (config.type == 1)
        {
            Util.Singleton<MyGameInfo>.Instance.currHongbao = Util.Singleton<MyGameInfo>.Instance.GetHongbaoHalf();
            Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 3;
            Util.Singleton<UiManager>.Instance.ShowWind("ObtainView");
            Util.Singleton<MyGameInfo>.Instance.isPan = true;
        }

        if (config.type == 3)
        {
            Util.Singleton<MyGameInfo>.Instance.HaveDebris += config.reward;
            UpdateUI();
            FGUIUtil.ShowTip($"获得iphone12碎片x{config.reward}");
        }
    }

    private TurntableConfig config;

    void SetTargetConfig()
    {
        // Each config's prob becomes its weight keyed by ID, so duplicate IDs would make Add
        // throw; once HaveDebris exceeds 45, for example at 46, every type-3 prize gets weight
        // zero.
        Dictionary<int, int> weights = new Dictionary<int, int>();
        foreach (var turntableConfig in panConfigs)
        {
            weights.Add(turntableConfig.ID, turntableConfig.prob);
            if (Util.Singleton<MyGameInfo>.Instance.HaveDebris > 45 && turntableConfig.type == 3)
            {
                weights[turntableConfig.ID] = 0;
            }
        }
        var id = Lottery.GetRewardID_Int(weights);
        // The returned ID becomes a list index, so panConfigs must hold IDs 1, 2, 3 and so on in
        // order: an ID of 5 reads panConfigs[4].
        config = panConfigs[id - 1];
        Debug.LogError("抽中的ID:" +id);
    }

    #endregion

    #region 签到和兑换

    void OnSigin(EventContext context)
    {
        if (Util.Singleton<MyGameInfo>.Instance.IsPhoneSigin())
        {
            FGUIUtil.ShowTip("今日已签到，请明日再来。");
            return;
        }

        Util.Singleton<AdControl>.Instance.ShowRwAd("zp_qd_video", () =>
        {
            Util.Singleton<MyGameInfo>.Instance.PhoneDataTime =
                Util.Singleton<MyGameInfo>.Instance.today.ToString();
            // The reward is read at the old PhoneSiginTime before the increment, and the tip reads
            // PhoneSiginTime - 1 afterwards, so both use the same entry: with PhoneSiginTime 2,
            // debrisList[2] is added and shown and the count becomes 3.
            Util.Singleton<MyGameInfo>.Instance.HaveDebris +=
                Util.Singleton<MyGameInfo>.Instance.debrisList[Util.Singleton<MyGameInfo>.Instance.PhoneSiginTime];
            Util.Singleton<MyGameInfo>.Instance.PhoneSiginTime += 1;
            UpdateUI();
            FGUIUtil.ShowTip(
                $"获得iphone12碎片x{Util.Singleton<MyGameInfo>.Instance.debrisList[Util.Singleton<MyGameInfo>.Instance.PhoneSiginTime - 1]}");
            UmengDisMgr.Instance.CountOnPeoples("lottery_qd",Util.Singleton<MyGameInfo>.Instance.PhoneSiginTime.ToString());
        });
    }

    /// <summary>
    /// Convert and take only show tips; neither changes any state.
    /// </summary>
    void OnConvert(EventContext context)
    {
        FGUIUtil.ShowTip("手机碎片不足。");
    }

    void OnTake()
    {
        FGUIUtil.ShowTip("尚未集齐手机碎片。");
    }

    #endregion

    void OnBack(EventContext context)
    {
        DoHideAnimation();
    }

    protected override void OnHide()
    {
        base.OnHide();
        // Closing re-enables TileButton input.
        TileButton.CanTouch = true;
    }
}
