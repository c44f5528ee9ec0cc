/*
 * Runs the pre-match countdown. Start subscribes to StartGameCountdown, and the first such message
 * triggers the countdown animation and unsubscribes, so later messages are ignored. StartGameEvent
 * then has the master client hide and close the room, and every client broadcasts
 * StartGameMessage.
 */
using UnityEngine;


public class StartGame : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        PMMonoSingleton<MeltaLorMessageService>.Instance.Subscribe<StartGameCountdown>(OnStartGameCountdown);
    }

    void OnStartGameCountdown(StartGameCountdown m)
    {
        var animator = GetComponent<Animator>();

        animator.SetTrigger("SetCountdown");

        PMMonoSingleton<MeltaLorMessageService>.Instance.Unsubscribe<StartGameCountdown>(OnStartGameCountdown);
    }

    /// <summary>
    /// Event when the start game countdown animation has reached the end,
    /// which dispatches a global message that all should subscribe to
    /// </summary>
    public void StartGameEvent()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Close the room so nobody else can join.
            PhotonNetwork.room.IsVisible = false;
            PhotonNetwork.room.IsOpen = false;
        }

        PMMonoSingleton<MeltaLorMessageService>.Instance.Broadcast<StartGameMessage>(new StartGameMessage());
    }
}
