/*
 * Runs one match for the local client. Start reads spawn points, creates the local player, and
 * finds or spawns the crown. It then starts two master-only loops: one adds a point each second to
 * whoever holds the crown, and the other ends the match once no brawler but the local player is
 * alive. Either that check or the match timer sends the buffered GameFinished RPC, and
 * m_sentGameFinishRPC makes sure it goes out once; every client then rewards crowns and stops both
 * loops. Deaths arrive as a room property, and leaving the room returns to the launcher scene.
 */
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon;
using System;
public class PMGameManager : PunBehaviour
{
    [SerializeField] PMPlayerManager m_playerManager;
    [SerializeField] PMBotManager m_botManager;
    [SerializeField] MatchTimer m_matchTimer;
    [SerializeField] GameObject m_crownPrefab;

    /// <summary>
    /// Crowns won per leaderboard position, counted from 0: first place gets 5, second 3, third 2,
    /// and positions up to 10 get 1.
    /// </summary>
    private int[] m_rewardedCrownsPerPosition = { 5, 3, 2, 1, 1, 1, 1, 1, 1, 1, 1 };

    internal const string PF_KEY_CROWNS = "PLAYER_CROWNS";

    /// <summary>
    /// Room property key that BrawlBaseController sets to the view id of a brawler that died.
    /// </summary>
    public static string PlayerDiedProp = "PlayerDied";

    private Transform[] m_spawnPoints;
    private Transform[] m_crownSpawnPoints;

    public static CrownPickup Crown = null;

    private bool m_sentGameFinishRPC = false;

    private bool m_adReady = false;

    private Coroutine m_oddballScoresRoutine;
    private Coroutine m_checkDeathsRoutine;

    public static PMGameManager Instance;
    
    public PMBotManager BotManager
    {
        get
        {
            return m_botManager;
        }
    }

    void Awake()
    {
        // Set in Awake so other components can reach it from their Start.
        Instance = this;
    }

    void Start()
    {
        m_adReady = false;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        GameUI.Instance.SetMatchTimer(m_matchTimer);

        // Clearing first leaves this manager's callbacks as the only ones registered.
        PMMonoSingleton<AdsController>.Instance.ClearInterstitialCallback();
        PMMonoSingleton<AdsController>.Instance.AddInterstitialCallback(OnInterstitialReadyCallback, OnInterstitialClosedCallback);
        PMMonoSingleton<AdsController>.Instance.LoadInterstitialAd();

        //Check for Spawn Points and Crown spawn points
        GameObject spawnPointParent = GameObject.FindWithTag("SpawnPoints");
        // GetComponentsInChildren includes the parent's own transform at index 0, so the actual
        // spawn points start at index 1.
        m_spawnPoints = spawnPointParent.GetComponentsInChildren<Transform>();

        GameObject crownSpawnPointsParent = GameObject.FindWithTag("BallSpawnPoints");
        m_crownSpawnPoints = crownSpawnPointsParent.GetComponentsInChildren<Transform>();

        OnPlayerJoinedRoom();
        m_oddballScoresRoutine = StartCoroutine(Co_HandleOddballScores());
        m_checkDeathsRoutine = StartCoroutine(Co_CheckDeathsForWinner());
    }

    public void OnPlayerJoinedRoom()
    {
        StartCoroutine(Co_SetDataWhenGameLoaded());
    }

