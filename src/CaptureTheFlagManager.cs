/*
 * Runs the capture-the-flag mode on top of LevelManager. Start does the shared start-up, then
 * either disconnects or begins multiplayer setup. OnReceiveLevelSyncData starts the warm-up on the
 * master client and puts the local player on a team. The master's Update moves warm-up into play
 * and ends play when time runs out, while Score ends the match early when a team reaches the
 * limit; both paths send an RPC to the others and apply the change locally. OnDGUI, called through
 * IGUI, picks one screen to draw, and the scoreboard sorts each team by kills.
 */
using UnityEngine;
using System.Collections.Generic;

public class CaptureTheFlagManager : LevelManager, IGUI
{
    /// <summary>
    /// Hides LevelManager's static me with a typed reference. Awake runs the base Awake first, then
    /// assigns it.
    /// </summary>
    public static new CaptureTheFlagManager me;

    List<PlayerData> blueOrderedPlayerList = new List<PlayerData>();
    List<PlayerData> redOrderedPlayerList = new List<PlayerData>();

    private bool isWinnerOn = true;

    void Awake() {
	base.Awake();
	me = this;
   }

    void Start() 
    {
	DoStartActions();

	// No room or no connection leads straight to Disconnect; otherwise multiplayer setup starts.
	if ( PhotonNetwork.room == null || !PhotonNetwork.connected ) 
        {
	    Disconnect();
	} 
        else 
        {
	    DoMultiplayerActions();
	}
    }

    protected override void OnReceiveLevelSyncData() 
    {
        DoCaptureTheFlagActions();
    }

    private void DoCaptureTheFlagActions() 
    {
	// Only the master client starts the warm-up countdown. Every client marks its own player alive
	// and joins a random team.
	if ( IsMasterClient() ) 
        {
	    SetStateEnd(Constants.WarmUpTimeout);
	}

	PlayerManager.GetPlayer(PhotonNetwork.player.ID).alive = true;
	AssignToTeam(Team.Random, true);
    }

    void Update()
    {
	// Match-state transitions happen only on the master client, which applies each change locally
	// and sends the same RPC to the other clients.
	if ( levelState != LevelState.Wait && IsMasterClient() && IsStateTimeOver()  ) 
        {
	    if ( levelState == LevelState.PlayingWave ) 
            {
		// When time runs out, the side with more captures wins. Equal counts end as a draw with
		// Team.None, e.g. 2–2 shows IT'S A DRAW.
		int wRed = winsRed;
		int wBlue = winsBlue;
		Team winner = Team.None;
		if(wRed > wBlue) {
			winner = Team.Red;
		} else if(wBlue > wRed) {
			winner = Team.Blue;
		} else {
			winner = Team.None;
		}

		NetworkManager.CallRPCOthers("EndGame",(byte)winner,-1);
	        LevelManager.instance.EndGame((byte)winner,-1);
	    } 

	    if ( levelState == LevelState.WarmUp ) 
            {
		SetStateEnd(Constants.CaptureTheFlagTimeout);
		NetworkManager.CallRPCOthers("StartGame");
		LevelManager.instance.StartGame();
	    }
	}

	// Per-player timers run on every client. A dead player is revived, and an invulnerable one
	// becomes vulnerable again with its buttons refreshed.
	if ( IsPlayerStateTimeOver() ) 
        {
	    switch ( playerState ) 
            {
                case PlayerState.Dead:
                    RevivePlayer(false);
                    break;

                case PlayerState.Invulnerable:
	            playerState = PlayerState.Alive;
	            PlayerManager.SetInvulnerabality(PhotonNetwork.player.ID, false);
	            UpdateButtons();
                    break;
	    }
	} // end if player state time over

	// Escape toggles the pause menu except once the match has ended or the player is disconnected.
	if ( levelState != LevelState.End && playerState != PlayerState.Disconnect && Input.GetKeyDown(KeyCode.Escape) ) 
        {
	    ToggleGame();
	}

        UpdateScoreboardScroll();
    }

    // *** Capture the flag specific functions *** /
    public void Score(Team team)
    {
        // wins stays 0 for any team other than Red or Blue, so such calls never end the game.
        // Otherwise the capture that brings a team to CaptureTheFlagScoreLimit ends it at once for
        // everyone.
        int wins = 0;

        switch(team)
        {
            case Team.Red:
                wins = ++winsRed;
                break;
            case Team.Blue:
                wins = ++winsBlue;
                break;
        }

        if( wins >= Constants.CaptureTheFlagScoreLimit ) 
        {
            NetworkManager.CallRPCOthers("EndGame", (byte)team, -1);
            LevelManager.instance.EndGame((byte)team, -1);
        }
    }
    // *** end of CTF functions *** //

