/*
 * Runs one team's flag in capture-the-flag: a touching player's pickup is sent as a buffered RPC,
 * the flag then follows its carrier, and it is dropped when the carrier's health reaches zero,
 * captured when carried within 2 units of the other flag, or sent home by a teammate or a
 * countdown. Only the master client decides drops, returns and captures and awards score. Every
 * client applies the resulting RPCs to its own copy, which keeps carryingPlayer in step. The
 * static RedFlag and BlueFlag references let each flag find its opponent.
 */
using UnityEngine;

public class FlagManager : MonoBehaviour, IGUI
{
	public static FlagManager RedFlag;
	public static FlagManager BlueFlag;
	
	public bool isCarriable = false;
	
	public Team flagTeam;
	[HideInInspector] public NetworkSWAT carryingPlayer;
	private FPSPlayer carryingFPS;
	
	public float returnTime;
	/// <summary>
	/// Seconds left before a dropped flag goes home; -1 means no countdown is running. It starts at
	/// 0, so the first LateUpdate takes it below zero, parks it at -1 and calls ReturnFlag once.
	/// </summary>
	private float returnTimer = 0f;
	private Vector3 homePosition;
	private Quaternion homeRotation;

	public GUISkin skin;
	
	public GameObject BigFlag;
	public GameObject SmallFlag;
	
	private PhotonView myPhotonView;
	
