/*
 * Keeps red-packet withdrawal progress as a singleton backed by two SaveGame records. One holds
 * the total video count and today's data; the other holds progress and withdrawal counts per quota
 * id. Construction loads the configs, restores or creates both records, starts a fresh day record
 * when the date has moved on, and saves. Each video adds random progress to every quota; each
 * withdrawal bumps a count and may mark the quota withdrawn today. Both pulse PanelNeedUpdate.
 */
using System.Collections.Generic;
using BayatGames.SaveGamePro;
using DG.Tweening;
using EasyExcelGenerated;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using System;

public class ShareRedSchduleData : Util.Singleton<ShareRedSchduleData>
{
    public DateTime EnterGameTime { get; set; }
    /// <summary>
    /// Set to false then true on each change, so subscribers get a fresh true even when the value
    /// was already true.
    /// </summary>
    public ReactiveProperty<bool> PanelNeedUpdate =new ReactiveProperty<bool>();
    public string LocalCommonDataKey = "ShareRedSchduleData_LocalCommonDataKey";
    public string DicDataKey = "ShareRedSchduleData_DicDataKey";
    public CommonData mCommonData;
    private DicData mDicData;
    public List<PocketMoney> redSectionConfigs;
    public List<PocketMoneyKey> redSchduleConfigs;
    public ShareRedSchduleData()
    {

        InitData();
    }

    /// <summary>
    /// Field initialisers run before the constructor body, so this is ready when InitData runs from
    /// the constructor.
    /// </summary>
    System.Random random = new System.Random();
    public void InitData()
    {
        EnterGameTime = GameClock.GetGameTime;
        // The config lists are loaded first because seeding a new dictionary record below iterates
        // redSchduleConfigs.
        redSectionConfigs = Util.Singleton<MyGameInfo>.Instance.GetConfigList<PocketMoney>();
        redSchduleConfigs = Util.Singleton<MyGameInfo>.Instance.GetConfigList<PocketMoneyKey>();

        Debug.Log("InitData");
        Debug.Log("EnterGameTime:" + EnterGameTime);
        mCommonData = SaveGame.Load<CommonData>(LocalCommonDataKey);
        if (mCommonData == null)
        {
            mCommonData = new CommonData();
        }
        if (mCommonData.MDaydata == null)
        {
            mCommonData.MDaydata = new DayData();
            mCommonData.MDaydata.LastUpdateTime = EnterGameTime;
            mCommonData.MDaydata.Dic_index_isWithdraw = new Dictionary<int, bool>();
            mCommonData.MDaydata.TodayRandomValue = TodayGetInfo();
        }
        else
        {
            var lastUpdateTime = mCommonData.MDaydata.LastUpdateTime;
            Debug.Log("lastUpdateTime:" + lastUpdateTime);
            // A later year, month or day than the last update starts a new day record. That resets
            // remaining videos and withdrawn flags and rolls a new display amount; for example, a
            // last update on 31 January and entry on 1 February differ by month.
            if (EnterGameTime.Year - lastUpdateTime.Year > 0 ||(EnterGameTime.Month - lastUpdateTime.Month>0) || (EnterGameTime.Day - lastUpdateTime.Day > 0))
            {
                mCommonData.MDaydata = new DayData();
                mCommonData.MDaydata.LastUpdateTime = EnterGameTime;
                mCommonData.MDaydata.Dic_index_isWithdraw = new Dictionary<int, bool>();
                mCommonData.MDaydata.TodayRandomValue = TodayGetInfo();
            }
        }

        mDicData = SaveGame.Load<DicData>(DicDataKey);
        if (mDicData == null)
        {
            // A new record seeds every configured quota id with zero progress and zero
            // withdrawals.
            mDicData = new DicData();
            mDicData.Dic_video_schdule = new Dictionary<int, float>();
            mDicData.DicWDHistory = new Dictionary<int, int>();
            for(int i=0;i<redSchduleConfigs.Count;i++)
            {
                mDicData.DicWDHistory.Add(redSchduleConfigs[i].QuotaId,0);
                mDicData.Dic_video_schdule.Add(redSchduleConfigs[i].QuotaId,0);
            }
        }
        else
        {
            var lastUpdateTime = mCommonData.MDaydata.LastUpdateTime;
            if (EnterGameTime.Year - lastUpdateTime.Year > 0 || (EnterGameTime.Month - lastUpdateTime.Month > 0) || (EnterGameTime.Day - lastUpdateTime.Day > 0))
            {
                for (int i = 0; i < mDicData.Dic_video_schdule.Count; i++)
                {
                    if (mDicData.Dic_video_schdule[i] > 100)
                        mDicData.Dic_video_schdule[i] = (mDicData.Dic_video_schdule[i] % 100);
                }
            }

        }
        SaveData();
    }



    public void SaveData()
    {
        SaveCommonData();
        SaveDicData();
    }

    public void SaveCommonData()
    {
        SaveGame.Save(LocalCommonDataKey, mCommonData);
    }


    public void SaveDicData()
    {
        SaveGame.Save(DicDataKey, mDicData);
    }

