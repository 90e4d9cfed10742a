using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A zombie. It first breaks the nearest barrier, then hunts the nearest living player. Its owner
/// (the master, or the only client in single player) runs it; the other clients follow the
/// position it sends.
/// </summary>
public class NetworkZombie : Photon.MonoBehaviour
{
	public bool isBoss;
	public float damage = 10f;
	public float attackDistance = 2.5f;
	public GameObject blood;
	public GameObject deathPrefab;
	public AudioClip attackClip;
	public AudioClip deathClip;

	private static float nextSlowMotion;

	private float health = 100f;

	private NavMeshAgent agent;
	private Animator animator;
	private AudioSource audioSource;
	private BarrierManager barrier;
	private Transform breakTrigger;
	private bool isAtBarrier;
	private bool isDead;
	private int targetId = -1;
	private Transform target;
	private float nextAttack;
	private float barrierAttackEnd;
	private float nextTargetCheck;
	private Vector3 correctPosition;
	private Quaternion correctRotation;

	public static GameObject Create(string prefabName, Vector3 position, Quaternion rotation, ZombieSpawn zombieSpawn, float health)
	{
		GameObject zombie = PhotonNetwork.Instantiate(prefabName, position, rotation, 0);
		// Buffered, so a player who joins later still gets the zombie's health and spawn type.
		zombie.GetComponent<PhotonView>().RPC("SyncInitials", PhotonTargets.AllBuffered, (int)zombieSpawn, health);
		return zombie;
	}

	void Awake()
	{
		agent = GetComponent<NavMeshAgent>();
		animator = GetComponent<Animator>();
		audioSource = GetComponent<AudioSource>();
		correctPosition = transform.position;
		correctRotation = transform.rotation;
	}

	void Start()
	{
		TakeControl();
	}

	/// <summary>
	/// Only the client that runs the zombie moves it, starting at the barrier nearest to it.
	/// </summary>
	void TakeControl()
	{
		agent.enabled = HasAuthority;
		if (!HasAuthority)
			return;

		// The nearest break trigger leads to the barrier this zombie tears down.
		float nearest = float.MaxValue;
		foreach (GameObject g in GameObject.FindGameObjectsWithTag(Strings.TagBreakTrigger))
		{
			float distance = Vector3.Distance(transform.position, g.transform.position);
			if (distance < nearest)
			{
				nearest = distance;
				breakTrigger = g.transform;
			}
		}

		if (breakTrigger != null)
		{
			barrier = breakTrigger.GetComponentInParent<BarrierManager>();
			agent.SetDestination(Flat(breakTrigger.position));
		}
	}

	void OnEnable()
	{
		NetworkManager.me.MasterClientSwitched += OnMasterSwitched;
	}

	void OnDisable()
	{
		NetworkManager.me.MasterClientSwitched -= OnMasterSwitched;
	}

	void OnDestroy()
	{
		NetworkManager.me.MasterClientSwitched -= OnMasterSwitched;
	}

	bool HasAuthority
	{
		get { return LevelManager.instance.isSinglePlayer || photonView.isMine; }
	}

	public void SetInitials(ZombieSpawn zombieSpawn, float health)
	{
		this.health = isBoss ? health * Constants.BossHealthMultiplier : health;
		animator.SetInteger(Strings.AnimParamState, (int)zombieSpawn);
	}

	[PunRPC]
	void SyncInitials(int zombieSpawn, float health)
	{
		SetInitials((ZombieSpawn)zombieSpawn, health);
	}

	void Update()
	{
		if (!HasAuthority)
		{
			transform.position = Vector3.Lerp(transform.position, correctPosition, Time.deltaTime * 5f);
			transform.rotation = Quaternion.Slerp(transform.rotation, correctRotation, Time.deltaTime * 5f);
			return;
		}

		if (isDead)
			return;

		if (barrier != null)
		{
			if (barrier.Health > 0f && (!isAtBarrier || Time.time < barrierAttackEnd))
			{
				AttackBarrier();
				return;
			}

			// The barrier is down or the attack time is over: the zombie goes through and never
			// comes back to it.
			if (isAtBarrier)
			{
				barrier.ToggleBreakArea(false);
				animator.SetBool(Strings.AnimParamRipOff, false);
			}
			barrier = null;
		}

		// The target is picked again every 2 s, or at once when it dies.
		if (Time.time >= nextTargetCheck || !IsAlive(targetId))
		{
			nextTargetCheck = Time.time + Constants.PlayerLocationCheckTimeout;
			FindNearestPlayer();
		}

		if (target == null)
		{
			agent.Stop();
			return;
		}

		if (Vector3.Distance(transform.position, Flat(target.position)) <= attackDistance)
		{
			agent.Stop();
			transform.LookAt(Flat(target.position));
			if (Time.time >= nextAttack)
			{
				nextAttack = Time.time + Constants.ZombieAttackTimeout;
				if (LevelManager.instance.isSinglePlayer)
					Attack(targetId);
				else
					photonView.RPC("Attack", PhotonTargets.All, targetId);
			}
		}
		else
		{
			agent.Resume();
			agent.SetDestination(Flat(target.position));
		}
	}

	void AttackBarrier()
	{
		if (Vector3.Distance(transform.position, Flat(breakTrigger.position)) > attackDistance)
			return;

		if (!isAtBarrier)
		{
			isAtBarrier = true;
			barrierAttackEnd = Time.time + Constants.BarrierAttackDuration;
			agent.Stop();
			barrier.ToggleBreakArea(true);
			animator.SetBool(Strings.AnimParamRipOff, true);
		}

		if (Time.time >= nextAttack)
		{
			nextAttack = Time.time + Constants.ZombieAttackTimeout;
			// A barrier takes the same damage as a player.
			barrier.DamageBarrier(damage);
		}
	}

