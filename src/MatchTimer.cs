using UnityEngine;
using System.Collections;

public class StartGameCountdown
{
    // nothing
};

public class MatchTimer : Photon.PunBehaviour
{
    /// <summary>
    /// Seconds to wait before the match starts
    /// </summary>
	[SerializeField]
    public double m_secondsBeforeMatchStart = 5;

    [SerializeField]
    public double m_secondsBeforeMatchFinishes = 90;



    const string TimeToStartProp = "st";
    double m_timeToStart;

    bool m_startCountdownSequence = false;

    bool m_gameStarted = false;


    void Start()
    {
        PMMonoSingleton<MeltaLorMessageService>.Instance.Subscribe<StartGameMessage>(OnStartGameMessage);
    }

    void OnDestroy()
    {
        // The message service outlives the scene, so the handler goes with the timer.
        if (PMMonoSingleton<MeltaLorMessageService>.Instance != null)
        {
            PMMonoSingleton<MeltaLorMessageService>.Instance.Unsubscribe<StartGameMessage>(OnStartGameMessage);
        }
    }

    void OnStartGameMessage(StartGameMessage m)
    {
        m_gameStarted = true;
    }

    /// <summary>
    /// Returns true when match has been starting yet
    /// </summary>
    public bool HasGameStarted
    {
        get 
        { 
            // True only after StartGameMessage arrives and the shared network start time has
            // passed.
            return m_gameStarted && (IsTimeToStartKnown && (PhotonNetwork.time > m_timeToStart));
        }
    }

    /// <summary>
    /// Returns true when the whole network has knowledge of a valid time to start
    /// </summary>
    public bool IsTimeToStartKnown
    {
        get 
        { 
            // A start time of 0 means no time has been set yet; any positive network time counts
            // as known.
            return m_timeToStart > 0.001f;
        }
    }

    /// <summary>
    /// Seconds until match starts
    /// </summary>
    double SecondsUntilMatchStarts
    {
        get
        {
            if(IsTimeToStartKnown)
            {
                double time = m_timeToStart - PhotonNetwork.time;
                return (time > 0) ? (time) : (0);
            }
            return 0;
        }
    }

    /// <summary>
    /// Seconds remaining once match finished
    /// </summary>
    public double SecondsBeforeMatchFinished
    {
        get
        {
            if(HasGameStarted)
            {
                // The match runs for the set length from the shared start time, e.g. start 1000 +
                // 90 s gives an end at 1090, counted on PhotonNetwork.time.
                double time = m_secondsBeforeMatchFinishes + m_timeToStart - PhotonNetwork.time; 
                return (time > 0) ? (time) : (0);
            }
            return m_secondsBeforeMatchFinishes;
        }
    }

    public bool IsGameOverYet
    {
        get
        {
            return IsTimeToStartKnown && ((SecondsBeforeMatchFinished) <= 0);
        }
    }

    void Update()
    {
		// Only the master client sets the start time, and only once; network time must be nonzero
		// so the value is not a bare offset.
		if (PhotonNetwork.isMasterClient && !IsTimeToStartKnown && PhotonNetwork.time > 0.0001f) 
		{
			// let's publish it to room
			m_timeToStart = PhotonNetwork.time + m_secondsBeforeMatchStart;

			ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable();

			roomProps.Add(TimeToStartProp, m_timeToStart);

			// Stored as a room property so clients who join later also get the same start time.
			PhotonNetwork.room.SetCustomProperties(roomProps, null, false);
		}

        // start delayed countdown until match starts
        if (IsTimeToStartKnown && (PhotonNetwork.time > m_timeToStart) && !m_startCountdownSequence)
        {
            // The flag ensures the countdown message is broadcast only once.
            m_startCountdownSequence = true;
            PMMonoSingleton<MeltaLorMessageService>.Instance.Broadcast<StartGameCountdown>(new StartGameCountdown());
        }
    }

	public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
		if (propertiesThatChanged.ContainsKey(TimeToStartProp))
		{
			// Every client, including the master, takes the start time from here.
			m_timeToStart = (double)propertiesThatChanged[TimeToStartProp];
			Debug.Log("Got StartTime: " + m_timeToStart);
		}
	}
}
