/*
 * Provides a persistent MonoBehaviour for HTTP GET requests. AutoInit creates the GameObject that
 * keeps it across scene loads, and Awake stores the component in Instance, so Instance stays null
 * until a component exists. GetWWW records the URL with a null value and starts a coroutine. When
 * the request finishes, the coroutine invokes the callback with either the error text and false or
 * the response body and true, then disposes the request.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

public class MUniRxWWWRequest : MonoBehaviour
{
    public static MUniRxWWWRequest Instance;

    public static void AutoInit()
    {
        GameObject obj = new GameObject("UnRixWWW");
        DontDestroyOnLoad(obj);
        obj.AddComponent<MUniRxWWWRequest>();
    }

    void Awake()
    {
        Instance = this;
    }
    Dictionary<string, string> mDic = new Dictionary<string, string>();

    public void GetWWW(string url, System.Action<string, bool> callback)
    {
        // A repeated URL keeps one entry, and its value is reset to null.
        if (mDic.ContainsKey(url))
        {
            mDic[url] = null;
        }
        else
        {
            mDic.Add(url, null);
        }
        StartCoroutine(IE_GetWWW(url, callback));
    }

    IEnumerator IE_GetWWW(string url, System.Action<string, bool> callback)
    {
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        // Network and HTTP errors are both reported through the callback with false; the request
        // is disposed on either path.
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log(request.error);
            callback(request.error, false);

        }
        else
        {
            Debug.Log(request.downloadHandler.text);
            callback(request.downloadHandler.text, true);

        }
        request.Dispose();
        yield return null;
    }

}
