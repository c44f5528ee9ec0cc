/*
 * Drives the arena scene end to end through xUnit facts. Each test boots or jumps into the arena,
 * advances the game with Engine.Run (in seconds) or Engine.Frame, then asserts on the player,
 * bots, crown, timer, UI and Photon room state. Private fields are read through Play.Get by name,
 * so renaming such a field breaks these tests even when behaviour is unchanged. The static helpers
 * at the top look up live scene objects each time they are read, so they only work once a test has
 * loaded the arena.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class ArenaTests
{
    /// <summary>
    /// Evaluated on every access rather than cached, so each test sees the player of the scene it
    /// just loaded.
    /// </summary>
    static BrawlPlayerController Player { get { return PMPlayerManager.Player; } }
    static CrownPickup Crown { get { return PMGameManager.Crown; } }
    static Animator GameAnimator { get { return Play.Find<GameUI>().GetComponent<Animator>(); } }

    /// <summary>
    /// Returns the positions of the transforms under the object with the given tag. Skip(1) drops
    /// the tagged object's own transform, which GetComponentsInChildren returns first, so only the
    /// child points remain.
    /// </summary>
    static Vector3[] Children(string tag)
    {
        return GameObject.FindWithTag(tag).GetComponentsInChildren<Transform>().Skip(1).Select(t => t.position).ToArray();
    }

    /// <summary>
    /// Puts the player on the crown and lets 0.1 seconds pass so the pickup can happen. Tests that
    /// assert ownership straight after this call rely on that interval being enough.
    /// </summary>
    static void ClaimCrown()
    {
        Player.transform.position = Crown.transform.position;
        Engine.Run(0.1f);
    }

    /// <summary>A bot the master makes, standing still until the bot manager steers it.</summary>
    static BrawlAIController Bot(Vector3 position)
    {
        BrawlAIController bot = Play.Find<PMPlayerManager>().CreateBot(Player.transform, "Zed").GetComponent<BrawlAIController>();
        bot.transform.position = position;
        // Later assertions expect every bot to hold this same crown in its m_crown field, so a bot
        // made here is given the crown directly.
        bot.AssignPlayerCrown(Crown);
        return bot;
    }

    /// <summary>
    /// Sends every bot to y = -11 and waits 1.5 seconds, long enough for the fall to kill them all
    /// and leave the player as the only one alive.
    /// </summary>
    static void EndByKillingTheBots()
    {
        PMBotManager.Bots.ForEach(b => b.transform.position = new Vector3(0f, -11f, 0f));
        Engine.Run(1.5f);
    }

    [Fact]
    public void ArenaSpawnsThePlayerWithItsSkinAndTheCrown()
    {
        Scenes.Boot();
        // Avatar index 2 is saved before connecting so the spawned player uses it. The 10.5-second
        // run covers the wait of about ten seconds between connecting and the arena appearing.
        PlayerPrefs.SetInt("PLAYER_AVATAR_IDX", 2);
        Play.Find<LauncherUI>().OnConnectClicked();
        Engine.Run(10.5f);

        // The player spawns on the first SpawnPoints child, avatar index 2 maps to GreenSkin, and
        // the camera sits at the player's position plus its offset.
        Assert.Equal(Children("SpawnPoints")[0], Player.transform.position);
        Assert.Equal("GreenSkin", Player.CharMeshRenderer.material.name);
        Assert.Equal(Player.transform.position + FollowPlayerCamera.Instance.m_cameraOffset, Camera.main.transform.position);
        BrawlerUI ui = Play.Find<BrawlerUI>();
        Assert.Equal(Player, Play.Get<BrawlBaseController>(ui, "m_target"));
        Assert.Equal(PhotonNetwork.player.NickName, Play.Get<TextMeshProUGUI>(ui, "m_playerNameText").text);
        // Energy starts at 20; other tests measure their gains from this value.
        Assert.Equal(20f, Play.Get<UnityEngine.UI.Slider>(ui, "m_playerEnergySlider").value);

        // A bot three units away shows its name label. Moving it 30 units behind hides the label
        // and bringing it back shows it again, each change taking effect after one frame.
        BrawlAIController bot = Bot(Player.transform.position + new Vector3(3f, 0f, 3f));
        Engine.Frame();
        GameObject botName = Play.Get<TextMeshProUGUI>(Play.All<BrawlerUI>().Single(u => Play.Get<BrawlBaseController>(u, "m_target") == bot), "m_playerNameText").gameObject;
        bot.transform.position = Player.transform.position + new Vector3(0f, 0f, -30f);
        Engine.Frame();
        Assert.False(botName.activeInHierarchy);
        bot.transform.position = Player.transform.position + new Vector3(3f, 0f, 3f);
        Engine.Frame();
        Assert.True(botName.activeInHierarchy);
        // The crown starts on one of the BallSpawnPoints children, and the indicator targets its
        // transform.
        Assert.Contains(Crown.transform.position, Children("BallSpawnPoints"));
        Assert.Equal(Crown.transform, Play.Get<Transform>(Play.Find<TargetIndicator>(), "m_target"));
        Assert.True(IronSource.Agent.InterstitialReady);
    }

    [Fact]
    public void CameraFacesBackForPlayersOnTheFarSide()
    {
        Play.ToArena();
        FollowPlayerCamera camera = FollowPlayerCamera.Instance;
        Vector3 offset = camera.m_cameraOffset;
        float heading = camera.transform.eulerAngles.y;
        // Putting the player at z = 5 and reassigning the target flips the camera: the offset's z
        // changes sign and the heading turns by 180 degrees, checked with a 0.1-degree margin.
        Player.transform.position = new Vector3(0f, 0f, 5f);
        camera.AssignTarget(Player.transform);
        Assert.Equal(-offset.z, camera.m_cameraOffset.z);
        Assert.InRange(camera.transform.eulerAngles.y, heading + 179.9f, heading + 180.1f);
    }

    [Fact]
    public void CountdownStartsTheMatchAndBotsFillTheRoom()
    {
        Play.ToArena();
        // The room property st holds the start time, 4 to 5 seconds ahead of PhotonNetwork.time
        // right after arrival. Running just past it triggers the countdown animation while the
        // room is still open and no bots exist yet.
        double start = (double)PhotonNetwork.room.CustomProperties["st"];
        Assert.InRange(start - PhotonNetwork.time, 4.0, 5.0);
        Engine.Run((float)(start - PhotonNetwork.time) + 0.1f);
        Assert.True(Play.Find<StartGame>().GetComponent<Animator>().parameters.ContainsKey("SetCountdown"));
        Assert.True(PhotonNetwork.room.IsOpen);
        Assert.Equal(0, Play.Count<BrawlAIController>());

        // About three seconds later the room closes and hides and the match starts. Five bots then
        // fill the six-player room in a fixed name order, each with a skin and the shared crown.
        Engine.Run(3.1f);
        Assert.False(PhotonNetwork.room.IsOpen);
        Assert.False(PhotonNetwork.room.IsVisible);
        Assert.True(Play.Find<MatchTimer>().HasGameStarted);
        Assert.Equal(new[] { "Ada", "Bo", "Cy", "Dee", "Eli" }, PMBotManager.Bots.Select(b => b.RandomName));
        Assert.All(PMBotManager.Bots, b => Assert.EndsWith("Skin", b.CharMeshRenderer.material.name));
        Assert.All(PMBotManager.Bots, b => Assert.Equal(Crown, Play.Get<CrownPickup>(b, "m_crown")));
    }

    [Fact]
    public void TimerStartsOnlyAfterTheCountdownAndEndsAfterTheMatchLength()
    {
        Play.ToArena();
        MatchTimer timer = Play.Find<MatchTimer>();
        Assert.True(timer.IsTimeToStartKnown);
        // Six seconds is less than the 4 to 5 second wait plus the countdown, so the timer has not
        // started and still reports its 90-second length.
        Engine.Run(6f);
        Assert.False(timer.HasGameStarted);
        Assert.Equal(90, timer.SecondsBeforeMatchFinished);
        Assert.False(timer.IsGameOverYet);

        // The remaining-seconds field is cut to 3 so the next three seconds reach zero and game
        // over without running a full match.
        timer.m_secondsBeforeMatchFinishes = 3;
        Engine.Run(3f);
        Assert.True(timer.HasGameStarted);
        Assert.Equal(0, timer.SecondsBeforeMatchFinished);
        Assert.True(timer.IsGameOverYet);
    }

    [Fact]
    public void StickMovesThePlayerAtItsSpeedAndGrowsEnergy()
    {
        Play.ToArena();
        Vector3 start = Player.transform.position;
        // Full stick right for one second moves the player 4.8 to 5 units along x and turns it to
        // face +x. Energy rises from 20 to about 30, so speed is close to 5 units and gain close
        // to 10 per second.
        Play.Find<Joystick>().Horizontal = 1f;
        Engine.Run(1f);
        Assert.InRange(Player.transform.position.x - start.x, 4.8f, 5.01f);
        Assert.InRange(Player.transform.forward.x, 0.99f, 1.01f);
        Assert.InRange(Player.Energy, 29.5f, 30.01f);

        start = Player.transform.position;
        // With the crown flag set, the same second covers only 3.8 to 4 units, so holding the
        // crown slows the player by about one unit per second.
        Player.GetComponent<PlayerMovement>().SetPlayerHasCrown(true);
        Engine.Run(1f);
        Assert.InRange(Player.transform.position.x - start.x, 3.8f, 4.01f);
    }

    [Fact]
    public void EnergyStopsAtItsMax()
    {
        Scenes.Boot();
        Energy energy = new GameObject("Energy", typeof(Energy)).GetComponent<Energy>();
        // Starting at 99.9 with a gain of 10, one AddEnergy call would give 109.9; the result is
        // capped at the 100 maximum.
        energy.SetParams(new PlayerData { m_energyGain = 10f, m_maxEnergy = 100f, m_startingEnergy = 99.9f });
        energy.AddEnergy();
        Assert.Equal(100f, energy.CurrEnergy);
    }

    [Fact]
    public void ABrawlerInRangeClaimsTheCrownOnItsNode()
    {
        Play.ToArena();
        ClaimCrown();
        // Claiming parents the crown to the holder's HoldingCrownNode and snaps it to that node's
        // position.
        Assert.Equal(Player, Crown.CrownOwner);
        Assert.Equal(Player.HoldingCrownNode, Crown.transform.parent);
        Assert.Equal(Player.HoldingCrownNode.position, Crown.transform.position);
    }

    [Fact]
    public void AStolenCrownCannotBeTakenBackForAWhile()
    {
        Play.ToArena();
        ClaimCrown();
        // A bot 1.2 units from the holder takes the crown within 0.1 seconds and clears the
        // player's m_hasCrown.
        BrawlAIController bot = Bot(Player.transform.position + new Vector3(1.2f, 0f, 0f));
        Engine.Run(0.1f);
        Assert.Equal(bot, Crown.CrownOwner);
        Assert.False(Play.Get<bool>(Player, "m_hasCrown"));

        // The player standing next to it cannot take the crown back 1.2 seconds later, yet has it
        // after another 0.4, so the lockout ends between about 1.3 and 1.7 seconds after the
        // steal. The bot that lost the crown is then locked out itself through m_canPickUp.
        Engine.Run(1.2f);
        Assert.Equal(bot, Crown.CrownOwner);
        Engine.Run(0.4f);
        Assert.Equal(Player, Crown.CrownOwner);
        Assert.False(Play.Get<bool>(bot, "m_canPickUp"));
    }

    [Fact]
    public void BotsChaseTheCrownAndTheHolderRunsBetweenSpawnPoints()
    {
        Play.ToMatch();
        // Stops as soon as a bot holds the crown, or after 300 frames.
        for (int i = 0; i < 300 && !(Crown.CrownOwner is BrawlAIController); i++)
        {
            Engine.Frame();
        }
        BrawlAIController holder = (BrawlAIController)Crown.CrownOwner;
        // One more frame lets the holder pick a route. Its NavMeshAgent destination must be a
        // spawn or ball spawn point, while every other bot with an enabled agent heads to within
        // 0.2 units of the crown.
        Engine.Frame();
        Vector3[] targets = Children("SpawnPoints").Concat(Children("BallSpawnPoints")).ToArray();
        Assert.Contains(Play.Get<Vector3>(holder.GetComponent<NavMeshAgent>(), "m_destination"), targets);
        foreach (BrawlAIController bot in PMBotManager.Bots.Where(b => b != holder && b.GetComponent<NavMeshAgent>().enabled))
        {
            Assert.InRange(Vector3.Distance(Crown.transform.position, Play.Get<Vector3>(bot.GetComponent<NavMeshAgent>(), "m_destination")), 0f, 0.2f);
        }
    }

    [Fact]
    public void TheHolderScoresAndTheLeaderboardShowsTheTopThreeAndThePlayer()
    {
        Play.ToArena();
        ClaimCrown();
        // Three seconds of holding the crown scores 2 to 4 points, about one per second.
        Engine.Run(3f);
        Assert.InRange(PhotonNetwork.player.GetScore(), 2, 4);

        // Six seconds later the scores are set so the bots have 30, 20 and 10 and the player 5.
        // One frame after that, the three rows show the bots as 1st to 3rd with the top name
        // wrapped in a colour tag, and the player's own row appears separately as 4th.
        Engine.Run(6f);
        Player.transform.position = new Vector3(-11f, 0f, -11f);
        PhotonNetwork.player.SetScore(5);
        PMBotManager.Bots[0].Score = 30;
        PMBotManager.Bots[1].Score = 20;
        PMBotManager.Bots[2].Score = 10;
        Engine.Frame();
        LeaderboardName[] rows = Play.Get<LeaderboardName[]>(Play.Find<GameUI>(), "m_leaderboardNames");
        Assert.Equal(new[] { "1st", "2nd", "3rd" }, rows.Select(r => r.m_playerPosition.text));
        Assert.Equal("<color=#FFBE00> | Ada</color>", rows[0].m_playerName.text);
        Assert.Equal("30", rows[0].m_playerScore.text);
        LeaderboardName own = Play.Get<LeaderboardName>(Play.Find<GameUI>(), "m_playerPositionName");
        Assert.True(own.gameObject.activeSelf);
        Assert.Equal("4th", own.m_playerPosition.text);
        // The match clock reads minutes and seconds, with under two minutes left.
        Assert.Matches("^0[01]:[0-5][0-9]$", Play.Get<TextMeshProUGUI>(Play.Find<GameUI>(), "m_matchTimeLeft").text);
    }

    [Fact]
    public void AShovedBotIsKnockedBackWithItsAgentOff()
    {
        Play.ToArena();
        // Full stick for 0.3 seconds shoves a bot two units to the right. Its NavMeshAgent
        // switches off and its Rigidbody becomes non-kinematic so physics can push it, and the
        // player carries a boost force. After 1.5 more seconds both are restored.
        BrawlAIController bot = Bot(Player.transform.position + new Vector3(2f, 0f, 0f));
        Play.Find<Joystick>().Horizontal = 1f;
        Engine.Run(0.3f);
        Play.Find<Joystick>().Horizontal = 0f;
        Assert.False(bot.GetComponent<NavMeshAgent>().enabled);
        Assert.False(bot.GetComponent<Rigidbody>().isKinematic);
        Assert.True(Play.Get<Vector3>(Player, "m_boostForce").magnitude > 0.2f);

        Engine.Run(1.5f);
        Assert.True(bot.GetComponent<NavMeshAgent>().enabled);
        Assert.True(bot.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void ABotKnockedOffTheNavMeshFallsAndDies()
    {
        Play.ToMatch();
        BrawlAIController bot = PMBotManager.Bots[0];
        // Placed at x = 12.4 facing +x and hit, the bot leaves the navmesh. Within 2.5 seconds it
        // is destroyed, which Unity's overloaded == reports as null, it is removed from the bot
        // list, and it is recorded in the room's PlayerDied property.
        bot.transform.position = new Vector3(12.4f, 0f, 0f);
        bot.transform.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
        bot.OnHit(bot);
        Engine.Run(2.5f);
        Assert.True(bot == null);
        Assert.DoesNotContain(bot, PMBotManager.Bots);
        Assert.Equal(bot.photonView.viewID, PhotonNetwork.room.CustomProperties["PlayerDied"]);
    }

    [Fact]
    public void EnergyPickupsFeedThePlayerAndOnlyLogForBots()
    {
        Play.ToArena();
        EnergyPickup[] pickups = Play.All<EnergyPickup>();
        // Touching a pickup raises the player's energy from 20 to 70 in one frame and hides the
        // pickup. A bot on another pickup only writes a log line and leaves the player's energy as
        // it was.
        Player.transform.position = pickups[0].transform.position;
        Engine.Frame();
        Assert.Equal(70f, Player.Energy);
        Assert.False(pickups[0].gameObject.activeSelf);

        Bot(pickups[1].transform.position);
        Assert.Contains("Bot picked up an item", Play.Logged(() => Engine.Frame()));
        Assert.Equal(70f, Player.Energy);
    }

    [Fact]
    public void TheIndicatorShowsAnOffScreenCrownAtTheEdge()
    {
        Play.ToArena();
        TargetIndicator indicator = Play.Find<TargetIndicator>();
        // The indicator is hidden through CanvasGroup alpha 0 while the crown is near the player.
        Assert.Equal(0f, indicator.GetComponent<CanvasGroup>().alpha);

        // With the crown 36 units to the right it is off screen. The indicator becomes fully
        // visible, is clamped 40 pixels from the right screen edge, is rotated between 180 and 270
        // degrees and shows the distance as 36.
        Crown.transform.position = Player.transform.position + new Vector3(36f, 0f, 0f);
        Engine.Frame();
        Assert.Equal(1f, indicator.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(Screen.width - 40f, indicator.transform.position.x);
        Assert.InRange(indicator.transform.eulerAngles.z, 180f, 270f);
        Assert.Equal("36", Play.Get<TextMeshProUGUI>(indicator, "m_distance").text);
    }

    [Fact]
    public void FallingOffKillsThePlayerAndDropsItsCrown()
    {
        Play.ToArena();
        ClaimCrown();
        // Moving the holder to z = 13 takes it off the arena. After two seconds it is dead and its
        // view ID is in PlayerDied. The game-over overlay shows the score, the camera stops
        // following, and the crown is released back to a ball spawn point.
        Player.transform.position = new Vector3(0f, 0f, 13f);
        Engine.Run(2f);
        Assert.True(Player.IsDead);
        Assert.Equal(Player.photonView.viewID, PhotonNetwork.room.CustomProperties["PlayerDied"]);
        Assert.True(GameAnimator.parameters.ContainsKey("SetGameOver"));
        Assert.Equal("Score: " + PhotonNetwork.player.GetScore(), Play.Get<TextMeshProUGUI>(Play.Find<OverlayGameOver>(), "m_finalScore").text);
        Assert.False(Play.Get<bool>(FollowPlayerCamera.Instance, "m_shouldFollowPlayer"));
        Assert.Null(Crown.CrownOwner);
        Assert.Null(Crown.transform.parent);
        Assert.Contains(Crown.transform.position, Children("BallSpawnPoints"));
    }

    [Fact]
    public void TimeUpPutsATopThreePlayerOnThePodiumWithCrowns()
    {
        Play.ToMatch();
        bool fulltime = false;
        // The subscriber records whether a FulltimeMessage arrives during the run.
        PMMonoSingleton<MeltaLorMessageService>.Instance.Subscribe<FulltimeMessage>(m => fulltime = true);
        Player.transform.position = new Vector3(-11f, 0f, -11f);
        // A score of 500 ranks the player first, so running to time-up gives GameRank 1. It also
        // pays the 5-crown reward for position 0, saves it to PlayerPrefs and disables the
        // player's movement.
        PhotonNetwork.player.SetScore(500);
        Engine.Run(88f);

        Assert.True(fulltime);
        Assert.False(PhotonNetwork.room.IsVisible);
        Assert.True(Play.Get<bool>(Play.Find<PMBotManager>(), "m_gameOver"));
        Assert.Equal(1, GameAnimator.parameters["GameRank"]);
        Assert.True(GameAnimator.parameters.ContainsKey("SetTimeUp"));
        Assert.Equal("+5 crowns", Play.Get<TextMeshProUGUI>(Play.Find<OverlayPodium>(), "m_rewardText").text);
        Assert.Equal(5, PlayerPrefs.GetInt("PLAYER_CROWNS", 0));
        Assert.False(Player.GetComponent<PlayerMovement>().enabled);
    }

    [Fact]
    public void TheMatchEndsWhenNobodyElseIsAlive()
    {
        Play.ToMatch();
        // Killing every bot ends the match early: the room hides and time-up shows, but the match
        // timer itself is not over.
        EndByKillingTheBots();
        Assert.False(PhotonNetwork.room.IsVisible);
        Assert.True(GameAnimator.parameters.ContainsKey("SetTimeUp"));
        Assert.False(Play.Find<MatchTimer>().IsGameOverYet);

        // The crown count is read after the early end. It must not change over 90 more seconds, so
        // the timer running out pays no second reward.
        int crowns = PlayerPrefs.GetInt("PLAYER_CROWNS", 0);
        Engine.Run(90f);
        Assert.Equal(crowns, PlayerPrefs.GetInt("PLAYER_CROWNS", 0));
    }

    [Fact]
    public void CrownRewardsFollowThePosition()
    {
        Play.ToArena();
        PMGameManager manager = PMGameManager.Instance;
        // Positions are zero-based: positions 0, 1 and 2 pay 5, 3 and 2 crowns, and a position
        // outside the top three, here 10, pays 1.
        Assert.Equal(new[] { 5, 3, 2, 1 }, new[] { 0, 1, 2, 10 }.Select(manager.RewardCrownsForPosition));
    }

    [Fact]
    public void ContinueShowsTheAdAndTheLauncherShowsTheNewCrowns()
    {
        Play.ToMatch();
        PhotonNetwork.player.SetScore(3);
        EndByKillingTheBots();
        AudioSource arenaAudio = Camera.main.GetComponent<AudioSource>();
        // Continue leaves the room within half a second, shows the interstitial ad, leaves the
        // arena's AudioSource unmuted, resets the Photon score and returns to the launcher with
        // the 5 crowns earned.
        Play.Find<GameUI>().OnContinueButtonPressed();
        string log = Play.Logged(() => Engine.Run(0.5f));

        Assert.Null(PhotonNetwork.room);
        Assert.Contains("IronSource InterstitialAdShowSucceededEvent", log);
        Assert.False(arenaAudio.mute);
        Assert.Equal(0, PhotonNetwork.player.GetScore());
        Assert.Equal("Crowns: 5", Play.Get<TextMeshProUGUI>(Play.Find<LauncherUI>(), "m_crownsOwned").text);

        // Connecting again builds a new match. After 19 seconds it has MaxPlayers - 1 bots in the
        // scene, and every one of them is registered in PMBotManager.Bots.
        Play.Find<LauncherUI>().OnConnectClicked();
        Engine.Run(19f);
        BrawlAIController[] bots = Play.All<BrawlAIController>();
        Assert.Equal(PhotonNetwork.room.MaxPlayers - 1, bots.Length);
        Assert.All(bots, b => Assert.Contains(b, PMBotManager.Bots));
    }
}
