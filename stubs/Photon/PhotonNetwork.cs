// Stand-in for Photon PUN's PhotonNetwork: the client library and its game server (the rooms) in one process, for one
// client. Operations answer on a later frame: callbacks go by name to every live MonoBehaviour at the next frame's start.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    public static event EventCallback OnEventCall;

    internal static Dictionary<int, PhotonView> views;
    static List<Room> rooms;
    static List<Action> queue;
    static Room keptRoom;
    static bool connecting;
    static bool wasConnected;
    static float serverStart;
    static int lastViewId;

    static PhotonNetwork()
    {
        Engine.FrameStarted += Deliver;
        Engine.Resetting += Reset;
        Reset();
    }

    public static bool connected { get; private set; }
    public static ServerConnection Server { get; private set; }
    public static Room room { get; private set; }
    public static PhotonPlayer player { get; private set; }
    public static bool autoJoinLobby { get; set; }
    public static bool automaticallySyncScene { get; set; }
    public static NetworkingPeer networkingPeer { get; } = new NetworkingPeer();

    public static PhotonPlayer[] playerList => room != null ? room.players.ToArray() : new[] { player };

    public static bool isMasterClient => room != null && room.master == player;

    /// <summary>The server's clock in seconds: it starts counting at the first connection and runs with the frames.</summary>
    public static double time => connected ? Time.time - serverStart : 0;

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected || connecting)
        {
            Debug.LogError("ConnectUsingSettings: already connected or connecting.");
            return false;
        }
        if (serverStart < 0)
            serverStart = Time.time;
        Server = ServerConnection.NameServer;
        Connect(null);
        return true;
    }

    public static bool Reconnect()
    {
        if (!wasConnected || connected || connecting)
            return false;
        Connect(null);
        return true;
    }

    public static bool ReconnectAndRejoin()
    {
        if (connected || connecting || keptRoom == null)
            return false;
        Connect(keptRoom);
        return true;
    }

    public static bool ReJoinRoom(string roomName)
    {
        Room kept = keptRoom;
        if (kept == null || kept.Name != roomName || !(connected || connecting))
            return false;
        Post(() =>
        {
            if (connected && room == null)
                Enter(kept);
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        return OnMaster("JoinRandomRoom", () =>
        {
            Room found = rooms.Find(r => r.IsOpen && r.IsVisible && (r.MaxPlayers == 0 || r.PlayerCount < r.MaxPlayers));
            if (found != null)
                Enter(found);
            else
                Send("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
        });
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return OnMaster("CreateRoom", () =>
        {
            // A name that is already taken just adds a second room, and only OnJoinedRoom follows.
            // PUN answers a taken name with OnPhotonCreateRoomFailed, and a created room with
            // OnCreatedRoom before OnJoinedRoom.
            Room created = new Room(roomName ?? Guid.NewGuid().ToString(), roomOptions != null ? roomOptions.MaxPlayers : 0);
            created.master = player;
            rooms.Add(created);
            Enter(created);
        });
    }

    public static bool LeaveRoom()
    {
        Room left = room;
        if (left == null)
        {
            Debug.LogError("LeaveRoom: not in a room.");
            return false;
        }
        Post(() =>
        {
            left.players.Remove(player);
            if (left.players.Count == 0)
                rooms.Remove(left);
            room = null;
            player.ID = -1;
            Server = ServerConnection.MasterServer;
            Send("OnLeftRoom");
            Post(() =>
            {
                if (connected && room == null)
                    ToMaster();
            });
        });
        return true;
    }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (!connected || room == null)
        {
            Debug.LogError("RaiseEvent: not in a room, the event is not sent.");
            return false;
        }
        options = options ?? new RaiseEventOptions();
        int sender = player.ID;
        if (options.CachingOption == EventCaching.RemoveFromRoomCache)
        {
            room.events.RemoveAll(e => e.sender == sender && e.code == eventCode);
            return true;
        }
        if (options.CachingOption == EventCaching.AddToRoomCache)
            room.events.Add((sender, eventCode, eventContent));
        if (options.Receivers == ReceiverGroup.All || (options.Receivers == ReceiverGroup.MasterClient && isMasterClient))
            Post(() => OnEventCall?.Invoke(eventCode, eventContent, sender));
        return true;
    }

    /// <summary>
    /// No room or connection is required and group is ignored; PUN logs an error and returns null
    /// when the client is not in a room.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
        => Spawn(prefabName, position, rotation, player, player);

    /// <summary>
    /// data never reaches the view and any client may call this. PUN hands data to the view's
    /// instantiationData, and it logs an error and returns null when the client is not the master
    /// client.
    /// </summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
        => Spawn(prefabName, position, rotation, null, room != null ? room.master : null);

    public static void Destroy(GameObject targetGo)
    {
        // Ownership is not checked here; PUN refuses to network-destroy an object that the client
        // neither owns nor controls as master client.
        PhotonView view = targetGo.GetComponent<PhotonView>();
        if (view != null)
        {
            if (room != null)
                room.rpcs.RemoveAll(r => r.view == view.viewID);
            views.Remove(view.viewID);
        }
        UnityEngine.Object.Destroy(targetGo);
    }

    public static void LoadLevel(string levelName) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);

    /// <summary>Host side: the connection drops as a client timeout would; the server keeps this client's place in its room.</summary>
    public static void DropConnection()
    {
        if (!connected && !connecting)
            return;
        connected = connecting = false;
        Post(() =>
        {
            Send("OnConnectionFail", DisconnectCause.DisconnectByClientTimeout);
            keptRoom = room ?? keptRoom;
            room = null;
            Send("OnDisconnectedFromPhoton");
        });
    }

    internal static void Post(Action action) => queue.Add(action);

    internal static void Send(string callback, params object[] args) => Engine.SendToAll(callback, args);

    /// <summary>An operation on the master server, answered on a later frame if the client is still there then.</summary>
    static bool OnMaster(string operation, Action answer)
    {
        if (!connected || room != null)
        {
            Debug.LogError(operation + ": the client is not on the master server.");
            return false;
        }
        Post(() =>
        {
            if (connected && room == null)
                answer();
        });
        return true;
    }

    static void Connect(Room rejoin)
    {
        connecting = true;
        Post(() =>
        {
            if (!connecting)
                return;
            // Goes straight to the master-server callback; PUN first raises OnConnectedToPhoton
            // once the connection is up.
            connecting = false;
            connected = wasConnected = true;
            if (rejoin != null)
                Enter(rejoin);
            else
                ToMaster();
        });
    }

    static void ToMaster()
    {
        Server = ServerConnection.MasterServer;
        Send(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
    }

    static void Enter(Room target)
    {
        if (!target.players.Contains(player))
        {
            target.players.Add(player);
            player.ID = ++target.lastActor;
        }
        room = target;
        keptRoom = null;
        Server = ServerConnection.GameServer;
        Send("OnJoinedRoom");
        foreach (var e in target.events.ToArray())
            OnEventCall?.Invoke(e.code, e.content, e.sender);
        foreach (var r in target.rpcs.ToArray())
        {
            PhotonView view = PhotonView.Find(r.view);
            if (view != null)
                view.Run(r.method, r.args);
        }
    }

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, PhotonPlayer owner, PhotonPlayer sender)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null || prefab.GetComponent<PhotonView>() == null)
        {
            Debug.LogError("PhotonNetwork: no prefab with a PhotonView named " + prefabName + " in Resources.");
            return null;
        }
        GameObject copy = UnityEngine.Object.Instantiate(prefab, position, rotation);
        PhotonView view = copy.GetComponent<PhotonView>();
        view.owner = owner;
        view.viewID = ++lastViewId;
        PhotonMessageInfo info = new PhotonMessageInfo(sender, time, view);
        foreach (MonoBehaviour behaviour in copy.GetComponents<MonoBehaviour>())
            Engine.Call(behaviour, "OnPhotonInstantiate", info);
        return copy;
    }

    static void Deliver()
    {
        List<Action> now = queue;
        queue = new List<Action>();
        foreach (Action action in now)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError(e); }
        }
    }

    internal static void Reset()
    {
        views = new Dictionary<int, PhotonView>();
        rooms = new List<Room>();
        queue = new List<Action>();
        room = keptRoom = null;
        connected = connecting = wasConnected = false;
        Server = ServerConnection.MasterServer;
        serverStart = -1;
        lastViewId = 1000;
        OnEventCall = null;
        player = new PhotonPlayer(-1);
        autoJoinLobby = true;
        automaticallySyncScene = false;
    }
}

public class NetworkingPeer
{
    internal NetworkingPeer() { }

    /// <summary>
    /// A fixed token; PUN reports the region of the cloud the client connected to.
    /// </summary>
    public string CloudRegion => PhotonNetwork.connected ? "local" : "none";
}
