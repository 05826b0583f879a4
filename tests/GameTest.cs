/*
 * Gives each test a fresh scene and a captured console. The constructor redirects Console output
 * into a StringWriter that Output and Count read. Boot builds the scene and waits for the binds
 * and AdManager's clock. Dispose destroys every added object and resets the statics that tests
 * change. Tests run one at a time because they all share EngineLoop's static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test adds the framework's objects as the example does, sets its binds through
// SylaRiaFramework.Server's setter once ServerManager has loaded, then adds AdManager.
public abstract class GameTest : IDisposable
{
    protected static readonly string server = GameServer.Start();
    private readonly StringWriter console = new StringWriter();
    private readonly TextWriter standardOutput = Console.Out;
    protected readonly List<GameObject> objects = new List<GameObject>();
    private readonly Dictionary<string, string> binds = new Dictionary<string, string>();
    protected AdManager ad;

    protected GameTest()
    {
        Console.SetOut(console);
    }

    protected string Output { get { return console.ToString(); } }

    protected int Count(string text)
    {
        // Splitting on the text counts its occurrences: "a x a" split on "a" gives three parts, so
        // the count is 2.
        return Output.Split(text).Length - 1;
    }

    protected void Boot(params string[] settings)
    {
        WWW.server = server;
        Add<ServerManager>();
        Add<DialogManager>();
        Add<IndicatorManager>();
        Add<SNSManager>();
        RunUntil(() => ServerManager.instance.isServerInited);
        // The defaults go in first, so a test's setting with the same key replaces them. Every
        // Bind call sends the whole set built up so far.
        Bind("banner_ad_switching_seconds=1000", "admode_inter=1", "delay_inter_time=0");
        Bind(settings);
        ad = Add<AdManager>();
        // The threshold of 1000000 is one a Unix-seconds clock has long passed, so the wait ends
        // once the time server has answered.
        RunUntil(() => ad.isInited && ad.gameTime > 1000000);
    }

    protected void Bind(params string[] settings)
    {
        foreach(string setting in settings)
        {
            string[] pair = setting.Split('=', 2);
            binds[pair[0]] = pair[1];
        }
        SylaRiaFramework.Server.SetBinds(new Dictionary<string, string>(binds));
    }

    protected T Add<T>() where T : MonoBehaviour, new()
    {
        var gameObject = new GameObject(typeof(T).Name);
        objects.Add(gameObject);
        return gameObject.AddComponent<T>();
    }

    protected static void Frames(int count, float seconds = 0.1f)
    {
        for(int i = 0; i < count; i++)
        {
            EngineLoop.Frame(seconds);
        }
    }

    // Frames of 0.02 s while a request to the server stand-in is on its way.
    protected static void RunUntil(Func<bool> done)
    {
        // This runs at most 5000 frames of 0.02 s, which is 100 s of game time. The 1 ms sleep
        // gives the HTTP task time to finish, and the assert below fails the test if the condition
        // never holds.
        for(int i = 0; i < 5000 && !done(); i++)
        {
            EngineLoop.Frame(0.02f);
            Thread.Sleep(1);
        }
        Assert.True(done());
    }

    public void Dispose()
    {
        foreach(GameObject gameObject in objects)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        AdManager.ins = null;
        Time.timeScale = 1f;
        EngineLoop.isQuit = false;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Console.SetOut(standardOutput);
    }
}
