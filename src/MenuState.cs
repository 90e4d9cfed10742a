/// <summary>
/// Fifteen menu states; Menu has value zero, so it is the default.
/// </summary>
public enum MenuState
{
	Menu,
	Options,
	ModeSelection,
	SinglePlayLevelSelection,
	MultiPlayLevelSelection,
	FetchingRoomList,
	CounterSelection,
	ConnectingToLobby,
	Connecting,
	ConnectionFail,
	ServerIssues,
	JoinFail,
	Shop,
	Buy,
	JoystickSetup
}
