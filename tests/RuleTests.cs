/*
 * Checks the ad manager's gating rules against a booted game. Each test boots with key=value
 * settings, steps frames, and then checks callback counts, logged output or engine state. Static
 * settings that a test changes are restored in finally blocks, so later tests start from defaults.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The rules and branches the jobs rest on.
public class RuleTests : GameTest
{
    [Fact]
    public void InterstitialGatesRunTheCallbackOrShowNothing()
    {
        Boot("inter_rate_ja_tap_chartboost=1");
        int calls = 0;
        Action callback = delegate { calls++; };
        Bind("admode_inter=0");
        // With admode_inter=0 the request is expected to show nothing and run the callback once,
        // so calls goes to 1.
        ad.ShowInterstitial("tap_inter", callback);
        Assert.Equal(1, calls);
        Bind("admode_inter=1", "is_start_interstitial=0", "inter_rate_ja_start_chartboost=1");
        ad.ShowInterstitial("start_inter", callback);
        Assert.Equal(2, calls);
        // Within 5 s of an ad, a new request hides and runs its callback.
        ad.ShowInterstitial("tap_inter");
        Frames(2);
        // This second request comes two frames after a shown ad, so calls should reach 3 while the
        // show count stays at 1.
        ad.ShowInterstitial("tap_inter", callback);
        Frames(2);
        Assert.Equal(3, calls);
        Assert.Equal(1, Count("Chartboost interstitial: show"));
        Frames(60);
        // A non-empty targetSID is expected to block the show but still run the callback, so calls
        // reaches 4 and the show count stays at 1.
        AD_AMoAdManager.ins.targetSID = "sid";
        try
        {
            ad.ShowInterstitial("tap_inter", callback);
        }
        finally
        {
            AD_AMoAdManager.ins.targetSID = string.Empty;
        }
        Frames(2);
        Assert.Equal(4, calls);
        Assert.Equal(1, Count("Chartboost interstitial: show"));
    }

    [Fact]
    public void NoahIsLeftOutOfTheBannerDrawWhenNotConnected()
    {
        // This flag is static, so the finally block restores it even if an assertion fails.
        AD_NoahManager.isConnected = false;
        try
        {
            Boot("banner_ad_switching_seconds=1", "banner_rate_ja_noah=1");
            Frames(30);
            Assert.DoesNotContain("Noah banner: show", Output);
        }
        finally
        {
            AD_NoahManager.isConnected = true;
        }
        Frames(30);
        Assert.Contains("Noah banner: show", Output);
    }

    [Fact]
    public void AdMobCapShowsTheLimitAlertAsOftenAsSetThenFallsBackToAdStir()
    {
        Boot("inter_rate_ja_tap_admob=1", "tap_limit_cnt=1", "tap_limit_interval=600", "tap_limit_recovery_interval=600",
             "admob_limit_alert_limit_cnt=1", "admob_limit_alert_mes=limit", "urgent_switch_admob_to_adstir_inter=1");
        // Three tap requests, each dismissing the dialog with false: AdMob serves one and reaches
        // its cap of 1, the limit alert is counted once, and the other two go to AdStir.
        for(int i = 0; i < 3; i++)
        {
            ad.ShowInterstitial("tap_inter");
            Frames(2);
            DialogManager.instance.OnClickButton(false);
            Frames(60);
        }
        Assert.Equal(1, Count("AdMob interstitial"));
        Assert.Equal(1, Count("limit [YES]"));
        Assert.Equal(2, Count("AdStir interstitial adstir_tap_interstitial: show"));
    }

    [Fact]
    public void MilestoneCsvSkipsNonNumericCellsAndTargetsPassedAtLoad()
    {
        string folder = Path.Combine(AppContext.BaseDirectory, "Server", "odd", "ja", "CSVAndroid");
        Directory.CreateDirectory(folder);
        // In "100,abc,500", the cell "abc" should be skipped.
        File.WriteAllText(Path.Combine(folder, "MasterTotalProdInter.csv"), "100,abc,500");
        Boot("inter_rate_ja_total_prod_chartboost=1");
        string root = SylaRiaFramework.Server.APP_ROOT;
        // Pointing APP_ROOT at the "odd" folder makes the CSV above the one that is read.
        SylaRiaFramework.Server.APP_ROOT = root + "/odd";
        try
        {
            ad.ShowTotalProdInter(200);
            RunUntil(() => { ad.ShowTotalProdInter(600); return ad.GetTotalProdAfterShowInter() > 0; });
        }
        finally
        {
            SylaRiaFramework.Server.APP_ROOT = root;
        }
        Assert.Equal(500, ad.GetTotalProdAfterShowInter());
        Frames(60);
        ad.ShowTotalProdInter(1e9);
        Frames(2);
        Assert.Equal(1, Count("Chartboost interstitial: show"));
    }

    [Fact]
    public void DismissedLimitAlertRunsItsCallback()
    {
        Boot("admob_limit_alert_mes=limit", "admob_limit_alert_close_exit=1");
        ad.LimitAlert();
        Frames(1);
        Assert.Equal(0f, Time.timeScale);
        // Setting the interval to one below gameTime lets the alert expire on the next frame,
        // which restores timeScale to 1 and quits because of close_exit=1.
        ad.limitAlertShowInterval = ad.gameTime - 1;
        Frames(1);
        Assert.Contains("Dialog 0: closed", Output);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(EngineLoop.isQuit);
    }
}
