/*
 * Fills the room's empty seats with bots and steers them on the master client. When a start-game
 * message arrives, the master client clears the static lists and creates one bot per free seat,
 * adding its agent, controller and random stop timing in step. Every client then builds a target
 * list from the spawn and ball spawn points. Each frame, Update sends bots without the crown
 * toward it and sends the bot holding it between random targets, until OnGameOver stops them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;


/// <summary>
/// Motion state for one bot, starting in eMotion; the stop fields get random values when the bot is
/// created.
/// </summary>
public class BotMoveParams
{
	public BotState m_botState;
	public float m_stopTime;
	public float m_stopTimeLength;

	public BotMoveParams () 
	{
		m_botState = BotState.eMotion;	
	}
};

public class PMBotManager : MonoBehaviour
{
	#region Member properties
    [SerializeField]
    private PMPlayerManager m_playerManager;

    [SerializeField]
    private string[] m_botNames;

    #endregion

    /// <summary>
    /// Static, so Bots can be read without an instance; the master client clears it at each match
    /// start.
    /// </summary>
    static List<BrawlAIController> m_brawlBotPlayers = new List<BrawlAIController>();
	static List<BotMoveParams> m_botStates = new List<BotMoveParams>();
	/// <summary>
	/// Upper bound for each bot's random stop time.
	/// </summary>
	const float m_maxStopTimout = 20;

	List<NavMeshAgent> m_agentBotPlayers = new List<NavMeshAgent>();
	int m_botTargetSpawnPositionIndex = 0;
	BrawlBaseController m_botBallOwner = null;
    List<Transform> m_botGoToTransforms = new List<Transform>();

    Transform[] m_spawnPoints;
    Transform[] m_ballSpawnPoints;

    public static List<BrawlAIController> Bots { get { return m_brawlBotPlayers; } }
    
    private bool m_gameOver = false;
    

    void Start ()
    {
        m_spawnPoints = GameObject.FindWithTag("SpawnPoints").GetComponentsInChildren<Transform>();
        m_ballSpawnPoints = GameObject.FindWithTag("BallSpawnPoints").GetComponentsInChildren<Transform>();
    }
        
    void OnGameStarted(StartGameMessage m)
    {
		// create all the bots if we are the master client
		if (PhotonNetwork.isMasterClient) 
        {
            // first clear any old ones from last match
			m_brawlBotPlayers.Clear ();
			m_agentBotPlayers.Clear ();
			m_botStates.Clear ();

			// One bot per free seat: with MaxPlayers 6 and 2 players, numBots is 4.
			int numBots = PhotonNetwork.room.MaxPlayers - PhotonNetwork.room.PlayerCount; 
			for (int i = 0; i < numBots; ++i) 
            {
				// Bots use the spawn points after the players' points, skipping index 0, which is
				// the parent transform; with 2 players the first bot gets index 3. This needs
				// enough spawn points and at least numBots names.
				var go = m_playerManager.CreateBot(m_spawnPoints[PhotonNetwork.room.PlayerCount + i + 1], m_botNames[i]);
				var botAgent = go.GetComponent<NavMeshAgent> ();

				// An object without a NavMeshAgent is created but never steered.
				if (botAgent != null) 
                {
					m_agentBotPlayers.Add (botAgent);
					var playerController = go.GetComponent<BrawlAIController>();
                    playerController.AssignPlayerCrown(PMGameManager.Crown);
                    m_brawlBotPlayers.Add( playerController );

                    BotMoveParams bmp = new BotMoveParams();
                    bmp.m_stopTime = Random.Range(0, m_maxStopTimout);
                    bmp.m_stopTimeLength = Random.Range(0, 3f);
                    m_botStates.Add(bmp);
				}
			}
		}

        // Bot targets include both player spawn points and ball spawn points. Index 0 of each is
        // the parent's own transform, so both loops start at 1.
        m_botGoToTransforms.Capacity = m_spawnPoints.Length + m_ballSpawnPoints.Length;

        for (int i = 1; i < m_spawnPoints.Length; ++i)
        {
            m_botGoToTransforms.Add( m_spawnPoints[i] );
        }

        for (int i = 1; i < m_ballSpawnPoints.Length; ++i)
        {
            m_botGoToTransforms.Add( m_ballSpawnPoints[i] );
        }
    }

	void Update()
	{
        if (m_gameOver)
        {
            return;
        }

		if (PhotonNetwork.isMasterClient)
		{
			// new ball owner? Pick a new random target position for the bots
			if (m_botBallOwner != PMGameManager.Crown.CrownOwner) 
			{
                // The integer Random.Range leaves out its maximum, so the index stays inside the
                // target list.
                m_botTargetSpawnPositionIndex = Random.Range(0, m_botGoToTransforms.Count);
				m_botBallOwner = PMGameManager.Crown.CrownOwner;
			}

			for (int i = 0; i < m_agentBotPlayers.Count; ++i) 
			{
				var agent = m_agentBotPlayers [i];

				// Only bots with a kinematic rigidbody are steered; other bots are skipped for
				// this frame.
				if (!agent.GetComponent<Rigidbody> ().isKinematic)
					continue;
			
				var motionParams = m_botStates [i];
				motionParams.m_botState = BotState.eMotion;					

				// bots that do not hold the ball go for it
				if (m_botBallOwner == null || m_botBallOwner != m_brawlBotPlayers [i]) 
				{
					// This branch also runs when no one holds the crown, so every bot then heads
					// for it.
					agent.SetDestination (PMGameManager.Crown.transform.position);
				} 
				else 
				{
					if (!agent.pathPending) 
					{
						// The holder draws a new target only after it arrives and stops, so it
						// roams between spawn points.
						if (agent.remainingDistance <= agent.stoppingDistance) 
						{
							if (!agent.hasPath || agent.velocity.sqrMagnitude == 0.0f) 
							{
                                m_botTargetSpawnPositionIndex = Random.Range(0, m_botGoToTransforms.Count);
							}
						}
					}
                    agent.SetDestination(m_botGoToTransforms[ m_botTargetSpawnPositionIndex ].position);
				}
                // Speed is copied from the controller each frame so that changes there take
                // effect.
                agent.speed = m_brawlBotPlayers[i].GetSpeed();
			}
		}
	}

    /// <summary>
    /// Disabling the agents halts the bots, and the flag makes Update return early from then on.
    /// </summary>
    public void OnGameOver()
    {
        m_gameOver = true;
        for( int i = 0; i < m_agentBotPlayers.Count; ++i )
        {
            m_agentBotPlayers[i].enabled = false;
        }
    }

    /// <summary>
    /// Removes the bot's agent and controller so later frames stop steering it.
    /// </summary>
    public void OnBotDestroyed(BrawlAIController bot)
    {
        m_agentBotPlayers.Remove(bot.GetComponent<NavMeshAgent>());
        m_brawlBotPlayers.Remove(bot);
    }

    /// <summary>
    /// The subscription follows the component's enabled state and is removed in OnDisable.
    /// </summary>
    void OnEnable()
    {
        PMMonoSingleton<MeltaLorMessageService>.Instance.Subscribe<StartGameMessage>(OnGameStarted);
    }

    void OnDisable()
    {
        if (PMMonoSingleton<MeltaLorMessageService>.Instance != null)
        {
            PMMonoSingleton<MeltaLorMessageService>.Instance.Unsubscribe<StartGameMessage>(OnGameStarted);
        }
    }
}
