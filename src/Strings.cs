/*
 * Central store of the fixed strings that other scripts look up by exact value: scene and
 * game-mode names, PlayerPrefs keys, Unity tags, prefab and animator names, option and joystick
 * keys, notification text, loading hints and ad network identifiers. Members are either const or
 * static readonly arrays, so there is no instance state and no call order. The value is what
 * matters, not the member name. Anything stored or looked up under a value is matched by the
 * string itself, so changing a value breaks that match while renaming a member does not.
 */
using UnityEngine;

public class Strings
{
	public const string LevelToBeLoaded = "LevelToBeLoaded";
	
	public const string MenuLevel = "menu";
	public const string LoadingLevel = "loading";
	public const string AsyncLevel = "level";
	public const string CustomizeLevel = "customize";
	
	public const string ModeSurvival = "mode_survival";
	public const string ModeCaptureTheFlag = "mode_capture_the_flag";
	public const string ModeDeathmatch = "mode_deathmatch";
	public const string ModeTeamDeathmatch = "mode_team_deathmatch";
	public const string ModeHostageRescue = "mode_hostage_rescue";
	public const string ModeZombieInfection = "mode_zombie_infection";
	
	/// <summary>
	/// Entries are read by position. There are 11, at indices 0 to 10, so inserting or reordering
	/// shifts every later index, and any stored index then names a different outfit. Static
	/// readonly fixes only the array reference; any script can still reassign its elements.
	/// </summary>
	public static readonly string[] PKeyOutfits = new string[] {
		"OutfitDefault",
		"OutfitBlue",
		"OutfitBlueDigital",
		"OutfitBlueUrban",
		"OutfitDigital",		
		"OutfitGreen",
		"OutfitGreenDark",
		"OutfitGreenDigital",
		"OutfitGreenLight",
		"OutfitRed",
		"OutfitUrban"
	};
	
	public const string AppId = "counter_assault";
	public const string PhotonNetworkAppId = "YOUR_PHOTON_APP_ID";
	
	//Player Prefs Keys
	public const string PKeyEquippedPrimaryShopIndex = "EquippedPrimaryShopIndex";
	/// <summary>
	/// The stored key is the string value. Existing saves survive renaming a member but not
	/// changing its value.
	/// </summary>
	public const string PKeyEquippedPrimaryWeaponsIndex = "EquippedPrimaryWeaponsIndex";
	
	public const string PKeyEquippedSecondaryShopIndex = "EquippedSecondaryShopIndex";
	public const string PKeyEquippedSecondaryWeaponsIndex = "EquippedSecondaryWeaponsIndex";
	
	public const string PKeyCoins = "Coins";
	public const string PKeyExperiencePoints = "ExperiencePoints";
	
	public const string PKeyIsSinglePlayer = "IsSinglePlayer";
	
	public const string PKeyRemoveAds = "RemoveAds";
	public const string PKeyDoubleScore = "DoubleScore";
	/// <summary>
	/// The key value differs from the member name, as it also does for PKeyStartAtMaxWave. Saved
	/// data is found under the value shown, not the name.
	/// </summary>
	public const string PKeyInstantRevive = "InstaRevive";
	public const string PKeyHealthPack = "HealthPack";
	public const string PKeyArmor = "Armor";
	public const string PKeyPiercingBullet = "PiercingBullet";
	
	public const string PKeyLastAdShown = "LastAdShown";
	public const string PKeyCoinToGive = "CoinToGive";
	
	public const string PKeyNotificationID = "NotificationID";
	
	public const string PKeyLastNotification = "LastNotification";
	
	public const string PKeyMaxWave = "MaxWave";
	public const string PKeyStartAtMaxWave = "StartMaxWave";
	
	public const string PKeySelectedOutfit = "SelectedOutfit";
	public const string PKeyFlag = "Flag";
	public const string PKeyGameMode = "GameMode";
	
	public const string PKeyBuyOutfit = "BuyOutfit";
	
	//Tags
	public const string TagZombie = "Zombie";
	/// <summary>
	/// Tag strings must also be defined in the project's tag list. Unity's tag lookups report an
	/// error for a tag that is not defined there.
	/// </summary>
	public const string TagPlayer = "Player";
	public const string TagPlayerContainer = "PlayerContainer";
	public const string TagBreakTrigger = "BreakTrigger";
	public const string TagRepairTrigger = "RepairTrigger";
	public const string TagFirstAidKit = "FirstAidKit";
	
	/// <summary>
	/// These are ten names at indices 0 to 9, while the boss array below has two. A random pick
	/// must use the Length of the array it indexes.
	/// </summary>
	public static readonly string[] ZombiePrefabNames = new string[] {
		"ZombieDerrick",
		"ZombieFuz",
		"ZombieGirlScout",
		"ZombieGirlZombie",
		"ZombieJill",
		"ZombieMortimer",
		"ZombieRockstar",
		"ZombieSurvivor",
		"ZombieYaku",
		"ZombieZombie"
	};
	
