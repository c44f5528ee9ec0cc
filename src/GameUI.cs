/*
 * Match HUD, published through static Canvas and Instance fields for other UI to reach. Each
 * frame, until the local player dies or the game ends, it rebuilds a leaderboard from Photon
 * players and bots. It fills the top three rows, plus a separate row for the local player when
 * they rank lower. Once a MatchTimer has been supplied and has started, it also shows the
 * remaining time as mm:ss. ShowFullTime and ShowGameOver freeze these updates and trigger the
 * end-of-match animator states and overlays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Manages all Match UI components
/// </summary>
public class GameUI : Photon.PunBehaviour
{
    public static Canvas Canvas;

    [SerializeField] 
    private TextMeshProUGUI m_matchTimeLeft;

    [SerializeField]
    private Animator m_animator;

    [SerializeField] 
    LeaderboardName[] m_leaderboardNames;

    [SerializeField]
    private GameObject playerPositionGO;

    public int PlayerLeaderboardPos { get; internal set; }

    [SerializeField]
    private LeaderboardName m_playerPositionName;

    [SerializeField]
    private TargetIndicator m_crownIndicator;

    // Overlays
    [Header("Overlays")]
    [SerializeField]
    private OverlayGoal m_overlayGoal;

    [SerializeField]
    private OverlayGameOver m_overlayGameOver;

    [SerializeField]
    private OverlayPodium m_overlayPodium;

    private bool m_isPlayerDead;
    private bool m_isGameOver;

    private MatchTimer m_matchTimer;

    /// <summary>
    /// Rebuilt on every Update; the capacity of 8 is only a starting size and the list grows if
    /// there are more entries.
    /// </summary>
    private List<PlayerScore> m_playerScores = new List<PlayerScore>(8);
    public bool SentGoalOvelayRPC { get; private set; }

    // Use this for initialization
    void Awake()
    {
        Canvas = GetComponentInParent<Canvas>();
        Instance = this;
    }

    public static GameUI Instance;

    public void SetMatchTimer(MatchTimer matchTimer)
    {
        m_matchTimer = matchTimer;
    }

    void Update()
    {
        if (m_isPlayerDead || m_isGameOver)
        {
            return;
        }

        UpdateLeaderboards();

        if (m_matchTimer == null || !m_matchTimer.HasGameStarted)
        {
            return;
        }

        ShowMatchTimeLeft();
    }

    internal void SetCrownIndicator(CrownPickup crownPickup)
    {
        m_crownIndicator.SetTarget(crownPickup.transform);
    }

    private void ShowMatchTimeLeft()
    {
        var secondsLeft = m_matchTimer.SecondsBeforeMatchFinished;
        // Only Minutes and Seconds are formatted and D2 pads them, so 95 s shows as 01:35, and
        // 3725 s (1 h 2 min 5 s) shows as 02:05 because the hours are dropped.
        var t = TimeSpan.FromSeconds(secondsLeft);
        var timeAsString = string.Format("{0:D2}:{1:D2}",
                              t.Minutes,
                              t.Seconds);

        m_matchTimeLeft.text = timeAsString;
    }

    private void UpdateLeaderboards()
    {
        m_playerScores.Clear();

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            m_playerScores.Add(new PlayerScore()
            {
                Score = PhotonNetwork.playerList[i].GetScore(),
                Name = PhotonNetwork.playerList[i].NickName,
                Player = PhotonNetwork.playerList[i]
            });
        }

        // Bot entries leave Player unset, so they can never match the local player in the rank
        // lookup.
        for (int i = 0; i < PMBotManager.Bots.Count; i++)
        {
            m_playerScores.Add(new PlayerScore()
            {
                Score = PMBotManager.Bots[i].Score,
                Name = PMBotManager.Bots[i].RandomName
            });
        }

        // OrderByDescending is a stable sort, so on equal scores Photon players stay ahead of
        // bots, in playerList order.
        var orderedPlayerList = m_playerScores.OrderByDescending(item => item.Score).ToList();

        // The rank is zero-based: index 0 is first place.
        PlayerLeaderboardPos = orderedPlayerList.IndexOf(
            orderedPlayerList.Where(p => p.Player == PhotonNetwork.player).FirstOrDefault()
            );

        // For example, rank index 3 is not in the top three, so the extra row is shown with "4th".
        var inTopThree = PlayerLeaderboardPos < 3;

        for (int i = 0; i < 3; i++)
        {
            // Stops early when there are fewer than three rows or fewer than three entries. Rows
            // past that point keep whatever text they had before.
            if (i >= m_leaderboardNames.Length
                || i >= orderedPlayerList.Count)
            {
                break;
            }

            m_leaderboardNames[i].PopulateNameField(i + 1, orderedPlayerList[i].Name, orderedPlayerList[i].Score);
        }

        playerPositionGO.SetActive(!inTopThree);
        if (!inTopThree)
        {
            var info = orderedPlayerList[PlayerLeaderboardPos];
            m_playerPositionName.PopulateNameField(PlayerLeaderboardPos + 1, info.Name, info.Score);
        }
    }

    private void ShowGoalOverlay(PunTeams.Team scoringTeam, string goalScorer)
    {
        m_animator.SetTrigger("SetGoal");

        // Any team other than blue maps to animator id 1.
        int teamId = scoringTeam == PunTeams.Team.blue ? 0 : 1;

        m_animator.SetInteger("TeamId", teamId);
        // Uses the timer text currently on screen as the goal minute.
        m_overlayGoal.ShowOverlay(m_matchTimeLeft.text, goalScorer);
    }

    /// <summary>
    /// Displays time-up animation in game
    /// </summary>
    public void ShowFullTime()
    {
        // Stops the leaderboard refresh in Update, so PlayerLeaderboardPos keeps the rank from the
        // last frame.
        m_isGameOver = true;
        
        if (PlayerLeaderboardPos < 3)
        {
            // The animator expects a 1-based rank, for example index 0 gives GameRank 1.
            m_animator.SetInteger("GameRank", PlayerLeaderboardPos + 1);
            m_animator.SetTrigger("SetTimeUp");
            m_overlayPodium.ShowOverlay(PhotonNetwork.player.GetScore(), PMGameManager.Instance.RewardCrownsForPosition(PlayerLeaderboardPos));
        }
        else
        {
            ShowGameOver(isPlayerDead: false);
        }
    }

    /// <summary>
    /// Displays game over animation in game
    /// </summary>
    public void ShowGameOver(bool isPlayerDead)
    {
        // Passing true also halts the per-frame updates in Update.
        m_isPlayerDead = isPlayerDead;
        m_animator.SetTrigger("SetGameOver");
        m_overlayGameOver.ShowOverlay(PhotonNetwork.player.GetScore());
    }

    public void OnContinueButtonPressed()
    {
        PhotonNetwork.LeaveRoom();
    }
}
