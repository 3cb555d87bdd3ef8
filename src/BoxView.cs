/*
 * Runs a nine-box reward screen. Each click on a closed box spends one key from the shared
 * MyGameInfo singleton, rolls a random cash amount, reveals it with a pooled particle effect and
 * redraws the key icons. When the last key is used, the key group is hidden, unopened boxes get
 * video icons and the batch total is sent to ObtainView. Clicking a box with no keys plays a video
 * that restores three keys and then opens that box. OnShown resets all per-showing state, so
 * opened boxes and totals never carry over between showings.
 */
using DG.Tweening;
using FairyGUI;
using FUIFramework;
using PathologicalGames;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoxView : UiBase
{

    public override string WinName { get { return "BoxView"; } }
    public override string PanelName { get { return "MainPanel"; } }
    GList list;
    /// <summary>
    /// Counts boxes opened in this showing, 1 to 9, and picks the multiplier range in OnClickBox.
    /// </summary>
    int openNum = 0;
    /// <summary>
    /// Running total of every amount opened in this showing; OnDouble hands it to ObtainView.
    /// </summary>
    float addD = 0f;
    /// <summary>
    /// Total since the keys last ran out; it is handed to ObtainView and reset to zero at that
    /// moment.
    /// </summary>
    float addD2 = 0f;
    SpawnPool pool;
    /// <summary>
    /// Index of a box clicked while out of keys; -1 means none is pending, and OnThree's video
    /// callback opens it and resets this.
    /// </summary>
    int id = -1;
    /// <summary>
    /// Indices of opened boxes; clicks on them are ignored and ShowItemVideo skips them.
    /// </summary>
    List<int> openId;
    List<Transform> effects;
    System.Random random = new System.Random();
    int addkeyNum = 1;
    /// <summary>
    /// Pending fade that reveals btnNo; OnThree kills it if the player watches the key video first.
    /// </summary>
    GTweener tween;


    protected override void OnInit()
    {
        base.OnInit();

        pool = Util.Singleton<MyGameManager>.Instance.pool;

        UiObjs["btnNo"].asButton.onClick.Add(OnNo);
        UiObjs["btnDouble"].asButton.onClick.Add(OnDouble);
        list = UiObjs["listBox"].asList;
        list.itemRenderer = OnItemRenderer;
        list.onClickItem.Add(OnClickBox);
        list.draggable = false;

    }

    protected override void OnShown()
    {
        base.OnShown();
        addD = 0f;
        addD2 = 0f;
        openNum = 0;
        openId = new List<int>();
        effects = new List<Transform>();
        // Setting numItems makes FairyGUI call OnItemRenderer for each of the nine items, which
        // puts every box back in its closed state.
        list.numItems = 9;
        addkeyNum = 1;
        UiObjs["btnNo"].asButton.visible = false;
        UiObjs["btnDouble"].asButton.visible = false;
        UiObjs["groupKeys"].asGroup.visible = true;
        UiObjs["n19"].asTextField.visible = false;
        Refresh();

        UMManager.SendEvent("box_show", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());

    }

    /// <summary>
    /// 单击盒子
    /// </summary>
    /// <param name="context"></param>
    void OnClickBox(EventContext context)
    {
        GComponent gCom = (GComponent)context.data;
        // The item's position in the list, 0 to 8, serves as the box id throughout the class.
        int currBoxid = list.GetChildIndex(gCom);
        if (openId.Contains(currBoxid))
        {
            return;
        }
        // With no keys the box is not opened; its index is remembered and the key video is offered
        // instead.
        if (Util.Singleton<MyGameInfo>.Instance.keys <= 0)
        {

            addkeyNum++;
            id = currBoxid;

            OnThree();
            return;
        }

        openId.Add(currBoxid);

        Util.Singleton<MyGameInfo>.Instance.keys -= 1;
        openNum++;

        int beishu;
        float oneD = Util.Singleton<MyGameInfo>.Instance.GetHongbao();
        //前三个红包
        if (openNum <= 3)
        {
            beishu = random.Next(3, 8);
        }
        //中间三个
        else if (openNum > 3 && openNum <= 6)
        {
            beishu = random.Next(3, 6);
        }
        //最后三个
        else
        {
            beishu = random.Next(2, 5);
        }

        // The 3rd, 6th and 9th boxes replace the multiplier with larger ranges (7 to 12, 9 to 14,
        // 10 to 15) and multiply the base instead of dividing it.
        if (openNum % 3 == 0)
        {
            //每三个红包中的第三个
            if (openNum <= 3)
            {
                beishu = random.Next(7, 13);
                SendUM("box_three", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
            }
            else if (openNum > 3 && openNum <= 6)
            {
                beishu = random.Next(9, 15);
                SendUM("box_six", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
            }
            else
            {
                beishu = random.Next(10, 16);
                SendUM("box_nine", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
            }
            // Gives base times multiplier over ten, truncated to cents: a base of 0.5 with a
            // multiplier of 10 gives floor(50) / 100 = 0.50.
            oneD = Mathf.Floor(oneD * beishu * 10 ) / 100f;
        }
        else
        {
            // Gives base over multiplier, truncated to cents: a base of 0.5 with a multiplier of 4
            // gives 12.5, then floor 12, then 0.12.
            oneD = Mathf.Floor(oneD / beishu * 100) / 100f;
        }
        // Truncation can yield 0 for a small base; that is raised to 0.01 except when grade is 8.
        if (oneD == 0 && Util.Singleton<MyGameInfo>.Instance.grade != 8)
        {
            oneD = 0.01f;
        }
        addD += oneD;
        addD2 += oneD;
        gCom.GetChild("imgClose").asLoader.visible = false;
        gCom.GetChild("GroupOpen").asGroup.visible = true;
        gCom.GetChild("txtGold").asTextField.text = "+" + oneD + "元";

        // The pooled effect is wrapped in a GoWrapper and placed in the box's holder graph so it
        // renders inside the UI; OnHide despawns it.
        Transform effect = pool.Spawn("effect_choujiangbaoxiang", Vector3.zero, Quaternion.identity);
        GGraph holder = gCom.GetChild("holder").asGraph;
        GoWrapper wrapper = new GoWrapper(effect.gameObject);
        holder.SetNativeObject(wrapper);
        effects.Add(effect);

        Refresh();

        // The key just spent was the last one, so the out-of-keys layout replaces the key group.
        if (Util.Singleton<MyGameInfo>.Instance.keys <= 0)
        {

            UiObjs["groupKeys"].asGroup.visible = false;
            UiObjs["btnDouble"].asButton.visible = true;
            UiObjs["n19"].asTextField.visible = true;
            UiObjs["btnNo"].asButton.visible = false;
            // btnNo stays hidden while a 3-second fade runs; it becomes visible on completion
            // unless OnThree kills the tween first.
            tween = UiObjs["btnNo"].asButton.TweenFade(1, 3).OnComplete(()=> {
                UiObjs["btnNo"].asButton.visible = true;
            });
            ShowItemVideo();
            // The batch total and type go into the singleton before ObtainView is opened;
            // resetting addD2 starts the next batch from zero.
            Util.Singleton<MyGameInfo>.Instance.currHongbao = addD2;
            Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 3;
            Util.Singleton<UiManager>.Instance.ShowWind("ObtainView");
            addD2 = 0;
        }
        AudioController.Play("hongbao");
    }

    private void SendUM(string id,string v)
    {
        UMManager.SendEvent(id, v);
    }

    void OnItemRenderer(int index, GObject item)
    {
        item.asCom.GetChild("imgClose").asLoader.visible = true;
        item.asCom.GetChild("GroupOpen").asGroup.visible = false;
        item.asCom.GetChild("imgVideo").asLoader.visible = false;
        item.asCom.GetChild("imgVideo2").asLoader.visible = false;
    }
    /// <summary>
    /// 再得一个
    /// </summary>
    /// <param name="context"></param>
    void OnDouble(EventContext context)
    {
        // The reward is granted only inside the video callback, using addD, the total of every box
        // opened in this showing.
        Util.Singleton<SDKManager>.Instance.ShowVideo("box_double_video", () => {

            Util.Singleton<MyGameInfo>.Instance.haveVideoing = true;
            Util.Singleton<MyGameInfo>.Instance.currHongbao = addD;
            Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 3;
            Util.Singleton<UiManager>.Instance.ShowWind("ObtainView");
            DoHideAnimation();
            SendUM("box_bouble", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
        });
    }

    /// <summary>
    /// Wraps the box at the given index in a new EventContext so that OnClickBox handles it exactly
    /// like a real click.
    /// </summary>
    private void ClickID(int id)
    {
        EventContext context = new EventContext();
        context.data = list.GetChildAt(id);
        OnClickBox(context);
    }

    /// <summary>
    /// 三倍领取
    /// </summary>
    void OnThree()
    {
        // In the video callback, keys are set to 3 rather than added to. The reveal tween is
        // killed without completing, so btnNo stays hidden, and all video icons are cleared.
        Util.Singleton<SDKManager>.Instance.ShowVideo("box_video", () =>
        {

            Util.Singleton<MyGameInfo>.Instance.keys =3 ;
            UiObjs["btnGetThree"].asButton.visible = false;
            UiObjs["btnDouble"].asButton.visible = false;
            UiObjs["groupKeys"].asGroup.visible = true;
            UiObjs["n19"].asTextField.visible = false;

            tween?.Kill(false);
            HideItemVideo();
            Refresh();
            // The remembered box is opened only after the keys are restored, so it goes through
            // the normal path and spends one of them.
            if (id != -1)
            {
                ClickID(id);
                id = -1;
            }
            Util.Singleton<MyGameInfo>.Instance.haveVideoing = true;
        });
    }

    /// <summary>
    /// 直接领取
    /// </summary>
    void OnNo()
    {

        DoHideAnimation();
        // The view always hides; WinView opens only when isWining is set.
        if (Util.Singleton<MyGameInfo>.Instance.isWining)
        {
            Util.Singleton<UiManager>.Instance.ShowWind("WinView");
        }

    }

    void HideItemVideo()
    {
        // The fixed bound of 9 matches the item count set in OnShown.
        for (int i = 0; i < 9; i++)
        {
            list.GetChildAt(i).asCom.GetChild("imgVideo").asLoader.visible = false;
            list.GetChildAt(i).asCom.GetChild("imgVideo2").asLoader.visible = false;
        }
    }
    void ShowItemVideo()
    {
        for (int i = 0; i < 9; i++)
        {
            if (!openId.Contains(i))
            {
                list.GetChildAt(i).asCom.GetChild("imgVideo").asLoader.visible = true;
                list.GetChildAt(i).asCom.GetChild("imgVideo2").asLoader.visible = true;
            }

        }
    }
    void Refresh()
    {
        // Icon keyi is shown when keys is at least i: with keys = 2, key1 and key2 show and key3
        // hides; any count above 3 shows all three.
        for (int i = 1; i <4; i++)
        {
            if (Util.Singleton<MyGameInfo>.Instance.keys >= i)
            {
                UiObjs["key" + i].asLoader.visible = true;
            }
            else
            {
                UiObjs["key" + i].asLoader.visible = false;
            }
        }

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
        // Effects spawned while opening boxes go back to the pool here; OnShown starts a new list.
        for (int i = 0; i < effects.Count; i++)
        {
            pool.Despawn(effects[i], 0);
        }
    }



}
