/*
 * Runs the local first-person player: hit points, incoming damage with mode-dependent scaling,
 * camera kick, pain overlay and sounds, plus death, revival, healing and a repair sound. Start
 * collects sibling components and the weapon object's components, then creates a crosshair
 * GUITexture that FixedUpdate re-textures and re-colors every physics step. Update sets the zoom
 * tap-versus-hold threshold from the iron-sights zoom mode, and FixedUpdate uses it to drive the
 * zoom state, hide the crosshair while zoomed or reloading, and tint it by what a center-screen
 * raycast hits. ApplyDamage triggers Die through SendMessage once hit points fall below one and
 * updates the networked death and kill counts.
 */
using UnityEngine;

using ExitGames.Client.Photon;

public class FPSPlayer : MonoBehaviour
{
	
	/// <summary>
	/// Static handle to the most recently awakened instance, assigned in Awake.
	/// </summary>
	public static FPSPlayer me;
	private AudioSource repairSource;

    private void Awake() {
        me = this;
        // Needs a scene object named "Hammering" with an AudioSource; ToggleRepairSound plays and
        // stops this source.
        repairSource = GameObject.Find("Hammering").GetComponent<AudioSource>();
		// Matches the main camera's clear color to the fog so distant geometry blends into the
		// background.
		Camera.main.backgroundColor = RenderSettings.fogColor;
    }
	
	public float hitPoints = 10f;
	public float maximumHitPoints = 100f;
	public float maxRegenHealth = 100f;
	public float healthRegenDelay = 7f;
	public float healthRegenRate = 25f;
	public bool allowBulletTime = true;
	public bool showHelpText = true;
	
	/// <summary>
	/// Earliest time another pain sound may play; ApplyDamage pushes it 0.5 to 0.75 seconds ahead
	/// after each sound.
	/// </summary>
	private float gotHitTimer = -1f;
	/// <summary>
	/// Base tint of the pain overlay; ApplyDamage overrides only its alpha according to the damage
	/// taken.
	/// </summary>
	private Color PainColor = new Color(0.221f,0f,0f,0.44f);
	public float painScreenKickAmt = 0.016f;
	[HideInInspector]
	public Ironsights IronsightsComponent;
	[HideInInspector]
	public InputControl InputComponent;
	[HideInInspector]
	public FPSRigidBodyWalker FPSWalkerComponent;
	[HideInInspector]
	public PlayerWeapons PlayerWeaponsComponent;
	[HideInInspector]
	public WorldRecenter WorldRecenterComponent;
	[HideInInspector]
	public WeaponBehavior WeaponBehaviorComponent;
	[HideInInspector]
	public SmoothMouseLook MouseLookComponent;
	[HideInInspector]
	public WeaponEffects WeaponEffectsComponent;
	
	private Transform mainCamTransform;
	[HideInInspector]
	private AudioSource[] aSources;
	[HideInInspector]
	public GameObject[] children;
	
	[HideInInspector]
	public GameObject weaponCameraObj;
	[HideInInspector]
	public GameObject weaponObj;
	[HideInInspector]
	public GameObject painFadeObj;
	[HideInInspector]
	public GameObject levelLoadFadeObj;
	[HideInInspector]
	public GameObject healthGuiObj;
	[HideInInspector]
	public GameObject healthGuiObjInstance;
	[HideInInspector]
	public GameObject hungerGuiObj;
	[HideInInspector]
	public GameObject hungerGuiObjInstance;
	[HideInInspector]
	public GameObject thirstGuiObj;
	[HideInInspector]
	public GameObject thirstGuiObjInstance;
	[HideInInspector]
	public GameObject helpGuiObj;
	[HideInInspector]
	public GameObject helpGuiObjInstance;
	[HideInInspector]
	public GameObject PickUpGuiObj;
	[HideInInspector]
	public GameObject PickUpGuiObjGuiObjInstance;
	[HideInInspector]
	public GameObject CrosshairGuiObj;
	[HideInInspector]
	public GameObject CrosshairGuiObjInstance;
	
	public Camera mainCam;
	public Camera weaponCam;

	public MeshRenderer[] arms;
	
