// Stand-in for Photon PUN classic's PhotonNetwork (no Photon server here): rooms live in this process, the local player is the master of the room it makes, callbacks reach the scene's behaviours as Unity messages.
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork
{
	static bool offline, connected;
	static string room;
	static readonly List<string> rooms = new List<string>();
	static int last_view_id = 1000;

	public static readonly PhotonPlayer player = new PhotonPlayer(1);
	public static bool autoJoinLobby = true;
	public static bool UsePrefabCache = true;

	public static bool offlineMode {
		get { return offline; }
		set {
			if(value == offline) return;
			LeaveRoom();
			offline = value;
			connected = value;
			if(value) SendToScene("OnConnectedToMaster", null);
		}
	}

	public static string playerName {
		get { return player.name; }
		set { player.name = value; }
	}

	public static bool connectedAndReady { get { return connected; } }
	public static bool inRoom { get { return room != null; } }
	public static bool isMasterClient { get { return offline || room != null; } }
	public static PhotonPlayer masterClient { get { return isMasterClient ? player : null; } }
	/// <summary>
	/// Always empty here, unlike PUN, which lists the other players in the room.
	/// </summary>
	public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }
	/// <summary>
	/// Gives local Time.time here, where PUN gives the server's synchronized time.
	/// </summary>
	public static double time { get { return Time.time; } }

	/// <summary>
	/// Ignores gameVersion and calls back at once, where PUN connects asynchronously.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion) {
		connected = true;
		SendToScene("OnConnectedToMaster", null);
		return true;
	}

	public static bool CreateRoom(string roomName) {
		if(rooms.Contains(roomName)) {
			SendToScene("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
			return false;
		}
		rooms.Add(roomName);
		SendToScene("OnCreatedRoom", null);
		EnterRoom(roomName);
		return true;
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		if(!rooms.Contains(roomName)) {
			rooms.Add(roomName);
			SendToScene("OnCreatedRoom", null);
		}
		EnterRoom(roomName);
		return true;
	}

	public static bool JoinRoom(string roomName) {
		if(!rooms.Contains(roomName)) {
			SendToScene("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" });
			return false;
		}
		EnterRoom(roomName);
		return true;
	}

	public static void Disconnect() {
		if(room != null) {
			LeaveRoom();
			SendToScene("OnLeftRoom", null);
		}
		offline = false;
		connected = false;
		SendToScene("OnDisconnectedFromPhoton", null);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) {
		GameObject go = Object.Instantiate(Resources.Load(prefabName, typeof(GameObject)), position, rotation) as GameObject;
		foreach(PhotonView view in go.GetComponentsInChildren<PhotonView>(true)) {
			view.viewID = ++last_view_id;
			view.ownerId = player.ID;
		}
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(player), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	public static void Destroy(GameObject targetGo) {
		// Only destroys the local object; PUN also removes it on the other clients.
		Object.Destroy(targetGo);
	}

	static void EnterRoom(string roomName) {
		room = roomName;
		SendToScene("OnJoinedRoom", null);
	}

	// the room ends with its only player (this process) leaving it
	static void LeaveRoom() {
		rooms.Remove(room);
		room = null;
	}

	static void SendToScene(string message, object arg) {
		HashSet<GameObject> objects = new HashSet<GameObject>();
		foreach(MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>()) {
			objects.Add(mb.gameObject);
		}
		foreach(GameObject go in objects) {
			if(arg == null) {
				go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			} else {
				go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

public class PhotonPlayer
{
	public readonly int ID;
	public string name = string.Empty;

	public PhotonPlayer(int id) {
		ID = id;
	}

	public static PhotonPlayer Find(int ID) {
		return ID == PhotonNetwork.player.ID ? PhotonNetwork.player : null;
	}
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;

	public PhotonMessageInfo(PhotonPlayer sender) {
		this.sender = sender;
	}
}

[System.AttributeUsage(System.AttributeTargets.Method)]
public class PunRPC : System.Attribute { }

public class RoomOptions
{
	public byte MaxPlayers;
	public int PlayerTtl;
	public int EmptyRoomTtl;
}

public enum LobbyType { Default }

public class TypedLobby
{
	public string Name;
	public LobbyType Type;
}

public enum DisconnectCause { }
