/// <summary>
/// Radar point kinds: enemy, friendly, rescue zone, hostage, player, both flags.
/// </summary>
public enum RadarPointType
{
	Enemy,
	Friendly,
	RescueZone,
	Hostage,
	Player,
	BlueFlag,
	RedFlag
}
