// Stand-in for the WeChat login and payout SDK: signs in a local player on a later frame, records payouts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UniRx;
using UnityEngine;

public static class WeChat_AndroidHelps
{
    /// <summary>The SDK's answer callback, carrying its message text.</summary>
    public delegate void Callback(string message);
}

public class WeChatContral : Util.Singleton<WeChatContral>
{
    const string NameKey = "WeChat_UserName", UrlKey = "WeChat_UserUrl", WithdrawsKey = "WeChat_Withdraws";
    // A 1x1 transparent PNG: the avatar placeholder.
    const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

    public ReactiveProperty<bool> mWexinIsLogin = new ReactiveProperty<bool>(false);
    public ReactiveProperty<string> UserName = new ReactiveProperty<string>(null);
    public ReactiveProperty<string> UserUrl = new ReactiveProperty<string>(null);
    public ReactiveProperty<Texture2D> UserUrl_sprite = new ReactiveProperty<Texture2D>(null);

    /// <summary>First start: signs in a new local player.</summary>
    public void Init()
    {
        StartCoroutine(SignIn(null));
    }

    /// <summary>Later starts: restores the saved login (or signs in afresh).</summary>
    public void mInit()
    {
        StartCoroutine(SignIn(null));
    }

    public void Login(Action<bool> callback)
    {
        StartCoroutine(SignIn(callback));
    }

    // The SDK answers asynchronously: the player is signed in on the next frame.
    IEnumerator SignIn(Action<bool> callback)
    {
        yield return null;
        string path = Path.Combine(Application.persistentDataPath, "wechat_head.png");
        if (!File.Exists(path))
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(path, Convert.FromBase64String(BlankPng));
        }
        UserName.Value = PlayerPrefs.GetString(NameKey, "Player");
        UserUrl.Value = PlayerPrefs.GetString(UrlKey, "file://" + path);
        SaveLocalUserData();
        Debug.Log("WeChat: signed in " + UserName.Value);
        mWexinIsLogin.Value = true;
        callback?.Invoke(true);
    }

    public void SaveLocalUserData()
    {
        PlayerPrefs.SetString(NameKey, UserName.Value);
        PlayerPrefs.SetString(UrlKey, UserUrl.Value);
    }

    public void PushCoins(int rmb, int level, int videos, string key, float progress, Action<bool> callback)
    {
        Debug.Log("WeChat.PushCoins rmb " + rmb + " level " + level + " videos " + videos + " key " + key + " progress " + progress);
        callback?.Invoke(true);
    }

    /// <summary>Records the payout under its key (counted) and answers success.</summary>
    public void Withdraw(string key, Action<bool> callback)
    {
        Debug.Log("WeChat.Withdraw " + key);
        List<string> entries = new List<string>(PlayerPrefs.GetString(WithdrawsKey, "").Split(',', StringSplitOptions.RemoveEmptyEntries));
        int i = entries.FindIndex(e => e.StartsWith(key + ":"));
        if (i < 0)
            entries.Add(key + ":1");
        else
            entries[i] = key + ":" + (int.Parse(entries[i].Substring(key.Length + 1)) + 1);
        PlayerPrefs.SetString(WithdrawsKey, string.Join(",", entries));
        callback?.Invoke(true);
    }

    /// <summary>Answers "{key:count,...}" for the payouts recorded, "" when there are none.</summary>
    public void WithdrawHistory(WeChat_AndroidHelps.Callback success, WeChat_AndroidHelps.Callback fail)
    {
        string record = PlayerPrefs.GetString(WithdrawsKey, "");
        success?.Invoke(record.Length > 0 ? "{" + record + "}" : "");
    }
}
