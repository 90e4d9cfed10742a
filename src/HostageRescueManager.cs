/*
 * Runs a team hostage-rescue match on top of LevelManager. When level sync data arrives, each
 * client turns on the rescue zone, gathers the hostage spawn points and joins a random team. The
 * master client also starts the warm-up timer and spawns one networked hostage at a random point.
 * Each frame the master client starts play when warm-up ends; if the play timer runs out, it ends
 * the game with Red, shown as KIDNAPPERS, as winner. Score counts points for a team and ends the
 * game once a team reaches the limit, and drawing shows a two-column scoreboard with Blue left and
 * Red right.
 */
using UnityEngine;

public class HostageRescueManager : LevelManager, IGUI {
    /// <summary>
    /// Set in Awake to the instance that last woke, so this manager can be reached without a
    /// reference.
    /// </summary>
    public static HostageRescueManager me;

    /// <summary>
    /// Container found by name during setup; its children are the possible hostage spawn points.
    /// </summary>
    private Transform spawnPointsContainer;
    /// <summary>
    /// Holds the child being read in the spawn-point loop.
    /// </summary>
    private Transform spawnPoint;
    private GameObject hostage;

    /// <summary>
    /// Per-team scratch lists, cleared and refilled in descending kill order on every scoreboard
    /// draw.
    /// </summary>
    private System.Collections.Generic.List<PlayerData> blueOrderedPlayerList = 
        new System.Collections.Generic.List<PlayerData>();

    private System.Collections.Generic.List<PlayerData> redOrderedPlayerList = 
        new System.Collections.Generic.List<PlayerData>();

    /// <summary>
    /// Filled in child order during setup; the master client picks one entry at random for the
    /// hostage.
    /// </summary>
    private System.Collections.Generic.List<Transform> spawnPoints = new System.Collections.Generic.List<Transform>();
    

    /// <summary>
    /// Keeps the result popup on the end screen until OK is pressed; nothing here sets it back to
    /// true.
    /// </summary>
    private bool isWinnerOn = true;

    void Awake () {
        base.Awake();
        me = this;
    }
    
    // Use this for initialization
    void Start () {
        // Base start-up runs first; without a room or an active connection the player goes
        // straight to the disconnected state.
        DoStartActions();
        
        // Multiplayer Sequence -------------------------------------------
        if( PhotonNetwork.room == null || ! PhotonNetwork.connected ) { Disconnect(); }
        else                                                          { DoMultiplayerActions(); }

    }
    
    /// <summary>
    /// Overrides the LevelManager hook so the hostage setup runs once level sync data has been
    /// received.
    /// </summary>
    override protected void OnReceiveLevelSyncData() {
        DoHostageRescueActions();
    }

    private void DoHostageRescueActions() {
        

        // Each client activates the rescue zone and builds the spawn-point list, though only the
        // master client uses the list to place the hostage.
        rescueZone.SetActive(true);
        spawnPointsContainer = GameObject.Find("Hostage Spawn Points").transform;

        for (int i = 0; i < spawnPointsContainer.childCount; i++) {
            spawnPoint = spawnPointsContainer.GetChild(i);
            spawnPoints.Add(spawnPoint.transform);
        }

        if (IsMasterClient()) {

            // Only the master client starts the warm-up timer and creates the hostage;
            // PhotonNetwork.Instantiate makes the object appear for the other clients in the room.
            SetStateEnd(Constants.WarmUpTimeout);
            // Instatiate a hostage at a random spawn point.
            int randomNumber = Random.Range(0, spawnPoints.Count);
            // The int overload of Random.Range excludes its upper bound, so with 4 spawn points
            // the index is 0 to 3.
            hostage = PhotonNetwork.Instantiate("Hostage", spawnPoints[randomNumber].position, spawnPoints[randomNumber].rotation, 0 );
        }

        // MapManager receives the same rescue zone reference; the local player is then marked
        // alive and put on a random team.
        MapManager.instance.rescueZone = rescueZone;
        PlayerManager.GetPlayer(PhotonNetwork.player.ID).alive = true;
        AssignToTeam( Team.Random, true );
    }

