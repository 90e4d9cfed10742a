/*
 * Runs an infection round with the same LevelManager flow as the other team modes: base setup in
 * Start, mode setup once level sync data arrives, master-only state timeouts in Update and one
 * screen per state in OnDGUI. Team choice happens once per client at sync time. The master drives
 * warm-up into the timed round and ends it, and each client runs its own revive and
 * invulnerability timers. The scoreboard shows the head count of each side and rows ordered by
 * kills.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Infection mode: the first player to sync when the red team is empty becomes red, and everyone
/// after joins blue. If time runs out, blue (the soldiers) wins.
/// </summary>
public class ZombieInfectionManager : LevelManager, IGUI
{
	/// <summary>
	/// Per-side rows, refilled in kill order on each scoreboard draw.
	/// </summary>
	private List<PlayerData> blueOrderedPlayerList = new List<PlayerData>();
	private List<PlayerData> redOrderedPlayerList = new List<PlayerData>();
	
	/// <summary>
	/// Shows the winner popup until OK is pressed.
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
		
		// With no room or no connection, sync can never arrive, so the client goes to the
		// disconnected state.
		if (PhotonNetwork.room == null || PhotonNetwork.connected == false)
		{
			Disconnect();
			return;
		}
		DoMultiplayerActions();
	}
	
	protected override void OnReceiveLevelSyncData()
	{
		DoZombieInfectionActions();
	}
	
	private void DoZombieInfectionActions()
	{
		// Only the master arms the warm-up timer.
		if (IsMasterClient())
		{
			SetStateEnd (Constants.WarmUpTimeout);
		}
		
		PlayerManager.GetPlayer(PhotonNetwork.player.ID).alive = true;
		
		// Only the red side's emptiness is checked, as PlayerManager reports it at the moment this
		// client syncs; blue's size plays no part.
		if (PlayerManager.HasAnyoneInTeam(Team.Red) == false)
		{
			AssignToTeam(Team.Red, true);
		}
		else
		{
			AssignToTeam(Team.Blue, true);
		}
	}

	private void Update()
	{
		// Master-only: each outcome goes to the other clients by RPC and is then applied locally.
		if (levelState != LevelState.None && IsMasterClient() && IsStateTimeOver())
		{
			if (levelState == LevelState.PlayingWave)
			{
				// When the timer expires the soldiers have lasted the round: Team.Blue wins, with
				// no count of either team.
				NetworkManager.CallRPCOthers("EndGame", (byte)Team.Blue, -1);
				LevelManager.instance.EndGame((byte)Team.Blue, -1);
			}
			else if (levelState == LevelState.WarmUp)
			{
				// The round's deadline comes from ZombieInfectionTimeout, armed before the game
				// starts.
				SetStateEnd(Constants.ZombieInfectionTimeout);
				NetworkManager.CallRPCOthers("StartGame");
				LevelManager.instance.StartGame();
			}
		}
		// Per-client timers for the local player: revive after death, and drop invulnerability
		// when it expires.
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
		// Pause is not offered after the end or while disconnected.
		if (levelState != LevelState.End && playerState != PlayerState.Disconnect && Input.GetKeyDown(KeyCode.Escape))
		{
			ToggleGame();
		}
		UpdateScoreboardScroll();
	}

	/// <summary>
	/// The first matching case wins: sync wait, disconnect, pause, then the per-state screens
	/// behind guiOn.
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
	/// Draws the timed HUD in warm-up and play only.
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
	
	/// <summary>
	/// Spectators get no overlay.
	/// </summary>
	private void OnGUISpectating()
	{}
	
	/// <summary>
	/// The popup's text follows winningTeam; the Team.None case shows a draw.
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
				DGUI.Label(8.0f, 8.5f, 24.0f, 6.0f, "<color=" + redColorString + ">INFECTEDS</color> WIN");
				break;
				
				case Team.Blue:
				DGUI.Label(8.0f, 8.5f, 24.0f, 6.0f, "<color=" + blueColorString + ">SOLDIERS</color> WIN");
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
		// The header numbers are player counts per side, not kill sums.
		int blueCount = 0, redCount = 0;
		
		DGUI.Box(1.0f, 1.0f, 38.0f, 17.0f, string.Empty);
		
		GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		
		blueOrderedPlayerList.Clear();
		
		foreach (var player in PlayerManager.me.playerData)
		{
			if (player.Value.team == Team.Blue)
			{
				// Each new player is placed before the first row whose kills are less than or
				// equal to theirs, so rows run from most kills to fewest and a later player goes
				// ahead of an equal one.
				int index = -1;
				for (int i = 0; i < blueOrderedPlayerList.Count; i++)
				{
					if (player.Value.kills >= blueOrderedPlayerList[i].kills)
					{
						index = i;
						break;
					}
				}
				
				blueCount++;
				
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
				
				redCount++;
				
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
		DGUI.Label(3.0f, 2.0f, 12.0f, 2.0f, "SOLDIERS");
		DGUI.Label(19.0f, 2.0f, 2.0f, 2.0f, blueCount.ToString(), DGUI.HAlign.CENTER);
		GUI.color = Color.white;
		DGUI.Label(3.0f, 3.5f, 12.0f, 2.0f, "PLAYER NAME");
		DGUI.Label(17.0f, 3.5f, 2.0f, 2.0f, "K", DGUI.HAlign.CENTER);
		DGUI.Label(19.0f, 3.5f, 2.0f, 2.0f, "D", DGUI.HAlign.CENTER);
		
		GUI.color = redColor;
		DGUI.Label(21.0f, 2.0f, 12.0f, 2.0f, "INFECTED");
		DGUI.Label(37.0f, 2.0f, 2.0f, 2.0f, redCount.ToString(), DGUI.HAlign.CENTER);
		GUI.color = Color.white;
		DGUI.Label(21.0f, 3.5f, 12.0f, 2.0f, "PLAYER NAME");
		DGUI.Label(35.0f, 3.5f, 2.0f, 2.0f, "K", DGUI.HAlign.CENTER);
		DGUI.Label(37.0f, 3.5f, 2.0f, 2.0f, "D", DGUI.HAlign.CENTER);
		
		// The larger side sets the scroll height at 1.5 grid rows per player; a 10-row view holds
		// 6 full rows before scrolling.
		scoreboardScrollHeight = Mathf.Max(blueOrderedPlayerList.Count, redOrderedPlayerList.Count) * 1.5f * DGUI.GridHeight;
		
		scoreboardScroll = GUI.BeginScrollView(new Rect(0, DGUI.GridHeight * 5.0f, DGUI.GridWidth * 40.0f, DGUI.GridHeight * 10.0f), scoreboardScroll, new Rect(0, DGUI.GridHeight * 5.0f, DGUI.GridWidth * 39.0f, scoreboardScrollHeight), GUIStyle.none, GUIStyle.none);
		
		for (int i = 0; i < blueOrderedPlayerList.Count; i++)
		{
			// Highlights the local player's row in orange using custom style 1, then resets the
			// color to white.
			if (blueOrderedPlayerList[i].ID == PhotonNetwork.player.ID)
			{
				GUI.color = orangeColor;
				DGUI.Box(3.0f, 3.5f + ((i + 1) * 1.5f), 17.0f, 2.0f, string.Empty, skin.customStyles[1]);
			}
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
			// Red rows mirror the blue ones, offset 18 grid units to the right.
			DGUI.Label(21.0f, 3.5f + ((i + 1) * 1.5f), 16.0f, 2.0f, redOrderedPlayerList[i].name);
			DGUI.Label(35.0f, 3.5f + ((i + 1) * 1.5f), 2.0f, 2.0f, redOrderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER);
			DGUI.Label(37.0f, 3.5f + ((i + 1) * 1.5f), 2.0f, 2.0f, redOrderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER);
			GUI.color = Color.white;
		}
		
		GUI.EndScrollView();
	}
}
