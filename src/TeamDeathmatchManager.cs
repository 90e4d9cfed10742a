/*
 * Runs a team deathmatch round on top of LevelManager. Start does the base setup, then disconnects
 * if there is no room or connection, and otherwise begins multiplayer setup. Once level sync data
 * arrives, the master client starts the warm-up timer and the local player is marked alive and
 * given a team. In Update the master alone moves the round from warm-up to playing to end, and
 * each client handles its own death and invulnerability timers and the pause key. OnDGUI picks one
 * screen by level and player state, and the scoreboard is rebuilt from the player data on every
 * draw.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeamDeathmatchManager : LevelManager, IGUI
{
	/// <summary>
	/// Per-team rows, cleared and refilled in kill order on each scoreboard draw.
	/// </summary>
	private List<PlayerData> blueOrderedPlayerList = new List<PlayerData>();
	private List<PlayerData> redOrderedPlayerList = new List<PlayerData>();
	
	/// <summary>
	/// Shows the winner popup until OK is pressed; nothing here turns it back on.
	/// </summary>
	private bool isWinnerOn = true;
	

	private void Awake()
	{
		// Forwards to LevelManager's Awake so its setup still runs.
		base.Awake();
	}

	private void Start()
	{
		DoStartActions();
		
		// Without a room or a live connection the level can never sync, so it goes straight to the
		// disconnected state.
		if (PhotonNetwork.room == null || PhotonNetwork.connected == false)
		{
			Disconnect();
			return;
		}
		DoMultiplayerActions();
	}
	
	/// <summary>
	/// Mode setup waits for the level sync data instead of running in Start.
	/// </summary>
	protected override void OnReceiveLevelSyncData()
	{
		DoTeamDeathmatchActions();
	}
	
	private void DoTeamDeathmatchActions()
	{
		// Only the master starts the warm-up timer, and only the master acts on state timeouts in
		// Update.
		if (IsMasterClient())
		{
			SetStateEnd (Constants.WarmUpTimeout);
		}
		
		PlayerManager.GetPlayer(PhotonNetwork.player.ID).alive = true;
		AssignToTeam(Team.Random, true);
	}

	private void Update()
	{
		// Each transition is sent to the other clients by RPC and then called locally, so the
		// master changes state along with everyone else.
		if (levelState != LevelState.None && IsMasterClient() && IsStateTimeOver())
		{
			if (levelState == LevelState.PlayingWave)
			{
				// Team score is the sum of kills. For example, blue 12 against red 9 makes blue
				// the winner, and every blue player gets TeamDeathmatchWinScore; on a tie
				// winningTeam is None and nobody gets the bonus.
				int blueScore = 0, redScore = 0;
				
				foreach (var player in PlayerManager.me.playerData)
				{
					if (player.Value.team == Team.Blue) blueScore += player.Value.kills;
					if (player.Value.team == Team.Red) redScore += player.Value.kills;
				}
				
				if (blueScore > redScore)
				{
					winningTeam = Team.Blue;
					foreach (var player in PlayerManager.me.playerData)
					{
						if (player.Value.team == Team.Blue) LevelManager.instance.AddScore (player.Value.ID, Constants.TeamDeathmatchWinScore, false);
					}
				}
				else if (redScore > blueScore)
				{
					winningTeam = Team.Red;
					foreach (var player in PlayerManager.me.playerData)
					{
						if (player.Value.team == Team.Red) LevelManager.instance.AddScore (player.Value.ID, Constants.TeamDeathmatchWinScore, false);
					}
				}
				else
				{
					winningTeam = Team.None;
				}
				
				NetworkManager.CallRPCOthers("EndGame", (byte)winningTeam, -1);
				LevelManager.instance.EndGame((byte)winningTeam, -1);
			}
			// Warm-up ends by arming the match timer with TeamDeathmatchTimeout before the game
			// starts, so the PlayingWave branch has a deadline to check.
			if (levelState == LevelState.WarmUp)
			{
				SetStateEnd(Constants.TeamDeathmatchTimeout);
				NetworkManager.CallRPCOthers("StartGame");
				LevelManager.instance.StartGame();
			}
		}
		// These timers run on every client for its own player: a Dead player is revived, and an
		// Invulnerable one becomes Alive, loses invulnerability and gets its buttons refreshed.
		if (IsPlayerStateTimeOver())
		{
			switch (playerState)
			{
				case PlayerState.Dead:
				RevivePlayer (false);
				break;
				
				case PlayerState.Invulnerable:
				playerState = PlayerState.Alive;
				PlayerManager.SetInvulnerabality(PhotonNetwork.player.ID, false);
				UpdateButtons();
				break;
			}
		}
		// Escape toggles pause at any time except after the round ends or once disconnected.
		if (levelState != LevelState.End && playerState != PlayerState.Disconnect && Input.GetKeyDown(KeyCode.Escape))
		{
			ToggleGame();
		}
		UpdateScoreboardScroll();
	}

	/// <summary>
	/// The checks run in priority order: waiting for sync info, then disconnected, then paused, and
	/// only then the per-state screens, which guiOn can hide.
	/// </summary>
	public override void OnDGUI()
	{
		GUI.skin = skin;
		
		if (levelState == LevelState.None)
		{
			OnGUIGettingInfo();
		}
		else if (playerState == PlayerState.Disconnect)
		{
			OnGUIDisconnect();
		}
		else if (isPaused)
		{
			OnGUIPause();
		}
		else if (guiOn)
		{
			switch (playerState)
			{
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
	
	/// <summary>
	/// The HUD with remaining time shows only in warm-up and play; any other level state draws
	/// nothing here.
	/// </summary>
	private void OnGUIPlaying()
	{
		switch (levelState)
		{
			case LevelState.WarmUp:
			case LevelState.PlayingWave:
			OnGUIPlayingWithoutShop(stateRemainingTime);
			break;
		}
	}
	
	private void OnGUIPause()
	{
		OnGUIScoreBoard();
		
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		
		if (DGUI.Button(10.0f, 15.0f, 9.0f, 2.0f, "RESUME", DGUI.HAlign.LEFT))
			ToggleGame ();
		if (DGUI.Button(21.0f, 15.0f, 9.0f, 2.0f, "LEAVE GAME", DGUI.HAlign.LEFT))
			GoBackToMenu ();
	}
	
	private void OnGUISpectating()
	{}
	
	/// <summary>
	/// Both the end and the pause screens draw the scoreboard first; here the winner popup sits on
	/// top and the main menu button stays available after OK.
	/// </summary>
	private void OnGUIEnd()
	{
		OnGUIScoreBoard();
		
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		if (isWinnerOn)
		{
			DGUI.Box(8.0f, 7.0f, 24.0f, 6.0f, string.Empty);
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			switch (winningTeam)
			{
				case Team.None:
				DGUI.Label(8.0f, 8.5f, 24.0f, 6.0f, "IT'S A DRAW");
				break;
				
				case Team.Red:
				DGUI.Label(8.0f, 8.5f, 24.0f, 6.0f, "<color=" + redColorString + ">RED</color> TEAM WINS");
				break;
				
				case Team.Blue:
				DGUI.Label(8.0f, 8.5f, 24.0f, 6.0f, "<color=" + blueColorString + ">BLUE</color> TEAM WINS");
				break;
			}
			if (DGUI.Button(18.0f, 10.5f, 4.0f, 2.0f, "OK"))
			{
				isWinnerOn = false;
			}
		}
		if (DGUI.Button(16.0f, 15.0f, 8.0f, 2.0f, "MAIN MENU"))
			GoBackToMenu ();
	}
	
	private void OnGUIScoreBoard()
	{
		// The header totals are team kill sums, added up while the rows are being sorted.
		int blueKills = 0, redKills = 0;
		
		DGUI.Box(1.0f, 1.0f, 38.0f, 17.0f, string.Empty);
		
		GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		
		blueOrderedPlayerList.Clear();
		
		foreach (var player in PlayerManager.me.playerData)
		{
			if (player.Value.team == Team.Blue)
			{
				// Insertion sort by kills, high to low. A player goes before the first row with
				// kills less than or equal to theirs, so ties put the later player first; kills
				// arriving as 3, 5a, 5b end up as 5b, 5a, 3.
				int index = -1;
				for (int i = 0; i < blueOrderedPlayerList.Count; i++)
				{
					if (player.Value.kills >= blueOrderedPlayerList[i].kills)
					{
						index = i;
						break;
					}
				}
				
				blueKills += player.Value.kills;
				
				if (index >= 0)
				{
					blueOrderedPlayerList.Insert(index, player.Value);
				}
				else
				{
					blueOrderedPlayerList.Add(player.Value);
				}
			}
		}
		
		redOrderedPlayerList.Clear();
		
		foreach (var player in PlayerManager.me.playerData)
		{
			if (player.Value.team == Team.Red)
			{
				int index = -1;
				for (int i = 0; i < redOrderedPlayerList.Count; i++)
				{
					if (player.Value.kills >= redOrderedPlayerList[i].kills)
					{
						index = i;
						break;
					}
				}
				
				redKills += player.Value.kills;
				
				if (index >= 0)
				{
					redOrderedPlayerList.Insert(index, player.Value);
				}
				else
				{
					redOrderedPlayerList.Add(player.Value);
				}
			}
		}
		
		GUI.color = blueColor;
		DGUI.Label(3.0f, 2.0f, 12.0f, 2.0f, "BLUE");
		DGUI.Label(19.0f, 2.0f, 2.0f, 2.0f, blueKills.ToString(), DGUI.HAlign.CENTER);
		GUI.color = Color.white;
		DGUI.Label(3.0f, 3.5f, 12.0f, 2.0f, "PLAYER NAME");
		DGUI.Label(17.0f, 3.5f, 2.0f, 2.0f, "K", DGUI.HAlign.CENTER);
		DGUI.Label(19.0f, 3.5f, 2.0f, 2.0f, "D", DGUI.HAlign.CENTER);
		
		GUI.color = redColor;
		DGUI.Label(21.0f, 2.0f, 12.0f, 2.0f, "RED");
		DGUI.Label(37.0f, 2.0f, 2.0f, 2.0f, redKills.ToString(), DGUI.HAlign.CENTER);
		GUI.color = Color.white;
		DGUI.Label(21.0f, 3.5f, 12.0f, 2.0f, "PLAYER NAME");
		DGUI.Label(35.0f, 3.5f, 2.0f, 2.0f, "K", DGUI.HAlign.CENTER);
		DGUI.Label(37.0f, 3.5f, 2.0f, 2.0f, "D", DGUI.HAlign.CENTER);
		
		// Content height is the larger team size times 1.5 grid rows; the view is 10 rows tall, so
		// scrolling starts at 7 players on one team.
		scoreboardScrollHeight = Mathf.Max(blueOrderedPlayerList.Count, redOrderedPlayerList.Count) * 1.5f * DGUI.GridHeight;
		
		scoreboardScroll = GUI.BeginScrollView(new Rect(0, DGUI.GridHeight * 5.0f, DGUI.GridWidth * 40.0f, DGUI.GridHeight * 10.0f), scoreboardScroll, new Rect(0, DGUI.GridHeight * 5.0f, DGUI.GridWidth * 39.0f, scoreboardScrollHeight), GUIStyle.none, GUIStyle.none);
		
		for (int i = 0; i < blueOrderedPlayerList.Count; i++)
		{
			// The local player's row gets an orange highlight box, and the color goes back to
			// white after every row.
			if (blueOrderedPlayerList[i].ID == PhotonNetwork.player.ID)
			{
				GUI.color = orangeColor;
				DGUI.Box(3.0f, 3.5f + ((i + 1) * 1.5f), 17.0f, 2.0f, string.Empty, skin.customStyles[1]);
			}
			// Row i sits at 3.5 + (i + 1) * 1.5 grid units, so the first row is at 5, just under
			// the column headers at 3.5.
			DGUI.Label(3.0f, 3.5f + ((i + 1) * 1.5f), 16.0f, 2.0f, blueOrderedPlayerList[i].name);
			DGUI.Label(17.0f, 3.5f + ((i + 1) * 1.5f), 2.0f, 2.0f, blueOrderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER);
			DGUI.Label(19.0f, 3.5f + ((i + 1) * 1.5f), 2.0f, 2.0f, blueOrderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER);
			GUI.color = Color.white;
		}
		for (int i = 0; i < redOrderedPlayerList.Count; i++)
		{
			if (redOrderedPlayerList[i].ID == PhotonNetwork.player.ID)
			{
				GUI.color = orangeColor;
				DGUI.Box(21.0f, 3.5f + ((i + 1) * 1.5f), 17.0f, 2.0f, string.Empty, skin.customStyles[1]);
			}
			DGUI.Label(21.0f, 3.5f + ((i + 1) * 1.5f), 16.0f, 2.0f, redOrderedPlayerList[i].name);
			DGUI.Label(35.0f, 3.5f + ((i + 1) * 1.5f), 2.0f, 2.0f, redOrderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER);
			DGUI.Label(37.0f, 3.5f + ((i + 1) * 1.5f), 2.0f, 2.0f, redOrderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER);
			GUI.color = Color.white;
		}
		
		GUI.EndScrollView();
	}
}
