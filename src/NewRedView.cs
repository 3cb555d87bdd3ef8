/*
 * Shows ten red packets, each labeled 6.66. OnInit binds each redClose loader to a closure holding
 * its 1-based id. A click sets currHongbao, opens ObtainView, marks packet id-1 through GetNewRed,
 * redraws, and increments OpenRedNum. While the window is shown, TileButton input is disabled;
 * hiding restores it and opens RuleView when currLevel is 1.
 */
using FairyGUI;
using FUIFramework;
using Util;
public class NewRedView : UiBase {

	public override string WinName
	{
		get { return "NewRedView"; }
	}
	public override string PanelName
	{
		get { return "MainPanel"; }
	}
	protected override void OnInit()
	{
		base.OnInit();
		UiObjs["btnQuit"].asButton.onClick.Add(OnQuit);
		for (int i = 0; i < 10; i++)
		{
			// k is copied inside the loop because a for-loop variable is shared by all closures;
			// without the copy, every packet would get the final value.
			int k = i + 1;
			UiObjs["redClose" + k].asLoader.onClick.Add(AddRedClick(k));
		}
	}

	protected override void OnShown()
	{
		base.OnShown();
		UpdateUI();
		TileButton.CanTouch = false;
		UmengDisMgr.Instance.CountOnNumber("newer_hb_show");
	}
	EventCallback1 AddRedClick(int id)
	{
		return (EventContext c) =>
		{
			// OpenRedNum 0 to 5 (the first six clicks) grant at once; from 6 on, the grant waits
			// for a rewarded ad.
			if (MyGameInfo.Instance.OpenRedNum >= 6)
			{
				Singleton<AdControl>.Instance.ShowRwAd("newer_hb_video", () =>
				{
					MyGameInfo.Instance.currHongbao = 6.66f;
					MyGameInfo.Instance.currHongbaoType = 6;
					Singleton<UiManager>.Instance.ShowWind("ObtainView");
					MyGameInfo.Instance.GetNewRed(id - 1);
					UpdateUI();
					UmengDisMgr.Instance.CountOnNumber("newer_hb_video", (MyGameInfo.Instance.OpenRedNum + 1).ToString());
				});
			}
			else
			{
				MyGameInfo.Instance.currHongbao = 6.66f;
				MyGameInfo.Instance.currHongbaoType = 6;
				Singleton<UiManager>.Instance.ShowWind("ObtainView");
				MyGameInfo.Instance.GetNewRed(id - 1);
				UpdateUI();
				// The value is read before the increment below, so the first free click reports
				// "1".
				UmengDisMgr.Instance.CountOnPeoples("newer_hb_free", (MyGameInfo.Instance.OpenRedNum + 1).ToString());
            }
			// OpenRedNum advances on every click, whichever branch ran.
			MyGameInfo.Instance.OpenRedNum += 1;
		};
	}

	void OnQuit(EventContext context)
	{
		DoHideAnimation();
	}

	void UpdateUI()
	{
		for (int i = 0; i < 10; i++)
		{
			bool b = MyGameInfo.Instance.IsNewRedGet(i);
			int k = i + 1;
			UiObjs["txtClose" + k].asTextField.text = string.Format("{0}元", 6.66);
			UiObjs["txtOpen" + k].asTextField.text = string.Format("{0}元", 6.66);
			// All four elements are hidden first, then only the pair matching IsNewRedGet is
			// shown.
			UiObjs["redClose" + k].asLoader.visible = false;			
			UiObjs["txtClose" + k].asTextField.visible = false;			
			UiObjs["redOpen" + k].asLoader.visible = false;
			UiObjs["txtOpen" + k].asTextField.visible = false;		
			if (!b)
			{
				UiObjs["redClose" + k].asLoader.visible = true;		
				UiObjs["txtClose" + k].asTextField.visible = true;		
			}
			else
			{
				UiObjs["redOpen" + k].asLoader.visible = true;
				UiObjs["txtOpen" + k].asTextField.visible = true;		
			}
		}
	}
	protected override void OnHide()
	{
		base.OnHide();
		// Re-enables the tile input that OnShown turned off.
		TileButton.CanTouch = true;
		if (MyGameInfo.Instance.currLevel == 1)
		{
			Singleton<UiManager>.Instance.ShowWind("RuleView");
		}
	}
}
