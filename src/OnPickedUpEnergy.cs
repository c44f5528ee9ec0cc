/*
 * Passes an energy pickup to the local player when PickupIsMine is set; otherwise it only logs a
 * bot pickup.
 */
using UnityEngine;

public class OnPickedUpEnergy : MonoBehaviour
{
    public void OnPickedUp(EnergyPickup item)
    {
        if (item.PickupIsMine)
        {
            PMPlayerManager.Player.PickedUpEnergy();
        }
        else  
        {
            Debug.Log("Bot picked up an item");
        }
    }
}
