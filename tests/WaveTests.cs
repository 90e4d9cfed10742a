/*
 * Tests a Unity survival level end to end by driving a Session with text commands (wait, click,
 * aim, press, release, goto), whose returned screen text is checked along with SurvivalManager
 * fields, PlayerPrefs and scene objects. Most tests first call Level, which writes the saved prefs
 * into a fresh temp folder and clicks through the menu into the level. Private SurvivalManager
 * methods are reached through reflection by Call. Dispose removes the temp folder afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WaveTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own uniquely named folder,
	/// which Dispose deletes recursively.
	/// </summary>
	readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "waves-" + Guid.NewGuid().ToString("N"))).FullName;
	/// <summary>
	/// Reads the static instance on every access, so after a second Level call it returns whatever
	/// manager is current then.
	/// </summary>
	static SurvivalManager Sm { get { return SurvivalManager.me; } }

	public void Dispose()
	{
		Directory.Delete(dir, true);
	}

	// The level through the menu; prefs holds "i<TAB>Key<TAB>value" lines saved beforehand.
	Session Level(string prefs = "", string menuText = "Continue from (Wave 1)")
	{
		// The prefs file has to exist before the Session is built, because the menu text checked
		// below already depends on it.
		File.WriteAllText(Path.Combine(dir, "prefs.txt"), prefs);
		var s = new Session(dir, 1);
		s.Execute("wait 6");
		s.Execute("click Skip >>");
		// The continue button shows the saved MaxWave: with "i\tMaxWave\t3\n" it reads "Continue
		// from (Wave 3)".
		Assert.Contains(menuText, s.Execute("click OFFLINE - MOD jdoe"));
		s.Execute("click levelTextures1");
		s.Execute("wait 10");
		return s;
	}

	static void Aim(Session s, string target)
	{
		// Retries for up to 20 one-second waits while aiming reports an exception, such as before
		// a target exists; after 20 failures it returns without asserting.
		for (int i = 0; i < 20 && s.Execute("aim " + target).Contains("Exception"); i++) s.Execute("wait 1");
	}

	static void KillOne(Session s)
	{
		Aim(s, "zombie");
		s.Execute("press PrimaryFireButton");
		s.Execute("wait 2");
		s.Execute("release PrimaryFireButton");
	}

	static object Call(string method, params object[] args)
	{
		// Looks up a non-public instance method by name and returns its boxed result, so callers
		// cast it.
		return typeof(SurvivalManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Sm, args);
	}

	[Fact]
	public void WaveOneEndsInAPaidBreakThatSkipFastForwardsIntoWaveTwo()
	{
		var s = Level();
		Assert.Contains("Get Ready For Action", s.Screen());
		int coins = PlayerPrefs.GetInt("Coins");
		s.Execute("wait 16");
		Assert.Equal(1, Sm.currentWave);
		Aim(s, "zombie head");
		s.Execute("press PrimaryFireButton");
		Assert.NotNull(GameObject.Find("SlowMotionCamera(Clone)"));
		s.Execute("release PrimaryFireButton");
		for (int i = 0; i < 4; i++) KillOne(s);
		Assert.DoesNotContain("Break", s.Screen());
		s.Execute("press PrimaryFireButton"); // held into the break, released while disabled
		s.Execute("wait 3");
		string screen = s.Screen();
		int earned = PlayerPrefs.GetInt("Coins") - coins;
		Assert.True(earned > 0);
		Assert.Contains("Label: Break", screen);
		Assert.Contains("GUIText: ©" + earned + " TRANSFERRED TO SHOP ACCOUNT", screen);
		// After the 3-second wait, the break timer must still sit between 27 and 30 seconds.
		Assert.InRange(Sm.stateRemainingTime, 27f, 30f);
		Assert.True(GameObject.Find("ShopButton").GetComponent<EasyButton>().enable);
		s.Execute("release PrimaryFireButton");
		int bullets = LevelManager.instance.playerWeapons.CurrentWeaponBehaviorComponent.bulletsLeft;
		s.Execute("press SkipButton");
		s.Execute("wait 3");
		Assert.Contains("GUIText: Wave 2", s.Screen());
		// Skipping the break must leave the weapon's ammo unchanged.
		Assert.Equal(bullets, LevelManager.instance.playerWeapons.CurrentWeaponBehaviorComponent.bulletsLeft);
		Assert.Equal(2, PlayerPrefs.GetInt("MaxWave"));
	}

	[Fact]
	public void DeathShowsTheEndScreenWithInstantAndAdRevives()
	{
		var s = Level();
		string end = s.Execute("wait 45");
		foreach (var text in new[] { "Wave: ", "Total Time : ", "Earned Money : ", "Zombies Killed: ", "[Button] RESTART", "[Button] MAIN MENU" })
			Assert.Contains(text, end);
		var spawns = GameObject.Find("Player Spawn Points").transform;
		var zombies = UnityEngine.Object.FindObjectsOfType<NetworkZombie>();
		// Ordering by the negated sum is descending, so First is the spawn point with the largest
		// total distance to all zombies, where the revive must place the player.
		var farthest = Enumerable.Range(0, spawns.childCount).Select(i => spawns.GetChild(i).position)
			.OrderBy(p => -zombies.Sum(z => Vector3.Distance(p, z.transform.position))).First();
		s.Execute("click USE INSTANT REVIVE x1");
		Assert.Equal(0, PlayerPrefs.GetInt("InstaRevive"));
		Assert.Equal(LevelState.PlayingWave, Sm.levelState);
		Assert.Equal(40f, FPSPlayer.me.hitPoints);
		Assert.True(Vector3.Distance(farthest, Sm.player.transform.Find("FPS/Player").position) < 0.5f);
		end = s.Execute("wait 20");
		Assert.Contains("[Button] MAIN MENU", end);
		Assert.Contains("WATCH & FREE REVIVE", end);
		s.Execute("click MAIN MENU");
		Assert.Equal("menu", Application.loadedLevelName);

		// This second run starts with no instant revives saved, and after death it uses the ad
		// revive.
		s = Level("i\tInstaRevive\t0\n");
		s.Execute("wait 45");
		s.Execute("click WATCH & FREE REVIVE");
		Assert.Equal(40f, FPSPlayer.me.hitPoints);
		// After a second death the ad revive is shown disabled, so it can be used only once per
		// run.
		Assert.Contains("[Button-disabled] WATCH & FREE REVIVE", s.Execute("wait 20"));
		s.Execute("click RESTART");
		Assert.Equal("loading", Application.loadedLevelName);
	}

	[Fact]
	public void TheFirstAidKitDropsAtTheHealthpackZombieAndHeals()
	{
		var s = Level();
		s.Execute("wait 28");
		// Kills at most four zombies and stops as soon as a kit appears; the kill count must then
		// equal the manager's chosen healthpack zombie.
		for (int i = 0; i < 4 && GameObject.Find("FirstAidKit(Clone)") == null; i++) KillOne(s);
		Assert.Equal(Sm.healthpackZombie, Sm.deadZombies);
		float hurt = FPSPlayer.me.hitPoints;
		Assert.True(hurt < 80f);
		s.Execute("goto FirstAidKit(Clone)");
		Assert.True(FPSPlayer.me.hitPoints > hurt);
		Assert.Null(GameObject.Find("FirstAidKit(Clone)"));
	}

	[Fact]
	public void ContinueStartsAtTheSavedWaveWithABossAtItsTenthSpawn()
	{
		var s = Level("i\tMaxWave\t3\n", "Continue from (Wave 3)");
		s.Execute("wait 20");
		Assert.Equal(3, Sm.currentWave);
		Assert.True(UnityEngine.Object.FindObjectsOfType<NetworkZombie>().All(z => !z.isBoss));
		// Forcing the counter to 10 makes the next spawn the tenth, which must be a boss with 3500
		// health at wave 3.
		Sm.spawnedZombies = 10;
		s.Execute("wait 3.3");
		var boss = UnityEngine.Object.FindObjectsOfType<NetworkZombie>().Single(z => z.isBoss);
		Assert.Equal(3500f, typeof(NetworkZombie).GetField("health", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(boss));
		Sm.currentWave = 4;
		Sm.spawnedZombies = 10;
		s.Execute("wait 3.3");
		Assert.Equal(11, Sm.spawnedZombies);
		Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<NetworkZombie>().Count(z => z.isBoss));
	}

	[Fact]
	public void ZombieSpawnTimeoutFallsFrom4sToHalfASecondAtWave10()
	{
		// The third argument is the decimal precision. The asserted points lie on one line: 4
		// minus 3 × 3.5/9 gives 2.833 at wave 4, and waves 10 and 15 both stay at 0.5.
		Assert.Equal(4f, Constants.ZombieSpawnTimeout(1), 3);
		Assert.Equal(2.833f, Constants.ZombieSpawnTimeout(4), 3);
		Assert.Equal(0.5f, Constants.ZombieSpawnTimeout(10), 3);
		Assert.Equal(0.5f, Constants.ZombieSpawnTimeout(15), 3);
	}

	[Fact]
	public void ZombieCountHealthAndMaxWaveFollowTheWave()
	{
		// The level must be loaded so that SurvivalManager.me exists. With MaxWave at 5,
		// UpdateMaxWave(4) leaves it unchanged and UpdateMaxWave(6) raises it.
		Level("i\tMaxWave\t5\n", "Continue from (Wave 5)");
		Assert.Equal(new[] { 4, 12, 42 }, new[] { 1, 3, 10 }.Select(w => (int)Call("ZombieCount", w)));
		// From 150 to 950 over waves 1 to 9 is a rise of 100 per wave, while 1045 is 950 × 1.1.
		Assert.Equal(new[] { 150f, 950f, 1045f }, new[] { 1, 9, 10 }.Select(w => (float)Call("ZombieHealth", w)));
		Call("UpdateMaxWave", 4);
		Assert.Equal(5, PlayerPrefs.GetInt("MaxWave"));
		Call("UpdateMaxWave", 6);
		Assert.Equal(6, PlayerPrefs.GetInt("MaxWave"));
	}

	[Fact]
	public void SpawnTypesWidenByWaveBracketAndABossIsNeverACrawler()
	{
		Level();
		var field = typeof(SurvivalManager).GetField("zombie", BindingFlags.Instance | BindingFlags.NonPublic);
		// Spawns 40 ground zombies at the given wave and collects the sorted distinct animator
		// state values, read from the private zombie field after each spawn.
		Func<int, bool, int[]> types = (wave, boss) =>
		{
			Sm.currentWave = wave;
			return Enumerable.Range(0, 40).Select(i =>
			{
				Call("SpawnZombie", ZombieSpawn.Ground, boss);
				return ((GameObject)field.GetValue(Sm)).GetComponent<Animator>().GetInteger(Strings.AnimParamState);
			}).Distinct().OrderBy(t => t).ToArray();
		};
		Assert.Equal(new[] { 0 }, types(1, false));
		Assert.Equal(new[] { -1, 0 }, types(3, false));
		Assert.Equal(new[] { -1, 0, 1 }, types(5, false));
		Assert.Equal(new[] { -1, 0, 1, 2 }, types(6, false));
		Assert.DoesNotContain(2, types(7, true));
	}
}
