using System;

/// <summary>
/// Pays an incentivised ad's reward: the amount and its unit.
/// </summary>
public delegate void IncentivisedAdsRewardCallback(double amount, string unit);

/// <summary>
/// An ad network behind AdsController: rewarded videos, banners and interstitials.
/// </summary>
public interface IIncentivisedAdsProvider
{
    void SetUserName(string userName);
    bool IsIncentivisedAdAvailable(bool ignoreAdCount = false);
    void ShowIncentivisedAd();
    void AddRewardCallback(IncentivisedAdsRewardCallback callback);
    void RemoveRewardCallback(IncentivisedAdsRewardCallback callback);
    void ClearRewardCallback();
    void AddBannerCallback(Action callback);
    void LoadBannerAd();
    void ShowBannerlAd();
    void DestroyBannerAd();
    void LoadInterstitialAd();
    void ShowInterstitialAd();
    void AddInterstitialCallback(Action readyCallback, Action closeCallback);
    void ClearInterstitialCallback();
}
