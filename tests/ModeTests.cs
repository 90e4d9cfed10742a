/*
 * Plays the special online modes (flag capture, hostage rescue, zombie infection) and the
 * walkie-talkie through a Session of text commands. Play walks the menu into a new room of one
 * mode tile, fixes my team, adds the remote player Bob on the other side and waits into the match.
 * Each test then works on the live singletons (LevelManager, PlayerManager, FlagManager,
 * HostageManager). It checks the returned screen text, the saved coin total and the RPCs recorded
 * in PhotonNetwork.SentRPCs. The helpers Me, Own, Enemy and Coins are read fresh on every use, so
 * they follow a team change made during a test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Capture the Flag, Hostage Rescue, Zombie Infection and the walkie-talkie, played from the online menu
// with the remote player Bob.
public class ModeTests
{
	// Creates a room of mode tile TILE (3 flag, 4 infection, 5 hostage), on team MINE if given (the random pick
	// otherwise); Bob joins the other team; the match is on.
	static Session Play(int tile, Team mine = Team.None)
	{
		// Each Play gets a new directory under the system temp path and seed 1.
		var s = new Session(Path.Combine(Path.GetTempPath(), "mode-" + Guid.NewGuid().ToString("N")), 1);
		foreach (var c in new[] { "wait 6", "click Skip >>", "click ONLINE - modsite.example", "wait 2", "click modeSelectionTextures" + tile, "wait 2", "click Create", "wait 5" })
			s.Execute(c);
		// The team is settled before Bob joins, because his team on the next lines is computed
		// from mine.
		if (mine != Team.None && mine != Me.team)
			LevelManager.instance.AssignToTeam(mine, true);
		s.Execute("join Bob");
		s.Execute("remote Bob SyncPlayerProperty 2 2 " + (3 - (int)Me.team));
		s.Execute("wait 22");
		return s;
	}

	static PlayerData Me { get { return PlayerManager.GetMySelf; } }

	/// <summary>
	/// Own and Enemy are picked by my current team on each read, so after a reassignment they swap.
	/// </summary>
	static FlagManager Own { get { return Me.team == Team.Red ? FlagManager.RedFlag : FlagManager.BlueFlag; } }

	static FlagManager Enemy { get { return Me.team == Team.Red ? FlagManager.BlueFlag : FlagManager.RedFlag; } }

	/// <summary>
	/// Coins reads the saved PlayerPrefs value, so reward checks compare the total before and after
	/// a win.
	/// </summary>
	static int Coins { get { return PlayerPrefs.GetInt("Coins"); } }

	[Fact]
	public void BringingTheEnemyFlagHomeWins()
	{
		var s = Play(3);
		Assert.NotEqual(Team.None, Me.team);
		int coins = Coins;
		Assert.Contains("picked up the", s.Execute("goto " + Enemy.name));
		Assert.Contains("Take the flag next to yours!", s.Screen());
		// The expected banner is built from my team name in capitals, e.g. Team.Blue gives
		// ">BLUE</color> TEAM WINS".
		Assert.Contains(">" + Me.team.ToString().ToUpper() + "</color> TEAM WINS", s.Execute("goto " + Own.name));
		// A capture adds exactly 200 saved coins.
		Assert.Equal(coins + 200, Coins);
		Assert.Contains(PhotonNetwork.SentRPCs, r => r.method == "OnCapture");
	}

	// Dropped twice: the timer brings the flag home, then Bob's touch returns it for +50.
	[Fact]
	public void CarrierDeathDropsTheFlagAndTheTimerOrATeamMateBringsItHome()
	{
		var s = Play(3);
		var flag = Enemy.transform;
		var home = flag.position;
		// Built once and sent twice: a 300-damage head shot from player 2 on the team opposite
		// mine.
		string kill = "remote Bob ReceiveDamageFromPlayerRPC 300 2 " + (3 - (int)Me.team) + " BodyPartHead 0,0,1 10";
		s.Execute("goto " + flag.name);
		// Walking on to Watch0 carries the flag away, so it falls more than 10 units from home, as
		// the check after the 29 s wait expects.
		s.Execute("goto Watch0");
		Assert.Contains("dropped the", s.Execute(kill));
		Assert.Null(Enemy.carryingPlayer);
		// Still away at 29 s but home by 31 s: the return timer ends between the two waits.
		s.Execute("wait 29");
		Assert.True((flag.position - home).magnitude > 10f);
		s.Execute("wait 2");
		Assert.Equal(home, flag.position);
		s.Execute("goto " + flag.name);
		s.Execute("goto Watch0");
		s.Execute(kill);
		var bob = PlayerManager.GetPlayer(2).networkSWAT;
		// A simulated position update puts Bob's avatar on the dropped flag, which is how his
		// touch is delivered.
		PhotonNetwork.SimulateSerialize(PhotonPlayer.Find(2), bob.photonView, flag.position, Quaternion.identity, 0f, 0, 0f, 0f, false, false, false, 1, 100f, false);
		Assert.Contains(">Bob</color> returned the", s.Execute("wait 0.5"));
		Assert.Equal(home, flag.position);
		Assert.Contains(PhotonNetwork.SentRPCs, r => r.method == "ScoreUpdate" && r.target.ToString().Contains("Bob") && (float)r.args[0] == 50f);
		// Picked up again before the last drop's timer runs out: the flag stays with its carrier.
		s.Execute("wait 8");
		s.Execute("goto " + flag.name);
		// This wait runs well past the time the first drop took to return, yet the carried flag
		// stays carried.
		s.Execute("wait 25");
		Assert.NotNull(Enemy.carryingPlayer);
	}

	[Fact]
	public void AnEnemyCarrierWarnsTheFlagsTeam()
	{
		var s = Play(3, Team.Blue);
		Assert.Contains("Warning! Enemy team has your flag!", s.Execute("walk Bob BlueFlag"));
	}

	[Fact]
	public void FlagPickupRules()
	{
		Play(3);
		var me = Me.networkSWAT;
		// CanBePickedUpBy is private, so it is reached by reflection and called with my own
		// avatar.
		var method = typeof(FlagManager).GetMethod("CanBePickedUpBy", BindingFlags.Instance | BindingFlags.NonPublic);
		Func<FlagManager, bool> can = f => (bool)method.Invoke(f, new object[] { me });
		// My own flag at its home can't be taken, but once moved off home it can.
		Assert.False(can(Own));
		Assert.True(can(Enemy));
		Own.transform.position += Vector3.forward;
		Assert.True(can(Own));
		Own.carryingPlayer = PlayerManager.GetPlayer(2).networkSWAT;
		Assert.False(can(Own));
		// Carrier cleared and health restored before each following case, so only one rule is
		// broken at a time.
		Own.carryingPlayer = null;
		me.health = 0f;
		Assert.False(can(Own));
		Enemy.isCarriable = false;
		me.health = 100f;
		// A flag marked not carriable refuses even a living enemy.
		Assert.False(can(Enemy));
	}

	[Fact]
	public void LeadingTheHostageIntoTheRescueZoneWins()
	{
		var s = Play(5, Team.Blue);
		int coins = Coins;
		Assert.Contains("picked up the hostage", s.Execute("goto Hostage(Clone)"));
		s.Execute("goto HostageRescueZone");
		Assert.Contains(">RESCUE TEAM</color> WINS", s.Execute("wait 6"));
		// A rescue pays 350 coins.
		Assert.Equal(coins + 350, Coins);
	}

	// Nobody leads the hostage that stands in the rescue zone: no rescue, and no exception on the master.
	[Fact]
	public void TheHostageAloneInTheRescueZoneIsNoRescue()
	{
		var s = Play(5, Team.Blue);
		HostageManager.me.transform.position = GameObject.Find("HostageRescueZone").transform.position;
		Assert.DoesNotContain("Exception", s.Execute("wait 1"));
		Assert.Equal(LevelState.PlayingWave, LevelManager.instance.levelState);
	}

	// HostageManager compares squared distances: it follows from 6 up to 400 (about 2.4 to 20 m).
	[Fact]
	public void TheHostageFollowsWithinItsLimitsAndKidnappersWinOnTime()
	{
		var s = Play(5, Team.Blue);
		s.Execute("goto Hostage(Clone)");
		var h = HostageManager.me.transform;
		var p = FPSPlayer.me.transform;
		p.position = h.position + new Vector3(10f, 0f, 0f);
		s.Execute("wait 6");
		// Standing 10 units off, inside the follow range, the hostage closes in to within 2.5.
		Assert.InRange((h.position - p.position).magnitude, 0f, 2.5f);
		// 25 units lies beyond the 20 m limit, so the hostage must stay exactly where it was.
		p.position = h.position + new Vector3(0f, 0f, 25f);
		var at = h.position;
		s.Execute("wait 6");
		Assert.Equal(at, h.position);
		// Ending the state now runs out the clock, which the kidnappers win.
		LevelManager.instance.SetStateEnd(0f);
		Assert.Contains(">KIDNAPPERS</color> WIN", s.Execute("wait 1"));
	}

	[Fact]
	public void AnInfectedHitTurnsTheLastSoldier()
	{
		var s = Play(4);
		Assert.Equal(Team.Red, Me.team);
		Assert.Equal(11, Me.outfit);
		s.Execute("remote Bob SyncPlayerProperty 2 2 1");
		// Moving me to Blue without the second flag changes my outfit to 1.
		LevelManager.instance.AssignToTeam(Team.Blue, false);
		Assert.Equal(1, Me.outfit);
		// A 30-damage hit from Bob brings me back to Red with outfit 11, pays Bob 50 and ends the
		// round.
		var screen = s.Execute("remote Bob ReceiveDamageFromPlayerRPC 30 2 1 BodyPartHead 0,0,1 10");
		Assert.Equal(Team.Red, Me.team);
		Assert.Equal(11, Me.outfit);
		Assert.Contains(PhotonNetwork.SentRPCs, r => r.method == "ScoreUpdate" && r.target.ToString().Contains("Bob") && (float)r.args[0] == 50f);
		Assert.Contains(">INFECTEDS</color> WIN", screen);
	}

	[Fact]
	public void InfectionGoesOnWhileASoldierLivesAndSoldiersWinOnTime()
	{
		var s = Play(4);
		// With a soldier still alive the team check leaves the wave playing.
		LevelManager.instance.CheckTeams();
		s.Execute("wait 1");
		Assert.Equal(LevelState.PlayingWave, LevelManager.instance.levelState);
		LevelManager.instance.SetStateEnd(0f);
		Assert.Contains(">SOLDIERS</color> WIN", s.Execute("wait 1"));
	}

	[Fact]
	public void WalkieTalkieSendsAtMostTheMaximumAndPlaysWhatArrives()
	{
		var s = Play(3);
		// sent counts the samples in the float array of the last PlayVoice RPC.
		Func<int> sent = () => ((float[])PhotonNetwork.SentRPCs.Last(r => r.method == "PlayVoice").args[0]).Length;
		s.Execute("press TalkButton");
		s.Execute("wait 1");
		s.Execute("release TalkButton");
		// About one second of talk gives 8000 to 8400 samples.
		Assert.InRange(sent(), 8000, 8400);
		s.Execute("press TalkButton");
		s.Execute("wait " + (Constants.MaxWalkieTalkieDuration + 2));
		// Holding past the maximum sends no more than the maximum duration's worth of samples,
		// plus the same 400 slack.
		Assert.InRange(sent(), Constants.MaxWalkieTalkieDuration * 8000, Constants.MaxWalkieTalkieDuration * 8000 + 400);
		s.Execute("release TalkButton");
		// Bob's walkie-talkie is the one whose view isn't mine.
		var bob = UnityEngine.Object.FindObjectsOfType<WalkieTalkie>().Single(w => !w.photonView.isMine);
		// 8000 samples sent with 8000 as the second argument, arriving as if from player 2.
		PhotonNetwork.SimulateRPC(PhotonPlayer.Find(2), bob.photonView, "PlayVoice", new float[8000], 8000);
		s.Execute("wait 0.5");
		var source = bob.GetComponent<AudioSource>();
		Assert.True(source.isPlaying);
		Assert.Equal("Voice", source.clip.name);
	}
}
