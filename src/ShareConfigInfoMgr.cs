/*
 * Static lookups of PocketMoneyKey config rows held by the MyGameInfo singleton, one by key and
 * one returning the whole list.
 */
using EasyExcelGenerated;
using System.Collections.Generic;
using UnityEngine;

public class ShareConfigInfoMgr
{
    /// <summary>
    /// 获取当前id的项目
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static PocketMoneyKey GetInfo(int key)
    {
        return Util.Singleton<MyGameInfo>.Instance._eeDataManager.Get<PocketMoneyKey>(key);
    }

    public static List<PocketMoneyKey> GetInfoList()
    {
        return Util.Singleton<MyGameInfo>.Instance.GetConfigList<PocketMoneyKey>();
    }
    /// <summary>
    /// 获得增加的进度比
    /// </summary>
    /// <param name="key"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public static float GetAddSchdule(int key,int index, float nowSchdule)
    {
        return 0;
    }

   
}