    void Update () {

        // Master Client processes the rounds of the game
        if ( levelState != LevelState.None && IsMasterClient() && IsStateTimeOver()) {
            
            // Running out of play time is a Red win, sent with -1 as player ID to the others by
            // RPC and run locally with the same arguments.
            if ( levelState == LevelState.PlayingWave ) {
                // This game is over
                NetworkManager.CallRPCOthers("EndGame", new object[]{(byte)Team.Red, -1});
                LevelManager.instance.EndGame((byte)Team.Red, -1);
            }

            // Warm-up over: the play timer is set before StartGame is broadcast and run locally,
            // and the earlier PlayingWave test leaves the new state for a later frame.
            if ( levelState == LevelState.WarmUp ) {
                // BEGINNING the game
                SetStateEnd(Constants.HostageRescueTimeout);

                NetworkManager.CallRPCOthers("StartGame", new object[] {});
                LevelManager.instance.StartGame();
            }
            
            
        }

        // These timers run on every client: a dead player is revived when the death time ends, and
        // invulnerability is cleared and the buttons refreshed when its time ends.
        if (IsPlayerStateTimeOver()) {  // Update at the end only
            switch (playerState) {
                case PlayerState.Dead:
                    RevivePlayer( false );
                    break;
                
                case PlayerState.Invulnerable:
                    playerState = PlayerState.Alive;
                    PlayerManager.SetInvulnerabality(PhotonNetwork.player.ID, false);
                    UpdateButtons();
                    break;
                
                    
            }
        }

        // If players is not dead, allow game pause, resume and abandon
        if (levelState != LevelState.End && playerState != PlayerState.Disconnect && Input.GetKeyDown(KeyCode.Escape)) {
            // Escape toggles pause except after the level has ended or while disconnected.
            ToggleGame();
        }

        UpdateScoreboardScroll();

    }

    /// <summary>
    /// Adds one point to Red or Blue and reads that team's new total; any other team changes
    /// neither count and leaves teamPoints at 0. If the limit were 3, the third point would end the
    /// game for all clients with that team as winner.
    /// </summary>
    public void Score( Team team ) {
        switch( team ) {
            case Team.Red   : winsRed++; break;
            case Team.Blue  : winsBlue++; break;
        }

        int teamPoints = 0;
        switch( team ) {
            case Team.Red   : teamPoints = winsRed; break;
            case Team.Blue  : teamPoints = winsBlue; break;
        }

        if( teamPoints >= Constants.HostageRescueScoreLimit ) {
            // This game is over
            NetworkManager.CallRPCOthers("EndGame", new object[]{(byte)team, -1});
            LevelManager.instance.EndGame( (byte) team, -1);
        }
    }

    /// <summary>
    /// One screen is drawn per call, by priority: waiting for info, disconnected, paused, then the
    /// player-state screens only while guiOn is set.
    /// </summary>
    public override void OnDGUI () {
        GUI.skin = skin;

        // Waiting for game info
        if ( levelState == LevelState.None ) {
            OnGUIGettingInfo();
        }
        
        // Train case: you are disconnected, player dead
        else if ( playerState == PlayerState.Disconnect ) {
            OnGUIDisconnect();
        }

        // Pause case
        else if ( isPaused ) {

            OnGUIPause();
        } 
        
        // If game on current player is not dead
        else if ( guiOn ) {
            switch (playerState) {
                    
                case PlayerState.Alive:
                case PlayerState.Invulnerable:
                    OnGUIPlaying();
                    break;
                    
                case PlayerState.Spectating:
                    OnGUISpectating();
                    break;

                    // If you are dead right now
                case PlayerState.Dead:

                    OnGUIMultiplayerDeath();

                    break;

                    // IF WAVE ENDED, SHOW SUCCESS MESSAGE TO ALL PLAYERS
                case PlayerState.End:
                    OnGUIEnd();

                    break;
            }
        }
    }

    private void OnGUIPlaying() {
        // Only warm-up and play draw the HUD with the remaining state time; other level states
        // draw nothing here.
        switch (levelState) {
            case LevelState.WarmUp:
            case LevelState.PlayingWave:

                OnGUIPlayingWithoutShop( stateRemainingTime );
                
                break;
                      
                }

    }

