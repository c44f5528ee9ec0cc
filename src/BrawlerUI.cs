/*
 * Keeps a floating name and energy label on screen over one brawler. Awake moves the label under
 * the shared match canvas. SetTarget must then be called to cache the target's transform, renderer
 * and controller height and to fill in the name. Each frame, Update copies the target's Energy
 * into the slider and destroys the label once the target is gone. LateUpdate hides the children
 * while the target's renderer is off camera, then places the label at the screen projection of a
 * point above the target plus a pixel offset.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Player UI.
/// Holds the Player Info UI element, like Health, Name, Avatar etc.
/// </summary>
public class BrawlerUI : MonoBehaviour
{
    # region Private Fields

    // UI Text to display Player's Name
    [Tooltip("UI Text to display Player's Name")]
    [SerializeField]
    private TextMeshProUGUI m_playerNameText;

    // Players Energy
    [Tooltip("Players Energy")]
    [SerializeField]
    private Slider m_playerEnergySlider;

    // for Character Controller to pilot his/her heading
    float m_characterControllerHeight = 0f;
    // Target is not set, cannot afford STRING comparison each frame, cache locally

    Transform m_targetTransform;
    /// <summary>
    /// Cached by SetTarget so the per-frame code needs no component lookups; if the target has no
    /// Renderer this stays null and the visibility toggle in LateUpdate is skipped.
    /// </summary>
    Renderer m_targetRenderer;
    /// <summary>
    /// Scratch vector reused every LateUpdate so the target position can be raised before it is
    /// projected.
    /// </summary>
    Vector3 m_targetPosition;

    BrawlBaseController m_target;

    #endregion

    #region Public Fields

    // Game Object's initial position from the target
    [Tooltip("Pixel offset from the player target")]
    [SerializeField]
    private Vector3 m_screenOffset = new Vector3(0f, 30f, 0f);

    #endregion

    #region MonoBehaviour Messages

    void Awake()
    {
        // Relies on GameUI.Awake having already stored the match canvas in the static
        // GameUI.Canvas.
        transform.SetParent(GameUI.Canvas.transform);
        // Siblings that come earlier are drawn first, so labels appear behind the rest of the
        // canvas UI.
        transform.SetAsFirstSibling();
        transform.ResetLocal();
    }
    /// <summary>
    /// MonoBehaviour method called on GameObject by Unity on every frame.
    /// </summary>
    void Update()
    {
        // Unity's overloaded == also reports a destroyed brawler as null, so the label removes
        // itself when its brawler despawns. This is also true before SetTarget runs, so SetTarget
        // must be called before the label's first Update or the label destroys itself.
        if (m_target == null)
        {
            Destroy(gameObject);
            return;
        }

        if (m_playerEnergySlider != null)
        {
            m_playerEnergySlider.value = m_target.Energy;
        }
    }


    /// <summary>
    /// MonoBehaviour method called after all Update functions have been called. This is useful to order script execution. For example a follow camera should always be implemented in LateUpdate because it tracks objects that might have moved inside Update. See Also: MonoBehaviour.Update.
    /// </summary>
    void LateUpdate()
    {
        // Do not show the UI if we are not visible to the camera, this way we prevent potential
        // undesirable behaviour of UI being visible when player is not even in scene. The children
        // are hidden rather than this object, so this keeps running and shows them again.
        if (m_targetRenderer != null)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(m_targetRenderer.isVisible);
            }
        }

        // Always show Player UI above Player GameObject     
        if (m_targetTransform != null)
        {
            m_targetPosition = m_targetTransform.position;
            // Raises the anchor by the CharacterController height, for example a target at y 0
            // with height 2 gives an anchor at y 2. The height stays 0 when the target has no
            // controller.
            m_targetPosition.y += m_characterControllerHeight;
            // WorldToScreenPoint returns pixels, so m_screenOffset is a pixel offset (30 px up by
            // default). Camera.main must exist.
            transform.position = Camera.main.WorldToScreenPoint(m_targetPosition) + m_screenOffset;
        }
    }

    #endregion Events - Unity

    #region Public Methods

    /// <summary>
    /// Sets target, which will be used as a reference to display Player's Energy level
    /// </summary>
    /// <param name="target">Target</param>
    public void SetTarget(BrawlBaseController target)
    {
        // A null target only logs an error, and any previously set target stays in use.
        if (target == null)
        {
            Debug.LogError("<Color=Red><b>Missing</b></Color> BrawlBaseController target for PlayerUI.SetTarget.", this);
            return;
        }

        m_target = target;
        m_targetTransform = m_target.GetComponent<Transform>();
        m_targetRenderer = m_target.GetComponent<Renderer>();
        CharacterController controller = m_target.GetComponent<CharacterController>();

        if (controller != null)
        {
            m_characterControllerHeight = controller.height;
        }

        if (m_playerNameText != null)
        {
            // Networked players show the nickname of their Photon owner. Every other target is
            // treated as a BrawlAIController bot and shows its RandomName.
            if (target is BrawlPlayerController)
            {
                m_playerNameText.text = m_target.photonView.owner.NickName;
            }
            else
            {
                var bot = target as BrawlAIController;
                m_playerNameText.text = bot.RandomName;
            }
        }
    }

    #endregion
}
