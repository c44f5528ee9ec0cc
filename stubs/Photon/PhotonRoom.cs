// Stand-in for Photon PUN's rooms and players: Room (the server's room, with its event cache and buffered RPCs),
// RoomOptions, TypedLobby, RaiseEventOptions, PhotonPlayer and its score extensions, the enums,
// ExitGames.Client.Photon.Hashtable and PunTeams.Team.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly List<(int sender, byte code, object content)> events = new List<(int, byte, object)>();
    internal readonly List<(int view, string method, object[] args)> rpcs = new List<(int, string, object[])>();
    internal PhotonPlayer master;
    internal int lastActor;

    internal Room(string name, int maxPlayers)
    {
        Name = name;
        MaxPlayers = maxPlayers;
        IsOpen = true;
        IsVisible = true;
        CustomProperties = new Hashtable();
    }

    public string Name { get; private set; }
    public int MaxPlayers { get; set; }
    public bool IsOpen { get; set; }
    public bool IsVisible { get; set; }
    public Hashtable CustomProperties { get; private set; }

    public int PlayerCount => players.Count;

    /// <summary>Merges the properties (a null value removes its key); OnPhotonCustomRoomPropertiesChanged follows.</summary>
    public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues, bool webForward)
    {
        // expectedValues and webForward are ignored; in PUN, expected values make the change apply
        // only if the current values match them.
        if (propertiesToSet == null || !PhotonNetwork.connected || PhotonNetwork.room != this)
            return false;
        Hashtable changed = new Hashtable();
        foreach (KeyValuePair<object, object> p in propertiesToSet)
        {
            changed[p.Key] = p.Value;
            if (p.Value == null)
                CustomProperties.Remove(p.Key);
            else
                CustomProperties[p.Key] = p.Value;
        }
        PhotonNetwork.Post(() => PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", changed));
        return true;
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
}

public class TypedLobby { }

public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
    public EventCaching CachingOption;
}

public class PhotonPlayer
{
    internal PhotonPlayer(int id)
    {
        ID = id;
        NickName = "";
        CustomProperties = new Hashtable();
    }

    /// <summary>The actor number in the current room; -1 outside rooms.</summary>
    public int ID { get; internal set; }
    public string NickName { get; set; }
    public object TagObject { get; set; }
    public Hashtable CustomProperties { get; private set; }
}

public static class ScoreExtensions
{
    const string Key = "score";

    public static int GetScore(this PhotonPlayer player) => player.CustomProperties[Key] is int score ? score : 0;

    /// <summary>
    /// Writes the player's hashtable directly, so nothing is synced and no callback follows; PUN's
    /// version goes through SetCustomProperties.
    /// </summary>
    public static void SetScore(this PhotonPlayer player, int newScore) => player.CustomProperties[Key] = newScore;

    public static void AddScore(this PhotonPlayer player, int scoreToAdd) => player.SetScore(player.GetScore() + scoreToAdd);
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered }

public enum ReceiverGroup { Others, All, MasterClient }

public enum EventCaching { DoNotCache, AddToRoomCache, RemoveFromRoomCache }

public enum DisconnectCause { DisconnectByClientTimeout }

public enum ServerConnection { MasterServer, GameServer, NameServer }

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }
}

namespace PunTeams
{
    public enum Team : byte { none, red, blue }
}
