/*
 * Drives a navmesh-steered bot brawler across the network. The owning client claims the crown when
 * it is in range and reports the bot's death once it drops below y -10, while other clients ease
 * it toward the synced pose. On the master client, trigger contact sends OnHitBy to the other
 * brawler and knocks this bot back: the rigidbody takes over, the agent is switched off, and a
 * coroutine checks every frame for 1.5 seconds whether the bot is still over the navmesh. If it is
 * not, gravity is turned on and the agent stays off, so the bot falls until the height check ends
 * it and the master destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class BrawlAIController : BrawlBaseController
{
    [SerializeField]
    private Rigidbody m_rigidbody;
    [SerializeField]
    private NavMeshAgent m_navAgent;
    /// <summary>
    /// Set for 0.5 seconds after each hit; while set, OnTriggerEnter ignores further contacts, so
    /// one touch does not push the bot again and again.
    /// </summary>
    private bool m_hitOnCooldown = false;

    public string RandomName { get; set; }

    protected override void Start()
    {
        // The score is reset before the base Start creates the UI that shows it.
        m_score = 0;
        base.Start();
    }

    /// <summary>
    /// Needs m_playerData set; it copies speed and boost settings, then picks a random skin and
    /// sends it to all clients buffered, so clients that join later apply it too.
    /// </summary>
    public void InitialisePlayer()
    {
        GetComponent<NavMeshAgent>().speed = m_playerData.m_defaultSpeed;

        m_energy.SetParams(m_playerData);
        m_boostEnergyCost = m_playerData.m_boostEnergyCost;
        m_boostPower = m_playerData.m_boostPower;

        // The integer Random.Range excludes the max, so the index runs from 0 to Count-1.
        int skinIdx = UnityEngine.Random.Range(0, m_charData.CharacterAvatars.Count);
        photonView.RPC("SetPlayerSkin", PhotonTargets.AllBuffered, photonView.viewID, skinIdx);
    }

    void Update()
    {
        if (photonView.isMine)
        {
            if (m_hasCrown == false && m_canPickUp == true && IsCrownInRangeToPickup())
            {
                PickupCrown();
                Debug.Log("Bot has claimed the crown" + photonView.viewID);
            }
            HandlePlayerState();
        }

        if (!photonView.isMine)
        {
            // Each frame closes a share of the gap to the last synced pose: at 60 fps,
            // Time.deltaTime * 5 is about 0.083, so roughly 8% of the remaining distance.
            transform.position = Vector3.Lerp(transform.position, m_networkPosition, Time.deltaTime * 5);
            transform.rotation = Quaternion.Lerp(transform.rotation, m_networkRotation, Time.deltaTime * 5);
        }
    }

    void HandlePlayerState()
    {
        // The m_isDead check stops a falling bot from reporting its death again on later frames.
        if (transform.position.y < -10f && m_isDead == false)
        {
            PlayerDied();
        }
    }

    protected override void PickupCrown()
    {
        m_hasCrown = true;
        m_crown.SendCrownClaimedEvent(photonView.viewID);
    }

    public override void LostCrown()
    {
        m_hasCrown = false;
        StartCoroutine(Co_CDBeforePickupAgain());
    }

    protected override void PlayerDied()
    {
        base.PlayerDied();

        // Only the master removes the bot from the bot manager and destroys it over the network;
        // other clients only run the base death steps.
        if (PhotonNetwork.isMasterClient)
        {
            PMGameManager.Instance.BotManager.OnBotDestroyed(this);
            PhotonNetwork.Destroy(gameObject);
        }
    }

    [PunRPC]
    public void SetPlayerSkin(int photonViewID, int skinIdx)
    {
        PhotonView playerPhotonView = PhotonView.Find(photonViewID);
        // The target is found by view id, and the index is checked against this receiver's avatar
        // list; an unknown view or an out-of-range index is ignored.
        if (playerPhotonView == null || skinIdx < 0 || skinIdx >= m_charData.CharacterAvatars.Count)
            return;

        BrawlAIController brawler = playerPhotonView.GetComponent<BrawlAIController>();
        if (brawler == null)
            return;

        brawler.CharMeshRenderer.material = m_charData.CharacterAvatars[skinIdx].m_avatarMat;
    }

    void OnTriggerEnter(Collider hit)
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (m_hitOnCooldown) // ignore if agent was just hit
            {
                return;
            }
            BrawlBaseController hitCont = hit.gameObject.GetComponent<BrawlBaseController>();
            if (hitCont != null )
            {
                // The other brawler is pushed by its owner's client.
                hitCont.photonView.RPC("OnHitBy", PhotonTargets.All, photonView.viewID);
                OnHit(hitCont); // authorotiative bot is hit too, so don't re-trigger it manually
            }
        }
    }

    public override void OnHit(BrawlBaseController pusher)
    {
        // The body leaves kinematic mode so the force applies, and both velocities are cleared so
        // leftover motion does not add to the push along the pusher's facing.
        m_rigidbody.isKinematic = false;
        m_rigidbody.velocity = Vector3.zero;
        m_rigidbody.angularVelocity = Vector3.zero;

        m_rigidbody.AddForce(pusher.transform.forward * 5f, ForceMode.Force);
        // The agent stays off until Co_CDBeforeTurningNavAgentOn decides whether the bot is back
        // over the navmesh.
        m_navAgent.enabled = false;
        StartCoroutine(Co_CDBeforeTurningNavAgentOn());
        StartCoroutine(Co_CDBeforeAllowCollisions());
        Debug.Log("Agent hit" + photonView.viewID);
    }

    void CheckIfBotFallen()
    {
        NavMeshHit rHit;
        // Looks for a navmesh point within the agent's radius of the bot; finding none means it
        // was pushed past the edge.
        bool sample = NavMesh.SamplePosition(transform.position, out rHit, m_navAgent.radius, NavMesh.AllAreas);

        if (!sample)
        {
            Debug.Log("navmesh agent landed outside navmesh, cannot get back in");
            m_rigidbody.useGravity = true; // die
        }

    }
    IEnumerator Co_CDBeforeAllowCollisions()
    {
        m_hitOnCooldown = true;
        yield return new WaitForSeconds(0.5f);
        m_hitOnCooldown = false;
    }

    IEnumerator Co_CDBeforeTurningNavAgentOn()
    {
        float t = 0;
        // Runs for 1.5 seconds of frame time and samples the navmesh on every frame.
        while (t < 1.5f)
        {
            CheckIfBotFallen();
            t += Time.deltaTime;
            yield return null;
        }

       // If gravity is still off, every sample found navmesh, so control goes back to the agent.
       if (!m_rigidbody.useGravity)
        {//bots die if they're knocked off the edge
            m_rigidbody.isKinematic = true;
            m_navAgent.enabled = true;
        }
        else
        {
            Debug.Log("waiting for nav mesh death"); // bot will fall to death on its own
        }

        yield return null;

    }
}
