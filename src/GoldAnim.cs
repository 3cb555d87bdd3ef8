/// <summary>
/// Gold anim.
/// 金币动画
/// </summary>
using DG.Tweening;
using FairyGUI;
using System;
using UnityEngine;


public static class GoldAnim {

    /// <summary>
    /// Uses a 0.16-second linear tween as a clock and spawns one coin each time at least 0.05 s of
    /// frame time has accumulated. At 60 fps that is every third frame, or about three coins.
    /// </summary>
    public static void DoAnim(GComponent obj,Vector2 starPos,Vector2 endPos , string icon)
    {
        System.Random r = new System.Random();
        float time = 0f;
        float a = 0;
        DOTween.To(()=> a, x=> a= x, 1, 0.16f).SetEase(Ease.Linear).OnUpdate(()=> {  
            time += Time.deltaTime;
            if(time >= 0.05f)
            {
                time = 0f;
                OneGold(r,starPos,endPos,  obj , icon);
            }
        });
    }
    static void OneGold(System.Random r, Vector2 starPos, Vector2 endPos, GComponent obj , string icon)
    {
        GImage gImage = UIPackage.CreateObject("MainPanel", icon).asImage;
        obj.AddChild(gImage);
        gImage.position = starPos;
        int x = r.Next(0, 50);
        // x is 0 to 49, so the burst offset is (±x, ±(50−x)): x = 20 gives (±20, ±30). The coin
        // then flies to endPos over one second and is disposed.
        gImage.TweenMove(new Vector2(x* GetOneOrMinusOne(r), (50 - x) * GetOneOrMinusOne(r)) + starPos , 0.5f).
            SetEase(EaseType.BackOut).OnComplete(()=> {
                gImage.TweenMove(endPos, 1f).SetEase(EaseType.BackIn).OnComplete(()=> {
                    	gImage.Dispose();
                    });
            });

    }
    static int GetOneOrMinusOne(System.Random r)
    {

        // Bit 1 of the random value is 0 or 2, so the result is -1 or 1: 6 gives 1 and 5 gives -1.
        return (r.Next() & 2) - 1;
    }
}
