/*
 * Runs a human player's brawler, moved by a CharacterController through PlayerMovement with a
 * virtual joystick. The owning client handles crown pickup, falling death, boost motion and energy
 * gain while moving, and other clients ease toward the synced pose. A collision while moving
 * pushes both brawlers: the other one through an RPC to its owner, this one locally through OnHit,
 * which sets a boost-style force that decays every frame.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public class BrawlPlayerController : BrawlBaseController
{
    [SerializeField] protected CharacterController m_controller;
    [SerializeField] protected PlayerMovement m_playerMovement;
    protected Joystick m_virtualJoystick;

    protected override void Start()
    {
        base.Start();
    }

    public void InitialisePlayer(Joystick joystick)
    {
        m_playerMovement.Initialize(m_playerData, joystick);

        m_virtualJoystick = joystick;

        m_energy.SetParams(m_playerData);

        m_boostEnergyCost = m_playerData.m_boostEnergyCost;
        m_boostPower = m_playerData.m_boostPower;

        FollowPlayerCamera.Instance.AssignTarget(transform); // authority should also chase player

        // Reads the avatar index saved by character selection, with 0 as the default, and sends it
        // buffered so clients that join later apply it too.
        int skinIdx = PlayerPrefs.GetInt(CharacterSelection.PF_KEY_AVATAR_IDX, 0);
        photonView.RPC("SetPlayerSkin", PhotonTargets.AllBuffered, photonView.viewID, skinIdx);
    }

    void Update()
    {
        if (photonView.isMine)
        {
            if (m_hasCrown == false && m_canPickUp == true && IsCrownInRangeToPickup())
            {
                PickupCrown();
            }
            HandlePlayerState();
            HandleEnergy();
        }

        if (!photonView.isMine)
        {
            transform.position = Vector3.Lerp(transform.position, m_networkPosition, Time.deltaTime * 5);
            transform.rotation = Quaternion.Lerp(transform.rotation, m_networkRotation, Time.deltaTime * 5);
        }
    }

    void HandlePlayerState()
    {
        if (m_isDead)
            return;

        //if player falls off the edge of the world
        if (transform.position.y < -10f && m_isDead == false)
        {
            PlayerDied();
        }
        else
        {
            // The force shrinks by about 8% a frame at 60 fps, so a push of 10 falls below the 0.2
            // cutoff after about 45 frames, roughly 0.75 seconds. Below the cutoff no motion is
            // applied.
            if (m_boostForce.magnitude > 0.2f)
            {
                m_controller.Move(m_boostForce * Time.deltaTime);
            }
            m_boostForce = Vector3.Lerp(m_boostForce, Vector3.zero, Time.deltaTime * 5f);
        }
    }

    protected void HandleEnergy()
    {
        // Only horizontal movement earns energy, so falling or bouncing in place adds none.
        Vector3 horizontalVelocity = new Vector3(m_controller.velocity.x, 0f, m_controller.velocity.z);

        if (horizontalVelocity.magnitude > 0)
        {
            m_energy.AddEnergy();
        }
    }

    internal void PickedUpEnergy()
    {
        // Goes through SetEnergy, which applies no cap.
        m_energy.SetEnergy(m_energy.CurrEnergy + 50);
    }

    protected override void PlayerDied()
    {
        FollowPlayerCamera.Instance.TargetDied();
        base.PlayerDied();
    }

    protected override void PickupCrown()
    {
        m_hasCrown = true;
        // PlayerMovement is kept in step with the crown state.
        m_playerMovement.SetPlayerHasCrown(m_hasCrown);
        m_crown.SendCrownClaimedEvent(photonView.viewID);
    }

    public override void LostCrown()
    {
        m_hasCrown = false;
        m_playerMovement.SetPlayerHasCrown(m_hasCrown);
        StartCoroutine(Co_CDBeforePickupAgain());
    }

    [PunRPC]
    public void SetPlayerSkin(int photonViewID, int skinIdx)
    {
        PhotonView playerPhotonView = PhotonView.Find(photonViewID);
        if (playerPhotonView == null || skinIdx < 0 || skinIdx >= m_charData.CharacterAvatars.Count)
            return;

        BrawlPlayerController brawler = playerPhotonView.GetComponent<BrawlPlayerController>();
        if (brawler == null)
            return;

        brawler.CharMeshRenderer.material = m_charData.CharacterAvatars[skinIdx].m_avatarMat;
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Contacts while dropping steeply or while moving slower than 0.2 are ignored, so standing
        // next to another brawler does not push it.
        if (hit.moveDirection.y < -0.3f || m_controller.velocity.magnitude < 0.2f)//falling or not moving
            return;

        BrawlBaseController hitCont = hit.gameObject.GetComponent<BrawlBaseController>();
        if (hitCont != null)
        {
            // Both sides get pushed. The other brawler is pushed by its owner's client.
            hitCont.photonView.RPC("OnHitBy", PhotonTargets.All, photonView.viewID);
            // This player is knocked along the other brawler's facing.
            OnHit(hitCont);
        }
    }

    public override void OnHit(BrawlBaseController pusher)
    {
        // Replaces any boost in progress rather than adding to it; HandlePlayerState applies and
        // decays it.
        m_boostForce = pusher.transform.forward * 10f;
    }
}
