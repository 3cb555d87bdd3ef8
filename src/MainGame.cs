/*
 * Boots the game scene: scales the camera and UI to the screen, initialises config, fonts, the
 * game manager, login and ads, then opens the first panel and starts music. It also fetches
 * per-placement interstitial pacing rules and answers whether an interstitial may show at a level.
 * It handles the back key and app resume, and downloads the user's avatar texture. Awake sets the
 * static m_this so other code can reach the instance.
 */
using FairyGUI;
using FUIFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UniRx;
using UnityEngine.UI;

public class MainGame : MonoBehaviour
{
    public static MainGame m_this;
    public AudioClip click;
    public Transform plan;
    public bool isEditor;
    [HideInInspector]
    public float scaling;

    List<string> intIds = new List<string>(){"level_up" ,"home",
        "qd_half","tx_half","xrcg_half","restart_half","tx12_half","lhq_half"};
    Dictionary<string, int> startDic;
    Dictionary<string, int> intervalDic;
    private void Awake()
    {
        m_this = this;
        Application.targetFrameRate = 60;
        // Example: a 1080x2340 screen gives 2340 * 0.5622189 / 1080 ≈ 1.218, so the orthographic
        // size becomes about 12.18 and plan is scaled by the same factor.
        scaling = Screen.height * 0.5622189f / Screen.width;
        Camera.main.orthographicSize = 10 * scaling;
        GRoot.inst.height = Screen.height;//长和宽都设置为一致
        GRoot.inst.width = Screen.width;

        //易表的config初始化
        Util.Singleton<MyGameInfo>.Instance.OnInit();

        Input.multiTouchEnabled=false;
        plan.localScale = plan.localScale * scaling;
    }

    void Start()
    {
        FairyGUI.UIConfig.buttonSound = new NAudioClip(click);
        FairyGUI.UIConfig.defaultFont = "FZCuHeiSongS-B-GB";
        FairyGUI.FontManager.RegisterFont(FairyGUI.FontManager.GetFont("FZCuHeiSongS-B-GB"), "FZCuHeiSongS-B-GB");
        Util.Singleton<MyGameManager>.Instance.OnInit();
        ShowSplash();
        if (isEditor)
        {
            Util.Singleton<MyGameManager>.Instance.EditorM();

        }
        else
        {
            Util.Singleton<PanelManager>.Instance.GoToPanel("MainPanel", null);
        }
        AudioController.Play("bgm", 1, 0, 0);
        GetAdIntExtraParams();
    }

    /// <summary>
    /// 展示开屏广告=>开屏广告监听会触发默认的初始化
    /// </summary>
    void ShowSplash()
    {
        // A first launch only records the event, sets the flag and runs the full WeChat init.
        // Later launches run the other init, show the splash ad and clear the video flag after 15
        // seconds; the timer is dropped if this component is destroyed first. Both paths end with
        // the login call.
        if (Util.Singleton<MyGameInfo>.Instance.IsFristLogin == 0)
        {
            UMManager.SendEvent("FirstEnterGameLoading");
            Util.Singleton<MyGameInfo>.Instance.IsFristLogin = 1;
            WeChatContral.Instance.Init();
        }
        else
        {
            WeChatContral.Instance.mInit();
            Util.Singleton<AdControl>.Instance.ShowSplash();
            Observable.Timer(TimeSpan.FromSeconds(15)).Subscribe
                (_ =>
                {
                    MyGameInfo.isVedioing = false;
                }).AddTo(this);

        }
        Util.Singleton<AdControl>.Instance.MyOnLogin();
    }


    // Update is called once per frame
    void Update()
    {
       if (Input.GetKeyDown(KeyCode.Escape))
        {
            Util.Singleton<SDKManager>.Instance.ShowInterstitialAd("exit_game", () => { });
            Util.Singleton<UiManager>.Instance.ShowWind("ExitView");
        }
    }

