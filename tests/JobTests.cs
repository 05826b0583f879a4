/*
 * Drives AdManager through the engine loop and checks the lines that the managers and ad stubs
 * print. Each test boots with its own binds, moves time with EngineLoop.Frame or by setting
 * gameTime, and asserts on Output.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// One test for each of AdManager's jobs.
public class JobTests : GameTest
{
    [Fact]
    public void StartUpLoadsTheBindsShowsTheStartInterstitialAndIsInitedOnClose()
    {
        // The objects are added so that Dispose destroys them.
        objects.AddRange(Program.Setup(server));
        // The binds' first load fails on the network: the error dialog opens and the load is sent again.
        WWW.server = "http://127.0.0.1:1";
        RunUntil(() => Output.Contains("通信エラー"));
        // With the server back, the load that ServerManager sends again one second later succeeds.
        WWW.server = server;
        var second = new GameObject("second");
        objects.Add(second);
        // The asserts below expect this second AdManager not to replace the one on the "AdManager"
        // object.
        second.AddComponent<AdManager>();
        RunUntil(() => Output.Contains("AdMob interstitial start/1234567890: show"));
        ad = AdManager.ins;
        Assert.Equal("AdManager", ad.gameObject.name);
        Assert.Equal("second", second.name);
        Assert.False(ad.isInited);
        // The test expects isInited to turn true only when the start-up interstitial's Close
        // arrives.
        ad.OnRecieve("Close", null, string.Empty);
        Assert.True(ad.isInited);
        RunUntil(() => ad.gameTime > 1000000);
        Assert.InRange(ad.gameTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -5, 5);
    }

    [Fact]
    public void GameClockIsSetByTheTimeServerAtPausesAndMovesByWholeSeconds()
    {
        Boot();
        Assert.InRange(ad.gameTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -5, 5);
        // Moving the clock far back and pausing checks that the time server sets it back to the
        // current Unix time.
        ad.gameTime = 5;
        EngineLoop.SendPause(true);
        RunUntil(() => ad.gameTime > 1000000);
        ad.gameTime = 100;
        ad.deviceTime = Time.realtimeSinceStartup;
        // 15 frames of 0.7 s come to 10.5 s after deviceTime, and the test expects 110, so only
        // the 10 whole seconds count.
        Frames(15, 0.7f);
        Assert.Equal(110, ad.gameTime);
    }

    [Fact]
    public void BannersRotateHidingTheOldOneFirstAndStopWhilePaused()
    {
        // A 2 s switching time overrides the default of 1000 from Boot. Each 40-frame run is 4 s,
        // so it covers at least one switch.
        Boot("banner_ad_switching_seconds=2", "banner_rate_ja_admob=1");
        Frames(10);
        Assert.Contains("AdMob banner: show", Output);
        Bind("banner_rate_ja_admob=0", "banner_rate_ja_amoad=1");
        Frames(40);
        int hidden = Output.IndexOf("AdMob banner: hide");
        // The hide line must come before the show line, so the old banner goes first.
        Assert.InRange(hidden, 0, Output.IndexOf("AMoAd banner: show"));
        ad.PauseShowingBanner();
        Frames(40);
        Assert.Contains("AMoAd banner: hide", Output);
        // While paused, the AMoAd banner is hidden and not shown again until ResumeShowingBanner.
        Assert.Equal(1, Count("AMoAd banner: show"));
        ad.ResumeShowingBanner();
        Frames(10);
        Assert.Equal(2, Count("AMoAd banner: show"));
    }

    [Fact]
    public void InterstitialShowsAfterTheDelayAndRunsTheCallbackOnClose()
    {
        Boot("inter_rate_ja_tap_chartboost=1");
        bool called = false;
        ad.ShowInterstitial("tap_inter", delegate { called = true; });
        // With delay_inter_time at 0 from Boot, the indicator is on at the call and the ad follows
        // within two frames.
        Assert.Contains("Indicator: on", Output);
        Assert.DoesNotContain("Chartboost interstitial", Output);
        Frames(2);
        Assert.Contains("Chartboost interstitial: show", Output);
        Assert.Contains("Indicator: off", Output);
        // The callback waits for the Close message, not for the show.
        Assert.False(called);
        ad.OnRecieve("Close", null, string.Empty);
        Assert.True(called);
    }

    [Fact]
    public void TapInterstitialShowsAtTheNthTap()
    {
        Boot("tap_interstitial_cnt=3", "inter_rate_ja_tap_chartboost=1");
        ad.ShowInterTap();
        ad.ShowInterTap();
        Frames(2);
        Assert.DoesNotContain("Chartboost interstitial", Output);
        // With a count of 3, the first two taps show nothing and the third shows the ad.
        ad.ShowInterTap();
        Frames(2);
        Assert.Contains("Chartboost interstitial: show", Output);
    }

    [Fact]
    public void PauseInterstitialShowsAtTheNthResume()
    {
        Boot("pause_interstitial_cnt=2", "inter_rate_ja_pause_chartboost=1");
        EngineLoop.SendPause(true);
        EngineLoop.SendPause(false);
        Frames(2);
        Assert.DoesNotContain("Chartboost interstitial", Output);
        // With a count of 2, it takes the second pause-and-resume to show the ad.
        EngineLoop.SendPause(true);
        EngineLoop.SendPause(false);
        Frames(2);
        Assert.Contains("Chartboost interstitial: show", Output);
    }

    [Fact]
    public void ScoreBandInterstitialCountsOnlyWithinItsBand()
    {
        Boot("autoprod_interstitial_range=100-200|500-600", "autoprod_interstitial_cnt=2|1",
             "inter_rate_ja_autoprod_chartboost=1");
        // 300 lies in neither band, "100-200" or "500-600", so these calls should not count. 150
        // falls in the first band, whose count is 2, so only the second call at 150 shows the ad.
        ad.ShowAutoProdInter(300);
        ad.ShowAutoProdInter(300);
        ad.ShowAutoProdInter(150);
        Frames(2);
        Assert.DoesNotContain("Chartboost interstitial", Output);
        ad.ShowAutoProdInter(150);
        Frames(2);
        Assert.Contains("Chartboost interstitial: show", Output);
    }

    [Fact]
    public void ProductionMilestoneFromTheServersCsvShowsAndRunsItsCallback()
    {
        Boot("inter_rate_ja_total_prod_chartboost=1");
        bool shown = false;
        ad.OnShowTotalProdInter = delegate { shown = true; };
        ad.ShowTotalProdInter(10);
        // RunUntil repeats the call each frame while the request is pending. The test expects the
        // milestone crossed between 10 and 1500 to be 1000.
        RunUntil(() => { ad.ShowTotalProdInter(1500); return ad.GetTotalProdAfterShowInter() > 0; });
        Assert.Equal(1000, ad.GetTotalProdAfterShowInter());
        Frames(2);
        Assert.Contains("Chartboost interstitial: show", Output);
        ad.OnRecieve("Close", null, string.Empty);
        Assert.True(shown);
    }

    [Fact]
    public void LimitActionRefusesPastTheLimitUntilTheRecoveryExpiry()
    {
        Boot("cap_limit_cnt=2", "cap_limit_interval=600", "cap_limit_recovery_interval=300");
        var answers = new List<bool>();
        // A fixed clock makes the intervals below exact.
        ad.gameTime = 2000000000;
        for(int i = 0; i < 3; i++)
        {
            ad.ConfirmLimitAction("cap", answers.Add);
        }
        ad.gameTime += 299;
        ad.ConfirmLimitAction("cap", answers.Add);
        ad.gameTime += 1;
        ad.ConfirmLimitAction("cap", answers.Add);
        // The limit is 2 in 600 s: the third call is refused. 299 s later it is still refused, and
        // at 300 s, the recovery interval, a call is allowed again.
        Assert.Equal(new[] { true, true, false, false, true }, answers);
    }

    [Fact]
    public void CheatAlertPausesTheGameUntilClosedAndQuitsAtAutoExit()
    {
        Boot("cheat_alert_show_interval=10", "cheat_alert_auto_exit=30", "cheat_alert_close_exit=0",
             "cheat_alert_mes=cheat");
        ad.CheatAlert();
        // The dialog comes on the next frame and stops the game with timeScale at 0 until it is
        // answered.
        Frames(1);
        Assert.Contains("cheat [YES][NO][CLOSE]", Output);
        Assert.Equal(0f, Time.timeScale);
        DialogManager.instance.OnClickButton(true);
        Assert.Equal(1f, Time.timeScale);
        Frames(1);
        // With a show interval of 10 s, the next frame opens no second alert.
        Assert.Equal(1, Count("cheat [YES]"));
        Assert.False(EngineLoop.isQuit);
        ad.gameTime += 30;
        // Thirty seconds on, matching cheat_alert_auto_exit, the next frame quits.
        Frames(1);
        Assert.True(EngineLoop.isQuit);
    }

    [Fact]
    public void RewardVideoShowsAndTheAdStirVideoIsCappedThroughLimitCall()
    {
        Boot("inter_rate_ja_tap_adstir_video=1", "adstir_tap_reward_video=42", "RewardVideo_limit_cnt=1",
             "RewardVideo_limit_interval=600", "RewardVideo_limit_recovery_interval=600");
        // The reward video goes to Chartboost, while the tap interstitial is routed to the AdStir
        // video with spot 42.
        ad.ShowRewardVideo();
        Assert.Contains("Chartboost reward video: show", Output);
        ad.ShowInterstitial("tap_inter");
        Frames(60);
        ad.ShowInterstitial("tap_inter");
        Frames(2);
        // The second call comes 6 s later, inside the 600 s interval, so a limit of 1 lets only
        // the first one load.
        Assert.Equal(2, Count("limit:1"));
        Assert.Equal(1, Count("AdStir video: load 42"));
    }

    [Fact]
    public void CampaignPointNotifiesOnlyForTheMatchingKey()
    {
        Boot("is_careward_cpa=1", "careward_key=stage10", "is_tapjoy_cpe=1", "tapjoy_stage_cpe=stage10",
             "tapjoy_stage_cpe_id=tj10");
        // Only the key matching careward_key and tapjoy_stage_cpe should notify IGAWorks and
        // Tapjoy.
        ad.CheckCampaignPoint("stage9");
        ad.CheckCampaignPoint("stage10");
        Assert.Equal(1, Count("IGAWorks: first time experience"));
        Assert.Equal(1, Count("Tapjoy: notify tj10"));
    }

    [Fact]
    public void OfflineOpensOneErrorDialogAndHandlesNoAnswer()
    {
        Boot();
        Application.internetReachability = NetworkReachability.NotReachable;
        // Pausing with the clock at 5 while offline should leave it unset and open the error
        // dialog only once across 20 frames, with no one answering it.
        ad.gameTime = 5;
        EngineLoop.SendPause(true);
        for(int i = 0; i < 20; i++)
        {
            EngineLoop.Frame(0.01f);
            System.Threading.Thread.Sleep(10);
        }
        Assert.Equal(1, Count("通信エラー"));
        Assert.InRange(ad.gameTime, 5, 6);
    }
}
