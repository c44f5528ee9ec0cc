/*
 * Trigger volume for a serialized team that reacts to Ball-tagged colliders only on the master
 * client.
 */
using UnityEngine;
using PunTeams;

public class GoalCollider : MonoBehaviour
{
    [SerializeField]
    private Team Team;
    public void OnTriggerEnter(Collider other)
    {
        if (PhotonNetwork.isMasterClient && other.gameObject.CompareTag("Ball"))
        {
           
        }
    }
}
