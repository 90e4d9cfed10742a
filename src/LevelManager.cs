/*
 * Runs one match scene. Awake caches the on-screen controls, reads saved settings from PlayerPrefs
 * and subscribes to ad-manager events. Setup continues in DoStartActions and, for online play, in
 * DoMultiplayerActions; these must run before any spawn because they fill the spawn-point and
 * watch-position lists. Shared match state (level state, wave and zombie counters, timer end,
 * barrier health, master id) is kept in the roomProperties hashtable and read through properties
 * whose setters forward each change to the other clients by RPC when this client is master; a
 * client that joins later receives the whole table and only then spawns its player. Score earned
 * during play builds up in earnedMoney and is moved into the saved coins between waves or when the
 * match ends. UpdateButtons recomputes the touch controls after each state change, and app pauses
 * or ads drive Photon disconnects, with a background watchdog thread as a time limit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using ExitGames.Client.Photon;

/// <summary>
/// Scene-wide match controller. It implements IGUI so it can be registered with GUIDrawer, and
/// exposes virtual hooks (OnDGUI, OnReceiveLevelSyncData, PauseFunctions) for derived classes to
/// fill in.
/// </summary>
public class LevelManager : MonoBehaviour, IGUI
{
    /// <summary>
    /// Set in Awake. The static audio helpers below read instance.audios, so they only work after a
    /// LevelManager has woken in the current scene.
    /// </summary>
    public static LevelManager instance;

    #region TEXTURE DECLARATIONS

        /// <summary>
        /// Icons drawn by the in-game HUD in OnGUIPlayingWithoutShop, placed next to health, ammo,
        /// kill/death and money figures.
        /// </summary>
        public Texture2D healthTexture;
        public Texture2D ammoTexture;
        public Texture2D moneyTexture;
        public Texture2D killTexture;
        public Texture2D timerTex;
        public Texture2D timerBgTex;
        public Texture2D videoTex;

        /// <summary>
        /// Holds the GUIText that TransferToShopAccount fills and shows; wave holds the GUIText for
        /// the "Wave N" banner.
        /// </summary>
        public GameObject moneyTransfer;
        public GameObject wave;

        public GameObject singleFPS;
        /// <summary>
        /// Prefab spawned locally in single player by InstantiateFirstAidKit; online play
        /// instantiates the Photon resource named "FirstAidKit" instead.
        /// </summary>
        public GameObject firstAidKit;

        public GUISkin skin;

        public ShopManager shopManager;
        public ConnectionManager connectionManager;

        /// <summary>
        /// Local player's life state. UpdateButtons hides the controls on Dead, Disconnect and End,
        /// and disables firing while Invulnerable; Spawn and StartRespawn set it together with
        /// playerStateEnd.
        /// </summary>
        [HideInInspector]
        public PlayerState playerState;

        public Transform activeCamera;

        public GameObject teamNotification;

        [HideInInspector]
        public WeaponAttributes weaponAttributes;

        /// <summary>
        /// Cached copy of the saved "Coins" value; TransferToShopAccount adds to it and saves it,
        /// and CanPlayerBuy compares prices against it.
        /// </summary>
        [HideInInspector]
        public int coins;

        [HideInInspector]
        public PlayerWeapons playerWeapons;

        [HideInInspector]
        public SmoothMouseLook mouseLook;

        [HideInInspector]
        public FPSPlayer fpsPlayer;

        /// <summary>
        /// Read from PlayerPrefs in Awake. It decides whether timers use Time.time or
        /// Time.realtimeSinceStartup, whether score goes through RPCs, and whether room-property
        /// changes are broadcast.
        /// </summary>
        [HideInInspector]
        public bool isSinglePlayer;

        /// <summary>
        /// Flipped by ToggleGame. In single player it also freezes Time.timeScale, and while it is
        /// true the scoreboard scroll logic runs and the HUD is not drawn.
        /// </summary>
        [HideInInspector]
        public bool isPaused;

        [HideInInspector]
        public bool isRepairing;

        [HideInInspector]
        public float zombieSpawnTimer;

        [HideInInspector]
        public GameObject player;

        [HideInInspector]
        public Transform playerSpawnPoint;

        [HideInInspector]
        public bool hasRemoveAds;

        [HideInInspector]
        public bool hasDoubleScore;

        [HideInInspector]
        public bool hasArmor;

        [HideInInspector]
        public bool hasPiercingBullet;

        /// <summary>
        /// Spectator camera. It is enabled and moved to a random watch position while waiting for
        /// sync, while dead and after a disconnect, and disabled once the local player is spawned
        /// or revived.
        /// </summary>
        public GameObject watchCam;

        [HideInInspector]
        public GameMode gameMode;

        [HideInInspector]
        public Color redColor = new Color(1f, 0.11f, 0.11f);

        [HideInInspector]
        public Color blueColor = new Color(0.08f, 0.35f, 0.91f);

        [HideInInspector]
        public Color orangeColor = new Color(1f, 0.3f, 0.06f);

        /// <summary>
        /// Hex strings placed inside rich-text &lt;color=...&gt; tags in the team notification
        /// text, kept next to the matching Color values above.
        /// </summary>
        [HideInInspector]
        public string redColorString = "#ff1e1dff";

        [HideInInspector]
        public string blueColorString = "#155ae8ff";

        [HideInInspector]
        public string orangeColorString = "#ff4d11ff";

        /// <summary>
        /// Arm materials indexed by outfit number in SetOutfitAndFlag; any outfit index stored for
        /// the local player must fall inside this array.
        /// </summary>
        [HideInInspector]
        public Material[] outfits;

    #endregion
    
    #region PROTECTED MEMBERS

        /// <summary>
        /// Filled once by DoStartActions from the children of "MultiplayerWatch" and "Player Spawn
        /// Points"; playerSpawnPoints holds every spawn child, red holds those tagged RedSpawn,
        /// blue holds every other child.
        /// </summary>
        protected List<Transform> watchPositions = new List<Transform>();
        protected List<Transform> playerSpawnPoints = new List<Transform>();
        protected List<Transform> redSpawnPoints = new List<Transform>();
        protected List<Transform> blueSpawnPoints = new List<Transform>();
        protected EasyButton repairButton;
        protected EasyButton healthPackButton;
        protected EasyButton switchWeaponsButton;
        protected EasyButton reloadButton;
        protected EasyButton fireButton;
        protected EasyButton secondaryFireButton;
        protected EasyButton pauseButton;
        protected EasyButton shopButton;
        protected EasyButton talkButton;
        protected EasyButton skipButton;
        protected EasyJoystick moveJoystick;
        /// <summary>
        /// Refreshed from PhotonNetwork.playerList whenever a player joins or leaves.
        /// </summary>
        protected int numberOfPlayers;
        protected int barrierToSpawn;
        /// <summary>
        /// Score from the current round that is not yet banked; ScoreUpdate adds to it and
        /// TransferToShopAccount moves it into coins and totalScore.
        /// </summary>
        protected int earnedMoney;
        protected int totalScore;
        protected int experiencePoints;
        protected int healthPacks;
        protected int instantRevives;
        protected int minutes;
        protected int seconds;
        /// <summary>
        /// Zeroed by Disconnect when the player is put into the Disconnect state.
        /// </summary>
        protected float disconnectTimer;
        protected float gameLogTimer;
        protected bool isPlayerInRepairArea;
        protected bool isLeaving;
        protected bool guiOn = true;
        protected Transform playerSpawnPointsContainer;
        protected Transform watchPositionsContainer;
        protected GUIText moneyTransferGUIText;
        protected GUIText waveGUIText;
        protected GameObject rescueZone;
        /// <summary>
        /// Set when the ad manager reports a fetched reward ad and cleared before one is shown or
        /// when the game ends; the death screen uses it to decide whether to show the "OR" label.
        /// </summary>
        protected bool isRewardAdAvailable;

        protected float lastAdShowTime;

        /// <summary>
        /// Captured when the player is instantiated and written back in OnConnectedToPhoton, so the
        /// Photon name survives a reconnect.
        /// </summary>
        protected string playerName;
        /// <summary>
        /// Set once a reward ad completes; after that the death screen no longer shows the "OR"
        /// prompt.
        /// </summary>
        protected bool isRevived;
        /// <summary>
        /// Background thread started while an ad keeps the app paused online; if not aborted within
        /// its sleep it disconnects from Photon.
        /// </summary>
        protected Thread watchDogThread;

        /// <summary>
        /// Filled by EndGame from the ids it receives; the defaults 0 and -1 leave the previous
        /// values untouched.
        /// </summary>
        protected Team winningTeam;
        protected PhotonPlayer winningPlayer;

        /// <summary>
        /// Scoreboard drag state: isScrolling is true between press and release,
        /// lastScoreboardScrollSpeed holds the speed of the last drag sample, and
        /// scoreboardLerpTimer drives the slowdown after release.
        /// </summary>
        protected bool isScrolling;
        protected Vector2 scoreboardScroll;
        protected Vector2 scoreboardScrollSpeed = Vector2.zero;
        protected Vector2 lastScoreboardScrollSpeed = Vector2.zero;
        protected Vector3 deltaPosition = Vector2.zero;
        protected Vector3 prevMousePosition = Vector2.zero;
        protected float scoreboardLerpTimer;
        protected float scoreboardScrollHeight;

        protected float playTime;

        /// <summary>
        /// Absolute Time.time at which the respawn countdown or the post-spawn invulnerability
        /// ends; read by IsPlayerStateTimeOver and the death screen.
        /// </summary>
        private float playerStateEnd;
        /// <summary>
        /// Pool of 3D audio sources reused by PlayClipAtPoint; it only grows, by one source each
        /// time every pooled source is busy.
        /// </summary>
        private List<AudioSource> audios = new List<AudioSource>();

        private MapManager mapManager;

        /// <summary>
        /// Backing store for all synced match properties, keyed by RoomParams. In multiplayer
        /// stateEndTime is held as this device's realtimeSinceStartup value, and the stored types
        /// must match the casts in IsNull (int or float).
        /// </summary>
        private ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();

        /// <summary>
        /// Id returned for the interstitial that LateUpdate requests; only the loaded event for
        /// this id turns on the rest prompt.
        /// </summary>
        private string restAdId = string.Empty;
        /// <summary>
        /// True once the requested interstitial has loaded. While set, LateUpdate requests no
        /// further interstitials and the HUD draws the "tired" dialog; it is cleared when that ad
        /// is shown or when any ad finishes.
        /// </summary>
        protected bool needRest = false;

    #endregion
    

    #region SETUP

        /// <summary>
        /// Looks up each control by its exact scene name; a missing object makes the chained
        /// GetComponent call throw, so these names must stay in sync with the scene.
        /// </summary>
        protected void Awake()
        { 
            instance = this;
            DGUI.CalculateSizes();
            
            repairButton = GameObject.Find("RepairButton").GetComponent<EasyButton>();
            healthPackButton = GameObject.Find("HealthPackButton").GetComponent<EasyButton>();
            switchWeaponsButton = GameObject.Find("SwitchWeaponsButton").GetComponent<EasyButton>();
            reloadButton = GameObject.Find("ReloadButton").GetComponent<EasyButton>();
            fireButton = GameObject.Find("PrimaryFireButton").GetComponent<EasyButton>();
            secondaryFireButton = GameObject.Find("SecondaryFireButton").GetComponent<EasyButton>();
            pauseButton = GameObject.Find("PauseButton").GetComponent<EasyButton>();
            shopButton = GameObject.Find("ShopButton").GetComponent<EasyButton>();
            talkButton = GameObject.Find("TalkButton").GetComponent<EasyButton>();
            skipButton = GameObject.Find("SkipButton").GetComponent<EasyButton>();
            moveJoystick = GameObject.Find("MoveJoystick").GetComponent<EasyJoystick>();
            
            // Mode and game type come from PlayerPrefs, where the value 1 means single player.
            isSinglePlayer = PlayerPrefs.GetInt("IsSinglePlayer") == 1;
            weaponAttributes = WeaponAttributes.Load(false);
            
            // Keeps the screen awake for the whole match, since play may go on without touches.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            lastAdShowTime = Time.time;

            // OnDestroy removes these same five handlers; without that the static ad events would
            // keep calling into a destroyed manager from the next scene.
            Mivalix.Ads.AdManager.ResetRequestTimes();
            Mivalix.Ads.AdManager.OnInterstitialLoaded += AdManager_OnInterstitialLoaded;
            Mivalix.Ads.AdManager.OnRewardAdFecthed += AdManager_OnRewardAdFecthed;
            Mivalix.Ads.AdManager.OnRewardAdComplete += AdManager_OnRewardAdViewed;

            Mivalix.Ads.AdManager.OnBeforeAdShown += AdManager_OnBeforeAdShown;
            Mivalix.Ads.AdManager.OnAfterAdShown += AdManager_OnAfterAdShown;

            // The saved integer is cast straight to GameMode, so the values stored in PlayerPrefs
            // must match the enum.
            gameMode = (GameMode)PlayerPrefs.GetInt("GameMode");

            // Paired with GUIDrawer.Unregister in OnDestroy.
            GUIDrawer.Register(this);
        }

        /// <summary>
        /// Runs when any ad closes: it clears the rest prompt and marks the local player as no
        /// longer busy.
        /// </summary>
        void AdManager_OnAfterAdShown()
        {
            needRest = false;
            PlayerManager.GetMySelf.busy = false;
        }

        /// <summary>
        /// Marks the local player busy while an ad covers the screen, and if this client is the
        /// online master it passes the master role to another client first.
        /// </summary>
        void AdManager_OnBeforeAdShown()
        {
            PlayerManager.GetMySelf.busy = true;
            if (!isSinglePlayer && PhotonNetwork.connected && IsMasterClient())
            {
                NetworkManager.me.SwitchMasterClient();
            }
        }

        /// <summary>
        /// Only records that a reward ad can now be offered; the ad id argument is not used.
        /// </summary>
        void AdManager_OnRewardAdFecthed(string obj)
        {
            isRewardAdAvailable = true;
        }

    #endregion

    #region BEHAVIOURS

        public virtual void OnDGUI(){}

        /// <summary>
        /// Counts play time only during PlayingWave. While no rest prompt is pending, each frame it
        /// asks the ad manager whether the offline or online interstitial interval has passed and,
        /// if so, requests an interstitial and keeps its id. When that ad loads,
        /// AdManager_OnInterstitialLoaded sets needRest, which stops these requests and brings up
        /// the tired dialog.
        /// </summary>
        void LateUpdate()
        {
            if (levelState == LevelState.PlayingWave)
                playTime += Time.deltaTime;

            if (needRest == false)
            {
                if (isSinglePlayer)
                {
                    if (Mivalix.Ads.AdManager.IsTimeOkForLoadInterstitial(Constants.RegularInterstitialAdInSecondsOffline))
                    {
                        restAdId = Mivalix.Ads.AdManager.LoadInterstitial(false);
                    }
                }
                else
                {
                    if (Mivalix.Ads.AdManager.IsTimeOkForLoadInterstitial(Constants.RegularInterstitialAdInSecondsOnline))
                    {
                        restAdId = Mivalix.Ads.AdManager.LoadInterstitial(false);
                    }
                }
            }
        }

        /// <summary>
        /// Plays a clip from a pooled 3D source. Nothing happens for a null clip or while
        /// AudioListener.pause is set, which DoStartActions sets when sound is off. The first
        /// source not currently playing is reused; otherwise a new fully 3D source with a 2000-unit
        /// max distance is created and added to the pool. This method never destroys pooled
        /// sources.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip != null && !AudioListener.pause)
            {
                AudioSource asrc = null;
                foreach (AudioSource a in instance.audios)
                {
                    if (!a.isPlaying) { asrc = a; break; }
                }

                if (asrc == null)
                {
                    // The object initializer places the new object at the sound position; the next
                    // lines then set it again for reused sources as well.
                    GameObject g = new GameObject("PoolAudio") { transform = { position = position } };
                    asrc = g.AddComponent<AudioSource>();
                    asrc.spatialBlend = 1.0f;
                    asrc.maxDistance = 2000;
                    instance.audios.Add(asrc);
                }

                asrc.clip = clip;
                asrc.transform.position = position;

                asrc.volume = volume;
                asrc.Play();
            }
        }

        /// <summary>
        /// One-shot 2D sound with no pooling: each call creates its own object, and Destroy
        /// schedules its removal after clip.length seconds, when playback at normal pitch has
        /// finished.
        /// </summary>
        public static void Play2DClip(AudioClip clip, float volume = 1f)
        {
            if (clip != null && !AudioListener.pause)
            {
                GameObject GO = new GameObject("2DAudio");
                AudioSource source = GO.AddComponent<AudioSource>();

                source.spatialBlend = 0f;
                source.clip = clip;
                source.volume = volume;

                Destroy(GO, clip.length);
                source.Play();
            }
        }

        /// <summary>
        /// Interstitials loaded by other requests, such as LoadInterstitialDelayed, which discards
        /// its id, do not trigger the rest prompt.
        /// </summary>
        void AdManager_OnInterstitialLoaded(string adId)
        {
            if (adId == restAdId)
            {
                needRest = true;
            }
        }

        /// <summary>
        /// Resets the round counters and reads the scene layout. It needs a "MultiplayerWatch"
        /// object and a "Player Spawn Points" object with at least one child, because a spawn point
        /// is picked by index right after. The hostage rescue zone is optional and is hidden at
        /// start.
        /// </summary>
        protected void DoStartActions()
        {
            
            // Seeds the best-wave record with 1 the first time the game is played.
            if (!PlayerPrefs.HasKey("MaxWave"))
                PlayerPrefs.SetInt("MaxWave", 1);

            totalScore = 0;
            earnedMoney = 0;
            isPaused = false;
            isPlayerInRepairArea = false;
            isLeaving = false;

            // The connection manager is turned off entirely in single player.
            connectionManager.enabled = !isSinglePlayer;
            connectionManager.gameObject.SetActive(!isSinglePlayer);
            

            moneyTransferGUIText = moneyTransfer.GetComponent<GUIText>();
            waveGUIText = wave.GetComponent<GUIText>();

            watchPositionsContainer = GameObject.Find("MultiplayerWatch").transform;
            playerSpawnPointsContainer = GameObject.Find("Player Spawn Points").transform;
            rescueZone = GameObject.Find("HostageRescueZone");
            if (rescueZone != null) rescueZone.SetActive(false);

            for (int i = 0; i < watchPositionsContainer.childCount; i++)
            {
                watchPositions.Add(watchPositionsContainer.GetChild(i));
            }

            // Each spawn child goes into the full list and into exactly one team list: red if
            // tagged RedSpawn, blue otherwise.
            for (int i = 0; i < playerSpawnPointsContainer.childCount; i++)
            {
                Transform spawnPoint = playerSpawnPointsContainer.GetChild(i);
                playerSpawnPoints.Add(spawnPoint);

                if (spawnPoint.CompareTag("RedSpawn"))
                {
                    redSpawnPoints.Add(spawnPoint);
                }
                else
                {
                    blueSpawnPoints.Add(spawnPoint);
                }
            }

            // Random.Range with ints excludes the upper bound, so any index from 0 to Count-1 can
            // be chosen; with no spawn points the list index would throw.
            playerSpawnPoint = playerSpawnPoints[Random.Range(0, playerSpawnPoints.Count)];
            // Loads the saved wallet, experience and inventory; the boolean perks are stored as 1
            // for owned.
            coins = PlayerPrefs.GetInt("Coins");

            experiencePoints = PlayerPrefs.GetInt("ExperiencePoints");

            healthPacks = PlayerPrefs.GetInt("HealthPack");
            instantRevives = PlayerPrefs.GetInt("InstaRevive");
            hasArmor = PlayerPrefs.GetInt("Armor") == 1;
            hasDoubleScore = PlayerPrefs.GetInt("DoubleScore") == 1;
            hasPiercingBullet = PlayerPrefs.GetInt("PiercingBullet") == 1;
            hasRemoveAds = PlayerPrefs.GetInt("RemoveAds") == 1;

            shopManager = GetComponent<ShopManager>();
            // A saved sound setting of 0 mutes all audio through AudioListener.pause, which also
            // makes PlayClipAtPoint and Play2DClip play nothing.
            if (PlayerPrefs.GetInt("IsSoundOn") == 0)
            {
                AudioListener.pause = true;
            }
            else
            {
                AudioListener.pause = false;
            }

            // At the lowest graphics setting the "VolumeFog" object is disabled if the scene has
            // one.
            if (PlayerPrefs.GetInt("GraphicsSetting") == 0)
            {
                GameObject volumeFog = GameObject.Find("VolumeFog");

                if (volumeFog != null)
                {
                    volumeFog.SetActive(false);
                }
            }

            // The player starts invulnerable. Single player goes straight to warm-up, while online
            // play starts at None until the master sets up or the synced room data arrives; the
            // levelState setter stores the value through SyncRoomProperty.
            playerState = PlayerState.Invulnerable;

            if (isSinglePlayer)
                levelState = LevelState.WarmUp;
            else
                levelState = LevelState.None;
        }

        /// <summary>
        /// Resumes Photon message handling, shows the spectator camera at a random watch position
        /// and resets timeScale, which single-player pausing may have left at 0. Only the Photon
        /// master spawns here: it enters warm-up, writes its own id as master and runs the sync
        /// hook. Other clients stay on the watch camera until UpdateAllRoomProperties receives the
        /// room data and spawns them.
        /// </summary>
        protected void DoMultiplayerActions()
        {
            PhotonNetwork.isMessageQueueRunning = true;
            watchCam.SetActive(true);
            watchCam.transform.position = watchPositions[Random.Range(0,watchPositions.Count)].position;
            watchCam.transform.rotation = watchPositions[Random.Range(0,watchPositions.Count)].rotation;
            
            Time.timeScale = 1;

            if (PhotonNetwork.isMasterClient)
            {
                InstantiateFPSPUN();
                levelState = LevelState.WarmUp;
                master = PhotonNetwork.player.ID;
                OnReceiveLevelSyncData();
            }
        }

        /// <summary>
        /// Spawns the local networked player at a random spawn point. A raycast from one unit above
        /// the point, reaching down up to 1025 units, snaps the position to the ground, and a
        /// random offset of up to 0.25 units is added on x and z. The player and walkie-talkie
        /// prefabs are created by Photon resource name, the player's components are cached for the
        /// rest of this class, and the saved outfit and flag are published through PlayerManager.
        /// </summary>
        protected void InstantiateFPSPUN()
        {
            watchCam.SetActive(false);
            playerSpawnPoint = playerSpawnPoints[Random.Range(0, playerSpawnPoints.Count)];
            Vector3 position = playerSpawnPoint.position;
            
            RaycastHit hit;
            if (Physics.Raycast(position + Vector3.up, Vector3.down, out hit, 1025))
                position = hit.point + new Vector3(Random.Range(-0.25f, 0.25f), 0, Random.Range(-0.25f, 0.25f)); 

            playerName = PhotonNetwork.player.name;
            player = PhotonNetwork.Instantiate("FpsPUN", position, Quaternion.identity, 0);
            PhotonNetwork.Instantiate("WalkieTalkie", Vector3.zero, Quaternion.identity, 0);
            playerWeapons = player.GetComponentInChildren<PlayerWeapons>();
            fpsPlayer = player.GetComponentInChildren<FPSPlayer>();
            mouseLook = player.GetComponentInChildren<SmoothMouseLook>();
            mapManager = fpsPlayer.GetComponentInChildren<MapManager>();

            UpdateButtons();

            PlayerManager.SetOutfit(PhotonNetwork.player.ID, PlayerPrefs.GetInt("SelectedOutfit"));
            PlayerManager.SetFlag(PhotonNetwork.player.ID, PlayerPrefs.GetInt("Flag"));
        }

        /// <summary>
        /// Empty hook, called after the master sets up the level and after a joining client first
        /// receives the room data.
        /// </summary>
        protected virtual void OnReceiveLevelSyncData()
        {
        }

    #endregion

    #region METHODS

        #region GENERAL METHODS

            /// <summary>
            /// Starts play. Zombie survival shows the wave banner for currentWave, while every
            /// other mode moves the player to a random spawn point of its team. Kill and death
            /// counts are reset, the shop is closed and the level enters PlayingWave before the
            /// buttons are refreshed, so the new state applies to them.
            /// </summary>
            public void StartGame()
            {
                if (gameMode == GameMode.ZombieSurvival)
                {
                    waveGUIText.text = "Wave " + currentWave;
                    wave.SetActive(true);
                }
                else
                {
                    Spawn(true);
                }

                PlayerManager.SetKillCount(PhotonNetwork.player.ID, 0);
                PlayerManager.SetDeathCount(PhotonNetwork.player.ID, 0);

                shopManager.isShopOn = false;
                levelState = LevelState.PlayingWave;

                UpdateButtons();
            }

            public void StartNewWaveClients()
            {
                waveGUIText.text = "Wave " + currentWave;
                wave.SetActive(true);
            }

            /// <summary>
            /// At a wave break on clients, banks the round's money, refreshes the controls for the
            /// new state and queues an interstitial.
            /// </summary>
            public void BreakWaveClients()
            {
                TransferToShopAccount();
                UpdateButtons();
                StartCoroutine(LoadInterstitialDelayed());
            }

            /// <summary>
            /// Requests an interstitial two seconds later; its id is not kept, so loading it does
            /// not bring up the rest prompt.
            /// </summary>
            protected IEnumerator LoadInterstitialDelayed()
            {
                yield return new WaitForSeconds(2f);

                Mivalix.Ads.AdManager.LoadInterstitial(true);
            }

            /// <summary>
            /// Banks the round's money. For example, earnedMoney 35 and coins 100 give coins 135,
            /// totalScore +35, earnedMoney 0, and "Coins" is saved. Nothing happens when
            /// earnedMoney is 0 or less, and showText false (used by EndGame) skips the on-screen
            /// message.
            /// </summary>
            protected void TransferToShopAccount(bool showText = true)
            {
                if (earnedMoney > 0)
                {
                    if (showText)
                    {
                        moneyTransferGUIText.text = "©" + earnedMoney + " TRANSFERRED\nTO SHOP ACCOUNT";
                        moneyTransfer.SetActive(true);
                    }

                    coins += earnedMoney;
                    totalScore += earnedMoney;
                    earnedMoney = 0;
                    PlayerPrefs.SetInt("Coins", coins);
                }
            }

            /// <summary>
            /// Turns a hit into score: a kill adds 2 to the damage, so 20 damage with a kill gives
            /// 22 score and a kill count of 1. In single player the score is applied locally;
            /// online it is sent as a ScoreUpdate RPC to the player whose id is whoHit, and it is
            /// dropped if that player is no longer in the room.
            /// </summary>
            public void AddScore(int whoHit, float damage, bool killed)
            {
                damage = damage + (killed ? 2f : 0f);

                int killCount = 0;
                if (killed) killCount = 1;

                if (isSinglePlayer)
                {
                    ScoreUpdate(damage, killCount);
                }
                else
                {
                    PhotonPlayer player = PhotonPlayer.Find(whoHit);
                    if (player != null) 
                        NetworkManager.CallRPCPlayer("ScoreUpdate", player, damage, killCount);
                }
            }

            /// <summary>
            /// Rounds the score up and doubles it with the double-score perk, so 22.3 becomes 23,
            /// or 46 with the perk. Experience is saved on every call, while earnedMoney is only
            /// saved when TransferToShopAccount banks it.
            /// </summary>
            public void ScoreUpdate(float scoreAdd, int killAdd)
            {
                earnedMoney += Mathf.CeilToInt(scoreAdd) * (hasDoubleScore ? 2 : 1);
                
                experiencePoints += Mathf.CeilToInt(scoreAdd) * (hasDoubleScore ? 2 : 1);
                PlayerPrefs.SetInt("ExperiencePoints", experiencePoints);
            }

            /// <summary>
            /// Does nothing until InstantiateFPSPUN has found a map manager on the player.
            /// </summary>
            void ToggleMap(bool isOn)
            {
                if (mapManager != null)
                    mapManager.enabled = isOn;
            }

            /// <summary>
            /// Recomputes every touch control from the current state. The &amp;&amp; binds tighter
            /// than ||, so an open shop hides everything only in zombie survival. The controls are
            /// also hidden when the player is paused, dead or disconnected, when the level has
            /// ended or is paused, and before the level has started.
            /// </summary>
            public void UpdateButtons()
            {
                if (isPaused || shopManager.isShopOn && gameMode == GameMode.ZombieSurvival || playerState == PlayerState.Disconnect || levelState == LevelState.End || playerState == PlayerState.Dead || levelState == LevelState.Paused || levelState == LevelState.None)
                {
                    HideButtons();
                    ToggleMap(false);
                }
                else
                {
                    if (gameMode == GameMode.ZombieSurvival) 
                        shopManager.isShopOn = false;

                    // In infection mode the red team has no shop: it is forced closed and its
                    // button is kept hidden.
                    bool zombieTeamNoShop = (gameMode == GameMode.ZombieInfection) && PlayerManager.GetMySelf != null && PlayerManager.GetMySelf.team == Team.Red;
                    if (zombieTeamNoShop) shopManager.isShopOn = false;

                    bool shopOn = shopManager.isShopOn;

                    // Repair and weapon switching share the screen: repair shows only inside a
                    // repair area, and weapon switching only outside one.
                    repairButton.enable = isPlayerInRepairArea && !shopOn;
                    switchWeaponsButton.enable = !isPlayerInRepairArea && !shopOn;
                    talkButton.enable = !isSinglePlayer && !shopOn;
                    moveJoystick.enable = !shopOn;
                    pauseButton.enable = true;
                    reloadButton.enable = !shopOn;
                    // In zombie survival the shop can only be opened during warm-up or between
                    // waves; other modes allow it at any time while it is closed.
                    shopButton.enable = (levelState == LevelState.WarmUp || levelState == LevelState.BetweenWaves || gameMode != GameMode.ZombieSurvival) && !shopOn && !zombieTeamNoShop;
                    skipButton.enable = isSinglePlayer && levelState == LevelState.BetweenWaves;
                    // Firing is blocked during warm-up, between waves and while the player is
                    // still invulnerable after a spawn.
                    fireButton.enable = levelState != LevelState.WarmUp && levelState != LevelState.BetweenWaves && playerState != PlayerState.Invulnerable && !shopOn;
                    secondaryFireButton.enable = levelState != LevelState.WarmUp && levelState != LevelState.BetweenWaves && playerState != PlayerState.Invulnerable && !shopOn;
                    // The health pack button shows only with packs left and at 50 hit points or
                    // fewer.
                    healthPackButton.enable = healthPacks > 0 && fpsPlayer != null && fpsPlayer.hitPoints <= 50f && !shopOn;

                    ToggleMap(true);
                }
            }

            /// <summary>
            /// Disables every control, including pause; used by UpdateButtons for states where no
            /// input is allowed.
            /// </summary>
            public void HideButtons()
            {
                reloadButton.enable = false;
                fireButton.enable = false;
                secondaryFireButton.enable = false;
                moveJoystick.enable = false;
                pauseButton.enable = false;
                shopButton.enable = false;
                talkButton.enable = false;
                repairButton.enable = false;
                switchWeaponsButton.enable = false;
                healthPackButton.enable = false;
                skipButton.enable = false;
            }

            public void EnableButtons()
            {
            }

            /// <summary>
            /// Same health-pack rule as UpdateButtons but checking the pause flag instead of the
            /// shop. It reads fpsPlayer.hitPoints directly, so it needs a spawned player.
            /// </summary>
            public void CheckHealthPackButton()
            {
                if (healthPacks > 0 && fpsPlayer.hitPoints <= 50f && !isPaused)
                {
                    healthPackButton.enable = true;
                }
                else
                {
                    healthPackButton.enable = false;
                }
            }

            /// <summary>
            /// The area flag is stored even while paused, so the next UpdateButtons uses it; the
            /// buttons themselves are only changed when not paused.
            /// </summary>
            public void ToggleSwitchRepair(bool isInRepairArea)
            {
                isPlayerInRepairArea = isInRepairArea;

                if (!isPaused)
                {
                    if (isInRepairArea)
                    {
                        repairButton.enable = true;
                        switchWeaponsButton.enable = false;
                    }
                    else
                    {
                        repairButton.enable = false;
                        switchWeaponsButton.enable = true;
                    }
                }
            }

            /// <summary>
            /// Reloads the cached coins after other code has changed the saved value.
            /// </summary>
            public void UpdateCoins()
            {
                coins = PlayerPrefs.GetInt("Coins");
            }

            /// <summary>
            /// A price equal to the current coins counts as affordable.
            /// </summary>
            public bool CanPlayerBuy(float price)
            {
                if (price <= coins)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Raises the kit one unit above the given point. Single player instantiates the local
            /// prefab; online play uses Photon so every client sees the kit.
            /// </summary>
            public void InstantiateFirstAidKit(Vector3 position)
            {
                position.y++;

                if (isSinglePlayer)
                {
                    Instantiate(firstAidKit, position, Quaternion.identity);
                }
                else
                {
                    PhotonNetwork.Instantiate("FirstAidKit", position, Quaternion.identity, 0);
                }
            }

            /// <summary>
            /// Brings the local player back to life. In the arena modes listed, the player respawns
            /// at the spawn point least crowded by players and play resumes; otherwise the body is
            /// lifted one unit in place and revived, passing on isPaidRevive. Online, Spawn then
            /// moves playerState from Alive to Invulnerable with a new timer. Finally the spectator
            /// camera is turned off, the body and cameras are shown again, and other clients are
            /// told by RPC to show the body at its new position.
            /// </summary>
            public void RevivePlayer(bool isPaidRevive = false)
            {
                PlayerManager.GetPlayer(PhotonNetwork.player.ID).alive = true;
                playerState = PlayerState.Alive;
                if (gameMode == GameMode.Deathmatch || gameMode == GameMode.TeamDeathmatch || gameMode == GameMode.CaptureTheFlag || gameMode == GameMode.HostageRescue || gameMode == GameMode.ZombieInfection)
                {
                    Spawn(false);
                    levelState = LevelState.PlayingWave;
                    fpsPlayer.Revive(true);
                }
                else
                {
                    player.transform.position += new Vector3(0,1,0);
                    fpsPlayer.Revive(isPaidRevive);
                }

                watchCam.SetActive(false);
                player.transform.GetChild(0).gameObject.SetActive(true);
                fpsPlayer.ToggleCams(true);
                UpdateButtons();

                NetworkSWAT.pView.RPC("ToggleBody", PhotonTargets.Others, true, player.transform.position);
            }

            /// <summary>
            /// Single-player revive. It removes the fade, resumes play at normal time scale and
            /// picks the spawn point whose summed distance to all zombies is largest. For example,
            /// with sums of 30 and 50 the second point wins. With no zombies every sum stays 0,
            /// none exceeds 0, and the random starting index is used.
            /// </summary>
            public void RevivePlayerSingle()
            {
                LevelLoadFade.me.DestroyFade();
                levelState = LevelState.PlayingWave;

                fpsPlayer.Revive(false);
                Time.timeScale = 1;

                NetworkZombie[] zombies = FindObjectsOfType<NetworkZombie>();

                int furthest = Random.Range(0, playerSpawnPoints.Count);
                float furthestDistance = 0;
                for(int i = 0; i < playerSpawnPoints.Count; i++)
                {
                    float newDistance = 0;
                    for (int j = 0; j < zombies.Length; j++)
                    {
                        newDistance += Vector3.Distance(playerSpawnPoints[i].position, zombies[j].transform.position);
                    }

                    if (newDistance > furthestDistance)
                    {
                        furthestDistance = newDistance;
                        furthest = i;
                    }
                }
                playerSpawnPoint = playerSpawnPoints[furthest];

                // Moves the nested "FPS/Player" object rather than the root, then realigns the
                // mouse look with the new rotation.
                player.transform.FindChild("FPS").FindChild("Player").position = playerSpawnPoint.position;
                player.transform.FindChild("FPS").FindChild("Player").rotation = playerSpawnPoint.rotation;
                mouseLook.CorrectLook();

                player.transform.GetChild(0).gameObject.SetActive(true);
                fpsPlayer.ToggleCams(true);
                UpdateButtons();
            }

            /// <summary>
            /// Ignored after the match has ended. It marks the player dead with a countdown of
            /// Constants.RespawnTimeout in Time.time and switches to the spectator camera. The
            /// state is set before UpdateButtons so the controls hide, and outside zombie survival
            /// the body is hidden as well. A delayed interstitial and a reward ad are requested for
            /// the death screen.
            /// </summary>
            public void StartRespawn()
            {
                if (levelState != LevelState.End)
                {
                    playerState = PlayerState.Dead;
                    playerStateEnd = Time.time + Constants.RespawnTimeout;

                    LevelLoadFade.me.DestroyFade();

                    watchCam.SetActive(true);
                    watchCam.transform.position = watchPositions[Random.Range(0, watchPositions.Count)].position;
                    watchCam.transform.rotation = watchPositions[Random.Range(0, watchPositions.Count)].rotation;

                    UpdateButtons();
                    fpsPlayer.ToggleCams(false);

                    if (gameMode != GameMode.ZombieSurvival)
                        player.transform.GetChild(0).gameObject.SetActive(false);

                    StartCoroutine(LoadInterstitialDelayed());
                    Mivalix.Ads.AdManager.LoadRewardAd(false);
                }
            }

            /// <summary>
            /// Clears the availability flag before showing, so the death screen stops offering the
            /// same ad.
            /// </summary>
            protected IEnumerator ShowRewardAd()
            {
                yield return new WaitForSeconds(0f);

                isRewardAdAvailable = false;
                Mivalix.Ads.AdManager.ShowRewarded();
            }

            /// <summary>
            /// Spends one instant revive, saves the new count and performs a paid revive. The count
            /// is not checked here; the death screen only offers the button while it is above 0.
            /// </summary>
            public void UseInstantRevive()
            {
                instantRevives--;
                PlayerPrefs.SetInt("InstaRevive", instantRevives);
                RevivePlayer(true);
            }

            /// <summary>
            /// Spends and saves one health pack, heals by the button heal constant and refreshes
            /// the button, which hides once the player is above 50 hit points.
            /// </summary>
            public void UseHealthPack()
            {
                healthPacks--;
                PlayerPrefs.SetInt("HealthPack", healthPacks);
                fpsPlayer.HealPlayer(Constants.FirstAidKitButtonHeal, Constants.FirstAidKitButtonHeal);
                CheckHealthPackButton();
            }

            /// <summary>
            /// Places the local player. Zombie survival uses every spawn point; other modes use the
            /// list for the player's team, or all points for Team.None. A random point is picked
            /// first. When isRandom is false, each point is scored as the sum over all known
            /// players of 1/sqrt(distance + random 0..16), and the lowest score wins: a player 9
            /// units away with jitter 7 adds 0.25, one at 97 with jitter 3 adds 0.1, so the farther
            /// point is preferred.
            /// </summary>
            public void Spawn(bool isRandom)
            {
                List<Transform> spawnPoints = null;

                if (gameMode == GameMode.ZombieSurvival)
                {
                    spawnPoints = playerSpawnPoints;
                }
                else
                {
                    switch (PlayerManager.GetTeam(PhotonNetwork.player.ID))
                    {
                        case Team.Blue:
                            spawnPoints = blueSpawnPoints;
                            break;

                        case Team.Red:
                            spawnPoints = redSpawnPoints;
                            break;

                        case Team.None:
                            spawnPoints = playerSpawnPoints;
                            break;
                    }
                }

                playerSpawnPoint = spawnPoints[Random.Range(0, spawnPoints.Count)];

                if (!isRandom)
                {
                    float farthest = float.MaxValue;
                    for (int f = 0; f < spawnPoints.Count; f++)
                    {
                        float thisValue = 0;
                        foreach (var pd in PlayerManager.me.playerData)
                        {
                            thisValue += 1f / Mathf.Sqrt(Vector3.Distance(spawnPoints[f].position, pd.Value.transform.position) + Random.Range(0f, 16f));
                        }

                        if (thisValue < farthest)
                        {
                            farthest = thisValue;
                            playerSpawnPoint = spawnPoints[f];
                        }
                    }
                }

                // Same ground snap and 0.25-unit jitter as in InstantiateFPSPUN.
                Vector3 position = playerSpawnPoint.position;

                RaycastHit hit;
                if (Physics.Raycast(position + Vector3.up, Vector3.down, out hit, 1025))
                    position = hit.point + new Vector3(Random.Range(-0.25f, 0.25f), 0, Random.Range(-0.25f, 0.25f));

                player.transform.position = position;
                // Resets the intermediate parent and lifts the FPS object by half its capsule
                // height, so the collider rests on the ground at the root position.
                fpsPlayer.transform.parent.localPosition = Vector3.zero;
                fpsPlayer.transform.localPosition = fpsPlayer.GetComponent<CapsuleCollider>().height / 2f * Vector3.up;

                fpsPlayer.transform.rotation = playerSpawnPoint.rotation;
                mouseLook.CorrectLook();

                // Online spawns grant invulnerability until Constants.VulnerabilityTimeout has
                // passed; firing stays disabled while it lasts.
                if (!isSinglePlayer)
                {
                    PlayerManager.GetPlayer(PhotonNetwork.player.ID).alive = true;
                    PlayerManager.SetInvulnerabality(PhotonNetwork.player.ID, true);
                    playerState = PlayerState.Invulnerable;
                    playerStateEnd = Time.time + Constants.VulnerabilityTimeout;
                }
            }

        #endregion

        #region SCOREBOARD METHODS

            /// <summary>
            /// Takes a last drag sample; if a drag was in progress, the lerp timer restarts so the
            /// scoreboard slows down from that speed.
            /// </summary>
            void OnTouchUp()
            {
                OnTouch();
                if (isScrolling)
                    scoreboardLerpTimer = 0f;
                isScrolling = false;
            }

            void OnTouchDown()
            {
                prevMousePosition = Input.mousePosition;
                isScrolling = true;
            }

            /// <summary>
            /// The delta is measured from the previous sample, and the previous position is then
            /// replaced, so each call gives one frame's movement.
            /// </summary>
            void OnTouch()
            {
                deltaPosition = Input.mousePosition - prevMousePosition;
                if (isScrolling)
                    lastScoreboardScrollSpeed = ScrollSpeed();
                prevMousePosition = Input.mousePosition;
            }

            /// <summary>
            /// Converts the frame's drag into a scroll speed: the drag length as a fraction of the
            /// screen diagonal, divided by the frame time (at least 0.05 s), times 75. On a
            /// 1920x1080 screen (diagonal about 2203) a 110-pixel drag in a 0.016 s frame uses 0.05
            /// s and gives about 0.05 / 0.05 * 75 = 75. The x axis is negated.
            /// </summary>
            Vector2 ScrollSpeed()
            {
                Vector2 deltaPosition2D = deltaPosition.normalized *
                                          (deltaPosition.magnitude / new Vector2(Screen.width, Screen.height).magnitude) /
                                          Mathf.Max(Time.deltaTime, 0.05f) * 75f;
                return new Vector2(-deltaPosition2D.x, deltaPosition2D.y);
            }

            /// <summary>
            /// Runs only while paused, when the scoreboard is visible. During a drag the scoreboard
            /// follows the last sampled speed; after release the speed is lerped to zero as the
            /// timer rises, and stops after one second because Lerp clamps its factor at 1. Input
            /// is handled in press, hold, release order, so a release in the same frame still takes
            /// its final sample.
            /// </summary>
            protected void UpdateScoreboardScroll()
            {
                if (isPaused)
                {
                    if (!isScrolling)
                    {
                        scoreboardLerpTimer += Time.deltaTime;
                        scoreboardScrollSpeed = Vector2.Lerp(lastScoreboardScrollSpeed, Vector2.zero, scoreboardLerpTimer);
                    }
                    else
                    {
                        scoreboardScrollSpeed = lastScoreboardScrollSpeed;
                    }

                    if (scoreboardScrollSpeed.sqrMagnitude > 0f)
                        scoreboardScroll += scoreboardScrollSpeed;

                    if (Input.GetMouseButtonDown(0)) OnTouchDown();
                    if (Input.GetMouseButton(0)) OnTouch();
                    if (Input.GetMouseButtonUp(0)) OnTouchUp();
                }
            }

        #endregion

        #region GUI METHODS

            /// <summary>
            /// Flashing "SYNCHRONIZING" screen: the red label's alpha follows |sin(4t)|. A menu
            /// button to leave is offered unless paused.
            /// </summary>
            protected void OnGUIGettingInfo()
            {
                GUI.color = new Color(1f, 0f, 0f, Mathf.Abs(Mathf.Sin(Time.time * 4)));
                GUI.skin.label.fontSize = DGUI.FontSize3XLarge * 2;
                GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
                GUI.skin.label.alignment = TextAnchor.MiddleCenter;

                DGUI.Label(5f, 7f, 30f, 6f, "SYNCHRONIZING", DGUI.HAlign.LEFT);

                GUI.color = Color.white;

                if (!isPaused && DGUI.Button(1f, 1f, 5f, 3f, "MENU", DGUI.HAlign.LEFT))
                {
                    GoBackToMenu();
                }
            }

            /// <summary>
            /// Shown after losing the room connection, with a button that leaves the match through
            /// GoBackToMenu.
            /// </summary>
            protected void OnGUIDisconnect()
            {
                GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
                GUI.skin.label.alignment = TextAnchor.MiddleCenter;

                DGUI.Box(2f, 2f, 36f, 16f, string.Empty, DGUI.HAlign.LEFT);
                DGUI.Label(2f, 2f, 36f, 16f, "DISCONNECTED FROM ROOM\nRETURNING TO MENU...", DGUI.HAlign.LEFT);

                GUI.color = Color.white;

                if (!isPaused && DGUI.Button(1f, 1f, 5f, 3f, "MENU", DGUI.HAlign.LEFT))
                {
                    GoBackToMenu();
                }
            }

            /// <summary>
            /// Rest prompt drawn on top of the HUD while needRest is set. "OKAY" first passes on
            /// the master role if this client holds it, then shows the loaded interstitial after
            /// half a second.
            /// </summary>
            protected void OnPlayerTiredGUI()
            {
                GUI.skin.label.fontSize = DGUI.FontSize5XLarge;
                GUI.skin.label.alignment = TextAnchor.MiddleCenter;

                GUI.Box(new Rect(DGUI.GridWidth * 6, DGUI.GridHeight * 4, DGUI.GridWidth * 28, DGUI.GridHeight * 12), string.Empty);
                GUI.Label(new Rect(DGUI.GridWidth * 6, DGUI.GridHeight * 5, DGUI.GridWidth * 28, DGUI.GridHeight * 2), "WHAT A DIFFICULT MISSION!");
                GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
                GUI.color = new Color(0.8f, 0.8f, 0.8f, 1f);
                GUI.Label(new Rect(DGUI.GridWidth * 6, DGUI.GridHeight * 7, DGUI.GridWidth * 28, DGUI.GridHeight * 4), "You are exhausted.\nYou should give a small break.");

                GUI.color = Color.white;
                GUI.skin.button.fontSize = DGUI.FontSize4XLarge;
                if (GUI.Button(new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 11.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 3), "OKAY"))
                {
                    if (IsMasterClient())
                    {
                        NetworkManager.me.SwitchMasterClient();
                    }

                    StartCoroutine(ShowFullScreenAd());
                }
            }

            /// <summary>
            /// Death screen. The countdown shows (int)(remaining + 1), so 2.3 s left reads 3 and
            /// the last second reads 1. The MENU button here pauses the game through ToggleGame
            /// instead of leaving. Instant revives are offered while any are owned.
            /// </summary>
            protected void OnGUIMultiplayerDeath()
            {
                GUI.skin.label.fontSize = DGUI.FontSize3XLarge * 2;
                GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
                GUI.skin.label.alignment = TextAnchor.MiddleCenter;

                DGUI.Label(5f, 8f, 30f, 4f, "RESPAWN IN " + (int)(playerStateEnd - Time.time + 1), DGUI.HAlign.LEFT);

                if (!isPaused && DGUI.Button(1f, 1f, 5f, 3f, "MENU", DGUI.HAlign.LEFT))
                {
                    ToggleGame();
                }

                if (instantRevives > 0 && DGUI.Button(10f, 8f, 20f, 3f, "INSTANT REVIVE x " + instantRevives, DGUI.HAlign.LEFT))
                {
                    UseInstantRevive();
                }

                if (instantRevives > 0 && !isRevived && isRewardAdAvailable && !Mivalix.Ads.AdManager.isAdShown)
                {
                    DGUI.Label(10f, 11f, 20f, 3f, "OR", DGUI.HAlign.LEFT);
                }
            }
        
            /// <summary>
            /// In-game HUD, drawn only with a spawned player and while not paused. The timeout is
            /// cast to int before dividing, so 125.7 gives 125 and reads 02:05. Right-side items
            /// are laid out from the 40-unit grid width minus an icon width, mirroring the left
            /// side.
            /// </summary>
            protected void OnGUIPlayingWithoutShop(float timeout)
            {
                if (fpsPlayer != null && !isPaused)
                {
                    GUI.skin.label.alignment = TextAnchor.LowerLeft;
                    GUI.skin.label.fontSize = DGUI.FontSize5XLarge;
                    
                    //HEALTH
                    GUI.DrawTexture(new Rect(DGUI.GridWidth * 2.7f, DGUI.GridHeight * 18.1f, DGUI.GridHeight * 1.6f, DGUI.GridHeight * 1.6f), healthTexture);
                    DGUI.Label(5, 17.9f, 40, 2, ((int)fpsPlayer.hitPoints).ToString(), DGUI.HAlign.LEFT);

                    //TIMEOUT
                    minutes = Mathf.Max(0, (int)timeout/60);
                    seconds = Mathf.Max(0, (int)timeout%60);

                    GUI.skin.label.alignment = TextAnchor.UpperCenter;

                    // Warm-up display: above 6 seconds a WARM-UP clock, from 6 down to 1 a red
                    // "STARTING IN" countdown, and below 1 second "START!".
                    if (levelState == LevelState.WarmUp)
                    {
                        if (timeout > 6)
                        {
                            DGUI.Label(20f, 0f, 10f, 4f, "WARM-UP\n" + minutes.ToString("00") + ":" + seconds.ToString("00"), DGUI.HAlign.CENTER);
                        }
                        else if (timeout <= 6 && timeout >= 1)
                        {
                            GUI.color = Color.red;
                            DGUI.Label(20f, 4f, 20f, 4f, "STARTING IN \n" + seconds, DGUI.HAlign.CENTER);
                            GUI.color = Color.white;
                        }
                        else
                        {
                            GUI.color = Color.red;
                            DGUI.Label(20f, 4f, 10f, 4f, "START!", DGUI.HAlign.CENTER);
                            GUI.color = Color.white;
                        }
                    }
                    else
                    {
                        DGUI.Label(20f, 0f, 8f, 4f, minutes.ToString("00") + ":" + seconds.ToString("00"), DGUI.HAlign.CENTER);
                    }

                    //AMMO
                    GUI.skin.label.alignment = TextAnchor.LowerRight;
                    GUI.DrawTexture(new Rect(DGUI.GridWidth * 40 - DGUI.GridHeight * 1.9f, DGUI.GridHeight * 18.1f, DGUI.GridHeight * 1.6f, DGUI.GridHeight * 1.6f), ammoTexture);

                    if (playerWeapons.CurrentWeaponBehaviorComponent != null)
                    {
                        GUI.Label(new Rect(0f, DGUI.GridHeight * 17.9f, DGUI.GridWidth * 40 - DGUI.GridHeight * 2.2f, DGUI.GridHeight * 2f), playerWeapons.CurrentWeaponBehaviorComponent.bulletsLeft + "/" + playerWeapons.CurrentWeaponBehaviorComponent.ammo);
                    }

                    //KILL
                    GUI.skin.label.alignment = TextAnchor.UpperRight;
                    GUI.Label(new Rect(0f, 0f, DGUI.GridWidth * 40 - DGUI.GridHeight * 2.2f, DGUI.GridHeight * 1.6f), PlayerManager.GetKillCount(PhotonNetwork.player.ID) + "/" + PlayerManager.GetDeathCount(PhotonNetwork.player.ID));
                    GUI.Label(new Rect(DGUI.GridWidth * 40 - DGUI.GridHeight * 1.9f, 0, DGUI.GridHeight * 1.6f, DGUI.GridHeight * 1.6f), killTexture);

                    //MONEY
                    GUI.Label(new Rect(DGUI.GridWidth * 40 - DGUI.GridHeight * 1.9f, DGUI.GridHeight * 1.8f, DGUI.GridHeight * 1.6f, DGUI.GridHeight * 1.6f), moneyTexture);
                    GUI.Label(new Rect(0f, DGUI.GridHeight * 1.8f, DGUI.GridWidth * 40 - DGUI.GridHeight * 2.2f, DGUI.GridHeight * 1.6f), earnedMoney.ToString());

                    GUI.skin.label.alignment = TextAnchor.LowerLeft;

                    // The pack count is shown only while a pack could be used, that is above 1 and
                    // at most 50 hit points.
                    if (healthPacks > 0 && fpsPlayer.hitPoints <= 50f && fpsPlayer.hitPoints > 1f)
                    {
                        GUI.skin.label.alignment = TextAnchor.LowerRight;
                        DGUI.Label(0f, 7f, 35f, 2f, healthPacks + "x", DGUI.HAlign.LEFT);
                    }
                    
                    if (needRest)
                        OnPlayerTiredGUI();
                }
            }

        #endregion

        #region GAME METHODS

            /// <summary>
            /// Single player uses scaled Time.time, so the state timer freezes while Time.timeScale
            /// is 0; online uses realtimeSinceStartup, matching the clock SyncRoomProperty converts
            /// against. The stateEndTime setter then syncs the value.
            /// </summary>
            public void SetStateEnd(float stateDuration)
            {
                if (isSinglePlayer)
                {
                    stateEndTime = Time.time + stateDuration;
                }
                else
                {
                    stateEndTime = Time.realtimeSinceStartup + stateDuration;
                }
            }

            /// <summary>
            /// Compares against Time.time, the clock Spawn and StartRespawn use when setting
            /// playerStateEnd.
            /// </summary>
            public bool IsPlayerStateTimeOver()
            {
                return Time.time > playerStateEnd;
            }

            /// <summary>
            /// stateRemainingTime is clamped at 0, so this stays true once the end time has passed.
            /// </summary>
            public bool IsStateTimeOver()
            {
                return stateRemainingTime <= 0f;
            }

            /// <summary>
            /// Time.timeScale is only changed in single player; online the match keeps running
            /// behind the pause screen.
            /// </summary>
            public void ToggleGame()
            {
                isPaused = !isPaused;
                UpdateButtons();
                if (isSinglePlayer) Time.timeScale = isPaused ? 0 : 1;
            }

            /// <summary>
            /// Ends the match locally. Team id 0 and player id -1 mean no winner was given and the
            /// previous values are kept. The round's money is banked without the message, the game
            /// log is cleared and the controls are hidden by the End states. In single player a
            /// reward ad is requested. If in a room, the room is hidden and closed to new joins.
            /// </summary>
            public void EndGame(byte winningTeamID = 0, int winningPlayerID = -1)
            {
                levelState = LevelState.End;
                playerState = PlayerState.End;
                if (winningTeamID != 0) winningTeam = (Team) winningTeamID;
                if (winningPlayerID != -1) winningPlayer = PhotonPlayer.Find(winningPlayerID);
                TransferToShopAccount(false);
                GameLogManager.me.ClearLog();
                UpdateButtons();
                if (isSinglePlayer)
                {
                    isRewardAdAvailable = false;
                    Mivalix.Ads.AdManager.LoadRewardAd();
                }

                if (PhotonNetwork.room != null)
                {
                    PhotonNetwork.room.visible = false;
                    PhotonNetwork.room.open = false;
                }

            }

            /// <summary>
            /// Ignored while an ad is showing, because PauseFunctions handles the connection in
            /// that case. Otherwise the body is hidden, the spectator camera is shown when watch
            /// positions exist, and the Disconnect state hides all controls.
            /// </summary>
            protected void Disconnect()
            {
                if (Mivalix.Ads.AdManager.isAdShown)
                    return;

                if (player != null) player.transform.GetChild(0).gameObject.SetActive(false);
                if (watchPositions.Count > 0)
                {
                    watchCam.SetActive(true);
                    watchCam.transform.position = watchPositions[Random.Range(0, watchPositions.Count)].position;
                    watchCam.transform.rotation = watchPositions[Random.Range(0, watchPositions.Count)].rotation;
                }
                playerState = PlayerState.Disconnect;
                UpdateButtons();
                disconnectTimer = 0;
            }

            /// <summary>
            /// Checks against the master id stored in the room properties, not Photon's own master
            /// flag; single player always counts as master.
            /// </summary>
            public bool IsMasterClient()
            {
                return PhotonNetwork.player.ID == master || isSinglePlayer;
            }

            /// <summary>
            /// Online, the master role is passed on before leaving and disconnecting. isLeaving is
            /// set before the scene load so the resulting OnLeftRoom is not treated as a lost
            /// connection.
            /// </summary>
            protected void GoBackToMenu()
            {
                if (!isSinglePlayer)
                {
                    if (IsMasterClient())
                    {
                        NetworkManager.me.SwitchMasterClient();
                    }

                    PhotonNetwork.LeaveRoom();
                    PhotonNetwork.Disconnect();
                }

                isLeaving = true;
                Application.LoadLevel("menu");
            }

            /// <summary>
            /// Reopens the room to matchmaking only when there is a free slot.
            /// </summary>
            public void OpenRoom()
            {
                if (PhotonNetwork.room != null && PhotonNetwork.room.playerCount != PhotonNetwork.room.maxPlayers)
                {
                    PhotonNetwork.room.open = true;
                    PhotonNetwork.room.visible = true;
                }
            }

            public void CloseRoom()
            {
                if (PhotonNetwork.room != null)
                {
                    PhotonNetwork.room.open = false;
                    PhotonNetwork.room.visible = false;
                }
            }

            /// <summary>
            /// Sets the local player's team and shows the team message. The strings start as red
            /// and switch to blue only on the blue branches, so Team.None keeps the red values. For
            /// Team.Random the player joins the smaller team; on a tie Random.Range(0, 100) &gt; 50
            /// picks red for 49 of the 100 possible values and blue for the other 51.
            /// </summary>
            public void AssignToTeam(Team t, bool moveToCorrectSpawn = true)
            {
                teamNotification.GetComponent<GUIText>().fontSize = DGUI.FontSize5XLarge;
                string teamStr = "RED";
                string colorStr = redColorString;

                if (t == Team.Random)
                {
                    if (PlayerManager.PlayerCountInTeam(Team.Blue) > PlayerManager.PlayerCountInTeam(Team.Red))
                    {
                        PlayerManager.SetTeam(PhotonNetwork.player.ID, Team.Red);
                    }
                    else if (PlayerManager.PlayerCountInTeam(Team.Red) > PlayerManager.PlayerCountInTeam(Team.Blue))
                    {
                        PlayerManager.SetTeam(PhotonNetwork.player.ID, Team.Blue);
                        teamStr = "BLUE";
                        colorStr = blueColorString;
                    }
                    else if (Random.Range(0, 100) > 50)
                    {
                        PlayerManager.SetTeam(PhotonNetwork.player.ID, Team.Red);
                    }
                    else
                    {
                        PlayerManager.SetTeam(PhotonNetwork.player.ID, Team.Blue);
                        teamStr = "BLUE";
                        colorStr = blueColorString;
                    }
                }
                else if (t == Team.Red)
                {
                    PlayerManager.SetTeam(PhotonNetwork.player.ID, Team.Red);
                }
                else if (t == Team.Blue)
                {
                    PlayerManager.SetTeam(PhotonNetwork.player.ID, Team.Blue);
                    teamStr = "BLUE";
                    colorStr = blueColorString;
                }
                else
                {
                    PlayerManager.SetTeam(PhotonNetwork.player.ID, Team.None);
                }

                // The message wording depends on the mode; in capture the flag each team is told
                // to fetch the flag of the other team's colour.
                if (teamNotification != null)
                {
                    switch (gameMode)
                    {
                        case GameMode.ZombieInfection:
                            if (PlayerManager.GetTeam(PhotonNetwork.player.ID) == Team.Red)
                            {
                                teamNotification.GetComponent<GUIText>().text = "You are now an <color=" + colorStr + ">infected</color>\nKill the soldiers";
                            }
                            else
                            {
                                teamNotification.GetComponent<GUIText>().text = "You are now a <color=" + colorStr + ">soldier</color>\nKill the infected";
                            }
                            break;
                        case GameMode.HostageRescue:
                            if (PlayerManager.GetTeam(PhotonNetwork.player.ID) == Team.Red)
                            {
                                teamNotification.GetComponent<GUIText>().text = "You are now on <color=" + colorStr + ">kidnappers team</color>\nStop the rescuers";
                            }
                            else
                            {
                                teamNotification.GetComponent<GUIText>().text = "You are now on <color=" + colorStr + ">rescue team</color>\nRescue the hostage";
                            }
                            break;
                        case GameMode.CaptureTheFlag:
                            if (PlayerManager.GetTeam(PhotonNetwork.player.ID) == Team.Red)
                            {
                                teamNotification.GetComponent<GUIText>().text = "You are now on team <color=" + colorStr + ">" + teamStr + "</color>\nPick up the <color=" + blueColorString + ">blue</color> flag and \nbring it next to yours";
                            }
                            else
                            {
                                teamNotification.GetComponent<GUIText>().text = "You are now on team <color=" + colorStr + ">" + teamStr + "</color>\nPick up the <color=" + redColorString + ">red</color> flag and \nbring it next to yours";
                            }
                            break;
                        default:
                            teamNotification.GetComponent<GUIText>().text = "You are now on team <color=" + colorStr + ">" + teamStr + "</color>\nKill the other team";
                            break;
                    }
                    teamNotification.SetActive(true);
                }

                // Team members get fixed outfit indexes in place of their chosen outfit, with a
                // separate red index in infection mode; players with Team.None keep whatever
                // outfit was set before.
                if (PlayerManager.GetTeam(PhotonNetwork.player.ID) == Team.Red)
                {
                    if (gameMode == GameMode.ZombieInfection)
                    {
                        PlayerManager.SetOutfit(PhotonNetwork.player.ID, 11);
                    }
                    else
                    {
                        PlayerManager.SetOutfit(PhotonNetwork.player.ID, 9);
                    }
                }
                else if (PlayerManager.GetTeam(PhotonNetwork.player.ID) == Team.Blue)
                {
                    PlayerManager.SetOutfit(PhotonNetwork.player.ID, 1);
                }

                PlayerManager.SetFlag(PhotonNetwork.player.ID, PlayerPrefs.GetInt("Flag"));

                // Optionally moves the player to the least crowded spawn point of the new team,
                // then applies the outfit to the local arms.
                if (moveToCorrectSpawn) 
                    Spawn(false);

                SetOutfitAndFlag(PhotonNetwork.player.ID);
            }

            /// <summary>
            /// Applies an outfit and flag. Id -1 means the local player's saved choices from
            /// PlayerPrefs; any other id reads that player's values from PlayerManager. Remote
            /// players have them applied to their networked avatar, while the local player (or -1)
            /// gets the outfit material on every arm renderer.
            /// </summary>
            public void SetOutfitAndFlag(int playerID)
            {
                int outfit = 0;
                int flag = 0;
                
                if (playerID == -1)
                {
                    outfit = PlayerPrefs.GetInt("SelectedOutfit");
                    flag = PlayerPrefs.GetInt("Flag");
                }
                else
                {
                    outfit = PlayerManager.GetOutfit(playerID);
                    flag = PlayerManager.GetFlag(playerID);

                    if (playerID != PhotonNetwork.player.ID)
                    {
                        PlayerManager.GetPlayer(playerID).networkSWAT.SetOutfit(outfit);
                        PlayerManager.GetPlayer(playerID).networkSWAT.SetFlag(flag);
                    }
                }

                if (playerID == -1 || playerID == PhotonNetwork.player.ID)
                {
                    Material newOutfit = outfits[outfit];
                    foreach (MeshRenderer m in fpsPlayer.arms)
                    {
                        m.material = newOutfit;
                    }
                }

                UpdateButtons();
            }

            /// <summary>
            /// In infection mode, once nobody is left on the blue team, every client is told by RPC
            /// to end the game with red as the winner and no winning player.
            /// </summary>
            public void CheckTeams()
            {
                if (gameMode == GameMode.ZombieInfection)
                {
                    if (PlayerManager.HasAnyoneInTeam(Team.Blue) == false)
                    {
                        NetworkManager.CallRPCAll("EndGame", (byte)Team.Red, -1);
                    }
                }
            }

            public void DropWeapons()
            {
            }

        #endregion

        #region WATCHDOG METHODS

            /// <summary>
            /// Any earlier watchdog is aborted first, so only one runs at a time. As a background
            /// thread it does not keep the process alive.
            /// </summary>
            protected void StartWatchDogThread()
            {
                if (watchDogThread != null) AbortWatchDogThread();
                watchDogThread = new Thread(WatchDogLoop);
                watchDogThread.IsBackground = true;
                watchDogThread.Start();
            }

            protected void AbortWatchDogThread()
            {
                if (watchDogThread != null)
                {
                    watchDogThread.Abort();
                    watchDogThread = null;
                }
            }

            /// <summary>
            /// Gives a backgrounded ad 45 seconds. If the app has not resumed and aborted the
            /// thread by then, message handling is resumed and Photon is disconnected. The empty
            /// catch absorbs the exception raised when AbortWatchDogThread interrupts the sleep.
            /// </summary>
            protected void WatchDogLoop()
            {
                try
                {
                    Thread.Sleep(45000);
                    PhotonNetwork.isMessageQueueRunning = true;
                    PhotonNetwork.Disconnect();
                }
                catch { }
            }

        #endregion

        #region UTILITY METHODS

            /// <summary>
            /// Undoes Awake's subscriptions and registration. Online, it removes the networked
            /// objects owned by the local player so they do not stay behind for others, and it
            /// requests an interstitial for the screen that follows.
            /// </summary>
            protected void OnDestroy()
            {
                Mivalix.Ads.AdManager.OnInterstitialLoaded -= AdManager_OnInterstitialLoaded;
                Mivalix.Ads.AdManager.OnRewardAdFecthed -= AdManager_OnRewardAdFecthed;
                Mivalix.Ads.AdManager.OnRewardAdComplete -= AdManager_OnRewardAdViewed;
                Mivalix.Ads.AdManager.OnBeforeAdShown -= AdManager_OnBeforeAdShown;
                Mivalix.Ads.AdManager.OnAfterAdShown -= AdManager_OnAfterAdShown;

                GUIDrawer.Unregister(this);

                if (!isSinglePlayer && PhotonNetwork.connected)
                {
                    PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player.ID);
                }

                Mivalix.Ads.AdManager.LoadInterstitial(true);
            }

            /// <summary>
            /// Leaves Photon on quit unless an ad is on screen.
            /// </summary>
            protected void OnApplicationQuit()
            {
                if (Mivalix.Ads.AdManager.isAdShown == false && PhotonNetwork.connected)
                {
                    PhotonNetwork.Disconnect();
                }
            }

            protected void OnApplicationPause(bool pause)
            {
                PauseFunctions(pause);
            }

            /// <summary>
            /// Going to the background mutes audio when sound is off. Online, a pause without an ad
            /// disconnects at once; a pause caused by an ad keeps the connection but stops message
            /// handling and starts the 45-second watchdog. Resuming after an ad restarts message
            /// handling, stops the watchdog and asks for a fresh state timer. If the connection was
            /// already lost at either event, the player is sent back to the menu. The ad-shown flag
            /// is cleared on every resume, after the checks that read it.
            /// </summary>
            protected virtual void PauseFunctions(bool pause)
            {
                if (pause)
                {
                    if (PlayerPrefs.GetInt("IsSoundOn") == 0)
                    {
                        AudioListener.pause = true;
                    }
                }

                if (!isSinglePlayer)
                {
                    if (PhotonNetwork.connected)
                    {
                        if (pause) //PAUSE
                        {
                            if (Mivalix.Ads.AdManager.isAdShown == false)
                            {
                                PhotonNetwork.Disconnect();
                            }
                            else
                            {
                                PhotonNetwork.isMessageQueueRunning = false;
                                StartWatchDogThread();
                            }
                        }
                        else
                        {
                            if (Mivalix.Ads.AdManager.isAdShown == true)
                            {
                                PhotonNetwork.isMessageQueueRunning = true;
                                AbortWatchDogThread();
                                SyncTime(-1);
                            }
                        }
                    }
                    else
                    {
                        GoBackToMenu();
                    }
                }


                if (!pause)
                    Mivalix.Ads.AdManager.isAdShown = false;
            }

            /// <summary>
            /// Updates the player count and log. If this client is master, it sends the newcomer
            /// the player properties and the full room table; receiving that table is what spawns a
            /// joining client.
            /// </summary>
            protected void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
            {
                numberOfPlayers = PhotonNetwork.playerList.Length;
                GameLogManager.me.AddText(newPlayer.name + " joined the game");

                if (IsMasterClient())
                {
                    PlayerManager.me.SyncPlayerProperties(newPlayer);
                    SyncAllRoomProperties(newPlayer);
                }
            }

            protected void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
            {
                numberOfPlayers =
                    PhotonNetwork.playerList.Length;
                GameLogManager.me.AddText(otherPlayer.name + " left the game");
            }

            /// <summary>
            /// A lost Photon connection puts the player into the disconnected state.
            /// </summary>
            protected void OnDisconnectedFromPhoton()
            {
                Disconnect();
            }

            /// <summary>
            /// Leaving on purpose through GoBackToMenu sets isLeaving, so only an unexpected leave
            /// counts as a disconnect.
            /// </summary>
            protected void OnLeftRoom()
            {
                if (!isLeaving)
                    Disconnect();
            }

            /// <summary>
            /// Photon may reset the player name on reconnect, so the name captured at spawn is
            /// applied again.
            /// </summary>
            protected void OnConnectedToPhoton()
            {
                PhotonNetwork.player.name = playerName;
            }

            /// <summary>
            /// A completed reward ad revives the player: single player through the zombie-aware
            /// spawn choice, online as an unpaid revive.
            /// </summary>
            protected void AdManager_OnRewardAdViewed(string adId)
            {
                isRevived = true;

                if (isSinglePlayer)
                {
                    RevivePlayerSingle();
                }
                else
                {
                    RevivePlayer(false);
                }
            }

            /// <summary>
            /// The half-second delay lets the tired dialog's button press finish before the
            /// interstitial covers the screen; needRest is cleared so the dialog closes.
            /// </summary>
            IEnumerator ShowFullScreenAd()
            {
                yield return new WaitForSeconds(0.5f);

                needRest = false;
                Mivalix.Ads.AdManager.ShowInterstitial();
            }

        #endregion

        #region SERVER LOGIC METHODS

            /// <summary>
            /// Applies a property that arrived from elsewhere, storing it without broadcasting.
            /// Barrier keys 1 to 4 also set that barrier's health and need a boxed float. A
            /// level-state change refreshes the controls. For stateEndTime the value is a remaining
            /// duration and is turned into a local end time: 30 received at local time 500 is
            /// stored as 530.
            /// </summary>
            public void SetRoomProperty(RoomParams key, object value)
            {
                roomProperties[key] = value;
                switch (key)
                {
                    case RoomParams.barrier1:
                        BarrierManager.GetBarrierById(NetworkManager.me.barrierManagers, 1).SetBarrierHealth((float) value, true);
                        break;
                    case RoomParams.barrier2:
                        BarrierManager.GetBarrierById(NetworkManager.me.barrierManagers, 2).SetBarrierHealth((float) value, true);
                        break;
                    case RoomParams.barrier3:
                        BarrierManager.GetBarrierById(NetworkManager.me.barrierManagers, 3).SetBarrierHealth((float) value, true);
                        break;
                    case RoomParams.barrier4:
                        BarrierManager.GetBarrierById(NetworkManager.me.barrierManagers, 4).SetBarrierHealth((float) value, true);
                        break;
                    case RoomParams.levelState:
                        UpdateButtons();
                        break;
                    case RoomParams.stateEndTime:
                        roomProperties[key] = Time.realtimeSinceStartup + (float)value;
                        break;
                }
            }

            /// <summary>
            /// Stores the value locally. Only the online master forwards it to the other clients,
            /// so writes by other clients stay local. stateEndTime is sent as seconds remaining,
            /// because realtimeSinceStartup differs on every device.
            /// </summary>
            public void SyncRoomProperty(RoomParams key, object value)
            {
                roomProperties[key] = value;

                if (!isSinglePlayer && IsMasterClient())
                {
                    if (key == RoomParams.stateEndTime)
                    {
                        NetworkManager.CallRPCOthers("SyncRoomProperty", (int)key, (float) value - Time.realtimeSinceStartup);
                    }
                    else
                    {
                        NetworkManager.CallRPCOthers("SyncRoomProperty", (int)key, value);
                    }
                }
            }

            /// <summary>
            /// Sends the whole table with the sender's current clock, so receivers can turn the
            /// absolute stateEndTime into a duration.
            /// </summary>
            public void SyncAllRoomProperties()
            {
                NetworkManager.CallRPCOthers("SyncAllRoomProperties", roomProperties, Time.realtimeSinceStartup);
            }

            public void SyncAllRoomProperties(PhotonPlayer player)
            {
                NetworkManager.CallRPCPlayer("SyncAllRoomProperties", player, roomProperties, Time.realtimeSinceStartup);
            }

            /// <summary>
            /// Applies a full table. The stateEndTime entry has the sender's clock subtracted and
            /// then, in SetRoomProperty, the local clock added: an end of 620 sent at 600 becomes
            /// 20 remaining, and 70 on a device at 50. If the level state was None before this
            /// call, this is the first sync, so the local player is spawned, the hook runs and a
            /// time sync is requested.
            /// </summary>
            public void UpdateAllRoomProperties(ExitGames.Client.Photon.Hashtable newData, float realtime)
            {
                LevelState oldState = levelState;
                foreach(var id in newData.Keys)
                {
                    if ((RoomParams)id == RoomParams.stateEndTime)
                    {
                        SetRoomProperty((RoomParams)id, (float)newData[id] - realtime);
                    }
                    else
                    {
                        SetRoomProperty((RoomParams)id, newData[id]);
                    }
                }

                if (oldState == LevelState.None)
                {
                    InstantiateFPSPUN();
                    OnReceiveLevelSyncData();
                    SyncTime(-1);
                }
            }

            /// <summary>
            /// A key that was never set yields null here, which the IsNull overloads turn into
            /// their defaults.
            /// </summary>
            private object GetRoomProperty(RoomParams key)
            {
                return roomProperties[key];
            }

            /// <summary>
            /// The unboxing cast needs the stored object to be a boxed int; the levelState setter
            /// stores (int) for this reason.
            /// </summary>
            public int IsNull(object value, int defValue)
            {
                if (value != null) return (int) value;
                return defValue;
            }

            /// <summary>
            /// Same for floats: barrier health and stateEndTime must be stored as boxed floats.
            /// </summary>
            public float IsNull(object value, float defValue)
            {
                if (value != null) return (float) value;
                return defValue;
            }

            /// <summary>
            /// Player id acting as master, 0 when unset. The setter also writes "master" to the
            /// Photon room's custom properties when it is missing or different, so the value is
            /// kept by the room as well as by this table.
            /// </summary>
            public int master
            {
                get { return IsNull(GetRoomProperty(RoomParams.master), 0); }
                set 
                { 
                    SetRoomProperty(RoomParams.master, value);

                    if (!isSinglePlayer)
                    {
                        if (!PhotonNetwork.room.customProperties.ContainsKey("master") ||
                            (int)PhotonNetwork.room.customProperties["master"] != value)
                        {
                            ExitGames.Client.Photon.Hashtable customProperties = PhotonNetwork.room.customProperties;
                            customProperties["master"] = value;
                            PhotonNetwork.room.SetCustomProperties(customProperties, null, false);
                        }
                    }
                }
            }

            /// <summary>
            /// Stored as an int so the int IsNull overload can unbox it, and cast back to the enum
            /// on read.
            /// </summary>
            public LevelState levelState
            {
                get { return (LevelState)IsNull(GetRoomProperty(RoomParams.levelState), 0); }
                set { SyncRoomProperty(RoomParams.levelState, (int)value); }
            }

            public int currentWave
            {
                get { return IsNull(GetRoomProperty(RoomParams.currentWave), 0); }
                set { SyncRoomProperty(RoomParams.currentWave, value); }
            }

            public int totalZombies
            {
                get { return IsNull(GetRoomProperty(RoomParams.totalZombies), 0); }
                set { SyncRoomProperty(RoomParams.totalZombies, value); }
            }

            public int spawnedZombies
            {
                get { return IsNull(GetRoomProperty(RoomParams.spawnedZombies), 0); }
                set { SyncRoomProperty(RoomParams.spawnedZombies, value); }
            }

            public int deadZombies
            {
                get { return IsNull(GetRoomProperty(RoomParams.deadZombies), 0); }
                set { SyncRoomProperty(RoomParams.deadZombies, value); }
            }

            /// <summary>
            /// Derived, not synced: 12 spawned and 5 dead gives 7 alive.
            /// </summary>
            public int aliveZombies
            {
                get { return spawnedZombies - deadZombies; }
            }

            public int targetZombies
            {
                get { return IsNull(GetRoomProperty(RoomParams.targetZombies), 0); }
                set { SyncRoomProperty(RoomParams.targetZombies, value); }
            }

            public int deadZombiesTotal
            {
                get { return IsNull(GetRoomProperty(RoomParams.deadZombiesTotal), 0); }
                set { SyncRoomProperty(RoomParams.deadZombiesTotal, value); }
            }

            public int healthpackZombie
            {
                get { return IsNull(GetRoomProperty(RoomParams.healthpackZombie), 0); }
                set { SyncRoomProperty(RoomParams.healthpackZombie, value); }
            }

            /// <summary>
            /// Absolute end time of the current state on this device's clock (Time.time in single
            /// player, realtimeSinceStartup online).
            /// </summary>
            public float stateEndTime
            {
                get { return IsNull(GetRoomProperty(RoomParams.stateEndTime), 0f); }
                set { SyncRoomProperty(RoomParams.stateEndTime, value); }
            }

            /// <summary>
            /// Seconds left, never negative: an end of 130 at time 100 gives 30, and any time after
            /// 130 gives 0.
            /// </summary>
            public float stateRemainingTime
            {
                get
                {
                    float realTime = isSinglePlayer ? Time.time : Time.realtimeSinceStartup;
                    return Mathf.Max(0f, stateEndTime - realTime);
                }
            }

            /// <summary>
            /// Seconds spent in the current state. It is found by taking the state's full duration
            /// from its end time to get the start, then measuring from there, capped at the
            /// duration. With a 60-second state ending at 160, at time 130 this gives 30. States
            /// and modes not listed, such as zombie survival waves, have duration 0, so the value
            /// stays at most 0.
            /// </summary>
            public float statePassedTime
            {
                get
                {
                    float stateDuration = 0f;
                    switch (levelState)
                    {
                        case LevelState.WarmUp:
                            stateDuration = Constants.WarmUpTimeout;
                            break;
                        case LevelState.BetweenWaves:
                            stateDuration = Constants.BetweenWavesTimeout;
                            break;
                        case LevelState.PlayingWave:
                        {
                            switch (gameMode)
                            {
                                case GameMode.CaptureTheFlag:
                                    stateDuration = Constants.CaptureTheFlagTimeout;
                                    break;
                                case GameMode.Deathmatch:
                                    stateDuration = Constants.DeathmatchTimeout;
                                    break;
                                case GameMode.TeamDeathmatch:
                                    stateDuration = Constants.TeamDeathmatchTimeout;
                                    break;
                                case GameMode.HostageRescue:
                                    stateDuration = Constants.HostageRescueTimeout;
                                    break;
                                case GameMode.ZombieInfection:
                                    stateDuration = Constants.ZombieInfectionTimeout;
                                    break;
                            }
                        } break;
                    }

                    float realTime = isSinglePlayer ? Time.time : Time.realtimeSinceStartup;
                    return Mathf.Min(realTime - (stateEndTime - stateDuration), stateDuration);
                }
            }

            public int winsRed
            {
                get { return IsNull(GetRoomProperty(RoomParams.winsRed), 0); }
                set { SyncRoomProperty(RoomParams.winsRed, value); }
            }

            public int winsBlue
            {
                get { return IsNull(GetRoomProperty(RoomParams.winsBlue), 0); }
                set { SyncRoomProperty(RoomParams.winsBlue, value); }
            }

            /// <summary>
            /// Builds the enum name from the id, so only ids with a matching "barrierN" member
            /// parse; Enum.Parse throws for any other id.
            /// </summary>
            public void SyncBarrierHealth(int id, float value)
            {
                SyncRoomProperty((RoomParams)System.Enum.Parse(typeof(RoomParams), "barrier" + id), value);
            }

            /// <summary>
            /// A barrier with no stored health reads as 100.
            /// </summary>
            public float GetBarrierHealth(int id)
            {
                return IsNull(GetRoomProperty((RoomParams)System.Enum.Parse(typeof(RoomParams), "barrier" + id)), 100f);
            }

            /// <summary>
            /// With a player id, the master answers that player with the seconds remaining. With
            /// -1, the master broadcasts its end time through SyncRoomProperty, while any other
            /// client asks the master by RPC with its own id and gets its answer as a
            /// SyncRoomProperty call.
            /// </summary>
            public void SyncTime(int playerId)
            {
                if (playerId >= 0)
                {
                    PhotonPlayer p = PhotonPlayer.Find(playerId);
                    if (p != null)
                    {
                        NetworkManager.CallRPCPlayer("SyncRoomProperty", p, (int)RoomParams.stateEndTime, stateEndTime - Time.realtimeSinceStartup);
                    }
                }
                else
                {
                    if (IsMasterClient())
                    {
                        SyncRoomProperty(RoomParams.stateEndTime, stateEndTime);
                    }
                    else
                    {
                        NetworkManager.CallRPCMaster("SyncTime", PhotonNetwork.player.ID);
                    }
                }
            }

        #endregion

    #endregion
}
