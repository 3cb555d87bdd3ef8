// The project's own once-only check for analytics events: the first ask for an id (or id and label) answers false and records it in PlayerPrefs.
using UnityEngine;

public static class UMCheck
{
    const string Prefix = "UMCheck_";

    public static void Init()
    {
        Debug.Log("UMCheck.Init");
    }

    public static bool HaveSave(string id)
    {
        return Check(Prefix + id);
    }

    public static bool HaveSave(string id, string label)
    {
        return Check(Prefix + id + "|" + label);
    }

    static bool Check(string key)
    {
        if (PlayerPrefs.GetInt(key, 0) == 1)
            return true;
        PlayerPrefs.SetInt(key, 1);
        return false;
    }
}
