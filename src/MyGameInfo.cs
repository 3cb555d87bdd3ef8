/*
 * Keeps the player's saved game state in Unity PlayerPrefs behind properties, saves the bonus
 * leaderboard lists through BayatGames SaveGame, and reads spreadsheet config rows through an
 * EEDataManager. OnInit loads the configs and re-applies the stored gold so the grade and its
 * config are set. When the server clock reports success it runs UpdateDate, which does the
 * once-a-day counter reset if the stored dividend date falls on another calendar day. Many setters
 * have side effects that callers depend on: Golds recomputes the grade and raises UpdataGolds,
 * MyPigs moves the daily and total counts and appends a leaderboard entry, TodayVideos advances
 * LoginNum, the IsWD setters clear LoginNum, and DayLotteryTime counts draws. UpdateNewWD derives
 * task-group progress and the NewWdHint flag from those stored values.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Text;
using SysRandom = System.Random;
using UniRx;
using EasyExcelGenerated;
using EasyExcel;

/// <summary>
/// Reached through the Util.Singleton base. Plain fields below live only in memory and start from
/// their initial values on each launch, while the properties read and write PlayerPrefs on every
/// access.
/// </summary>
public class MyGameInfo : Util.Singleton<MyGameInfo>
{
    /// <summary>
    /// OnInit calls Load on this before the first config lookup it makes, so every Get and GetList
    /// in this class expects OnInit to have run.
    /// </summary>
    public readonly EEDataManager _eeDataManager = new EEDataManager();
    /// <summary>
    /// One generator shared by GetHongbao, UpdateDividendList and AddOne.
    /// </summary>
    System.Random random = new System.Random();
    public float[] bigHongbaos = new float[] { 66.66f, 18.88f };//0.01~66.66红包必现 18.88~66红包 

    bool isDebugUM = true;          //是否开启日志

    /// <summary>
    /// Filled on the first GetHongbao call and then reused for the rest of the session.
    /// </summary>
    List<HongBaoConfig> mlist;
    /// <summary>
    /// Set by GetHongbao to the row whose Section range holds the current gold; it keeps its
    /// previous value when no row matches.
    /// </summary>
    public HongBaoConfig hbConfig;
    /// <summary>
    /// Static and true at start; OnInit clears it five seconds after it runs.
    /// </summary>
    public static bool isVedioing = true;   //广告正在播放

    public bool isSHUCAI = false;   //输财神弹窗开关
    /// <summary>
    /// Both level limits below are replaced by UpdateDate from the level config row with id -1:
    /// tileList[1] becomes maxLevel and tileList[0] becomes startRandomLevel.
    /// </summary>
    public int maxLevel = 30;       //最高关卡
    public int startRandomLevel = 20;       //开始随机关卡
    public float levelTime = 60f;            //每关60秒
    public float addTime = 5f;              //每次消除加入的时间
    /// <summary>
    /// Zero means not yet computed. UpdateGrade only yields 1 to 8, so the first Golds write always
    /// differs and loads gradeConfig.
    /// </summary>
    public int grade = 0;            //游戏难度
    public HongBaoConfig gradeConfig;
    /// <summary>
    /// Starts as device time; UpdateDate swaps in GameClock time, which the daily reset and
    /// IsPhoneSigin compare against.
    /// </summary>
    public DateTime today = DateTime.Now;

    public bool isPan = false;          //是否开启转盘功能

    #region 提现界面

    public float currHongbao = 0.3f;        //提现所填数额
    public int currHongbaoType = -1;  //0:新手红包 1.最佳手气 2.冲刺大额红包 3.非满级正常概率 4.满级正常概率

    /// <summary>
    /// When DayLotteryTime reaches this value, LotteryHint is switched off.
    /// </summary>
    public int maxLottery = 10;     //每日抽奖次数
    public bool isFengHong = true;                  //是否开启提现界面的分红功能

    #endregion


    #region 提现界面的分红数据

    /// <summary>
    /// Rebuilt by UpdateDividendList and reloaded from SaveGame by AddOne; the three lists are
    /// filled together so index i of each describes one entry.
    /// </summary>
    List<int> dividendlist; //数量
    List<int> iDlist;       //ID
    List<int> headlist;     //头像

    /// <summary>
    /// UpdateDividendList sets this to true when the player's own count is above zero; nothing in
    /// this class sets it back.
    /// </summary>
    public bool haveP = false;      //是否出金

    public DateTime HongBaoYuData = DateTime.MinValue;
    public DateTime TurntableData = DateTime.MinValue;
    public bool haveVideoing = false;//广告是否播放
    public bool isWining = false;//是否赢得了战斗
    public int closeNum = 0;     //今日可做的关闭p

    #endregion


    #region 主页需要判断新人红包或者红包雨

    public int taskLevel = 20;  //获得图钉挑战 解锁 闪烁 提示
    public int dayLevel = 20;   //每日挑战 解锁 闪烁 提示
    public int dayLogin = 7;    //连续登录 解锁 闪烁 提示
    public int allLevel = 500;  //累计过关 图鉴
    public int allSigin = 30;   //累计登录
    public int loginDaysWD = 30;   //累计登录
    public int dayVideos = 20;  //每日看视频 提示


    public List<int> debrisList = new List<int> { 5, 10, 5, 10, 5, 10, 20, };//碎片增值
    public int haveDebris = 65;//可以获得碎片的概率


    /// <summary>
    /// Starts true; the DayLotteryTime setter turns it off.
    /// </summary>
    public ReactiveProperty<bool> LotteryHint = new ReactiveProperty<bool>(true);

    #endregion


    #region 新提现任务

    /// <summary>
    /// Recomputed from scratch on each UpdateNewWD call.
    /// </summary>
    public ReactiveProperty<bool> NewWdHint = new ReactiveProperty<bool>();
    /// <summary>
    /// Loaded on the first UpdateNewWD call and reused afterwards.
    /// </summary>
    public List<Money12> newMenConfigs = null;

    /// <summary>
    /// UpdateNewWD resets this to 1 and then counts up completed task groups.
    /// </summary>
    public int currPropDay = 1;         //当前进度

    public int onlineDays = 30;             //解锁
    public int wdLevel = 5000;           //脱离新手期金额
    public int daySiginTimes = 20;      //四个任务展示

    #endregion




    #region 提现红包开启

    /// <summary>
    /// Pulsed by the OpenRedNum setter rather than left set.
    /// </summary>
    public ReactiveProperty<bool> NewRedOpenHint = new ReactiveProperty<bool>();

    public int limitTime = 60;          //限制领取间隔

    #endregion




    /// <summary>
    /// Signature shared by the three events; each is raised only after a null check, so having no
    /// subscribers is allowed.
    /// </summary>
    public delegate void ChangeGolds();

    public event ChangeGolds UpdataGolds;
    public event ChangeGolds UpdataHint;//提现界面红包提示
    public event ChangeGolds UpdataPig;//提现界面红包提示

    /// <summary>
    /// Order matters here: Load must come before the Golds write, because UpdateGrade inside that
    /// setter calls GetGradeConfig.
    /// </summary>
    public void OnInit()
    {
        _eeDataManager.Load();
        // Reassigning the stored value runs the setter, which computes grade and gradeConfig from
        // saved gold and notifies listeners.
        Golds = Golds;
        // The drawn amount is discarded; the call is made so that mlist and hbConfig are filled.
        GetHongbao();
        Observable.Timer(System.TimeSpan.FromSeconds(5)).Subscribe(_ =>
        {
            isVedioing = false;
        });
        // Date logic has to use server time. If that is not ready yet, it waits for the flag
        // instead.
        if (GameClock.ServerTimeSuccess.Value)
        {
            UpdateDate();
        }
        else
        {
            // A UniRx ReactiveProperty replays its current value on subscribe, so the first
            // callback sees false. UpdateDate then runs on each later true.
            GameClock.ServerTimeSuccess.Subscribe(value =>
            {
                if (value)
                {
                    UpdateDate();
                }
            });
        }

        if (isDebugUM)
        {
            UMCheck.Init();
        }
    }

    /// <summary>
    /// Runs the daily reset against server time and refreshes the level limits from config.
    /// DividendData holds the date of the last reset.
    /// </summary>
    void UpdateDate()
    {
        today = GameClock.GetGameTime;
        // A stored date exists: the same calendar day means the reset already ran today; any other
        // day resets the daily counters and TodayWD.
        if (DividendData != DateTime.MinValue.ToString())
        {
            var lastDate = Convert.ToDateTime(DividendData);
            if (IsOneDay(today, lastDate))
            {

            }
            else
            {
                UpdateDividendDate();
                TodayWD = 0;
            }
        }
        else
        {
            // The default MinValue date can never be today, so on first run this branch only
            // stamps today through InitDividendDate and clears no counters.
            if (!IsOneDay(today, Convert.ToDateTime(DividendData)))
                InitDividendDate();
        }

        // Row id -1 of the level sheet serves as a settings row, not a level.
        var lConfig = GetLevelConfig(-1);
        maxLevel = lConfig.tileList[1];
        startRandomLevel = lConfig.tileList[0];
    }

    /// <summary>
    /// Stored as a float. The setter saves first, then recomputes the grade, then notifies, so
    /// listeners see the new grade.
    /// </summary>
    public float Golds               //游戏币
    {
        get
        {
            return PlayerPrefs.GetFloat("golds", 0);
        }
        set
        {
            PlayerPrefs.SetFloat("golds", value);
            UpdateGrade(value);
            if (UpdataGolds != null)
                UpdataGolds();
        }
    }

    public int currHBID     //获取现在提取红包的档次
    {
        get
        {
            return PlayerPrefs.GetInt("currHBID", 0);
        }
        set
        {
            PlayerPrefs.SetInt("currHBID", value);
        }
    }

    public int HintGolds               //临时保存的游戏币  用于判断奖励是否发放
    {
        get
        {
            return PlayerPrefs.GetInt("hgolds", 0);
        }
        set
        {
            PlayerPrefs.SetInt("hgolds", value);
        }
    }

    /// <summary>
    /// Capped at 3 on write with no lower bound; writing 5 stores 3.
    /// </summary>
    public int keys
    {
        get
        {
            return PlayerPrefs.GetInt("keys", 0);
        }
        set
        {
            if (value > 3)
                value = 3;
            PlayerPrefs.SetInt("keys", value);
        }
    }

    public int KeyProgress                  //钥匙的进度
    {
        get
        {
            return PlayerPrefs.GetInt("keyPro", 0);
        }
        set
        {
            PlayerPrefs.SetInt("keyPro", value);
        }
    }

    /// <summary>
    /// Capped at 100 before saving, and UpdataPig is raised on every write, even one that changes
    /// nothing.
    /// </summary>
    public int PigProgress              //存钱罐的进度
    {
        get
        {
            return PlayerPrefs.GetInt("PigPro", 0);
        }
        set
        {
            if (value > 100)
                value = 100;
            PlayerPrefs.SetInt("PigPro", value);
            if (UpdataPig != null)
                UpdataPig();
        }
    }

    public int PigVideo              //存钱罐的观看视频进度
    {
        get
        {
            return PlayerPrefs.GetInt("PigVideo", 0);
        }
        set
        {
            PlayerPrefs.SetInt("PigVideo", value);
        }
    }

    /// <summary>
    /// Defaults to 1, while playerLevel below defaults to 0 for a player who has cleared nothing.
    /// </summary>
    public int currLevel            //当前选择的level
    {
        get
        {
            return PlayerPrefs.GetInt("currLevel", 1);
        }
        set
        {
            PlayerPrefs.SetInt("currLevel", value);
        }
    }

    public int playerLevel  //当前最高通关level
    {
        get
        {
            return PlayerPrefs.GetInt("playerLevel", 0);
        }
        set
        {
            PlayerPrefs.SetInt("playerLevel", value);
        }
    }

    /// <summary>
    /// Keeps only the best star count per level and adds the gain to AllGetStars. Example: stored
    /// 1, SetLevelStar(level, 3) adds 2 and stores 3; a later call with 2 returns without changes.
    /// </summary>
    public void SetLevelStar(int level, int stars)
    {
        int lastStars = GetLevelStar(level);
        if (stars <= lastStars)
        {
            return;
        }
        AllGetStars += stars - lastStars;
        PlayerPrefs.SetInt("levelStar" + level, stars);
    }

    public int GetLevelStar(int level)
    {
        return PlayerPrefs.GetInt("levelStar" + level, 0);
    }

    /// <summary>
    /// A running sum kept by SetLevelStar; writing it directly puts it out of step with the
    /// per-level keys.
    /// </summary>
    public int AllGetStars
    {
        get
        {
            return PlayerPrefs.GetInt("allStars", 0);
        }
        set
        {
            PlayerPrefs.SetInt("allStars", value);
        }
    }

    public HongBaoConfig GetGradeConfig(int grade)
    {
        return _eeDataManager.Get<HongBaoConfig>(grade);
    }
    public TurntableConfig GetTurntableConfig(int id)
    {
        return _eeDataManager.Get<TurntableConfig>(id);
    }
    public LevelsConfig GetLevelConfig(int level)
    {
        return _eeDataManager.Get<LevelsConfig>(level);
    }
    public List<NewWithdrawConfig> GetNewWDConfig()
    {
        return _eeDataManager.GetList<NewWithdrawConfig>();
    }


    /// <summary>
    /// 震动开关  0开1关
    /// </summary>
    public int IsVibrator
    {
        get
        {
            return PlayerPrefs.GetInt("vibrator", 0);
        }
        set
        {
            PlayerPrefs.SetInt("vibrator", value);
        }
    }
    /// <summary>
    /// 是否第一次打开游戏0是 1有
    /// </summary>
    public int IsFristLogin
    {
        get
        {
            return PlayerPrefs.GetInt("fristLogin", 0);
        }
        set
        {
            PlayerPrefs.SetInt("fristLogin", value);
        }
    }

    /// <summary>
    /// Returns false only on the first call for a given id on each calendar day, recording the time
    /// so that later calls that day return true. A never-set key parses as MinValue and counts as
    /// another day. It uses device time, not the game clock.
    /// </summary>
    public bool IsClick(int clickId)
    {
        string data = PlayerPrefs.GetString("click" + clickId, DateTime.MinValue.ToString());
        if (!IsOneDay(DateTime.Now, DateTime.Parse(data)))
        {
            PlayerPrefs.SetString("click" + clickId, DateTime.Now.ToString());
            return false;
        }
        return true;
    }
    /// <summary>
    /// Compares calendar dates only: 23:59 on one day and 00:01 the next day are not the same day.
    /// </summary>
    public bool IsOneDay(DateTime t1, DateTime t2)
    {
        return t1.Year == t2.Year && t1.Month == t2.Month && t1.Day == t2.Day;
    }
    /// <summary>
    /// True when t1 falls on a later date than t2 and less than 1.5 days have passed. Example: Mon
    /// 22:00 to Tue 08:00 is 0.42 days and gives true; Mon 08:00 to Tue 23:00 is 1.625 days and
    /// gives false.
    /// </summary>
    bool IsContinuousDay(DateTime t1, DateTime t2)
    {
        TimeSpan time = t1 - t2;
        return !IsOneDay(t1, t2) && time.TotalDays > 0 && time.TotalDays < 1.5;

    }

    /// <summary>
    /// Maps gold to grade bands 1 to 8. Example: 80 falls in [75.5, 82) and gives 2; 99.5 or more
    /// gives 8, and so does negative gold, since it fails every range and reaches the else branch.
    /// The config is only reloaded when the band changes.
    /// </summary>
    void UpdateGrade(float gold)
    {
        int tempGrade;
        if (gold >= 0 && gold < 75.5f)
        {
            tempGrade = 1;
        }
        else if (gold >= 75.5f && gold < 82f)
        {
            tempGrade = 2;
        }
        else if (gold >= 82f && gold < 86.5f)
        {
            tempGrade = 3;
        }
        else if (gold >= 86.5f && gold < 91f)
        {
            tempGrade = 4;
        }
        else if (gold >= 91f && gold < 94.5f)
        {
            tempGrade = 5;
        }
        else if (gold >= 94.5f && gold < 97f)
        {
            tempGrade = 6;
        }
        else if (gold >= 97f && gold < 99.5f)
        {
            tempGrade = 7;
        }
        else
        {
            tempGrade = 8;
        }

        if (tempGrade != grade)
        {
            grade = tempGrade;
            gradeConfig = GetGradeConfig(grade);
        }
    }

    /// <summary>
    /// 每天红包的数值
    /// </summary>
    public float GetHongbao()
    {
        if (mlist == null)
            mlist = _eeDataManager.GetList<HongBaoConfig>();
        float myGold = Golds;
        float[] sectionData;
        float min = 0f;
        float max = 0f;
        for (int i = 0; i < mlist.Count; i++)
        {
            sectionData = mlist[i].Section;
            if (sectionData[0] <= myGold && myGold < sectionData[1])
            {
                min = mlist[i].Min;
                max = mlist[i].Max;
                hbConfig = mlist[i];
                break;
            }
        }

        // Next's upper bound is exclusive, hence the +1. Example: Min 0.3 and Max 0.5 give
        // Next(30, 51), so the result is 0.30 to 0.50. With no matching row, min and max stay 0,
        // Next(0, 1) returns 0, and the clamp below makes it 0.01.
        int t = random.Next((int)(min * 100), (int)(max * 100) + 1);
        if (t < 1)
            t = 1;
        return t / 100f;

    }

    /// <summary>
    /// 红包数值的一半，最少0.01
    /// </summary>
    public float GetHongbaoHalf()
    {
        // Truncates to whole cents: 0.35 gives 17.5 cents, which becomes 17 and then 0.17; 0.01
        // truncates to 0 and is raised to 0.01.
        float half = (int)(GetHongbao() / 2f * 100f) / 100f;
        if (half < 0.01f)
            half = 0.01f;
        return half;
    }

    /// <summary>
    /// 是否有新的任务
    /// </summary>
    public int haveNewHongbao
    {
        get
        {
            return PlayerPrefs.GetInt("haveNewHongbao");
        }
        set
        {
            PlayerPrefs.SetInt("haveNewHongbao", value);
        }
    }

    /// <summary>
    /// 获取红包雨能够掉落的红包个数
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetAnimNum(int id)
    {
        // A per-id counter with default 0; SetAnimNum adds one and ReduceAnimNum subtracts one
        // with no lower limit, so it can go below zero.
        return PlayerPrefs.GetInt("anim" + id);
    }

    /// <summary>
    /// 记录红包雨的红包掉落数量
    /// </summary>
    /// <param name="id"></param>
    public void SetAnimNum(int id)
    {
        PlayerPrefs.SetInt("anim" + id, PlayerPrefs.GetInt("anim" + id) + 1);
    }

    /// <summary>
    /// 减少红包雨掉落数量
    /// </summary>
    /// <param name="id"></param>
    public void ReduceAnimNum(int id)
    {
        PlayerPrefs.SetInt("anim" + id, PlayerPrefs.GetInt("anim" + id) - 1);
    }

    /// <summary>
    /// 一周登录奖励
    /// </summary>
    public int SignNum
    {
        get
        {
            return PlayerPrefs.GetInt("SignNum", 0);
        }
        set
        {
            PlayerPrefs.SetInt("SignNum", value);
        }
    }

    /// <summary>
    /// 简单的时间记录 签到红包雨
    /// </summary>
    public string SignData
    {
        get
        {
            return PlayerPrefs.GetString("SignData", DateTime.MinValue.ToString());
        }
        set
        {
            PlayerPrefs.SetString("SignData", value);
            // Writing the sign-in date raises UpdataHint so the red-packet hint can refresh.
            if (UpdataHint != null)
                UpdataHint();
        }
    }

    /// <summary>
    /// 是否可以签到
    /// </summary>
    public int canSigin
    {
        get
        {
            return PlayerPrefs.GetInt("cansignin");
        }
        set
        {
            PlayerPrefs.SetInt("cansignin", value);
        }
    }

    /// <summary>
    /// 简单的时间记录 登录奖励
    /// </summary>
    public string FirstLoginData
    {
        get
        {
            return PlayerPrefs.GetString("FirstLoginData", DateTime.MinValue.ToString());
        }
        set
        {
            PlayerPrefs.SetString("FirstLoginData", value);
        }
    }

    /// <summary>
    /// 月卡红包奖励
    /// </summary>
    public int LuckyTimes
    {
        get
        {
            return PlayerPrefs.GetInt("luckys", 0);
        }
        set
        {
            PlayerPrefs.SetInt("luckys", value);
        }
    }
    /// <summary>
    /// 存钱罐奖励
    /// </summary>
    public int PigTimes
    {
        get
        {
            return PlayerPrefs.GetInt("PigTimes", 15);
        }
        set
        {
            PlayerPrefs.SetInt("PigTimes", value);
        }
    }

    /// <summary>
    /// 简单的时间记录 月卡红包奖励
    /// </summary>
    public string LuckyData
    {
        get
        {
            return PlayerPrefs.GetString("LuckyData", DateTime.MinValue.ToString());
        }
        set
        {
            PlayerPrefs.SetString("LuckyData", value);
        }
    }

    #region 分红界面

    /// <summary>
    /// 上次收益
    /// </summary>
    public float lastEarnings
    {
        get
        {
            return PlayerPrefs.GetFloat("lastEarnings", 0);
        }
        set
        {
            PlayerPrefs.SetFloat("lastEarnings", value);
        }
    }

    /// <summary>
    /// 历史累积收益
    /// </summary>
    public float HistoryEarnings
    {
        get
        {
            return PlayerPrefs.GetFloat("HistoryEarnings", 0);
        }
        set
        {
            PlayerPrefs.SetFloat("HistoryEarnings", value);
        }
    }

    /// <summary>
    /// 每日收益
    /// </summary>
    public float dayEarnings
    {
        get
        {
            return PlayerPrefs.GetFloat("dayEarnings", 0);
        }
        set
        {
            PlayerPrefs.SetFloat("dayEarnings", value);
        }
    }

    /// <summary>
    /// 累计加入猪猪数量
    /// </summary>
    public int AllPigs
    {
        get
        {
            return PlayerPrefs.GetInt("AllPigs", 0);
        }
        set
        {
            PlayerPrefs.SetInt("AllPigs", value);
        }
    }

    /// <summary>
    /// 玩家带入猪猪数量
    /// </summary>
    public int MyPigs
    {
        get
        {
            return PlayerPrefs.GetInt("MyPigs", 0);
        }
        set
        {
            // The deltas are read from the old stored value before it is overwritten. Example:
            // stored 2, set 5, so DayPigs and AllPigs each gain 3; a lower value subtracts the
            // same way.
            DayPigs += value - PlayerPrefs.GetInt("MyPigs");
            AllPigs += value - PlayerPrefs.GetInt("MyPigs");
            PlayerPrefs.SetInt("MyPigs", value);
            // Appends the new total as a fresh leaderboard entry after the value is saved.
            AddOne();
        }
    }

    /// <summary>
    /// 每日红包计算奖励
    /// </summary>
    public int DayPigs
    {
        get
        {
            return PlayerPrefs.GetInt("DayPigs", 0);
        }
        set
        {
            PlayerPrefs.SetInt("DayPigs", value);
        }
    }

    /// <summary>
    /// 每日更分红换时间 
    /// </summary>
    public string DividendData
    {
        // Date of the last daily reset; the MinValue default is what UpdateDate treats as never
        // reset.
        get
        {
            return PlayerPrefs.GetString("DividendData", DateTime.MinValue.ToString());
        }
        set
        {
            PlayerPrefs.SetString("DividendData", value);
        }
    }

    /// <summary>
    /// 分红的假玩家id
    /// </summary>
    public int PlayerID
    {
        get
        {
            return PlayerPrefs.GetInt("PlayerID");
        }
        set
        {
            PlayerPrefs.SetInt("PlayerID", value);
        }
    }

    /// <summary>
    /// 存储假的分红数据
    /// </summary>
    public void InitDividendDate()
    {
        Debug.Log("InitDividendDate");
        DividendData = today.ToString();
        UMManager.SendEvent("signin_num", SignNum.ToString());
    }

    /// <summary>
    /// 刷新分红
    /// </summary>
    public void UpdateDividendDate()
    {
        DividendData = today.ToString();
        TodayLevels = 0;
        LuckyTimes = 0;
        TodayVideos = 0;
        OnLineDays++;
        DayLotteryTime = 0;
        if (SignNum >= 7)
            SignNum = 0;
        if (!IsOneDay(today, Convert.ToDateTime(LoginData).AddDays(1)))
            LoginNum = 0;
        UMManager.SendEvent("signin_num", SignNum.ToString());
    }

    /// <summary>
    /// 每日只创建一次数据
    /// </summary>
    public void UpdateDividendList()
    {
        dividendlist = new List<int>();
        iDlist = new List<int>();
        headlist = new List<int>();
        int allpig = DayPigs;
        int tempall = allpig;
        int myp = MyPigs;
        if (myp > 0)
        {
            // If MyPigs exceeds DayPigs, the remainder goes negative and the loop below adds
            // nothing.
            allpig -= myp;
            dividendlist.Add(myp);
            iDlist.Add(random.Next(1000000, 9000000));
            headlist.Add(random.Next(1, 21));
            haveP = true;
        }
        while (allpig > 0)
        {
            int ti = random.Next(1, allpig + 1);
            // For totals above 20, each entry is capped at a tenth of the total. Example: DayPigs
            // 100 and MyPigs 10 leave 90, drawn in pieces of at most 10, so at least nine more
            // entries. A total of 20 or less has no cap and one draw may take it all.
            if (tempall > 20)
            {
                if (ti > tempall / 10)
                    ti = tempall / 10;
            }
            dividendlist.Add(ti);
            iDlist.Add(random.Next(1000000, 9000000));
            headlist.Add(random.Next(1, 21));
            allpig -= ti;
            // Checked after each add, so the list stops at 21 entries at most even if some
            // remainder is left.
            if (dividendlist.Count > 20)
                allpig = -1;
        }
        // Only the amount list is sorted, largest first; the id and head lists keep insertion
        // order.
        dividendlist.Sort((x, y) =>
        {
            return -x.CompareTo(y);
        });
        BayatGames.SaveGamePro.SaveGame.Save<List<int>>("fengHongNum", dividendlist);
        BayatGames.SaveGamePro.SaveGame.Save<List<int>>("fengHongId", iDlist);
        BayatGames.SaveGamePro.SaveGame.Save<List<int>>("fengHongHead", headlist);
    }

    /// <summary>
    /// 加入了红包 需要增加一个
    /// </summary>
    void AddOne()
    {
        // Reads the keys UpdateDividendList saves. The new entry is appended after that sort, so
        // it sits at the end of the amount list.
        dividendlist = BayatGames.SaveGamePro.SaveGame.Load<List<int>>("fengHongNum");
        iDlist = BayatGames.SaveGamePro.SaveGame.Load<List<int>>("fengHongId");
        headlist = BayatGames.SaveGamePro.SaveGame.Load<List<int>>("fengHongHead");
        dividendlist.Add(MyPigs);
        iDlist.Add(random.Next(1000000, 9000000));
        headlist.Add(random.Next(1, 21));
        BayatGames.SaveGamePro.SaveGame.Save<List<int>>("fengHongNum", dividendlist);
        BayatGames.SaveGamePro.SaveGame.Save<List<int>>("fengHongId", iDlist);
        BayatGames.SaveGamePro.SaveGame.Save<List<int>>("fengHongHead", headlist);
    }

    /// <summary>
    /// 是否有新的分红任务
    /// </summary>
    public int haveFengHong
    {
        get
        {
            return PlayerPrefs.GetInt("haveFengHong");
        }
        set
        {
            PlayerPrefs.SetInt("haveFengHong", value);
        }
    }

    #endregion

    /// <summary>
    /// 登录时间记录，一次登录 ，连续登录
    /// </summary>
    public string LoginData
    {
        get
        {
            return PlayerPrefs.GetString("LoginData", DateTime.MinValue.ToString());
        }
        set
        {
            PlayerPrefs.SetString("LoginData", value);
        }
    }

    /// <summary>
    /// 填入提现次数
    /// </summary>
    public void SetWithdrawHistory(string n, int times)
    {
        PlayerPrefs.SetInt(n + "tx", times);
    }
    /// <summary>
    /// 获取提现次数
    /// </summary>
    public int GetWithdrawHistory(string n)
    {
        return PlayerPrefs.GetInt(n + "tx", 0);
    }

    /// <summary>
    /// 每日完成任务数
    /// </summary>
    public int TodayLevels
    {
        get
        {
            return PlayerPrefs.GetInt("TodayLevels");
        }
        set
        {
            PlayerPrefs.SetInt("TodayLevels", value);
        }
    }
    /// <summary>
    /// 拥有的提示数量
    /// </summary>
    public int HintNum
    {
        // New players start with 3 of this and of UpdateNum and WDNum below.
        get
        {
            return PlayerPrefs.GetInt("HintNum", 3);
        }
        set
        {
            PlayerPrefs.SetInt("HintNum", value);
        }
    }
    /// <summary>
    /// 拥有的打乱重排数量
    /// </summary>
    public int UpdateNum
    {
        get
        {
            return PlayerPrefs.GetInt("UpdateNum", 3);
        }
        set
        {
            PlayerPrefs.SetInt("UpdateNum", value);
        }
    }

    public int WDNum
    {
        get
        {
            return PlayerPrefs.GetInt("WDNum", 3);
        }
        set
        {
            PlayerPrefs.SetInt("WDNum", value);
        }
    }
    /// <summary>
    /// 是否有了偏爱的红包档位
    /// </summary>
    public int IsPB
    {
        get
        {
            return PlayerPrefs.GetInt("IsPB", 0);
        }
        set
        {
            PlayerPrefs.SetInt("IsPB", value);
        }
    }
    /// <summary>
    /// 喜欢的红包档位观看视频次数
    /// </summary>
    public int PBVideoNum
    {
        get
        {
            return PlayerPrefs.GetInt("PBVideoNum", 0);
        }
        set
        {
            PlayerPrefs.SetInt("PBVideoNum", value);
        }
    }
    /// <summary>
    /// 下次登录法师是否显示默认的弹屏
    /// </summary>
    public int IsPBDefult
    {
        get
        {
            return PlayerPrefs.GetInt("IsPBDefult", 0);
        }
        set
        {
            PlayerPrefs.SetInt("IsPBDefult", value);
        }
    }
    /// <summary>
    /// 累计观看视频次数
    /// </summary>
    public int AllVideo
    {
        get
        {
            return PlayerPrefs.GetInt("AllVideo", 0);
        }
        set
        {
            PlayerPrefs.SetInt("AllVideo", value);
            // Every write also pushes the new total through WeChatContral, and the callback's
            // result is ignored.
            WeChatContral.Instance.PushCoins(0, 0, value, null, 0, (b) => { });
        }
    }
    /// <summary>
    /// 每日提现次数
    /// </summary>
    public int TodayWD
    {
        get
        {
            return PlayerPrefs.GetInt("TodayWD", 0);
        }
        set
        {
            PlayerPrefs.SetInt("TodayWD", value);
        }
    }
    /// <summary>
    /// 拥有的提现次数
    /// </summary>
    public int HaveWDTimes
    {
        get
        {
            return PlayerPrefs.GetInt("HaveWDTimes", 0);
        }
        set
        {
            PlayerPrefs.SetInt("HaveWDTimes", value);
        }
    }

    public List<T> GetConfigList<T>() where T : EERowData
    {
        return _eeDataManager.GetList<T>();
    }

    /// <summary>
    /// 每日看视频的次数
    /// </summary>
    public int TodayVideos
    {
        get
        {
            return PlayerPrefs.GetInt("TodayVideos", 0);
        }
        set
        {
            // LoginNum rises only when the value equals dayVideos exactly. With writes stepping by
            // one this happens once a day, since the daily reset sets TodayVideos to 0; jumping
            // past 20 skips it, and writing 20 again adds again.
            PlayerPrefs.SetInt("TodayVideos", value);
            if (value == dayVideos)
                LoginNum++;
        }
    }
    /// <summary>
    /// 今日是第几天登录
    /// </summary>
    public int LoginNum
    {
        get
        {
            return PlayerPrefs.GetInt("LoginNum", 0);
        }
        set
        {
            PlayerPrefs.SetInt("LoginNum", value);
        }
    }

    /// <summary>
    /// 一是否有过提现记录
    /// </summary>
    public int IsWD100
    {
        get
        {
            return PlayerPrefs.GetInt("IsWD100", 0);
        }
        set
        {
            PlayerPrefs.SetInt("IsWD100", value);
            // Any write clears LoginNum, including a write of 0; the same holds for IsWD150 and
            // IsWD200.
            LoginNum = 0;//只要有提现就隔天重置
        }
    }
    /// <summary>
    /// 0.5是否有过提现记录
    /// </summary>
    public int IsWD150
    {
        get
        {
            return PlayerPrefs.GetInt("IsWD150", 0);
        }
        set
        {
            PlayerPrefs.SetInt("IsWD150", value);
            LoginNum = 0;//只要有提现就隔天重置
        }
    }
    /// <summary>
    /// 二是否有过提现记录
    /// </summary>
    public int IsWD200
    {
        get
        {
            return PlayerPrefs.GetInt("IsWD200", 0);
        }
        set
        {
            PlayerPrefs.SetInt("IsWD200", value);
            LoginNum = 0;//只要有提现就隔天重置
        }
    }

    /// <summary>
    /// 碎片数量
    /// </summary>
    public int HaveDebris
    {
        get
        {
            return PlayerPrefs.GetInt("HaveDebris", 0);
        }
        set
        {
            PlayerPrefs.SetInt("HaveDebris", value);
        }
    }

    #region 手机摸一摸

    /// <summary>
    /// 摸一摸签到次数
    /// </summary>
    public int PhoneSiginTime
    {
        get
        {
            return PlayerPrefs.GetInt("PhoneSiginTime", 0);
        }
        set
        {
            PlayerPrefs.SetInt("PhoneSiginTime", value);
        }
    }

    /// <summary>
    /// 摸一摸签到事件
    /// </summary>
    public string PhoneDataTime
    {
        get
        {
            return PlayerPrefs.GetString("PhoneDataTime", DateTime.MinValue.ToString());
        }
        set
        {
            PlayerPrefs.SetString("PhoneDataTime", value);
        }
    }

    /// <summary>
    /// 是否摸一摸成功
    /// </summary>
    public bool IsPhoneSigin()
    {
        // True when the stored touch sign-in date is on the same calendar date as today, which
        // UpdateDate sets from the game clock.
        return IsOneDay(today, Convert.ToDateTime(PhoneDataTime));
    }

    #endregion

    /// <summary>
    /// 每日抽奖次数
    /// </summary>
    public int DayLotteryTime
    {
        get
        {
            return PlayerPrefs.GetInt("DayLotteryTime", 0);
        }
        set
        {
            PlayerPrefs.SetInt("DayLotteryTime", value);
            // LotteryHint is only ever switched off here. Each write above zero also adds one to
            // AllLotteryTIme, so write once per draw; the daily reset to zero is no draw.
            if (value >= maxLottery)
                LotteryHint.Value = false;
            if (value > 0)
                AllLotteryTIme += 1;
        }
    }

    /// <summary>
    /// 全部抽奖次数
    /// </summary>
    public int AllLotteryTIme
    {
        get
        {
            return PlayerPrefs.GetInt("AllLotteryTIme", 0);
        }
        set
        {
            PlayerPrefs.SetInt("AllLotteryTIme", value);
        }
    }

    /// <summary>
    /// 当前任务进度  进度到itemcount就切换下一份任务  进度不会相互影响 
    /// 比如累计天数奖励作弊提前领取，前面8元任务进度会增加，但是前面8元任务也是0元领取可以是0.另外8个相同填报全部领取，这样不会托后面任务进度
    /// 可以提前完成所有任务来重置
    /// </summary>
    public float NewWDPro
    {
        get
        {
            return PlayerPrefs.GetFloat("NewWDPro", 0);
        }
        set
        {
            PlayerPrefs.SetFloat("NewWDPro", value);
        }
    }

    /// <summary>
    /// Defaults to 1 and gains one on each daily reset in UpdateDividendDate; UpdateNewWD uses it
    /// to limit how many task groups unlock.
    /// </summary>
    public int OnLineDays
    {
        get
        {
            return PlayerPrefs.GetInt("OnLineDays", 1);
        }
        set
        {
            PlayerPrefs.SetInt("OnLineDays", value);
            Debug.Log("OnLineDays" + value);
        }
    }

    //更新提现任务
    public void UpdateNewWD()
    {
        if (newMenConfigs == null)
            newMenConfigs = _eeDataManager.GetList<Money12>();
        // Cleared first so that each call rebuilds the flag from the current state.
        NewWdHint.Value = false;

        currPropDay = 1;
        // Counts fully claimed task groups, starting from one unlocked group. Each complete group
        // unlocks one more while OnLineDays is still above the count and the sheet has a next
        // group, so currPropDay never passes the sheet's day count. Groups are not required to
        // be consecutive. Example: OnLineDays 3 with groups 0 and 1 fully claimed gives
        // currPropDay 3.
        for (int i = 0; i < newMenConfigs.Count; i++)
        {
            bool task1 = IsNewWDGet(i, "levelTask");
            bool task2 = IsNewWDGet(i, "videoTask");
            bool task3 = IsNewWDGet(i, "cashTask");
            bool task4 = IsNewWDGet(i, "propTask");
            //任务组完成 且 累计登录天数影像进度
            if (task1 && task2 && task3 && task4 && OnLineDays > currPropDay && currPropDay < newMenConfigs.Count)
            {
                currPropDay++;
                Debug.Log("currPropDay" + currPropDay);
            }
        }
        // Only unlocked groups are checked. A group raises the hint when an unclaimed task's first
        // threshold is met: playerLevel against levelTask[0], AllVideo against videoTask[0],
        // AllLotteryTIme against propTask[0], Golds against cashTask[0]. The else-if chain stops
        // at the first match in a group, which is enough because the flag is only ever set to true
        // here.
        for (int i = 0; i < currPropDay; i++)
        {
            bool task1 = IsNewWDGet(i, "levelTask");
            bool task2 = IsNewWDGet(i, "videoTask");
            bool task3 = IsNewWDGet(i, "cashTask");
            bool task4 = IsNewWDGet(i, "propTask");
            if (!task1 && playerLevel >= newMenConfigs[i].levelTask[0])
            {
                NewWdHint.Value = true;
            }
            else if (!task2 && AllVideo >= newMenConfigs[i].videoTask[0])
            {
                NewWdHint.Value = true;
            }
            else if (!task4 && AllLotteryTIme >= newMenConfigs[i].propTask[0])//道具没有辅助提示
            {
                NewWdHint.Value = true;
            }
            else if (!task3 && Golds >= newMenConfigs[i].cashTask[0])
            {
                NewWdHint.Value = true;
            }
        }
    }
    /// <summary>
    /// Claim flags live under keys such as "0-levelTask"; GetNewTask writes 1 under the same key,
    /// and a missing key reads as not claimed.
    /// </summary>
    public bool IsNewWDGet(int id, string type)
    {
        return PlayerPrefs.GetInt(string.Format("{0}-{1}", id, type), 0) == 1;
    }
    public void GetNewTask(int id, string type)
    {
        PlayerPrefs.SetInt(string.Format("{0}-{1}", id, type), 1);
        Debug.Log(string.Format("{0}-{1}", id, type));
    }

    public int TodayVideoSigins
    {
        get
        {
            return PlayerPrefs.GetInt("TodayVideoSigins", 0);
        }
        set
        {
            PlayerPrefs.SetInt("TodayVideoSigins", value);
        }
    }

    public int HaveOnlineDays
    {
        get
        {
            return PlayerPrefs.GetInt("HaveOnlineDays", 0);
        }
        set
        {
            PlayerPrefs.SetInt("HaveOnlineDays", value);
        }
    }

    //开提现红包领取
    public bool IsNewRedGet(int id)
    {
        // Any nonzero value counts as claimed; GetNewRed writes 1.
        return PlayerPrefs.GetInt("IsNewRedGet" + id, 0) != 0;
    }
    public void GetNewRed(int id)
    {
        PlayerPrefs.SetInt("IsNewRedGet" + id, 1);
    }
    public int OpenRedNum
    {
        get
        {
            return PlayerPrefs.GetInt("OpenRedNum", 0);
        }
        set
        {
            PlayerPrefs.SetInt("OpenRedNum", value);
            // At 10 or more, the flag is set true and then false, so subscribers get a true
            // notification and the property ends false. A ReactiveProperty only notifies on a
            // changed value, so this lets each later write of 10 or more notify again.
            if (value >= 10)
            {
                NewRedOpenHint.Value = true;
                NewRedOpenHint.Value = false;
            }
        }
    }
    /// <summary>
    /// 简单的时间记录 红包限制领取
    /// </summary>
    public string LimitClickDataTime
    {
        get
        {
            return PlayerPrefs.GetString("LimitClickDataTime", DateTime.MinValue.ToString());
        }
        set
        {
            PlayerPrefs.SetString("LimitClickDataTime", value);
        }
    }
}
