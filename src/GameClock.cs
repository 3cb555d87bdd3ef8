using System.Threading;
using UnityEngine;
using UniRx;
using Useful;
//*  创建游戏时钟  *//
public class GameClock : MonoBehaviour
{
    private static System.Threading.Thread mClockThread;    // 时钟线程
    private static System.DateTime mServerTime;             // 服务器时间

#if UNITY_EDITOR
    private static bool IsUseLocalTime = false;
#else
     private static bool IsUseLocalTime = false;
#endif
    public static System.DateTime GetGameTime
    {
        get
        {
            if (IsUseLocalTime)
            {
                return System.DateTime.Now;
            }
            else
            {
                return new System.DateTime(year, month, day, hour, minute, second, millisecond);
            }
        }
    }

    public static ReactiveProperty<bool> ServerTimeSuccess = new ReactiveProperty<bool>(false);

    public static ReactiveProperty<bool> ServerTimeFaild = new ReactiveProperty<bool>(false);


    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        // 生成一个时钟发射机
        GameObject mClock = new GameObject("GameClock");
        mClock.AddComponent<GameClock>();
        DontDestroyOnLoad(mClock);
        MUniRxWWWRequest.AutoInit();
        CheckServerTime();
    }



    public static void CheckServerTime()
    {
        GetServerTime((time, success) =>
        {
            if (success == false)
            {
                ServerTimeFaild.Value = true;
                return;
            }
            Debug.Log("当前时间戳: " + time);
            if (!string.IsNullOrEmpty(time))
            {
                mServerTime = time.AutoCheckString().TryParseDouble().ConvertIntDateTime_millisecond();
                UnityEngine.Debug.LogError(mServerTime);
                InitGameTime();
                ServerTimeSuccess.Value = true;
            }
            else
            {
                ServerTimeFaild.Value = true;
            }
        });
    }


    /// <summary>
    /// 获取网络时间戳
    /// </summary>
    /// <returns></returns>
    static void GetServerTime(System.Action<string, bool> netSuccessed)
    {
        MUniRxWWWRequest.Instance.GetWWW("http://game.example/api/apps/game/timestamp.action", netSuccessed);
    }

    /// <summary>
    /// 开启游戏时钟
    /// </summary>
    static void StartRunGameClock()
    {
        if (mClockThread != null)
        {
            mClockThread.Abort();
        }
        mClockThread = new Thread(new ThreadStart(RunGame));
        mClockThread.Start();
    }

    // 记录游戏时间    

    static void RunGame()
    {
        System.DateTime mCurrenTime = mServerTime;
        millisecond = mCurrenTime.Millisecond;
        second = mCurrenTime.Second;
        minute = mCurrenTime.Minute;
        hour = mCurrenTime.Hour;
        day = mCurrenTime.Day;
        month = mCurrenTime.Month;
        year = mCurrenTime.Year;
        while (true)
        {
            Thread.Sleep(1000);
            second += 1;
            millisecond = 0;
            if (second >= 60)
            {
                second = 0;
                minute += 1;
                if (minute >= 60)
                {
                    minute = 0;
                    hour += 1;
                    if (hour >= 24)
                    {
                        hour = 0;
                        day += 1;
                        if (day > System.DateTime.DaysInMonth(year, month))
                        {
                            day = 1;
                            month += 1;
                            if (month >= 13)
                            {
                                month = 1;
                                year += 1;
                            }
                        }
                    }
                }
            }
        }
    }

    static void InitGameTime()
    {
        millisecond = mServerTime.Millisecond;
        second = mServerTime.Second;
        minute = mServerTime.Minute;
        hour = mServerTime.Hour;
        day = mServerTime.Day;
        month = mServerTime.Month;
        year = mServerTime.Year;
    }

    static int millisecond;
    static int second;
    static int minute;
    static int hour;
    static int day;
    static int month;
    static int year;


    void FixedUpdate()
    {
        if (ServerTimeSuccess.Value == false)
        {
            return;
        }
        //解决clock时间事实更改不一致的问题；

        millisecond += (int)(20 / Time.timeScale);
        if (millisecond >= 1000)
        {
            millisecond -= 1000;
            second += 1;
            if (second >= 60)
            {
                second = 0;
                minute += 1;
                if (minute >= 60)
                {
                    minute = 0;
                    hour += 1;
                    if (hour >= 24)
                    {
                        hour = 0;
                        day += 1;
                        if (day > System.DateTime.DaysInMonth(year, month))
                        {
                            day = 1;
                            month += 1;
                            if (month >= 13)
                            {
                                month = 1;
                                year += 1;
                            }
                        }
                    }
                }
            }
        }
    }
}
