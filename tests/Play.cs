using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scenes as a user would: boot, connect, wait for the match.</summary>
static class Play
{
    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>The component T of every live object that has one.</summary>
    public static T[] All<T>() where T : class
    {
        return Engine.Live().Select(go => go.GetComponent<T>()).Where(c => c != null).ToArray();
    }

    public static int Count<T>() where T : class
    {
        return All<T>().Length;
    }

    /// <summary>Boots, presses Connect and waits until the Arena has loaded and its first frames have run.</summary>
    public static void ToArena()
    {
        Scenes.Boot();
        Find<LauncherUI>().OnConnectClicked();
        Engine.Run(10.5f);
    }

    /// <summary>Then waits for the start time, the countdown clip and the bots.</summary>
    public static void ToMatch()
    {
        ToArena();
        Engine.Run(8.5f);
    }

    public static string Logged(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    public static T Get<T>(object target, string field)
    {
        return (T)Scenes.Field(target, field).GetValue(target);
    }
}