	void Awake()
	{
		if(flagTeam == Team.Blue)
			BlueFlag = this;
		else
			RedFlag = this;

		myPhotonView = PhotonView.Get(this);
		// The home pose comes from the scene placement; IsHome and the RPCs that send the flag
		// back use it.
		homePosition = transform.position;
		homeRotation = transform.rotation;
		SetTeamColor(flagTeam);
		
		if(PlayerPrefs.GetInt("GameMode") != (int)GameMode.CaptureTheFlag)
			gameObject.SetActive(false);
		
		GUIDrawer.Register(this);	
	}
	void OnDestroy()
	{
		GUIDrawer.Unregister(this);
	}
	void LateUpdate()
	{
		HandleFlagDrop();
		
		UpdatePosition();
		// Capture is tested after UpdatePosition so the distance uses where the carrier is this
		// frame.
		HandleFlagCapture();
		
		UpdateReturnTimer();
	}
	void UpdateReturnTimer()
	{
		if(returnTimer == -1f)
			return;
		
		returnTimer -= Time.deltaTime;
		
		if(returnTimer <= 0)
		{
			returnTimer = -1f;
			ReturnFlag();
		}
	}
	void OnTriggerEnter(Collider collider)
	{
		if(LevelManager.instance != null)
		{
			if(collider != null && collider.gameObject != null)
			{
				if(LevelManager.instance.levelState == LevelState.PlayingWave)
				{
					//player collider capsules
					if(collider.gameObject.layer == 11 || collider.gameObject.layer == 27)
					{
						// Each client tests its own collisions; this only requests a pickup, which
						// every receiver decides again in the OnPickup RPC.
						NetworkSWAT player = collider.GetComponentInParent<NetworkSWAT>();
						if(CanBePickedUpBy(player))
						{
							PickupObject(player);
						}
					}
				}
			}
		}
	}
	void PickupObject(NetworkSWAT player)
	{
		// Going through the server and buffering means all clients, including later joiners, apply
		// pickups in one order; the team id lets OnPickup ignore calls for the other flag.
		myPhotonView.RPC("OnPickup", PhotonTargets.AllBufferedViaServer, player.photonView.viewID, (int)flagTeam);
	}
	void UpdatePosition()
	{
		// On the carrier's own client the flag tracks only the cached FPSPlayer position;
		// elsewhere it copies flagCarriageNode's position and its rotation turned 180 degrees
		// about Y.
		if(carryingPlayer == null)
			return;
		
		//fps
		if(carryingPlayer.photonView.ownerId == PhotonNetwork.player.ID && carryingFPS != null)
			transform.position = carryingFPS.transform.position;
		
		else if(transform != null && carryingPlayer != null && carryingPlayer.flagCarriageNode != null)
		{
			transform.position = carryingPlayer.flagCarriageNode.position;
			transform.rotation = carryingPlayer.flagCarriageNode.rotation * Quaternion.Euler(0, 180, 0);
		}
	}
	void HandleFlagDrop()
	{
		if(carryingPlayer == null)
			return;
		
		if(carryingPlayer.health <= 0)
			DropFlag();
	}
	void HandleFlagCapture()
	{
		if(carryingPlayer == null)
			return;
		
		// Example: the Red flag, carried by a Blue player, comes within 2 units of BlueFlag and
		// Blue captures. Every client measures this, but CaptureFlag acts only on the master.
		float distance = Vector3.Distance(transform.position, GetOtherFlag (flagTeam).transform.position);
		if(distance < 2f)
			CaptureFlag();
	}
	void SetTeamColor(Team team)
	{
	}
	bool IsHome()
	{
		// Unity's Vector3 equality is approximate, so positions within a very small distance of
		// homePosition count as home.
		return (transform.position == homePosition);
	}
	public void DropFlag()
	{
		if(PhotonNetwork.isMasterClient)
			myPhotonView.RPC("OnDrop", PhotonTargets.AllBuffered, transform.position, (int)flagTeam);
	}
	void ReturnFlag()
	{
		if(PhotonNetwork.isMasterClient)
		{
			// When a teammate touches the away flag, OnPickup makes them carrier before calling
			// here, so they earn the return score; a countdown return has no carrier.
			if(carryingPlayer != null)
				LevelManager.instance.AddScore(carryingPlayer.photonView.owner.ID, Constants.CaptureTheFlagReturnScore, false);
			
			myPhotonView.RPC("OnReturn", PhotonTargets.AllBuffered);
		}
	}
	void CaptureFlag()
	{
		if(PhotonNetwork.isMasterClient)
		{
			LevelManager.instance.AddScore(carryingPlayer.photonView.owner.ID, Constants.CaptureTheFlagCaptureScore, false);

			
			myPhotonView.RPC("OnCapture", PhotonTargets.AllBuffered, (int)flagTeam);
			
			// The flag belongs to the team that lost it, so the point goes to the other team.
			CaptureTheFlagManager.me.Score(GetOtherTeam(flagTeam));
		}
	}
	public void OnDGUI()
	{
		GUI.skin = skin;
		
		if(LevelManager.instance != null)
		{
			// Shown only to this flag's team while an enemy carries it and the local player is
			// alive and unpaused.
			if(PlayerManager.GetTeam(PhotonNetwork.player.ID) == flagTeam)
			{
				if(carryingPlayer != null)
				{
					if(PlayerManager.GetPlayer(carryingPlayer.photonView.ownerId).team != flagTeam)
					{				
						if(LevelManager.instance.playerState == PlayerState.Alive && LevelManager.instance.isPaused == false)
						{
							GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
							GUI.skin.label.alignment = TextAnchor.UpperCenter;
							GUI.color = Color.red;
							DGUI.Label(0f, 2f, 40f, 4f, "Warning! Enemy team has your flag!", DGUI.HAlign.LEFT);
						}
					}
				}
			}
		}
		
		if(carryingPlayer != null)
		{
			if(carryingPlayer.photonView.ownerId == PhotonNetwork.player.ID)
			{
				GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
				GUI.skin.label.alignment = TextAnchor.UpperCenter;
				GUI.color = Color.red;
				DGUI.Label(0f, 2f, 40f, 4f, "Take the flag next to yours!", DGUI.HAlign.LEFT);
			}
		}
	}
	#region actions
	[PunRPC]
	void OnPickup(int viewId, int flagTeamId)
	{
		if(flagTeamId != (int)flagTeam)
			return;
		
		PhotonView pv = PhotonView.Find(viewId);
			
		if(pv != null)
		{
			NetworkSWAT player = pv.transform.root.GetComponent<NetworkSWAT>();
			Team team = PlayerManager.GetPlayer(player.photonView.ownerId).team;
			// Every receiver repeats the eligibility check against its own copy of the flag state.
			if(CanBePickedUpBy(player))
			{
				OnPickup(player);
				
				BigFlag.SetActive(false);
				// This parses as (carrier is local) == false, so the small flag shows for everyone
				// except the carrier.
				SmallFlag.SetActive(player.photonView.ownerId == PhotonNetwork.player.ID == false);
				
				if(team == flagTeam)
					GameLogManager.me.AddText(TeamManager.GetPlayerNameWithColor(player.photonView.owner.name, team) + " returned the " + TeamManager.GetTeamNameWithColor(flagTeam) + " flag");
				else
					GameLogManager.me.AddText(TeamManager.GetPlayerNameWithColor(player.photonView.owner.name, team) + " picked up the " + TeamManager.GetTeamNameWithColor(flagTeam) + " flag");
			}
		}
	}

