/*
 * Camera that, each LateUpdate, sits at a fixed offset from its assigned target while keeping its
 * own rotation. After TargetDied it stays in place and turns to look at the target.
 */
using UnityEngine;

public class FollowPlayerCamera : MonoBehaviour
{
    public Vector3 m_cameraOffset;
    public float ScrollModifier;
    public float TurnModifier;
    public static FollowPlayerCamera Instance;

    private Vector3 m_LookAtPoint;

    private Vector3 m_LocalForwardVector;

    private float m_Distance;

    private Transform m_target;

    private bool m_shouldFollowPlayer;

    private void Start()
    {
        // The last instance to start becomes the static Instance.
        Instance = this;
    }

    public void AssignTarget(Transform target)
    {
        m_target = target;
        // For a target on the positive-z side, the offset's z is negated and the camera is yawed
        // 180 degrees to view from that side; the stored offset changes, so each such call flips
        // it again.
        if(m_target.position.z > 0)
        {
            m_cameraOffset.z = -m_cameraOffset.z;
            Vector3 euler = this.transform.eulerAngles;
            this.transform.rotation = Quaternion.Euler(new Vector3(euler.x, euler.y +180, euler.z));
        }
        m_shouldFollowPlayer = true;
    }

    private void LateUpdate()
    {
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        if (m_target == null)
            return;

        if(m_shouldFollowPlayer)
            transform.position = m_target.position + m_cameraOffset;
        else
            transform.LookAt(m_target);
    }

    internal void TargetDied()
    {
        m_shouldFollowPlayer = false;
    }
}