	public static readonly string[] ZombieBossPrefabNames = new string[] {
		"ZombieAlien",
		"ZombieMutant"
	};
	
	/// <summary>
	/// Animator parameter names are not checked at compile time. Setting a parameter the controller
	/// lacks only logs a warning at run time.
	/// </summary>
	public const string AnimParamRipOff = "ripoff";
	public const string AnimParamAttack = "attack";
	public const string AnimParamState = "state";
	public const string AnimParamDeath = "death";
	public const string AnimParamReaction = "reaction";
	
	//Settings
	public const string OptIsSoundOn = "IsSoundOn";
	public const string OptIsMusicOn = "IsMusicOn";
	public const string OptIsJoystickOn = "IsJoystickOn";
	public const string OptSensitivity = "Sensitivity";
	public const string OptGraphicsSetting = "GraphicsSetting";
	public const string OptPlayerName = "PlayerName";
	
	public const string JKeyFire = "JKeyFire";
	public const string JKeyReload = "JKeyReload";
	public const string JKeySwitch = "JKeySwitch";
	public const string JKeyEscape = "JKeyEscape";
	public const string JKeyRepair = "JKeyRepair";
	
	//Notifications
	public const string NotificationOneDayID = "NotificationOneDay";
	public const string NotificationThreeDaysID = "NotificationThreeDays";
	public const string NotificationOneWeekID = "NotificationOneWeek";
	public const string NotificationTwoWeeksID = "NotificationTwoWeeks";
	public const string NotificationOneMonthID = "NotificationOneMonth";
	
	/// <summary>
	/// Ten titles at indices 0 to 9. An integer Random.Range(0, Length) covers them all because its
	/// upper bound is exclusive.
	/// </summary>
	public static readonly string[] NotificationTitles = new string[]
	{
		"Zombies missed your bullets!",
		"Zombies overran the city! We need you!",
		"Walking deads invaded the city!",
		"Zombie plague wiped out your friends!",
		"Join your friends making a last stand!",
		"Zombies are rising! Gear up and fight!",
		"Fight against zombies is still going on!",
		"Your beloved city is in ruins!",
		"Your friends are under attack!",
		"Get yourself together and start killing!"
	};
	
	//Hints
	public static readonly string[] Hints = new string[]
	{
		"Watch a video to revive",
		"Don't forget to buy ammo!",
		"Repair barriers to earn credits",
		"Buy Health Pack to heal yourself",
		"Watch a video to earn free credits",
		"Repair barriers to keep zombies out",
		"Disable audio for better performance",
		"Press >> button to fast forward breaks",
		"Zombies get more powerful on each wave",
		"Buy Double Score to earn double credits",
		"You can set look sensitivity from options",
		"Buy Instant Revive Pack to revive instantly",
		"Use a joystick for better gaming experience",
		"Check your connection quality for Co-op Play",
		"Upgrade your weapons to kill powerful zombies",
		"Shoot zombies in the head to kill them faster",
		"Kill zombies in the air to get double credits",
		"Switch to your weapon when you are out of ammo",
		"Lower graphics settings for better performance",
		"Check updates frequently to get new game modes",
		"You can't join waves higher than your XP level"
	};
	
	//Animation
	public const string AnimNameAttack = "zombie_attack_2";
	/// <summary>
	/// Base Layer is the name Unity gives an Animator controller's first layer. A full state path
	/// joins it to a state name with a dot, as in Base Layer.zombie_attack_2.
	/// </summary>
	public const string AnimLayerBase = "Base Layer";
	
	//Ad Report
	public const string adcolonyAndroidAppId = "YOUR_ADCOLONY_ANDROID_APP_ID";
	public const string adcolonyIOSAppId = "";
	
	/// <summary>
	/// Android and iOS values sit in separate constants, so the caller chooses the one for its
	/// platform.
	/// </summary>
	public const string adcolonyAndroidVideoId = "YOUR_ADCOLONY_ANDROID_VIDEO_ZONE_ID";
	public const string adcolonyIOSVideoId = "";
	
	public const string adcolonyAndroidRewardId = "YOUR_ADCOLONY_ANDROID_REWARD_ZONE_ID";
	public const string adcolonyIOSRewardId = "";
	
	public const string admobAndroidBannerId = "YOUR_ADMOB_ANDROID_BANNER_ID";
	public const string admobAndroidInterstitialId = "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";
	
	public const string admobIOSBannerId = "YOUR_ADMOB_IOS_BANNER_ID";
	public const string admobIOSInterstitialId = "YOUR_ADMOB_IOS_INTERSTITIAL_ID";
	
	public const string heyzapAppId = "YOUR_HEYZAP_APP_ID";
}
