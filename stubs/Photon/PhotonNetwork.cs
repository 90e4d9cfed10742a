// Stand-in for Photon PUN's PhotonNetwork over an in-process Photon cloud: lobbies, rooms, players,
// Instantiate, RPCs and OnPhotonSerializeView. Callbacks reach scripts through Engine.Broadcast at the
// end of a frame, held while isMessageQueueRunning is false. Simulate* members play remote players.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>stand-in only: an RPC sent towards remote players. target is a PhotonTargets or a PhotonPlayer.</summary>
public class SentRPC
{
	public int viewID;
	public string method;
	public object target;
	public object[] args;

	public override string ToString()
	{
		return viewID + " " + method + " -> " + target + " (" + string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a is Array ? a.GetType().GetElementType().Name + "[" + ((Array)a).Length + "]" : a.ToString())) + ")";
	}
}

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;

	private static readonly List<Room> rooms = new List<Room>();
	private static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
	private static readonly List<KeyValuePair<GameObject, int>> instantiated = new List<KeyValuePair<GameObject, int>>();
	private static readonly Dictionary<int, int> lastViewSubId = new Dictionary<int, int>();
	private static readonly List<PhotonPlayer> cached = new List<PhotonPlayer>();
	private static PhotonHandler handler;
	private static bool connecting, listUpdateDue;
	private static float serializeTimer;

	public static PhotonPlayer player { get; private set; }
	public static Room room { get; private set; }
	public static bool connected { get; private set; }
	public static bool insideLobby { get; private set; }
	public static bool inRoom { get { return room != null; } }
	public static bool isMasterClient { get { return room != null && room.masterClientId == player.ID; } }
	public static bool isMessageQueueRunning { get; set; }
	public static TypedLobby lobby { get; set; }
	public static int sendRate { get; set; }
	public static int sendRateOnSerialize { get; set; }
	public static ServerSettings PhotonServerSettings { get; private set; }
	public static PhotonPlayer[] playerList { get { return room != null ? room.players.ToArray() : new[] { player }; } }

	public static int countOfPlayersOnMaster { get { return connected && room == null ? 1 : 0; } }
	public static int countOfRooms { get { return rooms.Count; } }
	public static int countOfPlayersInRooms
	{
		get { int count = 0; foreach (Room r in rooms) count += r.playerCount; return count; }
	}

	/// <summary>stand-in only: the next ConnectUsingSettings fails (OnFailedToConnectToPhoton, then OnDisconnectedFromPhoton).</summary>
	public static bool FailNextConnect;
	/// <summary>stand-in only: every RPC call that reached remote players, in order.</summary>
	public static readonly List<SentRPC> SentRPCs = new List<SentRPC>();
	/// <summary>stand-in only: the cloud's round-trip time in ms, which GetPing returns.</summary>
	public static int RoundTripTime;
	/// <summary>stand-in only: instantiates what a remote player instantiated before this client came into its room
	/// (PUN's instantiation cache). Called for each such player once the message queue runs there, from the network's Update,
	/// which comes before the scene's.</summary>
	public static Action<PhotonPlayer> InstantiationCache;

	static PhotonNetwork()
	{
		Reset();
	}

	// The cloud is in this process: a round trip takes only the time the host sets (none by default).
	public static int GetPing()
	{
		return RoundTripTime;
	}

	/// <summary>Connects on the next frame, then joins `lobby` (PUN's autoJoinLobby).</summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		bool fail = FailNextConnect;
		FailNextConnect = false;
		connecting = true;
		Enqueue(() =>
		{
			if (!connecting) return;
			connecting = false;
			if (fail)
			{
				Send("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				Send("OnDisconnectedFromPhoton");
				return;
			}
			connected = true;
			Send("OnConnectedToPhoton");
			JoinedLobby();
		}, 1);
		return true;
	}

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		lobby = typedLobby ?? TypedLobby.Default;
		Enqueue(() => { if (connected && room == null) JoinedLobby(); });
		return true;
	}

	/// <summary>As on Photon, full and closed rooms are listed too; hidden ones are not.</summary>
	public static RoomInfo[] GetRoomList()
	{
		return rooms.FindAll(r => r.lobbyName == lobby.Name && r.visible).ConvertAll(r => r.ToLobbyInfo()).ToArray();
	}

	/// <summary>A default (or null) lobby means the lobby the client is in, as on the Photon server.</summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		string lobbyName = (typedLobby == null || typedLobby.IsDefault ? lobby : typedLobby).Name;
		Enqueue(() =>
		{
			if (!connected || room != null) return;
			if (rooms.Exists(r => r.name == roomName))
			{
				Send("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
				return;
			}
			Room created = new Room(roomName, roomOptions, lobbyName);
			rooms.Add(created);
			Enter(created);
			Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		Enqueue(() =>
		{
			if (!connected || room != null) return;
			Room r = rooms.Find(x => x.name == roomName);
			object[] fail = r == null ? new object[] { (short)32758, "Game does not exist" }
				: !r.open ? new object[] { (short)32764, "Game closed" }
				: r.maxPlayers > 0 && r.playerCount >= r.maxPlayers ? new object[] { (short)32765, "Game full" } : null;
			if (fail != null)
			{
				Send("OnPhotonJoinRoomFailed", (object)fail);
				return;
			}
			Enter(r);
			Send("OnJoinedRoom");
		});
		return true;
	}

	/// <summary>Leaves at once. OnLeftRoom follows, then the lobby is joined again if still connected.</summary>
	public static bool LeaveRoom()
	{
		if (room == null) return false;
		Exit();
		Enqueue(() =>
		{
			Send("OnLeftRoom");
			if (connected && room == null) JoinedLobby();
		});
		return true;
	}

	public static void Disconnect()
	{
		if (!connected && !connecting) return;
		bool wasInRoom = room != null;
		if (wasInRoom) Exit();
		connected = connecting = insideLobby = false;
		Enqueue(() =>
		{
			if (wasInRoom) Send("OnLeftRoom");
			Send("OnDisconnectedFromPhoton");
		});
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		if (room == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
			return null;
		}
		return Spawn(player.ID, prefabName, position, rotation);
	}

	public static void Destroy(GameObject targetGo)
	{
		instantiated.RemoveAll(entry => entry.Key == targetGo);
		Object.Destroy(targetGo);
	}

	/// <summary>Destroys every object that player instantiated.</summary>
	public static void DestroyPlayerObjects(int targetPlayerId)
	{
		foreach (KeyValuePair<GameObject, int> entry in instantiated.FindAll(e => e.Value == targetPlayerId))
			Destroy(entry.Key);
	}

	// Stand-in only: simulated remote players.

	/// <summary>stand-in only: a remote player joins the local player's room, or the named room of the cloud.</summary>
	public static PhotonPlayer SimulateJoin(string name, string roomName = null)
	{
		Room r = roomName == null ? room : rooms.Find(x => x.name == roomName);
		PhotonPlayer p = new PhotonPlayer(false, r.nextActorId++, name);
		r.players.Add(p);
		if (r != room) ListChanged();
		else Enqueue(() => { if (room == r) Send("OnPhotonPlayerConnected", p); });
		return p;
	}

	/// <summary>stand-in only: the named remote player leaves its room (the local room is searched first).</summary>
	public static void SimulateLeave(string name)
	{
		List<Room> search = new List<Room>(rooms);
		if (room != null) search.Insert(0, room);
		foreach (Room r in search)
		{
			PhotonPlayer p = r.players.Find(x => !x.isLocal && x.name == name);
			if (p == null) continue;
			if (r != room)
			{
				RemovePlayer(r, p);
				ListChanged();
				return;
			}
			// As in PUN, the player leaves the room's list when the leave event is dispatched, with the callback.
			Enqueue(() =>
			{
				bool masterSwitched = RemovePlayer(r, p);
				if (room != r) return;
				if (r.cleanupCacheOnLeave) DestroyPlayerObjects(p.ID);
				if (masterSwitched) Send("OnMasterClientSwitched", PhotonPlayer.Find(r.masterClientId));
				Send("OnPhotonPlayerDisconnected", p);
			});
			return;
		}
	}

	/// <summary>stand-in only: a remote player creates a room (as its master) in the cloud. Returns that player.</summary>
	public static PhotonPlayer SimulateCreateRoom(string player, string room, RoomOptions options, TypedLobby lobby)
	{
		Room r = new Room(room, options, (lobby ?? TypedLobby.Default).Name);
		PhotonPlayer p = new PhotonPlayer(false, r.nextActorId++, player);
		r.players.Add(p);
		r.masterClientId = p.ID;
		rooms.Add(r);
		ListChanged();
		return p;
	}

	/// <summary>stand-in only: instantiates a remote player's object now (isMine false).</summary>
	public static GameObject SimulateInstantiate(PhotonPlayer owner, string prefab, Vector3 position, Quaternion rotation)
	{
		return Spawn(owner.ID, prefab, position, rotation);
	}

	/// <summary>stand-in only: a remote player's RPC to this client, run on the view at the end of the frame.</summary>
	public static void SimulateRPC(PhotonPlayer from, PhotonView view, string method, params object[] args)
	{
		Enqueue(() => { if (view != null) ExecuteRpc(view, method, args ?? new object[0], from); });
	}

	/// <summary>stand-in only: a remote player's serialize update, read by the view's OnPhotonSerializeView.</summary>
	public static void SimulateSerialize(PhotonPlayer from, PhotonView view, params object[] values)
	{
		Enqueue(() => { if (view != null) Serialize(view, new PhotonStream(false, values), from); });
	}

	/// <summary>stand-in only: empties the cloud and the local state (call with Engine.Reset).</summary>
	public static void Reset()
	{
		lock (queue) queue.Clear();
		rooms.Clear();
		instantiated.Clear();
		lastViewSubId.Clear();
		cached.Clear();
		SentRPCs.Clear();
		player = new PhotonPlayer(true, -1, string.Empty);
		room = null;
		connected = connecting = insideLobby = listUpdateDue = FailNextConnect = false;
		RoundTripTime = 0;
		isMessageQueueRunning = true;
		lobby = TypedLobby.Default;
		sendRate = 20;
		sendRateOnSerialize = 10;
		serializeTimer = 0;
		PhotonServerSettings = new ServerSettings();
	}

	// The cloud.

	private static void JoinedLobby()
	{
		insideLobby = true;
		Send("OnJoinedLobby");
		Send("OnReceivedRoomListUpdate");
	}

	/// <summary>The cloud sends lobby list changes in batches (here every half second), so a client may list a room that just changed.</summary>
	private static void ListChanged()
	{
		if (!insideLobby || listUpdateDue) return;
		listUpdateDue = true;
		Enqueue(() => { listUpdateDue = false; if (insideLobby) Send("OnReceivedRoomListUpdate"); }, 30);
	}

	private static void Enter(Room r)
	{
		cached.AddRange(r.players);
		player.ID = r.nextActorId++;
		r.players.Add(player);
		if (r.players.Count == 1) r.masterClientId = player.ID;
		room = r;
		insideLobby = false;
		lastViewSubId.Clear();
	}

	private static void Exit()
	{
		cached.Clear();
		RemovePlayer(room, player);
		room = null;
		player.ID = -1;
	}

	/// <summary>An empty room closes. Returns true when the master left and the lowest actor number took over.</summary>
	private static bool RemovePlayer(Room r, PhotonPlayer p)
	{
		r.players.Remove(p);
		if (r.players.Count == 0) rooms.Remove(r);
		if (r.players.Count == 0 || r.masterClientId != p.ID) return false;
		r.masterClientId = int.MaxValue;
		foreach (PhotonPlayer other in r.players) r.masterClientId = Math.Min(r.masterClientId, other.ID);
		return true;
	}

	/// <summary>As PUN: the prefab's views get their ids (owner * 1000 + n) before the copy, so Awake sees them.</summary>
	private static GameObject Spawn(int ownerId, string prefabName, Vector3 position, Quaternion rotation)
	{
		GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
		foreach (PhotonView view in views)
		{
			int subId;
			lastViewSubId.TryGetValue(ownerId, out subId);
			lastViewSubId[ownerId] = ++subId;
			view.viewID = ownerId * MAX_VIEW_IDS + subId;
		}
		GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView view in views) view.viewID = 0;
		instantiated.Add(new KeyValuePair<GameObject, int>(go, ownerId));
		return go;
	}

	// Messages, RPCs and serialization.

	/// <summary>As Unity's SendMessage in PUN: a handler without parameters gets the message too.</summary>
	private static void Send(string message, params object[] args)
	{
		Engine.Broadcast(message, args);
		if (args.Length > 0) Engine.Broadcast(message);
	}

	private static void Enqueue(Action action, int frames = 0)
	{
		if (handler == null)
		{
			GameObject go = new GameObject("PhotonMono");
			Object.DontDestroyOnLoad(go);
			handler = go.AddComponent<PhotonHandler>();
		}
		lock (queue) queue.Add(new KeyValuePair<int, Action>(Time.frameCount + frames, action));
	}

	internal static void Dispatch()
	{
		while (isMessageQueueRunning)
		{
			Action action;
			lock (queue)
			{
				int i = queue.FindIndex(e => e.Key <= Time.frameCount);
				if (i < 0) return;
				action = queue[i].Value;
				queue.RemoveAt(i);
			}
			try { action(); }
			catch (Exception e) { Debug.LogError(e.InnerException ?? e); }
		}
	}

	/// <summary>Local targets run now (the *ViaServer ones at the end of the frame); calls for remote players go to SentRPCs.</summary>
	internal static void RPC(PhotonView view, string methodName, PhotonTargets? target, PhotonPlayer targetPlayer, object[] parameters)
	{
		object[] args = parameters ?? new object[0];
		if (room == null)
		{
			Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
			return;
		}
		bool others = room.players.Count > 1, local, remote;
		if (targetPlayer != null)
			remote = !(local = targetPlayer.ID == player.ID);
		else if (target == PhotonTargets.MasterClient)
			remote = !(local = isMasterClient);
		else
		{
			local = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered;
			remote = others;
		}
		if (remote) SentRPCs.Add(new SentRPC { viewID = view.viewID, method = methodName, target = targetPlayer ?? (object)target.Value, args = args });
		if (!local) return;
		if (target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer)
			Enqueue(() => { if (view != null) ExecuteRpc(view, methodName, args, player); });
		else
			ExecuteRpc(view, methodName, args, player);
	}

	private static void ExecuteRpc(PhotonView view, string methodName, object[] args, PhotonPlayer sender)
	{
		bool found = false;
		foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
		{
			foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true)) continue;
				object[] callArgs = MatchArgs(method.GetParameters(), args, new PhotonMessageInfo(sender, view));
				if (callArgs == null) continue;
				found = true;
				try { method.Invoke(behaviour, callArgs); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				break;
			}
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + args.Length);
	}

	/// <summary>Arguments by count (plus an optional trailing PhotonMessageInfo); convertible values are converted to the parameter type.</summary>
	private static object[] MatchArgs(ParameterInfo[] parameters, object[] args, PhotonMessageInfo info)
	{
		object[] callArgs = new object[parameters.Length];
		if (parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(PhotonMessageInfo))
			callArgs[args.Length] = info;
		else if (parameters.Length != args.Length)
			return null;
		for (int i = 0; i < args.Length; i++)
		{
			Type type = parameters[i].ParameterType;
			callArgs[i] = args[i] == null || type.IsInstanceOfType(args[i]) || !(args[i] is IConvertible) ? args[i]
				: type.IsEnum ? Enum.ToObject(type, args[i]) : Convert.ChangeType(args[i], type, CultureInfo.InvariantCulture);
		}
		return callArgs;
	}

	/// <summary>The instantiation cache arrives first. Owned views write at sendRateOnSerialize while other players share the room (PUN skips a lone player).</summary>
	internal static void RunViewUpdate()
	{
		if (isMessageQueueRunning && cached.Count > 0)
		{
			PhotonPlayer[] arrived = cached.ToArray();
			cached.Clear();
			foreach (PhotonPlayer p in arrived)
				if (room.players.Contains(p) && InstantiationCache != null) InstantiationCache(p);
		}
		serializeTimer += Time.unscaledDeltaTime;
		if (room == null || room.players.Count < 2 || !isMessageQueueRunning || serializeTimer < 1f / sendRateOnSerialize) return;
		serializeTimer = 0;
		foreach (PhotonView view in Object.FindObjectsOfType<PhotonView>())
			if (view.viewID != 0 && view.isMine) Serialize(view, new PhotonStream(true, null), player);
	}

	private static void Serialize(PhotonView view, PhotonStream stream, PhotonPlayer sender)
	{
		object[] args = { stream, new PhotonMessageInfo(sender, view) };
		foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
		{
			MethodInfo method = behaviour.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null || !behaviour.enabled) continue;
			try { method.Invoke(behaviour, args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
		}
	}
}

/// <summary>The hidden DontDestroyOnLoad object that runs the network: the instantiation cache and serialization in Update, callbacks at the end of each frame.</summary>
internal class PhotonHandler : UnityEngine.MonoBehaviour
{
	private void Start()
	{
		StartCoroutine(DispatchAtEndOfFrames());
	}

	private void Update()
	{
		PhotonNetwork.RunViewUpdate();
	}

	private IEnumerator DispatchAtEndOfFrames()
	{
		while (true)
		{
			yield return new WaitForEndOfFrame();
			PhotonNetwork.Dispatch();
		}
	}
}
