/*
 * Bridges game metrics to the DeltaDNA SDK. On start it sets debug logging, starts the SDK, stamps
 * the app version and subscribes to MetricMessage on the message service, so each published
 * message's event is recorded. Helpers record match-start and video-ad events directly and
 * register or unregister iOS and Android push notifications.
 */
using UnityEngine;
using DeltaDNA;

/// <summary>
/// Carrier for a GameEvent that is published through the message service and recorded by
/// DeltaDNAController.
/// </summary>
public class MetricMessage{
		public GameEvent m_event;
}

public class DeltaDNAController : PMMonoSingleton<DeltaDNAController> {

	protected override void _Start()
	{
		Singleton<DDNA>.Instance.SetLoggingLevel( DeltaDNA.Logger.Level.DEBUG );
        Singleton<DDNA>.Instance.StartSDK();
		Singleton<DDNA>.Instance.ClientVersion = Application.version;

		// Undone in _OnDestroy.
		PMMonoSingleton<MeltaLorMessageService>.Instance.Subscribe<MetricMessage>(OnMetricsEvent);

		DontDestroyOnLoad(this);
	}
    
    protected override void _OnDestroy()
	{
		// The service may already be destroyed while the app closes.
		if (PMMonoSingleton<MeltaLorMessageService>.Instance != null)
		{
			PMMonoSingleton<MeltaLorMessageService>.Instance.Unsubscribe<MetricMessage>(OnMetricsEvent);
		}
        // Base cleanup runs after the unsubscribe.
        base._OnDestroy();
	}

	private void OnMetricsEvent(MetricMessage message)
	{
        Singleton<DDNA>.Instance.RecordEvent( message.m_event );
	}

    public void RegisterForPushNotifications()
    {
		Singleton<DDNA>.Instance.IosNotifications.RegisterForPushNotifications ();
		Singleton<DDNA>.Instance.AndroidNotifications.RegisterForPushNotifications (false);
    }

    public void UnRegisterForPushNotifications()
    {
        Singleton<DDNA>.Instance.IosNotifications.UnregisterForPushNotifications ();
        Singleton<DDNA>.Instance.AndroidNotifications.UnregisterForPushNotifications();
    }

    public void StartMatch(int userLevel = 1)
    {
		Debug.Log ("DDNA record event [startMatch]");

		GameEvent gameEvent = new GameEvent("startMatch").AddParam("userLevel", userLevel);
		Singleton<DDNA>.Instance.RecordEvent(gameEvent);
    }

	public void WatchedVideoAd(string screenName)
	{
		GameEvent gameEvent = new GameEvent("watchVideoAdvert").AddParam("UILocation", screenName);
		Singleton<DDNA>.Instance.RecordEvent(gameEvent);

	}
}
