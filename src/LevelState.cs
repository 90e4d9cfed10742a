/// <summary>
/// None means the client has never been synced. Wait is another name of None.
/// </summary>
public enum LevelState
{
	None = 0,
	WarmUp,
	PlayingWave,
	BetweenWaves,
	Paused,
	End,
	Wait = None
}
