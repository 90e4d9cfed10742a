using UnityEngine;

/// <summary>
/// Gathers the keys, the joystick bound in the menu's joystick setup, the "MoveJoystick" and the
/// on-screen EasyButtons into one set of values. The buttons that are not weapon input are handed
/// straight to their owners. RepairButton belongs to BarrierManager and TalkButton to WalkieTalkie.
/// </summary>
public class InputControl : MonoBehaviour
{
	[HideInInspector]
	public float moveX;
	[HideInInspector]
	public float moveY;
	[HideInInspector]
	public bool fireHold;
	[HideInInspector]
	public bool reloadPress;
	[HideInInspector]
	public bool switchPress;
	[HideInInspector]
	public bool zoomHold;
	[HideInInspector]
	public bool useHold;

	private EasyJoystick moveJoystick;
	private bool primaryFireHeld;
	private bool secondaryFireHeld;
	private bool reloadPending;
	private bool switchPending;
	private bool joystickOn;
	private string jFire, jReload, jSwitch, jEscape;

	private void Start()
	{
		GameObject joystick = GameObject.Find("MoveJoystick");
		if (joystick != null)
			moveJoystick = joystick.GetComponent<EasyJoystick>();

		// The bindings saved by the menu's joystick setup; Constants holds the defaults.
		joystickOn = PlayerPrefs.GetInt("IsJoystickOn", 0) == 1;
		jFire = "joystick button " + PlayerPrefs.GetInt("JKeyFire", Constants.JKeyFire);
		jReload = "joystick button " + PlayerPrefs.GetInt("JKeyReload", Constants.JKeyReload);
		jSwitch = "joystick button " + PlayerPrefs.GetInt("JKeySwitch", Constants.JKeySwitch);
		jEscape = "joystick button " + PlayerPrefs.GetInt("JKeyEscape", Constants.JKeyEscape);
	}

	private void OnEnable()
	{
		EasyButton.On_ButtonDown += On_ButtonDown;
		EasyButton.On_ButtonUp += On_ButtonUp;
	}

	private void OnDisable()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
		EasyButton.On_ButtonUp -= On_ButtonUp;
	}

	private void OnDestroy()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
		EasyButton.On_ButtonUp -= On_ButtonUp;
	}

	private void Update()
	{
		LevelManager lm = LevelManager.instance;
		float x = 0f;
		float y = 0f;
		if (moveJoystick != null && moveJoystick.enable)
		{
			x = moveJoystick.JoystickAxis.x;
			y = moveJoystick.JoystickAxis.y;
		}
		if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) x -= 1f;
		if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) x += 1f;
		if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow)) y -= 1f;
		if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow)) y += 1f;
		moveX = Mathf.Clamp(x, -1f, 1f);
		moveY = Mathf.Clamp(y, -1f, 1f);

		// The same rule as the fire buttons in UpdateButtons. A disabled button sends no
		// On_ButtonUp, so a press is dropped when its button is disabled before it is released.
		bool canFire = !lm.isPaused && !lm.shopManager.isShopOn && lm.levelState != LevelState.WarmUp &&
			lm.levelState != LevelState.BetweenWaves && lm.playerState != PlayerState.Invulnerable;
		if (!canFire)
			primaryFireHeld = secondaryFireHeld = false;
		fireHold = canFire && (primaryFireHeld || secondaryFireHeld || Input.GetKey(KeyCode.Space) || (joystickOn && Input.GetKey(jFire)));
		reloadPress = reloadPending || Input.GetKeyDown(KeyCode.R) || (joystickOn && Input.GetKeyDown(jReload));
		switchPress = switchPending || Input.GetKeyDown(KeyCode.Q) || (joystickOn && Input.GetKeyDown(jSwitch));
		reloadPending = false;
		switchPending = false;
		zoomHold = Input.GetKey(KeyCode.X);
		useHold = Input.GetKey(KeyCode.F);

		// Escape itself is read by the mode managers; the bound joystick button does the same.
		if (joystickOn && Input.GetKeyDown(jEscape) && lm.levelState != LevelState.End && lm.playerState != PlayerState.Disconnect)
			lm.ToggleGame();
	}

	private void On_ButtonDown(string buttonName)
	{
		switch (buttonName)
		{
			case "PrimaryFireButton":
				primaryFireHeld = true;
				break;
			case "SecondaryFireButton":
				secondaryFireHeld = true;
				break;
			case "ReloadButton":
				reloadPending = true;
				break;
			case "SwitchWeaponsButton":
				switchPending = true;
				break;
			case "PauseButton":
				LevelManager.instance.ToggleGame();
				break;
			case "ShopButton":
				LevelManager.instance.shopManager.ToggleShop(true);
				break;
			case "SkipButton":
				SurvivalManager.me.ToggleFastBreak(true);
				break;
			case "HealthPackButton":
				LevelManager.instance.UseHealthPack();
				break;
		}
	}

	private void On_ButtonUp(string buttonName)
	{
		if (buttonName == "PrimaryFireButton")
			primaryFireHeld = false;
		else if (buttonName == "SecondaryFireButton")
			secondaryFireHeld = false;
	}

	/// <summary>
	/// pos is a screen position (origin bottom left, like Input.mousePosition); rect is a GUI rect
	/// (origin top left).
	/// </summary>
	public static bool IsInRect(Vector3 pos, Rect rect)
	{
		return rect.Contains(new Vector2(pos.x, Screen.height - pos.y));
	}
}
