/*
 * Wraps AdControl for rewarded videos, interstitials and banners, so game code makes its ad calls
 * through this singleton.
 */
using DG.Tweening;
using UnityEngine;
using Util;

public class SDKManager : Singleton<SDKManager>
{
    public void InitSDK()
    {

    }

    /// <summary>
    /// 无广告回调函数
    /// </summary>
    /// <param name="hintPos"></param>
    public void NoAdAction(Vector3 hintPos)
    {
    }

    /// <summary>
    /// 显示视频播放
    /// </summary>
    public void ShowVideo(string id, System.Action succeed, Vector3 hintPos)
    {
        // Sends the no-ad case to NoAdAction with the hint position.
        ShowVideo(id, succeed, () => { NoAdAction(hintPos); });
    }

    /// <summary>
    /// 显示视频播放
    /// </summary>
    public void ShowVideo(string id, System.Action succeed, System.Action noAd = null)
    {
        // Passes null as the third callback; succeed runs when the first callback fires, and noAd
        // when the last one does, if given.
        AdControl.Instance.ShowRwAd(id, () =>
        {
            succeed();
        }, null, () =>
        {
            noAd?.Invoke();
        });
    }

    /// <summary>
    /// 插屏广告
    /// </summary>
    /// <param name="id"></param>
    /// <param name="succeed"></param>
    public void ShowInterstitialAd(string id, System.Action succeed = null)
    {
        // With no callback this uses the single-argument ShowIntAd overload.
        if (succeed == null)
        {
            AdControl.Instance.ShowIntAd(id);
        }
        else
        {
            AdControl.Instance.ShowIntAd(id, () =>
            {
                succeed();
            });
        }
    }

    /// <summary>
    /// 展示Baner
    /// </summary>
    public void ShowBanner()
    {
        AdControl.Instance.ShowBanner();
    }

    /// <summary>
    /// 隐藏Baner
    /// </summary>
    public void HideBanner()
    {
        AdControl.Instance.HideBanner();
    }
}
