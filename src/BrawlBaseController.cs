/*
 * Holds the state and behaviour shared by player and bot brawlers: crown pickup range and
 * cooldown, boosts paid for with energy, death reporting and network sync. The owner writes
 * position, rotation, energy and score on each serialization, and other clients read them in the
 * same order into targets that subclasses ease toward. A death is published as a room property
 * holding the view id. A push arrives as the OnHitBy RPC, which only the owning client turns into
 * a call to OnHit, which subclasses override.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class BrawlBaseController : Photon.MonoBehaviour, IPunObservable {
    [SerializeField] protected Energy m_energy;
    [SerializeField] float m_minDistToGrabCrownFromPlayer;
    [SerializeField] float m_minDistToGrabCrownFromFloor;

    [SerializeField] Transform m_holdingCrownNode;
    [SerializeField] protected Material[] m_teamColourMats;

    // Character Avatar
    [SerializeField] protected MeshRenderer m_charMeshRenderer;

    [SerializeField] protected GameObject m_playerUIPrefab;
    protected CrownPickup m_crown;
    protected BrawlerUI m_brawlerUI;

    [SerializeField] protected PlayerData m_playerData;
    [SerializeField] protected CharacterSelectionData m_charData;

    protected int m_score;
    protected bool m_isDead;
    protected bool m_hasCrown;

    protected float m_boostEnergyCost;
    protected float m_boostPower;

    protected Vector3 m_networkPosition = Vector3.zero;
    protected Quaternion m_networkRotation = Quaternion.identity;
    protected Vector3 m_boostForce = Vector3.zero;
    protected bool m_canPickUp = true;

    public Transform HoldingCrownNode
    {
        get
        {
            return m_holdingCrownNode;
        }
    }

    public MeshRenderer CharMeshRenderer
    {
        get
        {
            return m_charMeshRenderer;
        }
    }

    public PunTeams.Team Team
    {
        get;
        private set;
    }

    public PhotonPlayer PhotonPlayer
    {
        get;
        private set;
    }

    public float Energy
    {
        get
        {
            return m_energy.CurrEnergy;
        }
    }


    public bool IsDead
    {
        get
        {
            return m_isDead;
        }
    }

    public int Score
    {
        get
        {
            return m_score;
        }
        set
        {
            m_score = value;
        }
    }

    protected virtual void Start()
    {
        // Create The Player UI and Assign This Script
        GameObject playerUIGO = Instantiate(m_playerUIPrefab);
        // With RequireReceiver, Unity logs an error if nothing on the UI object has a SetTarget
        // method.
        playerUIGO.SendMessage("SetTarget", this, SendMessageOptions.RequireReceiver);
    }

    public void AssignPlayerCrown(CrownPickup crown)
    {
        m_crown = crown;
    }

    public float GetSpeed()
    {
        // Needs a crown assigned through AssignPlayerCrown first.
        if (m_crown.CrownOwner == this)
        {
            return m_playerData.m_speedWithCrown;
        }
        else
        {
            return m_playerData.m_defaultSpeed;
        }

    }

    protected void BoostPlayer()
    {
        // Boosts only when energy covers the whole cost: with 30 energy and a cost of 25, energy
        // drops to 5 and the next boost is refused. Subclasses apply and decay m_boostForce.
        if (m_energy.CurrEnergy >= m_boostEnergyCost)
        {
            m_boostForce = transform.forward * m_boostPower;
            m_energy.RemoveEnergy(m_boostEnergyCost);
        }
    }

    protected virtual void PlayerDied()
    {
        m_isDead = true;
        ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable
                {
                    { PMGameManager.PlayerDiedProp, photonView.viewID}
                };
        // Every client sees the property change, and PMGameManager compares the id with its own
        // player's view.
        PhotonNetwork.room.SetCustomProperties( hash, null, false );

    }

    protected virtual void PickupCrown()
    {

    }
    public virtual void LostCrown()
    {

    }
    public IEnumerator Co_CDBeforePickupAgain()
    {
        // Pickup is blocked for 1.5 seconds after the crown is lost, so the same brawler cannot
        // grab it straight back.
        m_canPickUp = false;
        yield return new WaitForSeconds(1.5f);
        m_canPickUp = true;
    }
    public bool IsCrownInRangeToPickup()
    {
        if (m_crown != null)
        {
            float distToCrown = Vector3.Distance(m_crown.transform.position, transform.position);
            // The comparison is strict, so a crown exactly at the limit is not in range. Without
            // an assigned crown the result is false.
            if (distToCrown < m_minDistToGrabCrownFromPlayer)
            {
                return true;
            }
        }
        return false;
    }

    #region IPunObservable implementation

    void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // Links the sender to this brawler; PMGameManager reads TagObject to find each player's
        // character.
        PhotonPlayer = info.sender;
        info.sender.TagObject = this.gameObject;
    }

    void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The read branch must take the values in the same order and with the same types as the
        // write branch, or its casts fail.
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
            stream.SendNext(m_energy.CurrEnergy);
            stream.SendNext(m_score);

        }
        else
        {
            m_networkPosition = (Vector3)stream.ReceiveNext();
            m_networkRotation = (Quaternion)stream.ReceiveNext();
            // Remote copies take energy and score straight from the owner, while position and
            // rotation only set the targets.
            m_energy.SetEnergy((float)stream.ReceiveNext());
            m_score = (int)stream.ReceiveNext();

        }
    }

    #endregion

    public virtual void OnHit(BrawlBaseController pusher)
    {

    }

    [PunRPC]
    public void OnHitBy(int pusherViewID)
    {
        // Sent to every client, and applied only by the one that owns this brawler and moves it.
        if (photonView.isMine)
        {
            OnHit(PhotonView.Find(pusherViewID).GetComponent<BrawlBaseController>());
        }
    }
}
