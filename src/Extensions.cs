/*
 * Lays out six child images of a turntable on a circle, gives them sprites, then spins the
 * turntable with a DOTween rotation and returns the index of the slot chosen. The slot either
 * comes from the caller or is derived from a random stop angle, and the tween's completion runs
 * the caller's callback.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Extensions
{
    /// <summary>
    /// Expects at least six children with an Image, and a non-empty sprites array is read by child
    /// index, so it needs at least six entries. Distance is a fraction of the turntable's width.
    /// </summary>
    public static int StartTurn(this RectTransform transTurntableTrans, float distance, float time, bool isRange, int rangeNum, TweenCallback callback = null, params UnityEngine.Sprite[] sprites)
    {
        var turntableSize =transTurntableTrans.sizeDelta.x;
        for (int i = 0; i < 6; i++)
        {

            var targetImage = transTurntableTrans.GetChild(i).GetComponent<Image>();
            if(sprites.Length!=0)
            targetImage.overrideSprite = sprites[i];
            else targetImage.overrideSprite =null;
           
            // Zero distance leaves the children where they are. Otherwise slots sit 60 degrees
            // apart, slot 0 at the top and numbered clockwise; with width 600 and distance 0.35
            // the radius is 210 and slot 1 lands at (181.9, 105).
            if (distance != 0)
            {
                float radius = distance * turntableSize;
                switch (i)
                {

                    case 0:
                        targetImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, radius, 0);
                        break;
                    case 1:
                        targetImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(radius * Mathf.Sqrt(3) / 2, radius / 2, 0);
                        break;
                    case 2:
                        targetImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(radius * Mathf.Sqrt(3) / 2, -radius / 2, 0);
                        break;
                    case 3:
                        targetImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -radius, 0);
                        break;
                    case 4:
                        targetImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(-radius / 2 * Mathf.Sqrt(3), -radius / 2, 0);
                        break;
                    case 5:
                        targetImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(-radius / 2 * Mathf.Sqrt(3), radius / 2, 0);
                        break;
                    default:
                        break;
                }
                Debug.Log(targetImage.GetComponent<RectTransform>().anchoredPosition.magnitude);
            }
            targetImage.preserveAspect = true;
            // Each image is tilted by -60 degrees per index, matching its slot's place on the
            // circle.
            targetImage.transform.eulerAngles = new Vector3(0, 0, -i * 60);
        }
        float rotate = 0;
        int rReward = 0;
        if (isRange)
        {
            // 1800 degrees is five full turns before the stop angle, and FastBeyond360 keeps the
            // whole amount instead of taking the shortest path.
            rotate = 1800f + rangeNum * 60;
        }
        else
        {
            rReward = UnityEngine.Random.Range(0, 360);
            rotate = 1800f + rReward;
        }

        transTurntableTrans.DOLocalRotate(new Vector3(0, 0, rotate), time, RotateMode.FastBeyond360).OnComplete(callback);
        if (isRange)
        {
            return rangeNum;
        }
        else
        {
            // A random angle from 0 to 359 gives the slot whose centre is nearest, rounding
            // angle/60; for example 200 gives 3, and 340 gives 0 again.
            return (rReward + 30) / 60 % 6;
        }
    }
}
