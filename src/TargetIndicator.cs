using UnityEngine;
using TMPro;

/// <summary>
/// Arrow shown only while the target is outside the view, pinned inside the screen edge and turned
/// to face the target.
/// </summary>
public class TargetIndicator : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup m_canvasGroup;
    [SerializeField]
    private float m_clampScreenPadding;
    [SerializeField]
    private TextMeshProUGUI m_distance;

    private Transform m_target;

    public void SetTarget(Transform target)
    {
        m_target = target;
    }

    void Update()
    {
        if (m_target == null)
        {
            return;
        }

        Vector3 screenPosition = Camera.main.WorldToViewportPoint(m_target.position);

        // Viewport coordinates run 0 to 1 across the visible screen, so anything outside that
        // range is off-screen.
        if (screenPosition.x > 1 || screenPosition.y > 1 || screenPosition.x < 0 || screenPosition.y < 0)
        {
            m_canvasGroup.alpha = 1f;
        }
        else
        {
            m_canvasGroup.alpha = 0f;
        }

        screenPosition = Camera.main.ViewportToScreenPoint(screenPosition);

        //Clamp where we calculated we should draw the arrow to inside the screen rather than outside
        screenPosition.x = Mathf.Clamp(screenPosition.x, m_clampScreenPadding, Screen.width - m_clampScreenPadding);
        // Padding is in pixels: with 40 on a 1920-wide screen, x stays within 40..1880.
        screenPosition.y = Mathf.Clamp(screenPosition.y, m_clampScreenPadding, Screen.height - m_clampScreenPadding);

        //Set the position of the arrow
        transform.position = screenPosition;

        //Find the target's position relative to the camera
        Vector3 relativePosition = Camera.main.transform.InverseTransformPoint(m_target.position);

        //Calculate the angle of which the arrow should be rotated to point towards the offscreen object
        //(*Radians to Degrees)
        float angle = -Mathf.Atan2(relativePosition.x, relativePosition.y) * Mathf.Rad2Deg;

        //Rotate the arrow
        transform.eulerAngles = new Vector3(0f, 0f, angle);

        // Distance is measured from the local player and shown in whole units, so 12.6 shows as
        // "13".
        if (m_distance != null)
        {
            float distance = (m_target.position - PMPlayerManager.Player.transform.position).magnitude;
            m_distance.text = distance.ToString("f0");
        }
    }
}