	public bool regenerateHealth = false;
	private float timeLastDamaged;

	public Texture2D painTexture;
	private Color painFadeColor;
	
	private float pausedTime;
	
	[HideInInspector]
	public bool bulletTimeActive;
	public float bulletTimeSpeed = 0.35f;
	
	private float zoomStopTime;
	[HideInInspector]
	public bool zoomed;
	/// <summary>
	/// Tracks zoomed from the previous step so zoomStopTime is recorded only on the step zoom turns
	/// off.
	/// </summary>
	private bool zoomBtnState = true;
	
	/// <summary>
	/// Press time of the zoom button; starts negative so the first release comparison has a valid
	/// earlier value.
	/// </summary>
	private float zoomStart = -2;
	private bool zoomStartState;
	/// <summary>
	/// Seconds a zoom press must be held before release cancels the zoom; Update overwrites it
	/// every frame from the zoom mode.
	/// </summary>
	private float zoomDelay = 0.4f;
	private float zoomEnd;
	private bool zoomEndState;
	
	public Transform gunLight;
	
	public bool crosshairEnabled = true;
	private bool crosshairTextureState; // true = pickup ; false = aiming
	private bool crosshairVisibleState = true;
	public Texture2D aimingReticle;
	public Texture2D pickupReticle;
	public Texture2D swapReticle;
	public Texture2D noPickupReticle;

    /// <summary>
    /// FixedUpdate alternates between indices 0 and 1, so this array needs at least two textures.
    /// </summary>
    public Texture2D[] repairReticle;
	
	public bool useSwapReticle = true;
	private Color pickupReticleColor = Color.white;
	private Color reticleColor = Color.white;
	private Texture2D pickupTex;
	private bool pickUpBtnState = true;


    public LayerMask rayMask;
	[HideInInspector]
	public bool restarting = false;

	public AudioClip painLittle;
	public AudioClip painBig;
	public AudioClip painDrown;
	public AudioClip firstAidKit;
	public AudioClip gasp;
	public AudioClip catchBreath;
	public AudioClip die;
	public AudioClip dieDrown;
	public AudioClip jumpfx;
	public AudioClip enterBulletTimeFx;
	public AudioClip exitBulletTimeFx;
	
	
	//init
	private void Start ()
	{
		// Read once here; PlayerPrefs.GetInt returns 0 when the key is missing. The friend-or-foe
		// check in FixedUpdate uses this copy, while ApplyDamage reads LevelManager's game mode
		// instead.
		gameMode = (GameMode)PlayerPrefs.GetInt("GameMode");

        mainCamTransform = Camera.main.transform;
		// The default culling masks are saved so ToggleCams(true) can restore them after blanking
		// both cameras.
		mainCamDefaultCullingMask = mainCam.cullingMask;
		weaponCamDefaultCullingMask = weaponCam.cullingMask;
		
		IronsightsComponent = GetComponent<Ironsights>();
		InputComponent = GetComponent<InputControl>();
		FPSWalkerComponent = GetComponent<FPSRigidBodyWalker>();
		PlayerWeaponsComponent = weaponObj.GetComponent<PlayerWeapons>();
		WorldRecenterComponent = GetComponent<WorldRecenter>();
		MouseLookComponent = mainCamTransform.parent.transform.GetComponent<SmoothMouseLook> ();
		WeaponEffectsComponent = weaponObj.GetComponent<WeaponEffects>();
		WeaponBehaviorComponent = PlayerWeaponsComponent.CurrentWeaponBehaviorComponent;

        Physics.IgnoreLayerCollision(11, 12);
        Physics.IgnoreLayerCollision(12, 12);
        Physics.IgnoreLayerCollision(11, 9);
        Physics.IgnoreLayerCollision(9, 13);
        Physics.IgnoreLayerCollision(8, 2);
        Physics.IgnoreLayerCollision(8, 13);
        Physics.IgnoreLayerCollision(8, 12);
        Physics.IgnoreLayerCollision(8, 11);
        Physics.IgnoreLayerCollision(8, 10);
        Physics.IgnoreLayerCollision(8, 9);
		
		GameObject LevelLoadFadeTemp = Instantiate(levelLoadFadeObj);
		LevelLoadFadeTemp.GetComponent<LevelLoadFade>().FadeAndLoadLevel(Color.black, 2,true);
		
		// GUITexture positions are viewport coordinates, so (0.5, 0.5) places the crosshair at
		// screen center.
		CrosshairGuiObjInstance = Instantiate(CrosshairGuiObj,new Vector3(0.5f,0.5f,0f), transform.rotation)as GameObject;
		CrosshairGuiObjInstance.GetComponent<GUITexture>().texture = aimingReticle;

		pickupReticleColor.a = 0.5f;
		// A disabled crosshair stays in place but is drawn fully transparent; FixedUpdate enforces
		// the same alpha on every step.
		if (crosshairEnabled) {
			reticleColor.a = 0.25f;
		} else {
			reticleColor.a = 0f;
			CrosshairGuiObjInstance.GetComponent<GUITexture>().color = reticleColor;
		}

        // Starts the repair reticle flip timer so the first swap waits a full timeout.
        repairTimer = Time.time;
        repairReticleIndex = 0;
	}

