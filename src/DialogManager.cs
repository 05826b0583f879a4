/*
 * Keeps a stack of open dialogs and prints each one, since nothing is drawn. ShowSubmitDialog
 * gives each dialog an increasing id that starts at 0. Closing a dialog, by id through
 * DissmissDialog or the frontmost one through OnClickButton, removes it and then calls its
 * callback once with the result. Labels set by SetLabel stay until they are set again, so they
 * apply to every later dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DialogManager : MonoBehaviour
{
    private class Dialog
    {
        public int id;
        public Action<bool> callback;
    }

    public static DialogManager instance = null;

    //開いている順(最後が一番手前)
    private List<Dialog> dialogs = new List<Dialog>();
    private int nextID = 0;
    private string yesLabel = "YES";
    private string noLabel = "NO";
    private string closeLabel = "CLOSE";

    void Awake()
    {
        instance = this;
    }

    //次に出すダイアログのボタン名
    public void SetLabel(string yes,string no,string close)
    {
        yesLabel = yes;
        noLabel = no;
        closeLabel = close;
    }

    //描画はないので内容を出力する
    public int ShowSubmitDialog(string title,string message,Action<bool> callback)
    {
        var dialog = new Dialog();
        dialog.id = nextID++;
        dialog.callback = callback;
        dialogs.Add(dialog);
        Debug.Log("Dialog " + dialog.id + ": " + title + " " + message + " [" + yesLabel + "][" + noLabel + "][" + closeLabel + "]");
        return dialog.id;
    }

    //閉じてコールバックにfalseを返す
    public void DissmissDialog(int id)
    {
        Dialog dialog = dialogs.Find(d => d.id == id);
        if(dialog != null)
        {
            Close(dialog,false);
        }
    }

    //ボタンから呼ばれる YES:true NO,CLOSE:false
    public void OnClickButton(bool yes)
    {
        if(dialogs.Count > 0)
        {
            Close(dialogs[dialogs.Count - 1],yes);
        }
    }

    private void Close(Dialog dialog,bool result)
    {
        // The dialog is removed first, so a callback that opens or dismisses dialogs no longer
        // finds this one.
        dialogs.Remove(dialog);
        Debug.Log("Dialog " + dialog.id + ": closed");
        if(dialog.callback != null)
        {
            dialog.callback(result);
        }
    }
}
