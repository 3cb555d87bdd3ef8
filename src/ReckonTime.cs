/*
 * Counts seconds of play in a static counter shared by all instances and read through GetRunTime.
 * Start resets it and starts a UniRx one-second interval that is disposed with this component and
 * skipped while RuningTime is false. Every 60 counted seconds, 60000 is reported to AdControl.
 */
using System;
using UnityEngine;
using Util;
using UniRx;

public class ReckonTime : MonoBehaviour {

    static int mSeconds = 0;
    public bool RuningTime { get; set; } = true;

    public static int GetRunTime { get { return mSeconds; } }

    void Start() {
        GameInit();
        RuningTime = true;
    }
    /// <summary> 开始计时器</summary>
    void GameInit() {
        mSeconds = 0;
        int ticks = 0;
        Observable
            .Interval(TimeSpan.FromSeconds(1))//每一秒响应 
            .Where(_ => RuningTime)//只有在游戏运行时间响应
            .Subscribe(_ => {
                ticks++;
                // A second counts only once ticks reaches Time.timeScale. At timeScale 2 every
                // second tick counts, and at 1 or below every tick counts.
                if (ticks >= Time.timeScale)
                {
                    ticks = 0;
                    mSeconds++;
                    if (mSeconds % 60 == 0)
                    {
                        Singleton<AdControl>.Instance.RYGameTime(60000);
                    }
                }
             
            }).AddTo(this);
    }



}