    /// <summary>
    /// Crosshair tint categories chosen in FixedUpdate and applied by SetReticleColor.
    /// </summary>
    public enum ReticleColor {
        Default,
        Enemy,
        Friendly,
        Invulnerable
    }

    private float repairTimer;
    private int repairReticleIndex;
    private RaycastHit playerRay;
    private bool hitToPlayer;
    private GameMode gameMode;
	/// <summary>
	/// Culling masks captured in Start before anything can zero them.
	/// </summary>
	private int mainCamDefaultCullingMask;
	private int weaponCamDefaultCullingMask;

    //Update
	private void Update ()
	{
		// Sets zoomDelay from the zoom mode: hold (0) cancels zoom on any release, toggle (999)
		// never cancels on release, and both (0.4) cancels only when the button was held longer
		// than 0.4 seconds.
		switch (IronsightsComponent.zoomMode) {
			case Ironsights.zoomType.both:
			zoomDelay = 0.4f;
			break;
			case Ironsights.zoomType.hold:
			zoomDelay = 0;
			break;
			case Ironsights.zoomType.toggle:
			zoomDelay = 999;
			break;
		}
	}

    //Fixed Update
	private void FixedUpdate() {
        // All crosshair and zoom logic relies on the current weapon behavior captured in Start;
        // without it only the default tint is applied.
        if (WeaponBehaviorComponent != null) {
            //zoom
            if (InputComponent.zoomHold && WeaponBehaviorComponent.canZoom &&
                !IronsightsComponent.reloading && !FPSWalkerComponent.proneMove && !FPSWalkerComponent.hideWeapon) {
                // Acts only on the step the button goes down. Since zoomEnd is the earlier release
                // time and zoomStart is now, their difference is negative, so with the delays set
                // in Update a new press flips zoomed.
                if (zoomStartState == false) {
                    zoomStart = Time.time;
                    zoomStartState = true;
                    zoomEndState = false;

                    if (zoomEnd - zoomStart < zoomDelay * Time.timeScale) {
                        if (zoomed == false)
                            zoomed = true;
                        else
                            zoomed = false;
                    }
                }
            } else if (zoomEndState == false) {
                zoomEnd = Time.time;
                zoomEndState = true;
                zoomStartState = false;
                // Release handling, for example in "both" mode: a tap of 0.2 seconds leaves zoom
                // on, while a 0.6-second hold (over 0.4 × timeScale) turns it off. A lower
                // timeScale shrinks the threshold.
                if (zoomEnd - zoomStart > zoomDelay * Time.timeScale) {
                    zoomed = false;
                }
            }

            // Going prone forces zoom off and resets both edge flags, so the next press starts a
            // fresh toggle.
            if (FPSWalkerComponent.proneMove) {
                zoomEndState = true;
                zoomStartState = false;
                zoomed = false;
            }

            // zoomStopTime is recorded on the step zoom turns off; it makes the crosshair return
            // 0.2 seconds later.
            if (zoomed == true) {
                zoomBtnState = false;
            } else if (zoomBtnState == false) {
                zoomStopTime = Time.time;
                zoomBtnState = true;
            }
            //end of zoom

            //disable crosshair when aiming
            if (IronsightsComponent.reloading || zoomed) {
                // Weapons with a melee swing delay and unarmed states keep their crosshair while
                // zoomed or reloading.
                if (WeaponBehaviorComponent.meleeSwingDelay == 0 && !WeaponBehaviorComponent.unarmed) {
                    if (crosshairVisibleState == true) {
                        CrosshairGuiObjInstance.GetComponent<GUITexture>().enabled = false;
                        crosshairVisibleState = false;
                    }
                }
            } else {
                // The crosshair is restored when the last reload has finished (start plus duration
                // is in the past), or whenever bulletsPerClip equals bulletsToReload.
                if ((WeaponBehaviorComponent.bulletsPerClip != WeaponBehaviorComponent.bulletsToReload &&
                    (WeaponBehaviorComponent.reloadLastStartTime + WeaponBehaviorComponent.reloadLastTime < Time.time)) ||
                    WeaponBehaviorComponent.bulletsPerClip == WeaponBehaviorComponent.bulletsToReload) {
                    if (crosshairVisibleState == false && zoomStopTime + 0.2f < Time.time) {
                        CrosshairGuiObjInstance.GetComponent<GUITexture>().enabled = true;
                        crosshairVisibleState = true;
                    }
                }
            }

            // Sets reticleColor's alpha on every step (0.25 when shown, 0 otherwise);
            // UpdateReticle and the Default tint reuse this color.
            if (crosshairEnabled) {
                if (WeaponBehaviorComponent.showAimingCrosshair) {
                    reticleColor.a = 0.25f;
                    CrosshairGuiObjInstance.GetComponent<GUITexture>().color = reticleColor;
                } else {
                    reticleColor.a = 0;
                    CrosshairGuiObjInstance.GetComponent<GUITexture>().color = reticleColor;
                }
            } else {
                reticleColor.a = 0;
                CrosshairGuiObjInstance.GetComponent<GUITexture>().color = reticleColor;
            }


            if (InputComponent.useHold)
                pickUpBtnState = false;
            else
                pickUpBtnState = true;

            // While repairing, the crosshair uses pickupTex and alternates between two repair
            // textures every Constants.RepairReticleTimeout seconds.
            if (LevelManager.instance.isRepairing) {
                if (Time.time > repairTimer + Constants.RepairReticleTimeout) {
                    repairTimer = Time.time;
                    // 1 - index switches 0 to 1 and 1 to 0.
                    repairReticleIndex = 1 - repairReticleIndex;
                    pickupTex = repairReticle[repairReticleIndex];
                }

                // UpdateReticle writes reticleColor, but SetReticleColor later in this same step
                // replaces the color with the hit-based tint.
                UpdateReticle(false);
            } else
                UpdateReticle(true);
        }

        if (WeaponBehaviorComponent != null) {
            // Casts from the world point under screen center, moved 0.8 units forward, along the
            // camera's view for up to 200 units against the weapon's bullet mask.
            hitToPlayer = Physics.Raycast(DGUI.ScreenCenterToWorld(mainCam) + mainCamTransform.forward * 0.8f, mainCamTransform.forward, out playerRay, 200, WeaponBehaviorComponent.bulletMask);

            if (hitToPlayer) {
                // Hits on layers 13 or 22 are tinted as enemies without a team check; layer 11
                // hits are resolved through the hit object's NetworkSWAT owner.
                if (playerRay.collider.gameObject.layer == 13 || playerRay.collider.gameObject.layer == 22) {
                    SetReticleColor(ReticleColor.Enemy);
                } else if (playerRay.collider.gameObject.layer == 11) {
                    NetworkSWAT swatHit = playerRay.collider.GetComponentInParent<NetworkSWAT>();
                    // Another player counts as hostile on a different team, or on the same team in
                    // Deathmatch. Hostile invulnerable players get a faint red tint, and teammates
                    // get green.
                    if (PlayerManager.GetMySelf.team != PlayerManager.GetTeam(swatHit.photonView.ownerId) ||
                        (PlayerManager.GetMySelf.team == PlayerManager.GetTeam(swatHit.photonView.ownerId) && gameMode == GameMode.Deathmatch)) {
                        if (PlayerManager.GetInvulnerabality(swatHit.photonView.ownerId)) {
                            SetReticleColor(ReticleColor.Invulnerable);
                        } else {
                            SetReticleColor(ReticleColor.Enemy);
                        }
                    } else {
                        SetReticleColor(ReticleColor.Friendly);
                    }
                }
            } else {
                SetReticleColor(ReticleColor.Default);
            }
        } else {
            SetReticleColor(ReticleColor.Default);
        }

        // Keeps the gun light pointing the same way as the scene's directional light.
        gunLight.forward = ManagerLoader.directionalLightTransform.forward;
	}

