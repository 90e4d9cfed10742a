/*
 * Runs online co-op survival, Deathmatch and Team Deathmatch against remote players that the
 * Session and the PhotonNetwork test hooks simulate. Online connects and opens a mode tile, then
 * runs any extra commands. Room also creates the room, waits for the level, closes its opening
 * shop and adds Bob as player 2. Tests drive remote calls with "remote" commands or SimulateRPC
 * and check LevelManager and PlayerManager state and the screen. Sent searches the RPCs recorded
 * in SentRPCs by method and, when a target is given, by target.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// Online play part 1 (issue 8): co-op survival, Deathmatch and Team Deathmatch over simulated remote players.
public class OnlinePlayTests
{
	static Session Online(int tile, params string[] then)
	{
		// Each session gets a fresh temp directory and seed 1.
		var s = new Session(Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N")), 1);
		foreach (var c in new[] { "wait 6", "click Skip >>", "click ONLINE - modsite.example", "wait 2", "click modeSelectionTextures" + tile, "wait 2" }.Concat(then))
			s.Execute(c);
		return s;
	}

	// Creates a room of the mode and closes the shop the level opens with; Bob joins.
	static Session Room(int tile, params string[] then)
	{
		// The 10 s wait lets the level load, so CLOSE finds the shop it opens with.
		return Online(tile, new[] { "click Create", "wait 10", "click CLOSE", "join Bob" }.Concat(then).ToArray());
	}

	static bool Sent(string method, object target = null)
	{
		// A null target matches any recipient.
		return PhotonNetwork.SentRPCs.Any(r => r.method == method && (target == null || Equals(r.target, target)));
	}

	static LevelManager Lm { get { return LevelManager.instance; } }

	[Fact]
	public void CoopSurvivalRevivesAtTheBreakAndIsLostWithNobodyAlive()
	{
		var s = Room(0);
		var bob = PhotonNetwork.playerList.First(p => p.name == "Bob");
		Assert.True(Sent("SyncPlayerProperties", bob) && Sent("SyncAllRoomProperties", bob));
		Assert.Contains("Bob joined the game", s.Screen());
		Assert.Contains("Label: 1/0", s.Execute("remote Bob ScoreUpdate 14.0 1")); // Bob's zombie, my kill
		s.Execute("wait 45");
		Assert.Contains("YOU WILL BE REVIVED IF TEAM CAN MAKE IT TO NEXT WAVE", s.Screen());
		Assert.Equal(bob.ID, Lm.master); // handed over for the death's ad
		s.Execute("remote Bob SyncRoomProperty 2 30.0");
		s.Execute("remote Bob SyncRoomProperty 1 3");
		Assert.Equal(PlayerState.Alive, Lm.playerState);
		Assert.Contains("Label: Break", s.Screen());
		Assert.Contains("Bob left the game", s.Execute("leave Bob"));
		// When Bob leaves, the master role comes back to me.
		Assert.Equal(PhotonNetwork.player.ID, Lm.master);
		s.Execute("wait 60");
		Assert.Equal(LevelState.End, Lm.levelState);
		// The end screen shows the 14 coins and the one kill.
		Assert.Contains("Label: ©14\nLabel: 1\nLabel: Total Zombies Killed", s.Screen());
	}

	[Fact]
	public void DeathmatchKillRespawnAndWinner()
	{
		var s = Room(1, "wait 16");
		// 200 damage as a head shot from player 2 kills me and counts for Bob.
		var screen = s.Execute("remote Bob ReceiveDamageFromPlayerRPC 200 2 0 BodyPartHead 0,0,1 10");
		Assert.Contains("Bob</color> killed", screen);
		Assert.Equal(1, PlayerManager.GetDeathCount(PhotonNetwork.player.ID));
		Assert.Equal(1, PlayerManager.GetKillCount(2));
		Assert.Contains("RESPAWN IN", s.Execute("wait 4"));
		s.Execute("wait 3");
		Assert.Equal(PlayerState.Invulnerable, Lm.playerState);
		Assert.True(PlayerManager.GetInvulnerabality(PhotonNetwork.player.ID));
		s.Execute("wait 8");
		Assert.Equal(PlayerState.Alive, Lm.playerState);
		s.Execute("remote Bob SwitchMaster 2 1");
		// Property 6 carries kills, as the kills sync below shows; Bob now reports 2.
		s.Execute("remote Bob SyncPlayerProperty 1 6 2");
		s.Execute("key Escape");
		Assert.Contains("[Button] LEAVE GAME", s.Screen());
		// The first Escape opens the pause menu, the second closes it again.
		s.Execute("key Escape");
		s.Execute("wait 470");
		Assert.Contains("WINS", s.Screen());
		Assert.Equal(400, PlayerPrefs.GetInt("Coins"));
	}

	[Fact]
	public void TeamDeathmatchSumsTeamKills()
	{
		var s = Room(2, "wait 16");
		Assert.Contains("You are now on team", Lm.teamNotification.GetComponent<GUIText>().text);
		var mine = PlayerManager.GetMySelf.team;
		var other = mine == Team.Red ? Team.Blue : Team.Red;
		Assert.Same(Lm.outfits[mine == Team.Red ? 9 : 1], Lm.fpsPlayer.arms[0].material);
		s.Execute("remote Bob SyncPlayerProperty 2 2 " + (int)other);
		// Bob goes to the other team with one kill before the round runs out.
		s.Execute("remote Bob SyncPlayerProperty 1 6 1");
		s.Execute("wait 480");
		Assert.Contains(mine.ToString().ToUpper() + "</color> TEAM WINS", s.Screen());
		Assert.Equal(400, PlayerPrefs.GetInt("Coins"));
	}

	[Fact]
	public void TeamTieHasNoWinnerAndNoBonus()
	{
		var s = Room(2, "wait 16");
		// Ending at once with no kills on either side is a draw, and no score is sent.
		Lm.SetStateEnd(0.5f);
		s.Execute("wait 1");
		Assert.Contains("IT'S A DRAW", s.Screen());
		Assert.False(Sent("ScoreUpdate"));
	}

	[Fact]
	public void JoinerIsSpawnedByTheFirstSyncWithTheTimerRebased()
	{
		// Online joins Alice's listed room instead of creating one, so my avatar waits for her
		// sync.
		var s = Online(1, "join Alice", "wait 1", "click Join", "wait 10");
		Assert.Contains("SYNCHRONIZING", s.Screen());
		Assert.Null(Lm.player);
		var alice = PhotonNetwork.playerList.First(p => p.name == "Alice");
		var view = NetworkManager.me.photonView;
		// State end 1010 sent at time 1000 means 10 s left, counted on my own clock.
		var room = new Hashtable { { RoomParams.master, alice.ID }, { RoomParams.levelState, (int)LevelState.WarmUp }, { RoomParams.stateEndTime, 1010f } };
		PhotonNetwork.SimulateRPC(alice, view, "SyncAllRoomProperties", room, 1000f);
		s.Execute("wait 0.1");
		Assert.NotNull(Lm.player);
		Assert.InRange(Lm.stateRemainingTime, 9.8f, 10f);
		// On the first sync the joiner asks Alice for the time.
		Assert.True(Sent("SyncTime", alice));
		PhotonNetwork.SimulateRPC(alice, view, "SyncRoomProperty", (int)RoomParams.stateEndTime, 5f);
		s.Execute("wait 0.1");
		// A later single stateEndTime update of 5 leaves about 5 s on the timer.
		Assert.InRange(Lm.stateRemainingTime, 4.8f, 5f);
	}

	// Ann's avatar comes with the instantiation cache, so her survival room is not lost before the master's sync.
	[Fact]
	public void JoiningASimulatedRoomBringsItsAvatarAndTheSyncPlaysItsWave()
	{
		var s = Online(0, "join Ann", "wait 1", "click Join", "wait 10");
		var ann = PhotonNetwork.playerList.First(p => p.name == "Ann");
		Assert.NotNull(PlayerManager.GetPlayer(ann.ID).networkSWAT);
		Assert.Contains("SYNCHRONIZING", s.Screen());
		s.Execute("remote Ann SyncPlayerProperties {0=1,1=Ann,3=True,9=True}");
		s.Execute("remote Ann SyncAllRoomProperties {0=1,1=2,2=60.0,3=4} 0");
		Assert.NotNull(Lm.player);
		Assert.Equal(LevelState.PlayingWave, Lm.levelState);
		Assert.Equal(4, Lm.currentWave);
		Assert.True(PlayerManager.GetPlayer(ann.ID).ready);
	}

	[Fact]
	public void PlayerPropertiesSyncBothWays()
	{
		var s = Room(0);
		var bob = PhotonNetwork.playerList.First(p => p.name == "Bob");
		PlayerManager.GetMySelf.kills = 3;
		// Setting my kills to 3 sends my ID, property 6 and the value 3 at once.
		Assert.Contains(PhotonNetwork.SentRPCs, r => r.method == "SyncPlayerProperty" && r.args.SequenceEqual(new object[] { PhotonNetwork.player.ID, 6, 3 }));
		var props = new Hashtable { { PlayerParams.ID, bob.ID }, { PlayerParams.team, (int)Team.Blue }, { PlayerParams.outfit, 3 } };
		PhotonNetwork.SimulateRPC(bob, NetworkManager.me.photonView, "SyncPlayerProperties", props);
		s.Execute("remote Bob SyncPlayerProperty 2 6 4");
		Assert.Equal(Team.Blue, PlayerManager.GetTeam(bob.ID));
		Assert.Equal(4, PlayerManager.GetKillCount(bob.ID));
		// Outfit 3 from the sync is put on Bob's avatar material.
		Assert.Same(Lm.outfits[3], PlayerManager.GetPlayer(bob.ID).networkSWAT.meshRenderers[0].material);
		// Carl, in the room with no avatar yet, keeps what the sync brought, and nothing about him is sent back.
		var carl = PhotonNetwork.SimulateJoin("Carl");
		PhotonNetwork.SimulateRPC(bob, NetworkManager.me.photonView, "SyncPlayerProperties", new Hashtable { { PlayerParams.ID, carl.ID }, { PlayerParams.name, "Carl" }, { PlayerParams.team, (int)Team.Red } });
		s.Execute("wait 0.1");
		Assert.Equal(Team.Red, PlayerManager.GetTeam(carl.ID));
		// Carl has no avatar yet; his team is still stored, and nothing is sent out for him.
		Assert.DoesNotContain(PhotonNetwork.SentRPCs, r => r.method == "SyncPlayerProperty" && Equals(r.args[0], carl.ID));
	}

	// A remote player's ragdoll hit on a limb it lacks is thrown by the spine, plays its death sound and goes.
	[Fact]
	public void ARagdollHitOnAnUnknownLimbStillPlaysAndGoes()
	{
		var s = Room(2, "wait 16");
		// KillSelf names a limb the ragdoll doesn't have.
		Assert.DoesNotContain("Exception", s.Execute("remote Bob KillSelf Nothing 0,0,1 10 1 0"));
		Assert.True(GameObject.Find("SwatRagdoll(Clone)").GetComponent<AudioSource>().isPlaying);
		s.Execute("wait 7");
		Assert.Null(GameObject.Find("SwatRagdoll(Clone)"));
	}

	[Fact]
	public void AssignToTeamJoinsTheSmallerTeam()
	{
		var s = Room(2, "join Carol");
		s.Execute("remote Bob SyncPlayerProperty 2 2 2");
		s.Execute("remote Carol SyncPlayerProperty 3 2 2");
		Lm.AssignToTeam(Team.Random);
		// With Bob and Carol both on team 2 the smaller team is Red, with outfit 9.
		Assert.Equal(Team.Red, PlayerManager.GetMySelf.team);
		Assert.Equal(9, PlayerManager.GetMySelf.outfit);
		s.Execute("remote Bob SyncPlayerProperty 2 2 1");
		s.Execute("remote Carol SyncPlayerProperty 3 2 1");
		Lm.AssignToTeam(Team.Random);
		Assert.Equal(Team.Blue, PlayerManager.GetMySelf.team);
		Assert.Contains("<color=#155ae8ff>BLUE</color>", Lm.teamNotification.GetComponent<GUIText>().text);
	}

	[Fact]
	public void SpawnAvoidsThePlayers()
	{
		Room(1, "wait 16");
		var crowd = GameObject.Find("RedSpawn0").transform.position;
		var points = GameObject.Find("Player Spawn Points").transform;
		// All spawn points are moved onto the crowd except BlueSpawn3, which is then set 50 units
		// off; five spawns in a row must each choose it.
		for (int i = 0; i < points.childCount; i++) points.GetChild(i).position = crowd;
		var far = GameObject.Find("BlueSpawn3").transform;
		far.position = new Vector3(0f, 0f, 50f);
		for (int i = 0; i < 5; i++)
		{
			foreach (var p in PlayerManager.me.playerData.Values) p.transform.position = crowd;
			Lm.Spawn(false);
			Assert.Same(far, Lm.playerSpawnPoint);
		}
	}

	[Fact]
	public void PauseDisconnectsOrWaitsOutAnAd()
	{
		var s = Room(0);
		// With the ad flag set, pausing only holds the message queue and keeps the connection.
		Mivalix.Ads.AdManager.isAdShown = true;
		s.Execute("pause");
		Assert.False(PhotonNetwork.isMessageQueueRunning);
		Assert.True(PhotonNetwork.connected);
		s.Execute("resume");
		Assert.True(PhotonNetwork.isMessageQueueRunning);
		s.Execute("pause");
		// The second pause, after the resume, disconnects and shows the disconnected notice.
		Assert.False(PhotonNetwork.connected);
		Assert.Contains("DISCONNECTED FROM ROOM", s.Execute("wait 0.1"));
	}
}
