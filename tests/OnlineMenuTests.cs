/*
 * Checks the online menu and its room list. Menu starts a Session in the test's temp directory and
 * skips the intro. Lobby also connects and opens the room list of a mode tile. Room adds other
 * players' rooms to the simulated cloud with custom properties. Tests read the drawn screen text,
 * Photon's room and connection state and PlayerPrefs; Dispose removes the directory shared by
 * every Session of one test.
 */
using System;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

// Job 4 (the online menu) and the room-list rules of MenuManager: FilterRooms, HasValidRoomProperties, ToggleRoom.
public class OnlineMenuTests : IDisposable
{
	/// <summary>
	/// One directory per test instance, shared by every Session it creates, including the several
	/// made in one test.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		// Recursive delete of whatever the sessions wrote.
		Directory.Delete(dir, true);
	}

	Session Menu(int seed = 1)
	{
		var s = new Session(dir, seed);
		s.Execute("wait 6");
		s.Execute("click Skip >>");
		return s;
	}

	// Connected, in the lobby of mode tile `mode`.
	Session Lobby(int mode, int seed = 1)
	{
		var s = Menu(seed);
		s.Execute("click ONLINE - modsite.example");
		s.Execute("wait 1");
		s.Execute("click modeSelectionTextures" + mode);
		return s;
	}

	// A remote player's room in the cloud, with `players` players and the given property pairs.
	static void Room(string name, string lobby, int players, params object[] props)
	{
		var h = new Hashtable();
		// props alternate key and value; an odd count makes props[i + 1] throw
		// IndexOutOfRangeException.
		for (int i = 0; i < props.Length; i += 2) h[props[i]] = props[i + 1];
		// Four seats, and level and wave are listed for the lobby so the room list can filter on
		// them.
		PhotonNetwork.SimulateCreateRoom(name, name, new RoomOptions { maxPlayers = 4, customRoomProperties = h, customRoomPropertiesForLobby = new[] { "level", "wave" } }, new TypedLobby(lobby, LobbyType.Default));
		// The creator is the first player, so the loop adds players - 1 more, e.g. 4 gives a full
		// room.
		for (int i = 1; i < players; i++) PhotonNetwork.SimulateJoin(name + i, name);
	}

	[Fact]
	public void RemotePlayersRoomsAreListedAndJoinLoadsTheLevel()
	{
		var s = Menu();
		s.Execute("click ONLINE - modsite.example");
		Assert.Contains("Label: LOBBY PLAYERS", s.Execute("wait 1"));
		s.Execute("click modeSelectionTextures0");
		s.Execute("join Bob");
		s.Execute("join Dan 3");
		var list = s.Execute("wait 1");
		// A row is name, wave, seats taken of max, then the button; Dan, joined with 3, is shown
		// disabled as Low XP.
		Assert.Contains("Label: Bob\nLabel: 1\nLabel: 1/4\n[Button] Join", list);
		Assert.Contains("Label: Dan\nLabel: 3\nLabel: 1/4\n[Button-disabled] Low XP", list);
		// Bob's room is gone before the list catches up: the join fails and OK shows the new list.
		s.Execute("leave Bob");
		Assert.Contains("ROOM IS FULL OR CLOSED", s.Execute("click Join"));
		s.Execute("click OK");
		Assert.DoesNotContain("Bob", s.Execute("wait 1"));
		s.Execute("join Cy");
		s.Execute("wait 1");
		s.Execute("click Join");
		// Joining switches to the loading scene with the message queue held, and the level itself
		// follows.
		Assert.Equal("loading", Application.loadedLevelName);
		Assert.False(PhotonNetwork.isMessageQueueRunning);
		Assert.Equal("Cy", PhotonNetwork.room.name);
		s.Execute("wait 3");
		Assert.Equal("level0", Application.loadedLevelName);
	}

	// A drag on the level strip brings the last level's tile into reach; its Create row loads it.
	[Fact]
	public void DragScrollsTheLevelStrip()
	{
		var s = Lobby(0);
		// Before the drag, the last level tile can't be reached.
		Assert.Contains("nothing to click", s.Execute("click levelTextures5"));
		s.Execute("drag 35 17 35 6");
		s.Execute("click levelTextures5");
		s.Execute("click Create");
		s.Execute("wait 3");
		Assert.Equal("level4", Application.loadedLevelName);
	}

	[Fact]
	public void ConnectionFailureAndLeavingModeSelection()
	{
		var s = Menu();
		// Only the next connect attempt fails.
		PhotonNetwork.FailNextConnect = true;
		s.Execute("click ONLINE - modsite.example");
		Assert.Contains("CONNECTION FAILED. PLEASE CHECK", s.Execute("wait 1"));
		s.Execute("click BACK");
		// Both Escape and BACK must leave the lobby, disconnect and bring back the main online
		// button.
		foreach (var back in new[] { "key Escape", "click BACK" })
		{
			s.Execute("click ONLINE - modsite.example");
			s.Execute("wait 1");
			Assert.True(PhotonNetwork.insideLobby);
			s.Execute(back);
			Assert.False(PhotonNetwork.connected);
			s.Execute("wait 1");
			Assert.Contains("[Button] ONLINE - modsite.example", s.Screen());
		}
	}

	[Fact]
	public void ListKeepsValidRoomsWithSeatsOfTheFilterAndRandomOnlyJoinsAllowedWaves()
	{
		var s = Lobby(0);
		Room("Alpha", "Survival", 1, "level", 1, "wave", 1);
		Room("Bravo", "Survival", 1, "level", 0, "wave", 2);
		// Full has all 4 seats taken, Bad a level the survival list rejects, NoWave no wave, and
		// Duel sits in another lobby.
		Room("Full", "Survival", 4, "level", 1, "wave", 1);
		Room("Bad", "Survival", 1, "level", 6, "wave", 1);
		Room("NoWave", "Survival", 1, "level", 1);
		Room("Duel", "Deathmatch", 1, "level", 6);
		Room("Old", "Deathmatch", 1, "level", 5);
		s.Execute("wait 1");
		var list = s.Screen();
		Assert.Contains("Label: Alpha\nLabel: 1\nLabel: 1/4\n[Button] Join", list);
		Assert.Contains("Label: Bravo\nLabel: 2\nLabel: 1/4\n[Button-disabled] Low XP", list);
		// The trailing newline keeps a hidden name from matching a longer label.
		foreach (var hidden in new[] { "Full", "Bad", "NoWave", "Duel" }) Assert.DoesNotContain("Label: " + hidden + "\n", list);
		// After picking this level tile only Bravo, with level 0, stays listed.
		s.Execute("click levelTextures1");
		s.Execute("wait 0.3");
		list = s.Screen();
		Assert.Contains("Label: Bravo", list);
		Assert.DoesNotContain("Label: Alpha", list);
		// At once from one mode's list to another's: the new list is drawn from the new room list.
		s.Execute("click BACK");
		Assert.DoesNotContain("Exception", s.Execute("click modeSelectionTextures1") + s.Execute("wait 1"));
		list = s.Screen();
		// Level 6 is accepted in the Deathmatch list and shown with 12 seats, while level 5 is
		// dropped.
		Assert.Contains("Label: Duel\nLabel: 1/12\n[Button] Join", list);
		Assert.DoesNotContain("Label: Old\n", list);
		s.Execute("click BACK");
		Assert.DoesNotContain("Exception", s.Execute("click modeSelectionTextures0") + s.Execute("wait 1"));
		s.Execute("click RANDOM");
		// RANDOM joins Alpha, the listed survival room whose wave is allowed, and saves its level
		// to load.
		Assert.Equal("Alpha", PhotonNetwork.room.name);
		Assert.Equal(1, PlayerPrefs.GetInt("LevelToBeLoaded"));
		// New modes: RANDOM loads the joined room's map; with no room open it makes one on any new-mode map.
		s = Lobby(1);
		Room("Nine", "Deathmatch", 1, "level", 9);
		s.Execute("wait 1");
		s.Execute("click RANDOM");
		Assert.Equal(9, PlayerPrefs.GetInt("LevelToBeLoaded"));
		// Five lobbies with seeds 1000 to 5000 each create a room through RANDOM; every map must
		// be 6 to 11, and more than two distinct maps must occur.
		var levels = Enumerable.Range(1, 5).Select(i => { Lobby(1, i * 1000).Execute("click RANDOM"); return (int)PhotonNetwork.room.customProperties["level"]; }).ToArray();
		Assert.All(levels, l => Assert.InRange(l, 6, 11));
		Assert.True(levels.Distinct().Count() > 2);
	}

	[Fact]
	public void JoiningShowsTheRoomAndTakingTheLastSeatClosesIt()
	{
		Lobby(0).Execute("click Create");
		Assert.True(PhotonNetwork.room.visible && PhotonNetwork.room.open);
		var s = Lobby(0);
		Room("Trio", "Survival", 3, "level", 0, "wave", 1);
		s.Execute("wait 1");
		s.Execute("click Join");
		Assert.Equal("Trio", PhotonNetwork.room.name);
		// Joining as the fourth player fills Trio, which is then hidden and closed.
		Assert.False(PhotonNetwork.room.visible || PhotonNetwork.room.open);
	}
}
