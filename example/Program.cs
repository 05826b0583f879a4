// The start: does Unity's part (the scene's objects and the player loop, through the engine
// stand-in) and turns each typed line into the call the game's other scripts would make.
using System;
using System.Collections.Concurrent;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Threading;
using UnityEngine;

public static class Program
{
    // The scene: the framework's objects, then AdManager, with what its inspector would hold.
    public static GameObject[] Setup(string server)
    {
        // This is set before any object exists because every WWW goes to this server, including
        // ServerManager's first request.
        WWW.server = server;
        var objects = new GameObject[] {
            new GameObject("ServerManager"),
            new GameObject("DialogManager"),
            new GameObject("IndicatorManager"),
            new GameObject("SNSManager"),
            new GameObject("AdManager")
        };
        objects[0].AddComponent<ServerManager>();
        objects[1].AddComponent<DialogManager>();
        objects[2].AddComponent<IndicatorManager>();
        objects[3].AddComponent<SNSManager>();
        // This handler only logs, and a test may assign its own.
        objects[4].AddComponent<AdManager>().OnShowTotalProdInter = delegate {
            Debug.Log("OnShowTotalProdInter");
        };
        // The AdMob stub prints the ID stored for AdManager's current interstitial_type, so the
        // start-up interstitial shows as "start/1234567890".
        AD_AdMob.ins.interstitialID["start_inter"] = "start/1234567890";
        return objects;
    }

    public static void Main()
    {
        Setup(GameServer.Start());
        var lines = new ConcurrentQueue<string>();
        bool inputEnded = false;
        // Console.ReadLine blocks, so it runs on its own thread. Lines are queued so every game
        // call still runs on this thread, between frames.
        var reader = new Thread(() => {
            string line;
            while((line = Console.ReadLine()) != null)
            {
                lines.Enqueue(line);
            }
            inputEnded = true;
        });
        // A background thread does not keep the process alive after quit while it still waits in
        // ReadLine.
        reader.IsBackground = true;
        reader.Start();

        var clock = Stopwatch.StartNew();
        double last = 0;
        while(!EngineLoop.isQuit && !(inputEnded && lines.IsEmpty))
        {
            Thread.Sleep(16);
            double now = clock.Elapsed.TotalSeconds;
            // The clock, not the sleep, sets each frame's length: with now at 1.034 and last at
            // 1.017, the frame gets 0.017 s.
            EngineLoop.Frame((float)(now - last));
            last = now;
            string command;
            // Commands run after the frame, so a coroutine a command starts takes its first step
            // now and the rest from the next frame on.
            while(lines.TryDequeue(out command))
            {
                Run(command.Trim());
            }
        }
    }

    private static void Run(string line)
    {
        // This splits into at most two parts: "limit cap" gives "limit" and "cap", and "tap" alone
        // leaves the argument empty.
        string[] words = line.Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : string.Empty;
        AdManager ad = AdManager.instance;
        try
        {
            switch(words[0])
            {
                case "tap": ad.ShowInterTap(); break;
                case "inter": ad.ShowInterstitial(arg, delegate { Debug.Log("callback: " + arg); }); break;
                case "close": ad.OnRecieve("Close", null, string.Empty); break;
                // int.Parse throws on a missing or non-numeric argument, and the catch below logs
                // it.
                case "best": ad.ShowAutoProdInter(int.Parse(arg)); break;
                case "prod":
                    ad.ShowTotalProdInter(double.Parse(arg));
                    Debug.Log("total prod after inter: " + ad.GetTotalProdAfterShowInter());
                    break;
                case "limit": ad.ConfirmLimitAction(arg, delegate (bool ok) { Debug.Log("limit " + arg + ": " + ok); }); break;
                case "reward": ad.ShowRewardVideo(); break;
                case "campaign": ad.CheckCampaignPoint(arg); break;
                case "banner":
                    // Any argument but "off", including none, turns banners back on.
                    if(arg == "off") ad.PauseShowingBanner(); else ad.ResumeShowingBanner();
                    break;
                case "pause": EngineLoop.SendPause(true); break;
                case "resume": EngineLoop.SendPause(false); break;
                case "alert": ad.LimitAlert(); break;
                case "cheat": ad.CheatAlert(); break;
                // The frontmost dialog gets the answer, and with none open nothing happens.
                case "yes": DialogManager.instance.OnClickButton(true); break;
                case "no": DialogManager.instance.OnClickButton(false); break;
                case "quit": Application.Quit(); break;
                case "": break;
                default:
                    Debug.Log("commands: tap, inter TYPE, close, best N, prod X, limit KEY, reward, campaign KEY, " +
                        "banner off|on, pause, resume, alert, cheat, yes, no, quit");
                    break;
            }
        }
        catch(Exception e)
        {
            // Unity logs what a script throws and goes on.
            Debug.LogError(e.Message);
        }
    }
}
