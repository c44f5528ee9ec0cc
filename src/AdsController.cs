/*
 * Fronts an ad provider for the rest of the game: Awake starts the IronSource SDK and attaches an
 * IronSourceIncentivisedAdsProvider component, and each public ad method forwards to that
 * provider. Showing a rewarded or interstitial ad also appends the current Unix time in seconds to
 * an in-memory list. That list can be loaded from and saved to PlayerPrefs as space-separated
 * numbers under one key. Each availability check reloads the list and drops stored times that are
 * not later than now.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdsController : PMMonoSingleton<AdsController>, IIncentivisedAdsProvider
{
    /// <summary>
    /// Set once in Awake, and every forwarding method below dereferences it, so none of them may
    /// run before Awake.
    /// </summary>
    private IIncentivisedAdsProvider m_incentivisedAdsProvider;

    /// <summary>
    /// When ticked in the inspector, IsIncentivisedAdAvailable returns true at once, skipping both
    /// the profile read and the provider.
    /// </summary>
    [SerializeField]
    private bool m_bDebugNoAdLimit;

    // Ordered list of the times (seconds since epoch) that an ad has been viewed.
    // Timestamps that are not in the future are cleared when reading from and
    // saving to player preferences.
    private List<long> m_incentivedAdsViewed = new List<long>();

    private void Awake()
    {
        // Initialisation comes first so the SDK is started before the provider component, whose
        // Awake subscribes to the SDK events, is attached.
        InitAdsController();
        m_incentivisedAdsProvider = gameObject.AddComponent<IronSourceIncentivisedAdsProvider>();
        // Keeps this GameObject, and so the provider component on it, alive across scene loads.
        DontDestroyOnLoad(this);
    }

    protected override void _Start()
    {
    }

    private void InitAdsController()
    {
        // One call starts the agent with the app key and the rewarded video, interstitial,
        // offerwall and banner units; network state tracking and the SDK's integration check
        // follow.
        IronSource.Agent.init("IRONSOURCE_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.OFFERWALL, IronSourceAdUnits.BANNER);
        IronSource.Agent.shouldTrackNetworkState(true);
        IronSource.Agent.validateIntegration();
    }

    private void OnApplicationPause(bool pause)
    {
        // Passes pause and resume to the SDK.
        IronSource.Agent.onApplicationPause(pause);
    }

    public void SetUserName(string userName)
    {
        m_incentivisedAdsProvider.SetUserName(userName);
    }

    // Checks if there is an ad available, but doesn't actually do any loading itself.
    public bool IsIncentivisedAdAvailable(bool ignoreAdCount = false)
    {
        if (m_bDebugNoAdLimit)
        {
            return true;
        }

        // Clears the in-memory list and reloads it from PlayerPrefs, so entries added since the
        // last write are replaced by the stored ones.
        ReadFromProfile();

        // The provider answers whether an ad is ready to show.
        return m_incentivisedAdsProvider.IsIncentivisedAdAvailable(ignoreAdCount);
    }

    public void LoadBannerAd()
    {
        m_incentivisedAdsProvider.LoadBannerAd();
    }


    public void LoadInterstitialAd()
    {
        m_incentivisedAdsProvider.LoadInterstitialAd();
    }

    public void ShowIncentivisedAd()
    {
        m_incentivisedAdsProvider.ShowIncentivisedAd();
        // The timestamp is recorded right after the show request, whether or not the provider
        // actually opens an ad.
        m_incentivedAdsViewed.Add(SecondsSinceEpoch());
    }

    public void ShowInterstitialAd()
    {
        m_incentivisedAdsProvider.ShowInterstitialAd();
        m_incentivedAdsViewed.Add(SecondsSinceEpoch());
    }

    public void DestroyBannerAd()
    {
        m_incentivisedAdsProvider.DestroyBannerAd();
    }

    public void ShowBannerlAd()
    {
        m_incentivisedAdsProvider.ShowBannerlAd();
    }


    public void AddBannerCallback(Action callback)
    {
        m_incentivisedAdsProvider.AddBannerCallback(callback);
    }

    public void AddRewardCallback(IncentivisedAdsRewardCallback callback)
    {
        // Clearing first leaves at most one reward callback registered through this controller.
        ClearRewardCallback();
        m_incentivisedAdsProvider.AddRewardCallback(callback);
    }

    public void AddInterstitialCallback(Action readyCallback, Action closeCallback)
    {
        m_incentivisedAdsProvider.AddInterstitialCallback(readyCallback, closeCallback);
    }
    public void RemoveRewardCallback(IncentivisedAdsRewardCallback callback)
    {
        m_incentivisedAdsProvider.RemoveRewardCallback(callback);
    }

    public void ClearRewardCallback()
    {
        m_incentivisedAdsProvider.ClearRewardCallback();
    }

    #region Profile Data
    private long SecondsSinceEpoch()
    {
        // Whole seconds since the Unix epoch; the cast to long drops the fraction, so 12.9 elapsed
        // seconds gives 12.
        return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    private void ClearOldIncentivisedAdsViewed()
    {
        long now = SecondsSinceEpoch();

        // Stepping i back after RemoveAt re-checks the slot the next element shifted into; with
        // [5, 20] and now = 10, 5 is removed, i returns to 0 and 20 is kept.
        for (int i = 0; i < m_incentivedAdsViewed.Count; ++i)
        {
            long timestamp = m_incentivedAdsViewed[i];
            if (timestamp <= now)
            {
                m_incentivedAdsViewed.RemoveAt(i);
                --i;
            }
        }
    }

    private void ReadFromProfile()
    {
        m_incentivedAdsViewed.Clear();

        string raw = PlayerPrefs.GetString("incentivisedAdsViewed", string.Empty);
        // Tokens that fail TryParse are skipped, such as the empty one after the trailing space:
        // "100 200 " splits to "100", "200", "" and yields two stamps; a missing key gives an
        // empty list.
        string[] rawSplit = raw.Split(' ');
        foreach (string rawStamp in rawSplit)
        {
            long stamp;
            if (long.TryParse(rawStamp, out stamp))
            {
                m_incentivedAdsViewed.Add(stamp);
            }
        }

        ClearOldIncentivisedAdsViewed();
    }

    private void WriteToProfile()
    {
        // Prunes before saving, so only times later than now are written.
        ClearOldIncentivisedAdsViewed();

        string rawText = string.Empty;
        foreach (long timestamp in m_incentivedAdsViewed)
        {
            // Each stamp is followed by a space, the separator ReadFromProfile splits on.
            rawText += timestamp.ToString();
            rawText += " ";
        }
        PlayerPrefs.SetString("incentivisedAdsViewed", rawText);
    }
    #endregion


    public void ClearInterstitialCallback()
    {
        m_incentivisedAdsProvider.ClearInterstitialCallback();
    }
}
