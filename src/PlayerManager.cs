/*
 * Keeps the PlayerData of every known player, keyed by player id, behind a static instance set in
 * Awake. All static helpers go through that instance. The Get helpers return a fallback for
 * unknown ids, and the Set helpers ignore unknown ids. Setting a value through them goes through
 * the PlayerData setters, so it is also sent to other clients. In multiplayer, Update removes
 * entries each frame once both the avatar and the network player are gone. SyncPlayerProperties
 * sends whole property tables to others. RestorePlayerProperties rebuilds an entry from such a
 * table without sending it again.
 */
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PlayerManager : MonoBehaviour {

    public static PlayerManager me;
    public Dictionary<int, PlayerData> playerData = new Dictionary<int, PlayerData>();
    private List<int> myPings = new List<int>();

    [HideInInspector]
    public float averagePing;
    [HideInInspector]
    public float candidateAveragePing;
    int fpsCounter    = 60;
    float pingSendDelay = 20;
    float nextSample;
    float pingSendFrequency;

    List<int> removePlayerList = new List<int>();

	void Awake () 
    {
        // Static helpers dereference me, so none of them can run before this component's Awake.
        me = this;
        averagePing = PhotonNetwork.GetPing();
	}
	
    void Start()
    {
        if(LevelManager.instance.connectionManager != null)
            LevelManager.instance.connectionManager.SetStatus(averagePing);
    }
	

	void Update () 
    {
        if (!LevelManager.instance.isSinglePlayer && PhotonNetwork.inRoom == true)
        {
            fpsCounter++;
            RemoveInactivePlayers();
        }
	}

    void RemoveInactivePlayers()
    {
        //find inactive players
        foreach (KeyValuePair<int, PlayerData> player in playerData)
        {
            //the player has left and its avatar is gone
            if( player.Value.transform == null && PhotonPlayer.Find(player.Key) == null )
                removePlayerList.Add(player.Key);
        }

        //remove inactive players
        if( removePlayerList.Count > 0 )
        {
            foreach (int playerId in removePlayerList)
                RemovePlayer(playerId);

            removePlayerList.Clear();
        }
    }

    //-----------------------------------

    public static void AddPlayer(int playerID, Transform trnsfrm, NetworkSWAT networkSWAT, string nick)
    {
        if (!me.playerData.ContainsKey(playerID))
        {
            PlayerData newPlayerData = new PlayerData();
            // ID is set before the other fields, so the name sync that follows sends the new id
            // rather than 0.
            newPlayerData.ID = playerID;
            newPlayerData.transform = trnsfrm;
            newPlayerData.networkSWAT = networkSWAT;
            newPlayerData.name = nick;
            me.playerData.Add(playerID, newPlayerData);
        }
        else
        {
            //update info
            PlayerData player = me.playerData[playerID];
            player.ID = playerID;
            player.transform = trnsfrm;
            player.networkSWAT = networkSWAT;
            player.name = nick;
        }
    }
    public static void RemovePlayer(int playerID)
    {
        if (me.playerData.ContainsKey(playerID))
             me.playerData.Remove(playerID);
    }
	public static PlayerData GetPlayer(int playerID)
	{
        PlayerData data = null;
        if( me.playerData.ContainsKey(playerID) )
            data = me.playerData[playerID];
        return data;
	}
    bool HasPlayer(int playerId)
    {
        return playerData.ContainsKey(playerId);
    }
	public static int ActivePlayersNumber()
	{
		int count = 0;
		foreach(KeyValuePair<int,PlayerData> d in me.playerData)
		{
            // Players without an alive entry count, because the property defaults to true.
            if (d.Value.alive == true)
				count++;
		}
		
		return count;
	}


    public static bool AmINewMaster(int playerID)
    {
        return true;
    }

	//******************************************************

    public static PlayerData GetMySelf
    {
        get
        {
            if (me.playerData.ContainsKey(PhotonNetwork.player.ID))
                return me.playerData[PhotonNetwork.player.ID];

            return null;
        }
    }

	public static int GetKillCount(int playerID)
	{
		if (me.playerData.ContainsKey(playerID))
			return me.playerData[playerID].kills;
		
		return 0;
	}
	
	public static int GetDeathCount(int playerID)
	{
		if (me.playerData.ContainsKey(playerID))
			return me.playerData[playerID].deaths;
		
		return 0;
	}
	
	public static bool GetReady(int playerID)
	{
		if (me.playerData.ContainsKey(playerID))
			return me.playerData[playerID].ready;
		
		return false;
	}
	
	public static Team GetTeam(int playerID)
	{
		if (me.playerData.ContainsKey(playerID))
			return me.playerData[playerID].team;
		
		return Team.None;
	}
    public static int GetOutfit(int playerID)
    {
        if (me.playerData.ContainsKey(playerID))
            return me.playerData[playerID].outfit;

        return 0;
    }
    public static int GetFlag(int playerID)
    {
        if (me.playerData.ContainsKey(playerID))
            return me.playerData[playerID].flag;

        return 0;
    }

	public static void SetKillCount(int playerID, int kills)
	{
		if (me.playerData.ContainsKey(playerID))
			me.playerData[playerID].kills = kills;
	}
	
	public static void SetDeathCount(int playerID, int deaths)
	{
		if (me.playerData.ContainsKey(playerID))
			me.playerData[playerID].deaths = deaths;
	}
	
	public static void SetReady(int playerID)
	{
		if (me.playerData.ContainsKey(playerID))
			me.playerData[playerID].ready = true;
	}
	
	public static void SetTeam(int playerID, Team team)
	{
		if (me.playerData.ContainsKey(playerID))
			me.playerData[playerID].team = team;
	}

    public static void SetOutfit(int playerID, int outfit)
    {
        if (me.playerData.ContainsKey(playerID))
            me.playerData[playerID].outfit = outfit;
    }
    public static void SetFlag(int playerID, int flag)
    {
        if (me.playerData.ContainsKey(playerID))
            me.playerData[playerID].flag = flag;
    }
	//******************************************************
	
	public static bool HasAnyoneInTeam(Team team)
	{
		foreach(KeyValuePair<int,PlayerData> d in me.playerData)
		{
            // Unlike PlayerCountInTeam, only living members count here.
            if( d.Value.team == team && d.Value.alive )
				return true;
		}
		
		return false;
	}
	public static int PlayerCountInTeam(Team team)
	{
		int count = 0;
		foreach(KeyValuePair<int,PlayerData> d in me.playerData)
		{
			if( d.Value.team == team )
				count++;
		}
		
		return count;
	}

    
    public static void SetInvulnerabality(int playerID, bool inVulnerable)
    {
        if (me.playerData.ContainsKey(playerID))
            me.playerData[playerID].isInvulnerable = inVulnerable;
    }
    public static bool GetInvulnerabality(int playerID)
    {
        if (me.playerData.ContainsKey(playerID))
            return me.playerData[playerID].isInvulnerable;
        
        return false;
    }

    //**************************

    public void SetPlayerProperty(int playerID, PlayerParams key, object value)
    {
        // Writes straight into the table instead of calling the PlayerData setters, so nothing is
        // sent again. Unknown ids are ignored.
        if(playerData.ContainsKey(playerID))
        {
            playerData[playerID].parameters[key] = value;
 
            switch(key)
            {
                case PlayerParams.outfit:
                    // Outfit and flag are also pushed to the player's NetworkSWAT when one is
                    // attached. The value must box an int.
                    if (GetPlayer(playerID).networkSWAT != null)
                        GetPlayer(playerID).networkSWAT.SetOutfit((int)value);
                    break;
                case PlayerParams.flag:
                    if (GetPlayer(playerID).networkSWAT != null)
                        GetPlayer(playerID).networkSWAT.SetFlag((int)value);
                    break;
            }
        }
    }
    
    public void SyncPlayerProperties()
    {
        // Sends one RPC per known player, each carrying that player's whole property table.
        foreach(var player in playerData)
            NetworkManager.CallRPCOthers("SyncPlayerProperties", player.Value.parameters);
    }
    public void SyncPlayerProperties(PhotonPlayer player)
    {
        foreach (var data in playerData)
            NetworkManager.CallRPCPlayer("SyncPlayerProperties", player, data.Value.parameters);
    }

    public void RestorePlayerProperties(Hashtable props)
    {
        // The table must contain the ID under the integer key, or this cast throws. Unknown
        // players get a new entry with no transform or NetworkSWAT.
        int playerID = (int)props[(int)PlayerParams.ID];

        if (!playerData.ContainsKey(playerID))
            playerData.Add(playerID, new PlayerData());

        var enumerator = props.Keys.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // Each key is unboxed to int and converted to PlayerParams, so keys must box ints.
            SetPlayerProperty(playerID, (PlayerParams)(int)enumerator.Current, props[enumerator.Current]);
        }
    }
}
