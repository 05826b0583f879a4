// Stand-in for the Unity engine, which is not on this machine: only the members this project
// calls, and EngineLoop, a small player loop of its own in place of the engine's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Removal takes effect at once here, while Unity destroys the object only at the end of
        /// the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            EngineLoop.Remove(obj as GameObject);
        }

        // There are no scenes here, so there is nothing to survive a load.
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class GameObject : Object
    {
        public string name;

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T();
            component.gameObject = this;
            EngineLoop.Add(component);
            return component;
        }
    }

    public class MonoBehaviour : Object
    {
        public GameObject gameObject { get; internal set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal bool isDone;
        private object waitFor;
        private int yieldFrame;
        private float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        // null waits a frame, WaitForSeconds scaled time, a Coroutine its end.
        internal bool IsReady()
        {
            if(yieldFrame >= EngineLoop.frameCount)
            {
                return false;
            }
            var seconds = waitFor as WaitForSeconds;
            if(seconds != null)
            {
                return Time.time >= resumeTime;
            }
            var coroutine = waitFor as Coroutine;
            return coroutine == null || coroutine.isDone;
        }

        internal void Step()
        {
            if(!EngineLoop.Call(() => routine.MoveNext()))
            {
                isDone = true;
                return;
            }
            waitFor = routine.Current;
            yieldFrame = EngineLoop.frameCount;
            var seconds = waitFor as WaitForSeconds;
            if(seconds != null)
            {
                resumeTime = Time.time + seconds.seconds;
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // The player loop: Awake on AddComponent, then each frame Start once, Update, and the coroutines.
    // Message methods are found by reflection, public or not, as Unity finds them.
    public static class EngineLoop
    {
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        public static int frameCount = 0;
        public static bool isQuit = false;

        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            Send(behaviour, "Awake");
        }

        internal static void Remove(GameObject gameObject)
        {
            behaviours.RemoveAll(b => b.gameObject == gameObject);
            started.RemoveWhere(b => b.gameObject == gameObject);
            coroutines.RemoveAll(c => c.owner.gameObject == gameObject);
        }

        public static void Frame(float seconds)
        {
            frameCount++;
            Time.Advance(seconds);
            foreach(var behaviour in behaviours.ToArray())
            {
                if(started.Add(behaviour))
                {
                    Send(behaviour, "Start");
                }
            }
            foreach(var behaviour in behaviours.ToArray())
            {
                Send(behaviour, "Update");
            }
            foreach(var coroutine in coroutines.ToArray())
            {
                if(coroutines.Contains(coroutine) && coroutine.IsReady())
                {
                    coroutine.Step();
                }
            }
            coroutines.RemoveAll(c => c.isDone);
        }

        public static void SendPause(bool pauseStatus)
        {
            foreach(var behaviour in behaviours.ToArray())
            {
                Send(behaviour, "OnApplicationPause", pauseStatus);
            }
        }

        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if(method != null && behaviours.Contains(behaviour))
            {
                Call(() => method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args.Length == 0 ? null : args, null));
            }
        }

        // As in Unity, an exception in a script is logged and the loop goes on; a coroutine that
        // throws ends.
        internal static bool Call(Func<object> action)
        {
            try
            {
                return action() as bool? ?? true;
            }
            catch(Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        /// <summary>
        /// This moves only by the seconds passed to EngineLoop.Frame, where Unity's value follows
        /// the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float deltaTime { get; private set; }
        internal static float time;

        internal static void Advance(float seconds)
        {
            realtimeSinceStartup += seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A plain field fixed at true, while Unity's reports and changes the real window mode.
        /// </summary>
        public static bool fullScreen = true;
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        // Settable here, to play a device that has lost its network.
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineLoop.isQuit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float Range(float min, float max)
        {
            // This never returns max, since NextDouble stays below 1, while Unity's float Range
            // can return max.
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    // In memory: nothing is kept after the program ends.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            object value;
            return values.TryGetValue(key, out value) && value is int ? (int)value : 0;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static string GetString(string key)
        {
            object value;
            return values.TryGetValue(key, out value) ? value as string ?? string.Empty : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void Save()
        {
        }
    }

    // A real HTTP GET. Every request goes to WWW.server, keeping the URL's path and query.
    public class WWW : IDisposable
    {
        public static string server = null;
        private static readonly HttpClient client = new HttpClient();
        public readonly string url;
        private string body = string.Empty;
        private string failure = null;
        private volatile bool done = false;

        public WWW(string url)
        {
            this.url = url;
            string address = server == null ? url : server.TrimEnd('/') + new Uri(url).PathAndQuery;
            Task.Run(() => Fetch(address));
        }

        private async Task Fetch(string address)
        {
            try
            {
                using(HttpResponseMessage response = await client.GetAsync(address))
                {
                    body = await response.Content.ReadAsStringAsync();
                    if(!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch(Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }

        public bool isDone { get { return done; } }
        public string text { get { return done ? body : string.Empty; } }
        public string error { get { return done ? failure : null; } }

        /// <summary>
        /// Dispose does nothing here, while Unity's Dispose aborts a download still in progress.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

// No UI types: nothing here calls one.
namespace UnityEngine.UI { }
