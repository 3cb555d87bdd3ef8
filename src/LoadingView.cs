/*
 * Loading screen that hands over to MainView. OnShown hides the login button, shows the logging-in
 * text, sets isLoging, and opens MainView after one second. OnInit also watches WeChatContral's
 * login flag: a true value, when no login has started, runs the same one-second switch. OnLogin
 * calls WeChatContral.Login and switches once its callback fires. isLoging keeps the flag path and
 * the button path from each starting twice.
 */
using UnityEngine;
using UniRx;
using FairyGUI;
using FUIFramework;
using Util;
using DG.Tweening;
using System;
public class LoadingView : UiBase {
	GComponent hint;
	Tween tween;
	public override string WinName
	{
		get { return "LoadingView"; }
	}
	public override string PanelName
	{
		get { return "MainPanel"; }
	}
	protected override void OnInit()
	{
		base.OnInit();
		UiObjs["proLoading"].asProgress.value = 0;
		UiObjs["btnLogin"].asButton.onClick.Add(OnLogin);
		WeChatContral.Instance.mWexinIsLogin.Subscribe((v) => {
			if (v)
			{
				if (!isLoging)
				{
					isLoging = true;
					UiObjs["txtLoging"].asTextField.visible = true;
					SetLogin(false);
					Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe((_) =>
					{
						Singleton<UiManager>.Instance.ShowWind("MainView");
						DoHideAnimation();
					});
				}			
			}
		});
	}
	protected override void OnShown()
	{
		base.OnShown();
		UiObjs["txtLoging"].asTextField.visible = true;
		SetLogin(false);		
		Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe((_) =>
		{
			Singleton<UiManager>.Instance.ShowWind("MainView");
			DoHideAnimation();
		});
		isLoging = true;
	}
	void SetLogin(bool b)
	{
		if (b)
		{
			UiObjs["btnLogin"].asButton.visible = true;
			// Kill(false) stops the tween without completing it, so its OnComplete (which calls
			// CheckAgain again) does not fire.
			if (tween != null && tween.IsPlaying())
			{
				tween.Kill(false);
			}
		}
		else
		{
			UiObjs["btnLogin"].asButton.visible = false;
		}	
	}
	void CheckAgain()
	{
		int proTemp = 0;
		// A dummy int is tweened from 0 to 10 over 1.5 s, used purely as a timer. On completion it
		// rechecks server time and calls itself, repeating every 1.5 s until SetLogin(true) kills
		// the tween.
		tween = DOTween.To(() =>
		{
			return proTemp;
		}, (x) =>
		{
			proTemp = x;
		}, 10, 1.5f).OnComplete(()=> {
			GameClock.CheckServerTime();
			CheckAgain();
		});

		FGUIUtil.ShowTip("连网失败，请检测网络状态！");
	}
	bool isLoging = false;
	void OnLogin()
	{
		// Repeated taps are ignored once any login path has set isLoging.
		if (isLoging)
			return;
		isLoging = true;
		UiObjs["txtLoging"].asTextField.visible = true;
		SetLogin(false);
		WeChatContral.Instance.Login((b) =>
		{
			Singleton<UiManager>.Instance.ShowWind("MainView");
			DoHideAnimation();
		});
	}
	protected override void OnHide()
	{
		base.OnHide();	
	}
}
