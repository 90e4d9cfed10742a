/*
 * Prepares a level scene for play. Awake exposes the scene's directional light through a static
 * field, activates and static-batches the level root, and then additively loads the scene for the
 * game mode stored in PlayerPrefs.
 */
using UnityEngine;

public class ManagerLoader : MonoBehaviour
{
	public GameObject levelRoot;
	
	[HideInInspector]
	public static Transform directionalLightTransform;
	public Transform directionalLight;
	
	private bool done = false;
	private GameMode gameMode;
	

	private void Awake()
	{
		directionalLightTransform = directionalLight.transform;
		
		// GameMode reads as 0 when unset, and a value that no case matches loads no mode scene.
		gameMode = (GameMode)PlayerPrefs.GetInt("GameMode");
		
		levelRoot.SetActive(true);
		StaticBatchingUtility.Combine(levelRoot);
		
		switch (gameMode)
		{
			case GameMode.CaptureTheFlag:
			Application.LoadLevelAdditive("mode_capture_the_flag");
			break;
			
			case GameMode.Deathmatch:
			Application.LoadLevelAdditive("mode_deathmatch");
			break;
			
			case GameMode.HostageRescue:
			Application.LoadLevelAdditive("mode_hostage_rescue");
			break;
			
			case GameMode.Survival:
			Application.LoadLevelAdditive("mode_survival");
			break;
			
			case GameMode.TeamDeathmatch:
			Application.LoadLevelAdditive("mode_team_deathmatch");
			break;
			
			case GameMode.ZombieInfection:
			Application.LoadLevelAdditive("mode_zombie_infection");
			break;
		}
	}
}
