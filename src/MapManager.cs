/*
 * Draws a minimap with icons for the current level. Awake loads the level's MapSizeData from
 * Resources, puts its texture on the map renderer and sizes the icons from the screen width.
 * LateUpdate turns the map with the look yaw and scrolls the texture to the player's tile. OnDGUI
 * draws icons for living other players, the hostage and rescue zone, the local player and the
 * flags while the player is Alive or Invulnerable. In every other case it hides the map.
 * DrawOnRadarGUI turns each world position into a scaled, rotated spot on the map and projects it
 * to the screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapManager : MonoBehaviour, IGUI {
	
	[HideInInspector] public Renderer mapRenderer;
	[HideInInspector] public GameObject hostage;
	[HideInInspector] public GameObject rescueZone;
	[HideInInspector] public MapSizeData mapSizeData;

	public Camera cam;
	public Texture2D enemyTexture, friendlyTexture, blueFlagTexture, redFlagTexture, hostageTexture, playerTexture, rescueZonTexture;
	public static MapManager instance;

	public Transform map;
	public FPSRigidBodyWalker FPSWalkerComponent;
	public SmoothMouseLook MouseLookComponent;
	
	public Texture2D textureToDraw;
	
	private Vector3 playerPosition;
	private Vector2 screenPoint;
	private Color alphaColor = Color.white;
	private float angle;
	private float distance;
	private float radarIconScreenRatio = 80f;
	private float radarPointSize;
	private float halfRadarPointSize;
	private float timeStarted;

	void Awake()
	{
		instance = this;
		mapRenderer = map.GetComponent<Renderer>();
		mapSizeData = Resources.Load<MapSizeData>("MapSizeData/level" + PlayerPrefs.GetInt("LevelToBeLoaded"));
		// A screen 1920 pixels wide gives icons of 24 pixels, so the half size is 12.
		radarPointSize = Screen.width / radarIconScreenRatio;
		halfRadarPointSize = radarPointSize / 2f;
		// In Deathmatch the rest of Awake still runs. OnDGUI then sees enabled as false and keeps
		// the map hidden.
		if (LevelManager.instance.gameMode == GameMode.Deathmatch)
		{
			mapRenderer.enabled = false;
			this.enabled = false;
		}
		mapRenderer.material.SetTexture("_MainTex", mapSizeData.mapTexture);
		GUIDrawer.Register(this);
		timeStarted = Time.time;
	}

	void OnDestroy()
	{
		GUIDrawer.Unregister(this);
	}

	void LateUpdate()
	{
		if (mapRenderer.enabled)
		{
			// Rolling the map around its z axis by the look yaw makes it turn with the view.
			map.localRotation = Quaternion.Euler(0f, 0f, MouseLookComponent.transform.localRotation.eulerAngles.y);
		}
	
		if (mapSizeData != null && mapRenderer.enabled)
		{
		mapRenderer.material.SetTextureOffset("_MainTex", mapSizeData.GetTile(FPSWalkerComponent.transform.position));
		}
	}

	public void OnDGUI()
	{
		if (this.enabled)
		{
			if(LevelManager.instance.playerState == PlayerState.Alive || LevelManager.instance.playerState == PlayerState.Invulnerable)
			{
				if (LevelManager.instance.gameMode != GameMode.Deathmatch)
				{
					// Icons appear only after 1.5 s. The map renderer is still switched on below
					// during that time.
					if (Time.time > timeStarted + 1.5f)
					{
						foreach (KeyValuePair<int, PlayerData> kvp in PlayerManager.me.playerData)
						{
							// Skips the local player and dead players.
							if (kvp.Value.ID != PhotonNetwork.player.ID && kvp.Value.alive)
							{
								if(LevelManager.instance.gameMode == GameMode.Deathmatch || kvp.Value.team != PlayerManager.GetTeam(PhotonNetwork.player.ID))
								{
									DrawOnRadarGUI(kvp.Value.transform.position, RadarPointType.Enemy);
								}
								else
								{
									DrawOnRadarGUI(kvp.Value.transform.position, RadarPointType.Friendly);
								}
							}
						}

						if (LevelManager.instance.gameMode == GameMode.HostageRescue)
						{
							if (rescueZone != null)
							{
								DrawOnRadarGUI(rescueZone.transform.position, RadarPointType.RescueZone);
							}
							if (hostage != null)
							{
								DrawOnRadarGUI(hostage.transform.position, RadarPointType.Hostage);
							}
						}
						
						DrawOnRadarGUI(transform.position, RadarPointType.Player);

						if((FlagManager.BlueFlag != null) && LevelManager.instance.gameMode == GameMode.CaptureTheFlag)
						{
							DrawOnRadarGUI(FlagManager.BlueFlag.transform.position, RadarPointType.BlueFlag);
						}
						
						if((FlagManager.RedFlag != null) && LevelManager.instance.gameMode == GameMode.CaptureTheFlag)
						{
							DrawOnRadarGUI(FlagManager.RedFlag.transform.position, RadarPointType.RedFlag);
						}
						
					}
					if (!mapRenderer.enabled)
					{
						mapRenderer.enabled = true;
					}
					// Returning here keeps the map visible. Every other path falls through and
					// hides it.
					return;
				}
			}
		}
		if (mapRenderer.enabled)
		{
            mapRenderer.enabled = false;
		}
	}

	private void DrawOnRadarGUI(Vector3 position, RadarPointType type)
	{
		playerPosition = FPSWalkerComponent.transform.position;

		// The height difference is saved before the positions are flattened and is used later for
		// icon fading.
		float distanceY = playerPosition.y - position.y;

		playerPosition.y = 0f;
		position.y = 0f;

		// Signed angle on the ground plane, measured from world +x.
		angle = Angle(Vector3.right, position - playerPosition);
		distance = Vector3.Distance(position, playerPosition);
		
		//Don't draw stuff outside the map since it looks weird
		if (distance < mapSizeData.distanceLimit)
		{
			// Rotates map.right by the angle around -map.forward and scales it by distance. This
			// puts the icon at the matching polar offset from the map centre before projecting it
			// through cam.
			screenPoint = cam.WorldToScreenPoint(map.position + (Quaternion.AngleAxis(angle, -map.forward) * (map.right * mapSizeData.scale * distance)));
			
			switch (type)
			{
				case RadarPointType.BlueFlag:
					textureToDraw = blueFlagTexture;
					break;
				case RadarPointType.RedFlag:
					textureToDraw = redFlagTexture;
					break;
				case RadarPointType.Enemy:
					textureToDraw = enemyTexture;
					break;
				case RadarPointType.Friendly:
					textureToDraw = friendlyTexture;
					break;
				case RadarPointType.Hostage:
					textureToDraw = hostageTexture;
					break;
				case RadarPointType.Player:
					textureToDraw = playerTexture;
					break;
				case RadarPointType.RescueZone:
					textureToDraw = rescueZonTexture;
					break;
			}
			// A height difference of 0 gives alpha 1, 6 units gives 0.5, and 7.2 or more is
			// clamped to 0.4.
			alphaColor.a = Mathf.Clamp(1f - (Mathf.Abs(distanceY) / 12f), 0.4f, 1f);
			GUI.color = alphaColor;
			// Screen points start at the bottom left and GUI rectangles at the top left, so y is
			// flipped. Both axes are offset by half the icon size to centre it.
			GUI.DrawTexture(new Rect(screenPoint.x - halfRadarPointSize, Screen.height - screenPoint.y - halfRadarPointSize, radarPointSize, radarPointSize), textureToDraw);
			// Resets the tint so later GUI drawing is not faded.
			GUI.color = Color.white;
		}
	}
	
	/// <summary>
	/// Vector3.Angle returns 0 to 180 degrees, and the sign of the cross product's y picks the
	/// side. With a = right, forward gives -90 and back gives +90. Parallel vectors give a y of 0,
	/// and Mathf.Sign(0) returns 1.
	/// </summary>
	public float Angle(Vector3 a, Vector3 b)
	{
		return Vector3.Angle(a, b) * Mathf.Sign(Vector3.Cross(a, b).y);
	}
}
