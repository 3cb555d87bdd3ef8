// Stand-in for the ad and analytics SDK bridge: videos are watched to the end at once, interstitials close at once, events are logged and kept.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdControl : Util.Singleton<AdControl>
{
    /// <summary>Every analytics event sent, as "id" or "id:label", oldest first.</summary>
    public List<string> SentEvents = new List<string>();
    public bool BannerShown;
    public bool MessageAdShown;

    /// <summary>Rewarded video: counts it in MyGameInfo.AllVideo, then rewards. close and noAd are not called.</summary>
    public void ShowRwAd(string id, Action reward, Action close = null, Action noAd = null)
    {
        Debug.Log("AdControl.ShowRwAd " + id);
        Util.Singleton<MyGameInfo>.Instance.AllVideo += 1;
        reward?.Invoke();
    }

    /// <summary>Interstitial: closes at once.</summary>
    public void ShowIntAd(string id, Action close = null)
    {
        Debug.Log("AdControl.ShowIntAd " + id);
        close?.Invoke();
    }

    public void ShowBanner() { BannerShown = true; }

    public void HideBanner() { BannerShown = false; }

    public void ShowMessageAd(string id, float x = 0, float y = 0, Action a = null, Action b = null, Action c = null)
    {
        Debug.Log("AdControl.ShowMessageAd " + id);
        MessageAdShown = true;
    }

    public void HideMessageAd() { MessageAdShown = false; }

    public void SendEvent(string id, string label = null)
    {
        string e = label == null ? id : id + ":" + label;
        SentEvents.Add(e);
        Debug.Log("AdControl.SendEvent " + e);
    }

    public void MySendEvent(string level, int type, int seconds)
    {
        Debug.Log("AdControl.MySendEvent level " + level + " type " + type + " time " + seconds);
    }

    public void RYGameTime(int ms) { Debug.Log("AdControl.RYGameTime " + ms); }

    public void ShowSplash() { Debug.Log("AdControl.ShowSplash"); }

    public void MyOnLogin() { Debug.Log("AdControl.MyOnLogin"); }

    public void ShowProtocol() { Debug.Log("AdControl.ShowProtocol"); }

    public void ShowUser() { Debug.Log("AdControl.ShowUser"); }

    /// <summary>Answers at once from GAME_AD_INT_PARAMS ("id=start,interval;id2=..."), "" for an id not given.</summary>
    public void GetAdIntExtraParams(string id, Action<string> callback)
    {
        string answer = "";
        string setting = Environment.GetEnvironmentVariable("GAME_AD_INT_PARAMS") ?? "";
        foreach (string entry in setting.Split(';'))
        {
            int eq = entry.IndexOf('=');
            if (eq > 0 && entry.Substring(0, eq).Trim() == id)
                answer = entry.Substring(eq + 1).Trim();
        }
        callback(answer);
    }

    public void GetAndroidID(Action<string> callback, Action a = null, Action b = null)
    {
        callback("local-device-0001");
    }
}
