using System;
using UniRx;

public class UniRxExtension
{
    /// <summary>
    /// 不传P
    /// </summary>
    /// <param name="time"></param>
    /// <param name="action"></param>
    public static void DelayTime(float time, Action action)
    {
        // Fires once after time seconds; action then runs once and is not repeated.
        Observable.Timer(TimeSpan.FromSeconds(time))
    .Subscribe(_ =>
    {
        action();
    });
    }
}
