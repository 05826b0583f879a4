// Stand-ins for the ad network SDK wrappers and the analytics service (AdMob, AMoAd, Noah,
// Chartboost, IGAWorks, AdStir, Tapjoy, app analytics), none of which is on this machine: each
// prints what it would show or send, and shows and sends nothing.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal static class AdStandIn
{
    public static bool Show(string what)
    {
        Debug.Log(what + ": show");
        return true;
    }

    public static bool Hide(bool shown,string what)
    {
        if(shown)
        {
            Debug.Log(what + ": hide");
        }
        return false;
    }
}

public class AD_AdMob
{
    public static AD_AdMob ins = new AD_AdMob();
    public bool isBannerShow = false;
    private bool isBannerADXShow = false;
    public Dictionary<string,string> interstitialID = new Dictionary<string,string>();

    public IEnumerator ShowBanner() { isBannerShow = AdStandIn.Show("AdMob banner"); yield break; }
    public void HideBanner() { isBannerShow = AdStandIn.Hide(isBannerShow,"AdMob banner"); }
    public void ShowBannerADX(string id) { isBannerADXShow = AdStandIn.Show("AdMob ADX banner " + id); }
    public void HideBannerADX() { isBannerADXShow = AdStandIn.Hide(isBannerADXShow,"AdMob ADX banner"); }

    public IEnumerator ShowInterstitial()
    {
        string id;
        interstitialID.TryGetValue(AdManager.instance.interstitial_type,out id);
        AdStandIn.Show(id == null ? "AdMob interstitial" : "AdMob interstitial " + id);
        yield break;
    }

    public void HideInterstitial() { }
    public void ShowInterstitialADX(string id) { AdStandIn.Show("AdMob ADX interstitial " + id); }
    public void HideInterstitialADX() { }
}

public class AD_AMoAdManager
{
    public static AD_AMoAdManager ins = new AD_AMoAdManager();
    public string targetSID = string.Empty;
    private bool isBannerShow = false;
    private bool isWebviewBannerShow = false;

    public IEnumerator ShowBanner() { isBannerShow = AdStandIn.Show("AMoAd banner"); yield break; }
    public void HideBanner() { isBannerShow = AdStandIn.Hide(isBannerShow,"AMoAd banner"); }
    public IEnumerator ShowWebviewBanner() { isWebviewBannerShow = AdStandIn.Show("AMoAd webview banner"); yield break; }
    public void HideWebviewBanner() { isWebviewBannerShow = AdStandIn.Hide(isWebviewBannerShow,"AMoAd webview banner"); }
    public IEnumerator ShowInterstitial() { AdStandIn.Show("AMoAd interstitial"); yield break; }
    public void HideInterstitial() { }
    public IEnumerator ShowWebviewInterstitial() { AdStandIn.Show("AMoAd webview interstitial"); yield break; }
    public void HideWebviewInterstitial() { }
}

public class AD_NoahManager
{
    public static AD_NoahManager instance = new AD_NoahManager();
    public static bool isConnected = true;
    public bool isHideForClose = false;
    public bool isShowingBanner = false;

    public void ShowBanner() { isShowingBanner = AdStandIn.Show("Noah banner"); }
    public void HideBanner() { isShowingBanner = AdStandIn.Hide(isShowingBanner,"Noah banner"); }
}

public class AD_Chartboost
{
    public static AD_Chartboost instance = new AD_Chartboost();

    public IEnumerator ShowInterstitial() { AdStandIn.Show("Chartboost interstitial"); yield break; }
    public IEnumerator ShowRewardVideo() { AdStandIn.Show("Chartboost reward video"); yield break; }
}

public class AdstirPlugin
{
    public static AdstirPlugin instance = new AdstirPlugin();
    private bool isShow = false;

    public void Show(string spot) { isShow = AdStandIn.Show("AdStir banner " + spot); }
    public void HideAd() { isShow = AdStandIn.Hide(isShow,"AdStir banner"); }
}

public class AdstirInterstitialPlugin
{
    public static AdstirInterstitialPlugin instance = new AdstirInterstitialPlugin();

    public void Show(string spot) { AdStandIn.Show("AdStir interstitial " + spot); }
}

public class AdstirVideoReward
{
    public static AdstirVideoReward instance = new AdstirVideoReward();

    public void Init(string spotIDsKey) { Debug.Log("AdStir video: init " + spotIDsKey); }
    public void Load(int spotID) { Debug.Log("AdStir video: load " + spotID); }
}

public class AD_IGAWorks
{
    public static AD_IGAWorks instance = new AD_IGAWorks();

    public void FirstTimeExperience(string name) { Debug.Log("IGAWorks: first time experience " + name); }
}

public class TapjoyLib
{
    public static TapjoyLib instance = new TapjoyLib();

    public void NotifyPid(string id) { Debug.Log("Tapjoy: notify " + id); }
}

public class AppAnalyticsManager
{
    public static AppAnalyticsManager instance = new AppAnalyticsManager();

    public void Count(string name,string category) { Debug.Log("Analytics: count " + name + " (" + category + ")"); }
}
