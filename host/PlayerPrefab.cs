/*
 * Both player builds share one layout: a root with NetworkSWAT and a PhotonView, a first-person
 * rig under "FPS" and a third-person body under "SWAT". BuildLocal and BuildRemote fill different
 * fields of the same NetworkSWAT. The online flag changes only the root name and whether a
 * TeamManager or a WalkieTalkie is added. The weapon tables are parallel arrays of 16 entries, so
 * one index picks a name, fire rate and reload time together, and the third-person lists hold one
 * entry fewer. The shell prefab is built once, on the first gun, and every later gun reuses it.
 */
using UnityEngine;

// The player prefab: "FpsPUN" for online play (PhotonNetwork.Instantiate) and the single-player
// FPS (LevelManager.singleFPS), with the field values their inspectors would hold. NetworkSWAT on
// the root keeps the child "FPS" (the local player) or "SWAT" (the body other players see) and
// destroys the rest, so both builds carry both.
public static class PlayerPrefab
{
	/// <summary>
	/// Layer 11 holds the player capsules; 2 is Unity's built-in Ignore Raycast layer.
	/// </summary>
	public const int PlayerLayer = 11, IgnoreRaycastLayer = 2;
	/// <summary>
	/// The last slot of the weapon tables.
	/// </summary>
	public const int KnifeIndex = 15;
	/// <summary>
	/// Names shared by the hit zones on the body and on the ragdoll, with positions and box sizes
	/// at the same index; for example, the head zone sits 1.65 up as a 0.3 cube.
	/// </summary>
	public static readonly string[] BodyParts = { "BodyPartHead", "mixamorig:Spine1", "mixamorig:Hips" };
	static readonly Vector3[] BodyPartPositions = { new Vector3(0f, 1.65f, 0f), new Vector3(0f, 1.25f, 0f), new Vector3(0f, 0.5f, 0f) };
	static readonly Vector3[] BodyPartSizes = { new Vector3(0.3f, 0.3f, 0.3f), new Vector3(0.5f, 0.6f, 0.3f), new Vector3(0.45f, 1f, 0.3f) };

	// weaponOrder, indexed as WeaponAttribute.WeaponArrayIndex: name, fire rate, reload time.
	static readonly string[] WeaponNames = { "Unarmed", "Weapon1", "Weapon2", "Weapon3", "Weapon4", "Weapon5", "Weapon6", "Weapon7",
		"Assault Rifle", "Shotgun", "Sniper Rifle", "Weapon11", "Pistol", "Revolver", "Weapon14", "Knife" };
	/// <summary>
	/// Fire rate and reload time are 0 for the two melee slots, Unarmed (0) and Knife (15).
	/// </summary>
	static readonly float[] FireRates = { 0f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.1f, 0.9f, 1.3f, 0.3f, 0.3f, 0.5f, 0.3f, 0f };
	static readonly float[] ReloadTimes = { 0f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 2f, 2.5f, 2.5f, 1.5f, 1.5f, 2f, 1.5f, 0f };

	public static GameObject Build(bool online)
	{
		GameObject root = Engine.Prefab(online ? "FpsPUN" : "SingleFPS");
		// NetworkSWAT first: its Awake removes what this copy does not use before the rest wakes.
		NetworkSWAT swat = root.AddComponent<NetworkSWAT>();
		swat.health = 100f;
		root.AddComponent<PhotonView>();
		// Online the walkie-talkie is a network object of its own; NetworkSWAT removes this one
		// in single play, and TeamManager from the other players' copies.
		if (online)
			root.AddComponent<TeamManager>();
		else
			root.AddComponent<WalkieTalkie>();

		GameObject fps = Obj("FPS", root.transform, Vector3.zero);
		BuildLocal(fps, swat);
		BuildRemote(Obj("SWAT", root.transform, Vector3.zero), swat);
		return root;
	}

