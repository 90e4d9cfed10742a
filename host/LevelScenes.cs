/*
 * Registers twelve level scenes and six mode scenes with Engine as builder callbacks, after
 * building the shared prefabs and resources once. The prefabs kept in the static fields are handed
 * to every LevelManager a mode scene builds, so RegisterResources must have run first, which
 * Register does before anything else. Every level uses one square layout centered on the origin:
 * player spawns near the middle, barriers 10 units out on each side, zombie climb and jump points
 * at 20 and zombie spawns at 30, with the zombie points turned toward the center.
 */
using UnityEngine;

// Builds the level scenes ("level0".."level11", one plain layout), the six additive mode scenes
// and the prefabs and resources the level scripts load.
public static class LevelScenes
{
	// Barrier pieces sit on Ignore Raycast (2) so shots over them reach the zombies; the triggers stay on
	// Default (FPSPlayer makes layer 8 ignore layers 2 and 9-13).
	public const int GroundLayer = 0, PieceLayer = 2, RescueZoneLayer = 29;
	/// <summary>
	/// BuildMode creates one object per name, each with an EasyButton.
	/// </summary>
	static readonly string[] ButtonNames = { "PauseButton", "ShopButton", "SkipButton", "HealthPackButton",
		"PrimaryFireButton", "SecondaryFireButton", "ReloadButton", "SwitchWeaponsButton", "RepairButton", "TalkButton" };

	/// <summary>
	/// Set by RegisterResources and read by BuildMode; they stay null until Register has run.
	/// </summary>
	static GameObject singleFPS, firstAidKit;
	static GameObject[] zombies, bossZombies;

	public static void Register()
	{
		RegisterResources();
		for (int i = 0; i < 12; i++)
		{
			// A per-iteration copy. The lambdas capture variables, and the for loop's i is a
			// single variable, so capturing it would make every level scene build with the value
			// 12 that i holds when the loop ends.
			int level = i;
			Engine.RegisterScene("level" + level, () => BuildLevel(level));
			// Each level also gets its minimap data, named to match the scene.
			Resources.Register("MapSizeData/level" + level, MapData(level));
		}
		Engine.RegisterScene("mode_survival", () => BuildMode<SurvivalManager>());
		Engine.RegisterScene("mode_deathmatch", () => BuildMode<DeathmatchManager>());
		Engine.RegisterScene("mode_team_deathmatch", () => BuildMode<TeamDeathmatchManager>());
		Engine.RegisterScene("mode_capture_the_flag", () => BuildMode<CaptureTheFlagManager>());
		Engine.RegisterScene("mode_hostage_rescue", () => BuildMode<HostageRescueManager>());
		Engine.RegisterScene("mode_zombie_infection", () => BuildMode<ZombieInfectionManager>());
	}

	#region helpers

