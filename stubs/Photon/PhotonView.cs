// Stand-in for Photon PUN's networked objects: PhotonView (view ids, ownership, RPCs), Photon.MonoBehaviour,
// Photon.PunBehaviour (the callbacks as virtual methods), PhotonStream, PhotonMessageInfo, IPunObservable, PunRPC.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class PhotonView : Component
{
    int id;

    public int viewID
    {
        get { return id; }
        set
        {
            PhotonView known;
            if (PhotonNetwork.views.TryGetValue(id, out known) && ReferenceEquals(known, this))
                PhotonNetwork.views.Remove(id);
            id = value;
            if (value != 0)
                PhotonNetwork.views[value] = this;
        }
    }

    /// <summary>The player who instantiated it; null for a scene object, which belongs to the room.</summary>
    public PhotonPlayer owner { get; internal set; }

    public bool isMine => owner == null ? PhotonNetwork.isMasterClient : owner == PhotonNetwork.player;

    public static PhotonView Find(int viewID)
    {
        PhotonView view;
        return PhotonNetwork.views.TryGetValue(viewID, out view) && view != null ? view : null;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        parameters = parameters ?? new object[0];
        Room room = PhotonNetwork.room;
        if (target == PhotonTargets.AllBuffered && room != null)
            room.rpcs.Add((id, methodName, parameters));
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered
            || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient))
        {
            Run(methodName, parameters);
        }
    }

    internal void Run(string methodName, object[] parameters)
    {
        bool found = false;
        foreach (UnityEngine.MonoBehaviour behaviour in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (IsRpc(behaviour.GetType(), methodName) && Engine.Call(behaviour, methodName, parameters))
                found = true;
        }
        if (!found)
            Debug.LogError("PhotonView " + id + " has no method " + methodName + " marked with [PunRPC].");
    }

    static bool IsRpc(Type type, string methodName)
    {
        BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        return type.GetMethods(flags).Any(m => m.Name == methodName && m.IsDefined(typeof(PunRPC), true))
            || (type.BaseType != null && IsRpc(type.BaseType, methodName));
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

/// <summary>What a view writes for the others, or reads from the owner: a queue read back in the order written.</summary>
public class PhotonStream : Queue<object>
{
    public PhotonStream(bool write, object[] incomingData) : base(incomingData ?? new object[0]) => isWriting = write;

    public bool isWriting { get; private set; }

    /// <summary>
    /// Works on a reading stream too; PUN logs an error and drops the value when a stream that is
    /// being read is written to.
    /// </summary>
    public void SendNext(object obj) => Enqueue(obj);

    /// <summary>
    /// Works on a writing stream too; PUN logs an error and returns null when a stream that is
    /// being written is read.
    /// </summary>
    public object ReceiveNext() => Dequeue();
}

public class PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        this.timestamp = timestamp;
        photonView = view;
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }

        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }

        public virtual void OnConnectionFail(DisconnectCause cause) { }

        public virtual void OnDisconnectedFromPhoton() { }

        public virtual void OnJoinedRoom() { }

        public virtual void OnLeftRoom() { }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }

        public virtual void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }
    }
}
