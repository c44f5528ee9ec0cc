// Stands in for the ironSource ads SDK, with no ad network: banners and interstitials are blank placeholders that load
// at once; a rewarded video exists only once a test makes one available. Events are raised synchronously.
using System;
using System.Reflection;
using UnityEngine;

public class IronSource
{
    private static IronSource agent;
    private IronSourcePlacement rewardedVideo;

    static IronSource()
    {
        Engine.Resetting += () => agent = null;
    }

    public static IronSource Agent => agent ?? (agent = new IronSource());

    // Host/test side: what the game told it.
    public string AppKey { get; private set; }
    public bool Paused { get; private set; }
    public bool BannerShown { get; private set; }
    public bool InterstitialReady { get; private set; }
    private bool bannerLoaded;

    public void init(string appKey, params string[] adUnits)
    {
        Log("init " + appKey + " " + string.Join(",", adUnits));
        AppKey = appKey;
    }

    public void shouldTrackNetworkState(bool track) => Log("shouldTrackNetworkState " + track);
    public void validateIntegration() => Log("validateIntegration");

    public void onApplicationPause(bool pause)
    {
        Log("onApplicationPause " + pause);
        Paused = pause;
    }

    public bool isRewardedVideoAvailable()
    {
        Log("isRewardedVideoAvailable " + (rewardedVideo != null));
        return rewardedVideo != null;
    }

    public void showRewardedVideo()
    {
        Log("showRewardedVideo");
        IronSourcePlacement placement = rewardedVideo;
        rewardedVideo = null;
        IronSourceEvents.RewardedVideoShown(placement);
    }

    public void loadInterstitial()
    {
        Log("loadInterstitial");
        InterstitialReady = true;
        IronSourceEvents.InterstitialReady();
    }

    public void showInterstitial()
    {
        Log("showInterstitial");
        bool ready = InterstitialReady;
        InterstitialReady = false;
        IronSourceEvents.InterstitialShown(ready);
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        Log("loadBanner " + size + " " + position);
        bannerLoaded = true;
        IronSourceEvents.BannerLoaded();
    }

    public void displayBanner()
    {
        Log("displayBanner");
        BannerShown = bannerLoaded;
    }

    public void destroyBanner()
    {
        Log("destroyBanner");
        bannerLoaded = BannerShown = false;
    }

    // Host/test side: a rewarded video with this reward becomes available.
    public void MakeRewardedVideoAvailable(string rewardName, int rewardAmount)
    {
        Log("rewarded video available: " + rewardAmount + " " + rewardName);
        rewardedVideo = new IronSourcePlacement("DefaultRewardedVideo", rewardName, rewardAmount);
        IronSourceEvents.RewardedVideoAvailable(true);
    }

    private static void Log(string message) => Debug.Log("IronSource: " + message);
}

public static class IronSourceAdUnits
{
    public static string REWARDED_VIDEO = "rewardedvideo", INTERSTITIAL = "interstitial", OFFERWALL = "offerwall",
        BANNER = "banner";
}

public class IronSourceBannerSize(string name)
{
    public static readonly IronSourceBannerSize RECTANGLE_BANNER = new IronSourceBannerSize("RECTANGLE");

    public string Name => name;
    public override string ToString() => name;
}

public enum IronSourceBannerPosition { TOP, BOTTOM }

public class IronSourceError(int code, string description)
{
    public override string ToString() => code + " : " + description;
}

public class IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
{
    public string getPlacementName() => placementName;
    public string getRewardName() => rewardName;
    public int getRewardAmount() => rewardAmount;
}

public static class IronSourceEvents
{
    public static event Action onBannerAdLoadedEvent, onBannerAdClickedEvent, onBannerAdScreenPresentedEvent,
        onBannerAdScreenDismissedEvent, onBannerAdLeftApplicationEvent, onRewardedVideoAdOpenedEvent,
        onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent,
        onInterstitialAdReadyEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClickedEvent,
        onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent, onRewardedVideoAdShowFailedEvent,
        onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;

    static IronSourceEvents()
    {
        // A new run of the app starts with no listeners: its only static fields, the events' delegates, are cleared.
        Engine.Resetting += () =>
        {
            foreach (FieldInfo field in typeof(IronSourceEvents).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                field.SetValue(null, null);
            }
        };
    }

    internal static void BannerLoaded() => onBannerAdLoadedEvent?.Invoke();
    internal static void InterstitialReady() => onInterstitialAdReadyEvent?.Invoke();
    internal static void RewardedVideoAvailable(bool available) => onRewardedVideoAvailabilityChangedEvent?.Invoke(available);

    internal static void InterstitialShown(bool ready)
    {
        if (!ready)
        {
            onInterstitialAdShowFailedEvent?.Invoke(new IronSourceError(1, "No interstitial is ready"));
            return;
        }
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdShowSucceededEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }

    internal static void RewardedVideoShown(IronSourcePlacement placement)
    {
        if (placement == null)
        {
            onRewardedVideoAdShowFailedEvent?.Invoke(new IronSourceError(2, "No rewarded video is available"));
            return;
        }
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        onRewardedVideoAdEndedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
        RewardedVideoAvailable(false);
    }
}
