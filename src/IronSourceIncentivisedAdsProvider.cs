/*
 * Ad provider built on the IronSource SDK. Awake subscribes handlers to the SDK's static banner,
 * rewarded video and interstitial events, and the public methods send load, show and destroy
 * requests to the agent. A rewarded video runs in steps: the opened event resets the pending
 * reward, the rewarded event stores its amount and name, and the closed event passes them to the
 * reward callback. Showing an interstitial or rewarded video mutes the main camera's AudioSource,
 * and the close, end, reward and failure events unmute it.
 */
using System;
using UnityEngine;

public class IronSourceIncentivisedAdsProvider : MonoBehaviour, IIncentivisedAdsProvider
{
    private IncentivisedAdsRewardCallback m_rewardCallback;
    /// <summary>
    /// Pending reward set by RewardedVideoAdRewardedEvent and reset when a video opens.
    /// </summary>
    private double m_rewardAmount;
    private string m_rewardUnit;
    /// <summary>
    /// Part of the payout gate in RewardedVideoAdClosedEvent; reset to false when a video opens.
    /// </summary>
    private bool m_userClosedEarly;
    /// <summary>
    /// Multicast delegates: AddInterstitialCallback appends to them, and ClearInterstitialCallback
    /// drops all.
    /// </summary>
    private Action m_interstitialClosedCallback;
    private Action m_interstitialReadyCallback;
    private Action m_bannerAdReadyCallback;

    private void Awake()
    {
        // Each instance subscribes once here to the SDK's static events; no handler is
        // unsubscribed in this class.
        RegisterBannerAdEvents();
        RegisterRewardVideoAdEvents();
        RegisterInterstitialEvents();
        Debug.Log("IronSource: Start");
    }

    #region BannerAdEvents
    private void RegisterBannerAdEvents()
    {
        IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
        IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
        IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
        IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
        IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
        IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;
    }

    #endregion

    #region RewardedVideoEvents
    private void RegisterRewardVideoAdEvents()
    {
        //Video Rewarded Ad Events
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
    }

    #endregion

    #region Interstitial Ad Events
    private void RegisterInterstitialEvents()
    {
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
    }
    #endregion

    void BannerAdLoadedEvent()
    {
        // The banner callback is optional; a load with none set does nothing more.
        if (m_bannerAdReadyCallback != null)
        {
            m_bannerAdReadyCallback();
        }
    }
    void BannerAdLoadFailedEvent(IronSourceError error) { }
    void BannerAdClickedEvent() { }
    void BannerAdScreenPresentedEvent() { }
    void BannerAdScreenDismissedEvent() { }
    void BannerAdLeftApplicationEvent() { }

    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
		Debug.Log ("IronSource InterstitialAdLoadFailedEvent:" + error.ToString());
    }
    void InterstitialAdShowSucceededEvent()
    {
        Debug.Log("IronSource InterstitialAdShowSucceededEvent");
    }
    void InterstitialAdShowFailedEvent(IronSourceError error)
    {
		Debug.Log ("IronSource InterstitialAdShowFailedEvent:" + error.ToString());

        // ShowInterstitialAd muted the camera audio.
        AudioSource cameraAudio = Camera.main.GetComponent<AudioSource>();
        if (cameraAudio != null)
        {
            cameraAudio.mute = false;
        }
    }
    void InterstitialAdClickedEvent() { }
    void InterstitialAdClosedEvent()
    {
        Debug.Log("IronSource InterstitialAdClosedEvent");

        // ShowInterstitialAd muted the camera audio.
        AudioSource cameraAudio = Camera.main.GetComponent<AudioSource>();
        if (cameraAudio != null)
        {
            cameraAudio.mute = false;
        }

        if (m_interstitialClosedCallback != null)
        {
            m_interstitialClosedCallback();
        }

    }
    void InterstitialAdReadyEvent()
    {
		Debug.Log ("IronSource InterstitialAdReadyEvent");
        if (m_interstitialReadyCallback != null)
        {
            m_interstitialReadyCallback();
        }
    }
    void InterstitialAdOpenedEvent()
    {
        Debug.Log("IronSource InterstitialAdOpenedEvent");
    }


    #region RewardedVideo


    void RewardedVideoAdOpenedEvent()
    {
        // Camera audio stays muted while the ad plays.
        AudioSource cameraAudio = Camera.main.GetComponent<AudioSource>();
        if (cameraAudio != null)
        {
            cameraAudio.mute = true;
        }

        // Resetting here keeps an earlier video's reward from being paid when this one closes
        // without a rewarded event.
        m_rewardAmount = 0;
        m_rewardUnit = string.Empty;
        m_userClosedEarly = false;

        Debug.Log("IronSource: RewardedVideoAdOpenedEvent");
    }




    void RewardedVideoAdClosedEvent()
    {
        AudioSource cameraAudio = Camera.main.GetComponent<AudioSource>();

        if (cameraAudio != null)
        {
            cameraAudio.mute = false;
        }

        Debug.Log("IronSource: RewardedVideoAdClosedEvent");
        // Pays only when a rewarded event arrived after this video opened (nonzero amount and
        // non-empty name) and the close was not flagged as early; an amount still 0 from the reset
        // skips the callback.
        if (m_rewardCallback != null && m_rewardAmount != 0 && m_rewardUnit != string.Empty && !m_userClosedEarly)
        {
            Debug.Log("IronSource: Start Callback");
            m_rewardCallback(m_rewardAmount, m_rewardUnit);
        }
    }




    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        Debug.Log("IronSource: RewardedVideoAvailabilityChangedEvent: " + available);
    }

    void RewardedVideoAdStartedEvent()
    {
        Debug.Log("IronSource: RewardedVideoAdStartedEvent");
    }

