/*
 * Main menu window. OnInit wires buttons that open the sign-in, turntable and withdraw windows,
 * start the game and switch audio categories on or off, and it sets controller c1 to page 1. It
 * also refreshes the head loader whenever WeChatContral publishes a user texture. OnShown fills
 * the golds and level texts, stores today as LoginData, subscribes to MyGameInfo's UpdataGolds and
 * UpdataHint, and sets two hint dots. OnHide removes both handlers again, so each show/hide pair
 * adds and removes exactly one subscription. For a player on the first level, OnShown starts the
 * game at once; otherwise it loads the avatar and may open sign-in.
 */
using UnityEngine;
using FairyGUI;
using FUIFramework;
using Util;
using UniRx;
using System;
public class MainView : UiBase {

    public override string WinName
    {
        get { return "MainView"; }
    }
    public override string PanelName
    {
        get { return "MainPanel"; }
    }
    protected override void OnInit()
    {
        base.OnInit();
        UiObjs["btnSign"].asButton.onClick.Add(OnSigin);
        UiObjs["btnTurntable"].asButton.onClick.Add(OnTurntable);
        UiObjs["btnWthdraw"].asButton.onClick.Add(OnWithdraw);
		UiObjs["btnStart"].asButton.onClick.Add(OnStart);
		UiObjs["btnOpenMusic"].asButton.onClick.Add(() =>
		{
			AudioController.SetCategoryVolume("Music", 1);
			// fast way to change dialog sound volume is to change GRoot's sound volume
			GRoot.inst.soundVolume = 1;
		});
		UiObjs["btnCloseMusic"].asButton.onClick.Add(() =>
		{
			AudioController.SetCategoryVolume("Music", 0);
			// fast way to change dialog sound volume is to change GRoot's sound volume
			GRoot.inst.soundVolume = 0;
		});
		// The Sound buttons change only the BGM category and leave GRoot's volume as it is.
		UiObjs["btnOpenSound"].asButton.onClick.Add(() =>
		{
			AudioController.SetCategoryVolume("BGM", 1);
		});
		UiObjs["btnCloseSound"].asButton.onClick.Add(() =>
		{
			AudioController.SetCategoryVolume("BGM", 0);
		});
		UiCtrls["c1"].selectedIndex = 1;

		WeChatContral.Instance.UserUrl_sprite.Subscribe(v => {
			// Null values from the stream are skipped, so the loader keeps its previous texture.
			if (v!=null)
			{
				UiObjs["head"].asCom.GetChild("loderHead").asLoader.texture = new NTexture(v);
                Debug.Log("name:" + WeChatContral.Instance.UserName.Value);
            }
		});
	}
	void OnSigin(EventContext context)
	{
		Singleton<UiManager>.Instance.ShowWind("SignInView");
		// Each of these menu buttons sends a pair of UMManager events tagged with currLevel; the
		// second call adds true as a third argument.
		UMManager.SendEvent("sign_u", Singleton<MyGameInfo>.Instance.currLevel.ToString());
		UMManager.SendEvent("sign_p", Singleton<MyGameInfo>.Instance.currLevel.ToString(), true);
	}
	void OnTurntable(EventContext context)
	{
		Singleton<UiManager>.Instance.ShowWind("TurntableView");
		UMManager.SendEvent("drawp", Singleton<MyGameInfo>.Instance.currLevel.ToString());
		UMManager.SendEvent("drawu", Singleton<MyGameInfo>.Instance.currLevel.ToString(), true);
	}
	void OnWithdraw(EventContext context)
	{
		Singleton<UiManager>.Instance.ShowWind("WithdrawView");
		UMManager.SendEvent("task_clicku", Singleton<MyGameInfo>.Instance.currLevel.ToString());
		UMManager.SendEvent("task_clickp", Singleton<MyGameInfo>.Instance.currLevel.ToString(), true);
	}
	void OnStart()
	{		
		Singleton<MyGameManager>.Instance.StartGame();
		DoHideAnimation();
		// Reports the 1-based level being started: playerLevel 0 sends "1".
		UmengDisMgr.Instance.CountOnNumber("home_start", (Singleton<MyGameInfo>.Instance.playerLevel + 1).ToString());
	}
	void OnLevel(EventContext context)
	{
		Singleton<UiManager>.Instance.ShowWind("LevelsView");
		DoHideAnimation();
	}

