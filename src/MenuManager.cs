/*
 * Drives the game's front-end menu as a state machine: menuState picks which screen OnDGUI draws
 * and how Update reacts to Escape, drags and joystick buttons. Awake loads preferences and
 * joystick bindings from PlayerPrefs and registers with GUIDrawer, and Start reads a remote XML
 * config once per process. Choosing online play connects to Photon. The Photon callbacks then move
 * the state through lobby, room list and room join, and a joined room loads the "loading" scene
 * once the chosen level has been stored in PlayerPrefs. Touch handlers turn drags into scroll
 * speeds, which Update keeps applying and decays after release.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Threading;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MenuManager : MonoBehaviour, IGUI 
{
	/// <summary>
	/// Awake sets this to the newest instance, so other code reaches the live menu through it.
	/// </summary>
	public static MenuManager me;
	/// <summary>
	/// Set on the mode screen. It chooses between GUISurvival and GUINewModes for the room list,
	/// and it decides which level numbering FilterRooms and HasValidRoomProperties apply.
	/// </summary>
	[HideInInspector] public GameMode gameMode;
	/// <summary>
	/// The screen now shown. OnDGUI, Update and the touch handlers all switch on it, and the Photon
	/// callbacks move it forward.
	/// </summary>
	[HideInInspector] public MenuState menuState;
	

	public MenuShopManager menuShopManager;
	
	public AdNetAds adnetad;
	
	// Preferences
	private bool isSoundOn = true;
	/// <summary>
	/// Each Prev field holds the value its options toggle shows. When a toggle returns a different
	/// value in a GUI pass, that counts as a user change, which is applied and saved.
	/// </summary>
	private bool isSoundOnPrev = true;
	private bool isMusicOn = true;
	private bool isMusicOnPrev = true;
	private bool isJoystickOn;
	private bool isJoystickOnPrev = true;
	private float sensitivity = 1.0f;
	
	// GUI
	public GUISkin skin;
	public Texture2D comingSoon;
	public Texture2D optionsIcon;
	public Texture2D shopIcon;
	public Texture2D editIcon;
	public Texture2D infoIcon;
	public Texture2D[] modeSelectionTextures;
	public Texture2D[] levelTextures;
	public Texture2D[] newModeTextures;
	public Material[] outfits;
	public Texture2D progressBar;
	public Texture2D progressBarBg;
	public Texture2D logo;
	public Texture2D levelBg;
	/// <summary>
	/// Index into graphicsSettings, also passed as the QualitySettings level, so the three entries
	/// map to quality levels 0, 1 and 2.
	/// </summary>
	private int graphicsSetting;
	private int graphicsSettingPrev;
	private string[] graphicsSettings = new string[] {"LOW", "MID", "HIGH" };
	private string playerName = "Player";
	private string playerNamePrev = string.Empty;
	
	// Audio
	public AudioSource musicAS;
	public AudioSource[] zombieAS;

	// Game Objects
	public GameObject swat;
	public GameObject[] disableObjects;
	
	// Photon
	private TypedLobby joinedLobby;
	private Rect modeSelectionTexture;
	private Rect levelSelectionTexture;
	private Rect levelSelectionButton;
	/// <summary>
	/// Seconds since a drag of each kind ended. Update uses these as Lerp factors, and Lerp clamps
	/// t at 1, so coasting stops one second after release.
	/// </summary>
	private float roomLerpTimer;
	private float filterLerpTimer;
	private float buyLerpTimer;
	private float modeLerpTimer;
	/// <summary>
	/// Pixel height of the room scroll view's content, rebuilt on every GUI pass of the room
	/// screens.
	/// </summary>
	private float roomScrollHeight;
	/// <summary>
	/// Time of the last FilterRooms rebuild. OnReceivedRoomListUpdate sets it to float.MinValue so
	/// the next pass rebuilds at once.
	/// </summary>
	private float lastFilterUpdate;
	private float modeScrollMag = 0f;
	/// <summary>
	/// Per-frame offsets that Update adds to the matching scroll positions. The last* fields keep
	/// the speed measured on the latest drag frame and are the start point of the decay.
	/// </summary>
	private Vector2 roomScrollSpeed = Vector2.zero;
	private Vector2 lastRoomScrollSpeed = Vector2.zero;
	private Vector2 filterScrollSpeed = Vector2.zero;
	private Vector2 lastFilterScrollSpeed = Vector2.zero;
	private Vector2 buyScrollSpeed = Vector2.zero;
	private Vector2 lastBuyScrollSpeed = Vector2.zero;
	private Vector2 modeScrollSpeed = Vector2.zero;
	private Vector2 lastModeScrollSpeed = Vector2.zero;
	private Vector2 roomScroll = Vector2.zero;
	private Vector2 filterScroll = Vector2.zero;
	private Vector2 buyScroll = Vector2.zero;
	private Vector2 modeScroll = Vector2.zero;
	/// <summary>
	/// Latest room list from the server. It stays null until the first list update, and until then
	/// the room screens draw nothing.
	/// </summary>
	private RoomInfo[] rooms;
	/// <summary>
	/// Non-full rooms that pass the filter. filteredJoinableRooms is the subset the RANDOM button
	/// may pick from.
	/// </summary>
	private RoomInfo[] filteredRooms;
	private RoomInfo[] filteredJoinableRooms;
	/// <summary>
	/// Mouse movement since the previous frame of the current drag.
	/// </summary>
	private Vector3 deltaPosition = Vector2.zero;
	private Vector3 prevMousePosition = Vector2.zero;
	/// <summary>
	/// Which list the current drag scrolls. OnTouchDown sets it, and OnTouchUp resets it to None.
	/// </summary>
	private ScrollType scrollType;
	/// <summary>
	/// One pending room name per creatable level index. It is shared by the survival and new-mode
	/// lists, and a name is replaced as soon as a room is created with it.
	/// </summary>
	private string[] randomRoomNames;
	
	// Core
	[HideInInspector]public int experiencePoints;

	// Filter
	private int filter = -1;
	private bool startAtMaxWave = true;

	// Threading
	private Thread watchDogThread;
	/// <summary>
	/// Set around deliberate disconnects so that OnDisconnectedFromPhoton does not switch to the
	/// failure screen.
	/// </summary>
	private bool isDisconnecting; 
	private bool isAdShown;
	/// <summary>
	/// Becomes true once the current drag on the mode screen has moved far enough in one frame.
	/// While true, the mode tiles ignore clicks, so a swipe does not pick a mode.
	/// </summary>
	private bool isModeScrolling;
	private GUIStyle clearstyle = new GUIStyle();
	private static bool initAds;

	// Joystick
	private JoystickSetupState joystickSetupState;
	private Rect joystickDirectionsLabel;
	/// <summary>
	/// Joystick button index pressed this frame, or -1.
	/// </summary>
	private int pressedButton; 
	private string joystickSetupbuttonText = "Cancel";
	
	// Photon
	private float photonTimeWaitTimer;
	
	// Region: Awake, Start, OnDestroy
	private static float nextHeyzapAd = -1;
	/// <summary>
	/// Static fields outlive scene reloads. once limits ReadConfig to the first menu load of the
	/// process, and region keeps the value it read.
	/// </summary>
	private static string region = "us";
	private static bool once = true;
	private static CloudRegionCode photonRegion = CloudRegionCode.none;
	
	void Awake() 
	{
		// Time.deltaTime drives the scroll decay in Update, so a zero time scale left from an
		// earlier scene would stop it.
		me = this;
		// Time
		Time.timeScale = 1.0f;

		Mivalix.Ads.AdManager.Start();
		
		// Scene management
		if (!PhotonNetwork.connected)
		{
			// With no live connection the menu opens on the main screen. A connection still alive
			// at load opens the room list straight away, marks play as multiplayer and hides the
			// scene objects, as the online screens do.
			menuState = MenuState.Menu;
		}
		else
		{
			PlayerPrefs.SetInt("IsSinglePlayer", 0);
			menuState = MenuState.MultiPlayLevelSelection;
			ToggleDisableObjects(false);
		}

		// Settings
		Application.targetFrameRate = 60;
		// Keeps the display awake while the menu is open.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// Calculate GUI Size
        DGUI.CalculateSizes();
		// Built after DGUI.CalculateSizes because it is measured in grid units.
		joystickDirectionsLabel = new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 2, DGUI.GridWidth * 32, DGUI.GridHeight * 16);
		
		// Player prefs
		if (!PlayerPrefs.HasKey("PlayerName")) {PlayerPrefs.SetString("PlayerName", "Player " + Random.Range(0, 1000000)); }
		// The first run stores "Player " plus a random number from 0 to 999999, so every later run
		// reads the same name.
		playerName = PlayerPrefs.GetString("PlayerName");
		playerNamePrev = PlayerPrefs.GetString("PlayerName");
		
		if (!PlayerPrefs.HasKey("IsSoundOn")) {PlayerPrefs.SetInt("IsSoundOn", 1);}
		startAtMaxWave = PlayerPrefs.GetInt("StartMaxWave", 1) == 1 ? true : false;
		
		// Reads the stored flag inverted: a stored 1 gives isSoundOn false and isSoundOnPrev true.
		// The options toggle shows isSoundOnPrev, so it shows the stored state.
		isSoundOn = PlayerPrefs.GetInt("IsSoundOn") == 1 ? false : true;
		isSoundOnPrev = !isSoundOn;

		if (!PlayerPrefs.HasKey("IsMusicOn")) {PlayerPrefs.SetInt("IsMusicOn", 1);}
		isMusicOn = PlayerPrefs.GetInt("IsMusicOn") == 1 ? false : true;
		isMusicOnPrev = !isMusicOn;

		if (!PlayerPrefs.HasKey("IsJoystickOn")) {PlayerPrefs.SetInt("IsJoystickOn", 0);}
		// Stored default 0 gives isJoystickOn true and isJoystickOnPrev false, so the toggle shows
		// the stored "off".
		isJoystickOn = PlayerPrefs.GetInt("IsJoystickOn", 0) == 1 ? false : true;
		isJoystickOnPrev = !isJoystickOn;	
		
		if (!PlayerPrefs.HasKey("Sensitivity")) {PlayerPrefs.SetFloat("Sensitivity", Constants.DefaultSensitivitySetting); }
		sensitivity = PlayerPrefs.GetFloat("Sensitivity", Constants.DefaultSensitivitySetting);
		
		if (!PlayerPrefs.HasKey("GraphicsSetting")) {PlayerPrefs.SetInt("GraphicsSetting", Constants.DefaultGraphicsSetting); }
		graphicsSetting = PlayerPrefs.GetInt("GraphicsSetting");
		graphicsSettingPrev = graphicsSetting;
		// Applies the stored quality level at load. The second argument lets Unity make the
		// expensive changes too.
		QualitySettings.SetQualityLevel(graphicsSetting, true);
		
		experiencePoints = PlayerPrefs.GetInt("ExperiencePoints");
		
		// Uses the Prev fields because they carry the stored on/off state after the inverted reads
		// above.
		if (!isMusicOnPrev) {musicAS.Pause();} else {musicAS.Play();} 
		for (int i = 0; i < zombieAS.Length; i++)
		{
			if (!isSoundOnPrev)
			{
				if (zombieAS[i] != null)
				{
					zombieAS[i].volume = 0.0f;
					zombieAS[i].Pause();
				}
			}
		}
		
		if (!PlayerPrefs.HasKey("SelectedOutfit")) {PlayerPrefs.SetInt("SelectedOutfit", 0);}
		SetOutfit(PlayerPrefs.GetInt("SelectedOutfit"));
		if (!PlayerPrefs.HasKey("Flag")) {PlayerPrefs.SetInt("Flag", 0x3F);}
		SetFlag(PlayerPrefs.GetInt("Flag"));
		if (!PlayerPrefs.HasKey("BuyOutfit")) {PlayerPrefs.SetInt("BuyOutfit", -1);}
		
		// Random room names
		randomRoomNames = new string[Mathf.Max(levelTextures.Length - 1, newModeTextures.Length - 1)];
		// Sized to the longer of the two level lists, leaving out each list's first texture (the
		// "all" tile). For example, 7 level and 5 new-mode textures give 6 names.
		for (int i = 0; i < randomRoomNames.Length; i++)
		{
			randomRoomNames[i] = Utility.RandomRoomName();
		}
		
		// Keys
		if (!PlayerPrefs.HasKey("JKeyEscape")) {PlayerPrefs.SetInt("JKeyEscape", Constants.JKeyEscape);}
		// Each binding is first seeded with its Constants default, then read back into Constants,
		// so code reading Constants sees the stored binding.
		Constants.JKeyEscape = PlayerPrefs.GetInt("JKeyEscape");
		
		if (!PlayerPrefs.HasKey("JKeyFire")) {PlayerPrefs.SetInt("JKeyFire", Constants.JKeyFire);}
		Constants.JKeyFire = PlayerPrefs.GetInt("JKeyFire");
		
		if (!PlayerPrefs.HasKey("JKeyReload")) {PlayerPrefs.SetInt("JKeyReload", Constants.JKeyReload);}
		Constants.JKeyReload = PlayerPrefs.GetInt("JKeyReload");
		
		if (!PlayerPrefs.HasKey("JKeySwitch")) {PlayerPrefs.SetInt("JKeySwitch", Constants.JKeySwitch);}
		Constants.JKeySwitch = PlayerPrefs.GetInt("JKeySwitch");
		
		if (!PlayerPrefs.HasKey("JKeyRepair")) {PlayerPrefs.SetInt("JKeyRepair", Constants.JKeyRepair);}
		Constants.JKeyRepair = PlayerPrefs.GetInt("JKeyRepair");
		
		// Do ad functions
		DoAdFunctions();
		
		// Set up notifications
		NotificationManager.Init(skin);

		// Set up the review screens
		StartCoroutine(RateAsync());
		
		// From here GUIDrawer calls OnDGUI. OnDestroy unregisters to match.
		GUIDrawer.Register(this);
	}
	
	void Start()
	{
		// Started here rather than in Awake. It does nothing after the first menu load, because
		// the static once flag is already false.
		StartCoroutine(ReadConfig());
	}

	void OnDestroy()
	{
		GUIDrawer.Unregister(this);
	}
	
	IEnumerator ReadConfig()
	{
		// Cleared before the request, so a failed fetch is not retried in this process.
		if (once)
		{
			once = false;
			WWW www = new WWW("http://appconfig.example/Config.xml");
			yield return www;
			if (www.error == null)
			{
				try
				{
					XmlDocument dox = new XmlDocument();
					// With no resolver, LoadXml does not fetch external resources that the
					// document refers to.
					dox.XmlResolver = null;
					dox.LoadXml(www.text);
					// Each read below throws if its node is missing, and the empty catch swallows
					// it. Values read earlier stay set: if adperiodsec is not a number, region and
					// initAds have already been stored.
					region = dox.DocumentElement.SelectSingleNode("counter_assault").SelectSingleNode("photonregion").InnerText;
					PlayerPrefs.SetString("NetworkRegion", region);
					initAds = dox.DocumentElement.SelectSingleNode("counter_assault").SelectSingleNode("initad").InnerText == "1";
					Mivalix.Ads.AdManager.minInterstitialDisplayPeriodInSec = int.Parse(dox.DocumentElement.SelectSingleNode("counter_assault").SelectSingleNode("adperiodsec").InnerText);
				}
				catch
				{
				}
			}
			// Runs whether or not the request failed.
			www.Dispose();
			www = null;
		}
	}

	IEnumerator RateAsync()
	{
		// Waits two seconds after Awake before calling Utility.RateApp.
		yield return new WaitForSeconds(2);
		Utility.RateApp();
	}

	void DoAdFunctions()
	{
		// Buy
		if (PlayerPrefs.GetInt("BuyOutfit") != -1)
		{
			// A stored BuyOutfit other than -1 reopens the shop when the menu loads.
			menuShopManager.ActivateShop(true, 2);
		}
	}
	
	// Region: Update, OnTouchUp, OnTouchDown, OnTouch, 
	void Update()
	{
		// Escape steps back one screen. On the main menu it quits, and leaving mode selection also
		// disconnects from Photon.
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			switch(menuState)
			{
				case MenuState.Menu:
					Application.Quit();
					break;
				case MenuState.MultiPlayLevelSelection:
					menuState = MenuState.ModeSelection;
					break;
				case MenuState.ModeSelection:
					// Photon is disconnected before isDisconnecting is set, and the main menu is
					// shown with the scene objects re-enabled.
					PhotonNetwork.Disconnect();
					ToggleDisableObjects(true);
					menuState = MenuState.Menu;
					isDisconnecting = true;
					break;
				case MenuState.SinglePlayLevelSelection:
					menuState = MenuState.Menu;
					break;
				case MenuState.CounterSelection:
					menuState = MenuState.Menu;
					break;
				case MenuState.Options:
					menuState = MenuState.Menu;
					break;
				case MenuState.Shop:
					// In the shop and buy screens, Escape first cancels a running purchase dialog.
					// It only leaves the screen when no purchase is in progress.
					if (menuShopManager.purchaseState == PurchaseState.None)
					{
						menuShopManager.ActivateShop(false, -1);
					}
					else
					{
						menuShopManager.purchaseState = PurchaseState.None;
					}
					break;
				case MenuState.Buy:
					if (menuShopManager.purchaseState == PurchaseState.None)
					{
						menuShopManager.ActivateShop(true, -1);
					}
					else
					{
						menuShopManager.purchaseState = PurchaseState.None;
					}
					break;
				case MenuState.JoystickSetup:
					menuState = MenuState.Options;
					break;
				default:
					break;
			}
		}
		
		// Scroll
		if (menuState == MenuState.MultiPlayLevelSelection)
		{			
			// While this list is not being dragged, its speed decays from the last drag speed to
			// zero. While it is being dragged, the speed is the latest measured one.
			if (scrollType != ScrollType.Filters)
			{
				filterLerpTimer += Time.deltaTime;
				// Example: 0.5 s after release with a last speed of (0, 40), the speed is (0, 20).
				// From 1 s on it is zero.
				filterScrollSpeed = Vector2.Lerp(lastFilterScrollSpeed, Vector2.zero, filterLerpTimer);
			}
			else
			{
				filterScrollSpeed = lastFilterScrollSpeed;
			}
			
			if (scrollType != ScrollType.Rooms)
			{
				roomLerpTimer += Time.deltaTime;
				roomScrollSpeed = Vector2.Lerp(lastRoomScrollSpeed, Vector2.zero, roomLerpTimer);
			}
			else
			{
				roomScrollSpeed = lastRoomScrollSpeed;
			}
			
			// The scroll position is only moved while some speed is left.
			if (filterScrollSpeed.sqrMagnitude > 0)
			{
				filterScroll += filterScrollSpeed;
			}
			
			if (roomScrollSpeed.sqrMagnitude > 0)
			{
				roomScroll += roomScrollSpeed;
			}
		}
			
		if (menuState == MenuState.Buy)
		{
			if (scrollType != ScrollType.Buy)
			{
				buyLerpTimer += Time.deltaTime;
				buyScrollSpeed = Vector2.Lerp(lastBuyScrollSpeed, Vector2.zero, buyLerpTimer);
			}
			else
			{
				buyScrollSpeed = lastBuyScrollSpeed;
			}
			
			if (buyScrollSpeed.sqrMagnitude > 0)
			{
				buyScroll += buyScrollSpeed;
				// Pushes the coasted position to the shop, which draws the buy list. The end of
				// Update reads it back.
				menuShopManager.buyScroll = buyScroll;
			}
		}
		
		if (menuState == MenuState.ModeSelection)
		{			
			if (scrollType != ScrollType.Mode)
			{
				modeLerpTimer += Time.deltaTime;
				modeScrollSpeed = Vector2.Lerp(lastModeScrollSpeed, Vector2.zero, modeLerpTimer);
			}
			else
			{
				modeScrollSpeed = lastModeScrollSpeed;
			}
			
			if (modeScrollSpeed.sqrMagnitude > 0)
			{
				modeScroll += modeScrollSpeed;
			}
		}
		
		// Joystick setup
		if (menuState == MenuState.JoystickSetup)
		{
			// Polled each frame. A single press sets one binding and moves to the next, and each
			// binding is saved as soon as it is captured.
			pressedButton = GetPressedButton();
			switch (joystickSetupState)
			{
				case JoystickSetupState.Fire:
					if (pressedButton != -1) 
					{
						Constants.JKeyFire = pressedButton;
						PlayerPrefs.SetInt("JKeyFire", Constants.JKeyFire);
						joystickSetupState = JoystickSetupState.Reload;
					}
					break;
				case JoystickSetupState.Reload:
					if (pressedButton != -1) 
					{
						Constants.JKeyReload = pressedButton;
						PlayerPrefs.SetInt("JKeyReload", Constants.JKeyReload);
						joystickSetupState = JoystickSetupState.Switch;
					}
					break;
				case JoystickSetupState.Switch:
					if (pressedButton != -1) 
					{
						Constants.JKeySwitch = pressedButton;
						PlayerPrefs.SetInt("JKeySwitch", Constants.JKeySwitch);
						joystickSetupState = JoystickSetupState.Repair;
					}
					break;
				case JoystickSetupState.Repair:
					if (pressedButton != -1) 
					{
						Constants.JKeyRepair = pressedButton;
						PlayerPrefs.SetInt("JKeyRepair", Constants.JKeyRepair);
						joystickSetupState = JoystickSetupState.Escape;
					}
					break;
				case JoystickSetupState.Escape:
					if (pressedButton != -1) 
					{
						Constants.JKeyEscape = pressedButton;
						PlayerPrefs.SetInt("JKeyEscape", Constants.JKeyEscape);
						joystickSetupState = JoystickSetupState.Complete;
					}
					break;
				default:
					break;
			}
		}
		
		// Others
		// For Touches
		if (Input.GetMouseButtonDown(0))
		{
			// Mouse button 0 also reports the primary touch, so these three calls cover both input
			// types. Down, hold and up can all fire in the same frame.
			OnTouchDown();
		}			
		if (Input.GetMouseButton(0))
		{
			OnTouch();
		}
		if (Input.GetMouseButtonUp(0))
		{
			OnTouchUp();
		}
		
		// Sync account data with the shops account data
		buyScroll = menuShopManager.buyScroll;
		
		// The ad banner component is enabled only on the main menu, and only while ads have not
		// been removed in the shop.
		adnetad.enabled = (menuState == MenuState.Menu && !menuShopManager.removeAds);
	}
	
	void OnTouchUp()
	{
		// Measures the last frame of movement first, so the release speed becomes the start of the
		// decay.
		OnTouch();
		if (scrollType == ScrollType.Filters)
		{
			// Resets only the timer of the list just released, so its decay starts from the full
			// last speed.
			filterLerpTimer = 0.0f;
		}
		if (scrollType == ScrollType.Rooms)
		{
			roomLerpTimer = 0.0f;
		}
		if (scrollType == ScrollType.Buy)
		{
			buyLerpTimer = 0.0f;
		}
		if (scrollType == ScrollType.Mode)
		{
			modeLerpTimer = 0.0f;
		}
		
		isModeScrolling = false;
		// With the drag over, Update's decay branches run for every list.
		scrollType = ScrollType.None;
	}
	
	void OnTouchDown()
	{
		isModeScrolling = false;
		// Starting from the press position keeps the first OnTouch delta from jumping.
		prevMousePosition = Input.mousePosition;
		switch(menuState)
		{
			case MenuState.Buy:
				scrollType = ScrollType.Buy;
				break;
			case MenuState.MultiPlayLevelSelection:
				// On the room screen, a drag over the left 31 grid columns of the list area
				// scrolls rooms, and a drag over the right 9 columns scrolls the level filter.
				if (InputControl.IsInRect(Input.mousePosition, new Rect(0, 4.0f * DGUI.GridHeight, DGUI.GridWidth * 31, DGUI.GridHeight * 14)))
				{
					scrollType = ScrollType.Rooms;
				}
				else if (InputControl.IsInRect(Input.mousePosition, new Rect(DGUI.GridWidth * 31, 4.0f * DGUI.GridHeight, DGUI.GridWidth * 9, DGUI.GridHeight * 14)))
				{
					scrollType = ScrollType.Filters;
				}
				else
				{
					scrollType = ScrollType.None;
				}
				break;
			case MenuState.ModeSelection:
				scrollType = ScrollType.Mode;
				break;
			default:
				break;
		}
	}
	
	void OnTouch()
	{
		// Frame delta of the pointer. prevMousePosition is updated at the end of this method.
		deltaPosition = Input.mousePosition - prevMousePosition;
		switch(scrollType)
		{
			case ScrollType.Filters:
				lastFilterScrollSpeed = ScrollSpeed();
				break;
			case ScrollType.Rooms:
				lastRoomScrollSpeed = ScrollSpeed();
				break;
			case ScrollType.Buy:
				lastBuyScrollSpeed = ScrollSpeed();
				break;
			case ScrollType.Mode:
				lastModeScrollSpeed = ScrollSpeed();
				break;
			default:
				break;
		}
		
		// The threshold grows with screen width, so wider screens need a larger move to count as a
		// swipe.
		if (scrollType == ScrollType.Mode && deltaPosition.sqrMagnitude > Constants.MinScrollSpeedMultiplier * Screen.width)
		{
			isModeScrolling = true;
		}
		// Stores this frame's position as the start of the next frame's delta.
		prevMousePosition = Input.mousePosition;
	}
	
	Vector2 ScrollSpeed()
	{
		// Scales the move by the screen diagonal and divides by the frame time, using at least
		// 0.05 s. Example on 1920x1080 (diagonal about 2203): a 110 px upward move in a 1/60 s
		// frame gives 110/2203 ≈ 0.05, divided by 0.05 is 1, times 75 gives a speed of about (0,
		// 75) per frame.
		Vector2 speed = deltaPosition.normalized * (deltaPosition.magnitude / new Vector2(Screen.width, Screen.height).magnitude) / Mathf.Max(Time.deltaTime, 0.05f) * 75;
		// X is flipped so content follows the finger horizontally. Y is kept because screen y
		// grows upward while GUI scroll y grows downward.
		return new Vector2(-speed.x, speed.y);
	}
	// End Region: Update, OnTouchUp, OnTouchDown, OnTouch, 
	
	// Region: OnGUI	
	public void OnDGUI () {
	
		// Custom style 2 is the transparent style used for the clickable level and mode tiles. Its
		// font is reset on every pass.
		GUI.skin = skin;
		skin.customStyles[2].fontSize = DGUI.FontSizeLarge;
		skin.customStyles[2].alignment = TextAnchor.MiddleCenter;
	
		switch(menuState)
		{
			case MenuState.Menu:
				GUIMainMenu();
				break;
			case MenuState.Options:
				GUIOptions();
				break;
			case MenuState.ModeSelection:
				GUIModeSelection();
				break;
			case MenuState.SinglePlayLevelSelection:
				GUISinglePlay();
				break;
			case MenuState.MultiPlayLevelSelection:
				// The room list of every mode except survival uses the new-mode layout and
				// numbering.
				if (gameMode == GameMode.Survival) GUISurvival(); else GUINewModes();
				break;
			case MenuState.FetchingRoomList:
				GUIFetchingRoomList();
				break;
			case MenuState.CounterSelection:
				GUICounter();
				break;
			case MenuState.ConnectingToLobby:
				GUIConnecting();
				break;
			case MenuState.Connecting:
				GUIConnecting();
				break;
			case MenuState.ConnectionFail:
				GUIConnectionFail();
				break;
			case MenuState.ServerIssues:
				GUIServerIssues();
				break;
			case MenuState.JoinFail:
				GUIJoinFail();
				break;
			case MenuState.Buy:
				menuShopManager.DrawBuyGUI();
				break;
			case MenuState.JoystickSetup:
				GUIJoystickSetup();
				break;
			default:
				break;
		}
	}
	
	void GUIMainMenu()
	{
		GUI.skin.button.fontSize = DGUI.FontSizeLarge;
		GUI.Box(new Rect(DGUI.GridWidth * 1, -DGUI.GridHeight * 1, DGUI.SquareWidth * 9, DGUI.GridHeight * 9), string.Empty, skin.customStyles[7]);
	
		// Flashes the shop icon. It stays solid for the first second after the scene loads, then
		// shows for the first 0.25 s of each 0.5 s cycle.
		if (GUI.Button(new Rect(DGUI.GridWidth * 28, DGUI.GridHeight * 1, DGUI.GridWidth * 2.75f, DGUI.GridHeight * 2.5f),
			Time.timeSinceLevelLoad < 1.0f || Time.time % 0.5f < 0.25f ? shopIcon : null))
		{
			menuShopManager.ActivateShop(true, -1);
		}
		if (GUI.Button(new Rect(DGUI.GridWidth * 32, DGUI.GridHeight * 1, DGUI.GridWidth * 2.75f, DGUI.GridHeight * 2.5f), optionsIcon))
		{
			menuState = MenuState.Options;
		}
		if (GUI.Button(new Rect(DGUI.GridWidth * 36, DGUI.GridHeight * 1, DGUI.GridWidth * 2.75f, DGUI.GridHeight * 2.5f), infoIcon))
		{
			Application.OpenURL("http://gamemaker.example/privacy_hammer.html");
		}
		
		// Moves the two play buttons down 4 grid rows when no banner is shown.
		float yOffset = (menuShopManager.removeAds || !adnetad.adLoaded || !adnetad.visible) ? 4 : 0;
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.button.alignment = TextAnchor.MiddleCenter;
		if (GUI.Button(new Rect(DGUI.GridWidth * 1.5f, DGUI.GridHeight * (12.5f + yOffset), DGUI.GridWidth * 10, DGUI.GridHeight * 2.5f), "OFFLINE - MOD jdoe"))
		{
			// Offline play stores single-player mode for the next scene and opens the six-level
			// grid.
			PlayerPrefs.SetInt("IsSinglePlayer", 1);
			menuState = MenuState.SinglePlayLevelSelection;
			NotificationManager.RegisterNotifications();
		}
		if (GUI.Button(new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * (12.5f + yOffset), DGUI.GridWidth * 10, DGUI.GridHeight * 2.5f), "ONLINE - modsite.example"))
		{
			PlayerPrefs.SetInt("IsSinglePlayer", 0);
			menuState = MenuState.ModeSelection;
			isDisconnecting = false;
			// The lobby is set before connecting, and ConnectToPhoton resets it to the default
			// lobby, so the default lobby is the one joined on connect.
			PhotonNetwork.lobby = new TypedLobby("MultiPlayLobby", LobbyType.Default);
			if (!PhotonNetwork.connected) 
				StartCoroutine(ConnectToPhoton());
			// The scene objects stay hidden on every online screen until a BACK path re-enables
			// them.
			ToggleDisableObjects(false);
			NotificationManager.RegisterNotifications();
		}
	}
	
	IEnumerator ConnectToPhoton()
	{
		// Waits one frame, then shows the connecting screen and starts the connection.
		yield return null;			

		// Connect
		menuState = MenuState.ConnectingToLobby;
		// The region string is the one ReadConfig stored, or "us" when none was stored.
		photonRegion = (CloudRegionCode)System.Enum.Parse(typeof(CloudRegionCode), PlayerPrefs.GetString("NetworkRegion", "us"));
		PhotonNetwork.sendRate = 12;
		PhotonNetwork.sendRateOnSerialize = 10;
		
		// Points the server settings at Photon Cloud in the chosen region. The "4.0" passed to
		// ConnectUsingSettings is the game version, and Photon only puts clients with the same
		// version together.
		PhotonNetwork.PhotonServerSettings.UseCloud("YOUR_PHOTON_APP_ID", photonRegion);
		PhotonNetwork.lobby = TypedLobby.Default;
		PhotonNetwork.ConnectUsingSettings("4.0");
	}
	
	void GUIOptions()
	{
		GUI.skin.button.fontSize = DGUI.FontSizeXXLarge;
		GUI.Box(new Rect(DGUI.GridWidth * 9, DGUI.GridHeight * 2 , DGUI.GridWidth * 26, DGUI.GridHeight * 16), string.Empty);
		
		if (GUI.Button(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 1, DGUI.GridWidth * 5, DGUI.GridHeight * 2), "BACK"))
		{
			// Sound and music are also saved as soon as they change. This Back button is the only
			// place the sensitivity slider's value is stored.
			PlayerPrefs.SetInt("IsSoundOn", isSoundOn ? 1 : 0);
			PlayerPrefs.SetInt("IsMusicOn", isMusicOn ? 1 : 0);
			PlayerPrefs.SetFloat("Sensitivity", sensitivity);

			menuState = MenuState.Menu;
		}

		GUI.skin.label.fontSize = DGUI.FontSize5XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.Label(new Rect(DGUI.GridWidth * 14, DGUI.GridHeight * 3, DGUI.GridWidth * 24, DGUI.GridHeight * 2), "PREFERENCES");
		
		GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleRight;

		GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 7, DGUI.GridWidth * 14, DGUI.GridHeight * 2), "SOUND");
		// The toggle is drawn from isSoundOnPrev. A different return value means the user clicked
		// it this pass.
		isSoundOn = GUI.Toggle(new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 7, DGUI.GridWidth * 2, DGUI.GridWidth * 2), isSoundOnPrev, string.Empty);
		if (isSoundOn != isSoundOnPrev)
		{
			// Applies the change to every zombie source that is still set: volume 0 and pause when
			// off, full volume and play when on.
			for (int i = 0; i < zombieAS.Length; i++)
			{
				if (zombieAS[i] != null)
				{
					if (!isSoundOn) 
					{
						zombieAS[i].volume = 0.0f;
						zombieAS[i].Pause();
					}
					else
					{
						zombieAS[i].volume = 1.0f;
						zombieAS[i].Play();
					}
				}
			}
			isSoundOnPrev = isSoundOn;
			PlayerPrefs.SetInt("IsSoundOn", isSoundOn ? 1 : 0);
		}

		GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 9, DGUI.GridWidth * 14, DGUI.GridHeight * 2), "MUSIC");
		isMusicOn = GUI.Toggle(new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 9, DGUI.GridWidth * 2, DGUI.GridWidth * 2), isMusicOnPrev, string.Empty);
		if (isMusicOn != isMusicOnPrev) 
		{
			// Music pauses and resumes rather than stopping, so it continues where it left off.
			if (!isMusicOn) {musicAS.Pause();} else {musicAS.Play();}
			isMusicOnPrev = isMusicOn;
			PlayerPrefs.SetInt("IsMusicOn", isMusicOn ? 1 : 0);
		}

		GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 11, DGUI.GridWidth * 14, DGUI.GridHeight * 2), "JOYSTICK");
		isJoystickOn = GUI.Toggle(new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 11, DGUI.GridWidth * 2, DGUI.GridWidth * 2), isJoystickOnPrev, string.Empty);
		if (isJoystickOn != isJoystickOnPrev) 
		{
			isJoystickOnPrev = isJoystickOn;
			PlayerPrefs.SetInt("IsJoystickOn", isJoystickOn ? 1 : 0);
		}
		
		// Setup Joystick
		if (isJoystickOn && GUI.Button(new Rect(DGUI.GridWidth * 24, DGUI.GridHeight * 11, DGUI.GridWidth * 9, DGUI.GridWidth * 2.5f), "JOY SETUP"))
		{
			// Update starts capturing bindings from whatever joystickSetupState holds. The setup
			// screen resets it to Fire when closed.
			menuState = MenuState.JoystickSetup;
		}

		GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 13, DGUI.GridWidth * 14, DGUI.GridHeight * 2), "SENSITIVITY");
		// The slider is limited to the Constants minimum and maximum. The value is only stored by
		// Back.
		sensitivity = GUI.HorizontalSlider(new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 13.5f, DGUI.GridWidth * 12, DGUI.GridHeight * 1f), sensitivity, Constants.MinSensitivitySetting, Constants.MaxSensitivitySetting);

		GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 15, DGUI.GridWidth * 14, DGUI.GridHeight * 2), "GRAPHICS");
		// Three buttons in one row. Choosing one saves it and applies its quality level at once.
		graphicsSetting = GUI.SelectionGrid(new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 15, DGUI.GridWidth * 12, DGUI.GridHeight * 2), graphicsSettingPrev, graphicsSettings,
			3);
		if (graphicsSetting != graphicsSettingPrev) 
		{
			PlayerPrefs.SetInt("GraphicsSetting", graphicsSetting);
			QualitySettings.SetQualityLevel(graphicsSetting, true);
			graphicsSettingPrev = graphicsSetting;
		} 
	}	
	
	void GUISinglePlay()
	{
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge; 
		GUI.Box(new Rect(DGUI.GridWidth * 1, DGUI.GridHeight * 0, DGUI.GridWidth * 38, DGUI.GridHeight * 19), string.Empty);

		// Draws six level tiles in two rows of three.
		for (int i = 0; i < 2; i++)
		{
			for (int j = 0; j < 3; j++)
			{ 
				// Rows are spaced by 8 grid widths, not heights, and each tile is 10 wide by 7.5
				// high (a 4:3 shape).
				levelSelectionTexture = new Rect(DGUI.GridWidth * j * 11.5f + DGUI.GridWidth * 3, DGUI.GridWidth * i * 8 + DGUI.GridHeight * 4, DGUI.GridWidth * 10, DGUI.GridWidth * 10 * 3 / 4);
				levelSelectionButton = levelSelectionTexture;
				// Texture index 0 is the "all" filter tile of the survival list, so level n uses
				// texture n + 1. For example, row 1, column 2 draws texture 6 and loads level 5.
				GUI.DrawTexture(levelSelectionTexture, levelTextures[j + i * 3 + 1]);
				if (GUI.Button(levelSelectionButton, string.Empty, skin.customStyles[2]))
				{
					// The loading scene reads the level, the max-wave choice and the game mode
					// from these PlayerPrefs keys.
					PlayerPrefs.SetInt("LevelToBeLoaded", j + i * 3);
					PlayerPrefs.SetInt("StartMaxWave", startAtMaxWave ? 1 : 0);
					PlayerPrefs.SetInt("GameMode", (int)GameMode.Survival);
					Application.LoadLevel("loading");
				}
			}
		}
		
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		if (GUI.Button(new Rect(DGUI.GridWidth * 3, DGUI.GridHeight * 1.5f, DGUI.GridWidth * 5, DGUI.GridHeight * 2), "BACK"))
		{
			menuState = MenuState.Menu;
		}
		
		// Start at Current Wave
		GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleRight;
		// Saved to StartMaxWave only when a level is started.
		startAtMaxWave = GUI.Toggle(new Rect(DGUI.GridWidth * 33.5f, DGUI.GridHeight * 1.5f, DGUI.GridHeight * 2, DGUI.GridHeight * 2), startAtMaxWave, string.Empty);
		// Show Max Available Wave
		GUI.Label(new Rect(DGUI.GridWidth * 3, DGUI.GridHeight * 1.5f, DGUI.GridWidth * 30, DGUI.GridHeight * 2), "Continue from (Wave " + Mathf.Max(1, PlayerPrefs.GetInt("MaxWave", 1)) + ")");
	}
	
	void GUISurvival()
	{
		float roomHeight = 3.5f;
		
		// Draws nothing until the client is inside a lobby and a room list has arrived.
		if (PhotonNetwork.insideLobby && rooms != null)
		{
			GUI.skin.label.fontSize = DGUI.FontSizeXLarge;
			// Rebuilt at most every 0.25 s, so the list drawn below can be up to that old.
			FilterRooms();
			// Each row is 3.5 grid rows high. With the "all" filter there is one create row for
			// each level after the joinable rooms, plus 0.5 spare. The minimum is 15. Example: 3
			// rooms and 7 level textures give 3.5·3 + 3.5·6 + 0.5 = 32 grid rows.
			roomScrollHeight = DGUI.GridHeight * Mathf.Max((roomHeight * filteredRooms.Length + (filter == -1 ? roomHeight * (levelTextures.Length - 1) + 0.5f : roomHeight)), 15f);
			// The view and the content start 4.5 grid rows down, under the header, and the scroll
			// bars are hidden. Scrolling comes only from the touch speeds set in Update.
			roomScroll = GUI.BeginScrollView(new Rect(0, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 31, DGUI.GridHeight * 15), roomScroll, new Rect(0, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 29, roomScrollHeight), GUIStyle.none, GUIStyle.none);
			int i = 0;
			for (i = 0; i < filteredRooms.Length; i++)
			{
				// Draws only the rows that fall inside the visible window around the scroll
				// position, which keeps long room lists cheap.
				if (i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.5f > roomScroll.y && i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 19.5f)
					DrawRoom(i, filteredRooms[i].name, (int)filteredRooms[i].customProperties["level"], (int)filteredRooms[i].customProperties["wave"], filteredRooms[i].playerCount, true);
			}			
			// After the open rooms come rows for new rooms: one per level with the "all" filter,
			// or only the filtered level. Each uses that level's pending random name.
			if (filter == -1)
			{
				for (int j = 0; j < levelTextures.Length - 1; j++)
				{
					// i continues from the room count, so create rows follow the open rooms with
					// no gap.
					if (i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.5f > roomScroll.y && i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.125f  < roomScroll.y + DGUI.GridHeight * 19.5f)
						DrawRoom(i, randomRoomNames[j], j, 1, 0, false);
					i++;
				}
			}
			else
			{
				// This check uses 5.125 for both edges, where the other survival checks use 5.5
				// for the first.
				if (i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.125f > roomScroll.y && i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.125f  < roomScroll.y + DGUI.GridHeight * 19.5f)
					DrawRoom(i, randomRoomNames[filter], filter, 1, 0, false);
				i++;
			}
			GUI.EndScrollView();
						
			// The filter column holds one tile per level texture, 4 grid rows apart. Its content
			// height is 4 rows per texture plus 1.5.
			filterScroll = GUI.BeginScrollView(new Rect(DGUI.GridWidth * 31, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 8, DGUI.GridHeight * 15), filterScroll, new Rect(DGUI.GridWidth * 31, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 7, DGUI.GridHeight * (4 * levelTextures.Length + 1.5f)), GUIStyle.none, GUIStyle.none);
			
			GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
			GUI.Box(new Rect(DGUI.GridWidth * 31, DGUI.GridHeight * 4.75f, DGUI.GridWidth * 8, DGUI.GridHeight * (4 * levelTextures.Length + 1)), string.Empty);
			for (int k = 0; k < levelTextures.Length; k++)
			{
				levelSelectionTexture = new Rect(DGUI.GridWidth * 32.25f, DGUI.GridHeight * k * 4 + DGUI.GridHeight * 5.75f, DGUI.GridWidth * 5.25f, DGUI.GridHeight * 3.4f);
				levelSelectionButton = levelSelectionTexture;
				GUI.DrawTexture(levelSelectionTexture, levelTextures[k]);
				if (GUI.Button(levelSelectionButton, string.Empty, skin.customStyles[2]))
				{
					// Tile 0 means all levels (-1), and tile k shows level k - 1. The room list is
					// scrolled back to the top.
					filter = k - 1;
					roomScroll = Vector2.zero;
				}
			}
			
			GUI.EndScrollView();		
						
			GUI.skin.label.fontSize = (int)(DGUI.FontSizeXLarge * 1.25f);
			GUI.Box(new Rect(DGUI.GridWidth * 1, 0, DGUI.GridWidth * 38, DGUI.GridHeight * 4.25f), string.Empty);
			GUI.Label(new Rect(DGUI.GridWidth * 7, DGUI.GridHeight * 2.75f, DGUI.GridWidth * 8, DGUI.GridHeight * 1.5f), "Room Name");
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.Label(new Rect(DGUI.GridWidth * 14, DGUI.GridHeight * 2.75f, DGUI.GridWidth * 4, DGUI.GridHeight * 1.5f), "Wave");
			GUI.Label(new Rect(DGUI.GridWidth * 18, DGUI.GridHeight * 2.75f, DGUI.GridWidth * 6, DGUI.GridHeight * 1.5f), "Players");
			GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
			GUI.skin.label.alignment = TextAnchor.MiddleRight;
			GUI.Label(new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 0.5f, DGUI.GridWidth * 13, DGUI.GridHeight * 2), playerName);
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			GUI.DrawTexture(new Rect(DGUI.GridWidth * 24, DGUI.GridHeight * 2f, DGUI.GridWidth * 12, DGUI.GridHeight), progressBarBg);
			// The bar fill is 12 grid columns times the progress ratio toward the next XP level.
			GUI.DrawTexture(new Rect(DGUI.GridWidth * 24, DGUI.GridHeight * 2f, DGUI.GridWidth * 12 * Utility.CurrentXPLevelUpRatio(experiencePoints), DGUI.GridHeight), progressBar);
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.Label(new Rect(DGUI.GridWidth * 24, DGUI.GridHeight * 2.1f, DGUI.GridWidth * 12, DGUI.GridHeight), "Level XP");
			GUI.DrawTexture(new Rect(DGUI.GridWidth * 33.5f, DGUI.GridHeight * 1, DGUI.GridWidth * 4, DGUI.GridHeight * 2.4f), levelBg);
			GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
			GUI.color = new Color(0.0f, 0.25f, 0.5f);
			GUI.Label(new Rect(DGUI.GridWidth * 34.5f, DGUI.GridHeight * 0.8f, DGUI.GridWidth * 2, DGUI.GridHeight * 2.8f), Utility.XPToLevel(experiencePoints).ToString());
			GUI.color = Color.white;

			GUI.skin.label.fontSize = DGUI.FontSizeMedium;
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			if (GUI.Button(new Rect(DGUI.GridWidth * 2.5f, DGUI.GridHeight * 1, DGUI.GridWidth * 5, DGUI.GridHeight * 2), "BACK"))
			{
				menuState = MenuState.ModeSelection;
			}	
			if (GUI.Button(new Rect(DGUI.GridWidth * 8.5f, DGUI.GridHeight * 1, DGUI.GridWidth * 10, DGUI.GridHeight * 2), "RANDOM"))
			{
				menuState = MenuState.Connecting;
				// Joins a random room that is not full and has a wave at or below the player's
				// level. The level is stored before the join completes, so OnJoinedRoom can load
				// it.
				if (filteredJoinableRooms.Length > 0)
				{
					// With no open room to join, creates one on a random level. The room is hidden
					// from the lobby list and starts at wave 1.
					RoomInfo room = filteredJoinableRooms[Random.Range(0, filteredJoinableRooms.Length)];
					PhotonNetwork.JoinRoom(room.name);
					PlayerPrefs.SetInt("LevelToBeLoaded", (int)room.customProperties["level"]);
				}
				else
				{
					Hashtable roomProperties = new Hashtable();
					roomProperties.Add("full", 0);
					roomProperties.Add("wave", 1);
					// Random.Range with ints excludes the maximum, so with 7 level textures the
					// level is 0 to 5.
					int level = Random.Range(0, levelTextures.Length - 1);
					roomProperties.Add("level", level);
					PlayerPrefs.SetInt("LevelToBeLoaded", level);
					// Only level and wave are listed for the lobby, and FilterRooms needs both of
					// them in the room list.
					RoomOptions roomOptions = new RoomOptions() {cleanupCacheOnLeave = false, customRoomProperties = roomProperties, maxPlayers = Constants.SurvivalMaxPlayers, isOpen = true, isVisible = false, customRoomPropertiesForLobby = new[]{"level", "wave"}};
					PhotonNetwork.CreateRoom(Utility.RandomRoomName(), roomOptions, TypedLobby.Default);
				}	
			}
		}
	}
	
	void GUINewModes()
	{
		float roomHeight = 3.5f;
		
		if (PhotonNetwork.insideLobby && rooms != null)
		{
			GUI.skin.label.fontSize = DGUI.FontSizeXLarge;
			FilterRooms();
			// Same layout rules as GUISurvival, with one create row per new-mode texture after the
			// first.
			roomScrollHeight = DGUI.GridHeight * Mathf.Max((roomHeight * filteredRooms.Length + (filter == -1 ? roomHeight * (newModeTextures.Length - 1) + 0.5f : roomHeight)), 15f);
			roomScroll = GUI.BeginScrollView(new Rect(0, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 31, DGUI.GridHeight * 15), roomScroll, new Rect(0, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 29, roomScrollHeight), GUIStyle.none, GUIStyle.none);
			int i = 0;
			for (i = 0; i < filteredRooms.Length; i++)
			{
				// Room numbers are turned into tile indexes by subtracting
				// modeSelectionTextures.Length. Creation adds levelTextures.Length - 1, so the two
				// offsets must be equal for a room to show its own tile.
				if (i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.125f > roomScroll.y && i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 19.5f)
					DrawNewModeRoom(i, filteredRooms[i].name, (int)filteredRooms[i].customProperties["level"] - modeSelectionTextures.Length, filteredRooms[i].playerCount, true);
			}			
			// Create rows pass the tile index (0 for the first mode), and DrawNewModeRoom adds the
			// level offset when it creates the room.
			if (filter == -1)
			{
				for (int j = 0; j < newModeTextures.Length - 1; j++)
				{
					if (i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.125f > roomScroll.y && i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 19.5f)
						DrawNewModeRoom(i, randomRoomNames[j], j, 0, false);
					i++;
				}
			}
			else
			{
				// filter already includes the mode offset, so it is removed here to index the
				// names and textures.
				if (i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.125f > roomScroll.y && i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 19.5f)
					DrawNewModeRoom(i, randomRoomNames[filter - modeSelectionTextures.Length], filter - modeSelectionTextures.Length, 0, false);
				i++;
			}
			GUI.EndScrollView();
			
			filterScroll = GUI.BeginScrollView(new Rect(DGUI.GridWidth * 31, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 8, DGUI.GridHeight * 15), filterScroll, new Rect(DGUI.GridWidth * 31, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 7, DGUI.GridHeight * (4 * newModeTextures.Length + 1.5f)), GUIStyle.none, GUIStyle.none);
			
			GUI.skin.button.fontSize = DGUI.FontSizeLarge;
			GUI.Box(new Rect(DGUI.GridWidth * 31, DGUI.GridHeight * 4.75f, DGUI.GridWidth * 8, DGUI.GridHeight * (4 * newModeTextures.Length + 1)), string.Empty);
			for (int k = 0; k < newModeTextures.Length; k++)
			{
				levelSelectionTexture = new Rect(DGUI.GridWidth * 32.25f, DGUI.GridHeight * k * 4 + DGUI.GridHeight * 5.75f, DGUI.GridWidth * 5.25f, DGUI.GridHeight * 3.4f);
				levelSelectionButton = levelSelectionTexture;
				GUI.DrawTexture(levelSelectionTexture, newModeTextures[k]);
				if (GUI.Button(levelSelectionButton, string.Empty, skin.customStyles[2]))
				{
					// Tile 0 is "all" (-1). Tile k filters on level k - 1 +
					// modeSelectionTextures.Length, the numbering that FilterRooms compares
					// against.
					filter = (k == 0 ? k - 1 : k - 1 + modeSelectionTextures.Length);
					roomScroll = Vector2.zero;
				}
			}
			
			GUI.EndScrollView();
						
			GUI.Box(new Rect(DGUI.GridWidth * 1, 0, DGUI.GridWidth * 38, DGUI.GridHeight * 4.25f), string.Empty);
			GUI.Label(new Rect(DGUI.GridWidth * 7, DGUI.GridHeight * 2.75f, DGUI.GridWidth * 8, DGUI.GridHeight * 1.5f), "Room Name");
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.Label(new Rect(DGUI.GridWidth * 17, DGUI.GridHeight * 2.75f, DGUI.GridWidth * 6, DGUI.GridHeight * 1.5f), "Players");
			GUI.skin.label.alignment = TextAnchor.MiddleRight;
			GUI.Label(new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 0.5f, DGUI.GridWidth * 13, DGUI.GridHeight * 2), playerName);
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			GUI.DrawTexture(new Rect(DGUI.GridWidth * 24, DGUI.GridHeight * 2f, DGUI.GridWidth * 12, DGUI.GridHeight), progressBarBg);
			GUI.DrawTexture(new Rect(DGUI.GridWidth * 24, DGUI.GridHeight * 2f, DGUI.GridWidth * 12 * Utility.CurrentXPLevelUpRatio(experiencePoints), DGUI.GridHeight), progressBar);
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.Label(new Rect(DGUI.GridWidth * 24, DGUI.GridHeight * 2.1f, DGUI.GridWidth * 12, DGUI.GridHeight), "Level XP");
			GUI.DrawTexture(new Rect(DGUI.GridWidth * 33.5f, DGUI.GridHeight * 1, DGUI.GridWidth * 4, DGUI.GridHeight * 2.4f), levelBg);
			GUI.skin.label.fontSize = DGUI.FontSize5XLarge;
			GUI.color = new Color(0.0f, 0.25f, 0.5f);
			GUI.Label(new Rect(DGUI.GridWidth * 34.5f, DGUI.GridHeight * 0.8f, DGUI.GridWidth * 2, DGUI.GridHeight * 2.8f), Utility.XPToLevel(experiencePoints).ToString());
			GUI.color = Color.white;

			GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
			GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			if (GUI.Button(new Rect(DGUI.GridWidth * 2.5f, DGUI.GridHeight * 1, DGUI.GridWidth * 5, DGUI.GridHeight * 2), "BACK"))
			{
				menuState = MenuState.ModeSelection;
			}	
			if (GUI.Button(new Rect(DGUI.GridWidth * 8.5f, DGUI.GridHeight * 1, DGUI.GridWidth * 10, DGUI.GridHeight * 2), "RANDOM"))
			{
				menuState = MenuState.Connecting;
				// Same join-or-create rule as survival, but without the wave check, because
				// FilterRooms treats every open room of other modes as joinable.
				if (filteredJoinableRooms.Length > 0)
				{
					RoomInfo room = filteredJoinableRooms[Random.Range(0, filteredJoinableRooms.Length)];
					PhotonNetwork.JoinRoom(room.name);
					PlayerPrefs.SetInt("LevelToBeLoaded", (int)room.customProperties["level"]);
				}
				else
				{
					Hashtable roomProperties = new Hashtable();
					roomProperties.Add("full", 0);
					// New-mode levels are numbered after the survival levels, one for each new-mode
					// tile but the "all" one: from levelTextures.Length - 1 up to
					// levelTextures.Length + newModeTextures.Length - 3 (the max is exclusive).
					int level = Random.Range(levelTextures.Length - 1, levelTextures.Length + newModeTextures.Length - 2);
					roomProperties.Add("level", level);
					PlayerPrefs.SetInt("LevelToBeLoaded", level);
					// The lobby property list names wave even though new-mode rooms only set
					// level.
					RoomOptions roomOptions = new RoomOptions() {cleanupCacheOnLeave = false, customRoomProperties = roomProperties, maxPlayers = Constants.NewModesMaxPlayers, isOpen = true, isVisible = false, customRoomPropertiesForLobby = new[]{"level", "wave"}};
					PhotonNetwork.CreateRoom(Utility.RandomRoomName(), roomOptions, TypedLobby.Default);
				}
			}
		}
	}
	
	void GUICounter()
	{
		GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		// Full-screen placeholder screen with a BACK button to the main menu.
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, skin.customStyles[1]);
		GUI.DrawTexture(new Rect((Screen.width - DGUI.GridHeight * 20)/2, DGUI.GridHeight * 0.5f, DGUI.GridHeight * 20, DGUI.GridHeight * 17), comingSoon);
		if (GUI.Button(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 1, DGUI.GridWidth * 5, DGUI.GridHeight * 2), "BACK"))
		{
			menuState = MenuState.Menu;
		}	
	}
		
	void GUIModeSelection()
	{
		GUI.skin.label.alignment = TextAnchor.UpperCenter;

		GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
		GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 0, DGUI.GridWidth * 36, DGUI.GridHeight * 19.5f), string.Empty);
		
		// OnJoinedLobby switches to this screen after the default lobby is joined. Until the
		// client is inside a lobby, only a connecting message shows.
		if (!PhotonNetwork.insideLobby) 
		{
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.Label(new Rect(DGUI.GridWidth * 10, DGUI.GridHeight * 0, DGUI.GridWidth * 20, DGUI.GridHeight * 16), "CONNECTING TO MASTER SERVER...");
		}
		else
		{
			GUI.skin.label.alignment = TextAnchor.LowerCenter;
			GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
			GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 0, DGUI.GridWidth * 10, DGUI.GridHeight * 2), "LOBBY PLAYERS");			
			GUI.Label(new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 0, DGUI.GridWidth * 10, DGUI.GridHeight * 2), "ROOMS");			
			GUI.Label(new Rect(DGUI.GridWidth * 26, DGUI.GridHeight * 0, DGUI.GridWidth * 10, DGUI.GridHeight * 2), "GAME PLAYERS");			
			
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
			GUI.Box(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 2, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), string.Empty, skin.customStyles[1]);
			GUI.Box(new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 2, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), string.Empty, skin.customStyles[1]);
			GUI.Box(new Rect(DGUI.GridWidth * 26, DGUI.GridHeight * 2, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), string.Empty, skin.customStyles[1]);
			GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 2.25f, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), PhotonNetwork.countOfPlayersOnMaster.ToString());
			GUI.Label(new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 2.25f, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), PhotonNetwork.countOfRooms.ToString());
			GUI.Label(new Rect(DGUI.GridWidth * 26, DGUI.GridHeight * 2.25f, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), PhotonNetwork.countOfPlayersInRooms.ToString());

			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
						
			// Six mode tiles in two rows of three, each 10 grid columns wide and 6.75 high. Each
			// tile's button sits over its texture.
			modeSelectionTexture = new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 4, DGUI.GridWidth * 10, DGUI.GridWidth * 9 * 3/4);
			GUI.DrawTexture(modeSelectionTexture, modeSelectionTextures[0]);
			// A tile joins that mode's named lobby and stores the mode for the game scene. The
			// filter is reset to all levels. OnJoinedLobby then opens the room list.
			if (!isModeScrolling && GUI.Button(modeSelectionTexture, string.Empty, skin.customStyles[2]))
			{				
				TypedLobby lobby = new TypedLobby("Survival", LobbyType.Default);
				PhotonNetwork.JoinLobby(lobby);
				PlayerPrefs.SetInt("GameMode", (int)GameMode.Survival);
				menuState = MenuState.FetchingRoomList;
				gameMode = GameMode.Survival;
				filter = -1;
			}
			
			modeSelectionTexture = new Rect(DGUI.GridWidth *15, DGUI.GridHeight * 4, DGUI.GridWidth * 10, DGUI.GridWidth * 9 * 3/4);
			GUI.DrawTexture(modeSelectionTexture, modeSelectionTextures[1]);
			if (!isModeScrolling && GUI.Button(modeSelectionTexture, string.Empty, skin.customStyles[2]))
			{				
				TypedLobby lobby = new TypedLobby("Deathmatch", LobbyType.Default);
				PhotonNetwork.JoinLobby(lobby);
				PlayerPrefs.SetInt("GameMode", (int)GameMode.Deathmatch);
				menuState = MenuState.FetchingRoomList;
				gameMode = GameMode.Deathmatch;
				filter = -1;
			}
			
			modeSelectionTexture = new Rect(DGUI.GridWidth * 26, DGUI.GridHeight * 4, DGUI.GridWidth * 10, DGUI.GridWidth * 9 * 3/4);
			GUI.DrawTexture(modeSelectionTexture, modeSelectionTextures[2]);
			if (!isModeScrolling && GUI.Button(modeSelectionTexture, string.Empty, skin.customStyles[2]))
			{
				TypedLobby lobby = new TypedLobby("TeamDeathmatch", LobbyType.Default);
				PhotonNetwork.JoinLobby(lobby);
				PlayerPrefs.SetInt("GameMode", (int)GameMode.TeamDeathmatch);
				menuState = MenuState.FetchingRoomList;
				gameMode = GameMode.TeamDeathmatch;
				filter = -1;
			}

			modeSelectionTexture = new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 10.5f, DGUI.GridWidth * 10, DGUI.GridWidth * 9 * 3/4);
			GUI.DrawTexture(modeSelectionTexture, modeSelectionTextures[3]);
			if (!isModeScrolling && GUI.Button(modeSelectionTexture, string.Empty, skin.customStyles[2]))
			{				
				TypedLobby lobby = new TypedLobby("CaptureTheFlag", LobbyType.Default);
				PhotonNetwork.JoinLobby(lobby);
				PlayerPrefs.SetInt("GameMode", (int)GameMode.CaptureTheFlag);
				menuState = MenuState.FetchingRoomList;
				gameMode = GameMode.CaptureTheFlag;
				filter = -1;
			}
			modeSelectionTexture = new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 10.5f, DGUI.GridWidth * 10, DGUI.GridWidth * 9 * 3/4);
			GUI.DrawTexture(modeSelectionTexture, modeSelectionTextures[4]);
			if (!isModeScrolling && GUI.Button(modeSelectionTexture, string.Empty, skin.customStyles[2]))
			{				
				TypedLobby lobby = new TypedLobby("ZombieInfection", LobbyType.Default);
				PhotonNetwork.JoinLobby(lobby);
				PlayerPrefs.SetInt("GameMode", (int)GameMode.ZombieInfection);
				menuState = MenuState.FetchingRoomList;
				gameMode = GameMode.ZombieInfection;
				filter = -1;
			}
			modeSelectionTexture = new Rect(DGUI.GridWidth * 26, DGUI.GridHeight * 10.5f, DGUI.GridWidth * 10, DGUI.GridWidth * 9 * 3/4);
			GUI.DrawTexture(modeSelectionTexture, modeSelectionTextures[5]);
			if (!isModeScrolling && GUI.Button(modeSelectionTexture, string.Empty, skin.customStyles[2]))
			{				
				TypedLobby lobby = new TypedLobby("HostageRandomescue", LobbyType.Default);
				PhotonNetwork.JoinLobby(lobby);
				PlayerPrefs.SetInt("GameMode", (int)GameMode.HostageRescue);
				menuState = MenuState.FetchingRoomList;
				gameMode = GameMode.HostageRescue;
				filter = -1;
			}		

			// Hides the mode screen and disconnects. isDisconnecting is set first, so the
			// disconnect callback keeps the main menu.
			if (DGUI.Button(20, 17, 8, 2, "BACK"))
			{
				ToggleDisableObjects(true);
				menuState = MenuState.Menu;
				isDisconnecting = true;
				PhotonNetwork.Disconnect();
			}
		}
	}
	
	void GUIConnectionFail()
	{
		GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), string.Empty);
		GUI.Label(new Rect(DGUI.GridWidth * 5, DGUI.GridHeight * 2, DGUI.GridWidth * 30, DGUI.GridHeight * 16), "CONNECTION FAILED. PLEASE CHECK YOUR INTERNET CONNECTION AND TRY AGAIN.");

		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		if (GUI.Button(new Rect(DGUI.GridWidth * 17, DGUI.GridHeight * 15, DGUI.GridWidth * 6, DGUI.GridHeight * 2), "BACK"))
		{
			// Returns to the main menu without disconnecting, because this screen is reached after
			// the connection has already failed.
			ToggleDisableObjects(true);
			menuState = MenuState.Menu;
		}
	}
	
	void GUIServerIssues()
	{
		GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), string.Empty);
		GUI.Label(new Rect(DGUI.GridWidth * 5, DGUI.GridHeight * 2, DGUI.GridWidth * 30, DGUI.GridHeight * 16), "CONNECTION FAILED. SERVER MIGHT BE HAVING ISSUES. TRY AGAIN IN A FEW MINUTES.");
		
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		if (GUI.Button(new Rect(DGUI.GridWidth * 17, DGUI.GridHeight * 15, DGUI.GridWidth * 6, DGUI.GridHeight * 2), "BACK"))
		{
			// Rejoins the last mode lobby recorded by OnJoinedLobby, and shows the fetching screen
			// until the list arrives.
			menuState = MenuState.FetchingRoomList;
			PhotonNetwork.JoinLobby(joinedLobby);
		}
	}
	
	void GUIJoinFail()
	{
		GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), string.Empty);
		GUI.Label(new Rect(DGUI.GridWidth * 5, DGUI.GridHeight * 2, DGUI.GridWidth * 30, DGUI.GridHeight * 16), "ROOM IS FULL OR CLOSED. PLEASE TRY ANOTHER ROOM.");
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		if (GUI.Button(new Rect(DGUI.GridWidth * 17, DGUI.GridHeight * 15, DGUI.GridWidth * 6, DGUI.GridHeight * 2), "OK"))
		{
			menuState = MenuState.FetchingRoomList;
			// Same recovery as GUIServerIssues: back to the last mode lobby's room list.
			PhotonNetwork.JoinLobby(joinedLobby);
		}
	}
	
	void GUIConnecting()
	{
		GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), string.Empty);
		GUI.Label(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), "Mod By jdoe - modsite.example");
	}
	
	void GUIFetchingRoomList()
	{
		GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), string.Empty);
		GUI.Label(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), "FETCHING ROOM LIST...");
	}
	
	void GUIJoystickSetup()
	{
		GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		// Shows the prompt for the binding Update is waiting for. The button reads Cancel until
		// all five are set, then OK.
		switch(joystickSetupState)
		{
			case JoystickSetupState.Fire:
				GUI.Label(joystickDirectionsLabel, "Press a button for\n\nFIRE");
				joystickSetupbuttonText = "Cancel";
				break;
			case JoystickSetupState.Reload:
				GUI.Label(joystickDirectionsLabel, "Press a button for\n\nRELOAD");
				joystickSetupbuttonText = "Cancel";
				break;
			case JoystickSetupState.Switch:
				GUI.Label(joystickDirectionsLabel, "Press a button for\n\nSWITCH WEAPONS");
				joystickSetupbuttonText = "Cancel";
				break;
			case JoystickSetupState.Repair:
				GUI.Label(joystickDirectionsLabel, "Press a button for\n\nREPAIR");
				joystickSetupbuttonText = "Cancel";
				break;
			case JoystickSetupState.Escape:
				GUI.Label(joystickDirectionsLabel, "Press a button for\n\nESCAPE");
				joystickSetupbuttonText = "Cancel";
				break;
			case JoystickSetupState.Complete:
				GUI.Label(joystickDirectionsLabel, "Joystick setup has been completed.\nPress OK to go back.");
				joystickSetupbuttonText = "OK";
				break;
			default:
				break;
		}
		
		// Back
		if (GUI.Button(new Rect(DGUI.GridWidth * 16, DGUI.GridHeight * 16, DGUI.GridWidth * 8, DGUI.GridHeight * 2), joystickSetupbuttonText))
		{
			// Resets the sequence for the next visit. Bindings already captured stay saved,
			// because Update stores each one as it is pressed.
			joystickSetupState = JoystickSetupState.Fire;
			menuState = MenuState.Options;
		}
	}
	
	int GetPressedButton()
	{
		// Checks joystick buttons 0 to 19 and returns the lowest one pressed down this frame, or
		// -1 when none was.
		for (int i = 0; i < 20; i++)
		{
			try
			{
				// Input.GetKeyDown throws for a key name the input system does not know. Such an
				// exception is ignored and the next button is tried.
				if (Input.GetKeyDown("joystick button " + i))
				{
					return i;
				}
			}
			catch
			{
			}
		}
		return -1;
	}

	void DrawRoom(int i, string roomName, int level, int wave, int playerCount, bool isJoin)
	{
		float roomHeight = 3.5f;
		
		// Row i sits 3.5 grid rows below row i - 1, starting 4.75 rows down, inside the room
		// scroll view.
		GUI.Box(new Rect(DGUI.GridWidth * 1, i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 4.75f, DGUI.GridWidth * 30, DGUI.GridHeight * 3.5f), string.Empty);
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.skin.label.fontSize = DGUI.FontSizeXLarge;
		// level + 1 skips texture 0, the "all" filter tile.
		GUI.DrawTexture(new Rect(DGUI.GridWidth * 2.5f, i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.75f, DGUI.GridWidth * 3.25f, DGUI.GridHeight * 2.25f), levelTextures[level + 1]);
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
		GUI.Label(new Rect(DGUI.GridWidth * 7.5f, i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.5f, DGUI.GridWidth * 8, DGUI.GridHeight * 2.5f), roomName);
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Label(new Rect(DGUI.GridWidth * 14, i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.5f, DGUI.GridWidth * 4, DGUI.GridHeight * 2.5f), wave.ToString());
		GUI.Label(new Rect(DGUI.GridWidth * 18, i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.5f, DGUI.GridWidth * 4, DGUI.GridHeight * 2.5f), playerCount + "/" + Constants.SurvivalMaxPlayers);
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		// Rooms whose wave is above the player's XP level get a disabled "Low XP" button.
		if (wave > Utility.XPToLevel(experiencePoints))
		{
			GUI.enabled = false;
			GUI.Button(new Rect(DGUI.GridWidth * 22.5f, i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.75f, DGUI.GridWidth * 6.5f, DGUI.GridHeight * 2), "Low XP");
			GUI.enabled = true;
		}
		else
		{
			bool hasPlayers = playerCount > 0;
			skin.customStyles[5].fontSize = DGUI.FontSizeXXLarge;
			// A full room disables the button. GUI.enabled is restored after it.
			if (playerCount >= Constants.SurvivalMaxPlayers) GUI.enabled = false;
			if (GUI.Button(new Rect(DGUI.GridWidth * 22.5f, i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.75f, DGUI.GridWidth * 6.5f, DGUI.GridHeight * 2), (hasPlayers ? "Join" : "Create"), (hasPlayers ? skin.customStyles[5] : skin.button)))
			{
				menuState = MenuState.Connecting;
				if (!isJoin) 
				{
					// Create rows build a hidden room with the row's wave and level, named with
					// that level's pending random name.
					Hashtable roomProperties = new Hashtable();
					roomProperties.Add("full", 0);
					roomProperties.Add("wave", wave);
					roomProperties.Add("level", level);
					
					RoomOptions roomOptions = new RoomOptions() {cleanupCacheOnLeave = false, customRoomProperties = roomProperties, maxPlayers = Constants.SurvivalMaxPlayers, isOpen = true, isVisible = false, customRoomPropertiesForLobby = new[]{"level", "wave"}};
					PhotonNetwork.CreateRoom(roomName, roomOptions, TypedLobby.Default);
					// The pending name for this level is replaced, so the next create row gets a
					// new name.
					randomRoomNames[level] = Utility.RandomRoomName();
				}
				else
				{
					PhotonNetwork.JoinRoom(roomName);
				}
				// Stored for both join and create. OnJoinedRoom then loads the "loading" scene,
				// which reads it.
				PlayerPrefs.SetInt("LevelToBeLoaded", level);
			}
			GUI.enabled = true;
		}
	}
	
	void DrawNewModeRoom(int i, string roomName, int level, int playerCount, bool isJoin)
	{
		float roomHeight = 3.5f;
		
		GUI.Box(new Rect(DGUI.GridWidth * 1, i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 4.75f, DGUI.GridWidth * 30, DGUI.GridHeight * 3.5f), string.Empty);
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.skin.label.fontSize = DGUI.FontSizeXLarge;
		// Here level is the tile index, not the room's level number, so level + 1 skips the "all"
		// tile.
		GUI.DrawTexture(new Rect(DGUI.GridWidth * 2.5f, i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.75f, DGUI.GridWidth * 3.25f, DGUI.GridHeight * 2.25f), newModeTextures[level + 1]);
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
		GUI.Label(new Rect(DGUI.GridWidth * 7.5f, i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.5f, DGUI.GridWidth * 8, DGUI.GridHeight * 2.5f), roomName);
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Label(new Rect(DGUI.GridWidth * 18, i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.5f, DGUI.GridWidth * 4, DGUI.GridHeight * 2.5f), playerCount + "/" + Constants.NewModesMaxPlayers);
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		bool hasPlayers = playerCount > 0;
		skin.customStyles[5].fontSize = DGUI.FontSizeXXLarge;
		if (playerCount >= Constants.NewModesMaxPlayers) GUI.enabled = false;
		if (GUI.Button(new Rect(DGUI.GridWidth * 22.5f, i * DGUI.GridHeight * roomHeight + DGUI.GridHeight * 5.75f, DGUI.GridWidth * 6.5f, DGUI.GridHeight * 2), (hasPlayers ? "Join" : "Create"), (hasPlayers ? skin.customStyles[5] : skin.button)))
		{
			menuState = MenuState.Connecting;
			if (!isJoin) 
			{
				Hashtable roomProperties = new Hashtable();
				roomProperties.Add("full", 0);
				// Turns the tile index into the stored level number by adding levelTextures.Length
				// - 1. For example, 7 level textures and tile index 2 give level 8.
				roomProperties.Add("level", level + levelTextures.Length - 1);
				
				RoomOptions roomOptions = new RoomOptions() {cleanupCacheOnLeave = false, customRoomProperties = roomProperties, maxPlayers = Constants.NewModesMaxPlayers, isOpen = true, isVisible = false, customRoomPropertiesForLobby = new[]{"level", "wave"}};
				PhotonNetwork.CreateRoom(roomName, roomOptions, TypedLobby.Default);
				randomRoomNames[level] = Utility.RandomRoomName();
			}
			else
			{
				PhotonNetwork.JoinRoom(roomName);
			}
			PlayerPrefs.SetInt("LevelToBeLoaded", level + levelTextures.Length - 1);
		}
		// Restores GUI.enabled whether or not the full-room check turned it off.
		GUI.enabled = true;
	}
		
	/// <summary>
	/// Rebuilds the filtered lists at most every 0.25 s rather than on every OnGUI call, and at
	/// once after the room list changes.
	/// filteredRooms holds every non-full room that matches the filter. filteredJoinableRooms also
	/// drops survival rooms above the player's XP level.
	/// </summary>
	void FilterRooms()
	{
		// The float.MinValue set by a room list update makes this test pass on the next call.
		if (Time.time > lastFilterUpdate + 0.25f)
		{
			lastFilterUpdate = Time.time;
			List<RoomInfo> newRooms = new List<RoomInfo>();
			List<RoomInfo> joinableRooms = new List<RoomInfo>();
			for (int i = 0; i < rooms.Length; i++)
			{
				if (!HasValidRoomProperties(rooms[i]))
				{
					continue;
				}
				// With filter -1 every valid room passes. Otherwise the room's level must equal
				// the filter exactly.
				if (filter == -1 || (filter > -1 && (int)rooms[i].customProperties["level"] == filter))
				{
					// Full rooms are left out of both lists.
					if (rooms[i].maxPlayers > rooms[i].playerCount)
					{
						newRooms.Add(rooms[i]);
						// In survival, a room counts as joinable only if its wave is at or below
						// the player's level. Every open room of other modes is joinable.
						if (gameMode == GameMode.Survival && (int)rooms[i].customProperties["wave"] <= Utility.XPToLevel(experiencePoints)) 
						{
							joinableRooms.Add(rooms[i]);
						}
						else if (gameMode != GameMode.Survival)
						{
							joinableRooms.Add(rooms[i]);
						}
					}
				}
			}
			// Both arrays are replaced together, so the drawing code and the RANDOM button see the
			// same snapshot.
			filteredRooms = newRooms.ToArray();
			filteredJoinableRooms = joinableRooms.ToArray();
		}
	}

	private bool HasValidRoomProperties(RoomInfo room)
	{
		// Rooms with no property table, or with a level that is not an int, are skipped, so the
		// casts in FilterRooms and the drawing code cannot fail on them.
		if (room == null || room.customProperties == null || !(room.customProperties["level"] is int))
		{
			return false;
		}
		int level = (int)room.customProperties["level"];
		if (gameMode == GameMode.Survival)
		{
			// Survival rooms also need an int wave and a level from 0 to levelTextures.Length - 2.
			// For example, 7 textures allow levels 0 to 5.
			return room.customProperties["wave"] is int && level >= 0 && level + 1 < levelTextures.Length;
		}
		// Other modes subtract modeSelectionTextures.Length first. The result must index a
		// new-mode texture after the "all" tile.
		int modeLevel = level - modeSelectionTextures.Length;
		return modeLevel >= 0 && modeLevel + 1 < newModeTextures.Length;
	}
	
	public void ToggleDisableObjects(bool isOn)
	{
		for (int i = 0; i < disableObjects.Length; i++)
		{
			// Entries left null in the inspector are skipped.
			if (disableObjects[i] != null) disableObjects[i].SetActive(isOn);
		}
	}

	void ToggleRoom()
	{
		if (PhotonNetwork.room != null) 
		{
			// A full room is closed and hidden from the lobby. Otherwise it is opened and made
			// visible again. Nothing happens when not in a room.
			if (PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers)
			{
				PhotonNetwork.room.open = false;
				PhotonNetwork.room.visible = false;
			}
			else
			{
				PhotonNetwork.room.open = true;
				PhotonNetwork.room.visible = true;
			}
		}
	}

	public void LevelUp() {
		// Adds the amount Utility.LevelUp returns for the current XP, and saves the new total
		// right away.
		experiencePoints += Utility.LevelUp(experiencePoints);
		PlayerPrefs.SetInt("ExperiencePoints", experiencePoints);
	}
	
	void SetOutfit(int i)
	{
	}

	void SetFlag(int f)
	{
	}
	// End Region: OnGUI	

	// Region: OnApplicationPause, OnApplicationFocus, Watch Dog
	void OnApplicationPause(bool pause)
	{
		// When no ad is shown, going to the background disconnects right away.
		if (pause)
		{
			if (!isAdShown)
			{
				if (PhotonNetwork.connected)
				{
					PhotonNetwork.Disconnect();
				}
			}
			else
			{
				// While an ad is shown, incoming messages are held rather than dropped. The
				// watchdog disconnects if the app stays in the background too long.
				PhotonNetwork.isMessageQueueRunning = false;
				StartWatchDogThread();
			}
		}
		else
		{
			if (isAdShown)
			{
				// On resume after an ad, message processing starts again and the pending watchdog
				// is stopped.
				isAdShown = false;
				PhotonNetwork.isMessageQueueRunning = true;
				AbortWatchDogThread();
			}
		}
	}

	void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			// Applies the saved audio flags again when focus returns. Here 0 means off, the value
			// GUIOptions saves.
			if (PlayerPrefs.GetInt("IsMusicOn") == 0) {musicAS.Pause();} else {musicAS.Play();}
			for (int i = 0; i < zombieAS.Length; i++)
			{
				if (PlayerPrefs.GetInt("IsSoundOn") == 0 && zombieAS[i] != null)
				{
					zombieAS[i].volume = 0.0f;
					zombieAS[i].Pause();
				}
			}
		}
	}

	void StartWatchDogThread()
	{
		// A background thread, so it does not keep the process alive at exit.
		watchDogThread = new Thread(WatchDogLoop);
	    watchDogThread.IsBackground = true;
		watchDogThread.Start();
	}
	
	void AbortWatchDogThread()
	{
		if (watchDogThread != null)
		{
			// Abort raises ThreadAbortException in the sleeping thread. WatchDogLoop catches it,
			// and the disconnect is skipped.
			watchDogThread.Abort();
			watchDogThread = null;
		}
	}

	void WatchDogLoop()
	{
		try
		{
			// After 45 s in the background, message processing is started again and the client
			// disconnects.
			Thread.Sleep(45000);
			PhotonNetwork.isMessageQueueRunning = true;
			PhotonNetwork.Disconnect();
			Debug.Log("Photon Disconnected Due To Background Inactivity");
		}
		catch
		{
			Debug.Log("Background Thread Abort");
		}
	}
	// End Region: OnApplicationPause, OnApplicationFocus
	
	// Region: Photon callbacks
	void OnConnectedToPhoton()
	{
		// Trims the name and caps it at 20 characters. Names shorter than 7 are framed with
		// markers: "Bob" becomes "## Bob ##".
		string newName = playerName.Trim();
		newName = newName.Substring(0, Mathf.Min(newName.Length, 20));
		
		if (newName.Length < 7)
		{
			newName = "## " + newName + " ##";
		}
		
		PhotonNetwork.player.name = newName;
		PhotonNetwork.sendRate = 12;
		PhotonNetwork.sendRateOnSerialize = 10;
	}
	
	void OnJoinedLobby() 
	{
		// A named lobby is remembered so the failure screens can rejoin it. Any named lobby other
		// than "MultiPlayLobby" opens the room list. The default lobby opens mode selection.
		if (!PhotonNetwork.lobby.IsDefault)
		{
			joinedLobby = PhotonNetwork.lobby;
			if (PhotonNetwork.lobby.Name != "MultiPlayLobby") menuState = MenuState.MultiPlayLevelSelection;
		}
		else
		{
			menuState = MenuState.ModeSelection;
		}
	}
	
	void OnJoinedRoom()
	{
		// Stops message processing before the scene change, so no network messages are handled
		// during the load.
		PhotonNetwork.isMessageQueueRunning = false;
		ToggleRoom();	
		Application.LoadLevel("loading");
	}
	
	void OnCreatedRoom()
	{
	}
	
	void OnReceivedRoomListUpdate()
	{
		// Keeps the new list and forces FilterRooms to rebuild on its next call.
		rooms = PhotonNetwork.GetRoomList();
		lastFilterUpdate = float.MinValue;
	}

	void OnFailedToConnectToPhoton(object parameters)
	{
		Debug.Log("Connection Failed");
		menuState = MenuState.ConnectionFail;
	}

	void OnDisconnectedFromPhoton()
	{
		ToggleRoom();
		// The failure screen shows only for disconnects not started by this menu.
		if (!isDisconnecting) 
			menuState = MenuState.ConnectionFail;
	}

	void OnPhotonCreateRoomFailed()
	{
		Debug.Log("Create Room Failed");
		// Create and join failures share the room-full screen, whose OK button rejoins the last
		// lobby.
		menuState = MenuState.JoinFail;
	}

	void OnPhotonJoinRoomFailed()
	{
		Debug.Log("Join Room Failed");
		menuState = MenuState.JoinFail;
	}
	
	void OnConnectionFail()
	{
		Debug.Log("Connection Failed");
		menuState = MenuState.ConnectionFail;
	}

	void OnLeftRoom()
	{
		ToggleRoom();
	}
	// End Region: Photon callbacks

	//======================================================
	// 			GUI Helpers
	//======================================================
	private bool GUIButton(float x, float y, float width, float height, string text, HAlign halign = HAlign.CENTER, VAlign valign = VAlign.CENTER,
		float minX = 10, float minY = 10, float maxX=1000, float maxY=1000)
	{
		// Position and size are given as percentages of the screen. The size is then clamped to
		// the given pixel limits.
		float screenWidth = Screen.width;
        float screenHeight = Screen.height;
    	float w = Mathf.Clamp(screenWidth * width/100.0f, minX, maxX);
        float h = Mathf.Clamp(screenHeight  * height/100.0f, minY, maxY);

        // Shifts the rect by w·(halign/2 - 0.5), with halign as an int. A value of 1 adds nothing,
        // and 0 moves it left by half its width.
        float rectX = x * screenWidth/100.0f + w * ((int)halign / 2.0f - 0.5f);
        float rectY = y * screenHeight/100.0f + h * ((int)valign / 2.0f - 0.5f) ;

		// Example: on 1280x720 with width 20 and height 10, w is 256 and h is 72. The font is
		// min(213, 60) = 60, kept between 8 and 90.
		GUI.skin.button.fontSize = Mathf.Clamp((int)Mathf.Min(w / 1.2f, h / 1.2f), 8, 90);
		return GUI.Button(new Rect(rectX, rectY, w, h), text);
	}

	private bool GUIButton(float x, float y, float width, float height, Texture image, HAlign halign = HAlign.CENTER, VAlign valign = VAlign.CENTER,
		float minX = 10, float minY = 10, float maxX=1000, float maxY=1000)
	{
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
    	float w = Mathf.Clamp(screenWidth * width / 100.0f, minX, maxX);
        float h = Mathf.Clamp(screenHeight  * height / 100.0f, minY, maxY);

        float rectX = x * screenWidth / 100.0f + w * ((int)halign / 2.0f - 0.5f);
        float rectY = y * screenHeight / 100.0f + h * ((int)valign / 2.0f - 0.5f) ;

		// Same placement as the text overload, but it leaves the skin's button font size
		// unchanged.
		return GUI.Button(new Rect(rectX, rectY, w, h), image);
	}
}
