/*
 * A networked crown that one brawler can hold at a time. A claim is sent as a room-cached
 * EvCrownClaimed event carrying the claimer's view ID. Every client, including the sender, handles
 * it in OnEvent and SetCrownOwner, which tells the previous owner it lost the crown and reparents
 * the crown onto the new owner's HoldingCrownNode. When the holder dies (reported through a room
 * property) or disconnects, OnOwnerLeft detaches the crown, drops the cached claim and has the
 * master client spawn a replacement. While no one holds the crown, clients that don't own its view
 * smooth it toward the pose streamed by OnPhotonSerializeView.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Manages crown state.
/// CrownPickup.cs
/// 
/// NOTE: Do not attach this script directly onto the Crown Model.
/// 1. Attach the Crown Model destined to be parented onto the BrawlerPlayer as a crown pickup item
/// 2. Parent this attached Crown Model onto the CrownPickupPrefab
/// </summary>
public class CrownPickup : Photon.PunBehaviour, IPunObservable
{
    private Vector3 m_networkPosition = Vector3.zero;
    private Quaternion m_networkRotation = Quaternion.identity;

    private Vector3 m_initialPosition;
    private Quaternion m_rotation;

    public BrawlBaseController CrownOwner { get; internal set; }
    private BrawlBaseController m_previousCrownOwner;

    public bool SentGoal;

    public const byte EvCrownClaimed = 1;

    /// <summary>
    /// Static flag that the Start of any instance sets to true; nothing here sets it back to false.
    /// </summary>
    public static bool s_hasFinishedLoading;
    
    void Start()
    {
        s_hasFinishedLoading = true;
    }

    public void SendCrownClaimedEvent(int photonViewID)
    {
        ExitGames.Client.Photon.Hashtable content = new ExitGames.Client.Photon.Hashtable();
        content.Add("viewid", photonViewID);

        // Receivers All also delivers the event back to the sender, so its own OnEvent attaches
        // the crown too. AddToRoomCache replays the claim to players who join later, so they see
        // the same holder.
        PhotonNetwork.RaiseEvent(EvCrownClaimed, content, true, new RaiseEventOptions { Receivers = ReceiverGroup.All, CachingOption = EventCaching.AddToRoomCache } );
    }

    public void ClearEventClaimedEvent()
    {
        ExitGames.Client.Photon.Hashtable content = new ExitGames.Client.Photon.Hashtable();
        content.Add("viewid", -1);

        // Asks the server to drop the cached claim so that later joiners don't attach the crown to
        // a holder who is gone.
        PhotonNetwork.RaiseEvent(EvCrownClaimed, content, true, new RaiseEventOptions { CachingOption = EventCaching.RemoveFromRoomCache });
    }

    /// <summary>
    /// Handles Photon events. Currently only handles EvCrownClaimed event.
    /// </summary>
    private void OnEvent(byte eventcode, object content, int senderid)
    {
        if (eventcode == EvCrownClaimed)
        {
            var hashTable = content as ExitGames.Client.Photon.Hashtable;
            // Payloads that aren't a Hashtable with an int viewid are ignored. A -1 id passes this
            // check, but SetCrownOwner finds no view for it and changes nothing.
            if (hashTable == null || !(hashTable["viewid"] is int))
            {
                return;
            }

            int photonViewId = (int)hashTable["viewid"];

            SetCrownOwner(photonViewId);
        }
    }

    /// <summary>
    /// Sets the current crown owner using the supplied PhotonView.viewID.
    /// Also parents the CrownPickup model to the BrawlBaseController's Crown point.
    /// </summary>
    /// <param name="photonViewID">the unique view id</param>
    private void SetCrownOwner(int photonViewID)
    {
        // An unknown view ID, or a view without a BrawlBaseController, leaves the current owner
        // unchanged.
        var view = PhotonView.Find(photonViewID);
        if (view == null)
        {
            return;
        }

        var target = view.GetComponent<BrawlBaseController>();
        if (target == null)
        {
            return;
        }

#region HANDLING STOLEN CROWN

        // The old owner is captured before it is overwritten so the stolen-crown handler can
        // notify whoever held it.
        m_previousCrownOwner = CrownOwner;

        CrownOwner = target;

        CheckAndHandleStolenCrown(m_previousCrownOwner, CrownOwner);

#endregion       

        // Passing false keeps the crown's local transform rather than its world pose, so it sits
        // relative to the holding node.
        transform.SetParent(target.HoldingCrownNode, false);
        transform.ResetLocal();
        Debug.Log("Crown Owner is" + photonView.viewID);
    }

    private void CheckAndHandleStolenCrown(BrawlBaseController previousCrownOwner, BrawlBaseController newOwner)
    {
        // check if there is an owner before attempting to set a new owner
        if (previousCrownOwner == null)
            return;

        // STOLEN CROWN
        var player = PMPlayerManager.Player;

        // check if local player owns the crown
        if (previousCrownOwner == player && newOwner != player)
        {
            // Only the local player gets this call, and only when the crown moves to someone else.
            player.LostCrown();
            return; 
        }

        // we are only concerned about bots if our local player is not the owner
        var bot = previousCrownOwner as BrawlAIController;

        // if bot previously owned crown
        if (bot != null)
        {
            // A bot that held the crown gets LostCrown whenever any new claim arrives.
            bot.LostCrown();
        }
        // END STOLEN CROWN
    }

    public void DetatchFromPlayer()
    {
        // With no owner, Update on clients that don't own the view resumes smoothing toward the
        // streamed pose.
        CrownOwner = null;

        transform.SetParent(null);

        ClearEventClaimedEvent();
    }

    void Update()
    {
        // we do not want to lerp to the network position if we have an owner
        // only applicable if the player goes to navigate another player with a crown
        if (!photonView.isMine && CrownOwner == null)
        {
            // Exponential smoothing: at 60 fps the factor is about 5/60 ≈ 0.083, so each frame
            // closes roughly 8% of the remaining gap.
            transform.position = Vector3.Lerp(transform.position, this.m_networkPosition, Time.deltaTime * 5);
            transform.rotation = Quaternion.Lerp(transform.rotation, this.m_networkRotation, Time.deltaTime * 5);
        }
    }

    void OnEnable()
    {
        // The handler is attached only while the component is enabled, so a disabled crown ignores
        // claims. OnDisable removes it to match.
        PhotonNetwork.OnEventCall += OnEvent;
    }

    void OnDisable()
    {
        PhotonNetwork.OnEventCall -= OnEvent;
    }

    public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        // The died property carries the view ID of the brawler that died. Values that are not ints
        // are ignored.
        if (propertiesThatChanged.ContainsKey(PMGameManager.PlayerDiedProp))
        {
            int playerViewDiedId;

            object diedValue = propertiesThatChanged[PMGameManager.PlayerDiedProp];
            if (!(diedValue is int))
            {
                return;
            }

            playerViewDiedId = (int)diedValue;

            if (CrownOwner != null)
            {
                // Reacts only when the brawler that died is the current holder.
                if (playerViewDiedId == CrownOwner.photonView.viewID)
                {
                    OnOwnerLeft();
                }
            }
        }
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer other)
    {
        // ensure no null exceptions
        if (CrownOwner != null)
        {
            // if the crown owner is the player that left
            if (other == CrownOwner.PhotonPlayer)
            {
                // Handles a holder who disconnects without a death being reported.
                OnOwnerLeft();
            }
        }
    }

    /// <summary>
    /// returns the crown for a new player and gets rid of the one one that 
    /// the players had on them if they had one. Crown doesn't follow you
    /// anymore.
    /// </summary>
    public void OnOwnerLeft()
    {
        // get rid of the player's crwon
        DetatchFromPlayer();

        // master client respawns the crown somewhere else for another player
        if (PhotonNetwork.isMasterClient)
        {
            // Every client detaches its own copy, but only the master client spawns the
            // replacement, so only one new crown appears.
            PMGameManager.Instance.SpawnCrownAtRandomPosition();
        }
    }

    /// <summary>
    /// Observes all the Crown Pickup item's position and state data to all networked clients
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="info"></param>
    void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The owner writes position and then rotation, and readers must read them back in that
        // same order.
        if (stream.isWriting)
        {
            // We own this player: send the others our data
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }
        else
        {
            // Network player, receive data
            this.m_networkPosition = (Vector3)stream.ReceiveNext();
            this.m_networkRotation = (Quaternion)stream.ReceiveNext();
        }
    }
}
