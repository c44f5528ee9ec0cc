/*
 * Networked ball, handled as the crown, in a Photon room. Ownership spreads through a raised event
 * carrying the holder's view ID, which each client turns into parenting the ball to that player's
 * holding node with physics off. Kicking detaches it, turns physics back on and applies an impulse
 * from the kicker's facing. While it is free, the view owner streams position, rotation and
 * velocity, and other clients steer toward a lag-extrapolated position. If the holder dies or
 * disconnects the ball is detached, and the master client respawns it at a random spot.
 */
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;

public class Ball : Photon.PunBehaviour, IPunObservable
{
    [SerializeField]
    private float m_shotForce;
    [SerializeField]
    private float m_passForce;
    [SerializeField]
    private Rigidbody m_rigidbody;
	[SerializeField]
	private GameObject m_trailRenderer;

    private Vector3 m_initialPosition;
    private Quaternion m_rotation;

    /// <summary>
    /// Player holding the ball, or null while it is free; FixedUpdate smoothing and the death and
    /// disconnect checks depend on it.
    /// </summary>
    public BrawlBaseController BallOwner { get; internal set; }
    private BrawlBaseController m_previousBallOwner;
    private bool m_ballInMotion;
    public bool SentGoal;

    public const byte EvBallClaimed = 1;
    /// <summary>
    /// Static flag set when a Ball starts, readable without a reference to the instance.
    /// </summary>
    public static bool s_hasFinishedLoading;

    // Network
    private Vector3 m_networkPosition = Vector3.zero;
    /// <summary>
    /// Position and rotation targets received from the view owner; FixedUpdate moves remote copies
    /// toward them.
    /// </summary>
    private Quaternion m_networkRotation = Quaternion.identity;

    void Start()
    {
        s_hasFinishedLoading = true;
    }

    public void SendCrownClaimedEvent(int photonViewID)
    {
        ExitGames.Client.Photon.Hashtable data = new ExitGames.Client.Photon.Hashtable() { { "viewid", photonViewID } };
        // Sent reliably to all clients including the sender and added to the room cache, so
        // players who join later also receive the claim.
        PhotonNetwork.RaiseEvent(EvBallClaimed, data, true,
            new RaiseEventOptions() { Receivers = ReceiverGroup.All, CachingOption = EventCaching.AddToRoomCache });
    }

    public void ClearEventClaimedEvent()
    {
        ExitGames.Client.Photon.Hashtable data = new ExitGames.Client.Photon.Hashtable() { { "viewid", -1 } };
        // Sends view ID -1 and asks the room cache to drop cached claim events, so later joiners
        // don't replay an old claim.
        PhotonNetwork.RaiseEvent(EvBallClaimed, data, true,
            new RaiseEventOptions() { CachingOption = EventCaching.RemoveFromRoomCache });
    }

    void OnEvent(byte eventcode, object content, int senderid)
    {
        if (eventcode == EvBallClaimed)
        {
            ExitGames.Client.Photon.Hashtable data = content as ExitGames.Client.Photon.Hashtable;
            // Content without an int under "viewid" is ignored, such as the empty table KickBall
            // raises.
            if (data == null || !(data["viewid"] is int))
                return;
            int photonViewID = (int)data["viewid"];
            SetBallOwner(photonViewID);
        }
    }

    private void SetBallOwner(int photonViewID)
    {
        // If no view matches the ID, or it has no BrawlBaseController, ownership stays unchanged.
        PhotonView view = PhotonView.Find(photonViewID);
        if (view == null)
            return;
        BrawlBaseController player = view.GetComponent<BrawlBaseController>();
        if (player == null)
            return;
        m_previousBallOwner = BallOwner;
        BallOwner = player;

        CheckAndHandleStolenBall(m_previousBallOwner, BallOwner);

        // With worldPositionStays false plus the local reset, the ball snaps onto the holding
        // node; physics is then turned off so it rides with the player instead of falling.
        this.transform.SetParent(player.HoldingCrownNode, false);
        this.transform.ResetLocal();
        EnablePhysics(false);
    }

    private void CheckAndHandleStolenBall(BrawlBaseController previousBallOwner, BrawlBaseController newOwner)
    {
        if (previousBallOwner == null)
            return;

        BrawlPlayerController localUser = PMPlayerManager.Player;

        // Only the client whose local player held the ball reacts, so LostCrown runs on that
        // player's own device.
        if (previousBallOwner == localUser && newOwner != localUser)
        {
            localUser.LostCrown();
        }
    }

