/*
 * Loads the server settings at start. A coroutine polls a WWW request once a frame, splits each
 * line of the body into a key and value, hands the whole set to SylaRiaFramework.Server and then
 * sets isServerInited. On an error it opens at most one error dialog and starts a new load after
 * one second of scaled time, and it keeps doing so for as long as loading fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ServerManager : MonoBehaviour
{
    private readonly string PATH_MASTER_BIND = "/MasterBind.csv";

    public static ServerManager instance = null;

    public bool isServerInited = false;

    private int errorDialogID = -1;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        StartCoroutine(LoadBind());
    }

    //key,value を1行ずつ読み込む(最初のカンマで分ける)
    IEnumerator LoadBind()
    {
        WWW www = new WWW(SylaRiaFramework.Server.APP_ROOT + PATH_MASTER_BIND);
        while(!www.isDone)
        {
            yield return null;
        }
        if(www.error != null)
        {
            Debug.LogError("url:" + www.url + " err:" + www.error);
            www.Dispose();
            ServerErrorDialog();
            //1秒後に読み直す
            yield return new WaitForSeconds(1f);
            StartCoroutine(LoadBind());
            yield break;
        }

        var binds = new Dictionary<string,string>();
        foreach(string line in www.text.Split('\n'))
        {
            int comma = line.IndexOf(',');
            if(comma < 0)
            {
                continue;
            }
            // A line "a,b,c" gives key "a" and value "b,c". A trailing \r from CRLF line ends is
            // cut off, and a later duplicate key wins.
            binds[line.Substring(0,comma)] = line.Substring(comma + 1).TrimEnd('\r');
        }
        www.Dispose();
        SylaRiaFramework.Server.SetBinds(binds);
        isServerInited = true;
    }

    //通信エラー表記(開いている間は重ねて出さない)
    public void ServerErrorDialog()
    {
        if(errorDialogID >= 0)
        {
            return;
        }

        DialogManager.instance.SetLabel("OK","","CLOSE");
        errorDialogID = DialogManager.instance.ShowSubmitDialog("通信エラー","通信環境の良い所で再度お試しください",delegate (bool b) {
            // Resetting the id lets the next failure open the dialog again.
            errorDialogID = -1;
        });
    }
}
