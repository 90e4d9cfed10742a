/// <summary>
/// Horizontal alignments; CENTER is value zero, so it is the default.
/// </summary>
public enum HAlign
{
	CENTER,
	LEFT,
	RIGHT
}