    /// <summary>
    /// The scoreboard is drawn first so the Resume and Leave buttons sit on top of it.
    /// </summary>
    private void OnGUIPause() {

        OnGUIScoreBoard();

        // Resume and Main menu buttons
        GUI.skin.button.fontSize = DGUI.FontSize3XLarge;

        if( DGUI.Button( left: 10f, top: 15f, width: 9f, height: 2f, content: "RESUME") ) {
            ToggleGame();
        }

        if( DGUI.Button( left: 21f, top: 15f, width: 9f, height: 2f, content: "LEAVE GAME" ) ) {
            GoBackToMenu();
        }
    }

    /// <summary>
    /// Spectating draws nothing.
    /// </summary>
    private void OnGUISpectating() {
        
    }

    

    private void OnGUIEnd() {

        OnGUIScoreBoard();

        // Back to main menu button
        GUI.skin.button.fontSize = DGUI.FontSize3XLarge;

        if (isWinnerOn) {

            DGUI.Box(8, 7, 24, 6, string.Empty);
            GUI.skin.label.alignment = TextAnchor.UpperCenter;

            // No winning team shows a draw; Red and Blue names are tinted with rich-text color
            // tags built from the team color strings.
            switch( winningTeam ) {

                case Team.None: DGUI.Label( 8, 8.5f, 24, 6, "IT'S A DRAW" ); break;
                case Team.Red:  DGUI.Label( 8, 8.5f, 24, 6, "<color=" + redColorString + ">KIDNAPPERS</color> WIN" ); break;
                case Team.Blue: DGUI.Label( 8, 8.5f, 24, 6, "<color=" + blueColorString + ">RESCUE TEAM</color> WINS" ); break;
            }

            if( DGUI.Button( 18, 10.5f, 4, 2, "OK" ) ) { isWinnerOn = false; }
        }

        if( DGUI.Button( 16f, 15f, 8f, 2f, "MAIN MENU" ) ) {
            GoBackToMenu();
        }
    }

