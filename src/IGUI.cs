/// <summary>
/// A contract of one method, OnDGUI, taking no arguments and returning nothing.
/// </summary>
public interface IGUI
{
	void OnDGUI();
}
