/*
 * Checks solo survival in a level reached from the offline menu. The constructor starts one
 * Session per test in its own temp directory and skips the intro. Play saves a coin balance, opens
 * the first level tile, waits for the level and by default closes its opening shop. Tests act
 * through Session commands and direct calls on LevelManager.instance, FPSPlayer.me and the held
 * weapon. They check the screen text, saved PlayerPrefs and which EasyButtons are enabled, and
 * Dispose deletes the directory.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Solo survival, the player's jobs (issue 6): from the menu's level tile into the level.
public class PlayerTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
	readonly Session s;

	public PlayerTests()
	{
		s = new Session(dir, 1);
		s.Execute("wait 6");
		s.Execute("click Skip >>");
	}

	public void Dispose()
	{
		Directory.Delete(dir, true);
	}

	static LevelManager Lm { get { return LevelManager.instance; } }
	static FPSPlayer Fps { get { return FPSPlayer.me; } }
	static WeaponBehavior Held { get { return Lm.playerWeapons.CurrentWeaponBehaviorComponent; } }

	static bool On(string button)
	{
		// GameObject.Find returns null for a name it can't find, so a wrong button name throws
		// here.
		return GameObject.Find(button).GetComponent<EasyButton>().enable;
	}

	void Play(int coins = 0, bool closeShop = true)
	{
		// Coins are saved before entering, so the shop shows them from the start.
		PlayerPrefs.SetInt("Coins", coins);
		s.Execute("click OFFLINE - MOD jdoe");
		s.Execute("click levelTextures1");
		s.Execute("wait 8");
		if (closeShop) s.Execute("click CLOSE");
	}

	[Fact]
	public void WarmUpSaysGetReadyAndCountsDownToTheFirstWave()
	{
		Play();
		Assert.Contains("Label: Get Ready For Action", s.Screen());
		float left = Lm.stateRemainingTime;
		s.Execute("wait 2");
		// The warm-up timer falls by the waited 2 s, within 0.1 s either way.
		Assert.InRange(Lm.stateRemainingTime, left - 2.1f, left - 1.9f);
		Assert.False(On("PrimaryFireButton"));
		s.Execute("wait 14");
		Assert.Equal(LevelState.PlayingWave, Lm.levelState);
		Assert.DoesNotContain("Get Ready For Action", s.Screen());
		Assert.True(On("PrimaryFireButton"));
	}

	[Fact]
	public void HudShowsHealthAmmoKillsAndMoney()
	{
		Play();
		var screen = s.Screen();
		foreach (var line in new[] { "Texture: healthTexture\nLabel: 100\n", "Texture: ammoTexture\nLabel: 9979/39916\n", "Label: 0\nLabel: killTexture\nLabel: moneyTexture\nLabel: 0\n" })
			Assert.Contains(line, screen);
	}

	[Fact]
	public void MoveWalksWhereThePlayerFacesAndLookTurns()
	{
		PlayerPrefs.SetFloat("Sensitivity", 4);
		Play();
		Vector3 from = Fps.transform.position, forward = Fps.transform.forward;
		s.Execute("move 0 1");
		s.Execute("wait 1");
		// One second of full forward input moves about 4 units along the facing.
		Assert.InRange(Vector3.Dot(Fps.transform.position - from, forward), 3.8f, 4.2f);
		// The saved sensitivity scales the mouse axis: 22.5 x 4 turns the player 90 degrees right.
		s.Execute("look 22.5 0");
		Assert.Equal(1f, Vector3.Dot(Fps.transform.forward, Quaternion.Euler(0, 90, 0) * forward), 3);
		// The open shop hides the joystick.
		s.Execute("press ShopButton");
		var at = Fps.transform.position;
		s.Execute("wait 1");
		// With the shop open, movement stops completely.
		Assert.Equal(0f, (Fps.transform.position - at).magnitude, 3);
	}

	[Fact]
	public void AimFireKillsThenReloadAndSwitchWeapons()
	{
		Play();
		s.Execute("wait 20");
		s.Execute("aim zombie");
		s.Execute("press PrimaryFireButton");
		s.Execute("wait 2");
		s.Execute("release PrimaryFireButton");
		Assert.Contains("Label: 1\nLabel: killTexture", s.Screen());
		// Firing uses up the magazine below its 9979 rounds.
		Assert.True(Held.bulletsLeft < 9979);
		s.Execute("press ReloadButton");
		s.Execute("wait 3");
		// Reloading refills the magazine from the reserve, which shrinks.
		Assert.Equal(9979, Held.bulletsLeft);
		Assert.True(Held.ammo < 39916);
		s.Execute("press SwitchWeaponsButton");
		Assert.Equal(Constants.DefaultSecondaryWeapon, Lm.playerWeapons.currentWeapon);
		Assert.Contains("Label: 9979/39916", s.Screen());
	}

	[Fact]
	public void EscapeAndPauseButtonOpenThePauseMenu()
	{
		Play();
		s.Execute("key Escape");
		Assert.Contains("[Button] RESUME\n[Button] RESTART\n[Button] MAIN MENU", s.Screen());
		float left = Lm.stateRemainingTime;
		s.Execute("wait 3");
		// While paused the state timer doesn't move.
		Assert.Equal(left, Lm.stateRemainingTime);
		s.Execute("click RESUME");
		Assert.Equal(1f, Time.timeScale);
		s.Execute("press PauseButton");
		s.Execute("click MAIN MENU");
		Assert.Equal("menu", Application.loadedLevelName);
	}

	[Fact]
	public void WarmUpShopBuysAmmoUpgradeAndWeaponWithSavedCoins()
	{
		Play(5000, false);
		Assert.Contains("Label: ©5000", s.Screen());
		s.Execute("click Buy Ammo: ©20");
		// Buying ammo adds one magazine, 9979, to the 39916 reserve.
		Assert.Equal(39916 + 9979, Held.ammo);
		float damage = Held.damage;
		s.Execute("click ©500");
		Assert.True(Held.damage > damage);
		s.Execute("click rightArrow");
		s.Execute("click Buy for ©1500");
		// 5000 - 20 - 500 - 1500 leaves 2980.
		Assert.Contains("Label: ©2980", s.Screen());
		Assert.Equal(9, Lm.playerWeapons.currentWeapon);
		// The bought weapon, index 9, is held and saved as the equipped primary.
		Assert.Equal(9, PlayerPrefs.GetInt("EquippedPrimaryWeaponsIndex"));
	}

	[Fact]
	public void HealthPackButtonHealsAtHalfHealth()
	{
		Play();
		Fps.ApplyDamage(45);
		// 100 - 45 leaves 55, above half, so the button stays off; 10 more leaves 45 and turns it
		// on.
		Assert.False(On("HealthPackButton"));
		Fps.ApplyDamage(10);
		Assert.True(On("HealthPackButton"));
		s.Execute("press HealthPackButton");
		Assert.Equal(100f, Fps.hitPoints);
		// Healing to 100 uses up one saved pack, leaving 1.
		Assert.Equal(1, PlayerPrefs.GetInt("HealthPack"));
		Assert.False(On("HealthPackButton"));
	}

	[Fact]
	public void RepairButtonInTheRepairTriggerRestoresPiecesForScore()
	{
		Play();
		s.Execute("wait 28"); // a zombie of the first wave breaks this barrier for its 5 s
		s.Execute("goto RepairTrigger");
		Assert.True(On("RepairButton"));
		Assert.False(On("SwitchWeaponsButton"));
		var barrier = GameObject.Find("RepairTrigger").GetComponentInParent<BarrierManager>();
		// The zombie's attack leaves two pieces fallen.
		Assert.Equal(2, Fallen(barrier));
		s.Execute("press RepairButton");
		s.Execute("wait 2");
		Assert.Equal(100f, barrier.Health);
		Assert.Equal(0, Fallen(barrier));
		// The repair pays 20.
		Assert.Contains("Label: moneyTexture\nLabel: 20\n", s.Screen());
		// The joystick button saved as REPAIR (4 at first start) repairs too.
		barrier.DamageBarrier(60);
		s.Execute("key joystick button 4");
		// 60 damage leaves 40, so any repair by the joystick button lifts health above that.
		Assert.True(barrier.Health > 40f);
		s.Execute("goto Player Spawn Points");
		Assert.True(On("SwitchWeaponsButton"));
	}

	static int Fallen(BarrierManager b)
	{
		// A piece counts as fallen when its Rigidbody is no longer kinematic.
		return b.barriers.Count(p => !p.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void SetBarrierHealthKeepsAPieceAQuarter()
	{
		Play();
		var b = UnityEngine.Object.FindObjectOfType<BarrierManager>();
		// Falling health rounds the standing pieces up, rising health rounds them down.
		foreach (var step in new[] { new[] { 60, 1, 0 }, new[] { 10, 3, 0 }, new[] { 0, 4, 0 }, new[] { 30, 3, 1 }, new[] { 120, 3, 0 }, new[] { 100, 0, 1 } })
		{
			Assert.Equal(step[2] == 1, b.SetBarrierHealth(step[0]));
			Assert.Equal(step[1], Fallen(b));
		}
		Assert.Equal(100f, b.Health);
		// LevelManager keeps the same health under the barrier's id.
		Assert.Equal(100f, Lm.GetBarrierHealth(b.barrierId));
	}

	[Fact]
	public void UpdateButtonsFollowsStateShopPauseHealthAndRepairArea()
	{
		Play(0, false);
		string[] all = { "PauseButton", "ShopButton", "SkipButton", "HealthPackButton", "PrimaryFireButton", "SecondaryFireButton", "ReloadButton", "SwitchWeaponsButton", "RepairButton", "TalkButton" };
		// on lists the enabled buttons in the order of all.
		Func<string> on = () => string.Join(" ", all.Where(On));
		// With the shop open every button is off.
		Assert.Equal("", on());
		Lm.shopManager.isShopOn = false;
		Lm.UpdateButtons();
		Assert.Equal("PauseButton ShopButton ReloadButton SwitchWeaponsButton", on());
		Lm.levelState = LevelState.BetweenWaves;
		Fps.hitPoints = 50;
		Lm.UpdateButtons();
		// Between waves at 50 health, skip and health pack join the list.
		Assert.Equal("PauseButton ShopButton SkipButton HealthPackButton ReloadButton SwitchWeaponsButton", on());
		Lm.levelState = LevelState.PlayingWave;
		Lm.playerState = PlayerState.Alive;
		Lm.ToggleSwitchRepair(true);
		Fps.hitPoints = 51;
		Lm.UpdateButtons();
		// At 51 health the pack is off, and the repair area swaps switch-weapons for repair.
		Assert.Equal("PauseButton PrimaryFireButton SecondaryFireButton ReloadButton RepairButton", on());
		Lm.isPaused = true;
		Lm.UpdateButtons();
		Assert.Equal("", on());
	}

	[Fact]
	public void ApplyDamageHalvesWithArmourThenTakesTheModeMultiplier()
	{
		Play();
		// Mode, armour, hit points after 40 damage: armour halves 40 to 20, then TeamDeathmatch
		// halves again to 10 (90), ZombieInfection takes 0.4 (16, so 84), Deathmatch 0.5 (20, so
		// 80).
		foreach (var c in new[] { Tuple.Create(GameMode.Survival, false, 60f), Tuple.Create(GameMode.Survival, true, 80f),
			Tuple.Create(GameMode.TeamDeathmatch, true, 90f), Tuple.Create(GameMode.ZombieInfection, false, 84f), Tuple.Create(GameMode.Deathmatch, false, 80f) })
		{
			Fps.hitPoints = 100;
			Lm.gameMode = c.Item1;
			Lm.hasArmor = c.Item2;
			Fps.ApplyDamage(40);
			Assert.Equal(c.Item3, Fps.hitPoints);
		}
	}

	[Fact]
	public void ScoreUpdateRoundsUpAndDoublesWithDoubleScore()
	{
		Play();
		Lm.ScoreUpdate(12.3f, 1);
		Lm.hasDoubleScore = true;
		Lm.ScoreUpdate(12.3f, 1);
		s.Execute("wait 0.1");
		// 12.3 rounds up to 13, then doubled to 26, so the total is 39 in both coins and
		// experience.
		Assert.Contains("Label: moneyTexture\nLabel: 39\n", s.Screen());
		Assert.Equal(39, PlayerPrefs.GetInt("ExperiencePoints"));
	}
}