    public override void OnDGUI()
    {
	// Screens are chosen by priority: waiting for level data first, then disconnect, then pause.
	// Only when guiOn is set does the screen for the current player state draw.
	UnityEngine.GUI.skin = skin;

	if ( levelState == LevelState.Wait ) {
	    OnGUIGettingInfo();
	    return;
	}
	if ( playerState == PlayerState.Disconnect ) {
	    OnGUIDisconnect();
	    return;
	}
	if ( isPaused ) {
	    OnGUIPause();
	    return;
	}
	if ( guiOn ) {
	    switch(playerState) {
	    case PlayerState.Alive:
	    case PlayerState.Invulnerable:
		OnGUIPlaying();
		break;
	    case PlayerState.Spectating:
		OnGUISpectating();
		break;
	    case PlayerState.Dead:
		OnGUIMultiplayerDeath();
		break;
	    case PlayerState.End:
		OnGUIEnd();
		break;
	    }
	}

    }

    private void OnGUIPlaying() 
    {
        // The HUD with the remaining state time is drawn only during warm-up and play.
        switch(levelState) {
            case LevelState.WarmUp:
            case LevelState.PlayingWave:
                OnGUIPlayingWithoutShop(stateRemainingTime);
                break;
        }
    }

    private void OnGUIPause() 
    {
        // Pause shows the full scoreboard, with resume and leave buttons along the bottom.
        OnGUIScoreBoard();

        UnityEngine.GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
        if(DGUI.Button(10,15,9,2,"RESUME",DGUI.HAlign.LEFT)) 
        {
            //Resume
            ToggleGame();
        }
        if(DGUI.Button(21,15,9,2,"LEAVE GAME",DGUI.HAlign.LEFT)) 
        {
            GoBackToMenu();
        } 
    }

    private void OnGUISpectating() 
    {
    }

    private void OnGUIEnd() 
    {
        OnGUIScoreBoard();

        UnityEngine.GUI.skin.button.fontSize = DGUI.FontSize3XLarge;

        // The winner box shows until OK is pressed. isWinnerOn is never set back to true here, so
        // the box stays hidden afterwards.
        if(isWinnerOn) {
            DGUI.Box(8,7,24,6,string.Empty);

            UnityEngine.GUI.skin.label.alignment = TextAnchor.UpperCenter;
            switch(winningTeam) {
            case Team.None:
                DGUI.Label(8,8.5f,24,6,"IT'S A DRAW", DGUI.HAlign.LEFT);
                break;
            case Team.Red:
                DGUI.Label(8,8.5f,24,6,"<color=" + redColorString + ">RED</color> TEAM WINS",DGUI.HAlign.LEFT);
                break;
            case Team.Blue:
                DGUI.Label(8,8.5f,24,6,"<color=" + blueColorString + ">BLUE</color> TEAM WINS",DGUI.HAlign.LEFT);
                break;
            }

            if(DGUI.Button(18,10.5f,4,2,"OK")) {
                isWinnerOn = false;
            }
        }

        if(DGUI.Button(16,15,8,2,"MAIN MENU")) 
        {
            GoBackToMenu();
        }
    }

