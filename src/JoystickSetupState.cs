/// <summary>
/// Fire, Reload, Switch, Repair and Escape, then Complete, valued zero to five.
/// </summary>
public enum JoystickSetupState
{
	Fire,
	Reload,
	Switch,
	Repair,
	Escape,
	Complete
}
