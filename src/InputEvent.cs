/// <summary>
/// Four input states; Down is value zero, so it is the default.
/// </summary>
public enum InputEvent
{
	Down,
	Up,
	On,
	Canceled
}
