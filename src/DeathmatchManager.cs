/*
 * Runs a free-for-all match on top of LevelManager. Once level sync data arrives, it sets up the
 * local player. Each frame the master client moves the match from warm-up to play when the warm-up
 * timer ends. When the play timer ends, the master client picks the player with the most kills,
 * awards the win score and ends the game on every client through an RPC plus a local call. Each
 * client also handles its own death and invulnerability timers, Escape pausing and the scoreboard
 * scroll, while OnDGUI picks one screen from level state, player state and pause.
 */
using UnityEngine;

public class DeathmatchManager : LevelManager, IGUI {
    /// <summary>
    /// Top killer chosen by the master client when the play timer runs out; it starts null, so the
    /// first player scanned becomes the first candidate.
    /// </summary>
    private PlayerData  winner = null;
    /// <summary>
    /// Scratch list that is cleared and refilled in kill order on every scoreboard draw.
    /// </summary>
    System.Collections.Generic.List<PlayerData> orderedPlayerList = 
        new System.Collections.Generic.List<PlayerData>();

    /// <summary>
    /// Keeps the winner popup on the end screen until OK is pressed; nothing here sets it back to
    /// true.
    /// </summary>
    private bool isWinnerOn = true;
    
    void Awake () {
        base.Awake();
    }

    // Use this for initialization
    void Start () {
        // Base start-up runs first; without a room or an active connection the player goes
        // straight to the disconnected state instead of the multiplayer sequence.
        DoStartActions();
        
        // Multiplayer Sequence -------------------------------------------
        if( PhotonNetwork.room == null || ! PhotonNetwork.connected ) { Disconnect(); }
        else                                                          { DoMultiplayerActions(); }
    }
    
    /// <summary>
    /// Overrides the LevelManager hook so the deathmatch setup runs once level sync data has been
    /// received.
    /// </summary>
    override protected void OnReceiveLevelSyncData() {
        DoDeathmatchActions();
    }

    private void DoDeathmatchActions() {

        // Only the master client starts the warm-up timer, since it alone drives the round changes
        // in Update.
        if (IsMasterClient()) { SetStateEnd(Constants.WarmUpTimeout); }

        // The local player is marked alive before its outfit and flag are set; no team is assigned
        // in this mode.
        PlayerManager.GetPlayer( PhotonNetwork.player.ID ).alive = true;

        SetOutfitAndFlag( PhotonNetwork.player.ID );
        
    }

    void Update () {

        // Master Client processes the rounds of the game
        if ( levelState != LevelState.None && IsMasterClient() && IsStateTimeOver()) {
            
            // The PlayingWave test comes before the WarmUp branch, so whatever state StartGame
            // leaves is not examined until a later frame.
            if ( levelState == LevelState.PlayingWave ) {
                // Determine weather the game is being won (carried out by master cliend only)
                foreach (System.Collections.Generic.KeyValuePair<int, PlayerData> pair in PlayerManager.me.playerData) {
                    // Only strictly more kills replace the candidate, so on a tie the player met
                    // first in the dictionary keeps the win; kills 4, 6, 6 pick the first 6.
                    if (winner == null || pair.Value.kills > winner.kills) {
                        winner = pair.Value;
                    }
                }

                // The winner's score is raised before EndGame goes out; the RPC reaches the other
                // clients and the direct call ends it here, both with team byte 0 and the winner's
                // ID.
                LevelManager.instance.AddScore(winner.ID,Constants.DeathmatchWinScore,false);
                // This game is over
                NetworkManager.CallRPCOthers("EndGame", new object[]{(byte)0, winner.ID});
                LevelManager.instance.EndGame(0, winner.ID);
            }

            // Warm-up over: the play timer is set before StartGame is broadcast and run locally.
            if ( levelState == LevelState.WarmUp ) {
                // BEGINNING the game
                SetStateEnd(Constants.DeathmatchTimeout);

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

        // The winner popup shows until OK hides it; the Main Menu button stays available either
        // way.
        if (isWinnerOn) {

            DGUI.Box(8, 7, 24, 6, string.Empty);
            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            DGUI.Label( 8, 8.5f, 24, 6, winningPlayer.name + " WINS"  );

            if( DGUI.Button( 18, 10.5f, 4, 2, "OK" ) ) { isWinnerOn = false; }
        }


        if( DGUI.Button( 16f, 15f, 8f, 2f, "MAIN MENU" ) ) {
            GoBackToMenu();
        }
    }

    private void OnGUIScoreBoard() {
        // Background for Scoreboard
        DGUI.Box( 6f, 1f, 28f, 17f, string.Empty );

        GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
        GUI.skin.label.alignment = TextAnchor.MiddleLeft;

        // Insertion sort into descending kills: each player goes before the first entry with equal
        // or fewer kills, else to the end. With 5,3 a new 3 gives 5,3(new),3, and a new 1 is
        // appended.
        orderedPlayerList.Clear();
        foreach (System.Collections.Generic.KeyValuePair<int, PlayerData> pair in PlayerManager.me.playerData) {
            int newIndex = -1;

            for (int i = 0; i < orderedPlayerList.Count; i++) {
                if (pair.Value.kills >= orderedPlayerList[i].kills) {
                    newIndex = i;
                    break;
                }
            }

            // if this new players kills is highers than any existing player, insert in orderedPlayerList's correct position, else, add to end of list
            if (newIndex >= 0) {
                orderedPlayerList.Insert(newIndex, pair.Value);
            }
            else {
                orderedPlayerList.Add(pair.Value);
            }
        }

        // Players information
        DGUI.Label( 8f, 2f, 16f, 2f, "PLAYER NAME" );
        DGUI.Label( 28, 2, 2, 2, "K", DGUI.HAlign.CENTER );
        DGUI.Label( 31, 2, 2, 2, "D", DGUI.HAlign.CENTER );
        
        // Content is 1.5 grid rows per player inside a 10-row viewport starting at row 3.5; 8
        // players give 12 rows, so the list scrolls.
        scoreboardScrollHeight = orderedPlayerList.Count * 1.5f * DGUI.GridHeight;
        scoreboardScroll = GUI.BeginScrollView(new Rect(0, 3.5f * DGUI.GridHeight, DGUI.GridWidth * 40, DGUI.GridHeight * 10 ), scoreboardScroll, new Rect(0, 3.5f * DGUI.GridHeight, DGUI.GridWidth * 39, scoreboardScrollHeight), GUIStyle.none, GUIStyle.none);




        for( int i = 0; i < orderedPlayerList.Count; i++ ) {

            // The local player's row gets an orange box; GUI.color goes back to white after each
            // row so the tint does not carry over.
            if (orderedPlayerList[i].ID == PhotonNetwork.player.ID) {
                GUI.color = orangeColor;
                DGUI.Box( 8f, 2f + (i + 1) * 1.5f, 24f, 2f, string.Empty, skin.customStyles[1] );
            }

            // Row i sits at 2 + (i + 1) * 1.5, so the first row is at 3.5, the top of the scroll
            // view, and the second at 5.
            DGUI.Label( 8f, 2f + (i + 1) * 1.5f, 16f, 2f, orderedPlayerList[i].name );
            DGUI.Label( 28f, 2f + (i + 1) * 1.5f, 2f, 2f, orderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER );
            DGUI.Label( 31f, 2f + (i + 1) * 1.5f, 2f, 2f, orderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER );

            GUI.color = Color.white;
        }

        GUI.EndScrollView();
    }

    
}