    IEnumerator Co_SetDataWhenGameLoaded()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            // Non-master clients wait until the crown reports it has loaded, so GetCrown can find
            // it in the scene.
            while (!CrownPickup.s_hasFinishedLoading)
            {
                yield return null;
            }
        }

        // Indexed by the room's player count, so the first player gets element 1, the first child;
        // the parent needs at least that many child spawn points.
        m_playerManager.CreatePlayer(m_spawnPoints[PhotonNetwork.room.PlayerCount]);
        GetCrown();
        yield break;
    }

    void GetCrown()
    {
        // Get the Crown from the Scene or Spawn it if the owner
        if (PhotonNetwork.isMasterClient)
        {
            // Integer Range excludes the maximum, so with four crown points the array has five
            // entries and the index runs from 1 to 4, skipping the parent.
            int randomIndex = UnityEngine.Random.Range(1, m_crownSpawnPoints.Length);
            GameObject crownGO = PhotonNetwork.InstantiateSceneObject(m_crownPrefab.name, m_crownSpawnPoints[randomIndex].position, Quaternion.identity, 0, null);
            Crown = crownGO.GetComponent<CrownPickup>();
        }
        else
        {
            Crown = GameObject.FindObjectOfType<CrownPickup>();
        }

        // Runs after CreatePlayer, which sets PMPlayerManager.Player.
        PMPlayerManager.Player.AssignPlayerCrown(Crown);
        GameUI.Instance.SetCrownIndicator(Crown);
    }

    public void SpawnCrownAtRandomPosition()
    {
        int randomIndex = UnityEngine.Random.Range(1, m_crownSpawnPoints.Length);
        // Uses the same pick from index 1 as GetCrown, so the parent's position is never chosen.
        Crown.transform.position = m_crownSpawnPoints[randomIndex].position;
    }

    void Update()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Check if Game is Over
            if (m_matchTimer.IsGameOverYet && m_sentGameFinishRPC == false)
            {
                // The flag is set before sending, so later frames do not send the RPC again.
                m_sentGameFinishRPC = true;
                photonView.RPC("GameFinished", PhotonTargets.AllBuffered);
            }
        }
    }

    IEnumerator Co_HandleOddballScores()
    {
        while (true)
        {
            // On other clients the loop just yields each frame, so it starts scoring if this
            // client becomes master.
            if (PhotonNetwork.isMasterClient)
            {
                // Only the local player is scored here, through its PhotonPlayer score; bots keep
                // their own Score field.
                if (Crown.CrownOwner == PMPlayerManager.Player)
                {
                    UpdatePlayerScore(Crown.CrownOwner.PhotonPlayer);
                }

                foreach (BrawlAIController bot in PMBotManager.Bots)
                {
                    if (Crown.CrownOwner == bot)
                    {
                        bot.Score += 1;
                    }
                }

                // Check for Scores every second
                yield return new WaitForSeconds(1f);
            }

            yield return null;
        }
    }

    IEnumerator Co_CheckDeathsForWinner()
    {
        // No deaths are checked until the timer reports that the match has started.
        yield return new WaitUntil(() => m_matchTimer.HasGameStarted);
        while (true)
        {
            if (PhotonNetwork.isMasterClient)
            {
                // This becomes true if any other player's character or any bot is alive; with no
                // other players and no bots, the match ends at the first check.
                bool isAnyoneElseAlive = false;
                foreach (PhotonPlayer netPlayer in PhotonNetwork.playerList)
                {
                    //only stop game if the player is dead
                    // OnPhotonInstantiate stores the brawler's GameObject as the TagObject.
                    GameObject playerObject = netPlayer.TagObject as GameObject;
                    BrawlPlayerController playerCharacter = playerObject != null ? playerObject.GetComponent<BrawlPlayerController>() : null;
                    if (playerCharacter == null)
                        continue;

                    if (PMPlayerManager.Player != null && playerCharacter != PMPlayerManager.Player &&
                        playerCharacter.IsDead == false)
                    {
                        isAnyoneElseAlive = true;
                        break;
                    }
                }

                foreach (BrawlAIController bot in PMBotManager.Bots)
                {
                    if (bot.IsDead == false)
                    {
                        isAnyoneElseAlive = true;
                        break;
                    }
                }

                if (isAnyoneElseAlive == false)
                {
                    // Ends the match for everyone, and yield break stops this check. The flag keeps
                    // Update from ending it again when the timer runs out.
                    m_sentGameFinishRPC = true;
                    photonView.RPC("GameFinished", PhotonTargets.AllBuffered);
                    yield break;
                }
                yield return new WaitForSeconds(1f);
            }
            yield return null;
        }
    }

    /// <summary>
    /// leaderboardPos must be from 0 to 10 to stay inside the reward table.
    /// </summary>
    internal int RewardCrownsForPosition(int leaderboardPos)
    {
        return m_rewardedCrownsPerPosition[leaderboardPos];
    }


    private void UpdatePlayerScore(PhotonPlayer player)
    {
        player.AddScore(1);
    }

    public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        if (propertiesThatChanged.ContainsKey(PlayerDiedProp))
        {
            int receivedPlayerID = (int)propertiesThatChanged[PlayerDiedProp];
            // Each client reacts only to the death of its own player.
            if (receivedPlayerID == PMPlayerManager.Player.photonView.viewID )
                HandlePlayerDeath();
        }
    }

    public void HandlePlayerDeath()
    {
        GameUI.Instance.ShowGameOver(true);
    }

    public void OnInterstitialClosedCallback()
    {
        PMMonoSingleton<AdsController>.Instance.ClearInterstitialCallback();
    }

    public void OnInterstitialReadyCallback()
    {
        m_adReady = true;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        //nothing happening here!
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer other)
    {
        Debug.Log("OnPhotonPlayerDisconnected() " + other.NickName); // seen when other disconnects

        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("OnPhotonPlayerDisonnected isMasterClient " + PhotonNetwork.isMasterClient); // called before OnPlayerDisconnected
        }
    }

    [PunRPC]
    public void GameFinished()
    {
        // Runs on every client because the RPC goes to all; only the master hides the room and
        // tells the bot manager.
        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.room.IsVisible = false;
            m_botManager.OnGameOver();
        }

        // Broadcast queues the message, so subscribers get it on the service's next Update.
        PMMonoSingleton<MeltaLorMessageService>.Instance.Broadcast<FulltimeMessage>(new FulltimeMessage());

        //let player get crowns
        int currCrowns = PlayerPrefs.GetInt(PF_KEY_CROWNS, 0);
        // A dead player keeps the saved crown count unchanged, and a living one adds the reward
        // for its leaderboard position.
        if (PMPlayerManager.Player.IsDead == false)
        {
            GameUI.Instance.ShowFullTime();
            currCrowns += m_rewardedCrownsPerPosition[GameUI.Instance.PlayerLeaderboardPos];
        }
        PlayerPrefs.SetInt(PF_KEY_CROWNS, currCrowns);
        PMPlayerManager.Player.GetComponent<PlayerMovement>().enabled = false;

        // Both loops stop, so no scoring or death check runs after full time.
        if (m_oddballScoresRoutine != null)
            StopCoroutine(m_oddballScoresRoutine);
        if (m_checkDeathsRoutine != null)
            StopCoroutine(m_checkDeathsRoutine);
    }

    void LeaveRoom()
    {
        Debug.Log("Manual Room Exit: Leaving room - " + PhotonNetwork.room.Name);
        PhotonNetwork.LeaveRoom();
    }

    public override void OnLeftRoom()
    {
        if (PMMonoSingleton<AdsController>.Instance!=null)
        {
           // The interstitial is shown only if the ready callback fired.
           if(m_adReady)
                PMMonoSingleton<AdsController>.Instance.ShowInterstitialAd();
        }

        // The score is reset so it does not carry into the next room.
        PhotonNetwork.player.SetScore(0);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        SceneManager.LoadScene("Launcher");
    }
}
