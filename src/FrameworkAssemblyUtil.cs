/*
 * Reads a JSON blacklist of assembly names from the streaming assets folder and returns it as a
 * list of strings. GetIgnoreList gets the raw text from LoadConfig and deserializes it into
 * IgnoreJsonData. It returns an empty list when the text is missing or empty, when the JSON is
 * malformed, or when the config or its ignoreList is null. LoadConfig reads the file directly on
 * Windows, polls a WWW request on Android, and returns an empty string on every other platform.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkShell
{
    /// <summary>
    /// for 程序集设置的配置文件
    /// </summary>
    public class IgnoreJsonData
    {
        /// <summary>
        /// 程序集黑名单
        /// 对于添加黑名单的程序集 插件管理器和程序集管理器都不会对其进行加载和管理
        /// </summary>
        public List<string> ignoreList;
    }
    public class FrameworkAssemblyUtil
    {
        /// <summary>
        /// The value is appended directly to Application.streamingAssetsPath, so it must keep its
        /// leading slash.
        /// </summary>
        private static readonly string IGNORE_CONFIG_PATH = "/AssemblyMgr/IgnoreConfig.json";
        public static List<string> GetIgnoreList()
        {
            List<string> returnList = new List<string>();
            string json = LoadConfig(Application.streamingAssetsPath + IGNORE_CONFIG_PATH);
            if (string.IsNullOrEmpty(json))
            {
                Debug.Log("IgnoreConfig is not exist or is empty");
                return returnList;
            }
            else
            {
                try
                {
                    var config = JsonConvert.DeserializeObject<IgnoreJsonData>(json);
                    if (config != null)
                        returnList = config.ignoreList;
                    // JSON such as {} with no ignoreList deserializes with a null field, so this
                    // keeps callers from ever receiving null.
                    if (returnList == null)
                        returnList = new List<string>();
                }
                catch (Exception e)
                {
                    // Malformed JSON is only logged, and the empty list created at the start is
                    // returned.
                    Debug.Log("e:" + e.Message);
                }
            }
            return returnList;
        }
        private static string LoadConfig(string filePath)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (System.IO.File.Exists(filePath))
                {
                    return System.IO.File.ReadAllText(filePath);
                }
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                //android需要使用WWW加载assets数据
                using WWW www = new WWW(filePath);
                float loadTime = 5.0f;
                float timer = Time.realtimeSinceStartup;
                // The loop spins on the calling thread until the request finishes. If 5 seconds of
                // real time pass first, it returns an empty string, which GetIgnoreList treats as
                // a missing config.
                while (!www.isDone)
                {
                    if (Time.realtimeSinceStartup - timer > loadTime)
                    {
                        return "";
                    }
                }
                return www.text;
            }
            // This is reached when the Windows file does not exist, or on any platform other than
            // Windows and Android.
            return string.Empty;
        }
    }
}
