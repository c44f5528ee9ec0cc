/*
 * Test ad provider that always reports an ad ready and pays out as soon as an ad is shown, with 30
 * × 60 × 1000 = 1,800,000 and an empty unit. Banner and interstitial calls do nothing.
 */
using System;
using UnityEngine;

public class FakeIncentivisedAdsProvider : IIncentivisedAdsProvider
{
    private	IncentivisedAdsRewardCallback m_rewardCallback;

    public void SetUserName(string userName)
    {
    }

    public bool IsIncentivisedAdAvailable(bool ignoreAdCount = false)
    {
        return true;
    }

    public void ShowIncentivisedAd()
    {
        // With no callback registered, showing does nothing.
        if (m_rewardCallback != null)
        {
            const double DummyRewardAmount = 30 * 60 * 1000;
            m_rewardCallback(DummyRewardAmount, string.Empty);
        }
    }

	public void AddRewardCallback(IncentivisedAdsRewardCallback callback)
    {
        // Appends rather than replaces, so several adds without a clear fire every callback.
        m_rewardCallback += callback;
    }

	public void RemoveRewardCallback(IncentivisedAdsRewardCallback callback)
    {
        m_rewardCallback -= callback;
    }

    public void ClearRewardCallback()
    {
        m_rewardCallback = null;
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
    #endregion
}