    /// <summary>
    /// true selects the aiming texture, false the pickup/repair texture in pickupTex; both apply
    /// the current reticleColor.
    /// </summary>
    private void UpdateReticle(bool reticleType) {
        //reticleType == true -> aiming
        if (!reticleType) {
            CrosshairGuiObjInstance.GetComponent<GUITexture>().texture = pickupTex;
            CrosshairGuiObjInstance.GetComponent<GUITexture>().color = reticleColor;
            crosshairTextureState = true;
        } else {
            CrosshairGuiObjInstance.GetComponent<GUITexture>().texture = aimingReticle;
            CrosshairGuiObjInstance.GetComponent<GUITexture>().color = reticleColor;
            crosshairTextureState = false;
        }
    }

    private void SetReticleColor(ReticleColor color) {
        switch (color) {
            case ReticleColor.Default:
                CrosshairGuiObjInstance.GetComponent<GUITexture>().color = reticleColor;
                break;
            case ReticleColor.Enemy:
                CrosshairGuiObjInstance.GetComponent<GUITexture>().color = Color.red;
                break;
            case ReticleColor.Friendly:
                CrosshairGuiObjInstance.GetComponent<GUITexture>().color = Color.green;
                break;
            case ReticleColor.Invulnerable:
                // The same red as Enemy, but at alpha 0.1 so it is barely visible.
                CrosshairGuiObjInstance.GetComponent<GUITexture>().color = new Color(1, 0, 0, 0.1f);
                break;
        }
    }