    [PunRPC]
    public void KickBall(bool wasHeld)
    {
        // Captured before DetatchFromPlayer clears BallOwner, since the impulse needs the kicker's
        // facing; a kick therefore needs a current owner.
        BrawlBaseController kicker = BallOwner;

        EnablePhysics(true);
        DetatchFromPlayer();
		
		m_rigidbody.velocity = Vector3.zero;
		m_rigidbody.angularVelocity = Vector3.zero;

        float force = 0;

        if (wasHeld)
            force = m_shotForce;
        else
            force = m_passForce;

        // Impulse along the kicker's forward plus a fixed 2 along its up; with shot force 10 and
        // an upright kicker facing +z, the impulse is (0, 2, 10).
        m_rigidbody.AddForce(kicker.transform.forward * force + kicker.transform.up * 2, ForceMode.Impulse);

		m_trailRenderer.SetActive (true);

        // Kept as previous owner; the claim cached in the room is then removed.
        m_previousBallOwner = kicker;
        BallOwner = null;
        PhotonNetwork.RaiseEvent(EvBallClaimed, new ExitGames.Client.Photon.Hashtable(), true,
            new RaiseEventOptions() { CachingOption = EventCaching.RemoveFromRoomCache });
    }

    public void DetatchFromPlayer()
    {
        BallOwner = null;
        this.transform.SetParent(null);
        // Also clears the cached claim so late joiners don't see the detached ball as held.
        ClearEventClaimedEvent();
    }

    public void EnablePhysics(bool isEnabled)
    {
        // Collisions stay on in both states; holding only makes the body kinematic and free of
        // gravity.
        if (isEnabled)
        {
            m_rigidbody.detectCollisions = true;
            m_rigidbody.useGravity = true;
            m_rigidbody.isKinematic = false;
        }
        else
        {
            m_rigidbody.detectCollisions = true;
            m_rigidbody.useGravity = false;
            m_rigidbody.isKinematic = true;
        }
		// Velocities are zeroed on every toggle so no motion carries over from the previous state.
		m_rigidbody.velocity = Vector3.zero;
		m_rigidbody.angularVelocity = Vector3.zero;

    }

    public void FixedUpdate()
    {
        // Only remote copies of a free ball are smoothed; a held ball follows its parent, and the
        // view owner runs real physics.
        if (!photonView.isMine && BallOwner == null)
        {
            // Moves at most fixedDeltaTime units and 720 × fixedDeltaTime degrees per step, so 1
            // unit and 720 degrees per second; at 0.02 s a step is 0.02 units and 14.4 degrees.
            m_rigidbody.position = Vector3.MoveTowards(m_rigidbody.position, m_networkPosition, Time.fixedDeltaTime);
            m_rigidbody.rotation = Quaternion.RotateTowards(m_rigidbody.rotation, m_networkRotation, Time.fixedDeltaTime * 720);
        }
    }

    void OnEnable()
    {
        // Subscribed only while enabled; OnDisable removes the handler, so a disabled ball ignores
        // claim events.
        PhotonNetwork.OnEventCall += OnEvent;
    }

    void OnDisable()
    {
        PhotonNetwork.OnEventCall -= OnEvent;
    }

    public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        if (propertiesThatChanged.ContainsKey(PMGameManager.PlayerDiedProp))
        {
            // The cast assumes the property holds an int view ID.
            int diedViewID = (int)propertiesThatChanged[PMGameManager.PlayerDiedProp];

            if (BallOwner != null && diedViewID == BallOwner.photonView.viewID)
            {
                OnOwnerLeft();
            }
        }
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer other)
    {
        if (BallOwner != null && other == BallOwner.PhotonPlayer)
        {
            OnOwnerLeft();
        }
    }

    public void OnOwnerLeft()
    {
        DetatchFromPlayer();

        // Every client detaches, but only the master requests the respawn.
        if (PhotonNetwork.isMasterClient)
        {
            PMGameManager.Instance.SpawnCrownAtRandomPosition();
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // We own this ball. Send others our data
            stream.SendNext(m_rigidbody.position);
            // The reading branch must take values in this same order: position, rotation,
            // velocity.
            stream.SendNext(m_rigidbody.rotation);
            stream.SendNext(m_rigidbody.velocity);
        }
        else
        {
            // Someone else owns this ball. Receive their data
            m_networkPosition = (Vector3)stream.ReceiveNext();
            m_networkRotation = (Quaternion)stream.ReceiveNext();
            m_rigidbody.velocity = (Vector3)stream.ReceiveNext();

            // Lag Compensation. Take the time the packet was sent, multiply it by the amount of lag it had.
            float lag = Mathf.Abs((float)(PhotonNetwork.time - info.timestamp));
            // Extrapolates the received position by the packet's age; velocity (4, 0, 0) with 0.1
            // s of lag moves the target 0.4 along x.
            m_networkPosition += (this.m_rigidbody.velocity * lag);
        }
    }
}