    /// <summary>
    /// The count for key always goes up, but today's flag is only written once it reaches the
    /// length of that row's GetMoneyKey, so with length 3 the third call sets it. The row is taken
    /// at position key - 1, so keys are 1-based positions in redSchduleConfigs.
    /// </summary>
    public void UpdateWithdrawInfo(int key, bool isWithdrawed)
    {
              if (mDicData.DicWDHistory.ContainsKey(key))
                {
                    mDicData.DicWDHistory[key]++;

                }
                else
                {
                    mDicData.DicWDHistory.Add(key, 1);

                }
                if (mCommonData.MDaydata.Dic_index_isWithdraw.ContainsKey(key))
                {
                    if (mDicData.DicWDHistory[key] >= redSchduleConfigs[key - 1].GetMoneyKey.Length)
                        mCommonData.MDaydata.Dic_index_isWithdraw[key] = isWithdrawed;
                }
                else
                {

                    if (mDicData.DicWDHistory[key] >= redSchduleConfigs[key - 1].GetMoneyKey.Length)
                        mCommonData.MDaydata.Dic_index_isWithdraw.Add(key, isWithdrawed);
                }
               SaveData();
        PanelNeedUpdate.Value = false;
        PanelNeedUpdate.Value = true;
    }
    public bool IsWithdrawed(int key)
    {
        bool isWithdrawed;
        // A key with no entry for today reads as false.
        mCommonData.MDaydata.Dic_index_isWithdraw.TryGetValue(key, out isWithdrawed);
        return isWithdrawed;
    }


    public void SetWithdraws()
    {

    }

    public void AddVideoNumbers(int addvalue)
    {
        mCommonData.MDaydata.RemainVideos--;
        mCommonData.Videos += 1;
        UpdateSchdule();
        SaveCommonData();
    }

    /// <summary>
    /// 更新进度
    /// </summary>
    void UpdateSchdule()
    {
        GetAddSchdules();
        PanelNeedUpdate.Value = false;
        PanelNeedUpdate.Value = true;
        SaveDicData();
    }

    void GetAddSchdules()
    {
        if (redSchduleConfigs.Count < 1)
            return;
        for (int i = 0; i < redSchduleConfigs.Count; i++)
        {
            // Sections are matched to a quota by QuotaId; a quota with none gains nothing and the
            // pass goes on to the next.
            var sections = redSectionConfigs.FindAll(x => x.QuotaId == redSchduleConfigs[i].QuotaId);
            Debug.Log("sections.Count:" + sections.Count);
            if (sections.Count < 1)
                continue;
            // Highest threshold first, so the first section at or below the current progress sets
            // the range: with thresholds 0, 50 and 90, progress 60 picks 50. If none is reached,
            // both bounds stay 0 and the gain is 0.
            sections.Sort((x, y) => -x.progressAlue.CompareTo(y.progressAlue));
            // A quota added to the config after the record was saved starts from zero.
            float nowSchdule;
            mDicData.Dic_video_schdule.TryGetValue(redSchduleConfigs[i].QuotaId, out nowSchdule);
            float min = 0, max = 0;
            for (int j = 0; j < sections.Count; j++)
            {
                if (nowSchdule >= sections[j].progressAlue)
                {
                    min = sections[j].min_a;
                    max = sections[j].max_a;
                    break;
                }
            }
            // Next excludes its upper bound, so min 1.5 and max 3 give Next(1500, 3000) and a gain
            // from 1.5 to 2.999.
            var add = random.Next((int)(min * 1000), (int)(max * 1000)) / 1000f;
            mDicData.Dic_video_schdule[redSchduleConfigs[i].QuotaId] = nowSchdule + add;
            // Reported on every pass while the stored progress is at or above 100.
            if (mDicData.Dic_video_schdule[redSchduleConfigs[i].QuotaId] >= 100)
                UmengDisMgr.Instance.CountOnPeoples("divident_withdraw_unclock", redSchduleConfigs[i].Value.ToString());
        }
    }
    public float GetNowSchdule(int key)
    {
        float value;
        mDicData.Dic_video_schdule.TryGetValue(key, out value);
        // Progress is stored on a 0 to 100 scale and returned as a fraction, so 45.5 gives 0.455;
        // unknown keys give 0.
        return value * 0.01f;
    }
    public int GetWDTimes(int key)
    {
        if (mDicData.DicWDHistory.ContainsKey(key))
            return mDicData.DicWDHistory[key];
        return 0;
    }

    public string TodayGetInfo()
    {
        // Unity's float Random.Range includes both ends, so the text runs from 200.00 to 230.00
        // followed by the yuan sign.
        return string.Format("{0}元", (UnityEngine.Random.Range(200f, 230f)).ToString("0.00"));
    }

    public class CommonData
    {
        public int Videos = 0;
        public DayData MDaydata;
    }
    public class DayData
    {
        public DateTime LastUpdateTime;
        public int RemainVideos = 20;
        public int MaxVideos = 20;
        public Dictionary<int, bool> Dic_index_isWithdraw;
        public string TodayRandomValue;
    }

    public class DicData
    {
        public Dictionary<int, float> Dic_video_schdule;
        public Dictionary<int, int> DicWDHistory;
    }

}
