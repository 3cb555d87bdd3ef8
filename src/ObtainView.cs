/*
 * Shows a red-envelope reward, adds it to MyGameInfo.Golds and animates both the reward and the
 * new total. OnShown reads currHongbao into golds and credits it, then calls Refresh. For type 1
 * envelopes, while haveNewHongbao is non-zero, it offers a double button and hides close until a
 * 3-second countdown ends. OnDouble, run from an interstitial callback, credits a fresh GetHongbao
 * amount the same way. OnClose picks follow-up windows and ads from isWining and currHongbaoType,
 * and then clears the type.
 */
using UnityEngine;
using FairyGUI;
using DG.Tweening;

public class ObtainView : FUIFramework.UiBase {
	public override string WinName { get { return "ObtainView"; } }
	public override string PanelName { get { return "MainPanel"; } }

	/// <summary>
	/// The amount Refresh animates: currHongbao on show, replaced by the bonus in OnDouble.
	/// </summary>
	float golds;
	/// <summary>
	/// Set to true after a double and cleared in OnHide.
	/// </summary>
	bool isDouble;
    protected override void OnInit()
    {
        base.OnInit();

        UiObjs["btnClose"].asButton.onClick.Add(OnClose);
        UiObjs["btnDouble"].asButton.onClick.Add(OnDouble);
        UiObjs["btnGet"].asButton.onClick.Add(OnGet);
    }

    void OnGet(EventContext context) {
        OnClose();
    }

