using UnityEngine;

/// <summary>
/// Moves the local player with the joystick, relative to the camera's facing, at the PlayerData speed (the crown
/// speed while holding the crown), and turns the player to face where it moves. A remote copy has no joystick and
/// does nothing.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    private CharacterController m_controller;
    private PlayerData m_playerData;
    private Joystick m_joystick;
    private bool m_hasCrown;

    public void Initialize(PlayerData playerData, Joystick joystick)
    {
        m_playerData = playerData;
        m_joystick = joystick;
        m_controller = GetComponent<CharacterController>();
    }

    public void SetPlayerHasCrown(bool hasCrown)
    {
        m_hasCrown = hasCrown;
    }

    void Update()
    {
        if (m_joystick == null)
        {
            return;
        }

        // The stick is turned by the camera's heading, so pushing up always moves away from the camera.
        Vector3 direction = Quaternion.Euler(new Vector3(0f, Camera.main.transform.eulerAngles.y, 0f)) * new Vector3(m_joystick.Horizontal, 0f, m_joystick.Vertical);
        float speed = m_hasCrown ? m_playerData.m_speedWithCrown : m_playerData.m_defaultSpeed;

        // SimpleMove applies gravity, so the player falls once it walks off the edge.
        m_controller.SimpleMove(direction * speed);

        if (direction.sqrMagnitude > 0f)
        {
            transform.rotation = Quaternion.LookRotation(direction);
        }
    }
}
