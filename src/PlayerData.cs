/*
 * Holds one player's networked state as a table keyed by PlayerParams, with typed properties over
 * it. Every setter writes locally and, outside single player, sends a "SyncPlayerProperty" RPC to
 * the other clients carrying the player's id, the key as an int, and the value. Getters fall back
 * to a per-property default when the key is missing. The transform and NetworkSWAT references are
 * kept only locally and are never sent.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class PlayerData
{
    private Transform trans;
    private NetworkSWAT netSwat;
    public Hashtable parameters = new Hashtable();

    //**************************************************

    public bool IsNull(object value, bool defValue) 
    {
        return value == null ? defValue : (bool)value;
    }

    public int IsNull(object value, int defValue) 
    {
        return value == null ? defValue : (int)value;
    }

    public string IsNull(object value, string defValue)
    {
        return value == null ? defValue : (string)value;
    }

    public float IsNull(object value, float defValue) 
    {
        return value == null ? defValue : (float)value;
    }

    //**************************************************

    private void SetPlayerProperty(PlayerParams key, object value)
    {
        parameters[key] = value;
    }

    /// <summary>
    /// Requires LevelManager.instance to exist. In single player only the local table changes.
    /// </summary>
    private void SyncPlayerProperty(int playerID, PlayerParams key, object value)
    {
        parameters[key] = value;

        if (!LevelManager.instance.isSinglePlayer)
            NetworkManager.CallRPCOthers("SyncPlayerProperty", new object[] {playerID, (int)key, value} );
    }

    //------------------------------

    private object GetPlayerProperty(PlayerParams key)
    {
        object value = null;
        if( parameters.ContainsKey(key) )
            value = parameters[key];
        return value;
    }

    //**************************************************

    public Transform transform
    {
        set { trans = value; }
        get { return trans; }
    }

    public NetworkSWAT networkSWAT
    {
        set { netSwat = value; }
        get { return netSwat; }
    }

    //**************************************************

    public int ID
    {
        // The id sent with the RPC is read from this table before the new value is stored.
        set { SyncPlayerProperty(ID, PlayerParams.ID, value); }
        get { return IsNull( GetPlayerProperty(PlayerParams.ID), 0 ); }
    }

    public string name
    {
        set { SyncPlayerProperty(ID, PlayerParams.name, value); }
        get { return IsNull( GetPlayerProperty(PlayerParams.name), string.Empty ); }
    }

    public Team team
    {
        // Stored as an int and converted back to Team when read, so the table and the RPC carry
        // plain integers.
        set { SyncPlayerProperty(ID, PlayerParams.team, (int)value); }
        get { return (Team)IsNull( GetPlayerProperty(PlayerParams.team), 0 ); }
    }

    public bool ready
    {
        set { SyncPlayerProperty(ID, PlayerParams.ready, value); }
        get { return IsNull( GetPlayerProperty(PlayerParams.ready), false ); }
    }

    public int outfit
    {
        set { SyncPlayerProperty(ID, PlayerParams.outfit, value); }
        get { return IsNull( GetPlayerProperty(PlayerParams.outfit), 0 ); }
    }
    public int flag
    {
        set { SyncPlayerProperty(ID, PlayerParams.flag, value); }
        get { return IsNull( GetPlayerProperty(PlayerParams.flag), 0 ); }
    }
    public int kills
    {
        set { SyncPlayerProperty(ID, PlayerParams.kills, value); }
        get { return IsNull( GetPlayerProperty(PlayerParams.kills), 0 ); }
    }

    public int deaths
    {
        set { SyncPlayerProperty(ID, PlayerParams.deaths, value); }
        get { return IsNull( GetPlayerProperty(PlayerParams.deaths), 0 ); }
    }

    public bool busy
    {
        set { SyncPlayerProperty(ID, PlayerParams.busy, value); }
        get { return IsNull( GetPlayerProperty(PlayerParams.busy), false ); }
    }

    public bool alive
    {
        set { SyncPlayerProperty(ID, PlayerParams.alive, value); }
        // Defaults to true, so a player with no alive entry counts as alive.
        get { return IsNull( GetPlayerProperty(PlayerParams.alive), true ); }
    }
    public bool isInvulnerable
    {
        set { SyncPlayerProperty(ID, PlayerParams.isInvulneranble, value); }
        get { return IsNull( GetPlayerProperty(PlayerParams.isInvulneranble), false ); }
    }

    public float ping
    {
        set { SyncPlayerProperty(ID, PlayerParams.ping, value); }
        // An unmeasured ping reads as float.MaxValue, which puts it above any real measurement.
        get { return IsNull( GetPlayerProperty(PlayerParams.ping), float.MaxValue ); }
    }
}
