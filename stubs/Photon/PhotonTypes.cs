// Stand-in for Photon PUN's small types: players, rooms, lobbies, RPC targets, streams and settings of the Photon cloud.
using System;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Stub scope note: only PUN behaviour this stub is sure to differ from is commented below.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum LobbyType : byte { Default = 0 }

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, none = 4 }

public enum DisconnectCause { ExceptionOnConnect = 1023 }

public class ServerSettings
{
	public string AppID;
	public CloudRegionCode PreferredRegion;

	public void UseCloud(string cloudAppid, CloudRegionCode code)
	{
		AppID = cloudAppid;
		PreferredRegion = code;
	}
}

public class TypedLobby
{
	public string Name;
	public LobbyType Type;
	public static readonly TypedLobby Default = new TypedLobby();

	public TypedLobby() : this(string.Empty, LobbyType.Default) {}

	public TypedLobby(string name, LobbyType type)
	{
		Name = name;
		Type = type;
	}

	public bool IsDefault { get { return string.IsNullOrEmpty(Name) && Type == LobbyType.Default; } }
}

public class PhotonPlayer
{
	public readonly bool isLocal;
	public int ID { get; internal set; }
	public string name { get; set; }

	public PhotonPlayer(bool isLocal, int actorID, string name)
	{
		this.isLocal = isLocal;
		ID = actorID;
		this.name = name;
	}

	public bool isMasterClient { get { return PhotonNetwork.room != null && PhotonNetwork.room.masterClientId == ID && PhotonNetwork.room.players.Contains(this); } }

	public static PhotonPlayer Find(int ID)
	{
		if (PhotonNetwork.room == null) return PhotonNetwork.player.ID == ID ? PhotonNetwork.player : null;
		return PhotonNetwork.room.players.Find(p => p.ID == ID);
	}

	public override string ToString()
	{
		return "#" + ID.ToString("00") + " '" + name + "'";
	}
}

public class PhotonStream
{
	private readonly bool write;
	private readonly List<object> data;
	private int readIndex;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		data = new List<object>(incomingData ?? new object[0]);
	}

	public bool isWriting { get { return write; } }
	public bool isReading { get { return !write; } }

	/// <summary>
	/// A value sent while reading is dropped silently here, whereas PUN logs an error for writing
	/// to a reading stream.
	/// </summary>
	public void SendNext(object obj)
	{
		if (write) data.Add(obj);
	}

	/// <summary>
	/// A writing stream is read here as well, returning what was sent, while PUN logs an error and
	/// returns null.
	/// </summary>
	public object ReceiveNext()
	{
		return data[readIndex++];
	}
}

/// <summary>
/// Unlike PUN's PhotonMessageInfo, this one carries no timestamp, only the sender and the view.
/// </summary>
public struct PhotonMessageInfo
{
	public PhotonPlayer sender;
	public PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer player, PhotonView view)
	{
		sender = player;
		photonView = view;
	}
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public byte maxPlayers;
	public bool cleanupCacheOnLeave = true;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby = new string[0];
}

/// <summary>A room as listed in a lobby: only the properties named for the lobby.</summary>
public class RoomInfo
{
	internal int count;
	internal int maxPlayersField;
	internal Hashtable properties = new Hashtable();

	public string name { get; internal set; }
	public virtual int playerCount { get { return count; } }
	public int maxPlayers { get { return maxPlayersField; } }
	public Hashtable customProperties { get { return properties; } }
}

/// <summary>A room of the in-process cloud. The joined room is the cloud's own object.</summary>
public class Room : RoomInfo
{
	internal readonly string lobbyName;
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal readonly string[] propertiesForLobby;
	internal readonly bool cleanupCacheOnLeave;
	internal int masterClientId;
	internal int nextActorId = 1;

	public bool open { get; set; }
	public bool visible { get; set; }
	public override int playerCount { get { return players.Count; } }

	internal Room(string roomName, RoomOptions options, string lobby)
	{
		name = roomName;
		lobbyName = lobby;
		options = options ?? new RoomOptions();
		open = options.isOpen;
		visible = options.isVisible;
		maxPlayersField = options.maxPlayers;
		cleanupCacheOnLeave = options.cleanupCacheOnLeave;
		propertiesForLobby = options.customRoomPropertiesForLobby ?? new string[0];
		if (options.customRoomProperties != null) SetCustomProperties(options.customRoomProperties);
	}

	/// <summary>
	/// expectedValues and webForward are ignored: values are set at once with no condition and no
	/// property-change callback, unlike PUN, which applies expectedValues as a check against the
	/// server's values.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(propertiesToSet))
		{
			if (pair.Value == null) properties.Remove(pair.Key);
			else properties[pair.Key] = pair.Value;
		}
	}

	internal RoomInfo ToLobbyInfo()
	{
		RoomInfo info = new RoomInfo { name = name };
		info.count = playerCount;
		info.maxPlayersField = maxPlayers;
		foreach (string key in propertiesForLobby)
			if (properties.ContainsKey(key)) info.properties[key] = properties[key];
		return info;
	}
}
