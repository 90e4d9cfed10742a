/*
 * Runs the hostage in hostage-rescue mode: an enemy of hostageTeam touches it to request an RPC
 * pickup, its NavMeshAgent then chases the carrier, and a layer-29 trigger hit while carried lets
 * the master score the rescue; a carrier whose health reaches zero drops it. The PhotonView owner
 * steers the agent and blends the animator's hostageState float. It streams position, rotation and
 * the blend values, which other clients ease toward.
 */
using UnityEngine;

public class HostageManager : MonoBehaviour, IGUI
{
	public static HostageManager me;
	
	public bool isCarriable = false;
	
	public Team hostageTeam;
	[HideInInspector] public NetworkSWAT carryingPlayer;
	private FPSPlayer carryingFPS;
	
	public float returnTime;
	private Vector3 homePosition;

	private float playerLocationCheckTimer;

	public GUISkin skin;

	public NavMeshAgent agent;
	public Animator animator;
	
	private PhotonView myPhotonView;
	private Transform t;

	private float fromAgentState;
	private float currentAgentState;
	private float targetAgentState;
	private float agentLerpTimer;
	
	private Vector3 correctPlayerPos = Vector3.zero;
	private Quaternion correctPlayerRot = Quaternion.identity;
	
	private float networkFromAgentState;
	private float networkCurrentAgentState;
	private float networkTargetAgentState;
	private float networkAgentLerpTimer;
	
	private float remainingDistance;

	void Awake()
	{
		me = this;
		
		// MaxValue stands for no carrier in reach and meets the follow-limit branch in Update.
		remainingDistance = float.MaxValue;
		
		t = transform;
		if(PlayerPrefs.GetInt("GameMode") != (int)GameMode.HostageRescue)
		{
			gameObject.SetActive(false);
		}
		else
		{
			// Set only in hostage-rescue mode; in other modes the object is deactivated.
			myPhotonView = PhotonView.Get(this);
			homePosition = transform.position;
			
			agent.enabled = true;
			agent.Stop();
	    
	    	animator.SetFloat("hostageState", 0f);
			
			fromAgentState = 0f;
			targetAgentState = 0f;
			currentAgentState = 0f;
		}
		
		GUIDrawer.Register(this);
	}
	
	void OnDestroy()
	{
		GUIDrawer.Unregister(this);
	}
	