    public void HealPlayer (float minHealAmt, float maxHealAmt)
	{
		// The amount is drawn before the dead check, and the result is capped at maximumHitPoints.
		// For example, 90 hit points plus a 25 heal with a maximum of 100 gives 100.
		float healAmt = UnityEngine.Random.Range(minHealAmt, maxHealAmt);
		if (hitPoints < 1)
			return;
		if (hitPoints + healAmt > maximumHitPoints)
		{
			hitPoints = maximumHitPoints;
		} else {
			hitPoints += healAmt;
		}
		LevelManager.PlayClipAtPoint(firstAidKit,mainCamTransform.position, 1);
	}

    /// <summary>
    /// Returns true only when this hit brings hit points below one. whoHit is the attacker's Photon
    /// player ID, and team chooses the attacker's log color.
    /// </summary>
    public bool ApplyDamage(float damage, int whoHit = -1, byte team = 0) {
        // Invulnerability blocks damage in every mode except Survival.
        if (LevelManager.instance.gameMode != GameMode.Survival && PlayerManager.GetInvulnerabality(PhotonNetwork.player.ID))
            return false;

        // Armor halves damage before the mode multiplier. For example, 40 damage with armor
        // becomes 20, then 20 × the mode's multiplier.
        if (LevelManager.instance.hasArmor)
            damage *= 0.5f;

        float damageMultiplier = 1f;

        switch (LevelManager.instance.gameMode) {
            case GameMode.CaptureTheFlag:
                damageMultiplier = Constants.DamageMultiplierCaptureTheFlag;
                break;
            case GameMode.Deathmatch:
                damageMultiplier = Constants.DamageMultiplierDeathmatch;
                break;
            case GameMode.HostageRescue:
                damageMultiplier = Constants.DamageMultiplierHostageRescue;
                break;
            case GameMode.Survival:
                damageMultiplier = Constants.DamageMultiplierSurvival;
                break;
            case GameMode.TeamDeathmatch:
                damageMultiplier = Constants.DamageMultiplierTeamDeathmatch;
                break;
            case GameMode.ZombieInfection:
                damageMultiplier = Constants.DamageMultiplierZombieInfection;
                break;
        }

        damage *= damageMultiplier;

		// A player already at zero hit points takes no further damage and triggers no second
		// death.
		if (hitPoints < 1)
			return false;
		
		float camRotDamper;
		Quaternion camRotTemp;
		int randomUpDown = 0;
		int randomRightLeft = 0;
		timeLastDamaged = Time.time;
		hitPoints += -damage;
		// Hit points are floored and never negative. For example, 37.6 minus 12.3 gives 25.3,
		// which is stored as 25.
		hitPoints = Mathf.Max(Mathf.Floor(hitPoints), 0);
        LevelManager.instance.CheckHealthPackButton();
		
		GameObject PainFadeTemp = Instantiate(painFadeObj);
		painFadeColor = PainColor;
		// The overlay's opacity grows with damage: 2 damage gives alpha 0.4, and 5 or more gives a
		// fully opaque tint.
		painFadeColor.a = damage / 5f;
		PainFadeTemp.GetComponent<PainFade>().FadeIn(painFadeColor, painTexture, 0.75f);

		// Throttles pain sounds and plays none unless both clips are assigned. The big sound plays
		// when hit points fall under 40 or a single hit exceeds 30.
		if (Time.time > gotHitTimer && painBig && painLittle)
		{
			if (hitPoints < 40 || damage > 30)
			{
				LevelManager.PlayClipAtPoint(painBig,mainCamTransform.position,1);
				gotHitTimer = Time.time + UnityEngine.Random.Range(0.5f,0.75f);
			} else {
				LevelManager.PlayClipAtPoint(painLittle,mainCamTransform.position,1);
				gotHitTimer = Time.time + UnityEngine.Random.Range(0.5f,0.75f);
			}
		}
		
		// Raises any nonzero value between -50 and 50 to a magnitude of 50, so 20 becomes 50 and
		// -30 becomes -50. Zero is left as is.
		randomUpDown = UnityEngine.Random.Range(100,-100);
		if (randomUpDown < 50 && randomUpDown > 0)
			randomUpDown = 50;
		if (randomUpDown < 0 && randomUpDown > -50)
			randomUpDown = -50;
			
		randomRightLeft = UnityEngine.Random.Range(100,-100);
		if (randomRightLeft < 50 && randomRightLeft > 0)
			randomRightLeft = 50;
		if (randomRightLeft < 0 && randomRightLeft > -50)
			randomRightLeft = -50;
		
		// Subtracts the random offsets from pitch (x) and yaw (y) to get the kick target.
		camRotTemp = Quaternion.Euler(mainCamTransform.localRotation.eulerAngles - new Vector3(randomUpDown, randomRightLeft, 0));
		
		// With the default painScreenKickAmt of 0.016 the divisor is 0.16, so 0.02 damage gives
		// 0.125. Being zoomed divides that by 3.
		if (zoomed == true)
			camRotDamper = damage / (painScreenKickAmt * 10f) / 3;
		else
			camRotDamper = damage / (painScreenKickAmt * 10f);
		// Caps the kick at 15 percent of the way toward the target rotation, so any hit of about
		// 0.024 damage or more (unzoomed) produces the full kick.
		camRotDamper = Mathf.Clamp(camRotDamper, 0, 0.15f);

        mainCamTransform.localRotation = Quaternion.Slerp(mainCamTransform.localRotation, camRotTemp, camRotDamper);
		
		if (hitPoints < 1)
		{
			// SendMessage calls Die on every component of this GameObject that defines it,
			// including this one.
			SendMessage("Die");

            // The death counts even when whoHit is -1 (no known killer) or the killer has left; then no
            // kill or log entry is made.
            PlayerManager.SetDeathCount(PhotonNetwork.player.ID, PlayerManager.GetDeathCount(PhotonNetwork.player.ID) + 1);
            if (whoHit != -1 && PhotonPlayer.Find(whoHit) != null) {
                PhotonPlayer whoKilled = PhotonPlayer.Find(whoHit);
                PlayerManager.SetKillCount(whoKilled.ID, PlayerManager.GetKillCount(whoKilled.ID) + 1);

                string killedColor = LevelManager.instance.orangeColorString;
                // Team byte 1 is red and 2 is blue; any other value stays orange.
                switch (team) {
                    case 1:
                        killedColor = LevelManager.instance.redColorString;
                        break;
                    case 2:
                        killedColor = LevelManager.instance.blueColorString;
                        break;
                }

                string othersColor = LevelManager.instance.orangeColorString;
                switch (PlayerManager.GetTeam(PhotonNetwork.player.ID)) {
                    case Team.Red:
                        othersColor = LevelManager.instance.redColorString;
                        break;
                    case Team.Blue:
                        othersColor = LevelManager.instance.blueColorString;
                        break;
                }

                NetworkManager.me.SendGameLog("<color=" + killedColor + ">" + whoKilled.name + "</color> killed <color=" + othersColor + ">" + PhotonNetwork.player.name + "</color>");
            }

            return true;
		}

        return false;
	}
	
