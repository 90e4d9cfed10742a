using UnityEngine;

/// <summary>
/// Holds the weapons, indexed as WeaponAttribute.WeaponArrayIndex (0 is unarmed, 15 the knife).
/// firstWeapon is the primary slot and backupWeapon the secondary; the saved equipped weapons fill
/// them. Only the weapon in hand is active.
/// </summary>
public class PlayerWeapons : MonoBehaviour
{
	public GameObject[] weaponOrder;
	[HideInInspector]
	public int firstWeapon = Constants.DefaultPrimaryWeapon;
	[HideInInspector]
	public int backupWeapon = Constants.DefaultSecondaryWeapon;
	[HideInInspector]
	public int currentWeapon;
	[HideInInspector]
	public WeaponBehavior CurrentWeaponBehaviorComponent;

	private FPSPlayer fpsPlayer;

	private void Awake()
	{
		// The shop fills and upgrades weapons not in hand too, so every weapon takes its stats now.
		for (int i = 0; i < weaponOrder.Length; i++)
			weaponOrder[i].GetComponent<WeaponBehavior>().ResetAmmo();
		// FPSPlayer.Start reads the weapon in hand, so it is chosen here.
		firstWeapon = PlayerPrefs.GetInt("EquippedPrimaryWeaponsIndex", Constants.DefaultPrimaryWeapon);
		backupWeapon = PlayerPrefs.GetInt("EquippedSecondaryWeaponsIndex", Constants.DefaultSecondaryWeapon);
		SelectWeapon(firstWeapon);
	}

	private void Start()
	{
		fpsPlayer = transform.root.GetComponentInChildren<FPSPlayer>();
	}

	private void Update()
	{
		if (fpsPlayer.InputComponent.switchPress && !LevelManager.instance.isPaused && fpsPlayer.hitPoints >= 1f)
			SelectWeapon(IsPrimarySelected() ? backupWeapon : firstWeapon);
	}

	private void SelectWeapon(int index)
	{
		for (int i = 0; i < weaponOrder.Length; i++)
		{
			if (i != index)
				weaponOrder[i].SetActive(false);
		}
		weaponOrder[index].SetActive(true);
		currentWeapon = index;
		CurrentWeaponBehaviorComponent = weaponOrder[index].GetComponent<WeaponBehavior>();
	}

	public bool IsPrimarySelected()
	{
		return currentWeapon == firstWeapon;
	}

	/// <summary>
	/// Puts newIndex in the slot (primary or secondary) in place of oldIndex and takes it in hand.
	/// </summary>
	public void EquipNewWeapon(int newIndex, int oldIndex, bool isPrimary)
	{
		if (isPrimary)
			firstWeapon = newIndex;
		else
			backupWeapon = newIndex;
		weaponOrder[oldIndex].SetActive(false);
		SelectWeapon(newIndex);
	}

	public void AddAmmo(int weaponIndex, int amount)
	{
		weaponOrder[weaponIndex].GetComponent<WeaponBehavior>().ammo += amount;
	}

	/// <summary>
	/// An infected player drops both guns and keeps only the knife.
	/// </summary>
	public void DropWeapons()
	{
		firstWeapon = Constants.KnifeWeaponId;
		backupWeapon = Constants.KnifeWeaponId;
		SelectWeapon(Constants.KnifeWeaponId);
	}
}