	/// <summary>
	/// Unlike the level helper, this one always sets the parent and takes no tag; rotation stays at
	/// the new object's identity.
	/// </summary>
	static GameObject Obj(string name, Transform parent, Vector3 localPos, int layer = 0)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = localPos;
		g.layer = layer;
		return g;
	}

	static void BuildLocal(GameObject fps, NetworkSWAT swat)
	{
		// The Realistic FPS player layer 11, which the flags and the hostage take (as the SWAT body capsule).
		GameObject player = Obj("Player", fps.transform, new Vector3(0f, 1f, 0f), PlayerLayer);
		player.tag = Strings.TagPlayer;
		CapsuleCollider capsule = player.AddComponent<CapsuleCollider>();
		// With radius 0.4, height 2 and the object 1 unit up, the capsule spans y 0 to 2.
		capsule.radius = 0.4f;
		capsule.height = 2f;
		player.AddComponent<Rigidbody>().useGravity = false;
		FPSPlayer fpsPlayer = player.AddComponent<FPSPlayer>();
		fpsPlayer.hitPoints = 100f;
		player.AddComponent<InputControl>();
		player.AddComponent<Ironsights>();
		FPSRigidBodyWalker walker = player.AddComponent<FPSRigidBodyWalker>();
		player.AddComponent<WorldRecenter>();

		// The look pivot sits at eye height 1.7 beside the player, not under it, and
		// mouseLook.playerObj links the two.
		GameObject look = Obj("MouseLook", fps.transform, new Vector3(0f, 1.7f, 0f));
		SmoothMouseLook mouseLook = look.AddComponent<SmoothMouseLook>();
		mouseLook.playerObj = player.transform;

		// Main Camera, the weapon camera, the arms and the weapons all hang under the look pivot,
		// so they turn with it.
		GameObject mainCam = Obj("Main Camera", look.transform, Vector3.zero);
		mainCam.tag = "MainCamera";
		fpsPlayer.mainCam = mainCam.AddComponent<Camera>();
		mainCam.AddComponent<AudioListener>();
		mouseLook.cameraObj = mainCam.transform;
		swat.playerCamera = mainCam.transform;

		fpsPlayer.weaponCam = Obj("Weapon Camera", mainCam.transform, Vector3.zero).AddComponent<Camera>();
		fpsPlayer.weaponCameraObj = fpsPlayer.weaponCam.gameObject;

		GameObject arms = Obj("Arms", mainCam.transform, new Vector3(0f, -0.3f, 0.3f));
		MeshRenderer armsRenderer = arms.AddComponent<MeshRenderer>();
		armsRenderer.material = Art.Mat("arms");
		fpsPlayer.arms = new MeshRenderer[] { armsRenderer };

		GameObject weapons = Obj("Weapons", mainCam.transform, Vector3.zero);
		PlayerWeapons playerWeapons = weapons.AddComponent<PlayerWeapons>();
		weapons.AddComponent<WeaponEffects>();
		fpsPlayer.weaponObj = weapons;
		swat.weapons = playerWeapons;
		// weaponOrder[i] is built from index i, so each weapon's weaponNumber equals its slot.
		playerWeapons.weaponOrder = new GameObject[WeaponNames.Length];
		for (int i = 0; i < WeaponNames.Length; i++)
			playerWeapons.weaponOrder[i] = Weapon(i, weapons.transform);
		fpsPlayer.gunLight = Obj("Gun Light", weapons.transform, Vector3.zero).transform;
		fpsPlayer.gunLight.gameObject.AddComponent<Light>();

		// MapManager sits under the player: LevelManager finds it with GetComponentInChildren.
		GameObject radar = Obj("Radar", player.transform, Vector3.zero);
		MapManager map = radar.AddComponent<MapManager>();
		// The radar camera sits 100 units below the radar object, with the map quad 2 units in
		// front of it.
		GameObject radarCam = Obj("Radar Camera", radar.transform, new Vector3(0f, -100f, 0f));
		map.cam = radarCam.AddComponent<Camera>();
		GameObject mapObj = Obj("Map", radarCam.transform, new Vector3(0f, 0f, 2f));
		mapObj.AddComponent<MeshRenderer>().material = Art.Mat("map");
		map.map = mapObj.transform;
		map.FPSWalkerComponent = walker;
		map.MouseLookComponent = mouseLook;
		map.enemyTexture = Art.Tex("enemyTexture");
		map.friendlyTexture = Art.Tex("friendlyTexture");
		map.blueFlagTexture = Art.Tex("blueFlagTexture");
		map.redFlagTexture = Art.Tex("redFlagTexture");
		map.hostageTexture = Art.Tex("hostageTexture");
		map.playerTexture = Art.Tex("playerTexture");
		map.rescueZonTexture = Art.Tex("rescueZonTexture");

		fpsPlayer.painTexture = Art.Tex("painTexture");
		fpsPlayer.aimingReticle = Art.Tex("aimingReticle");
		fpsPlayer.pickupReticle = Art.Tex("pickupReticle");
		fpsPlayer.swapReticle = Art.Tex("swapReticle");
		fpsPlayer.noPickupReticle = Art.Tex("noPickupReticle");
		fpsPlayer.repairReticle = Art.Texs("repairReticle", 2);
		// The player's rays use the same mask as every weapon.
		fpsPlayer.rayMask = BulletMask();
		fpsPlayer.painLittle = Art.Clip("painLittle");
		fpsPlayer.painBig = Art.Clip("painBig");
		fpsPlayer.painDrown = Art.Clip("painDrown");
		fpsPlayer.firstAidKit = Art.Clip("firstAidKit");
		fpsPlayer.gasp = Art.Clip("gasp");
		fpsPlayer.catchBreath = Art.Clip("catchBreath");
		fpsPlayer.die = Art.Clip("die");
		fpsPlayer.dieDrown = Art.Clip("dieDrown");
		fpsPlayer.jumpfx = Art.Clip("jumpfx");
		fpsPlayer.enterBulletTimeFx = Art.Clip("enterBulletTimeFx");
		fpsPlayer.exitBulletTimeFx = Art.Clip("exitBulletTimeFx");

		// These three are separate prefabs, not children of the player; LevelScenes registers them
		// by name from these fields.
		GameObject crosshair = Engine.Prefab("Crosshair");
		crosshair.AddComponent<GUITexture>().texture = fpsPlayer.aimingReticle;
		fpsPlayer.CrosshairGuiObj = crosshair;
		GameObject painFade = Engine.Prefab("PainFade");
		painFade.AddComponent<PainFade>();
		fpsPlayer.painFadeObj = painFade;
		GameObject levelLoadFade = Engine.Prefab("LevelLoadFade");
		levelLoadFade.AddComponent<LevelLoadFade>().fadeTexture = Art.Tex("fadeTexture");
		fpsPlayer.levelLoadFadeObj = levelLoadFade;
	}

	// Everything but Ignore Raycast (triggers, barrier pieces); WeaponBehavior skips its own player.
	static LayerMask BulletMask()
	{
		// 1 << 2 is 4, so the mask is ~4: every layer bit is set except bit 2.
		return ~(1 << IgnoreRaycastLayer);
	}

	static GameObject Weapon(int index, Transform parent)
	{
		GameObject g = Obj(WeaponNames[index], parent, new Vector3(0.2f, -0.2f, 0.4f));
		g.AddComponent<AudioSource>();
		WeaponBehavior w = g.AddComponent<WeaponBehavior>();
		w.weaponNumber = index;
		w.bulletMask = BulletMask();
		w.fireRate = FireRates[index];
		w.reloadTime = ReloadTimes[index];
		w.fireSnd = Art.Clip("fireSnd");
		w.reloadSnd = Art.Clip("reloadSnd");
		// Slots 0 and 15 are melee: no clip or ammo, 50 damage within 2.5 units. Only slot 0 is
		// marked unarmed, and only the knife gets a 0.5 swing delay.
		if (index == 0 || index == KnifeIndex)
		{
			w.unarmed = index == 0;
			w.canZoom = false;
			w.showAimingCrosshair = false;
			w.bulletsPerClip = 0;
			w.startClips = 0;
			w.damage = 50f;
			w.range = 2.5f;
			w.meleeSwingDelay = index == KnifeIndex ? 0.5f : 0f;
		}
		else
		{
			// Every gun gets the one shell prefab, built when slot 1 is made, plus its own eject
			// point just ahead of and right of the weapon.
			w.shellPrefab = shell ?? (shell = Shell());
			w.shellEjectPosition = Obj("ShellEjectPosition", g.transform, new Vector3(0.05f, 0f, 0.1f)).transform;
		}
		g.SetActive(false);
		return g;
	}

	/// <summary>
	/// Holds the shared shell and stays null until the first gun is built.
	/// </summary>
	static GameObject shell;

	// The case a gun throws out on each shot.
	static GameObject Shell()
	{
		GameObject g = Engine.Prefab("Shell");
		g.AddComponent<MeshRenderer>().material = Art.Mat("shell");
		g.AddComponent<ShellEjection>().shellSounds = new AudioClip[] { Art.Clip("shellSounds0"), Art.Clip("shellSounds1") };
		return g;
	}

	static void BuildRemote(GameObject body, NetworkSWAT swat)
	{
		// The player collider capsule, the one collider the flags and the hostage take (NetworkSWAT switches it
		// off while dead); a trigger, so shots go through it to the hit zones.
		body.layer = PlayerLayer;
		body.AddComponent<Animator>();
		CapsuleCollider capsule = body.AddComponent<CapsuleCollider>();
		// Center 0.9 and height 1.8 run the capsule from y 0 to 1.8 above the body's origin.
		capsule.center = new Vector3(0f, 0.9f, 0f);
		capsule.radius = 0.4f;
		capsule.height = 1.8f;
		capsule.isTrigger = true;
		swat.lodGroup = body.AddComponent<LODGroup>();
		swat.fireAS = body.AddComponent<AudioSource>();
		swat.reloadAS = body.AddComponent<AudioSource>();
		swat.reloadAS.clip = Art.Clip("reloadAS");
		// There are 15 sounds and 15 weapon models, one fewer than the 16 first-person slots.
		swat.weaponSounds = new AudioClip[WeaponNames.Length - 1];
		for (int i = 0; i < swat.weaponSounds.Length; i++)
			swat.weaponSounds[i] = Art.Clip("weaponSounds" + i);
		// One more outfit material than there are outfit keys; the ragdoll gets the same count.
		swat.outfits = Art.Mats("outfits", Strings.PKeyOutfits.Length + 1);

		GameObject name = Obj("Name", body.transform, new Vector3(0f, 2.2f, 0f));
		name.AddComponent<TextMesh>();
		name.AddComponent<MeshRenderer>().material = Art.Mat("pName");

		string[] meshes = { "Body", "Head" };
		swat.meshRenderers = new SkinnedMeshRenderer[meshes.Length];
		for (int i = 0; i < meshes.Length; i++)
		{
			SkinnedMeshRenderer m = Obj(meshes[i], body.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>();
			// Each body mesh carries two materials: its own, and a second one named flag.
			m.materials = new Material[] { Art.Mat("meshRenderers" + i), Art.Mat("flag") };
			swat.meshRenderers[i] = m;
		}
		// LightBulbs gets the GameObjects of the two body meshes, in the same order as
		// meshRenderers.
		body.AddComponent<LightBulbs>().affectedObjects = System.Array.ConvertAll(swat.meshRenderers, m => m.gameObject);

		// Hit zones, on Default; WeaponBehavior passes the name as limb and hit area.
		for (int i = 0; i < BodyParts.Length; i++)
			Obj(BodyParts[i], body.transform, BodyPartPositions[i]).AddComponent<BoxCollider>().size = BodyPartSizes[i];

		// The third-person weapon anchor sits at chest height, and the 15 weapon models under it
		// start inactive.
		swat.weapon = Obj("Weapon", body.transform, new Vector3(0.2f, 1.3f, 0.3f)).transform;
		Obj("Flash", swat.weapon, new Vector3(0f, 0f, 0.6f)).AddComponent<MeshRenderer>().material = Art.Mat("flash");
		swat.weaponList = new GameObject[WeaponNames.Length - 1];
		for (int i = 0; i < swat.weaponList.Length; i++)
		{
			swat.weaponList[i] = Obj("SwatWeapon" + i, swat.weapon, Vector3.zero);
			swat.weaponList[i].SetActive(false);
		}
		swat.leftWeaponPos = Obj("LeftWeaponPos", body.transform, new Vector3(0f, 1.3f, 1f)).transform;
		swat.rightWeaponPos = Obj("RightWeaponPos", body.transform, new Vector3(0.3f, 1.3f, 0.5f)).transform;
		swat.flagCarriageNode = Obj("FlagCarriageNode", body.transform, new Vector3(0f, 1.4f, -0.2f)).transform;

		// Blood and the death ragdoll are separate prefabs referenced from NetworkSWAT, and
		// LevelScenes also registers them by name.
		GameObject blood = Engine.Prefab("SwatBlood");
		blood.AddComponent<ParticleSystem>();
		blood.AddComponent<ShurikenAutoDestruct>();
		swat.blood = blood;
		swat.deathPrefab = Ragdoll();
	}

	// The death ragdoll with the same body parts, which CreateRagdoll matches by name.
	static GameObject Ragdoll()
	{
		GameObject g = Engine.Prefab("SwatRagdoll");
		g.AddComponent<AudioSource>();
		CreateRagdoll r = g.AddComponent<CreateRagdoll>();
		r.isSwat = true;
		r.deathClips = new AudioClip[] { Art.Clip("deathClips0"), Art.Clip("deathClips1") };
		r.outfits = Art.Mats("outfits", Strings.PKeyOutfits.Length + 1);
		r.dissovleMaterial = Art.Mat("dissovleMaterial");
		// The ragdoll uses the same names, positions and sizes as the body's hit zones; its
		// rigidbodies are kinematic, so gravity and collisions do not move them.
		for (int i = 0; i < BodyParts.Length; i++)
		{
			GameObject part = Obj(BodyParts[i], g.transform, BodyPartPositions[i]);
			part.AddComponent<BoxCollider>().size = BodyPartSizes[i];
			part.AddComponent<Rigidbody>().isKinematic = true;
		}
		// Five meshes here against two on the live body, each again with its own material and a
		// second one named flag.
		string[] parts = { "tshirt", "jeans", "pants", "head", "body" };
		r.meshRenderers = new SkinnedMeshRenderer[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			SkinnedMeshRenderer m = Obj(parts[i], g.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>();
			m.materials = new Material[] { Art.Mat(parts[i]), Art.Mat("flag") };
			r.meshRenderers[i] = m;
		}
		return g;
	}
}