	protected override void OnShown()
	{
		base.OnShown();
        // "f2" keeps two decimals, so 3.5 golds display as "3.50" followed by the suffix.
        UiObjs["txtGolds"].asTextField.text = Singleton<MyGameInfo>.Instance.Golds.ToString("f2") + "元";
        Singleton<MyGameInfo>.Instance.UpdataGolds += Instance_UpdataGolds;
        UiObjs["txtLevel"].asTextField.text = "关卡：" + (Singleton<MyGameInfo>.Instance.playerLevel + 1).ToString();
		// Overwritten on every show with today's value.
		Singleton<MyGameInfo>.Instance.LoginData = Singleton<MyGameInfo>.Instance.today.ToString();
		Singleton<MyGameInfo>.Instance.UpdataHint += Instance_UpdataHint;
        // The dot shows when SignData is not the same day as today. An unparsable SignData string
        // makes Convert.ToDateTime throw here.
        UiObjs["imgHint1"].asImage.visible = !Singleton<MyGameInfo>.Instance.IsOneDay(Singleton<MyGameInfo>.Instance.today, Convert.ToDateTime(Singleton<MyGameInfo>.Instance.SignData));
		// For example, LuckyTimes 9 shows the second dot and 10 hides it.
		if (Singleton<MyGameInfo>.Instance.LuckyTimes < 10)
		{
			UiObjs["imgHint2"].asImage.visible = true;
		}
		else
		{
			UiObjs["imgHint2"].asImage.visible = false;
		}
		// playerLevel 0 means the first level. OnStart hides this view and the method returns
		// before the avatar and sign-in steps. The two handlers are already subscribed at this
		// point, and OnHide removes them.
		if (Singleton<MyGameInfo>.Instance.playerLevel + 1 == 1)
		{
            OnStart();
            return;
        }
		// An already loaded texture is used directly; if only the URL is known,
		// MainGame.m_this.GetHead is called instead.
		if (WeChatContral.Instance.UserUrl_sprite.Value != null)
		{
			Debug.Log("UserUrl_sprite:" + WeChatContral.Instance.UserUrl_sprite.Value);
			UiObjs["head"].asCom.GetChild("loderHead").asLoader.texture = new NTexture(WeChatContral.Instance.UserUrl_sprite.Value);
		}
		else if(WeChatContral.Instance.UserUrl.Value!=null)
		{
			MainGame.m_this.GetHead();
		}		
		// When the last sign-in was not today, SignInView opens 0.2 s later.
		if (!Singleton<MyGameInfo>.Instance.IsOneDay(Singleton<MyGameInfo>.Instance.today, Convert.ToDateTime(Singleton<MyGameInfo>.Instance.SignData)) && Singleton<MyGameInfo>.Instance.playerLevel + 1 != 1)
        {
            Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(_ =>
            {
                Singleton<UiManager>.Instance.ShowWind("SignInView");
            });
        }
    }

    /// <summary>
    /// Applies the same not-signed-today rule as OnShown.
    /// </summary>
    private void Instance_UpdataHint()
    {
        UiObjs["imgHint1"].asImage.visible = !Singleton<MyGameInfo>.Instance.IsOneDay(Singleton<MyGameInfo>.Instance.today, Convert.ToDateTime(Singleton<MyGameInfo>.Instance.SignData));		
	}

    private void Instance_UpdataGolds()
    {
        UiObjs["txtGolds"].asTextField.text = Singleton<MyGameInfo>.Instance.Golds.ToString("f2") + "元";
    }

    protected override void OnHide()
    {
        base.OnHide();
		// These removals balance the += in OnShown; without them, each new show would stack
		// another handler.
		Singleton<MyGameInfo>.Instance.UpdataHint -= Instance_UpdataHint;
		Singleton<MyGameInfo>.Instance.UpdataGolds -= Instance_UpdataGolds;
	}
}
