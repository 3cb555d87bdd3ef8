/*
 * Keeps withdraw progress in PlayerPrefs through a lazily created single instance. Claimed ids are
 * stored as flags keyed by "newWithdraw" plus the id, and GetWDList returns only the configs from
 * MyGameInfo whose ids are not yet flagged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

public class NewWithdrawData
{
    private static NewWithdrawData mInstance;

    List<EasyExcelGenerated.NewWithdrawConfig> retConfig;

    public static NewWithdrawData instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new NewWithdrawData();
            }
            return mInstance;
        }
    }

    public string FristLoginTime
    {
        // If the key has never been set, this returns DateTime.MinValue in string form.
        get { return PlayerPrefs.GetString("FristLoginTime", DateTime.MinValue.ToString()); }
        set { PlayerPrefs.SetString("FristLoginTime", value); }
    }

    public bool IsIDGet(int id)
    {
        // Any nonzero stored value counts as claimed; SetIdGet writes 1.
        if (PlayerPrefs.GetInt("newWithdraw" + id, 0) == 0)
        {
            return false;
        }
        return true;
    }

    public void SetIdGet(int id)
    {
        PlayerPrefs.SetInt("newWithdraw" + id, 1);
    }

    public float HaveGold
    {
        get { return PlayerPrefs.GetFloat("HaveGold", 0); }
        set { PlayerPrefs.SetFloat("HaveGold", value); }
    }

    public List<EasyExcelGenerated.NewWithdrawConfig> GetWDList()
    {
        List<EasyExcelGenerated.NewWithdrawConfig> configs = MyGameInfo.Instance.GetNewWDConfig();

        // Rebuilt on every call, so a list returned earlier stops being the one this field holds.
        retConfig = new List<EasyExcelGenerated.NewWithdrawConfig>();
        for (int i = 0; i < configs.Count; i++)
        {
            if (!IsIDGet(configs[i].id))
            {
                retConfig.Add(configs[i]);
            }
        }
        return retConfig;
    }
}
