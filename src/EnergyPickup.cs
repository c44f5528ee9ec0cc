using UnityEngine;

/// <summary>
/// An energy pickup in the arena. The first brawler to enter its trigger takes it: the OnPickedUpEnergy beside it
/// is told whether that brawler is the local player's, and the pickup goes inactive.
/// </summary>
public class EnergyPickup : MonoBehaviour
{
    public bool PickupIsMine { get; private set; }

    void OnTriggerEnter(Collider other)
    {
        BrawlBaseController brawler = other.GetComponent<BrawlBaseController>();
        if (brawler == null)
        {
            return;
        }

        PickupIsMine = brawler == PMPlayerManager.Player;
        GetComponent<OnPickedUpEnergy>().OnPickedUp(this);
        gameObject.SetActive(false);
    }
}
