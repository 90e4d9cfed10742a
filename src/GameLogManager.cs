/*
 * Keeps a rolling text log: AddText appends newline-ended lines, Update removes the oldest line at
 * a paced interval, and OnDGUI draws what remains while gameplay is shown.
 */
using UnityEngine;

public class GameLogManager : MonoBehaviour, IGUI
{
	public static GameLogManager me;

	public GUISkin skin;
	
	private string gameLogText = string.Empty;
	private float lastDeleted;
	
	void Awake()
	{
		me = this;

		lastDeleted = Time.time;	
		
		GUIDrawer.Register(this);
	}
	void OnDestroy()
	{
		GUIDrawer.Unregister(this);
	}
	void Update()
	{
		// The wait between deletions is 4/(length+1) seconds clamped between
		// GameLogDeleteLineFrequency and GameLogTimeout, so a longer log empties faster; a
		// 3-character log gives 1 second before clamping.
		if(Time.time - lastDeleted > Mathf.Clamp(4f / (gameLogText.Length + 1), Constants.GameLogDeleteLineFrequency, Constants.GameLogTimeout))
		{
			if(gameLogText.Length > 0)
			{
				lastDeleted = Time.time;
				DeleteLineFromGameLog();
			}
		}
	}
	void DeleteLineFromGameLog()
	{
		int index = gameLogText.IndexOf("\n");
		if(index != -1)
		{
			if(gameLogText.Length > index)
				gameLogText = gameLogText.Substring(index + 1);
		}
	}
	public void OnDGUI()
	{
		GUI.skin = skin;
		
		GUI.skin.customStyles[4].fontSize = DGUI.FontSizeXLarge;
		GUI.color = new Color(1f, 1f, 1f, 0.5f);
		
		if(gameLogText.Length > 0)
		{
			if(LevelManager.instance.levelState != LevelState.End && LevelManager.instance.levelState != LevelState.Paused && LevelManager.instance.isPaused == false && LevelManager.instance.shopManager.isShopOn == false)
				GUI.Label(DGUI.Rect(14, 3.5f, 25.5f, 6f, DGUI.HAlign.LEFT), gameLogText, skin.customStyles[4]);
		}
		
		GUI.color = new Color(1f, 1f, 1f, 1f);
	}
	public void AddText(string text)
	{
		// New text resets the deletion clock.
		lastDeleted = Time.time;
		
		gameLogText += text + "\n";
	}
	public void ClearLog()
	{
		gameLogText = string.Empty;
	}
}
