/*
 * Sends analytics events through AdControl. With isOnce set, an event goes out only when
 * UMCheck.HaveSave returns false for the id, or for the id and label; otherwise every call sends.
 */
using PathologicalGames;
using UnityEngine;
using Util;

public class UMManager
{
    public static void SendEvent(string id,bool isOnce=false)
    {
        if (isOnce)
        {
            if (!UMCheck.HaveSave(id))
            {
                AdControl.Instance.SendEvent(id);
            }
        }
        else
        {
            AdControl.Instance.SendEvent(id);
        }
       
    }

    public static void SendEvent(string id, string label,bool isOnce = false)
    {
        if (isOnce)
        {
            // The once-check uses both id and label, so each label under one id is counted
            // separately.
            if (!UMCheck.HaveSave(id,label))
                AdControl.Instance.SendEvent(id, label);
        }
        else
        {
            AdControl.Instance.SendEvent(id, label);
        }
       
    }

    public static void SendEvent(string id, string type1,string num1, string type2, string num2)
    {
    }

    public static void StartLevel(string id)
    {
    }

    public static void FinishLevel(string id, int time = 0)
    {
    }

    public static void FailLevel(string id, int time = 0)
    {
    }
}
