// Stand-in for Photon PUN's client API over a game server that runs in this process (Photon is not rebuilt).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object> { }
}

public class PunRPC : System.Attribute { }

public struct PhotonMessageInfo
{
    public PhotonPlayer sender;
}

public class PhotonPlayer
{
    public int ID;
    public string NickName;
}

/// <summary>A room of the server; its first player is the master.</summary>
public class Room
{
    public string Name;
    public Hashtable CustomProperties = new Hashtable();
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    int lastId;

    /// <summary>Merges the properties and tells every behaviour what changed.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var p in propertiesToSet) CustomProperties[p.Key] = p.Value;
        Engine.Broadcast("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
    }

    internal void Add(PhotonPlayer player)
    {
        player.ID = ++lastId;
        players.Add(player);
    }
}

public class PhotonView : MonoBehaviour
{
    public PhotonPlayer owner;
    public object[] instantiationData;
    public bool isMine => owner == PhotonNetwork.player;

    /// <summary>Runs the PunRPC on this object when the target is this client; a remote client runs its own.</summary>
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == PhotonNetwork.player)
            foreach (var c in gameObject.components.ToList()) Engine.Send(c, methodName, parameters);
    }
}

public static class PhotonNetwork
{
    public static bool offlineMode;
    public static Room room;
    public static PhotonPlayer player = new PhotonPlayer { ID = 1, NickName = "Player" };
    internal static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

    public static bool isMasterClient => offlineMode || room != null && room.players[0] == player;
    public static PhotonPlayer[] playerList => room?.players.ToArray() ?? new[] { player };
    /// <summary>Milliseconds of the game clock from a fixed start, never 0.</summary>
    public static int ServerTimestamp => 1000 + (int)(Time.time * 1000);

    public static Room[] GetRoomList() => rooms.Values.ToArray();

    public static void Disconnect() => LeaveRoom();

    public static bool CreateRoom(string roomName)
    {
        room = new Room { Name = roomName };
        room.Add(player);
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!rooms.TryGetValue(roomName, out var r)) return false;
        room = r;
        r.Add(player);
        Engine.Broadcast("OnJoinedRoom");
        return true;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        room?.players.Remove(player);
        room = null;
        return true;
    }

    public static void LoadLevel(int levelNumber) => SceneManager.LoadScene(levelNumber);

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null) =>
        Spawn(player, prefabName, position, rotation, data);

    /// <summary>A copy of the shipped prefab, else a blank object of that name, owned by the player.</summary>
    internal static GameObject Spawn(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
    {
        GameObject go = null;
        Engine.Build(() =>
        {
            var prefab = Resources.Load(prefabName) as GameObject;
            go = prefab ? Object.Instantiate(prefab) : new GameObject(prefabName);
            var view = go.GetComponent<PhotonView>() ?? go.AddComponent<PhotonView>();
            view.owner = owner;
            view.instantiationData = data;
            go.transform.position = position;
            go.transform.localRotation = rotation;
        });
        return go;
    }
}

/// <summary>The host's side of the game server: rooms with remote players, their acts, and dropping this client.</summary>
public static class PhotonServer
{
    public static Room OpenRoom(string name, Hashtable properties, params string[] remotePlayers)
    {
        var r = new Room { Name = name, CustomProperties = properties };
        foreach (var nick in remotePlayers) r.Add(new PhotonPlayer { NickName = nick });
        return PhotonNetwork.rooms[name] = r;
    }

    /// <summary>The remote player's client instantiates a prefab, owned by that player.</summary>
    public static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position) =>
        PhotonNetwork.Spawn(owner, prefabName, position, Quaternion.identity, null);

    public static void Leave(PhotonPlayer player)
    {
        PhotonNetwork.room.players.Remove(player);
        Engine.Broadcast("OnPhotonPlayerDisconnected", player);
    }

    public static void Drop()
    {
        PhotonNetwork.room = null;
        Engine.Broadcast("OnDisconnectedFromPhoton");
    }

    internal static void Reset()
    {
        PhotonNetwork.rooms.Clear();
        PhotonNetwork.room = null;
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.player = new PhotonPlayer { ID = 1, NickName = "Player" };
    }
}
