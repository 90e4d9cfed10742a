using System;
using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>
/// Sends the level's RPCs through the PhotonView of the mode scene and hands each received one to
/// LevelManager or PlayerManager.
/// </summary>
public class NetworkManager : Photon.MonoBehaviour
{
	public static NetworkManager me;

	[HideInInspector]
	public BarrierManager[] barrierManagers;

	public event Action<int, int> MasterClientSwitched;

	void Awake()
	{
		me = this;
		// The level is loaded before its mode scene, so its barriers already exist here.
		barrierManagers = FindObjectsOfType<BarrierManager>();
	}

	public static void CallRPCAll(string methodName, params object[] args)
	{
		me.photonView.RPC(methodName, PhotonTargets.All, args);
	}

	public static void CallRPCOthers(string methodName, params object[] args)
	{
		me.photonView.RPC(methodName, PhotonTargets.Others, args);
	}

	public static void CallRPCMaster(string methodName, params object[] args)
	{
		// The master is the synced LevelManager.master, which may differ from Photon's own master.
		me.photonView.RPC(methodName, PhotonPlayer.Find(LevelManager.instance.master), args);
	}

	public static void CallRPCPlayer(string methodName, PhotonPlayer player, params object[] args)
	{
		me.photonView.RPC(methodName, player, args);
	}

	public void SendGameLog(string text)
	{
		GameLogManager.me.AddText(text);
		CallRPCOthers("AddGameLog", text);
	}

	public void SwitchMasterClient()
	{
		// The new master is the other player with the lowest ping who is not busy with an ad.
		int newMaster = -1;
		float bestPing = float.MaxValue;
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
		{
			PlayerData data = PlayerManager.GetPlayer(p.ID);
			if (p.ID == PhotonNetwork.player.ID || (data != null && data.busy))
				continue;

			float ping = data != null ? data.ping : float.MaxValue;
			if (newMaster == -1 || ping < bestPing)
			{
				newMaster = p.ID;
				bestPing = ping;
			}
		}

		if (newMaster != -1)
			CallRPCAll("SwitchMaster", LevelManager.instance.master, newMaster);
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		// When the synced master leaves, Photon's master client takes the role over.
		if (player.ID == LevelManager.instance.master && PhotonNetwork.isMasterClient && PlayerManager.AmINewMaster(PhotonNetwork.player.ID))
			CallRPCAll("SwitchMaster", player.ID, PhotonNetwork.player.ID);
	}

	#region RPC RECEIVERS

	[PunRPC]
	void SwitchMaster(int oldMaster, int newMaster)
	{
		LevelManager.instance.master = newMaster;
		if (MasterClientSwitched != null)
			MasterClientSwitched(oldMaster, newMaster);
	}

	[PunRPC]
	void AddGameLog(string text)
	{
		GameLogManager.me.AddText(text);
	}

	[PunRPC]
	void StartGame()
	{
		LevelManager.instance.StartGame();
	}

	[PunRPC]
	void EndGame(byte winningTeamID, int winningPlayerID)
	{
		LevelManager.instance.EndGame(winningTeamID, winningPlayerID);
	}

	[PunRPC]
	void StartWave()
	{
		LevelManager.instance.StartNewWaveClients();
	}

	[PunRPC]
	void WaveBreak()
	{
		LevelManager.instance.BreakWaveClients();
	}

	[PunRPC]
	void SyncRoomProperty(int key, object value)
	{
		LevelManager.instance.SetRoomProperty((RoomParams)key, value);
	}

	[PunRPC]
	void SyncAllRoomProperties(Hashtable newData, float realtime)
	{
		LevelManager.instance.UpdateAllRoomProperties(newData, realtime);
	}

	[PunRPC]
	void SyncTime(int playerId)
	{
		LevelManager.instance.SyncTime(playerId);
	}

	[PunRPC]
	void ScoreUpdate(float scoreAdd, int killAdd)
	{
		LevelManager.instance.ScoreUpdate(scoreAdd, killAdd);
		// Online the zombie's owner sends the kill here; single player counts it in OnZombieDeath.
		if (killAdd > 0 && LevelManager.instance is SurvivalManager)
			SurvivalManager.me.IncrementKilledZombies();
	}

	[PunRPC]
	void IncreaseHealth()
	{
		// The same heal as a kit picked up in single player.
		LevelManager.instance.fpsPlayer.HealPlayer(20f, 40f);
	}

	[PunRPC]
	void SyncPlayerProperty(int playerId, int key, object value)
	{
		PlayerManager.me.SetPlayerProperty(playerId, (PlayerParams)key, value);
	}

	[PunRPC]
	void SyncPlayerProperties(Hashtable props)
	{
		// The sender keys its table by PlayerParams, RestorePlayerProperties reads int keys.
		Hashtable intKeys = new Hashtable();
		foreach (object key in props.Keys)
			intKeys[(int)key] = props[key];
		PlayerManager.me.RestorePlayerProperties(intKeys);
	}

	#endregion
}
