/*
 * Sends the game's requests to its server and passes on the answers. Awake stores the instance
 * that all static calls use, raises the launch count in PlayerPrefs and initialises MyInfo, so Get
 * and Post need that Awake first. Each request appends its path to serverAddress and runs as a
 * coroutine that yields the download and then calls one callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using SimpleJSON;

public class ServerManager : MonoBehaviour
{
    #region Data Region
    //the server's address, such as "http://host:port/"
    public string serverAddress;
    #endregion

    private static string PREFS_COUNT = "prefs_ServerManagerCount";

    private static ServerManager instance;

    public static bool isInit { get; private set; }

    //how many times the game has started the server manager.
    public static int count
    {
        get
        {
            return PlayerPrefs.GetInt(PREFS_COUNT, 0);
        }
    }

    void Awake()
    {
        instance = this;

        // count is read before this write, so the first launch stores 1.
        PlayerPrefs.SetInt(PREFS_COUNT, count + 1);
        isInit = true;

        MyInfo.Init();
    }

    public static void CheckUserID()
    {
        // Any failed lookup of the stored id registers the player anew; a found player needs
        // nothing done.
        Get("players/" + MyInfo.myId, value => { }, error => { MyInfo.Register(); });
    }

    public static void Get(string path, Action<JSONNode> onSuccess, Action<string> onError)
    {
        instance.StartCoroutine(Request(new WWW(instance.serverAddress + path), onSuccess, onError));
    }

    public static void Post(string path, JSONClass data, Action<JSONNode> onSuccess = null, Action<string> onError = null)
    {
        instance.StartCoroutine(Request(new WWW(instance.serverAddress + path, Encoding.UTF8.GetBytes(data.ToString())), onSuccess, onError));
    }

    private static IEnumerator Request(WWW www, Action<JSONNode> onSuccess, Action<string> onError)
    {
        yield return www;

        if (string.IsNullOrEmpty(www.error) == false)
        {
            Debug.LogError("ServerManager::Request() >> " + www.error);

            if (onError != null)
            {
                onError(www.error);
            }
        }
        else if (onSuccess != null)
        {
            onSuccess(JSON.Parse(www.text));
        }

        www.Dispose();
    }
}
