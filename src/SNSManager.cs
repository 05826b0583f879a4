/*
 * Gives SNS code a coroutine form of AdManager's limit check. LimitCall hands its key and callback
 * straight to ConfirmLimitAction and ends without waiting.
 */
using UnityEngine;
using System;
using System.Collections;

public class SNSManager : MonoBehaviour
{
    public static SNSManager instance = null;

    void Awake()
    {
        instance = this;
    }

    //呼び出し回数の制限はAdManagerと同じサーバー設定(<key>_limit_cnt など)を使う
    //option は今の呼び出し元では常にfalse
    public IEnumerator LimitCall(string key,Action<bool> callback,bool option)
    {
        AdManager.instance.ConfirmLimitAction(key,callback);
        yield break;
    }
}
