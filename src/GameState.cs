/// <summary>
/// Results passed to LevelManager.EndGame as its winning team byte. Losed gives no winner.
/// </summary>
public static class GameState
{
	public const byte Losed = 0;
}
