/// <summary>
/// A player's states: alive, invulnerable, spectating, dead, end, dying, disconnected.
/// </summary>
public enum PlayerState
{
	Alive,
	Invulnerable,
	Spectating,
	Dead,
	End,
	Dying,
	Disconnect
}
