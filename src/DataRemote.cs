/*
 * Sends GET requests to a remote gateway through Unity's WWW inside a coroutine and passes the
 * response text to a callback. The static helpers go through the one instance found in Awake.
 * Callbacks receive null when the device is offline or the request fails.
 */
using System;
using System.Collections;
using UnityEngine;

public class DataRemote : MonoBehaviour
{
    private static DataRemote instanceDataRemote;
    private void Awake()
    {
        // The static helpers dereference this field, so a DataRemote must exist in the scene and
        // have run Awake before they are called.
        instanceDataRemote = FindObjectOfType<DataRemote>();
    }
    public static void GetIP(Action<string> callback)
    {
        string urlAPI = "https://gateway.game.example/db/gateway.php";
        string query = "?e=ip";
        instanceDataRemote.GetDataRemote(urlAPI, query, callback);
    }
    public static void SaveProfile(string CID, string dataUser, Action<string> callback)
    {
        string urlAPI = "https://gateway.game.example/db/gateway.php";
        // CID and profile are URL encoded, so '&', '=', '+' and spaces reach the server as data.
        string query = "?e=save&cid=" + Uri.EscapeDataString(CID) + "&profile=" + Uri.EscapeDataString(dataUser);
        instanceDataRemote.GetDataRemote(urlAPI, query, callback);
    }

    public void GetDataRemote(string url, string query = "", Action<string> callback = null)
    {
        // When the device is offline, no request is started and the callback fires immediately
        // with null.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Logger.Log("DataRemote -> internet: " + Application.internetReachability);
            if (callback != null) callback(null);
            return;
        }
        StartCoroutine(RemoteData(url + query, callback));
    }

    IEnumerator RemoteData(string url, Action<string> callback)
    {
        WWW www = new WWW(url);
        yield return www;

        // A failed request passes null rather than the error text, so callers cannot tell an error
        // from being offline.
        if (www.error != null)
        {
            Logger.Log("DataRemote -> error: " + www.error);
            if (callback != null) callback(null);
        }
        else
        {
            if (callback != null) callback(www.text);
        }
    }
}
