/// <summary>
/// Stored as int under "GameMode". Standard and ZombieSurvival are other names of Survival.
/// </summary>
public enum GameMode
{
	Survival = 0,
	Deathmatch,
	TeamDeathmatch,
	CaptureTheFlag,
	ZombieInfection,
	HostageRescue,
	Standard = Survival,
	ZombieSurvival = Survival
}
