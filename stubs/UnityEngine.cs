// Stand-in for the Unity engine, which is not rebuilt here: only the members this project calls,
// plain enough that the shell runs outside the editor and player.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor, WindowsPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static string dataPath = "", persistentDataPath = "";
        public static RuntimePlatform platform = RuntimePlatform.WindowsEditor;
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public class Object
    {
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class MonoBehaviour : Object
    {
        public bool enabled = true;

        /// <summary>
        /// Runs the coroutine to its end at once, sleeping on each WaitForSeconds; Unity resumes it
        /// frame by frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
                if (routine.Current is WaitForSeconds wait)
                    Thread.Sleep(TimeSpan.FromSeconds(wait.seconds));
        }

        // The engine's way of calling Awake, Update and OnVLAwake, private ones too.
        public void SendMessage(string methodName) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WWW : IDisposable
    {
        public readonly string text;
        public WWW(string url) { text = File.Exists(url) ? File.ReadAllText(url) : ""; }
        public bool isDone => true;
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static event Action<string> sceneLoaded;
        /// <summary>
        /// Raises sceneLoaded at once with just the name; Unity loads later and passes a Scene and
        /// LoadSceneMode.
        /// </summary>
        public static void LoadScene(string sceneName) => sceneLoaded?.Invoke(sceneName);
    }
}
