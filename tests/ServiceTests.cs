/*
 * Tests the ads controller and its providers, the analytics controller, and the message service's
 * queued and immediate delivery. It also covers Photon state sync from a local object to a
 * remotely owned copy, skin index bounds and leaderboard ordinals. Ads tests drive the provider
 * through IronSource.Agent, or by calling its event handlers by name through Engine.Call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using TMPro;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Both read the singleton instance on every access, so they follow whichever scene Scenes.Boot
    /// just set up.
    /// </summary>
    static AdsController Ads { get { return PMMonoSingleton<AdsController>.Instance; } }
    static MeltaLorMessageService Messages { get { return PMMonoSingleton<MeltaLorMessageService>.Instance; } }

    [Fact]
    public void ARewardedVideoPaysItsRewardThroughTheAdsController()
    {
        Scenes.Boot();
        List<string> paid = new List<string>();
        Ads.AddRewardCallback((amount, unit) => paid.Add(amount + " " + unit));
        // Without an available video, showing pays nothing. Once a 30-coin video is made
        // available, a single show pays it once through the controller's callback as amount and
        // unit.
        Assert.False(Ads.IsIncentivisedAdAvailable(true));
        Ads.ShowIncentivisedAd();
        Assert.Empty(paid);

        IronSource.Agent.MakeRewardedVideoAvailable("coins", 30);
        Assert.True(Ads.IsIncentivisedAdAvailable(true));
        Ads.ShowIncentivisedAd();
        Assert.Equal(new[] { "30 coins" }, paid);
    }

    [Fact]
    public void ARewardedVideoPaysOnlyOnCloseAfterItsReward()
    {
        Scenes.Boot();
        IronSourceIncentivisedAdsProvider provider = Ads.GetComponent<IronSourceIncentivisedAdsProvider>();
        List<double> paid = new List<double>();
        provider.AddRewardCallback((amount, unit) => paid.Add(amount));

        // A reward counts only between an open and a close. The first open and close pay nothing,
        // and the rewarded event alone pays nothing until the following close pays 10. A later
        // open and close without a reward pay nothing more.
        Engine.Call(provider, "RewardedVideoAdOpenedEvent");
        Engine.Call(provider, "RewardedVideoAdClosedEvent");
        Engine.Call(provider, "RewardedVideoAdOpenedEvent");
        Engine.Call(provider, "RewardedVideoAdRewardedEvent", new IronSourcePlacement("Default", "coins", 10));
        Assert.Empty(paid);
        Engine.Call(provider, "RewardedVideoAdClosedEvent");
        Engine.Call(provider, "RewardedVideoAdOpenedEvent");
        Engine.Call(provider, "RewardedVideoAdClosedEvent");
        Assert.Equal(new[] { 10.0 }, paid);
    }

    [Fact]
    public void AdAvailabilityFollowsTheDebugFlagAndTheProvider()
    {
        Scenes.Boot();
        IronSource.Agent.MakeRewardedVideoAvailable("coins", 30);
        Assert.True(Ads.IsIncentivisedAdAvailable());

        // Showing the available video uses it up, so availability turns false until the
        // m_bDebugNoAdLimit flag is set, which reports availability regardless.
        IronSource.Agent.showRewardedVideo();
        Assert.False(Ads.IsIncentivisedAdAvailable());
        Scenes.Set(Ads, "m_bDebugNoAdLimit", true);
        Assert.True(Ads.IsIncentivisedAdAvailable());
    }

    [Fact]
    public void TheNullProviderOffersNothingAndTheFakeOnePaysAtOnce()
    {
        // Both providers are built without a scene. The null one is never available and never
        // calls back; the fake one is always available and pays at once when shown, its single
        // entry being its amount and unit joined as text.
        IIncentivisedAdsProvider none = new NullIncentivisedAdsProvider();
        IIncentivisedAdsProvider fake = new FakeIncentivisedAdsProvider();
        List<string> paid = new List<string>();
        none.AddRewardCallback((amount, unit) => paid.Add("null"));
        fake.AddRewardCallback((amount, unit) => paid.Add(amount + unit));
        none.ShowIncentivisedAd();
        fake.ShowIncentivisedAd();
        Assert.False(none.IsIncentivisedAdAvailable());
        Assert.True(fake.IsIncentivisedAdAvailable());
        Assert.Equal(new[] { "1800000" }, paid);
    }

    [Fact]
    public void AnalyticsRecordsEventsPushRegistrationAndMetricMessages()
    {
        Scenes.Boot();
        DeltaDNAController analytics = PMMonoSingleton<DeltaDNAController>.Instance;
        DDNA sdk = Singleton<DDNA>.Instance;
        // WatchedVideoAd records a watchVideoAdvert event carrying the UI location. Registering
        // for push turns on both the iOS and Android registrations, and unregistering turns both
        // off.
        analytics.WatchedVideoAd("Shop");
        Assert.Equal("watchVideoAdvert", sdk.RecordedEvents.Last().Name);
        Assert.Equal("Shop", sdk.RecordedEvents.Last().Parameters["UILocation"]);

        analytics.RegisterForPushNotifications();
        Assert.True(sdk.IosNotifications.Registered && sdk.AndroidNotifications.Registered);
        analytics.UnRegisterForPushNotifications();
        Assert.False(sdk.IosNotifications.Registered || sdk.AndroidNotifications.Registered);

        // A MetricMessage goes through the message service, so its event is recorded only after
        // the next frame delivers it.
        Messages.Broadcast(new MetricMessage { m_event = new GameEvent("levelUp") });
        Engine.Frame();
        Assert.Equal("levelUp", sdk.RecordedEvents.Last().Name);
    }

    [Fact]
    public void MessagesWaitForTheNextUpdateUnlessImmediate()
    {
        Scenes.Boot();
        List<string> got = new List<string>();
        Action<FulltimeMessage> first = m => got.Add("first");
        Action<FulltimeMessage> second = m => got.Add("second");
        // Subscribing the same handler twice makes it run twice, in subscription order, and
        // Broadcast holds delivery until the next frame.
        Messages.Subscribe(first);
        Messages.Subscribe(second);
        Messages.Subscribe(first);

        Messages.Broadcast(new FulltimeMessage());
        Assert.Empty(got);
        Engine.Frame();
        Assert.Equal(new[] { "first", "second", "first" }, got);

        got.Clear();
        // Unsubscribe removes only the earliest registration of the handler, leaving second then
        // first. BroadcastImmediate delivers without waiting for a frame.
        Messages.Unsubscribe(first);
        Messages.BroadcastImmediate(new FulltimeMessage());
        Assert.Equal(new[] { "second", "first" }, got);
    }

    [Fact]
    public void BrawlerAndCrownStatesReadBackAndRemoteCopiesEaseTowardThem()
    {
        Play.ToArena();
        BrawlPlayerController player = PMPlayerManager.Player;
        player.Score = 7;
        PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, player.photonView);
        GameObject remote = UnityEngine.Object.Instantiate(Resources.Load("Brawler") as GameObject, Vector3.zero, Quaternion.identity);
        remote.GetComponent<PhotonView>().owner = new PhotonPlayer(2);
        BrawlPlayerController copy = remote.GetComponent<BrawlPlayerController>();

        // Writing the local brawler into a stream and reading it into a remotely owned copy
        // carries energy and score at once. The copy's position then eases to the sent position
        // within a second. Moving the local player afterwards has no effect on the copy, since
        // nothing new is sent.
        PhotonStream written = new PhotonStream(true, null);
        ((IPunObservable)player).OnPhotonSerializeView(written, info);
        ((IPunObservable)copy).OnPhotonSerializeView(new PhotonStream(false, written.ToArray()), info);
        Assert.Equal(player.Energy, copy.Energy);
        Assert.Equal(7, copy.Score);
        Vector3 sent = player.transform.position;
        player.transform.position = new Vector3(8f, 0f, 8f);
        Engine.Run(1f);
        Assert.InRange(Vector3.Distance(sent, copy.transform.position), 0f, 0.1f);

        // The crown uses the same write and read path, and its remote copy ends within 0.1 units
        // of the local crown after a second.
        GameObject remoteCrown = UnityEngine.Object.Instantiate(Resources.Load("Crown") as GameObject, Vector3.zero, Quaternion.identity);
        remoteCrown.GetComponent<PhotonView>().owner = new PhotonPlayer(2);
        written = new PhotonStream(true, null);
        ((IPunObservable)PMGameManager.Crown).OnPhotonSerializeView(written, info);
        ((IPunObservable)remoteCrown.GetComponent<CrownPickup>()).OnPhotonSerializeView(new PhotonStream(false, written.ToArray()), info);
        Engine.Run(1f);
        Assert.InRange(Vector3.Distance(PMGameManager.Crown.transform.position, remoteCrown.transform.position), 0f, 0.1f);
    }

    [Fact]
    public void SkinsOutOfRangeAreIgnored()
    {
        Play.ToArena();
        BrawlPlayerController player = PMPlayerManager.Player;
        string skin = player.CharMeshRenderer.material.name;
        // Indexes 4 and -1 leave the material unchanged, so only 0 to 3 apply, and index 3 gives
        // GoldSkin.
        player.SetPlayerSkin(player.photonView.viewID, 4);
        player.SetPlayerSkin(player.photonView.viewID, -1);
        Assert.Equal(skin, player.CharMeshRenderer.material.name);
        player.SetPlayerSkin(player.photonView.viewID, 3);
        Assert.Equal("GoldSkin", player.CharMeshRenderer.material.name);
    }

    [Fact]
    public void LeaderboardPositionsGetTheirOrdinals()
    {
        Scenes.Boot();
        LeaderboardName row = new GameObject("Row", typeof(LeaderboardName)).GetComponent<LeaderboardName>();
        row.m_playerPosition = row.gameObject.AddComponent<TextMeshProUGUI>();
        // Name and score share one text object, since only the position text is checked.
        row.m_playerName = row.m_playerScore = new GameObject("Other", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        List<string> ordinals = new List<string>();
        // Position 0 gets no suffix, 4 takes th, and 12 takes th although it ends in 2. Positions
        // 21, 22 and 23 take st, nd and rd.
        foreach (int position in new[] { 0, 4, 12, 21, 22, 23 })
        {
            row.PopulateNameField(position, "x", 0);
            ordinals.Add(row.m_playerPosition.text);
        }
        Assert.Equal(new[] { "0", "4th", "12th", "21st", "22nd", "23rd" }, ordinals);
    }
}
