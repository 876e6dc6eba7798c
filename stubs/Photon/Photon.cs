// Stand-in for Photon PUN: an in-process server with a lobby, a room table and networked objects.
// Callbacks go by name to the loaded MonoBehaviours, as PUN sends them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All
}

public class RoomInfo
{
    public string Name;
    public int PlayerCount;
    public bool visible = true;
}

public class PhotonView : MonoBehaviour
{
    /// <summary>True on the objects this client made with PhotonNetwork.Instantiate.</summary>
    public bool isMine;

    /// <summary>Calls the [PunRPC] method of that name on this object's scripts; this client is the only one in All.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        foreach (Component c in gameObject.components.ToList())
        {
            MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m?.GetCustomAttribute<PunRPC>() != null)
            {
                m.Invoke(c, parameters);
            }
        }
    }
}

public static class PhotonNetwork
{
    class Server
    {
        public bool connected, insideLobby;
        public RoomInfo room;
        public readonly List<RoomInfo> rooms = new List<RoomInfo>();
        public readonly List<GameObject> networked = new List<GameObject>();
    }

    static Server server => Engine.State<Server>();
    public static bool connected => server.connected;
    public static bool insideLobby => server.insideLobby;
    public static bool inRoom => server.room != null;
    public static int countOfRooms => server.rooms.Count;
    /// <summary>The lobby lists visible rooms only, while the count above takes in every room on the server.</summary>
    public static RoomInfo[] GetRoomList() => server.rooms.Where(r => r.visible).ToArray();

    /// <summary>The host's part: another player's room in the table; an invisible one can be joined by name only.</summary>
    public static void AddRoom(string name, int players, bool visible = true) => server.rooms.Add(new RoomInfo { Name = name, PlayerCount = players, visible = visible });

    public static void ConnectUsingSettings(string gameVersion)
    {
        server.connected = true;
        Debug.Log("Photon: connected (" + gameVersion + ")");
        JoinLobby();
    }

    static void JoinLobby()
    {
        server.insideLobby = true;
        Engine.Broadcast("OnJoinedLobby");
    }

    /// <summary>A taken name fails, and the menu hears nothing of it.</summary>
    public static void CreateRoom(string roomName)
    {
        if (server.rooms.Any(r => r.Name == roomName))
        {
            Debug.Log("Photon: room " + roomName + " already exists");
            return;
        }
        AddRoom(roomName, 0);
        JoinRoom(roomName);
    }

    public static void JoinRoom(string roomName)
    {
        RoomInfo room = server.rooms.FirstOrDefault(r => r.Name == roomName);
        if (room == null)
        {
            Debug.Log("Photon: no room " + roomName);
            Engine.Broadcast("OnPhotonJoinRoomFailed");
            return;
        }
        room.PlayerCount++;
        server.room = room;
        server.insideLobby = false;
        Debug.Log($"Photon: joined {room.Name} ({room.PlayerCount} players)");
        Engine.Broadcast("OnJoinedRoom");
    }

    /// <summary>This client's networked objects go, and it is back in the lobby.</summary>
    public static void LeaveRoom()
    {
        server.networked.ForEach(UnityEngine.Object.Destroy);
        server.networked.Clear();
        if (--server.room.PlayerCount == 0)
        {
            server.rooms.Remove(server.room);
        }
        Debug.Log("Photon: left " + server.room.Name);
        server.room = null;
        JoinLobby();
    }

    public static void Disconnect()
    {
        server.connected = server.insideLobby = false;
        Debug.Log("Photon: disconnected");
        Engine.Broadcast("OnDisconnectedFromPhoton");
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        GameObject g = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName));
        g.transform.position = position;
        g.transform.rotation = rotation;
        g.GetComponent<PhotonView>().isMine = true;
        server.networked.Add(g);
        return g;
    }
}
