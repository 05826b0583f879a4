/*
 * Lets ad code pass a named message, its sender and a string parameter.
 */
using UnityEngine;

//広告などから送られるメッセージの受け口
public interface IRecieverMessage
{
    void OnRecieve(string callFuncName,GameObject sender,string param);
}