void RewardedVideoAdEndedEvent()
{
    Debug.Log("IronSource: RewardedVideoAdEndedEvent");

    AudioSource cameraAudio = Camera.main.GetComponent<AudioSource>();

    if (cameraAudio != null)
    {
        cameraAudio.mute = false;
    }
}

void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
{
    AudioSource cameraAudio = Camera.main.GetComponent<AudioSource>();

    if (cameraAudio != null)
    {
        cameraAudio.mute = false;
    }

    // Stored, not paid; payment waits for the closed event.
    m_rewardAmount = placement.getRewardAmount();
    m_rewardUnit = placement.getRewardName();
}

void RewardedVideoAdShowFailedEvent(IronSourceError error)
{


    AudioSource cameraAudio = Camera.main.GetComponent<AudioSource>();

    if (cameraAudio != null)
    {
        cameraAudio.mute = false;
    }
}
#endregion


public void SetUserName(string userName)
{
}

// Checks if there is an ad available, but doesn't actually do any loading itself.
public bool IsIncentivisedAdAvailable(bool ignoreAdCount = false)
{
    // The answer comes straight from the SDK; ignoreAdCount is not consulted.
    return IronSource.Agent.isRewardedVideoAvailable();
}

public void AddInterstitialCallback(Action readyCallback, Action closeCallback)
{
    Debug.Log("IronSource AddInterstitialCallback");
    // Appends, so callbacks pile up until RemoveInterstitialCallback or ClearInterstitialCallback.
    m_interstitialReadyCallback += readyCallback;
    m_interstitialClosedCallback += closeCallback;
}

public void RemoveRewardCallback(IncentivisedAdsRewardCallback callback)
{
    Debug.Log("IronSource RemoveRewardCallback");
    m_rewardCallback -= callback;
}

public void AddRewardCallback(IncentivisedAdsRewardCallback callback)
{
    Debug.Log("IronSource AddRewardCallback");
    // Clearing first makes this replace any earlier reward callback.
    ClearRewardCallback();
    m_rewardCallback += callback;
}

public void AddBannerCallback(Action callback)
{
    Debug.Log("IronSource AddRewardCallback");
    // Reset then add, so only the latest banner callback is kept.
    m_bannerAdReadyCallback = null;
    m_bannerAdReadyCallback += callback;
}

public void RemoveInterstitialCallback(Action readyCallback, Action closeCallback)
{
    Debug.Log("IronSource RemoveInterstitialCallback");
    m_interstitialReadyCallback -= readyCallback;
    m_interstitialClosedCallback -= closeCallback;
}

public void LoadInterstitialAd()
{

	Debug.Log ("IronSource LoadInterstitial");
    IronSource.Agent.loadInterstitial();
}

public void LoadBannerAd()
{
	Debug.Log ("IronSource LoadBannerAd");
    // Asks for a rectangle banner at the bottom; BannerAdLoadedEvent then runs the banner
    // callback.
    IronSource.Agent.loadBanner(IronSourceBannerSize.RECTANGLE_BANNER, IronSourceBannerPosition.BOTTOM);
}

public void ShowBannerlAd()
{
    Debug.Log("IronSource ShowBannerlAd");
    IronSource.Agent.displayBanner();
}

public void DestroyBannerAd()
{
    Debug.Log("IronSource DestroyBannerAd");
    IronSource.Agent.destroyBanner();
}

public void ShowInterstitialAd()
{
	Debug.Log ("IronSource ShowInterstitialAd");

    // Stays muted until InterstitialAdClosedEvent or InterstitialAdShowFailedEvent unmutes it.
    AudioSource cameraAudio = Camera.main.GetComponent<AudioSource>();
    if (cameraAudio != null)
    {
        cameraAudio.mute = true;
    }

    IronSource.Agent.showInterstitial();
}

public void ShowIncentivisedAd()
{
	Debug.Log ("IronSource ShowIncentivisedAd");
    // With no video ready it returns before muting, so no mute is left waiting for an event that
    // will not come.
    if (!IronSource.Agent.isRewardedVideoAvailable())
    {
        return;
    }
    
    AudioSource cameraAudio = Camera.main.GetComponent<AudioSource>();
    if(cameraAudio != null)
    {
        cameraAudio.mute = true;
    }

    IronSource.Agent.showRewardedVideo();
}

public void ClearRewardCallback()
{
    m_rewardCallback = null;
}

public void ClearInterstitialCallback()
{
    m_interstitialClosedCallback = null;
    m_interstitialReadyCallback = null;
}
}
