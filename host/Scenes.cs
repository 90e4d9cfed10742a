/*
 * Registers the four menu-side scene builders by name, then the level and mode scenes through
 * LevelScenes.Register. Each builder creates its objects with Obj, Sound and MainCamera, adds the
 * scene's manager component and fills the manager's fields with named Art assets and with
 * references to the objects just made. Where two managers share data, the same instance is passed
 * to both, as with the menu's skin and outfit array.
 */
using UnityEngine;

// The scenes of the menu side, built in code with the values their inspectors hold.
public static class Scenes
{
	public static void RegisterAll()
	{
		Engine.RegisterScene("intro", Intro);
		Engine.RegisterScene("menu", Menu);
		Engine.RegisterScene("customize", Customize);
		Engine.RegisterScene("loading", Loading);
		LevelScenes.Register();
	}

	/// <summary>
	/// SetParent with false keeps the child's local values, so it sits at the parent's origin.
	/// Components added to an object made inactive do not run Awake until the object is activated.
	/// </summary>
	public static GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	public static AudioSource Sound(string name, GameObject parent, bool play)
	{
		var a = Obj(name, parent).AddComponent<AudioSource>();
		a.clip = Art.Clip(name);
		if (play) a.Play(); // playOnAwake
		return a;
	}

	public static Camera MainCamera(Vector3 pos)
	{
		var go = Obj("Main Camera");
		// The MainCamera tag is what Camera.main looks up.
		go.tag = "MainCamera";
		go.transform.position = pos;
		go.AddComponent<AudioListener>();
		return go.AddComponent<Camera>();
	}

	static void Intro()
	{
		MainCamera(new Vector3(0, 1.6f, -10));
		var root = Obj("Intro");
		root.AddComponent<Animator>();
		var scene = Obj("IntroScene", null, false);
		GameObject.CreatePrimitive(PrimitiveType.Cube).transform.SetParent(scene.transform, false);
		foreach (var n in new[] { "SWAT", "Zombie" })
		{
			var c = Obj(n, root);
			c.AddComponent<Animator>();
			c.AddComponent<AudioSource>();
		}
		var intro = root.AddComponent<IntroAnimation>();
		intro.scene = scene;
		intro.screen = Art.Tex("screen");
		intro.titleFont = Art.Font("titleFont");
		intro.clips = new[] { Art.Clip("clips0"), Art.Clip("clips1"), Art.Clip("clips2") };
		intro.logo = Art.Tex("logo");
		intro.music = Sound("music", root, true);
		// Find searches the root's direct children by name, so this reaches the Zombie object made
		// in the loop above.
		root.transform.Find("Zombie").gameObject.AddComponent<AnimEvents>().scream = Art.Clip("scream");
		// The game's services: ScreenshotManager keeps their object for the whole run.
		var services = Obj("Services");
		services.AddComponent<ScreenshotManager>();
		services.AddComponent<Mivalix.GameConsole>().isConsoleEnabled = true;
		services.AddComponent<FPSDisplay>();
	}