	/// <summary>
	/// The parent is set before the local position and rotation, so both are relative to it; with
	/// no parent they are world values. A null tag leaves the default tag, and layer falls back to
	/// 0 (Default).
	/// </summary>
	static GameObject Obj(string name, Transform parent, Vector3 localPos, string tag = null, int layer = 0)
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		g.transform.localPosition = localPos;
		g.transform.localRotation = Quaternion.identity;
		if (tag != null) g.tag = tag;
		g.layer = layer;
		return g;
	}

	/// <summary>
	/// The size is in local units and scales with the transform, so the ground's unit box times its
	/// 120x1x120 scale covers the whole floor.
	/// </summary>
	static BoxCollider Box(GameObject g, Vector3 size, bool trigger)
	{
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.size = size;
		b.isTrigger = trigger;
		return b;
	}

	static MeshRenderer Mesh(GameObject g, string material)
	{
		MeshRenderer r = g.AddComponent<MeshRenderer>();
		r.material = Art.Mat(material);
		return r;
	}

	static AudioClip[] Clips(string name, int count)
	{
		AudioClip[] c = new AudioClip[count];
		for (int i = 0; i < count; i++) c[i] = Art.Clip(name + i);
		return c;
	}

	static GameObject Text(string name)
	{
		// A GUIText reads its position as viewport coordinates, so (0.5, 0.5) is the screen
		// center. The object starts inactive, and enabling it starts TextFade's timer.
		GameObject g = Obj(name, null, new Vector3(0.5f, 0.5f, 0f));
		g.AddComponent<GUIText>();
		g.AddComponent<TextFade>();
		g.SetActive(false);
		return g;
	}

	#endregion

	#region resources

	static void RegisterResources()
	{
		// The online build comes first because the fade, blood, ragdoll and crosshair resources at
		// the end of this method are read off its components.
		GameObject fpsPUN = PlayerPrefab.Build(true);
		Resources.Register("FpsPUN", fpsPUN);
		singleFPS = PlayerPrefab.Build(false);
		Resources.Register("SingleFPS", singleFPS);

		zombies = new GameObject[Strings.ZombiePrefabNames.Length];
		// Each prefab is registered under its name and also kept in zombies, in the same order as
		// Strings.ZombiePrefabNames; the boss loop does the same for bossZombies.
		for (int i = 0; i < zombies.Length; i++)
			Resources.Register(Strings.ZombiePrefabNames[i], zombies[i] = ZombiePrefabs.Build(Strings.ZombiePrefabNames[i], false));
		bossZombies = new GameObject[Strings.ZombieBossPrefabNames.Length];
		for (int i = 0; i < bossZombies.Length; i++)
			Resources.Register(Strings.ZombieBossPrefabNames[i], bossZombies[i] = ZombiePrefabs.Build(Strings.ZombieBossPrefabNames[i], true));

		Resources.Register("FirstAidKit", firstAidKit = FirstAidKit());
		Resources.Register("Hostage", Hostage());
		Resources.Register("WalkieTalkie", WalkieTalkiePrefab());
		Resources.Register("SlowMotionCamera", SlowMotionCameraPrefab());
		Resources.Register("m", Art.Mat("m")); // LightBulbs.Draw
		// The player prefab holds these (PlayerPrefab); they are registered under their names too.
		NetworkSWAT swat = fpsPUN.GetComponent<NetworkSWAT>();
		// FPSPlayer lives on a child of the root, so GetComponentInChildren is needed, while
		// NetworkSWAT sits on the root itself.
		FPSPlayer fps = fpsPUN.GetComponentInChildren<FPSPlayer>();
		Resources.Register("Blood", swat.blood);
		Resources.Register("DeathRagdoll", swat.deathPrefab);
		Resources.Register("PainFade", fps.painFadeObj);
		Resources.Register("LevelLoadFade", fps.levelLoadFadeObj);
		Resources.Register("Crosshair", fps.CrosshairGuiObj);
	}

	static GameObject FirstAidKit()
	{
		GameObject g = Engine.Prefab("FirstAidKit");
		g.tag = Strings.TagFirstAidKit;
		Box(g, new Vector3(1f, 1f, 1f), true);
		Mesh(g, "FirstAidKit");
		g.AddComponent<PhotonView>();
		g.AddComponent<FirstAidKitManager>();
		return g;
	}

	static GameObject Hostage()
	{
		GameObject g = Engine.Prefab("Hostage");
		CapsuleCollider c = g.AddComponent<CapsuleCollider>();
		// Center 0.9 with height 1.8 puts the capsule's bottom at y 0 and its top at 1.8, so it
		// stands on the object's origin.
		c.center = new Vector3(0f, 0.9f, 0f);
		c.radius = 0.5f;
		c.height = 1.8f;
		c.isTrigger = true;
		g.AddComponent<PhotonView>();
		HostageManager h = g.AddComponent<HostageManager>();
		h.agent = g.AddComponent<NavMeshAgent>();
		h.agent.speed = 3.5f;
		h.animator = g.AddComponent<Animator>();
		h.isCarriable = true;
		h.hostageTeam = Team.Red;
		h.returnTime = 30f;
		h.skin = Art.Skin();
		GameObject body = Obj("Body", g.transform, Vector3.zero);
		body.AddComponent<SkinnedMeshRenderer>().material = Art.Mat("Hostage");
		return g;
	}

	static GameObject WalkieTalkiePrefab()
	{
		GameObject g = Engine.Prefab("WalkieTalkie");
		g.AddComponent<PhotonView>();
		g.AddComponent<AudioSource>();
		g.AddComponent<WalkieTalkie>();
		return g;
	}

	static GameObject SlowMotionCameraPrefab()
	{
		GameObject g = Engine.Prefab("SlowMotionCamera");
		g.AddComponent<Camera>();
		g.AddComponent<Vignetting>().enabled = false;
		g.AddComponent<SlowMotionCamera>();
		return g;
	}

	static MapSizeData MapData(int level)
	{
		MapSizeData d = ScriptableObject.CreateInstance<MapSizeData>();
		d.name = "level" + level;
		d.mapTexture = Art.Tex("mapTexture");
		// The corners match the ground: a 120-unit square centered on the origin spans -60 to 60
		// on x and z.
		d.leftTop = new Vector2(-60f, 60f);
		d.rightBottom = new Vector2(60f, -60f);
		return d;
	}

	#endregion

	#region level layout

	static readonly Vector3[] Directions = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };

	static void BuildLevel(int level)
	{
		GameObject root = Obj("Level", null, Vector3.zero);
		GameObject ground = Obj("Ground", root.transform, new Vector3(0f, -0.5f, 0f), null, GroundLayer);
		// A unit box scaled to 120x1x120 and centered at y -0.5 has its top face at y 0, which is
		// where the spawns and points are placed.
		ground.transform.localScale = new Vector3(120f, 1f, 120f);
		Box(ground, Vector3.one, false);
		Mesh(ground, "Ground");

		GameObject light = Obj("Directional Light", null, new Vector3(0f, 20f, 0f));
		light.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
		light.AddComponent<Light>();

		Transform spawns = Obj("Player Spawn Points", null, Vector3.zero).transform;
		for (int i = 0; i < 4; i++)
		{
			// i * 2 - 3 gives z values of -3, -1, 1 and 3. Red spawns at x -4 turn 90 degrees to
			// face +x, and blue spawns at x 4 face -x, so the two teams face each other.
			Obj("RedSpawn" + i, spawns, new Vector3(-4f, 0f, i * 2f - 3f), "RedSpawn").transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			Obj("BlueSpawn" + i, spawns, new Vector3(4f, 0f, i * 2f - 3f), "BlueSpawn").transform.rotation = Quaternion.Euler(0f, -90f, 0f);
		}

		Transform watch = Obj("MultiplayerWatch", null, Vector3.zero).transform;
		for (int i = 0; i < 4; i++)
		{
			// Four watch points sit 20 units out and 12 up, each aimed at the origin; for i = 0
			// the point is (0, 12, -20).
			GameObject w = Obj("Watch" + i, watch, Directions[i] * -20f + Vector3.up * 12f);
			w.transform.LookAt(Vector3.zero);
		}

		Transform zombieSpawns = Obj("Zombie Spawn Points", null, Vector3.zero).transform;
		Transform climb = Obj("Zombie Climb Points", null, Vector3.zero).transform;
		Transform jump = Obj("Zombie Jump Points", null, Vector3.zero).transform;
		for (int i = 0; i < 4; i++)
		{
			Quaternion inward = Quaternion.LookRotation(-Directions[i]);
			Transform group = Obj("Group" + i, zombieSpawns, Vector3.zero).transform;
			for (int p = 0; p < 3; p++)
			{
				// Cross(up, dir) is the sideways axis of that side, and p * 4 - 4 gives offsets of
				// -4, 0 and 4. For the forward side the three points land at x -4, 0 and 4, z 30.
				Vector3 side = Vector3.Cross(Vector3.up, Directions[i]) * (p * 4f - 4f);
				Obj("Point" + p, group, Directions[i] * 30f + side + Vector3.up * 0.5f).transform.rotation = inward;
			}
			Obj("Climb" + i, climb, Directions[i] * 20f + Vector3.up).transform.rotation = inward;
			Obj("Jump" + i, jump, Directions[i] * 20f + Vector3.Cross(Vector3.up, Directions[i]) * 5f + Vector3.up * 2f).transform.rotation = inward;
		}

		for (int i = 0; i < 4; i++) Barrier(root.transform, i, level);

		AudioSource hammering = Obj("Hammering", null, Vector3.zero).AddComponent<AudioSource>();
		// The clip is assigned here but not played.
		hammering.clip = Art.Clip("Hammering");

		GameObject fog = Obj("VolumeFog", null, new Vector3(0f, 1f, 0f));
		Mesh(fog, "VolumeFog");
		fog.AddComponent<VolumeFog>();
		// The level makers' tool (F2 lists the meshes no camera ray reached), switched off.
		GameObject check = Obj("VisibilityCheck", null, new Vector3(0f, 2f, 0f));
		check.AddComponent<Camera>();
		check.AddComponent<VisibilityCheck>();
		check.SetActive(false);

		// Hostages spawn at x -6 near the red spawns, and the rescue zone trigger sits at x 7 on
		// the blue side, on layer 29.
		Transform hostageSpawns = Obj("Hostage Spawn Points", null, Vector3.zero).transform;
		Obj("HostageSpawn0", hostageSpawns, new Vector3(-6f, 0f, 6f));
		Obj("HostageSpawn1", hostageSpawns, new Vector3(-6f, 0f, -6f));
		GameObject zone = Obj("HostageRescueZone", null, new Vector3(7f, 0f, 0f), null, RescueZoneLayer);
		Box(zone, new Vector3(3f, 3f, 3f), true);

		// The flags get fixed PhotonView ids 901 and 902, apart from the 900 used by the mode
		// scene's NetworkManager.
		Flag(Team.Red, new Vector3(-6f, 0f, 0f), 901);
		Flag(Team.Blue, new Vector3(6f, 0f, 0f), 902);

		ManagerLoader loader = Obj("ManagerLoader", null, Vector3.zero).AddComponent<ManagerLoader>();
		loader.levelRoot = root;
		loader.directionalLight = light.transform;
	}

	static void Barrier(Transform parent, int index, int level)
	{
		Vector3 dir = Directions[index];
		// The barrier sits 10 units out with its forward axis pointing away from the center, so
		// local +z is the outside. barrierId is 1-based and runs from 1 to 4.
		GameObject g = Obj("Barrier" + (index + 1), parent, dir * 10f);
		g.transform.rotation = Quaternion.LookRotation(dir);
		g.AddComponent<AudioSource>();
		BarrierManager b = g.AddComponent<BarrierManager>();
		b.barrierId = index + 1;
		b.belongsToLevel = level;
		b.dropClips = Clips("dropClips", 2);
		b.hitClips = Clips("hitClips", 2);
		b.restoreClips = Clips("restoreClips", 2);
		b.repairClip = Art.Clip("repairClip");
		b.barriers = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			// Four pieces are stacked at y 0.25, 0.5, 0.75 and 1.0, each 3 wide and 0.2 high, and
			// kept in that order in barriers.
			GameObject piece = Obj("Piece" + i, g.transform, new Vector3(0f, 0.25f + i * 0.25f, 0f), null, PieceLayer);
			Box(piece, new Vector3(3f, 0.2f, 0.1f), false);
			Mesh(piece, "BarrierPiece");
			Rigidbody rb = piece.AddComponent<Rigidbody>();
			// Kinematic and without gravity, so the physics engine does not move the pieces on its
			// own.
			rb.isKinematic = true;
			rb.useGravity = false;
			piece.AddComponent<BarrierRepairer>();
			b.barriers[i] = piece;
		}
		// Local -z points toward the center, so the repair trigger is on the players' side and the
		// break trigger after it is on the outside. For barrier 1 at z 10, the two triggers sit at
		// z 8.5 and z 11.5.
		Box(Obj("RepairTrigger", g.transform, new Vector3(0f, 1f, -1.5f), Strings.TagRepairTrigger), new Vector3(4f, 2f, 2f), true);
		Box(Obj("BreakTrigger", g.transform, new Vector3(0f, 1f, 1.5f), Strings.TagBreakTrigger), new Vector3(4f, 2f, 2f), true);
	}

	static void Flag(Team team, Vector3 position, int viewId)
	{
		string name = team == Team.Red ? "RedFlag" : "BlueFlag";
		GameObject g = Obj(name, null, position);
		SphereCollider c = g.AddComponent<SphereCollider>();
		// Centered 1 up with radius 1, the sphere trigger spans y 0 to 2 over the flag's base.
		c.center = Vector3.up;
		c.radius = 1f;
		c.isTrigger = true;
		g.AddComponent<PhotonView>().viewID = viewId;
		FlagManager f = g.AddComponent<FlagManager>();
		f.isCarriable = true;
		f.flagTeam = team;
		f.returnTime = 30f;
		f.skin = Art.Skin();
		f.BigFlag = Obj("BigFlag", g.transform, Vector3.zero);
		Mesh(f.BigFlag, name + "Big");
		f.SmallFlag = Obj("SmallFlag", g.transform, Vector3.zero);
		Mesh(f.SmallFlag, name + "Small");
		f.SmallFlag.SetActive(false);
	}

	#endregion

	#region mode scenes

	/// <summary>
	/// The constraint lets one builder fill the LevelManager fields shared by all six modes; only
	/// the survival mode also receives the zombie prefab arrays.
	/// </summary>
	static void BuildMode<T>() where T : LevelManager
	{
		foreach (string button in ButtonNames) Obj(button, null, Vector3.zero).AddComponent<EasyButton>();
		Obj("MoveJoystick", null, Vector3.zero).AddComponent<EasyJoystick>();

		GameObject net = Obj("NetworkManager", null, Vector3.zero);
		net.AddComponent<PhotonView>().viewID = 900;
		net.AddComponent<NetworkManager>();

		ConnectionManager connection = Obj("ConnectionManager", null, Vector3.zero).AddComponent<ConnectionManager>();
		connection.connectionTextures = Art.Texs("connectionTextures", 4);

		// Tagged MainCamera but created inactive; it is also set as the level manager's active
		// camera.
		GameObject watchCam = Obj("WatchCam", null, new Vector3(0f, 12f, -20f), "MainCamera");
		watchCam.AddComponent<Camera>();
		watchCam.AddComponent<AudioListener>();
		watchCam.SetActive(false);

		GameObject go = Obj("LevelManager", null, Vector3.zero);
		T lm = go.AddComponent<T>();
		ShopManager shop = go.AddComponent<ShopManager>();
		go.AddComponent<PlayerManager>();
		go.AddComponent<GameLogManager>().skin = Art.Skin();

		lm.healthTexture = Art.Tex("healthTexture");
		lm.ammoTexture = Art.Tex("ammoTexture");
		lm.moneyTexture = Art.Tex("moneyTexture");
		lm.killTexture = Art.Tex("killTexture");
		lm.timerTex = Art.Tex("timerTex");
		lm.timerBgTex = Art.Tex("timerBgTex");
		lm.videoTex = Art.Tex("videoTex");
		lm.moneyTransfer = Text("MoneyTransfer");
		lm.wave = Text("Wave");
		lm.teamNotification = Text("TeamNotification");
		lm.singleFPS = singleFPS;
		lm.firstAidKit = firstAidKit;
		lm.skin = Art.Skin();
		lm.shopManager = shop;
		lm.connectionManager = connection;
		lm.watchCam = watchCam;
		lm.activeCamera = watchCam.transform;

		SurvivalManager survival = lm as SurvivalManager;
		if (survival != null)
		{
			survival.zombies = zombies;
			survival.bossZombies = bossZombies;
		}

		// The shop shares the level manager's skin instead of getting its own.
		shop.skin = lm.skin;
		shop.progressBar = Art.Tex("progressBar");
		shop.progressBarPossible = Art.Tex("progressBarPossible");
		shop.progressBarBg = Art.Tex("progressBarBg");
		shop.primaryWeaponTextures = Art.Texs("primaryWeaponTextures", 3);
		shop.secondaryWeaponTextures = Art.Texs("secondaryWeaponTextures", 2);
		shop.buyAmmoSoundFX = Art.Clip("buyAmmoSoundFX");
		shop.buySoundFX = Art.Clip("buySoundFX");
		shop.rightArrow = Art.Tex("rightArrow");
		shop.leftArrow = Art.Tex("leftArrow");
	}

	#endregion
}

// Plays the part of a level text's fade animation: shown, it hides itself after the wait, stay and fade-out times.
public class TextFade : MonoBehaviour
{
	float end;

	/// <summary>
	/// The deadline is reset on every enable, so showing the text again restarts the full wait,
	/// stay and fade-out time.
	/// </summary>
	void OnEnable() { end = Time.time + Constants.MoneyTransferWaitTimeout + Constants.MoneyTransferStayTimeout + Constants.MoneyTransferFadeoutTimeout; }

	void Update() { if (Time.time >= end) gameObject.SetActive(false); }
}