	void Start()
	{
		if(MapManager.instance != null)
			MapManager.instance.hostage = gameObject;
	}
	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
        if(stream.isWriting)
        {
            // Write order must match the read order below: position, rotation, then the three
            // blend values.
            stream.SendNext(t.position);
            stream.SendNext(t.rotation);
			
		    stream.SendNext(fromAgentState);
		    stream.SendNext(currentAgentState);
		    stream.SendNext(targetAgentState);
        }
        else
        {
            correctPlayerPos = (Vector3) stream.ReceiveNext();
            correctPlayerRot = (Quaternion) stream.ReceiveNext();

			networkFromAgentState = (float) stream.ReceiveNext();
			networkCurrentAgentState = (float) stream.ReceiveNext();
			networkTargetAgentState = (float) stream.ReceiveNext();
        }
	}
	
	void Update()
	{
		if(myPhotonView.isMine)
		{
			// remainingDistance is squared, so both limits are compared as squared values.
			// Following (1) inside the stop limit stops; holding (0.5) between the limits resumes;
			// following past the follow limit stops. At state 0 none fire.
			if(remainingDistance <= Constants.HostageStopLimit && Mathf.Approximately(currentAgentState, 1f))
			{
				ToggleAgent(false);
			}
			else if(remainingDistance >= Constants.HostageStopLimit && remainingDistance < Constants.HostageFollowLimit && Mathf.Approximately(currentAgentState, 0.5f))
			{
				ToggleAgent(true);
			}
			else if(remainingDistance >= Constants.HostageFollowLimit && Mathf.Approximately(currentAgentState, 1f))
			{
				ToggleAgent(false);
			}
	
			// The timer rises 4 per second, so a blend takes 0.25 s; ToggleAgent(true) from 0.5
			// gives 0.5 + 0.5 × 0.4 = 0.7 after 0.1 s. Within 0.1 of the target the value snaps to
			// it.
			agentLerpTimer += Time.deltaTime * 4f;
			
		    if(Mathf.Abs(currentAgentState - targetAgentState) < 0.1f)
		    {
				currentAgentState = targetAgentState;
		    }
		    else
		    {
		        currentAgentState = Mathf.Lerp(fromAgentState, targetAgentState, agentLerpTimer);
		    }
			
			animator.SetFloat("hostageState", currentAgentState);
		}
		else
		{
			//interpolate the location
			t.position = Vector3.Lerp(t.position, correctPlayerPos, Time.deltaTime * 5);
			
			//interpolate the rotation
			t.rotation = Quaternion.Slerp(t.rotation, correctPlayerRot, Time.deltaTime * 5);
			
			// Received blend values go through the same lerp-and-snap as the owner's before
			// reaching the animator.
			networkAgentLerpTimer += Time.deltaTime * 4f;
			
		    if(Mathf.Abs(networkCurrentAgentState - networkTargetAgentState) < 0.1f)
		    {
				networkCurrentAgentState = networkTargetAgentState;
		    }
		    else
		    {
		        networkCurrentAgentState = Mathf.Lerp(networkFromAgentState, networkTargetAgentState, networkAgentLerpTimer);
		    }
			
			animator.SetFloat("hostageState", networkCurrentAgentState);
		}
	}
	
	void LateUpdate()
	{
		HandleHostageDrop();
		
		UpdateTargetLocation();
	}
	void OnTriggerEnter (Collider collider)
	{
		// Both checks need a playing wave; a player-layer hit requests pickup, and a layer-29 hit
		// requests capture, which only the master with a carrier acts on.
		if(LevelManager.instance.levelState == LevelState.PlayingWave)
		{
			//player collider capsules
			if(collider.gameObject.layer == 11 || collider.gameObject.layer == 27)
			{
				NetworkSWAT player = collider.GetComponentInParent<NetworkSWAT>();
				if(CanBePickedUpBy(player))
				{
					PickupHostage(player);
				}
			}
		}
		
		if(LevelManager.instance.levelState == LevelState.PlayingWave)
		{
			if(collider.gameObject.layer == 29)
			{
				CaptureHostage();
			}
		}
	}
	void PickupHostage(NetworkSWAT player)
	{
		// Routed via the server and buffered so every client, including late joiners, applies
		// pickups in one order; each receiver rechecks eligibility.
		myPhotonView.RPC("OnPickup", PhotonTargets.AllBufferedViaServer, player.photonView.viewID);
	}
	void HandleHostageDrop()
	{
		if(carryingPlayer == null)
			return;
		
		if(carryingPlayer.health <= 0)
			DropHostage();
	}
	public void DropHostage()
	{
		if(PhotonNetwork.isMasterClient)
			myPhotonView.RPC("OnDrop", PhotonTargets.AllBuffered, transform.position);
	}
	void CaptureHostage()
	{
		if(PhotonNetwork.isMasterClient && carryingPlayer != null)
		{
			LevelManager.instance.AddScore(carryingPlayer.photonView.owner.ID, Constants.HostageRescueScore, false);
			myPhotonView.RPC("OnCapture", PhotonTargets.AllBuffered);
			// The hostage belongs to hostageTeam, so the rescue point goes to the other team.
			HostageRescueManager.me.Score(GetOtherTeam(hostageTeam));
		}
	}
	
	public void OnDGUI()
	{
		GUI.skin = skin;
		
		if(LevelManager.instance != null)
		{
			if(hostageTeam == Team.Red)
			{
				// Appears only for a Red hostage, to a living, unpaused Red player while a Blue
				// player carries it.
				if((PlayerManager.GetTeam(PhotonNetwork.player.ID) == Team.Red && carryingPlayer != null && PlayerManager.GetPlayer(carryingPlayer.photonView.ownerId).team == Team.Blue) && LevelManager.instance.playerState == PlayerState.Alive && LevelManager.instance.isPaused == false)
				{
					GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
					GUI.skin.label.alignment = TextAnchor.LowerCenter;
					GUI.color = Color.red;
					DGUI.Label(0f, 16f, 40f, 4f, "Warning! Enemy team picked up the hostage!", DGUI.HAlign.LEFT);
				}
			}
		}
	}
	#region actions
	[PunRPC]
	void OnPickup(int viewId)
	{
		PhotonView pv = PhotonView.Find(viewId);
			
		if(pv != null)
		{
			NetworkSWAT player = pv.transform.root.GetComponent<NetworkSWAT>();
			if(CanBePickedUpBy(player))
			{
				OnPickup(player);
				// Following starts at once; from state 0 the blend runs from 0, otherwise from
				// 0.5.
				ToggleAgent(true);
				
				if(PlayerManager.GetPlayer(player.photonView.ownerId).team != hostageTeam)
					GameLogManager.me.AddText(TeamManager.GetPlayerNameWithColor(player.photonView.owner.name, PlayerManager.GetPlayer(player.photonView.ownerId).team) + " picked up the hostage");
			}
		}
	}
	[PunRPC]
	void OnDrop(Vector3 position)
	{
		if(carryingPlayer != null && carryingPlayer.photonView != null)
		{
		    GameLogManager.me.AddText(TeamManager.GetPlayerNameWithColor(carryingPlayer.photonView.owner.name, PlayerManager.GetPlayer(carryingPlayer.photonView.ownerId).team) + " dropped the hostage");
		}
		
		carryingPlayer = null;
		transform.position = position;
		// Setting the destination to its own position and stopping keeps the agent in place; the
		// blend then heads from 0.5 toward 0.
		agent.SetDestination(transform.position);
		transform.rotation = Quaternion.identity;

		agent.Stop();
		
		targetAgentState = 0f;
		fromAgentState = 0.5f;
	}
	[PunRPC]
	void OnCapture()
	{
		// Logged before carryingPlayer is cleared, since the line names the carrier.
		GameLogManager.me.AddText(TeamManager.GetPlayerNameWithColor(carryingPlayer.photonView.owner.name, PlayerManager.GetPlayer(carryingPlayer.photonView.ownerId).team) + " captured the hostage");
		
	    carryingPlayer = null;
		transform.position = homePosition;
		
	    // After a rescue the hostage is home with its blend heading to 0.5, not 0.
	    ToggleAgent(false);
	}
	#endregion
	#region logic
	bool CanBePickedUpBy(NetworkSWAT player)
	{
		if(!isCarriable)
			return false;
		
		//if someone is already carrying him
		if(carryingPlayer != null)
			return false;
		
		//if carrier is dead
		if(player.health < 1)
			return false;
		
		//the team which has hostage cannot pickup
		return PlayerManager.GetPlayer(player.photonView.ownerId).team == hostageTeam ? false : true;
	}
	void OnPickup(NetworkSWAT player)
	{
		//the guy is on the enemy team
		if(PlayerManager.GetPlayer(player.photonView.ownerId).team != hostageTeam)
		{	
			carryingPlayer = player;
			// Only the carrier's own client caches its FPSPlayer, so UpdateTargetLocation chases
			// the first-person object there and flagCarriageNode elsewhere.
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
	void UpdateTargetLocation()
	{
		playerLocationCheckTimer += Time.deltaTime;
		// The target is refreshed every PlayerLocationCheckTimeout seconds, not every frame; with
		// no carrier or an invalid path the distance resets to MaxValue.
		if(playerLocationCheckTimer >= Constants.PlayerLocationCheckTimeout)
		{
			playerLocationCheckTimer = 0f;
			
			if(agent.pathStatus != NavMeshPathStatus.PathInvalid)
			{
				if(carryingPlayer != null)
				{
					if(carryingPlayer.photonView.ownerId == PhotonNetwork.player.ID && carryingFPS != null)
					{
						agent.SetDestination(carryingFPS.transform.position);
						remainingDistance = (carryingFPS.transform.position - transform.position).sqrMagnitude;
					}
					else
					{
						agent.SetDestination(carryingPlayer.flagCarriageNode.position);
						remainingDistance = (carryingPlayer.flagCarriageNode.position - transform.position).sqrMagnitude;
					}
				}
				else
					remainingDistance = float.MaxValue;
			}
			else
				remainingDistance = float.MaxValue;
		}
	}
	void ToggleAgent(bool isFollowing)
	{
		if(isFollowing)
		{
			agent.Resume();
			targetAgentState = 1f;
			
			if(Mathf.Approximately(currentAgentState, 0f))
				fromAgentState = 0f;
			else
				fromAgentState = 0.5f;
		}
		else
		{
			agent.Stop();
			targetAgentState = 0.5f;
			fromAgentState = 1f;
		}	
		
		// Resetting the timer restarts Update's lerp from fromAgentState.
		agentLerpTimer = 0;
	}
	#endregion
}