    private void OnGUIScoreBoard() 
    {
	int redKills = 0;
	int blueKills = 0;

	DGUI.Box(1,1,38,17,string.Empty);

	UnityEngine.GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
	UnityEngine.GUI.skin.label.alignment = TextAnchor.MiddleLeft;

        // Each team list is rebuilt whenever the scoreboard is drawn, as a kills-descending
        // insertion sort. Each player goes before the first entry with equal or fewer kills, so
        // [5,3] plus a new 3 becomes [5,3(new),3].
        blueOrderedPlayerList.Clear();
        foreach ( KeyValuePair<int, PlayerData> p in PlayerManager.me.playerData ) 
        {
            if ( p.Value.team == Team.Blue ) 
            {
                int ind = -1;
                for ( int i = 0; i < blueOrderedPlayerList.Count; i++ ) 
                {
                    if ( p.Value.kills >= blueOrderedPlayerList[i].kills ) 
                    {
                        ind = i;
                        break;
                    }
                }
                blueKills += p.Value.kills;
                if ( ind >= 0 )
                    blueOrderedPlayerList.Insert(ind, p.Value);
                else
                    blueOrderedPlayerList.Add(p.Value);
            }
        } 

        redOrderedPlayerList.Clear();
        foreach ( KeyValuePair<int, PlayerData> p in PlayerManager.me.playerData ) 
        {
            if ( p.Value.team == Team.Red ) 
            {
                int ind = -1;
                for ( int i = 0; i < redOrderedPlayerList.Count; i++ ) 
                {
                    if ( p.Value.kills >= redOrderedPlayerList[i].kills ) 
                    {
                        ind = i;
                        break;
                    }
                }
                redKills += p.Value.kills;
                if ( ind >= 0 )
                    redOrderedPlayerList.Insert(ind, p.Value);
                else
                    redOrderedPlayerList.Add(p.Value);
            }
        }

        UnityEngine.GUI.color = blueColor;
        DGUI.Label(3,2,12,2,"BLUE",DGUI.HAlign.LEFT);
        DGUI.Label(19,2,2,2,blueKills.ToString(),DGUI.HAlign.CENTER);
        UnityEngine.GUI.color = Color.white;

        DGUI.Label(3,3.5f,12,2,"PLAYER NAME",DGUI.HAlign.LEFT);
        DGUI.Label(17,3.5f,2,2,"K",DGUI.HAlign.CENTER);
        DGUI.Label(19,3.5f,2,2,"D",DGUI.HAlign.CENTER);


        UnityEngine.GUI.color = redColor;
        DGUI.Label(21,2,12,2,"RED",DGUI.HAlign.LEFT);
        DGUI.Label(37,2,2,2,redKills.ToString(),DGUI.HAlign.CENTER);
        UnityEngine.GUI.color = Color.white;

        DGUI.Label(21,3.5f,12,2,"PLAYER NAME",DGUI.HAlign.LEFT);
        DGUI.Label(35,3.5f,2,2,"K",DGUI.HAlign.CENTER);
        DGUI.Label(37,3.5f,2,2,"D",DGUI.HAlign.CENTER);

        // Content height is 1.5 grid rows per player of the larger team, shown in a 10-row
        // viewport starting at row 5. For example, 8 players need 12 rows, so the list scrolls by
        // 2.
        scoreboardScrollHeight = Mathf.Max(blueOrderedPlayerList.Count, redOrderedPlayerList.Count) * 1.5f * DGUI.GridHeight;
        scoreboardScroll = UnityEngine.GUI.BeginScrollView(new Rect(0, 5 * DGUI.GridHeight, DGUI.GridWidth*40, DGUI.GridHeight*10), scoreboardScroll, new Rect(0, 5 * DGUI.GridHeight, DGUI.GridWidth * 39, scoreboardScrollHeight), GUIStyle.none, GUIStyle.none);
        // Row i sits at 3.5 + (i+1)·1.5, so the first row starts at 5, the top of the viewport.
        // The local player's row gets an orange highlight box.
        for ( int i = 0; i < blueOrderedPlayerList.Count; i++ ) 
        {
            if ( blueOrderedPlayerList[i].ID == PhotonNetwork.player.ID ) 
            {
                UnityEngine.GUI.color = orangeColor;
                DGUI.Box(3,3.5f + (i+1)*1.5f, 17,2,string.Empty, skin.customStyles[1],DGUI.HAlign.LEFT);
            }
            
            DGUI.Label(3,3.5f + (i+1)*1.5f,16,2,blueOrderedPlayerList[i].name,DGUI.HAlign.LEFT);
            DGUI.Label(17,3.5f + (i+1)*1.5f,2,2,blueOrderedPlayerList[i].kills.ToString(),DGUI.HAlign.CENTER);
            DGUI.Label(19,3.5f + (i+1)*1.5f,2,2,blueOrderedPlayerList[i].deaths.ToString(),DGUI.HAlign.CENTER);
            
            // The colour is reset after every row so the highlight tint does not carry into the
            // next one.
            UnityEngine.GUI.color = Color.white;
        }
        for ( int i = 0; i < redOrderedPlayerList.Count; i++ ) 
        {
            if ( redOrderedPlayerList[i].ID == PhotonNetwork.player.ID ) 
            {
                UnityEngine.GUI.color = orangeColor;
                DGUI.Box(21,3.5f + (i+1)*1.5f, 17,2,string.Empty, skin.customStyles[1],DGUI.HAlign.LEFT);
            }
            
            DGUI.Label(21,3.5f + (i+1)*1.5f,16,2,redOrderedPlayerList[i].name,DGUI.HAlign.LEFT);
            DGUI.Label(35,3.5f + (i+1)*1.5f,2,2,redOrderedPlayerList[i].kills.ToString(),DGUI.HAlign.CENTER);
            DGUI.Label(37,3.5f + (i+1)*1.5f,2,2,redOrderedPlayerList[i].deaths.ToString(),DGUI.HAlign.CENTER);
            
            UnityEngine.GUI.color = Color.white;
        }
        UnityEngine.GUI.EndScrollView();
    }

}