	/// <summary>
	/// Stops bullet time, plays a drowning or normal death sound, zeroes movement input, then fades
	/// to black and marks the player as dying.
	/// </summary>
	private void Die()
	{
		bulletTimeActive = false;
		if (FPSWalkerComponent.drowning == false) {
			LevelManager.PlayClipAtPoint(die,mainCamTransform.position,1);
		} else {
			LevelManager.PlayClipAtPoint(dieDrown,mainCamTransform.position,1);
		}
		FPSWalkerComponent.inputX = 0;
		FPSWalkerComponent.inputY = 0;
		FPSWalkerComponent.cancelSprint = true;
		
		GameObject LevelLoadFadeTemp = Instantiate(levelLoadFadeObj);
		// false is passed here, while Start passes true for the initial fade.
		LevelLoadFadeTemp.GetComponent<LevelLoadFade>().FadeAndLoadLevel(Color.black, 2,false);

        LevelManager.instance.HideButtons();
        LevelManager.instance.playerState = PlayerState.Dying;

        // The networked alive flag is cleared only in multiplayer.
        if (!LevelManager.instance.isSinglePlayer)
            PlayerManager.GetPlayer(PhotonNetwork.player.ID).alive = false;
    }

    public void Revive(bool isPaidRevive = false) {
        FPSWalkerComponent.Revive();
        // A paid revive restores 100 hit points; a free one restores 40.
        hitPoints = isPaidRevive ? 100 : 40;
        // Resets position to the parent's origin, which places the player at its spawn point.
        transform.localPosition = Vector3.zero;
        // Only the first and backup weapons get their ammo reset.
        PlayerWeaponsComponent.weaponOrder[PlayerWeaponsComponent.firstWeapon].GetComponent<WeaponBehavior>().ResetAmmo();
        PlayerWeaponsComponent.weaponOrder[PlayerWeaponsComponent.backupWeapon].GetComponent<WeaponBehavior>().ResetAmmo();
    }

    public void ToggleRepairSound(bool isPlaying) {
        if (isPlaying)
            repairSource.Play();
        else
            repairSource.Stop();
    }

    /// <summary>
    /// A culling mask of 0 makes a camera render no layers. Turning the cameras off also disables
    /// the main camera's AudioListener, and turning them on restores the masks saved in Start.
    /// </summary>
    public void ToggleCams(bool isOn) {
        if (isOn) {
            mainCam.cullingMask = mainCamDefaultCullingMask;
            weaponCam.cullingMask = weaponCamDefaultCullingMask;
            mainCam.GetComponent<AudioListener>().enabled = true;
        } else {
            mainCam.cullingMask = 0;
            weaponCam.cullingMask = 0;
            mainCam.GetComponent<AudioListener>().enabled = false;
        }
    }

}
