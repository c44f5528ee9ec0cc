using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameLauncher : Photon.PunBehaviour {

	#region Public Variables

	/// <summary>
	/// The maximum number of players per room
	/// </summary>
	[Tooltip("The maximum number of players per room")]
	public byte m_maxPlayersPerRoom = 6;


	#endregion

	/// <summary>
	/// where to show the loading UI - i.e. cover on top of the gameboard
	/// </summary>
	[SerializeField]
	private LoadingUI m_loadingUI;

	/// <summary>
	/// The message service object to instantiate
	/// </summary>
	[Tooltip("MeltaLor event message service")]
	public GameObject m_messageService;

	/// <summary>
	/// The ads service object to instantiate
	/// </summary>
	[Tooltip("MeltaLor ads provider service")]
	public GameObject m_adsService;

    /// <summary>
    /// The analytics service object to instantiate
    /// </summary>
    [Tooltip("Analyitics service")]
    public GameObject m_deltaDNAService;


    string _gameVersion = "0.01";
    string _roomName = string.Empty;

    bool _isConnecting;
    bool _rejoin;


    /// <summary>
    /// Time-to-live values in milliseconds (60000 = 60 s); nothing in this class passes them to the
    /// room options yet.
    /// </summary>
    const int PlayerTTL = 60000;
    const int EmptyRoomTTL = 60000;

    #region MonoBehaviour Callbacks

    /// <summary>
    /// MonoBehaviour method called on GameObject by Unity during early initialization phase.
    /// </summary>
    void Awake()
    {
        // With automatic lobby joining off, PUN calls OnConnectedToMaster after connecting, and
        // that is where the random join starts.
        PhotonNetwork.autoJoinLobby = false;
        // Lets the master client's LoadLevel("Arena") move every client in the room to the same
        // scene.
        PhotonNetwork.automaticallySyncScene = true;
    }

    /// <summary>
    /// MonoBehaviour method called on GameObject by Unity during initialization phase.
    /// </summary>
    void Start()
    {
        // Each service is created only when none exists yet, so coming back to this scene does not
        // leave duplicates.
        var ms = FindObjectOfType<MeltaLorMessageService>();
        if (ms == null)
        {
            Instantiate(m_messageService);
        }

        var ac = FindObjectOfType<AdsController>();
        if (ac == null)
        {
            Instantiate(m_adsService);
        }

        var dd = FindObjectOfType<DeltaDNAController>();
        if (dd == null)
        {
            Instantiate(m_deltaDNAService);
        }

        // The callback is registered before the load starts, so a banner that loads at once is
        // still shown.
        PMMonoSingleton<AdsController>.Instance.AddBannerCallback(OnBannerReady);
        PMMonoSingleton<AdsController>.Instance.LoadBannerAd();
    }

    void OnBannerReady()
    {
        PMMonoSingleton<AdsController>.Instance.ShowBannerlAd();
    }

	#endregion


	#region Public Methods

	/// <summary>
	/// Start the connection process.
	/// - If already connected, we attempt joining a random room
	/// - if not yet connected, Connect this application instance to Photon Cloud Network
	/// </summary>
	public void Connect()
	{
		// Change the UI to match the connection flow
		m_loadingUI.gameObject.SetActive(true);
		// The progress text starts at 0% on every attempt; later stages raise it to 25%, then 50%,
		// then 100%.
		m_loadingUI.LoadingPercentText.text = "0%";

		// reset the rejoin flag for this new connection attempt
		_rejoin = false;

		// Keep track of the fact that we are trying to connect
		_isConnecting = true;

		// we check if we are connected or not, we join if we are , else we initiate the connection to the server.
		if (PhotonNetwork.connected)
		{
			LogFeedback("Joining Random Room...");

			// update UI
			m_loadingUI.LoadingText.text = "Trying to join random game...";

			// #Critical we need at this point to attempt joining a Random Room. If it fails, we'll get notified in OnPhotonRandomJoinFailed() and we'll create one.
			PhotonNetwork.JoinRandomRoom();
		}
		else
		{
			LogFeedback("Connecting...");

			// #Critical, we must first and foremost connect to Photon Online Server.
			PhotonNetwork.ConnectUsingSettings(_gameVersion);
		}
	}

	#endregion

	#region Bridge RPC Methods

	void LogFeedback(string message) { Debug.Log(message); }

	#endregion

	#region Photon.PunBehaviour CallBacks

	/// <summary>
	/// Called after the connection to the master is established and authenticated
	/// but only when PhotonNetwork.autoJoinLobby is false.
	/// </summary>
	/// <remarks>
	/// If you set PhotonNetwork.autoJoinLobby to true, this method is not called.
	/// Instead, OnJoinedLobby() gets called after the connection to the master.
	/// </remarks>
	public override void OnConnectedToMaster()
	{
		Debug.Log(string.Concat("Region:", PhotonNetwork.networkingPeer.CloudRegion));
		// This only runs when Connect started the flow, so reconnecting to the master for any
		// other reason does not join a room.
		if (_isConnecting)
		{
			LogFeedback("OnConnectedToMaster: Next -> try to Join Random Room");
			Debug.Log("DemoAnimator/Launcher: OnConnectedToMaster() was called by PUN. Now this client is connected and could join a room.\n Calling: PhotonNetwork.JoinRandomRoom(); Operation will fail if no room found");

			// #Critical: The first we try to do is to join a potential existing room. If there is, good, else, we'll be called back with OnPhotonRandomJoinFailed()
			PhotonNetwork.JoinRandomRoom();

			//update UI
			m_loadingUI.Slider.value = 0.25f;
			m_loadingUI.LoadingPercentText.text = "25%";
		}
	}

	/// <summary>
	/// Called after a random join request failed, e.g. it did not find a room to join.
	/// </summary>
	/// <remarks>
	/// Create a Room if the join failed.
	/// </remarks>
	/// <param name="codeAndMsg">contains short error code and message.</param>
	public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		// A failed random join means no open room was found, so this client creates one and
		// becomes its master client.
		LogFeedback("<Color=Red>OnPhotonRandomJoinFailed</Color>: Next -> Create a new Room");
		Debug.Log("DemoAnimator/Launcher:OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one.\nCalling: PhotonNetwork.CreateRoom(null, new RoomOptions() {maxPlayers = 4}, null);");

		// #Critical: we failed to join a random room, maybe none exists or they are all full. No worries, we create a new room.
		PhotonNetwork.CreateRoom(null, new RoomOptions() { MaxPlayers = m_maxPlayersPerRoom }, null);
	}

	public override void OnConnectionFail(DisconnectCause cause )
	{
		// Only a client timeout while on the game server marks the room for rejoining; any other
		// cause clears the flag.
		if( PhotonNetwork.Server == ServerConnection.GameServer )
		{
			switch( cause )
			{
			case DisconnectCause.DisconnectByClientTimeout:
				_rejoin = true;
				break;

			default:
				_rejoin = false;
				break;
			}
		}
	}

	/// <summary>
	/// Called after disconnecting from the Photon server.
	/// </summary>
	/// <remarks>
	/// In some cases, other callbacks are called before OnDisconnectedFromPhoton is called.
	/// Examples: OnConnectionFail() and OnFailedToConnectToPhoton().
	/// </remarks>
	public override void OnDisconnectedFromPhoton()
	{
		LogFeedback("<Color=Red>OnDisconnectedFromPhoton</Color>");
		Debug.LogError("DemoAnimator/Launcher:Disconnected");

		// Cleared so a later master connection does not join a random room unless Connect is
		// called again.
		_isConnecting = false;

		// Tries a single reconnect-and-rejoin first; the manual path below only rejoins when
		// _rejoin was set and a room name was saved.
		if( PhotonNetwork.ReconnectAndRejoin() )
		{
			Debug.Log("Reconnect and rejoin successful");
		}
		else
		{
			if( PhotonNetwork.Reconnect()
				&& _rejoin
				&& !string.IsNullOrEmpty( _roomName ) )
			{
				if( !PhotonNetwork.ReJoinRoom( _roomName ) )
				{
					// FAIL
					Debug.LogError("Error trying to reconnect and rejoin");
				}
				else
				{
					// WIN
					Debug.Log("Rejoin room successful:" + _roomName);
				}
			}
		}
	}

	/// <summary>
	/// Called when entering a room (by creating or joining it). Called on all clients (including the Master Client).
	/// </summary>
	/// <remarks>
	/// This method is commonly used to instantiate player characters.
	/// If a match has to be started "actively", you can call an [PunRPC](@ref PhotonView.RPC) triggered by a user's button-press or a timer.
	///
	/// When this is called, you can usually already access the existing players in the room via PhotonNetwork.playerList.
	/// Also, all custom properties should be already available as Room.customProperties. Check Room.playerCount to find out if
	/// enough players are in the room to start playing.
	/// </remarks>
	public override void OnJoinedRoom()
	{
		LogFeedback("<Color=Green>OnJoinedRoom</Color> with " + PhotonNetwork.room.PlayerCount + " Player(s)");

        // Once a room is joined the banner is removed and the match start is logged.
        PMMonoSingleton<DeltaDNAController>.Instance.StartMatch(1);
        PMMonoSingleton<AdsController>.Instance.DestroyBannerAd();

		// keeping track of the room name to rejoin room if we get disconnected from the game whike in that room
		_roomName = PhotonNetwork.room != null ? PhotonNetwork.room.Name : string.Empty;

		//update UI
		m_loadingUI.Slider.value = 0.5f;
		// A player count of 1 means this client created the room and waits for others to join.
		if (PhotonNetwork.room.PlayerCount == 1) {
			m_loadingUI.LoadingText.text = "Waiting for other players...";
		} else {
			m_loadingUI.LoadingText.text = "Connecting to someone's game!";
		}

		// The master waits 10 s so others can join before the arena loads; other clients wait 1 s.
		// Both tweens run the bar and text from 50% to 100% over the same time as LoadArena.
		DOTween.To((x) => { m_loadingUI.Slider.value = x; }, m_loadingUI.Slider.value, 1f, PhotonNetwork.isMasterClient?10f:1f);
		DOTween.To((value) => {
			m_loadingUI.LoadingPercentText.text = string.Format("{0}%", (int)value);
		}, 50, 100, PhotonNetwork.isMasterClient?10f:1f);

		StartCoroutine (LoadArena());
	}

	IEnumerator LoadArena()
	{
		// Must match the tween length above so the bar reaches 100% when the level loads.
		yield return new WaitForSeconds(PhotonNetwork.isMasterClient?10:1);

		// #Critical
		// Load the persistent Game Area.
		PhotonNetwork.LoadLevel("Arena");
		m_loadingUI.LoadingPercentText.text = "100%";
		m_loadingUI.Slider.value = 1;
	}

	#endregion
}
