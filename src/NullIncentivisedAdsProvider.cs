/*
 * Provider that never reports an incentivised ad as available and ignores every call. Calls
 * through IIncentivisedAdsProvider reach the explicit implementations; the public methods sharing
 * their names run only through a reference typed as this class.
 */
using System;
using UnityEngine;

public class NullIncentivisedAdsProvider : IIncentivisedAdsProvider
{
    public void SetUserName(string userName)
    {
    }

    public bool IsIncentivisedAdAvailable(bool ignoreAdCount = false)
    {
        // Always false, whatever ignoreAdCount is.
        return false;
    }

    public void ShowIncentivisedAd()
    {
    }

    public void AddRewardCallback(IncentivisedAdsRewardCallback callback)
    {
    }

    public void RemoveRewardCallback(IncentivisedAdsRewardCallback callback)
    {
    }

    public void ClearRewardCallback()
    {
    }

    #region Not supported
    void IIncentivisedAdsProvider.AddBannerCallback(Action callback)
    {
    }

    void IIncentivisedAdsProvider.DestroyBannerAd()
    {
    }

    void IIncentivisedAdsProvider.ShowBannerlAd()
    {
    }

    void IIncentivisedAdsProvider.LoadBannerAd()
    {
    }

    void IIncentivisedAdsProvider.ShowInterstitialAd()
    {
    }

    void IIncentivisedAdsProvider.LoadInterstitialAd()
    {
    }

    void IIncentivisedAdsProvider.AddInterstitialCallback(Action readyCallback, Action closeCallback)
    {
    }

    void IIncentivisedAdsProvider.ClearInterstitialCallback()
    {
    }

    public void ShowInterstitialAd()
    {
    }

    public void LoadInterstitial()
    {
    }

    public void AddInterstitialCallback(Action readyCallback, Action closeCallback)
    {
    }

    public void ClearInterstitialCallback()
    {
    }
    #endregion
}
