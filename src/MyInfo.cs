/*
 * Keeps the player's id in PlayerPrefs; Init registers with the server when none is stored, and
 * hasInitDone becomes true once an id is known or the request ends.
 */
using UnityEngine;
using SimpleJSON;

public static class MyInfo
{
    private static string PREFS_MY_ID = "prefs_MyID";

    public static int myId
    {
        get
        {
            return PlayerPrefs.GetInt(PREFS_MY_ID, 0);
        }
    }

    public static bool hasInitDone { get; private set; }

    public static void Init()
    {
        hasInitDone = false;

        if (myId == 0)
        {
            Register();
        }
        else
        {
            hasInitDone = true;
        }
    }

    //a player with no id gets one from the server.
    public static void Register()
    {
        // The error path also sets hasInitDone, so anything waiting on it goes on with myId still
        // 0.
        ServerManager.Post("players", new JSONClass(),
                           value => { PlayerPrefs.SetInt(PREFS_MY_ID, value["id"].AsInt); hasInitDone = true; },
                           error => { hasInitDone = true; });
    }
}
