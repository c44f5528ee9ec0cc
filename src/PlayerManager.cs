/*
 * Creates brawlers over Photon. The local player is instantiated as this client's own object,
 * stored in the static Player and bound to the joystick. Bots are created as room objects, given
 * their name and initialised. The three message classes carry a local flag or a name for join,
 * connect and disconnect events.
 */
using UnityEngine;
using Photon;

public class PMMessagePlayerJoinedRoom
{
		public bool m_local;
}

public class PMMessagePlayerConnected
{
		public string m_name;
}

public class PMMessagePlayerDisconnected
{
		public string m_name;
}

public class PMPlayerManager : PunBehaviour
{
	[SerializeField] Joystick m_joystick;
	[SerializeField] GameObject m_characterPrefab;
    [SerializeField] GameObject m_botPrefab;

	// character select data
	[SerializeField] CharacterSelectionData m_charData;
		
	public static BrawlPlayerController Player;

	private Transform m_playerSpawnPoint;

	// Set Player Data when Instantiated
	public void CreatePlayer(Transform transform)
	{
		m_playerSpawnPoint = transform;
		// This client owns the player object, so photonView.isMine is true for its controller
		// here.
		GameObject playerGO = PhotonNetwork.Instantiate (m_characterPrefab.name, m_playerSpawnPoint.position, m_playerSpawnPoint.rotation, 0);
		Player = playerGO.GetComponent<BrawlPlayerController>();
        Player.InitialisePlayer(m_joystick);
    }

    public GameObject CreateBot(Transform transform, string name)
    {
        m_playerSpawnPoint = transform;
        GameObject botGO = PhotonNetwork.InstantiateSceneObject(m_botPrefab.name, m_playerSpawnPoint.position, m_playerSpawnPoint.rotation, 0, null);
        BrawlAIController botController = botGO.GetComponent<BrawlAIController>();
        // The name is set before InitialisePlayer sends the skin RPC.
        botController.RandomName = name;
        botController.InitialisePlayer();
        return botGO;
    }

}
