/// <summary>
/// Vertical alignment values; CENTER, being 0, is the default value.
/// </summary>
public enum VAlign
{
	CENTER,
	TOP,
	BOTTOM
}
