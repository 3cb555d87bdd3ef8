/*
 * Runs a seven-day sign-in panel. ItemRenderer sets each day slot from SignNum and from whether
 * IsOneDay says today matches the stored SignData. A rewarded video gates claiming. Its callback
 * sets a type-2 envelope, opens ObtainView and calls OnSigin, which advances SignNum, saves today,
 * marks the new slot and disables the button. A message ad is shown on each showing and hidden
 * after a claim request or on hide.
 */
using System;
using UnityEngine;
using FairyGUI;
using FUIFramework;

public class SignInView : UiBase
{
    /// <summary>
    /// Pooled highlight placed over the claimable day, tracked so it can be removed.
    /// </summary>
    Transform effect;
    public override string WinName
    {
        get
        {
            return "SignInView";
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
        UiObjs["btnGet"].asButton.onClick.Add(OnGet);
        UiObjs["btnClose"].asButton.onClick.Add(OnClose);
    }

    private void OnClose(EventContext context)
    {
        // The hide animation starts before the qd_half interstitial is considered.
        DoHideAnimation();
        if (MainGame.m_this.HaveIntAd("qd_half", Util.Singleton<MyGameInfo>.Instance.currLevel))
        {
            Util.Singleton<SDKManager>.Instance.ShowInterstitialAd("qd_half");
        }
    }

    protected override void OnShown()
    {
        base.OnShown();

        ItemRenderer();

        // SignData holds a DateTime.ToString() written by OnSigin and is parsed back here. If it
        // is the same day, the claim button is disabled.
        if (Util.Singleton<MyGameInfo>.Instance.IsOneDay(Util.Singleton<MyGameInfo>.Instance.today, Convert.ToDateTime(Util.Singleton<MyGameInfo>.Instance.SignData)))
        {
            UiObjs["btnGet"].asButton.touchable = false;
            UiObjs["btnGet"].asButton.grayed = true;
           
        }
        else
        {
            UmengDisMgr.Instance.CountOnPeoples("daily_arrive",Util.Singleton<MyGameInfo>.Instance.SignNum.ToString());
        }
        UmengDisMgr.Instance.CountOnNumber("daily_icon");
        ShowAD();
    }
    private void Instance_OnOpen()
    {
       
        OnSigin();
    }

    void ItemRenderer()
    {
        // Days 1 to 7. "imgMask" + i + i concatenates left to right, so day 1 uses "imgMask11"
        // alongside "imgMask1".
        for (int i = 1; i < 8; i++)
        {
            UiObjs["txtDay" + i].asTextField.text = "第" + i + "天";
            UiObjs["imgMask" + i].asLoader.visible = false;
            UiObjs["imgMask" + i + i].asImage.visible = false;
            // Days already signed get the claimed sprite, with a separate one for day 7, and both
            // masks shown.
            if (Util.Singleton<MyGameInfo>.Instance.SignNum >= i)
            {
                if (i == 7)
                {
                    UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_3");
                }
                else
                {
                    UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_1");
                }

                
                UiObjs["imgMask" + i].asLoader.visible = true;
                UiObjs["imgMask" + i + i].asImage.visible = true;
            }
            else if (Util.Singleton<MyGameInfo>.Instance.SignNum + 1 == i && !Util.Singleton<MyGameInfo>.Instance.IsOneDay(Util.Singleton<MyGameInfo>.Instance.today, Convert.ToDateTime(Util.Singleton<MyGameInfo>.Instance.SignData)))
            {
                // A new effect is spawned on every showing while the next day can be claimed; the
                // one from an earlier showing goes back to the pool, and OnSigin destroys the latest.
                if (effect) { Util.Singleton<MyGameManager>.Instance.pool.Despawn(effect, 0); }
                Transform node= Util.Singleton<MyGameManager>.Instance.pool.Spawn("effect_qiandao", Vector3.zero, Quaternion.identity);
                GGraph holder =  UiObjs["holder"].asGraph;
                // Default offset and scale for days 1 to 6; day 7 overrides both below.
                node.localPosition = new Vector3(65f, -64.5f, 0);
                node.localScale = new Vector3(0.85f, 0.85f, 0);
                GoWrapper wrapper = new GoWrapper(node.gameObject);
                effect = node;
                holder.SetNativeObject(wrapper);
                // Moves the wrapper onto the claimable day's slot inside the shared holder.
                wrapper.position = UiObjs["loder" + i].asLoader.position;
                if (i == 7)
                {
                    node.localPosition = new Vector3(193f, -56.6f, 0);
                    node.localScale = new Vector3(2, .7f, 0);
                    UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_4");
                }
                else
                {
                    UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_2");
                }
            }
            else if (Util.Singleton<MyGameInfo>.Instance.SignNum + 1 < i)
            {
                if (i == 7)
                {
                    UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_3");
                }
                else
                {
                    UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_1");
                }

            }
           
        }
        
    }

    private void OnGet()
    {
        // The sign-in and reward happen only inside the video completion callback.
        Util.Singleton<SDKManager>.Instance.ShowVideo("qd_video", () => {
            Util.Singleton<MyGameInfo>.Instance.currHongbao = Util.Singleton<MyGameInfo>.Instance.GetHongbao();
            Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 2;
            Util.Singleton<UiManager>.Instance.ShowWind("ObtainView");
            OnSigin();
            UmengDisMgr.Instance.CountOnNumber("daily_get", Util.Singleton<MyGameInfo>.Instance.SignNum.ToString());

        }, null);
        // Runs as soon as the video is requested, not after it finishes.
        HideAD();
    }

    void OnSigin()
    {
        // Increments first, so i is the day just signed; for example, SignNum 2 becomes 3 and
        // marks loder3, imgMask3 and imgMask33.
        Util.Singleton<MyGameInfo>.Instance.SignNum++;
        Util.Singleton<MyGameInfo>.Instance.SignData = Util.Singleton<MyGameInfo>.Instance.today.ToString();
        int i= Util.Singleton<MyGameInfo>.Instance.SignNum;
        if(i == 7)
        {
            UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_3");
        }
        else
        {
            UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_1");
        }

        UiObjs["imgMask" + i].asLoader.visible = true;
        UiObjs["imgMask" + i + i].asImage.visible = true;
        UiObjs["btnGet"].asButton.touchable = false;
        UiObjs["btnGet"].asButton.grayed = true;
        if (effect) { Destroy(effect.gameObject); }
    }
    void ShowAD()
    {
        Util.Singleton<AdControl>.Instance.ShowMessageAd("msg",0,0);
    }
    void HideAD()
    {
        Util.Singleton<AdControl>.Instance.HideMessageAd();
    }
    /// <summary>
    /// Removes the message ad and re-enables TileButton touches.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        HideAD();
        TileButton.CanTouch = true;
    }
}
