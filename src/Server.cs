/*
 * Holds the server's key-value settings in one static dictionary, where a missing key reads as an
 * empty string. SetBinds keeps the caller's dictionary object itself, so later changes the caller
 * makes to it show through GetBind.
 */
using System.Collections.Generic;

namespace SylaRiaFramework
{
    public static class Server
    {
        //アプリサーバーのルート
        public static string APP_ROOT = "https://app-server.example";

        private static Dictionary<string,string> binds = new Dictionary<string,string>();

        //サーバーから来ていない値は空文字
        public static string GetBind(string key)
        {
            string value;
            if(binds.TryGetValue(key,out value))
            {
                return value;
            }
            return string.Empty;
        }

        //サーバーから受け取った値で全て置き換える
        public static void SetBinds(Dictionary<string,string> newBinds)
        {
            binds = newBinds;
        }
    }
}
