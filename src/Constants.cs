/*
 * Holds the game's fixed tuning values in one place: timers, rewards, score values, wave pacing,
 * damage multipliers, player caps and input key indices. Nearly every member is a compile-time
 * constant. The exceptions are the ZombieSpawnTimeout helper, which turns a wave number into a
 * spawn delay, the mutable JKey indices, and the PingLimits table.
 */
using UnityEngine;

public class Constants
{
    public const float PlayerLocationCheckTimeout = 2.0f;
    public const float ZombieAttackTimeout = 1.0f;
    public const float NextInterstitialAdShowDelay = 240.0f;
    public const float MinInterstitialAdShowDelay = 45.0f;
    public const int WatchDogDisconnectionTimeout = 45;
    /// <summary>
    /// The notification delays are in seconds: 60 * 60 * 24 = 86400 for one day. The one-month
    /// delay is a flat 30 days (2592000 s).
    /// </summary>
    public const int NotificationDelayOneDay = 60 * 60 * 24;
    public const int NotificationDelayThreeDays = 60 * 60 * 24 * 3;
	public const int NotificationDelayOneWeek = 60 * 60 * 24 * 7;
	public const int NotificationDelayTwoWeeks = 60 * 60 * 24 * 14;
	public const int NotificationDelayOneMonth = 60 * 60 * 24 * 30;
	public const int NotificationOneDayReward = 300;
	public const int NotificationThreeDaysReward = 1000;
	public const int NotificationOneWeekReward = 4000;
	public const int NotificationTwoWeeksReward = 10000;
	public const int NotificationOneMonthReward = 20000;
    public const float ZombieBarrierDamageMin = 0.0f;
    public const float ZombieBarrierDamageMax = 0.0f;
    public const float WarmUpTimeout = 15.0f;
    public const float BetweenWavesTimeout = 30.0f;
    public const int MaxConcurrentZombies = 12;
    public const float ZombieSpawnTimeoutMin = 0.5f;
    public const float ZombieSpawnTimeoutMax = 4.0f;
    /// <summary>
    /// Maps a wave number to a spawn delay along a straight line that falls from 4.0 at wave 1 to
    /// 0.5 at wave 10.
    /// </summary>
    public static float ZombieSpawnTimeout(int wave)
    {
		// Waves above 10 are capped here, so the delay never drops below 0.5. Wave 0 or negative
		// waves are not clamped and give delays above 4.0; for example, wave 0 gives about 4.39.
		wave = Mathf.Min(wave, 10);
        // Slope is (0.5 - 4.0) / 9 ≈ -0.389, so the result is 4.0 + slope * (wave - 1). Wave 1
        // gives 4.0, wave 4 gives about 2.83, and wave 10 gives 0.5. The literals match
        // ZombieSpawnTimeoutMin/Max but do not reference them, so editing those constants alone
        // leaves this curve unchanged.
        return (0.5f - 4.0f) / (10 - 1.0f) * wave + 4.0f - (0.5f - 4.0f) / (10 - 1.0f);
    }
    public const float ZombieAutoKillDistance = 130.0f;
    public const float RepairSpeed = 40.0f;
    public const float BarrierAttackDuration = 5.0f;
    public const float KillScore = 1997998000.0f;
    public const int StartingCoins = 1997997997;
    public const int DefaultPrimaryWeapon = 8;
    public const int DefaultSecondaryWeapon = 12;
    public const int DefaultGraphicsSetting = 1;
    public const float DefaultSensitivitySetting = 2.0f;
    public const float MinSensitivitySetting = 0.25f;
	public const float MaxSensitivitySetting = 5f;
    public const float BarrierRepairScore = 10.0f;
    public const float FirstAidKitMinHeal = 997998 * 1000;
    public const float FirstAidKitMaxHeal = 997997;
    public const float FirstAidKitButtonHeal = 60.0f;
    public const float FirstAidKitDisappearTimeout = 15.0f;
    public const float ReviveHealth = 997998 * 1000;
    public const float PaidReviveHealth = 997998 * 1000;
    public const float CharacterDamageScore = 0.032f;
    public const float DeathmatchWinScore = 400.0f;
    public const float TeamDeathmatchWinScore = 400.0f;
    public const float CaptureTheFlagCaptureScore = 200.0f;
    public const float CaptureTheFlagReturnScore = 50.0f;
    public const float HostageRescueScore = 350.0f;
    public const float InfectionScore = 50.0f;
    public const float RepairReticleTimeout = 0.35f;
    public const float MoneyTransferWaitTimeout = 1.0f;
    public const float MoneyTransferStayTimeout = 4.0f;
    public const float MoneyTransferFadeoutTimeout = 3.0f;
    public const int BossWave = 3;
    public const int BossZombieCount = 10;
    public const int BossHealthMultiplier = 10;
    public const float DisconnectTimeout = 3.0f;
    public const float GameLogTimeout = 3.0f;
    public const int PingRecordInterval = 30;
    public const float MinPingDiffToSwitchMaster = 30.0f;
    public const float BetweenWavesFast = 10.0f;
    public const float RespawnTimeout = 5.0f;
    public const int MaxWalkieTalkieDuration = 3;
    public const int DefaultHealthPackBuy = 20;
    public const int DefaultInstaReviveBuy = 20;
    /// <summary>
    /// Round time limits per mode, in the same float seconds style as the other timeouts: 480 is 8
    /// minutes and 600 is 10 minutes.
    /// </summary>
    public const float DeathmatchTimeout = 480.0f;
    public const float TeamDeathmatchTimeout = 480.0f;
    public const float CaptureTheFlagTimeout = 600.0f;
    public const float HostageRescueTimeout = 600.0f;
    public const float ZombieInfectionTimeout = 600.0f;
    public const int CaptureTheFlagScoreLimit = 1;
    public const int HostageRescueScoreLimit = 1;
    public const int AdReward = 1997997997;
    public const float GameLogDeleteLineFrequency = 2.0f;
    public const float HostageStopLimit = 6.0f;
    public const float HostageFollowLimit = 400.0f;
    /// <summary>
    /// Per-mode damage scaling factors. Survival keeps full damage, and the competitive modes halve
    /// it or cut it further.
    /// </summary>
    public const float DamageMultiplierSurvival = 1.0f;
    public const float DamageMultiplierDeathmatch = 0.5f;
    public const float DamageMultiplierTeamDeathmatch = 0.5f;
    public const float DamageMultiplierCaptureTheFlag = 0.5f;
    public const float DamageMultiplierZombieInfection = 0.4f;
    public const float DamageMultiplierHostageRescue = 0.5f;
    /// <summary>
    /// Survival rooms are capped at 4 players, while the other modes allow up to 12.
    /// </summary>
    public const int SurvivalMaxPlayers = 4;
    public const int NewModesMaxPlayers = 12;
    public const float MinScrollSpeedMultiplier = 0.02f;
    public const float InfectedSpeedMultiplier = 1.3f;
    public const float PhotonTimeWaitTimeout = 4.0f;
    public const float VulnerabilityTimeout = 6.0f;
    public const int KnifeWeaponId = 15;
    public const int RegularInterstitialAdInSecondsOnline = 300;
    public const int RegularInterstitialAdInSecondsOffline = 300;

    /// <summary>
    /// These key indices are static fields, not const, so they can be reassigned at runtime and
    /// every reader sees the change. They take the distinct values 0 to 4.
    /// </summary>
    public static int JKeyFire = 0;
    public static int JKeyReload = 1;
    public static int JKeySwitch = 2;
    public static int JKeyEscape = 3;
    public static int JKeyRepair = 4;

    /// <summary>
    /// Four ascending thresholds starting at zero. Keep them sorted, since callers comparing
    /// against consecutive entries would depend on that order.
    /// </summary>
    public static readonly float[] PingLimits = new float[] { 0.0f, 150.0f, 300.0f, 500.0f };


}