	[PunRPC]
	void OnDrop(Vector3 position, int flagTeamId)
	{
		if(flagTeamId != (int)flagTeam)
			return;
		
		// The log line is built before carryingPlayer is cleared, since it names the carrier.
		GameLogManager.me.AddText(TeamManager.GetPlayerNameWithColor(carryingPlayer.photonView.owner.name, PlayerManager.GetPlayer(carryingPlayer.photonView.ownerId).team) + " dropped the " + TeamManager.GetTeamNameWithColor(flagTeam) + " flag");
		
		carryingPlayer = null;
		
		RaycastHit hit;
		// The drop point is projected down onto the first surface within 1025 units; with no hit
		// the flag stays where it was dropped.
		if(Physics.Raycast(position, Vector3.down, out hit, 1025f))
		{
			transform.position = hit.point;
		}
		else
		{
			transform.position = position;
		}
		
		returnTimer = returnTime;
		
		BigFlag.SetActive(true);
		SmallFlag.SetActive(false);
		transform.rotation = homeRotation;
	}
	[PunRPC]
	void OnCapture(int flagTeamId)
	{
		if(flagTeamId != (int)flagTeam)
			return;
		
		GameLogManager.me.AddText(TeamManager.GetPlayerNameWithColor(carryingPlayer.photonView.owner.name, PlayerManager.GetPlayer(carryingPlayer.photonView.ownerId).team) + " captured the " + TeamManager.GetTeamNameWithColor(flagTeam) + " flag");
		
		carryingPlayer = null;
		BigFlag.SetActive(true);
		SmallFlag.SetActive(false);
		transform.position = homePosition;
		transform.rotation = homeRotation;
	}
	[PunRPC]
	void OnReturn()
	{
		carryingPlayer = null;
		transform.position = homePosition;		
		BigFlag.SetActive(true);
		SmallFlag.SetActive(false);
		transform.rotation = homeRotation;
	}
	#endregion
	#region logic
	bool CanBePickedUpBy(NetworkSWAT player)
	{
		if(!isCarriable)
			return false;
		
		if(IsHome())
		{
			//if the player is enemy, he can pickup
			return PlayerManager.GetPlayer(player.photonView.ownerId).team == flagTeam ? false : true;
		}
		else
		{
			if(carryingPlayer != null)
				return false;
			
			if(player.health < 1)
				return false;
			
			return true;
		}
	}
	/// <summary>
	/// A person physically picks it up
	/// </summary>
	void OnPickup(NetworkSWAT player)
	{
		returnTimer = -1f;
		
		//if player returns the flag back
		if(PlayerManager.GetPlayer(player.photonView.ownerId).team == flagTeam)
		{
			// A teammate touching their flag at home does nothing; away, they briefly become
			// carrier so ReturnFlag can credit them.
			if(!IsHome())
			{
				carryingPlayer = player;
				ReturnFlag();
			}
		}
		//the guy is on the enemy team
		else
		{
			carryingPlayer = player;
			// Only the local carrier caches its FPSPlayer, which UpdatePosition then follows.
			if(carryingPlayer.photonView.ownerId == PhotonNetwork.player.ID)
				carryingFPS = player.GetComponentInChildren<FPSPlayer>();
		}
	}
	static Team GetOtherTeam(Team team)
	{
		if(team == Team.Blue)
			return Team.Red;
		
		return Team.Blue;
	}
	static FlagManager GetFlag(Team team)
	{
		if(team == Team.Blue)
			return BlueFlag;
		
		return RedFlag;
	}
	static FlagManager GetOtherFlag(Team team)
	{
		if(team == Team.Blue)
			return RedFlag;
		
		return BlueFlag;
	}
	#endregion
}
