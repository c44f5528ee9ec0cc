using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: plays the host. It loads the Launcher, then reads what the user does, one command a line, and after
/// each prints the screen. Commands: avatar, swipe N, select, keyboard on|off, connect, drop, stick X Y,
/// wait SECONDS, continue.
/// </summary>
public static class Program
{
    // The game UI's animator controller shows these overlays on these triggers.
    static readonly Dictionary<string, string> s_overlayTriggers = new Dictionary<string, string>
    {
        { "OverlayGoal", "SetGoal" }, { "OverlayGameOver", "SetGameOver" }, { "OverlayPodium", "SetTimeUp" }
    };

    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Boot();
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            try
            {
                Do(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is InvalidOperationException)
            {
                Console.WriteLine("Can't do that here: " + line.Trim());
            }
            Console.WriteLine(Screen());
        }
    }

    static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>() ?? throw new InvalidOperationException();
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>What the user does on the screen.</summary>
    public static void Do(string[] command)
    {
        // The user looks at the screen a moment before each tap.
        if (command[0] != "wait")
        {
            Engine.Run(0.1f);
        }
        switch (command[0])
        {
            case "avatar": Find<LauncherUI>().OnAvatarClicked(); break;
            case "swipe": Find<ScrollSnapRect>().SwipeTo((int)Number(command[1])); break;
            case "select": Find<CharacterSelection>().OnSelectClicked(); break;
            case "keyboard":
                if (command[1] == "on")
                {
                    Find<LauncherUI>().ShowNameWithKeyboardVisible();
                }
                else
                {
                    Find<LauncherUI>().HideNameWithKeyboardVisible();
                }
                break;
            case "connect": Find<LauncherUI>().OnConnectClicked(); break;
            case "drop": PhotonNetwork.DropConnection(); break;
            case "stick":
                Joystick stick = Find<Joystick>();
                stick.Horizontal = Number(command[1]);
                stick.Vertical = Number(command[2]);
                break;
            case "wait": Engine.Run(Number(command[1])); break;
            case "continue": Find<GameUI>().OnContinueButtonPressed(); break;
            default: Console.WriteLine("Commands: avatar, swipe N, select, keyboard on|off, connect, drop, stick X Y, wait SECONDS, continue"); break;
        }
    }

    /// <summary>What the screen shows: the active texts, sliders, images, animators and overlays, the ads, and the arena.</summary>
    public static string Screen()
    {
        List<string> lines = new List<string> { string.Format("---- t={0:F1}s, {1}", Time.time, PhotonNetwork.room == null ? "no room" : "room " + PhotonNetwork.room.Name) };
        Animator gameAnimator = UnityEngine.Object.FindObjectOfType<GameUI>()?.GetComponent<Animator>();
        foreach (GameObject go in Engine.Live().Where(go => go.activeInHierarchy && Shown(go, gameAnimator)))
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                string shown = Show(c);
                if (shown != null)
                {
                    lines.Add("  " + shown);
                }
            }
        }
        if (IronSource.Agent.BannerShown)
        {
            lines.Add("  [banner ad]");
        }
        return string.Join(Environment.NewLine, lines);
    }

    static bool Shown(GameObject go, Animator gameAnimator)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            if (s_overlayTriggers.TryGetValue(t.gameObject.name, out string trigger) && !(gameAnimator != null && gameAnimator.parameters.ContainsKey(trigger)))
            {
                return false;
            }
        }
        return go.GetComponentInParent<LeaderboardName>() == null || go.GetComponent<LeaderboardName>() != null;
    }

    static string Show(Component c)
    {
        switch (c)
        {
            case TextMeshProUGUI text: return string.Format("{0}: \"{1}\"", Path(c), Plain(text.text));
            case Slider slider: return string.Format("{0}: {1:F2}", Path(c), slider.value);
            case Image image: return string.Format("{0}: [{1}]", Path(c), image.sprite == null ? "none" : image.sprite.name);
            case Animator animator when animator.parameters.Count > 0:
                return string.Format("{0} animator: {1}", c.name, string.Join(", ", animator.parameters.Select(p => p.Key + "=" + p.Value)));
            case LeaderboardName row: return string.Format("{0}: {1}{2} {3}", c.name, row.m_playerPosition.text, Plain(row.m_playerName.text), row.m_playerScore.text);
            case ScrollSnapRect scroll: return string.Format("{0}: page {1} of {2}", c.name, scroll.CurrentPage, scroll.m_container.childCount);
            case TargetIndicator indicator:
                return string.Format("{0}: {1} at {2}, turned {3:F0}", c.name, c.GetComponent<CanvasGroup>().alpha > 0 ? "shown" : "hidden", c.transform.position, c.transform.eulerAngles.z);
            case BrawlBaseController brawler:
                return string.Format("{0} at {1}, energy {2:F0}, score {3}, skin {4}{5}{6}", Name(brawler), brawler.transform.position, brawler.Energy,
                    brawler is BrawlPlayerController ? PhotonNetwork.player.GetScore() : brawler.Score, brawler.CharMeshRenderer.material?.name,
                    PMGameManager.Crown != null && PMGameManager.Crown.CrownOwner == brawler ? ", holds the crown" : "", brawler.IsDead ? ", dead" : "");
            case CrownPickup crown: return string.Format("Crown at {0}{1}", crown.transform.position, crown.CrownOwner == null ? ", free" : ", held by " + Name(crown.CrownOwner));
            case Camera camera: return string.Format("Camera at {0}, facing {1}", c.transform.position, c.transform.eulerAngles);
        }
        return null;
    }

    /// <summary>The text as drawn: rich-text tags are not shown.</summary>
    static string Plain(string text)
    {
        return Regex.Replace(text, "<[^>]+>", "");
    }

    static string Name(BrawlBaseController brawler)
    {
        return brawler is BrawlAIController bot ? "Bot " + bot.RandomName : brawler == PMPlayerManager.Player ? "Player" : brawler.name;
    }

    static string Path(Component c)
    {
        Transform parent = c.transform.parent;
        return parent == null || parent.GetComponent<Canvas>() != null ? c.name : parent.name + "/" + c.name;
    }
}
