/// <summary>
/// Fits in a byte: team byte 1 is red, 2 blue, and 0 means no team.
/// </summary>
public enum Team
{
	None = 0,
	Red = 1,
	Blue = 2,
	Random = 3
}
