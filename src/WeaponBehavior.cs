using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One weapon of PlayerWeapons.weaponOrder; weaponNumber is its index there and in
/// WeaponAttribute.WeaponArrayIndex. Damage, range and clip size come from its WeaponAttribute
/// (with the bought upgrades) when it has one. Fire casts a ray along the main camera: a zombie
/// hit goes to NetworkZombie.ApplyDamage, another player's body to
/// NetworkSWAT.ReceiveDamageFromPlayer.
/// </summary>
public class WeaponBehavior : MonoBehaviour
{
	public int weaponNumber;
	public float damage = 20f;
	public float range = 100f;
	public int force = 20;
	public float fireRate = 0.2f;
	public float reloadTime = 1.5f;
	public int startClips = 4;
	public AudioClip fireSnd;
	public AudioClip reloadSnd;

	public bool unarmed;
	public bool canZoom = true;
	public bool showAimingCrosshair = true;
	public float meleeSwingDelay;
	public LayerMask bulletMask;
	public GameObject shellPrefab;
	public Transform shellEjectPosition;

	public int bulletsPerClip = 30;
	public int bulletsLeft;
	public int ammo;
	[HideInInspector]
	public int bulletsToReload;
	[HideInInspector]
	public float reloadLastStartTime;
	[HideInInspector]
	public float reloadLastTime;
	[HideInInspector]
	public bool shooting;

	private bool reloading;
	private float nextFireTime;
	private FPSPlayer fpsPlayer;
	private AudioSource aSource;

	private WeaponAttribute GetAttribute()
	{
		return LevelManager.instance.weaponAttributes.Weapons.Find(w => w.WeaponArrayIndex == weaponNumber);
	}

	/// <summary>
	/// Takes the stats from the WeaponAttribute and fills the clip and the reserve. PlayerWeapons
	/// calls it for every weapon when the player is made.
	/// </summary>
	public void ResetAmmo()
	{
		WeaponAttribute attribute = GetAttribute();
		if (attribute != null)
		{
			damage = attribute.Damage;
			range = attribute.Range;
			bulletsPerClip = (int)attribute.ClipSize;
			force = attribute.Force;
		}
		bulletsToReload = bulletsPerClip;
		bulletsLeft = bulletsPerClip;
		ammo = bulletsPerClip * startClips;
	}

	/// <summary>
	/// value is the stat's new value, as WeaponAttribute.Upgrade returns it.
	/// </summary>
	public void Upgrade(UpgradeType upgradeType, float value)
	{
		switch (upgradeType)
		{
			case UpgradeType.Damage:
				damage = value;
				break;
			case UpgradeType.Range:
				range = value;
				break;
			case UpgradeType.ClipSize:
				bulletsPerClip = (int)value;
				bulletsToReload = bulletsPerClip;
				break;
		}
	}

	private void Start()
	{
		fpsPlayer = transform.root.GetComponentInChildren<FPSPlayer>();
		aSource = GetComponent<AudioSource>();
	}

	private void OnDisable()
	{
		// Putting the weapon away cancels its reload.
		if (reloading)
		{
			reloading = false;
			if (fpsPlayer != null)
				fpsPlayer.IronsightsComponent.reloading = false;
		}
		shooting = false;
	}

	private void Update()
	{
		shooting = false;
		if (fpsPlayer.hitPoints < 1f || LevelManager.instance.isPaused)
			return;
		InputControl input = fpsPlayer.InputComponent;

		if (reloading)
		{
			if (Time.time >= reloadLastStartTime + reloadLastTime)
				FinishReload();
			return;
		}

		if (input.reloadPress && meleeSwingDelay == 0f && !unarmed && bulletsLeft < bulletsPerClip && ammo > 0)
		{
			StartReload();
			return;
		}

		if (input.fireHold && !unarmed && Time.time >= nextFireTime)
		{
			if (meleeSwingDelay > 0f)
			{
				nextFireTime = Time.time + meleeSwingDelay;
				Fire();
			}
			else if (bulletsLeft > 0)
			{
				nextFireTime = Time.time + fireRate;
				bulletsLeft--;
				Fire();
			}
			else if (ammo > 0)
			{
				StartReload();
			}
		}
	}

	private void StartReload()
	{
		reloading = true;
		fpsPlayer.IronsightsComponent.reloading = true;
		reloadLastStartTime = Time.time;
		reloadLastTime = reloadTime;
		bulletsToReload = bulletsPerClip;
		PlaySound(reloadSnd);
	}

	private void FinishReload()
	{
		int bullets = Mathf.Min(bulletsPerClip - bulletsLeft, ammo);
		bulletsLeft += bullets;
		ammo -= bullets;
		reloading = false;
		fpsPlayer.IronsightsComponent.reloading = false;
	}

	private void PlaySound(AudioClip clip)
	{
		if (aSource != null && clip != null && !AudioListener.pause)
		{
			aSource.clip = clip;
			aSource.Play();
		}
	}

	private void Fire()
	{
		shooting = true;
		PlaySound(fireSnd);
		if (shellPrefab != null)
			((GameObject)Instantiate(shellPrefab, shellEjectPosition.position, shellEjectPosition.rotation)).GetComponent<ShellEjection>().gunObj = gameObject;

		Transform cam = Camera.main.transform;
		Vector3 origin = cam.position;
		Vector3 direction = cam.forward;
		RaycastHit[] hits = Physics.RaycastAll(new Ray(origin, direction), range, bulletMask);

		// Hits come nearest first. A piercing bullet goes on through zombies; anything else stops it.
		List<NetworkZombie> zombiesHit = new List<NetworkZombie>();
		foreach (RaycastHit hit in hits)
		{
			Collider c = hit.collider;
			if (c.isTrigger || c.transform.root == transform.root)
				continue;

			NetworkZombie zombie = c.GetComponentInParent<NetworkZombie>();
			if (zombie != null)
			{
				if (!zombiesHit.Contains(zombie))
				{
					zombiesHit.Add(zombie);
					zombie.ApplyDamage(damage, hit.point, direction, force, PhotonNetwork.player.ID, c.gameObject.name);
				}
				if (LevelManager.instance.hasPiercingBullet)
					continue;
				break;
			}

			NetworkSWAT swat = c.GetComponentInParent<NetworkSWAT>();
			if (swat != null && IsEnemy(swat))
			{
				PlayerCollisionInfo info = new PlayerCollisionInfo();
				info.damage = damage;
				info.playerID = PhotonNetwork.player.ID;
				info.team = PlayerManager.GetTeam(PhotonNetwork.player.ID);
				info.limb = c.gameObject.name;
				info.direction = direction;
				info.force = force;
				info.hitPoint = hit.point;
				info.hitNormal = hit.normal;
				info.hitAreaName = c.gameObject.name;
				swat.ReceiveDamageFromPlayer(info);
			}
			break;
		}
	}

	/// <summary>
	/// The same rule as the crosshair colour: the other team, or anyone in Deathmatch.
	/// </summary>
	private bool IsEnemy(NetworkSWAT swat)
	{
		Team other = PlayerManager.GetTeam(swat.photonView.ownerId);
		return PlayerManager.GetMySelf.team != other || LevelManager.instance.gameMode == GameMode.Deathmatch;
	}
}