    void OnDouble(EventContext context) {
        string id = "";
		// Only type 1 envelopes get an ad id; for any other type, id stays empty and the click
		// does nothing.
		if (Util.Singleton<MyGameInfo>.Instance.currHongbaoType == 1) {
            id = "levelhb_again";
        }

        if (id.Length > 0) {
			UmengDisMgr.Instance.CountOnPeoples("level_hb_more_click", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
			Util.Singleton<SDKManager>.Instance.ShowInterstitialAd(id, () => {
				golds = Util.Singleton<MyGameInfo>.Instance.GetHongbao();
				// The bonus is a new GetHongbao value added to Golds, and it replaces the shown
				// amount, so Refresh animates only the bonus.
				Util.Singleton<MyGameInfo>.Instance.Golds += golds;
                UiObjs["txtGet"].asTextField.text = golds.ToString();

                UiObjs["btnDouble"].asButton.visible = false;
                UiObjs["btnGet"].asButton.visible = true;
                UiObjs["txt5"].asTextField.visible = false;

                Refresh();
                isDouble = true;

				Util.Singleton<MyGameInfo>.Instance.haveVideoing = true;

				UmengDisMgr.Instance.CountOnPeoples("level_hb_more_get", Util.Singleton<MyGameInfo>.Instance.currLevel.ToString());
			});
        }
    }

	void OnClose() {
        HideAD();

		// WinView opens only after a win, and only when BoxView is not already open.
		if (Util.Singleton<MyGameInfo>.Instance.isWining) {
			if (!Util.Singleton<FUIFramework.UiManager>.Instance.IsOpenWindow("BoxView")) {
                Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind("WinView");
            }
        }

		// Types 3 and 4 never get the half interstitial; the other types get it only when
		// HaveIntAd allows it for the level.
		if (Util.Singleton<MyGameInfo>.Instance.currHongbaoType != 3 &&
			Util.Singleton<MyGameInfo>.Instance.currHongbaoType != 4 &&
			MainGame.m_this.HaveIntAd("level_win_half_int", Util.Singleton<MyGameInfo>.Instance.currLevel)) {
			Util.Singleton<SDKManager>.Instance.ShowInterstitialAd("level_win_half_int", null);
		}

		// The first close moves haveNewHongbao from 0 to 1, which lets later type 1 shows offer
		// the double button.
		if (Util.Singleton<MyGameInfo>.Instance.haveNewHongbao == 0) {
			Util.Singleton<MyGameInfo>.Instance.haveNewHongbao = 1;
        }

		Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 0;

        DoHideAnimation();
    }

    protected override void OnShown()
    {
        base.OnShown();

		golds = Util.Singleton<MyGameInfo>.Instance.currHongbao;

        UiObjs["btnClose"].asButton.visible = false;
		// The double path needs type 1 and a non-zero haveNewHongbao; otherwise get and close show
		// at once with no countdown.
		if (Util.Singleton<MyGameInfo>.Instance.currHongbaoType != 1 || Util.Singleton<MyGameInfo>.Instance.haveNewHongbao == 0) {
            UiObjs["btnDouble"].asButton.visible = false;
            UiObjs["btnGet"].asButton.visible = true;
            UiObjs["btnClose"].asButton.visible = true;
            UiObjs["txt5"].asTextField.visible = false;
        } else {
			UiObjs["btnDouble"].asButton.visible = true;
			UiObjs["btnGet"].asButton.visible = false;
			UiObjs["txt5"].asTextField.visible = true;
            CountDown();
        }

        UiObjs["n5"].asTextField.visible = false;

		// Golds is credited on every show, before Refresh runs, because Refresh derives the old
		// total as Golds minus golds.
		Util.Singleton<MyGameInfo>.Instance.Golds += golds;
        Refresh();

		AudioController.Play("hongbao");
		Util.Singleton<MyGameManager>.Instance.OnOpenHongbao();

        ShowAD();
    }

    void CountDown() {
        // Tweens the int from 3 to 0 linearly over 3 seconds, updating txtTime each frame, and
        // shows close when it finishes.
        int time = 3;
		DOTween.To(() => {
            return time;
        }, (x) => {
            time = x;
        }, 0, 3).SetEase(Ease.Linear).OnUpdate(() => {
            UiObjs["txtTime"].text = time.ToString();
        }).OnComplete(() => {
            UiObjs["txtTime"].text = "";
            UiObjs["btnClose"].asButton.visible = true;
        });
    }

    /// <summary>
    /// Both counters run for 0.5 s: txtGet2 counts from 0 up to golds, and txtHaveGold2 counts up
    /// to Golds.
    /// </summary>
    void Refresh() {
        UiObjs["groupBig"].asGroup.visible = false;
        UiObjs["groupMin"].asGroup.visible = true;

        float cur = 0;
        DOTween.To(() => {
            return cur;
        }, (x) => {
            cur = x;
        }, golds, 0.5f).OnUpdate(() => {
            UiObjs["txtGet2"].asTextField.text = cur.ToString("F2") + "元已存入";
        });

		// With Golds at 10 after adding a golds of 2, the total counts from 8.00 to 10.00.
		float cur2 = Util.Singleton<MyGameInfo>.Instance.Golds - golds;
        DOTween.To(() => {
            return cur2;
        }, (x) => {
            cur2 = x;
		}, Util.Singleton<MyGameInfo>.Instance.Golds, 0.5f).OnUpdate(() => {
            UiObjs["txtHaveGold2"].asTextField.text = cur2.ToString("F2") + "元";
        });
    }

    void SendUM(string id, string v) {
		Util.Singleton<AdControl>.Instance.SendEvent(id, v);
    }

    protected override void OnHide()
    {
        base.OnHide();

        isDouble = false;

		// Only type 5 turns tile touch back on here.
		if (Util.Singleton<MyGameInfo>.Instance.currHongbaoType == 5) {
            TileButton.CanTouch = true;
        }

		// Calls GameView's ShowRedAnim, but only when that window is open and the cast succeeds.
		if (Util.Singleton<FUIFramework.UiManager>.Instance.IsOpenWindow("GameView")) {
			GameView win = Util.Singleton<FUIFramework.UiManager>.Instance.GetWindow("GameView") as GameView;
            if (win != null) {
                win.ShowRedAnim();
            }
        }
    }

    void ShowAD() {
		Util.Singleton<AdControl>.Instance.ShowMessageAd("msg");

		// After a win, the banner is hidden while this message ad shows.
		if (Util.Singleton<MyGameInfo>.Instance.isWining) {
			Util.Singleton<AdControl>.Instance.HideBanner();
        }
    }

    void HideAD() {
		// The message ad stays up after a win; it is hidden only when isWining is false.
		if (!Util.Singleton<MyGameInfo>.Instance.isWining) {
			Util.Singleton<AdControl>.Instance.HideMessageAd();
        }
    }
}
