/// <summary>
/// Animator parameter names of the SWAT body.
/// </summary>
public static class SWATAnimStates
{
	public const string vx = "vx";
	public const string vy = "vy";
	public const string aim = "aim";
	public const string state = "state";
	public const string rifle_fire = "rifle_fire";
	public const string reload = "reload";
	public const string knife = "knife";
	public const string death = "death";
	public const string reaction = "reaction";
}
