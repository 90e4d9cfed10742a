/*
 * Shows a connection-quality icon in the bottom-left corner during multiplayer, picked from
 * connectionTextures by the latest ping passed to SetStatus.
 */
using UnityEngine;

public class ConnectionManager : MonoBehaviour, IGUI
{
	public Texture2D[] connectionTextures;
	
	int textureIndex = 3;
	
	void Awake ()
	{
		GUIDrawer.Register(this);
	}
	
	void OnDestroy ()
	{
		GUIDrawer.Unregister(this);
	}
	
	public void OnDGUI ()
	{
		if (!LevelManager.instance.isSinglePlayer)
		{
			var width = DGUI.GridWidth * 2;
			
			GUI.DrawTexture(new Rect(DGUI.GridWidth * 0.5f, DGUI.GridHeight * 19.75f - width, width, width), connectionTextures[textureIndex]);
		}
	}
	
	public void SetStatus (float ping)
	{
		// Higher ping picks a lower index; any ping at or below PingLimits[1] keeps index 3.
		textureIndex = 3;
		if (ping > Constants.PingLimits[1] && ping <= Constants.PingLimits[2])
		{
			textureIndex = 2;
		}
		else if (ping > Constants.PingLimits[2] && ping <= Constants.PingLimits[3])
		{
			textureIndex = 1;
		}
		else if (ping > Constants.PingLimits[3])
		{
			textureIndex = 0;
		}
	}
}
