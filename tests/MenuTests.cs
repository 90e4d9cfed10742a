/*
 * Tests of the main menu and the screens it opens, each driving a Session with text commands and
 * checking what it shows, PlayerPrefs and files saved in the test's folder. xUnit makes a new
 * instance of the class for each test, so the dir field gives each test its own temporary folder,
 * and Dispose removes it afterwards. Menu must run before Run or s.Screen, since s is null until
 * it does; XpLevels alone never calls it and touches only Utility. A second Session on the same
 * folder stands for a restart, so saved prefs carry over.
 */
using System;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class MenuTests : IDisposable
{
	/// <summary>
	/// A random GUID in the name keeps the folders of separate tests and runs apart.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "menu-" + Guid.NewGuid().ToString("N"));
	Session s;

	// The menu of a player who skipped the intro for good, with the given coins.
	void Menu(int coins = 0)
	{
		Directory.CreateDirectory(dir);
		// The file holds tab-separated lines of a tag, a key and a value; Menu(2000) writes i,
		// Coins, 2000 as its second line. SkipIntro set to 1 takes the session past the intro,
		// which is why one second of waiting is enough to reach the menu.
		File.WriteAllText(Path.Combine(dir, "prefs.txt"), "i\tSkipIntro\t1\ni\tCoins\t" + coins + "\n");
		s = new Session(dir, 1);
		Run("wait 1");
	}

	/// <summary>
	/// Joins the output of every command in order, so a check can look for text printed by any
	/// step, as the purchase failure message is looked for below.
	/// </summary>
	string Run(params string[] commands)
	{
		string o = "";
		foreach (var c in commands) o += s.Execute(c);
		return o;
	}

	/// <summary>
	/// The existence check matters for XpLevels, which never creates the folder.
	/// </summary>
	public void Dispose() { if (Directory.Exists(dir)) Directory.Delete(dir, true); }

	[Fact]
	public void SoloTileLoadsItsLevelThroughTheLoadingScreen()
	{
		Menu();
		Run("click OFFLINE - MOD jdoe");
		Assert.Contains("Label: Continue from (Wave 1)", s.Screen());
		Run("tap 34 2.3", "click levelTextures3");
		// The click leads to the loading scene first, not straight to the level.
		Assert.Equal("loading", Application.loadedLevelName);
		Assert.Contains("TextMesh: ", s.Screen());
		// GameMode is read with a default of 9 so that a missing key cannot pass as the expected
		// 0.
		Assert.Equal(new[] { 2, 0, 0 }, new[] { PlayerPrefs.GetInt("LevelToBeLoaded"), PlayerPrefs.GetInt("StartMaxWave"), PlayerPrefs.GetInt("GameMode", 9) });
		// Three seconds of simulated time are enough for the loading screen to move on to level2,
		// whose manager is then alive.
		Run("wait 3");
		Assert.Equal("level2", Application.loadedLevelName);
		Assert.NotNull(SurvivalManager.me);
	}

	[Fact]
	public void OptionsAreSavedAndApplied()
	{
		Menu();
		Run("click optionsIcon", "tap 21.5 7.5", "tap 21.5 9.5", "slide 3.5", "click HIGH", "click BACK");
		// The taps leave both sound and music off and the slider sets sensitivity to 3.5; HIGH
		// maps to graphics setting and quality level 2.
		Assert.Equal(new[] { 0, 0, 2 }, new[] { PlayerPrefs.GetInt("IsSoundOn"), PlayerPrefs.GetInt("IsMusicOn"), PlayerPrefs.GetInt("GraphicsSetting") });
		Assert.Equal(3.5f, PlayerPrefs.GetFloat("Sensitivity"));
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		// With sound and music off, neither the music source nor the first zombie source is
		// playing.
		Assert.False(MenuManager.me.musicAS.isPlaying || MenuManager.me.zombieAS[0].isPlaying);
		// Escape leaves the options without saving the slider, and quits from the main menu.
		Run("click optionsIcon", "slide 1", "key Escape");
		Assert.Contains("[Button] OFFLINE - MOD jdoe", s.Screen());
		// The slider was moved to 1 before Escape, yet the stored value is still the 3.5 saved
		// earlier with BACK.
		Assert.Equal(3.5f, PlayerPrefs.GetFloat("Sensitivity"));
		// A second Escape, now on the main menu, quits the application.
		Assert.Contains("Application.Quit", Run("key Escape"));
	}

	[Fact]
	public void JoystickSetupBindsFiveButtons()
	{
		Menu();
		Run("click optionsIcon", "tap 21.5 11.5", "click JOY SETUP");
		// Buttons 5 to 9 are pressed in order and bound in that order, so Fire gets 5 and Escape
		// gets 9.
		for (int b = 5; b < 10; b++) Run("key joystick button " + b);
		Assert.Contains("Joystick setup has been completed.", s.Screen());
		Assert.Equal(new[] { 5, 6, 7, 8, 9 }, new[] { PlayerPrefs.GetInt("JKeyFire"), PlayerPrefs.GetInt("JKeyReload"),
			PlayerPrefs.GetInt("JKeySwitch"), PlayerPrefs.GetInt("JKeyRepair"), PlayerPrefs.GetInt("JKeyEscape") });
		// Escape from a second joystick setup returns to the preferences page rather than closing
		// the options.
		Run("click OK", "click JOY SETUP", "key Escape");
		Assert.Contains("Label: PREFERENCES", s.Screen());
	}

	[Fact]
	public void ShopBuysEquipsAndUpgradesWeapons()
	{
		Menu(2000);
		// With 2000 coins, the 500 paid first and the 1500 weapon bought next leave exactly 0, the
		// balance checked below.
		Run("click shopIcon", "click ©500", "click rightArrow", "click Buy for ©1500");
		Assert.Contains("Label: ©0", s.Screen());
		Assert.Contains("[Button-disabled] IN INVENTORY", s.Screen());
		Assert.Equal(new[] { 1, 9 }, new[] { PlayerPrefs.GetInt("EquippedPrimaryShopIndex"), PlayerPrefs.GetInt("EquippedPrimaryWeaponsIndex") });
		var saved = WeaponAttributes.Load();
		// The first payment upgraded the first primary weapon, and that upgrade is already in the
		// saved weapon file.
		Assert.Equal(40f, saved.PrimaryWeapons[0].Damage);
		Assert.True(saved.PrimaryWeapons[1].IsOwned);
		Run("click rightArrow", "click Buy for ©3000");
		// The next weapon costs 3000, so with 0 coins the shop shows the shortfall instead of
		// buying.
		Assert.Contains("YOU HAVE: ©0 YOU NEED: ©3000", s.Screen());
	}

	[Fact]
	public void RewardAdGivesTwoHundredCoins()
	{
		Menu();
		Run("click shopIcon", "click rightArrow", "click EARN FREE ©200");
		Assert.Contains("Label: ©200", s.Screen());
		Assert.Equal(200, PlayerPrefs.GetInt("Coins"));
		// Offline every ad fetch fails: the button is never offered.
		s = new Session(dir, 1) { Offline = true };
		// The two-second wait gives the failing ad fetch time to finish before the screen is read.
		Run("wait 1", "click shopIcon", "click rightArrow", "wait 2");
		Assert.DoesNotContain("EARN FREE", s.Screen());
	}

	[Fact]
	public void ProductsAreListedAndBillingAnswersUnpaid()
	{
		Menu(100);
		var o = Run("click shopIcon", "click MISC", "click BUY removeads");
		Assert.Contains("Purchase Failed", o);
		Assert.Contains("YOUR PURCHASE HAS FAILED.", s.Screen());
		Run("click OK");
		// The failed purchase leaves both the ad flag and the 100 coins from Menu(100) as they
		// were.
		Assert.Equal(0, PlayerPrefs.GetInt("RemoveAds"));
		Assert.Equal(100, PlayerPrefs.GetInt("Coins"));
	}

	[Fact]
	public void PurchaseStateGatesTheShop()
	{
		Menu();
		Run("click shopIcon", "click MISC", "click rightArrow", "click rightArrow", "click BUY doublescore", "key Escape");
		Assert.Contains("[Button] BUY doublescore", s.Screen());
		// The first BUY, closed with Escape, left the button in place; TestPurchase then completes
		// the purchase and the short wait lets the game handle it before the screen is read.
		GoogleIAB.TestPurchase("doublescore");
		Run("wait 0.1");
		Assert.Contains("THANK YOU FOR YOUR PURCHASE. YOUR SCORE WILL BE DOUBLED", s.Screen());
		Assert.DoesNotContain("[Button] BUY doublescore", s.Screen());
		Run("click OK");
		Assert.Contains("[Button-disabled] ALREADY BOUGHT", s.Screen());
		Assert.Equal(1, PlayerPrefs.GetInt("DoubleScore"));
	}

	[Fact]
	public void CustomiseOutfitsFlagAndName()
	{
		Menu();
		Run("click shopIcon", "click MISC", "click leftArrow", "click BROWSE", "click rightArrow");
		Assert.Equal("customize", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("SelectedOutfit"));
		Run("click rightArrow", "tap 35 12", "click editIcon", "type Rambo", "key Return");
		Assert.Equal(1, PlayerPrefs.GetInt("SelectedOutfit"));
		Assert.Equal(64, PlayerPrefs.GetInt("Flag"));
		Assert.Equal("Rambo", PlayerPrefs.GetString("PlayerName"));
		// The shop left open for this scene pays nothing for a reward ad watched elsewhere.
		Mivalix.Ads.AdManager.ShowRewarded();
		Run("wait 0.1");
		Assert.Equal(0, PlayerPrefs.GetInt("Coins"));
		Run("click BUY");
		Assert.Contains("Label: Camouflage", s.Screen());
		Assert.Contains("[Button] BUY outfit", s.Screen());
		// A visit to the shop from the menu keeps the chosen outfit.
		Run("click BACK", "click shopIcon", "click BACK");
		Assert.Equal(1, PlayerPrefs.GetInt("SelectedOutfit"));
	}

	[Fact]
	public void DeliveredNotificationPaysOnce()
	{
		Menu();
		Run("pause");
		// Pausing schedules five notifications and resuming removes all of them.
		Assert.Equal(5, EtceteraAndroid.Scheduled.Count);
		Run("resume");
		Assert.Equal(0, EtceteraAndroid.Scheduled.Count);
		Run("pause", "notify", "resume");
		// A notification delivered while paused shows its 300-coin reward once the game resumes.
		Assert.Contains("WE MISSED YOU! HERE IS   ©300", s.Screen());
		Run("click OK", "pause", "resume");
		// Coins are 300, not 600, after the extra pause and resume, so the same notification was
		// not paid twice.
		Assert.Equal(300, PlayerPrefs.GetInt("Coins"));
		// Notifications scheduled at quit wait for the next start, which reads the tapped one once.
		Run("quit");
		s = new Session(dir, 1);
		// The notify comes before the first wait, so the new start already finds the notification
		// tapped.
		Run("notify", "wait 1");
		Assert.Contains("WE MISSED YOU! HERE IS   ©300", s.Screen());
		s = new Session(dir, 1);
		Run("wait 1");
		// This third start finds no tapped notification: 600 is 300 from the paused run plus 300
		// from the second start.
		Assert.Equal(600, PlayerPrefs.GetInt("Coins"));
	}

	[Fact]
	public void RatePromptAndOfflineServices()
	{
		Menu();
		Assert.DoesNotContain("Review prompt", Run("wait 0.5"));
		// Menu already waited one second, so the prompt appears between 1.5 and 2.5 seconds of
		// simulated time, not before.
		Assert.Contains("Review prompt: Have fun with the game?", Run("wait 1"));
		// A real one-second sleep, unlike the simulated waits, gives work on other threads
		// wall-clock time before the next checks.
		System.Threading.Thread.Sleep(1000);
		Run("wait 1");
		Assert.False(GameObject.Find("AdNetAds").GetComponent<AdNetAds>().adLoaded);
		Assert.False(PlayerPrefs.HasKey("NetworkRegion"));
		Assert.Equal(120, Mivalix.Ads.AdManager.minInterstitialDisplayPeriodInSec);
		// No banner: the big buttons sit 4 rows lower.
		Assert.Equal(16.5f * DGUI.GridHeight, GUI.Controls.First(c => c.Text == "OFFLINE - MOD jdoe").Rect.y);
	}

	[Fact]
	public void XpLevels()
	{
		// 277 XP is still level 1 and 278 is level 2, matching LevelToXP(1); 834 matches 1112
		// minus 278, the XP span of level 2, which 300 falls in.
		Assert.Equal(new[] { 1, 2, 278, 1112, 834 }, new[] { Utility.XPToLevel(277), Utility.XPToLevel(278), Utility.LevelToXP(1), Utility.LevelToXP(2), Utility.LevelUp(300) });
		Assert.Equal(0f, Utility.CurrentXPLevelUpRatio(0));
		// 695 lies halfway between 278 and 1112, the values of LevelToXP(1) and LevelToXP(2),
		// hence a ratio of 0.5.
		Assert.Equal(0.5f, Utility.CurrentXPLevelUpRatio(695));
	}

	[Fact]
	public void WeaponAttributesLoadAndMerge()
	{
		Menu();
		var save = Path.Combine(dir, "weapons.xml");
		// With the save removed, Load builds the default set of three primary and two secondary
		// weapons and writes it to disk.
		File.Delete(save);
		var first = WeaponAttributes.Load();
		Assert.True(File.Exists(save));
		Assert.Equal(new[] { 3, 2 }, new[] { first.PrimaryWeapons.Count, first.SecondaryWeapons.Count });
		Assert.Equal(160f, first.MaxDamage);
		File.WriteAllText(save, File.ReadAllText(save).Replace("<Name>Shotgun</Name>", "<Name>Old</Name>").Replace("<Price>1500</Price>", "<Price>1</Price>")
			.Replace("<IsOwned>false</IsOwned>", "<IsOwned>true</IsOwned>").Replace("<Damage CurrentLevel=\"0\">", "<Damage CurrentLevel=\"1\">"));
		// Each Replace changes every match, so all weapons are now owned at damage level 1; the
		// reload keeps that state but takes the Shotgun name and 1500 price from the defaults,
		// giving damage 80.
		var shotgun = WeaponAttributes.Load().PrimaryWeapons[1];
		Assert.Equal("Shotgun 1500 True 80", shotgun.Name + " " + shotgun.Price + " " + shotgun.IsOwned + " " + shotgun.Damage);
		// The merged result is written back, so the file has the default name again.
		Assert.Contains("<Name>Shotgun</Name>", File.ReadAllText(save));
	}
}
