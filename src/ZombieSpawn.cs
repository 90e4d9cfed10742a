/// <summary>
/// The values run from -1 to 2 because SurvivalManager draws them with Random.Range by wave.
/// </summary>
public enum ZombieSpawn
{
	Jump = -1,
	Ground = 0,
	Climb = 1,
	Crawler = 2
}
