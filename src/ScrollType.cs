/// <summary>
/// Scroll kinds None, Filters, Rooms, Buy and Mode; None is the default.
/// </summary>
public enum ScrollType
{
	None,
	Filters,
	Rooms,
	Buy,
	Mode
}
