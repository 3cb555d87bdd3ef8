/*
 * Reward window driven by MyGameInfo's PigProgress and PigVideo. Check maps PigProgress to two
 * reward icons, the video button state and the looping transitions t1/t2. OnVideo plays the
 * cqg_video ad through SDKManager and counts each success in PigVideo. The third success sets
 * currHongbao from GetHongbao, resets both counters, opens ObtainView and reruns Check. Closing
 * the window re-enables TileButton input and may show an interstitial.
 */
using UnityEngine;
using FairyGUI;
using FUIFramework;
using Util;

public class MoneyBoxView : UiBase {

	public override string WinName
	{
		get { return "MoneyBoxView"; }
	}
	public override string PanelName
	{
		get { return "MainPanel"; }
	}
	public override string[] TionNameArray
	{
		get { return new string[] { "t0", "t1", "t2" }; }
	}
	protected override void OnInit()
	{
		base.OnInit();
		UiObjs["btnVideo"].asButton.onClick.Add(OnVideo);
		UiObjs["btnNo"].asButton.onClick.Add(OnClose);
		GGraph holder = UiObjs["holder"].asGraph;
		// An effect from MyGameManager's pool is spawned once at init and wrapped into the holder
		// graph.
		GoWrapper wrapper = new GoWrapper(Singleton<MyGameManager>.Instance.pool.Spawn("effect_hongbao", Vector3.zero, Quaternion.identity).gameObject);
		holder.SetNativeObject(wrapper);
	}
	void OnClose(EventContext context)
	{
		TileButton.CanTouch = true;
		DoHideAnimation();
		if (MainGame.m_this.HaveIntAd("cqg_half_int", Singleton<MyGameInfo>.Instance.currLevel))
		{
			Singleton<SDKManager>.Instance.ShowInterstitialAd("cqg_half_int", null);
		}
	}
	void OnVideo(EventContext context)
	{
		// The button is disabled while the ad runs so taps cannot start several videos; both
		// callbacks re-enable it except on the third-watch path.
		UiObjs["btnVideo"].asButton.touchable = false;
		Singleton<SDKManager>.Instance.ShowVideo("cqg_video", () =>
		{
            MyGameInfo.Instance.PigVideo += 1;
            if (MyGameInfo.Instance.PigVideo >= 3)
			{
				float curr = MyGameInfo.Instance.GetHongbao();
                // With GetHongbao 1.37, progress 100 or more gives 4.11. Otherwise
                // floor(1.37*2.4*100)/100 = floor(328.8)/100 = 3.28, truncated to cents.
                if (MyGameInfo.Instance.PigProgress >= 100)
				{
					curr *= 3;
				}
				else
				{
					curr = Mathf.Floor(curr * 2.4f*100)/100;
				}
				MyGameInfo.Instance.currHongbao = curr;
				MyGameInfo.Instance.PigVideo = 0;
				MyGameInfo.Instance.PigProgress = 0;
				UiObjs["proMoney"].asProgress.value = MyGameInfo.Instance.PigProgress;
				SetButtonNum(0);
				SetVideoButton(false);
				MyGameInfo.Instance.currHongbaoType = 3;
				Singleton<UiManager>.Instance.ShowWind("ObtainView");
				// PigProgress is now 0, so Check takes its lowest branch: the button stays
				// disabled and t0, t1 and t2 stop.
				Check();
				SetButtonNum(MyGameInfo.Instance.PigVideo);
			}
			else
			{
                UiObjs["btnVideo"].asButton.touchable = true;
                SetButtonNum(MyGameInfo.Instance.PigVideo);
            }
		},()=> {
            UiObjs["btnVideo"].asButton.touchable = true;
        });
	}
	void SetButtonNum(int n)
	{
		// The digit image is looked up by count: n = 2 loads item "2_3" from the MainPanel
		// package.
		UiObjs["btnVideo"].asButton.GetChild("loderNum").asLoader.url = UIPackage.GetItemURL("MainPanel", n + "_3");
	}
	protected override void OnShown()
	{
		base.OnShown();		
		Check();
		UiObjs["proMoney"].asProgress.value = MyGameInfo.Instance.PigProgress;
		SetButtonNum(MyGameInfo.Instance.PigVideo);
		UmengDisMgr.Instance.CountOnNumber("cqg_icon");
    }
	void Check()
	{
		// From 100 up, both icons are lit and t2 loops; from 80 to 99, only imgRed2 is lit and t1
		// loops; below 80, both are gray and the button is off.
		if ( MyGameInfo.Instance.PigProgress>= 100)
		{
			UiObjs["imgRed2"].asLoader.grayed = false;
			UiObjs["imgRed3"].asLoader.grayed = false;
			SetVideoButton(true);
			UpdateTion("t2");
		}
		else if ( MyGameInfo.Instance.PigProgress>= 80)
		{
			UiObjs["imgRed2"].asLoader.grayed = false;
			UiObjs["imgRed3"].asLoader.grayed = true;
			SetVideoButton(true);
			UpdateTion("t1");
		}
		else
		{
			UiObjs["imgRed2"].asLoader.grayed = true;
			UiObjs["imgRed3"].asLoader.grayed = true;
			SetVideoButton(false);
			// The transitions are stopped only if they are playing, which ends the UpdateTion
			// loops.
			if (UiTions["t1"].playing)
			{
				UiTions["t1"].Stop();
			}
			if (UiTions["t2"].playing)
			{
				UiTions["t2"].Stop();
			}
		}
	}

	void SetVideoButton(bool b)
	{
		UiObjs["btnVideo"].asButton.touchable = b;
		UiObjs["btnVideo"].asButton.grayed = !b;
		if (b)
		{
			UiTions["t0"].Play();
		}
		else
		{
			UiTions["t0"].Stop();
		}
	}

	void UpdateTion(string name)
	{
		// Each completion replays the same transition, so it loops until Check stops it.
		UiTions[name].Play(() => {
			UpdateTion(name);
		});
	}

	protected override void OnHide()
	{
		base.OnHide();
	}
}