	/// <summary>
	/// The point at the zombie's own height, so it walks to and measures along the ground.
	/// </summary>
	Vector3 Flat(Vector3 point)
	{
		return new Vector3(point.x, transform.position.y, point.z);
	}

	void FindNearestPlayer()
	{
		target = null;
		targetId = -1;
		float nearest = float.MaxValue;
		foreach (KeyValuePair<int, PlayerData> p in PlayerManager.me.playerData)
		{
			if (p.Value.transform == null || !IsAlive(p.Key))
				continue;

			float distance = Vector3.Distance(transform.position, p.Value.transform.position);
			if (distance < nearest)
			{
				nearest = distance;
				target = p.Value.transform;
				targetId = p.Key;
			}
		}
	}

	bool IsAlive(int playerId)
	{
		PlayerData data = PlayerManager.GetPlayer(playerId);
		if (data == null || !data.alive)
			return false;

		// Single player never marks the player record dead, so the local health decides.
		if (playerId == PhotonNetwork.player.ID)
			return LevelManager.instance.fpsPlayer != null && LevelManager.instance.fpsPlayer.hitPoints >= 1f;

		return true;
	}

	[PunRPC]
	void Attack(int playerId)
	{
		animator.SetTrigger(Strings.AnimParamAttack);
		if (attackClip != null)
			audioSource.PlayOneShot(attackClip);

		// Only the attacked player's own client applies the damage.
		if (playerId == PhotonNetwork.player.ID && LevelManager.instance.fpsPlayer != null)
			LevelManager.instance.fpsPlayer.ApplyDamage(damage);
	}

	/// <summary>
	/// Called by the weapon of the player who hit the zombie, on that player's client.
	/// </summary>
	public void ApplyDamage(float damage, Vector3 point, Vector3 direction, int force, int playerID, string hitAreaName)
	{
		if (isDead)
			return;

		InstantiateBlood(point, -direction, hitAreaName == "BodyPartHead");
		animator.SetTrigger(Strings.AnimParamReaction);

		if (HasAuthority)
			TakeDamage(damage, playerID, hitAreaName, direction, force);
		else
			photonView.RPC("TakeDamage", photonView.owner, damage, playerID, hitAreaName, direction, force);
	}

	[PunRPC]
	void TakeDamage(float damage, int playerID, string limb, Vector3 direction, int force)
	{
		if (isDead)
			return;

		// The hitter scores the health actually taken, plus the kill bonus on the last hit.
		float taken = Mathf.Min(damage, health);
		health -= damage;
		bool killed = health <= 0f;
		LevelManager.instance.AddScore(playerID, taken, killed);

		if (killed)
			Die(limb, direction, force);
	}

	void Die(string limb, Vector3 direction, int force)
	{
		isDead = true;
		LevelManager.PlayClipAtPoint(deathClip, transform.position);

		if (LevelManager.instance.isSinglePlayer || LevelManager.instance.IsMasterClient())
			SurvivalManager.me.OnZombieDeath(transform.position);

		if (LevelManager.instance.isSinglePlayer)
		{
			KillSelf(limb, direction, force);
			Destroy(gameObject);
		}
		else
		{
			photonView.RPC("KillSelf", PhotonTargets.All, limb, direction, force);
			PhotonNetwork.Destroy(gameObject);
		}
	}

	/// <summary>
	/// Every client leaves the death ragdoll where the zombie was, thrown by the killing shot.
	/// </summary>
	[PunRPC]
	void KillSelf(string limb, Vector3 direction, int force)
	{
		CreateRagdoll ragdoll = ((GameObject)Instantiate(deathPrefab, transform.position, transform.rotation)).GetComponent<CreateRagdoll>();
		ragdoll.targetCharacter = transform;
		ragdoll.hitDirection = direction;
		ragdoll.hitLimb = limb;
		ragdoll.force = force;
		ragdoll.Instantiate();
	}

	void InstantiateBlood(Vector3 point, Vector3 normal, bool isHeadshot)
	{
		GameObject bloodObject = (GameObject)Instantiate(blood, point, Quaternion.identity);
		Destroy(bloodObject, 2f);

		// A head hit starts the slow-motion camera, at most once every 15 to 22 seconds.
		if (isHeadshot && Time.time > nextSlowMotion)
		{
			nextSlowMotion = Time.time + Random.Range(15, 22);
			bloodObject.GetComponent<ParticleSystem>().startDelay = Vector3.Distance(Camera.main.transform.position, point) / 2f;
			GameObject slowMotion = (GameObject)Instantiate(Resources.Load("SlowMotionCamera"));
			slowMotion.transform.position = point + normal * 1.25f;
			slowMotion.transform.forward = -normal;
		}
	}

	void OnMasterSwitched(int oldMaster, int newMaster)
	{
		// The zombie goes with the master role, so the new master runs it from now on.
		if (photonView.isMine || PhotonNetwork.player.ID == newMaster)
		{
			photonView.TransferOwnership(newMaster);
			TakeControl();
		}
	}

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
		}
		else
		{
			correctPosition = (Vector3)stream.ReceiveNext();
			correctRotation = (Quaternion)stream.ReceiveNext();
		}
	}
}
