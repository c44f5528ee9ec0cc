/*
 * Checks the launcher scene: the saved crowns and avatar shown on load, the avatar picker, the
 * name keyboard animation, and that service singletons survive a reload without duplicates. It
 * also covers the connect, join and rejoin paths through GameLauncher and its loading UI, timed
 * with Engine.Run and Engine.Frame.
 */
using System.Linq;
using DeltaDNA;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LauncherTests
{
    /// <summary>
    /// Read from GameLauncher's private m_loadingUI on each access, so it follows the launcher
    /// currently loaded.
    /// </summary>
    static LoadingUI Loading { get { return Play.Get<LoadingUI>(Play.Find<GameLauncher>(), "m_loadingUI"); } }

    [Fact]
    public void LauncherShowsSavedCrownsAndAvatar()
    {
        Scenes.Boot();
        LauncherUI ui = Play.Find<LauncherUI>();
        // With nothing saved, the launcher shows 0 crowns and RedAvatar. After saving 7 crowns and
        // avatar index 3 and reloading, it shows 7 and GoldAvatar.
        Assert.Equal("Crowns: 0", Play.Get<TextMeshProUGUI>(ui, "m_crownsOwned").text);
        Assert.Equal("RedAvatar", Play.Get<Image>(ui, "m_currentPlayerAvatar").sprite.name);

        PlayerPrefs.SetInt("PLAYER_CROWNS", 7);
        PlayerPrefs.SetInt("PLAYER_AVATAR_IDX", 3);
        SceneManager.LoadScene("Launcher");
        Engine.Run(0.1f);
        ui = Play.Find<LauncherUI>();
        Assert.Equal("Crowns: 7", Play.Get<TextMeshProUGUI>(ui, "m_crownsOwned").text);
        Assert.Equal("GoldAvatar", Play.Get<Image>(ui, "m_currentPlayerAvatar").sprite.name);
    }

    [Fact]
    public void AvatarPickerSavesTheSwipedAvatar()
    {
        Scenes.Boot();
        PlayerPrefs.SetInt("PLAYER_AVATAR_IDX", 1);
        LauncherUI ui = Play.Find<LauncherUI>();
        ui.OnAvatarClicked();
        Engine.Run(0.1f);
        CharacterSelection selection = Play.Find<CharacterSelection>();
        // Avatars are ordered Red, Blue, Green, Gold for indexes 0 to 3, and the scroll opens on
        // the saved index 1.
        Assert.Equal(new[] { "RedAvatar", "BlueAvatar", "GreenAvatar", "GoldAvatar" },
            Play.All<CharSelectAvatarElement>().Select(e => Play.Get<Image>(e, "m_avatarImg").sprite.name));
        ScrollSnapRect scroll = Play.Find<ScrollSnapRect>();
        Assert.Equal(1, scroll.CurrentPage);

        // Selecting after a swipe to page 2 saves index 2, updates the launcher avatar and closes
        // the picker.
        scroll.SwipeTo(2);
        selection.OnSelectClicked();
        Assert.Equal(2, PlayerPrefs.GetInt("PLAYER_AVATAR_IDX", 0));
        Assert.Equal("GreenAvatar", Play.Get<Image>(ui, "m_currentPlayerAvatar").sprite.name);
        Assert.False(selection.gameObject.activeSelf);
    }

    [Fact]
    public void NameKeyboardShowsAndHides()
    {
        Scenes.Boot();
        LauncherUI ui = Play.Find<LauncherUI>();
        Animator animator = ui.GetComponent<Animator>();
        ui.ShowNameWithKeyboardVisible();
        Assert.Equal(true, animator.parameters["ShowKeyboard"]);
        ui.HideNameWithKeyboardVisible();
        Assert.Equal(false, animator.parameters["ShowKeyboard"]);
    }

    [Fact]
    public void ServicesStartOnceAndTheBannerShows()
    {
        Scenes.Boot();
        // After boot the analytics SDK has started with the app version and the banner is shown.
        // Reloading the launcher must keep exactly one instance of each service.
        Assert.True(Singleton<DDNA>.Instance.Started);
        Assert.Equal(Application.version, Singleton<DDNA>.Instance.ClientVersion);
        Assert.True(IronSource.Agent.BannerShown);

        SceneManager.LoadScene("Launcher");
        Engine.Run(0.1f);
        Assert.Equal(1, Play.Count<MeltaLorMessageService>());
        Assert.Equal(1, Play.Count<AdsController>());
        Assert.Equal(1, Play.Count<DeltaDNAController>());
        Assert.True(IronSource.Agent.BannerShown);
    }

    [Fact]
    public void ConnectCreatesARoomAndLoadsTheArena()
    {
        Scenes.Boot();
        Play.Find<LauncherUI>().OnConnectClicked();
        Assert.True(Loading.gameObject.activeSelf);
        // Loading shows 0% at once and 25% after one frame. Two frames later a six-player room
        // exists, the bar is at half, the banner is hidden and exactly one startMatch event with
        // userLevel 1 has been recorded.
        Assert.Equal("0%", Loading.LoadingPercentText.text);
        Engine.Frame();
        Assert.Equal("25%", Loading.LoadingPercentText.text);
        Assert.Equal(0.25f, Loading.Slider.value);
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(6, PhotonNetwork.room.MaxPlayers);
        Assert.Equal("Waiting for other players...", Loading.LoadingText.text);
        Assert.Equal(0.5f, Loading.Slider.value);
        Assert.False(IronSource.Agent.BannerShown);
        GameEvent startMatch = Singleton<DDNA>.Instance.RecordedEvents.Single();
        Assert.Equal("startMatch", startMatch.Name);
        Assert.Equal(1, startMatch.Parameters["userLevel"]);

        // The bar is near 0.75 five seconds later, and the arena's PMGameManager appears between
        // 9.9 and 10.1 seconds after the room is ready.
        Engine.Run(5f);
        Assert.InRange(Loading.Slider.value, 0.74f, 0.76f);
        Engine.Run(4.9f);
        Assert.Null(Play.Find<PMGameManager>());
        Engine.Run(0.2f);
        Assert.NotNull(Play.Find<PMGameManager>());
    }

    [Fact]
    public void ConnectWhenConnectedJoinsAtOnce()
    {
        Play.ToArena();
        // Leaving through Continue keeps the Photon connection, so connecting again goes straight
        // to joining a random game and has a room within 0.2 seconds.
        Play.Find<GameUI>().OnContinueButtonPressed();
        Engine.Run(0.5f);
        Assert.True(PhotonNetwork.connected);

        Play.Find<LauncherUI>().OnConnectClicked();
        Assert.Equal("Trying to join random game...", Loading.LoadingText.text);
        Engine.Run(0.2f);
        Assert.NotNull(PhotonNetwork.room);
    }

    [Fact]
    public void ADroppedConnectionRejoinsTheRoom()
    {
        Scenes.Boot();
        Play.Find<LauncherUI>().OnConnectClicked();
        Engine.Run(0.2f);
        string room = PhotonNetwork.room.Name;

        // A dropped connection sets the private _rejoin flag and clears the room. Within 0.2
        // seconds the client is connected again, in the room with the same name, and the arena
        // still loads.
        PhotonNetwork.DropConnection();
        Engine.Frame();
        Assert.True(Play.Get<bool>(Play.Find<GameLauncher>(), "_rejoin"));
        Assert.Null(PhotonNetwork.room);
        Engine.Run(0.2f);
        Assert.True(PhotonNetwork.connected);
        Assert.Equal(room, PhotonNetwork.room.Name);
        Engine.Run(10f);
        Assert.NotNull(Play.Find<PMGameManager>());
    }
}