    private void OnGUIScoreBoard() {
        // Background for Scoreboard
        DGUI.Box( 1f, 1f, 38f, 17f, string.Empty );

        GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
        GUI.skin.label.alignment = TextAnchor.MiddleLeft;

        // ------ ORDERIND PLAYERS -------

        blueOrderedPlayerList.Clear();
        // Insertion sort into descending kills, Blue players only: each goes before the first
        // entry with equal or fewer kills, else to the end. Players on neither team appear in
        // neither column.
        foreach (System.Collections.Generic.KeyValuePair<int, PlayerData> pair in PlayerManager.me.playerData) {
            if (pair.Value.team == Team.Blue) {
                int newIndex = -1;

                for (int i = 0; i < blueOrderedPlayerList.Count; i++) {
                    if (pair.Value.kills >= blueOrderedPlayerList[i].kills) {
                        newIndex = i;
                        break;
                    }
                }

                // if this new players kills is highers than any existing player, insert in orderedPlayerList's correct position, else, add to end of list
                if (newIndex >= 0) {
                    blueOrderedPlayerList.Insert(newIndex, pair.Value);
                }
                else {
                    blueOrderedPlayerList.Add(pair.Value);
                }

            }
        }


        // Same ordering for Red: with 4,2 a new 2 gives 4,2(new),2, and a new 0 is appended.
        redOrderedPlayerList.Clear();
        foreach (System.Collections.Generic.KeyValuePair<int, PlayerData> pair in PlayerManager.me.playerData) {
            if (pair.Value.team == Team.Red) {
                int newIndex = -1;

                for (int i = 0; i < redOrderedPlayerList.Count; i++) {
                    if (pair.Value.kills >= redOrderedPlayerList[i].kills) {
                        newIndex = i;
                        break;
                    }
                }

                // if this new players kills is highers than any existing player, insert in orderedPlayerList's correct position, else, add to end of list
                if (newIndex >= 0) {
                    redOrderedPlayerList.Insert(newIndex, pair.Value);
                }
                else {
                    redOrderedPlayerList.Add(pair.Value);
                }

            }
        }
        
        // Players information

        GUI.color = blueColor;
        // Header columns: Blue name, kills and deaths at 3, 17 and 19 with its score at 19; Red
        // mirrors at 21, 35 and 37 with its score at 37.
        DGUI.Label( 3f, 2, 12f, 2, "RESCUE TEAM" );
        DGUI.Label( 19, 2, 2, 2, winsBlue.ToString(), DGUI.HAlign.CENTER );

        GUI.color = Color.white;
        DGUI.Label( 3f, 3.5f, 12f, 2, "PLAYER NAME" );
        DGUI.Label( 17, 3.5f, 2, 2, "K", DGUI.HAlign.CENTER );
        DGUI.Label( 19, 3.5f, 2, 2, "D", DGUI.HAlign.CENTER );

        GUI.color = redColor;
        DGUI.Label( 21, 2, 12f, 2, "KIDNAPPERS" );
        DGUI.Label( 37, 2, 2, 2, winsRed.ToString(), DGUI.HAlign.CENTER );

        GUI.color = Color.white;
        DGUI.Label( 21, 3.5f, 12f, 2, "PLAYER NAME" );
        DGUI.Label( 35, 3.5f, 2, 2, "K", DGUI.HAlign.CENTER );
        DGUI.Label( 37, 3.5f, 2, 2, "D", DGUI.HAlign.CENTER );

        
        // Content height follows the longer team, 1.5 grid rows per player, so 3 Blue and 7 Red
        // give 10.5 rows in a 10-row viewport and the list scrolls.
        scoreboardScrollHeight = Mathf.Max( blueOrderedPlayerList.Count, redOrderedPlayerList.Count ) * 1.5f * DGUI.GridHeight;
        scoreboardScroll = GUI.BeginScrollView(new Rect(0, 5 * DGUI.GridHeight, DGUI.GridWidth * 40, DGUI.GridHeight * 10 ), scoreboardScroll, new Rect(0, 5 * DGUI.GridHeight, DGUI.GridWidth * 39, scoreboardScrollHeight), GUIStyle.none, GUIStyle.none);




        for( int i = 0; i < blueOrderedPlayerList.Count; i++ ) {

            // The local player's row gets an orange box; GUI.color returns to white after each row
            // so the tint does not carry over.
            if (blueOrderedPlayerList[i].ID == PhotonNetwork.player.ID) {
                GUI.color = orangeColor;
                DGUI.Box( 3f, 3.5f + (i + 1) * 1.5f, 17f, 2f, string.Empty, skin.customStyles[1] );
            }

            // Row i sits at 3.5 + (i + 1) * 1.5, so the first row is at 5, the top of the scroll
            // view.
            DGUI.Label(3f, 3.5f + (i + 1) * 1.5f, 16f, 2f, blueOrderedPlayerList[i].name );
            DGUI.Label( 17f, 3.5f + (i + 1) * 1.5f, 2f, 2f, blueOrderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER );
            DGUI.Label( 19f, 3.5f + (i + 1) * 1.5f, 2f, 2f, blueOrderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER );
            GUI.color = Color.white;

        }
        // Red rows use the same vertical steps as Blue, so rows of equal rank line up across the
        // two columns.
        for( int i = 0; i < redOrderedPlayerList.Count; i++ ) {

            if (redOrderedPlayerList[i].ID == PhotonNetwork.player.ID) {
                GUI.color = orangeColor;
                DGUI.Box( 21f, 3.5f + (i + 1) * 1.5f, 17f, 2f, string.Empty, skin.customStyles[1] );
            }

            DGUI.Label( 21f, 3.5f + (i + 1) * 1.5f, 16f, 2f, redOrderedPlayerList[i].name );
            DGUI.Label( 35f, 3.5f + (i + 1) * 1.5f, 2f, 2f, redOrderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER );
            DGUI.Label( 37f, 3.5f + (i + 1) * 1.5f, 2f, 2f, redOrderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER );
            GUI.color = Color.white;
        }
        
        GUI.EndScrollView();
    }

    
}