	static void Menu()
	{
		MainCamera(new Vector3(0, 1.6f, -6));
		var skin = Art.Skin();
		var swat = Obj("SWAT");
		swat.AddComponent<Animator>();
		var zombies = Obj("Zombies");
		// The shop wakes first: MenuManager.Awake may open it (an outfit bought from "customize").
		var shop = Obj("MenuShopManager").AddComponent<MenuShopManager>();
		var mm = Obj("MenuManager").AddComponent<MenuManager>();
		var ad = Obj("AdNetAds").AddComponent<AdNetAds>();
		ad.appName = Strings.AppId;
		ad.adPosition = AdNetAds.AdPositions.BOTTOM;

		mm.menuShopManager = shop;
		mm.adnetad = ad;
		// The same skin object goes to both MenuManager and MenuShopManager.
		mm.skin = skin;
		mm.comingSoon = Art.Tex("comingSoon");
		mm.optionsIcon = Art.Tex("optionsIcon");
		mm.shopIcon = Art.Tex("shopIcon");
		mm.editIcon = Art.Tex("editIcon");
		mm.infoIcon = Art.Tex("infoIcon");
		mm.modeSelectionTextures = Art.Texs("modeSelectionTextures", 6);
		mm.levelTextures = Art.Texs("levelTextures", 7);
		mm.newModeTextures = Art.Texs("newModeTextures", 7);
		// Menu and customize build one outfit material per outfit key, while the player prefabs
		// build one more.
		mm.outfits = Art.Mats("outfits", Strings.PKeyOutfits.Length);
		mm.progressBar = Art.Tex("progressBar");
		mm.progressBarBg = Art.Tex("progressBarBg");
		mm.logo = Art.Tex("logo");
		mm.levelBg = Art.Tex("levelBg");
		mm.musicAS = Sound("musicAS", mm.gameObject, true);
		// Two zombie sounds under the Zombies object, both started at once.
		mm.zombieAS = new[] { Sound("zombieAS0", zombies, true), Sound("zombieAS1", zombies, true) };
		mm.swat = swat;
		mm.disableObjects = new[] { swat, zombies };

		// Both containers start inactive, and Models parents the shop's cube models to them, also
		// inactive.
		var guns = Obj("GunContainer", null, false);
		guns.AddComponent<GunContainerRotator>();
		var items = Obj("ItemsContainer", null, false);
		items.AddComponent<GunContainerRotator>();
		shop.primaryWeapons = Models("primaryWeapons", 3, guns);
		shop.secondaryWeapons = Models("secondaryWeapons", 2, guns);
		shop.miscBuyables = Models("miscBuyables", 8, items);
		shop.gunContainer = guns;
		shop.itemsContainer = items;
		shop.menuManager = mm;
		shop.skin = skin;
		shop.background = Obj("ShopBackground").AddComponent<GUITexture>();
		shop.background.texture = Art.Tex("background");
		// The shop reuses the menu's outfit array instead of building a new one.
		shop.outfits = mm.outfits;
		shop.rightArrow = Art.Tex("rightArrow");
		shop.leftArrow = Art.Tex("leftArrow");
		shop.progressBar = Art.Tex("progressBar");
		shop.progressBarPossible = Art.Tex("progressBarPossible");
		shop.progressBarBg = Art.Tex("progressBarBg");
		shop.videoTex = Art.Tex("videoTex");
		shop.boxBackTex = Art.Tex("boxBackTex");
		shop.primaryWeaponTextures = Art.Texs("primaryWeaponTextures", 3);
		shop.secondaryWeaponTextures = Art.Texs("secondaryWeaponTextures", 2);
		shop.buySound = Art.Clip("buySound");
	}

	static GameObject[] Models(string name, int count, GameObject parent)
	{
		var a = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			// Each model is a unit cube named after the group plus its index (for example
			// primaryWeapons0 to primaryWeapons2), kept at the container's origin and inactive.
			a[i] = GameObject.CreatePrimitive(PrimitiveType.Cube);
			a[i].name = name + i;
			a[i].transform.SetParent(parent.transform, false);
			a[i].SetActive(false);
		}
		return a;
	}

	static void Customize()
	{
		MainCamera(new Vector3(0, 1f, -4));
		var swat = Obj("SWAT");
		var smr = Obj("Body", swat).AddComponent<SkinnedMeshRenderer>();
		// One body renderer with the outfit material first and the flag material second;
		// CustomizeManager gets both the renderer and the SWAT object.
		smr.materials = new[] { Art.Mat("outfit"), Art.Mat("flag") };
		var light = Obj("SwatLight").AddComponent<Light>();
		var cm = Obj("CustomizeManager").AddComponent<CustomizeManager>();
		cm.editIcon = Art.Tex("editIcon");
		cm.flags = Art.Tex("flags");
		cm.rightArrow = Art.Tex("rightArrow");
		cm.leftArrow = Art.Tex("leftArrow");
		cm.skin = Art.Skin();
		cm.swat = swat;
		cm.meshRenderer = smr;
		cm.outfits = Art.Mats("outfits", Strings.PKeyOutfits.Length);
		cm.swatLight = light;
		cm.logo = Art.Tex("logo");
		cm.musicAS = Sound("musicAS", cm.gameObject, true);
	}

	static void Loading()
	{
		MainCamera(new Vector3(0, 0, -10));
		var lm = Obj("LoadingScreenManager").AddComponent<LoadingScreenManager>();
		var text = Obj("Loading");
		// The text sits at y -3 and the bar just below it at y -4, in front of the camera at z
		// -10.
		text.transform.position = new Vector3(0, -3, 0);
		lm.loading = text.AddComponent<TextMesh>();
		var bar = Obj("ProgressBar");
		bar.transform.position = new Vector3(0, -4, 0);
		lm.progressBar = bar.AddComponent<SpriteRenderer>();
		// Fifteen sprites, progressBars0 to progressBars14, for the one SpriteRenderer.
		lm.progressBars = new Sprite[15];
		for (int i = 0; i < 15; i++) lm.progressBars[i] = Art.Sprite("progressBars" + i);
		lm.logo = Art.Tex("logo");
		lm.skin = Art.Skin();
	}
}
