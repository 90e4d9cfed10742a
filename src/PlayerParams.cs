/// <summary>
/// Per-player value names, such as team, ready, kills, deaths, alive and ping.
/// </summary>
public enum PlayerParams
{
	ID,
	name,
	team,
	ready,
	outfit,
	flag,
	kills,
	deaths,
	busy,
	alive,
	isInvulneranble,
	ping
}
