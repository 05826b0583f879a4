/*
 * Language names, both "ja" until something sets them.
 */
namespace SylaRiaFramework
{
    public static class User
    {
        //言語ごとのフォルダ名とキー名
        public static string languageDir = "ja";
        public static string languageFile = "ja";
    }
}
