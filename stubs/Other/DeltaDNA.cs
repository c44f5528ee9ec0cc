// Stands in for the deltaDNA analytics SDK, with no service: it keeps what the game told it where a test can read it,
// and logs each call.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DeltaDNA
{
    public class Singleton<T> where T : new()
    {
        private static T instance;

        static Singleton()
        {
            Engine.Resetting += () => instance = default(T);
        }

        public static T Instance => instance != null ? instance : (instance = new T());
    }

    public class Logger
    {
        public enum Level { DEBUG, INFO, WARNING, ERROR }
    }

    public class GameEvent
    {
        public GameEvent(string name) => Name = name;

        public string Name { get; }
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public GameEvent AddParam(string key, object value)
        {
            Parameters[key] = value;
            return this;
        }

        public override string ToString() => Name + " {" + string.Join(", ", Parameters.Select(p => p.Key + "=" + p.Value)) + "}";
    }

    public class DDNA
    {
        private string clientVersion;

        public bool Started { get; private set; }
        public Logger.Level? LoggingLevel { get; private set; }
        public List<GameEvent> RecordedEvents { get; } = new List<GameEvent>();
        public Notifications IosNotifications { get; } = new Notifications("iOS");
        public Notifications AndroidNotifications { get; } = new Notifications("Android");

        public string ClientVersion
        {
            get => clientVersion;
            set
            {
                Log("client version " + value);
                clientVersion = value;
            }
        }

        public void SetLoggingLevel(Logger.Level level)
        {
            Log("logging level " + level);
            LoggingLevel = level;
        }

        public void StartSDK()
        {
            Log("start SDK");
            Started = true;
        }

        public void RecordEvent(GameEvent gameEvent)
        {
            Log("record " + gameEvent);
            RecordedEvents.Add(gameEvent);
        }

        internal static void Log(string message) => Debug.Log("DDNA: " + message);
    }

    // One platform's push registration (Android's call passes a "secondary" flag).
    public class Notifications
    {
        private readonly string platform;

        public Notifications(string platform) => this.platform = platform;

        public bool Registered { get; private set; }

        public void RegisterForPushNotifications(bool secondary = false)
        {
            DDNA.Log(platform + " register for push notifications" + (secondary ? " (secondary)" : ""));
            Registered = true;
        }

        public void UnregisterForPushNotifications()
        {
            DDNA.Log(platform + " unregister for push notifications");
            Registered = false;
        }
    }
}
