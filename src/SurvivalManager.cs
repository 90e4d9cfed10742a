/*
 * Runs a wave-based zombie survival round for both single player and Photon multiplayer, on top of
 * LevelManager. Start gathers spawn, climb and jump markers from three named scene containers,
 * then sets up single player, disconnects, or sets up multiplayer. In multiplayer, the round
 * continues once level sync data arrives. Update runs the state machine: on the master client or
 * in single player, the warm-up and break timers start waves, and during a wave zombies spawn on a
 * timer until the wave's target is reached. OnZombieDeath counts deaths and schedules the break
 * once the target is met, while OnDGUI picks the screen to draw from the pause flag and the level
 * and player states.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using System.Collections.Generic;

public class SurvivalManager : LevelManager, IGUI
{
	/// <summary>
	/// Static handle assigned in Awake; if another instance wakes, it overwrites this.
	/// </summary>
	public static SurvivalManager me;

	public GameObject[]	zombies;
	public GameObject[] bossZombies;
	/// <summary>
	/// Holds only the most recently spawned zombie; each SpawnZombie call replaces it.
	/// </summary>
	protected GameObject zombie;

	protected Transform pointToSpawnZombie;
	/// <summary>
	/// Filled from grandchildren of the spawn container, so ground markers sit one level deeper
	/// than climb and jump markers, which are direct children.
	/// </summary>
	protected List<Transform> zombieSpawnPoints = new List<Transform>();
	protected List<Transform> zombieClimbPoints = new List<Transform>();
	protected List<Transform> zombieJumpPoints = new List<Transform>();
	protected Transform zombieSpawnPointsContainer;
	protected Transform zombieClimbPointsContainer;
	protected Transform zombieJumpPointsContainer;

	/// <summary>
	/// Extra rate at which the single-player break countdown is shortened. 0 means the break runs
	/// at normal pace. ToggleFastBreak sets it, and each new break resets it to 0.
	/// </summary>
	protected float betweenWavesTimerMultiplier;

	// killed by this client in the current game
	private int deadZombiesByMe;

	private void Awake()
	{
		base.Awake();
		me = this;
	}

	private void Start()
	{
		// GameObject.Find returns null when a container is missing, so each of the three lookups
		// below would throw on a scene without it.
		DoStartActions();

		// init zombie spawn points
		zombieSpawnPointsContainer = GameObject.Find("Zombie Spawn Points").transform;
		zombieClimbPointsContainer = GameObject.Find("Zombie Climb Points").transform;
		zombieJumpPointsContainer = GameObject.Find("Zombie Jump Points").transform;

		// Each child of the spawn container is a group, and every transform inside each group
		// becomes a ground spawn point.
		for(int i = 0; i < zombieSpawnPointsContainer.childCount; i++)
		{
			Transform child = zombieSpawnPointsContainer.GetChild(i);
			for(int p = 0; p < child.childCount; p++) zombieSpawnPoints.Add(child.GetChild(p));
		}

		for(int i = 0; i < zombieClimbPointsContainer.childCount; i++)
			zombieClimbPoints.Add(zombieClimbPointsContainer.GetChild(i));
		for(int i = 0; i < zombieJumpPointsContainer.childCount; i++)
			zombieJumpPoints.Add(zombieJumpPointsContainer.GetChild(i));

		// Multiplayer needs both a joined room and a live connection; otherwise the client
		// disconnects rather than starting.
		if(isSinglePlayer)
		{
			DoSinglePlayerActions();
			//pass default outfit
			SetOutfitAndFlag(-1);
		}
		else if(PhotonNetwork.room == null || !PhotonNetwork.connected)
		{
			// check if something went wrong
			Disconnect();
		}
		else
		{
			DoMultiplayerActions();
		}
	}

	private void Update()
	{
		if(levelState != LevelState.None)
		{
			// Only the master client (IsMasterClient is assumed to cover single player) ends
			// warm-up or breaks; other clients follow through the StartGame and StartWave RPCs.
			if(IsMasterClient() && IsStateTimeOver())
			{
				if(levelState == LevelState.WarmUp)
				{
					LevelManager.instance.StartGame();
					StartNewWave();
					if(!isSinglePlayer) NetworkManager.CallRPCOthers("StartGame");
				}
				else if(levelState == LevelState.BetweenWaves)
				{
					StartNewWave();
					if(!isSinglePlayer) NetworkManager.CallRPCOthers("StartWave");
				}
			}

			if(levelState == LevelState.BetweenWaves)
			{
				// Each frame pulls the end time earlier by deltaTime times the multiplier on top
				// of normal time passing, so a multiplier of 2 makes the break run out three times
				// as fast.
				if(isSinglePlayer) stateEndTime -= Time.deltaTime * betweenWavesTimerMultiplier;
				// Players who died during the wave are brought back as soon as a break begins.
				if(playerState == PlayerState.Dead) RevivePlayer(false);
			}
		}

		// spawn new zombie
		if(levelState == LevelState.PlayingWave && spawnedZombies < targetZombies)
		{
			if(IsMasterClient() || isSinglePlayer)
			{
				// The spawn timer only advances while fewer than MaxConcurrentZombies are alive,
				// so spawning pauses at the cap rather than queueing.
				if(aliveZombies < Constants.MaxConcurrentZombies)
				{
					zombieSpawnTimer += Time.deltaTime;
					// A boss spawns only on waves divisible by BossWave, when the spawned count is
					// a multiple of BossZombieCount, and once more than half the target has
					// spawned. With a target of 20, only counts above 10 qualify. The Ground
					// argument is overridden inside SpawnZombie.
					if(zombieSpawnTimer >= Constants.ZombieSpawnTimeout(currentWave))
						SpawnZombie(ZombieSpawn.Ground, currentWave % Constants.BossWave == 0 && spawnedZombies % Constants.BossZombieCount == 0 && spawnedZombies * 2 > targetZombies);
				}
			}
		}

		// Ends post-revive invulnerability once the player timer runs out, and tells PlayerManager
		// this client can be hit again.
		if(IsPlayerStateTimeOver() && playerState == PlayerState.Invulnerable)
		{
			playerState = PlayerState.Alive;
			PlayerManager.SetInvulnerabality(PhotonNetwork.player.ID, false);
			UpdateButtons();
		}

		if(levelState != LevelState.End && playerState != PlayerState.Disconnect && Input.GetKeyDown(KeyCode.Escape)) ToggleGame();

		// In multiplayer, the round is lost as soon as no player is left in Team.None.
		if(levelState != LevelState.End && !isSinglePlayer && !PlayerManager.HasAnyoneInTeam(Team.None))
			EndGame(GameState.Losed);
	}

	protected override void OnReceiveLevelSyncData()
	{
		DoSurvivalActions();
	}

	protected void DoSurvivalActions()
	{
		// Only the master sets the warm-up end time; every client marks itself alive and applies
		// its outfit.
		if(IsMasterClient()) SetStateEnd(Constants.WarmUpTimeout);
		PlayerManager.GetPlayer(PhotonNetwork.player.ID).alive = true;
		SetOutfitAndFlag(PhotonNetwork.player.ID);
	}

	protected void DoSinglePlayerActions()
	{
		currentWave = 0;
		// When StartMaxWave is 1, the wave starts one below the saved record, so StartNewWave's
		// increment lands on it: MaxWave 7 gives 6, then wave 7. Max(1, …) keeps a missing or zero
		// record at wave 1.
		if(PlayerPrefs.GetInt("StartMaxWave") == 1) currentWave = Mathf.Max(1, PlayerPrefs.GetInt("MaxWave", 1)) - 1;

		player = Instantiate(singleFPS, playerSpawnPoint.position, playerSpawnPoint.rotation) as GameObject;
		mouseLook = player.GetComponentInChildren<SmoothMouseLook>();
		playerWeapons = player.GetComponentInChildren<PlayerWeapons>();
		fpsPlayer = player.GetComponentInChildren<FPSPlayer>();

		numberOfPlayers = 1;
		Time.timeScale = 1;
		UpdateButtons();
		SetStateEnd(Constants.WarmUpTimeout);
		levelState = LevelState.WarmUp;
	}

	protected void StartNewWave()
	{
		// Counters reset before currentWave increments, and the target is computed from the new
		// wave number.
		zombieSpawnTimer = 0;
		spawnedZombies = 0;
		deadZombies = 0;
		currentWave++;
		targetZombies = ZombieCount(currentWave);
		// Integer Random.Range excludes the upper bound, so the health-pack death is between half
		// the target and target−1. For a target of 21, that is 10 to 20.
		healthpackZombie = Random.Range( (int)(targetZombies * 0.50f), targetZombies);
		levelState = LevelState.PlayingWave;
		isRevived = false;
		shopManager.isShopOn = false;
		UpdateButtons();

		if(!isSinglePlayer)
		{
			// The room's whole custom-property table is read, changed and written back with the
			// new wave number.
			ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.customProperties;
			roomProperties["wave"] = currentWave;
			PhotonNetwork.room.SetCustomProperties(roomProperties);
		}
		else UpdateMaxWave(currentWave);

		waveGUIText.text = "Wave " + currentWave;
		wave.SetActive(true);
	}

	public void StartBreakBetweenWaves()
	{
		// The fast-break multiplier resets here, so the fast break must be switched on again for
		// every break.
		SetStateEnd(Constants.BetweenWavesTimeout);
		levelState = LevelState.BetweenWaves;
		betweenWavesTimerMultiplier = 0;

		if(!isSinglePlayer) NetworkManager.CallRPCOthers("WaveBreak");

		TransferToShopAccount(true);
		UpdateButtons();

		StartCoroutine(LoadInterstitialDelayed());
	}

	protected void SpawnZombie(ZombieSpawn zombieSpawn = ZombieSpawn.Ground, bool isBoss = false)
	{
		// The zombieSpawn argument is always replaced: the later the wave, the wider the integer
		// range cast to ZombieSpawn. Random.Range(-1, 1) yields only -1 or 0, and Random.Range(-1,
		// 3) yields -1 through 2.
		if(currentWave > 0 && currentWave < 2)
		{
			zombieSpawn = ZombieSpawn.Ground;
		}
		else if(currentWave >= 2 && currentWave < 4)
		{
			zombieSpawn = (ZombieSpawn)Random.Range(-1, 1);
		}
		else if(currentWave >= 4 && currentWave < 6)
		{
			zombieSpawn = (ZombieSpawn)Random.Range(-1, 2);
		}
		else
		{
			zombieSpawn = (ZombieSpawn)Random.Range(-1, 3);
		}

		// A boss never stays a Crawler; its enum value is lowered by 1 to 3.
		if(isBoss && zombieSpawn == ZombieSpawn.Crawler)
		{
			zombieSpawn = (ZombieSpawn)((int)zombieSpawn  - Random.Range(1, 4));
		} 

		// Levels without jump or climb markers fall back to ground spawning, so those lists may be
		// empty.
		if( (zombieSpawn == ZombieSpawn.Jump && zombieJumpPoints.Count == 0) || (zombieSpawn == ZombieSpawn.Climb && zombieClimbPoints.Count == 0)) 
			zombieSpawn = ZombieSpawn.Ground;

		// get point to spawn
		int groundDistance = 0;
		switch(zombieSpawn)
		{
		case ZombieSpawn.Climb:
			pointToSpawnZombie = zombieClimbPoints[Random.Range(0, zombieClimbPoints.Count)];
			groundDistance = 1;
			break;
		case ZombieSpawn.Ground:
		case ZombieSpawn.Crawler:
			pointToSpawnZombie = zombieSpawnPoints[Random.Range(0, zombieSpawnPoints.Count)];
			groundDistance = 0;
			break;
		case ZombieSpawn.Jump:
			pointToSpawnZombie = zombieJumpPoints[Random.Range(0, zombieJumpPoints.Count)];
			groundDistance = -1;
			break;
		}

		Vector3 position = pointToSpawnZombie.position;
		Quaternion rotation = pointToSpawnZombie.rotation;
		RaycastHit hit;
		// Drops the spawn position onto the first surface hit within 50 units straight below the
		// marker; with no hit, the marker's own position is used.
		if(Physics.Raycast(pointToSpawnZombie.position, -Vector3.up, out hit, 50, 1025))
		{
			position = hit.point;
		}

		if(isSinglePlayer)
		{
			// Single player instantiates local prefabs directly. Multiplayer spawns by prefab name
			// through NetworkZombie.Create. Both receive the wave's health from ZombieHealth.
			zombie = Instantiate(isBoss ? bossZombies[Random.Range(0, bossZombies.Length)] : zombies[Random.Range(0, zombies.Length)], position, rotation) as GameObject;
			zombie.GetComponent<NetworkZombie>().SetInitials(zombieSpawn, ZombieHealth(currentWave));
		}
		else
		{
			zombie = NetworkZombie.Create(isBoss ? Strings.ZombieBossPrefabNames[Random.Range(0, Strings.ZombieBossPrefabNames.Length)] : Strings.ZombiePrefabNames[Random.Range(0, Strings.ZombiePrefabNames.Length)], position, rotation, zombieSpawn, ZombieHealth(currentWave));
		}

		// spawnedZombies counts toward this wave's target, totalZombies accumulates across the
		// game, and the timer restarts for the next spawn.
		spawnedZombies++;
		totalZombies++;
		zombieSpawnTimer = 0;
	}

	public void OnZombieDeath(Vector3 position)
	{
		// The first-aid kit drops at the death whose running count equals healthpackZombie, so at
		// most once per wave.
		deadZombies++;

		if(deadZombies == healthpackZombie)
		{
			InstantiateFirstAidKit(position);
		}

		if(isSinglePlayer) IncrementKilledZombies();

		// Only the master or single player schedules the break, after a 3-second wait, while the
		// level is still in PlayingWave.
		if(deadZombies >= targetZombies && levelState == LevelState.PlayingWave)
		{
			if(IsMasterClient() || isSinglePlayer)
				StartCoroutine(StartBreakBetweenWavesDelayed(3));
		}
	}

	public IEnumerator StartBreakBetweenWavesDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		StartBreakBetweenWaves();
	}

	protected int ZombieCount(int round)
	{
		int playerCount = 1;
		if(!isSinglePlayer) playerCount = PhotonNetwork.playerList.Length;
		// The count grows linearly with the round and by 18 per extra player. Wave 1 solo gives
		// floor(0.175×24)=4, and wave 5 with two players gives floor(0.175×5×42)=36.
		return Mathf.FloorToInt(0.175f * round * (24 + (playerCount - 1) * 18));
	}

	protected float ZombieHealth(int round)
	{
		// Health grows by 100 per round up to 950 at round 9, then by 10% per round: round 10
		// gives 1045 and round 12 about 1264.
		if(round < 10) return 150 + (round - 1) * 100;
		return 950f * Mathf.Pow(1.1f, round - 9);
	}

	protected void UpdateMaxWave(int wave)
	{
		// The stored record only ever rises.
		if(PlayerPrefs.GetInt("MaxWave") < wave) PlayerPrefs.SetInt("MaxWave", wave);
	}

	public void ToggleFastBreak(bool isOn)
	{
		if(isOn) betweenWavesTimerMultiplier = Constants.BetweenWavesFast;
		else betweenWavesTimerMultiplier = 0;
	}

	public void IncrementKilledZombies()
	{
		++deadZombiesByMe;
	}

	#region UI
	/// <summary>
	/// Priority order is pause first, then the end screen, death, disconnect, and finally a HUD
	/// chosen by level state. With guiOn false and not paused, nothing is drawn.
	/// </summary>
	public override void OnDGUI()
	{
		GUI.skin = skin;
		if(isPaused) OnGUIPause();
		else if(guiOn)
		{
			if(levelState == LevelState.End) OnGUIEnd();
			else if(playerState == PlayerState.Dead) OnGUIMultiplayerDeath();
			else if(playerState == PlayerState.Disconnect) OnGUIDisconnect();
			else
			{
				switch(levelState)
				{
				case LevelState.None:
					OnGUIGettingInfo();
					break;
				case LevelState.BetweenWaves:
					OnGUIPlaying("Break", true);
					break;
				case LevelState.PlayingWave:
					OnGUIPlaying(string.Empty, false);
					break;
				case LevelState.WarmUp:
					OnGUIPlaying("Get Ready For Action", true);
					break;
				}
			}
		}
	}

	protected void OnGUIMultiplayerDeath()
	{
		#region setup
		GUI.skin.label.fontSize = DGUI.FontSize5XLarge;
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		#endregion
		DGUI.Label(5, 4, 30, 4, "YOU WILL BE REVIVED IF TEAM\nCAN MAKE IT TO NEXT WAVE", DGUI.HAlign.LEFT);

		if(!isPaused && DGUI.Button(1, 1, 5, 3, "MENU", DGUI.HAlign.LEFT))
			ToggleGame();

		if(instantRevives > 0 && DGUI.Button(10, 8, 20, 3, "INSTANT REVIVE x " + instantRevives, DGUI.HAlign.LEFT))
			UseInstantRevive();

		// The free revive is offered only once per wave: isRevived is cleared in StartNewWave. It
		// is also withheld while an ad is already showing.
		if(!isRevived && isRewardAdAvailable && !Mivalix.Ads.AdManager.isAdShown && DGUI.Button(10, 14, 20, 3, new GUIContent(" WATCH & FREE REVIVE", videoTex), DGUI.HAlign.LEFT))
			StartCoroutine(ShowRewardAd());

		if(instantRevives > 0 && !isRevived && isRewardAdAvailable && !Mivalix.Ads.AdManager.isAdShown)
			DGUI.Label(10, 11, 20, 3, "OR", DGUI.HAlign.LEFT);
	}

	protected void OnGUIPlaying(string levelStateString, bool showWave = true)
	{
		if(fpsPlayer != null && !isPaused)
		{
			//break timer
			float timerRatio = Mathf.Min(1, (Constants.BetweenWavesTimeout - stateRemainingTime) / Constants.BetweenWavesTimeout);
			// timerRatio is the elapsed fraction of the break, capped at 1. With a 30-second
			// timeout and 12 seconds left, it is 0.6 and the bar is 9 units wide. Above 0.999
			// during a break, the label changes to waiting for others.
			if(levelState == LevelState.BetweenWaves)
			{
				GUI.DrawTexture(DGUI.Rect(12.5f, 0.1f, 15, 0.2f, DGUI.HAlign.LEFT), timerBgTex);
				GUI.DrawTexture(DGUI.Rect(12.5f, 0.1f, 15 * timerRatio, 0.2f, DGUI.HAlign.LEFT), timerTex);
			}

			GUI.skin.label.fontSize = DGUI.FontSize5XLarge;
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			if(showWave) GUI.Label(new Rect(0, 20, Screen.width, 100), (levelStateString == "Break" && timerRatio > 0.999f) ? "waiting for others" : levelStateString);
			GUI.skin.label.alignment = TextAnchor.LowerLeft;

			if(!shopManager.isShopOn)
			{
				if(isSinglePlayer)
				{
					GUI.DrawTexture(new Rect(0.2f * DGUI.GridWidth, DGUI.GridHeight * 18.1f, DGUI.GridHeight * 1.6f, DGUI.GridHeight * 1.6f), healthTexture); //hp icon
					DGUI.Label(2.4f, 17.9f, 40, 2, ((int)fpsPlayer.hitPoints).ToString(), DGUI.HAlign.LEFT);
				}
				else
				{
					GUI.DrawTexture(new Rect(DGUI.GridWidth * 2.7f, DGUI.GridHeight * 18.1f, DGUI.GridHeight * 1.6f, DGUI.GridHeight * 1.6f), healthTexture); //hp icon
					DGUI.Label(5, 17.9f, 40, 2, ((int)fpsPlayer.hitPoints).ToString(), DGUI.HAlign.LEFT);
				}

				GUI.skin.label.alignment = TextAnchor.LowerRight; 
				GUI.DrawTexture(new Rect(DGUI.GridWidth * 40 - DGUI.GridHeight * 1.9f, DGUI.GridHeight * 18.1f, DGUI.GridHeight * 1.6f, DGUI.GridHeight * 1.6f), ammoTexture); //ammo icon
				GUI.Label(new Rect(0, DGUI.GridHeight * 17.9f, DGUI.GridWidth * 40 - DGUI.GridHeight * 2.2f, DGUI.GridHeight * 2), playerWeapons.CurrentWeaponBehaviorComponent.bulletsLeft + "/" + playerWeapons.CurrentWeaponBehaviorComponent.ammo);

				GUI.skin.label.alignment = TextAnchor.UpperRight;
				// In multiplayer, the count shows this client's kills over all zombies killed so
				// far: spawned overall minus those still alive.
				if(isSinglePlayer) GUI.Label(new Rect(0, 0, DGUI.GridWidth * 40 - DGUI.GridHeight * 2.2f, DGUI.GridHeight * 1.6f), deadZombiesByMe.ToString()); //kill count
				else GUI.Label(new Rect(0, 0, DGUI.GridWidth * 40 - DGUI.GridHeight * 2.2f, DGUI.GridHeight * 1.6f), deadZombiesByMe + "/" + (totalZombies - aliveZombies)); //kill count

				GUI.Label(new Rect(DGUI.GridWidth * 40 - DGUI.GridHeight * 1.9f, 0, DGUI.GridHeight * 1.6f, DGUI.GridHeight * 1.6f), killTexture); // kill icon
				GUI.Label(new Rect(DGUI.GridWidth * 40 - DGUI.GridHeight * 1.9f, DGUI.GridHeight * 1.8f, DGUI.GridHeight * 1.6f, DGUI.GridHeight * 1.6f), moneyTexture); //money icon

				GUI.Label(new Rect(0, DGUI.GridHeight * 1.8f, DGUI.GridWidth  * 40 - DGUI.GridHeight * 2.2f, DGUI.GridHeight * 1.6f), earnedMoney.ToString()); //money
				
				GUI.skin.label.alignment = TextAnchor.LowerLeft;
				// The health-pack count appears only when packs remain and hit points are at 50 or
				// below.
				if(healthPacks > 0 && fpsPlayer.hitPoints <= 50) 
				{
					GUI.skin.label.alignment = TextAnchor.LowerRight;
					DGUI.Label(0, 7, 35, 2, healthPacks.ToString() + "x", DGUI.HAlign.LEFT);
				} 
			}

			if(needRest) OnPlayerTiredGUI();
		}
	}

	protected void OnGUIPause()
	{
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;

		if(isSinglePlayer)
		{
			if(DGUI.Button(12, 5, 16, 3, "RESUME", DGUI.HAlign.LEFT))
				ToggleGame();

			if(DGUI.Button(12, 9, 16, 3, "RESTART", DGUI.HAlign.LEFT))
				Application.LoadLevel("loading");

			if(DGUI.Button(12, 13, 16, 3, "MAIN MENU", DGUI.HAlign.LEFT))
				GoBackToMenu();
		}
		else
		{
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
			DGUI.Label(6, 3, 28, 4, "WARNING:\nONLINE GAMES CANNOT BE PAUSED!", DGUI.HAlign.LEFT);
			if(DGUI.Button(12, 9, 16, 3, "RESUME", DGUI.HAlign.LEFT))
				ToggleGame();

			if(DGUI.Button(12, 13, 16, 3, "LEAVE GAME", DGUI.HAlign.LEFT)) 
			{
				// The room is left and isLeaving is set before returning to the menu.
				PhotonNetwork.LeaveRoom();
				isLeaving = true;
				GoBackToMenu();
			}
		}
	}

	protected void OnGUIEnd()
	{
		// setup
		GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;

		// The single-player box is taller, so every row shifts up 1.5 grid units to make room for
		// the extra buttons.
		float yOffset = isSinglePlayer ? 1.5f : 0;

		// banner for score
		if(!isSinglePlayer) DGUI.Box(7, 3, 26, 14, string.Empty, DGUI.HAlign.LEFT);
		else DGUI.Box(7, 1.5f, 26, 17, string.Empty, DGUI.HAlign.LEFT);

		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		DGUI.Label(10, 5 - yOffset, 20, 3, "Wave: ", DGUI.HAlign.LEFT);
		DGUI.Label(10, 6.5f - yOffset, 20, 3, "Total Time : ", DGUI.HAlign.LEFT);
		DGUI.Label(10, 8 - yOffset, 20, 3, "Earned Money : ", DGUI.HAlign.LEFT);
		DGUI.Label(10, 9.5f - yOffset, 20, 3, "Zombies Killed: ", DGUI.HAlign.LEFT);
		GUI.skin.label.alignment = TextAnchor.UpperRight;

		DGUI.Label(10, 5 - yOffset, 20, 3, currentWave.ToString(), DGUI.HAlign.LEFT);
		// Formats play time in seconds as MM:SS; 125 seconds shows 02:05.
		DGUI.Label(10, 6.5f - yOffset, 20, 3, Mathf.FloorToInt(playTime / 60).ToString("00") + ":" + Mathf.FloorToInt(playTime % 60).ToString("00"), DGUI.HAlign.LEFT);
		DGUI.Label(10, 8 - yOffset, 20, 3, "©" + totalScore.ToString(), DGUI.HAlign.LEFT);
		DGUI.Label(10, 9.5f - yOffset, 20, 3, deadZombiesByMe.ToString(), DGUI.HAlign.LEFT);

		if(!isSinglePlayer)
		{
			// kill count
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			DGUI.Label(10, 11, 20, 3, "Total Zombies Killed: ", DGUI.HAlign.LEFT);
			GUI.skin.label.alignment = TextAnchor.UpperRight;
			DGUI.Label(10, 11, 20, 3, deadZombies.ToString(), DGUI.HAlign.LEFT);
			GUI.skin.label.alignment = TextAnchor.UpperLeft;

			// menu button
			if(DGUI.Button(16, 13, 8, 3, "MAIN MENU", DGUI.HAlign.LEFT))
			{
				PhotonNetwork.LeaveRoom();
				isLeaving = true;
				GoBackToMenu();
			}
		}
		else
		{
			//restart button
			if(DGUI.Button(10, 11, 9.5f, 3, "RESTART", DGUI.HAlign.LEFT))
				Application.LoadLevel("loading");

			//main menu button
			if(DGUI.Button(20.5f, 11, 9.5f, 3, "MAIN MENU", DGUI.HAlign.LEFT))
				GoBackToMenu();

			// revive button
			if(instantRevives > 0)
			{
				if(DGUI.Button(10, 14.5f, 20, 3, "USE INSTANT REVIVE x" + instantRevives, DGUI.HAlign.LEFT))
				{
					// The count is decremented before saving, so the stored value matches what
					// remains.
					PlayerPrefs.SetInt("InstaRevive", --instantRevives);
					RevivePlayerSingle();
				}
			}
			else if(!isRevived && isRewardAdAvailable && !Mivalix.Ads.AdManager.isAdShown)
			{
				if(DGUI.Button(10, 14.5f, 20, 3, new GUIContent("WATCH & FREE REVIVE", videoTex), DGUI.HAlign.LEFT))
				{
					Time.timeScale = 1;
					StartCoroutine(ShowRewardAd());
				}
			}
			else
			{
				// When no revive is available, a disabled copy of the ad button is drawn, and
				// GUI.enabled is restored straight after.
				GUI.enabled = false;
				DGUI.Button(10, 14.5f, 20, 3, new GUIContent("WATCH & FREE REVIVE", videoTex), DGUI.HAlign.LEFT);
				GUI.enabled = true;
			}
		}
	}
	#endregion
}