    private void OnApplicationPause(bool focus)
    {
        // Unity passes true when the app goes to the background and false when it returns, so the
        // parameter is a pause flag. On return OnBack always runs, while the interstitial and
        // red-packet offer are skipped when the video flag is set.
        if (focus)
        {
            Debug.Log("进入后台");
        }
        else
        {
            

            if (!MyGameInfo.isVedioing)
            {
                Util.Singleton<SDKManager>.Instance.ShowInterstitialAd("game_awaken", null);
                ShowRed();
            }
            Util.Singleton<MyGameManager>.Instance.OnBack();
        }
    }

    void ShowRed()
    {
        // No offer when the red-packet window is already open, no new red packet is flagged, or
        // isWining is set; the type is written before the window opens.
        if (Util.Singleton<UiManager>.Instance.IsOpenWindow("OpenHongbaoView") || Util.Singleton<MyGameInfo>.Instance.haveNewHongbao == 0||Util.Singleton<MyGameInfo>.Instance.isWining)
            return;
        Util.Singleton<MyGameInfo>.Instance.currHongbaoType = 4;
        Util.Singleton<UiManager>.Instance.ShowWind("OpenHongbaoView");
        UmengDisMgr.Instance.CountOnPeoples("awaken_hbp");
        UmengDisMgr.Instance.CountOnNumber("awaken_hbu");
    }

    public void LoadFile()
    {
        // The coroutine is looked up by name at run time, so renaming its method is not caught by
        // the compiler.
        StartCoroutine("LoadHintF");
    }





    #region 插屏广告启动参数，参数配置获取
    void GetAdIntExtraParams()
    {
        startDic = new Dictionary<string, int>();
        intervalDic = new Dictionary<string, int>();
        StartCoroutine(StartExtraParams());
        Debug.Log("开始获取插屏信息协程");
    }
    IEnumerator StartExtraParams()
    {
        for (int i = 0; i < intIds.Count; i++)
        {
            // The callback may run after the loop has moved on, so it keeps this pass's id.
            string id = intIds[i];
            Util.Singleton<AdControl>.Instance.GetAdIntExtraParams(id, (string info) => {
                Debug.Log(string.Format("{0}插屏信息：{1}", id, info));
                // The reply is read as single digits: character 0 is the start level and character
                // 2 the interval, so "3,2" gives start 3 and interval 2. An empty reply means
                // start 0 and interval 1, which allows every level.
                if (info.Length > 0)
                {
                    var start = int.Parse(info.Substring(0, 1));
                    var interval = int.Parse(info.Substring(2, 1));
                    startDic.Add(id, start);
                    intervalDic.Add(id, interval);
                }
                else
                {
                    startDic.Add(id, 0);
                    intervalDic.Add(id, 1);
                }
                Debug.Log(id + ":" + startDic[id]);
            });
            yield return new WaitForSeconds(0.15f);
        }
    }
    public bool HaveIntAd(string id, int level)
    {
        // Ids not in the list, or whose reply has not arrived yet, allow the ad. Otherwise the
        // level must reach start and be a multiple of interval; with start 3 and interval 2,
        // levels 2 and 3 give false and 4 gives true.
        if (intIds.Contains(id) && startDic.ContainsKey(id))
        {
            var start = startDic[id];
            var interval = intervalDic[id];
            if (level < start)
            {
                return false;
            }
            else
            {
                if (level % interval == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        else
        {
            return true;
        }
    }
    #endregion

    #region 获取头像图片

    /// <summary>
    /// 获取头像
    /// </summary>
    public void GetHead()
    {
        StartCoroutine(GetHeadAsync());
    }


    IEnumerator GetHeadAsync()
    {
        UnityWebRequest webRequest = new UnityWebRequest(WeChatContral.Instance.UserUrl.Value);
        DownloadHandlerTexture downloadTexture = new DownloadHandlerTexture(true);
        webRequest.downloadHandler = downloadTexture;
        yield return webRequest.SendWebRequest();
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            Debug.Log(webRequest.error);
        }
        else
        {
            Debug.Log("加载头像成功");
            WeChatContral.Instance.UserUrl_sprite.Value = downloadTexture.texture;
            WeChatContral.Instance.SaveLocalUserData();
        }
        // The request is disposed on both the error and the success path.
        webRequest.Dispose();
    }


    #endregion

}
