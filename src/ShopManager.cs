/*
 * Draws an in-game weapon shop with Unity's immediate-mode GUI. The player picks a primary or
 * secondary slot, browses that slot's weapons, buys or equips them, buys ammo, and upgrades the
 * equipped weapon's damage, clip size and range. Awake seeds and loads the equipped indices from
 * PlayerPrefs and registers the object with GUIDrawer, and OnDestroy unregisters it. Each OnDGUI
 * pass recomputes the layout, draws an equipped panel and a shop panel, and sends clicks to the
 * buy, equip, ammo and upgrade methods, which take coins from LevelManager and write them to
 * PlayerPrefs. ModifyShop swaps the shared list, texture array and index fields when the slot
 * changes, so drawing and purchases always read the selected slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopManager : MonoBehaviour, IGUI
{
	public GUISkin skin;
	/// <summary>
	/// Three layers make each stat bar: progressBarBg is the full-width track, progressBarPossible
	/// is drawn to the weapon's maximum value, and progressBar is drawn on top to its current
	/// value.
	/// </summary>
	public Texture2D progressBar, progressBarPossible, progressBarBg;
	//player Weapons
	public Texture2D[] primaryWeaponTextures, secondaryWeaponTextures;
	/// <summary>
	/// The shop indices are positions in the PrimaryWeapons or SecondaryWeapons list. The weapons
	/// indices are the matching WeaponArrayIndex values. Both pairs are kept in PlayerPrefs under
	/// keys of the same names.
	/// </summary>
	private int equippedPrimaryShopIndex, equippedSecondaryShopIndex;
	private int equippedPrimaryWeaponsIndex, equippedSecondaryWeaponsIndex;
	//for shop weapons
	private int shopWeaponIndex, shopPrimaryWeaponIndex, shopSecondaryWeaponIndex;
	//which index to display on the shop
	private int shopEquippedIndex;
	/// <summary>
	/// Points at whichever attribute list the slot grid selects. ModifyShop reassigns it, and every
	/// shopIndex in this class refers to this list.
	/// </summary>
	private List<WeaponAttribute> shopWeapons;
	/// <summary>
	/// Parallel to shopWeapons. The equipped panel indexes it by shop index, while the shop panel
	/// indexes it through the weapon's Texture field.
	/// </summary>
	private Texture2D[] shopTextures;
	//buy ammo
	public AudioClip buyAmmoSoundFX;
	public AudioClip buySoundFX;
	//buttons
	public Texture2D rightArrow, leftArrow;
	[HideInInspector]
	public bool isShopOn = true;

	/// <summary>
	/// 0 selects the primary slot and 1 the secondary slot, matching the order of buySlotNames.
	/// buySlotPrev keeps the previous pass's grid choice, so OnDGUI can tell when the player
	/// switched slots.
	/// </summary>
	private int buySlot = 1;
	private string[] buySlotNames = new string[] { "PRIMARY", "SECONDARY" };
	private int buySlotPrev;
	/// <summary>
	/// An empty style, so the arrow buttons draw only their textures without the skin's button
	/// background.
	/// </summary>
	private GUIStyle clearstyle = new GUIStyle();

	//the rects
	private Rect mainContainerBox, coinsLabel, weaponSelectionGrid, currentlyEquippedBox, equippedWeaponLabel, equippedDamageLabel,
				equippedDamageProgressBar, equippedDamageProgressBarBg, damageUpgradeButton, equippedClipSizeLabel,
				equippedClipSizeProgressBar, equippedClipSizeProgressBarBg, clipSizeUpgradeButton, equippedRangeLabel,
				equippedRangeProgressBar, equippedRangeProgressBarBg, rangeUpgradeButton, buyAmmoButton, currentAmmoLabel,
				nextWeaponButton, previousWeaponButton, shopContainerBox, shopWeaponTextureLabel, shopDamageLabel,
				shopDamageProgressBar, shopDamageProgressBarBg, shopClipSizeLabel, shopClipSizeProgressBar,
				shopClipSizeProgressBarBg, shopRangeLabel, shopRangeProgressBar, shopRangeProgressBarBg,
				buyWeaponButton, closeShopButton, openShopButton;

	/// <summary>
	/// On first run, the shop indices default to 0 and the weapons indices to the Constants
	/// defaults. The values are then read back, so later code can rely on all four keys existing.
	/// </summary>
	void Awake()
	{
		//set up weapon index
		if (!PlayerPrefs.HasKey("EquippedPrimaryShopIndex"))
			PlayerPrefs.SetInt("EquippedPrimaryShopIndex", 0);
		if (!PlayerPrefs.HasKey("EquippedSecondaryShopIndex"))
			PlayerPrefs.SetInt("EquippedSecondaryShopIndex", 0);
		if (!PlayerPrefs.HasKey("EquippedPrimaryWeaponsIndex"))
			PlayerPrefs.SetInt("EquippedPrimaryWeaponsIndex", Constants.DefaultPrimaryWeapon);
		if (!PlayerPrefs.HasKey("EquippedSecondaryWeaponsIndex"))
			PlayerPrefs.SetInt("EquippedSecondaryWeaponsIndex", Constants.DefaultSecondaryWeapon);

		equippedPrimaryShopIndex = PlayerPrefs.GetInt("EquippedPrimaryShopIndex");
		equippedPrimaryWeaponsIndex = PlayerPrefs.GetInt("EquippedPrimaryWeaponsIndex");
		equippedSecondaryShopIndex = PlayerPrefs.GetInt("EquippedSecondaryShopIndex");
		equippedSecondaryWeaponsIndex = PlayerPrefs.GetInt("EquippedSecondaryWeaponsIndex");

		GUIDrawer.Register(this);
	}

	void OnDestroy()
	{
		GUIDrawer.Unregister(this);
	}

	/// <summary>
	/// Starts on the primary list using shopPrimaryWeaponIndex, which is still 0 here. This matches
	/// buySlotPrev's default of 0, which the selection grid shows first.
	/// </summary>
	void Start()
	{
		shopWeapons = LevelManager.instance.weaponAttributes.PrimaryWeapons;
		shopWeaponIndex = shopPrimaryWeaponIndex;
		shopTextures = primaryWeaponTextures;
		shopEquippedIndex = equippedPrimaryShopIndex;
	}

	/// <summary>
	/// All layout is in DGUI grid units, and this runs on every draw, so any change in
	/// DGUI.GridWidth or GridHeight shows on the next pass. Each stat bar and its Bg share the same
	/// rect; OnDGUI overwrites only the bar's width.
	/// </summary>
	private void CalculateRects()
	{
		mainContainerBox = new Rect(DGUI.GridWidth * 1, DGUI.GridHeight * 2, DGUI.GridWidth * 38, DGUI.GridHeight * 17);
		coinsLabel = new Rect(DGUI.GridWidth * 3, DGUI.GridHeight * 3, DGUI.GridWidth * 8, DGUI.GridHeight * 2);
		weaponSelectionGrid = new Rect(DGUI.GridWidth * 14, DGUI.GridHeight * 3, DGUI.GridWidth * 12, DGUI.GridHeight * 2);
		currentlyEquippedBox = new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 5, DGUI.GridWidth * 18, DGUI.GridHeight * 13);
		buyAmmoButton = new Rect(DGUI.GridWidth * 6, DGUI.GridHeight * 16, DGUI.GridWidth * 9, DGUI.GridHeight * 1.5f);
		previousWeaponButton = new Rect(DGUI.GridWidth * 21.2f, DGUI.GridHeight * 8, DGUI.GridWidth * 2, DGUI.GridHeight * 2);
		nextWeaponButton = new Rect(DGUI.GridWidth * 34.8f, DGUI.GridHeight * 8, DGUI.GridWidth * 2, DGUI.GridHeight * 2);
		shopWeaponTextureLabel = new Rect(DGUI.GridWidth * 24.5f, DGUI.GridHeight * 5, DGUI.GridWidth * 9, DGUI.GridHeight * 7);
		buyWeaponButton = new Rect(DGUI.GridWidth * 25, DGUI.GridHeight * 16, DGUI.GridWidth * 9, DGUI.GridHeight * 1.5f);
		closeShopButton = new Rect(DGUI.GridWidth * 33, DGUI.GridHeight * 3, DGUI.GridWidth * 4, DGUI.GridHeight * 2);
		openShopButton = new Rect(DGUI.GridWidth * 35, DGUI.GridHeight * 1, DGUI.GridWidth * 4, DGUI.GridHeight * 2);
		currentAmmoLabel = new Rect(DGUI.GridWidth * 6.5f, DGUI.GridHeight * 9, DGUI.GridWidth * 12, DGUI.GridHeight * 1);
		equippedWeaponLabel = new Rect(DGUI.GridWidth * 6.5f, DGUI.GridHeight * 5, DGUI.GridWidth * 9, DGUI.GridHeight * 7);
		equippedDamageLabel = new Rect(DGUI.GridWidth * 3.5f, DGUI.GridHeight * 11, DGUI.GridWidth * 9, DGUI.GridHeight * 1);
		equippedClipSizeLabel = new Rect(DGUI.GridWidth * 3.5f, DGUI.GridHeight * 12.5f, DGUI.GridWidth * 9, DGUI.GridHeight * 1);
		equippedRangeLabel = new Rect(DGUI.GridWidth * 3.5f, DGUI.GridHeight * 14, DGUI.GridWidth * 9, DGUI.GridHeight * 1);

		equippedDamageProgressBarBg = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 11.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		equippedDamageProgressBar = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 11.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		equippedClipSizeProgressBarBg = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 12.6f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		equippedClipSizeProgressBar = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 12.6f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		equippedRangeProgressBarBg = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 14.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		equippedRangeProgressBar = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 14.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);

		shopContainerBox = new Rect(DGUI.GridWidth * 20, DGUI.GridHeight * 5, DGUI.GridWidth * 18, DGUI.GridHeight * 13);

		shopDamageLabel = new Rect(DGUI.GridWidth * 24.5f, DGUI.GridHeight * 11, DGUI.GridWidth * 10, DGUI.GridHeight * 1);
		shopClipSizeLabel = new Rect(DGUI.GridWidth * 24.5f, DGUI.GridHeight * 12.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 1);
		shopRangeLabel = new Rect(DGUI.GridWidth * 24.5f, DGUI.GridHeight * 14, DGUI.GridWidth * 10, DGUI.GridHeight * 1);

		shopDamageProgressBarBg = new Rect(DGUI.GridWidth * 29.2f, DGUI.GridHeight * 11.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		shopDamageProgressBar = new Rect(DGUI.GridWidth * 29.2f, DGUI.GridHeight * 11.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);

		shopClipSizeProgressBarBg = new Rect(DGUI.GridWidth * 29.2f, DGUI.GridHeight * 12.6f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		shopClipSizeProgressBar = new Rect(DGUI.GridWidth * 29.2f, DGUI.GridHeight * 12.6f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);

		shopRangeProgressBarBg = new Rect(DGUI.GridWidth * 29.2f, DGUI.GridHeight * 14.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		shopRangeProgressBar = new Rect(DGUI.GridWidth * 29.2f, DGUI.GridHeight * 14.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);

		damageUpgradeButton = new Rect(DGUI.GridWidth * 14, DGUI.GridHeight * 11, DGUI.GridWidth * 4, DGUI.GridHeight * 1.25f);
		clipSizeUpgradeButton = new Rect(DGUI.GridWidth * 14, DGUI.GridHeight * 12.5f, DGUI.GridWidth * 4, DGUI.GridHeight * 1.25f);
		rangeUpgradeButton = new Rect(DGUI.GridWidth * 14, DGUI.GridHeight * 14, DGUI.GridWidth * 4, DGUI.GridHeight * 1.25f);
	}

	/// <summary>
	/// The shop is drawn only between waves, during warm-up, or in any non-Standard mode. It also
	/// needs single player or a joined Photon room, and the game must not be paused. If any
	/// condition fails, including pausing, control falls through and the shop is closed.
	/// </summary>
	public void OnDGUI()
	{
		if (LevelManager.instance.levelState == LevelState.BetweenWaves || LevelManager.instance.levelState == LevelState.WarmUp ||
			LevelManager.instance.gameMode != GameMode.Standard)
		{
			if (LevelManager.instance.isSinglePlayer || (!LevelManager.instance.isSinglePlayer && PhotonNetwork.inRoom))
			{
				if (!LevelManager.instance.isPaused)
				{
					CalculateRects();

					GUI.skin = skin;
					// The skin is shared and its font sizes are changed further down, so they are
					// reset to the base size at the start of every pass.
					GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
					GUI.skin.button.fontSize = DGUI.FontSizeXXLarge;
					GUI.skin.box.fontSize = DGUI.FontSizeXXLarge;

					if (isShopOn)
					{
						GUI.Box(mainContainerBox, string.Empty);

						// The coin count uses a larger font just for this label, and the label
						// size is restored right after.
						GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
						GUI.Label(coinsLabel, "©" + LevelManager.instance.coins.ToString());
						GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;

						// SelectionGrid is given last pass's choice and returns the possibly
						// clicked one. A change triggers ModifyShop, which also re-equips that
						// slot's stored weapon, before buySlotPrev catches up.
						buySlot = GUI.SelectionGrid(weaponSelectionGrid, buySlotPrev, buySlotNames, 2);
						if (buySlot != buySlotPrev)
							ModifyShop();
						buySlotPrev = buySlot;
						//EquippedBox
						GUI.Box(currentlyEquippedBox, "CURRENTLY EQUIPPED");
						GUI.skin.label.alignment = TextAnchor.MiddleRight;
						// The equipped weapon's texture is taken straight from shopTextures at its
						// shop index, unlike the shop panel, which goes through the weapon's
						// Texture field.
						GUI.Label(equippedWeaponLabel, shopTextures[shopEquippedIndex]);
						GUI.skin.label.alignment = TextAnchor.UpperRight;
						// Shows bullets in the clip over reserve ammo of the player's current
						// weapon component, whatever slot the grid shows.
						GUI.Label(currentAmmoLabel, LevelManager.instance.playerWeapons.CurrentWeaponBehaviorComponent.bulletsLeft
							+ "/" + LevelManager.instance.playerWeapons.CurrentWeaponBehaviorComponent.ammo);
						GUI.skin.label.alignment = TextAnchor.UpperLeft;
						//Damage Upgrade
						GUI.Label(equippedDamageLabel, "Damage");
						GUI.DrawTexture(equippedDamageProgressBarBg, progressBarBg);
						// Bar width is five grid units times value over the global maximum. For
						// example, DamageMax 40 against MaxDamage 80 gives 2.5 units. The bar for
						// the current Damage is drawn next over the same rect.
						equippedDamageProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopEquippedIndex].DamageMax / LevelManager.instance.weaponAttributes.MaxDamage);
						GUI.DrawTexture(equippedDamageProgressBar, progressBarPossible);
						equippedDamageProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopEquippedIndex].Damage / LevelManager.instance.weaponAttributes.MaxDamage);
						GUI.DrawTexture(equippedDamageProgressBar, progressBar);
						// Price buttons use a smaller font than the panel text.
						GUI.skin.button.fontSize = DGUI.FontSizeXLarge;
						if (shopWeapons[shopEquippedIndex].IsDamageUpgradeable)
						{
							// An unaffordable upgrade is drawn greyed out. GUI.enabled is set back
							// to true after the button, or every later control would also be
							// disabled.
							if (!LevelManager.instance.CanPlayerBuy(shopWeapons[shopEquippedIndex].DamageUpgradePrice))
								GUI.enabled = false;
							if (GUI.Button(damageUpgradeButton, "©" + shopWeapons[shopEquippedIndex].DamageUpgradePrice))
								UpgradeWeapon(shopEquippedIndex, UpgradeType.Damage, shopWeapons[shopEquippedIndex].DamageUpgradePrice);
							GUI.enabled = true;
						}
						else
						{
							// A fully upgraded stat still draws a button in the same place, but
							// disabled, so "Full" can never be clicked.
							GUI.enabled = false;
							GUI.Button(damageUpgradeButton, "Full");
							GUI.enabled = true;
						}
						//Clip Size Upgrade
						GUI.Label(equippedClipSizeLabel, "Clip Size");
						GUI.DrawTexture(equippedClipSizeProgressBarBg, progressBarBg);
						// Same width formula as damage: ClipSizeMax over MaxClipSize for the
						// possible bar, then ClipSize over MaxClipSize for the current one.
						equippedClipSizeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopEquippedIndex].ClipSizeMax / LevelManager.instance.weaponAttributes.MaxClipSize);
						GUI.DrawTexture(equippedClipSizeProgressBar, progressBarPossible);
						equippedClipSizeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopEquippedIndex].ClipSize / LevelManager.instance.weaponAttributes.MaxClipSize);
						GUI.DrawTexture(equippedClipSizeProgressBar, progressBar);
						if (shopWeapons[shopEquippedIndex].IsClipSizeUpgradeable)
						{
							if (!LevelManager.instance.CanPlayerBuy(shopWeapons[shopEquippedIndex].ClipSizeUpgradePrice))
								GUI.enabled = false;
							if (GUI.Button(clipSizeUpgradeButton, "©" + shopWeapons[shopEquippedIndex].ClipSizeUpgradePrice))
								UpgradeWeapon(shopEquippedIndex, UpgradeType.ClipSize, shopWeapons[shopEquippedIndex].ClipSizeUpgradePrice);
							GUI.enabled = true;
						}
						else
						{
							GUI.enabled = false;
							GUI.Button(clipSizeUpgradeButton, "Full");
							GUI.enabled = true;
						}
						//Range Upgrade
						GUI.Label(equippedRangeLabel, "Range");
						GUI.DrawTexture(equippedRangeProgressBarBg, progressBarBg);
						// Same width formula again, using RangeMax and Range against the global
						// MaxRange.
						equippedRangeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopEquippedIndex].RangeMax / LevelManager.instance.weaponAttributes.MaxRange);
						GUI.DrawTexture(equippedRangeProgressBar, progressBarPossible);
						equippedRangeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopEquippedIndex].Range / LevelManager.instance.weaponAttributes.MaxRange);
						GUI.DrawTexture(equippedRangeProgressBar, progressBar);
						if (shopWeapons[shopEquippedIndex].IsRangeUpgradeable)
						{
							if (!LevelManager.instance.CanPlayerBuy(shopWeapons[shopEquippedIndex].RangeUpgradePrice))
								GUI.enabled = false;
							if (GUI.Button(rangeUpgradeButton, "©" + shopWeapons[shopEquippedIndex].RangeUpgradePrice))
								UpgradeWeapon(shopEquippedIndex, UpgradeType.Range, shopWeapons[shopEquippedIndex].RangeUpgradePrice);
							GUI.enabled = true;
						}
						else
						{
							GUI.enabled = false;
							GUI.Button(rangeUpgradeButton, "Full");
							GUI.enabled = true;
						}
						// The ammo button is greyed out if the player cannot pay for a clip or has
						// hit the carry cap. When the cap is hit, the label also switches to "Ammo
						// Full".
						if (!LevelManager.instance.CanPlayerBuy(shopWeapons[shopEquippedIndex].AmmoClipPrice)
							|| !CanCarryAmmo(shopEquippedIndex))
							GUI.enabled = false;
						if (CanCarryAmmo(shopEquippedIndex))
						{
							// A click passes the clip price and ClipSize. BuyAmmo checks the carry
							// cap once more before charging.
							if (GUI.Button(buyAmmoButton, "Buy Ammo: ©" + shopWeapons[shopEquippedIndex].AmmoClipPrice))
								BuyAmmo(shopEquippedIndex, shopWeapons[shopEquippedIndex].AmmoClipPrice, shopWeapons[shopEquippedIndex].ClipSize);
						}
						else
						{
							GUI.Button(buyAmmoButton, "Ammo Full");
						}
						GUI.enabled = true;

						//shopBox
						GUI.Box(shopContainerBox, shopWeapons[shopWeaponIndex].Name);
						GUI.skin.label.alignment = TextAnchor.MiddleLeft;
						// The browsed weapon's picture is picked through its Texture field, not
						// its list position.
						GUI.Label(shopWeaponTextureLabel, shopTextures[shopWeapons[shopWeaponIndex].Texture]);
						//Browse Buttons
						GUI.skin.button.fontSize = DGUI.FontSizeXXLarge;

						// The arrows browse within the list of the slot the grid shows; buySlot 0
						// means primary.
						if (GUI.Button(previousWeaponButton, leftArrow, clearstyle))
							BrowseWeapons(false, buySlot == 0);
						if (GUI.Button(nextWeaponButton, rightArrow, clearstyle))
							BrowseWeapons(true, buySlot == 0);
						// Font drops back to the price-button size for the stat labels and the buy
						// or equip button.
						GUI.skin.button.fontSize = DGUI.FontSizeXLarge;
						//Damage
						GUI.Label(shopDamageLabel, "Damage");
						GUI.DrawTexture(shopDamageProgressBarBg, progressBarBg);
						// Shop-panel bars use the same five-unit formula, read from the browsed
						// weapon at shopWeaponIndex instead of the equipped one.
						shopDamageProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopWeaponIndex].DamageMax / LevelManager.instance.weaponAttributes.MaxDamage);
						GUI.DrawTexture(shopDamageProgressBar, progressBarPossible);
						shopDamageProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopWeaponIndex].Damage / LevelManager.instance.weaponAttributes.MaxDamage);
						GUI.DrawTexture(shopDamageProgressBar, progressBar);
						//Clip Size
						GUI.Label(shopClipSizeLabel, "Clip Size");
						GUI.DrawTexture(shopClipSizeProgressBarBg, progressBarBg);
						shopClipSizeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopWeaponIndex].ClipSizeMax / LevelManager.instance.weaponAttributes.MaxClipSize);
						GUI.DrawTexture(shopClipSizeProgressBar, progressBarPossible);
						shopClipSizeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopWeaponIndex].ClipSize / LevelManager.instance.weaponAttributes.MaxClipSize);
						GUI.DrawTexture(shopClipSizeProgressBar, progressBar);
						//Range
						GUI.Label(shopRangeLabel, "Range");
						GUI.DrawTexture(shopRangeProgressBarBg, progressBarBg);
						shopRangeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopWeaponIndex].RangeMax / LevelManager.instance.weaponAttributes.MaxRange);
						GUI.DrawTexture(shopRangeProgressBar, progressBarPossible);
						shopRangeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopWeaponIndex].Range / LevelManager.instance.weaponAttributes.MaxRange);
						GUI.DrawTexture(shopRangeProgressBar, progressBar);
						//Buy Weapon
						if (shopWeapons[shopWeaponIndex].IsOwned)
						{
							// An owned weapon only needs equipping, which costs nothing. An
							// unowned one shows its price instead.
							if (GUI.Button(buyWeaponButton, "Equip Weapon"))
								EquipWeapon(shopWeaponIndex, buySlot == 0);
						}
						else
						{
							// Unaffordable weapons get a disabled buy button. BuyWeapon itself
							// does no coin check, so this is what keeps coins from being spent
							// that the player lacks.
							if (!LevelManager.instance.CanPlayerBuy(shopWeapons[shopWeaponIndex].Price))
								GUI.enabled = false;
							if (GUI.Button(buyWeaponButton, "Buy for ©" + shopWeapons[shopWeaponIndex].Price))
								BuyWeapon(shopWeaponIndex, buySlot == 0);
							GUI.enabled = true;
						}

						GUI.skin.button.fontSize = DGUI.FontSizeXXLarge;
						// Closing clears the flag and lets LevelManager refresh its own buttons.
						// Reopening goes through ToggleShop.
						if (GUI.Button(closeShopButton, "CLOSE"))
						{
							isShopOn = false;
							LevelManager.instance.UpdateButtons();
						}
					}
					return;
				}
			}
		}

		// Reached when the shop may not be shown, so it stays closed until ToggleShop opens it
		// again, even after the state allows it.
		isShopOn = false;
	}

	/// <summary>
	/// Opening moves the grid to the slot of the weapon the player is holding. ModifyShop(false)
	/// then points the lists at that slot without re-equipping. Setting buySlotPrev keeps the next
	/// pass from seeing a slot change, which would trigger an equip.
	/// </summary>
	public void ToggleShop(bool isOn)
	{
		if (isOn)
		{
			isShopOn = true;
			LevelManager.instance.UpdateButtons();

			buySlot = LevelManager.instance.playerWeapons.IsPrimarySelected() ? 0 : 1;
			ModifyShop(false);

			buySlotPrev = buySlot;
		}
		else
		{
			isShopOn = false;
			LevelManager.instance.UpdateButtons();
		}
	}

	private void ShopActive(bool isOn)
	{
		// Sets only the flag, without the UpdateButtons call that ToggleShop makes.
		isShopOn = isOn;
	}

	/// <summary>
	/// Wraps around using the texture array's length. With 4 textures, "previous" from 0 gives (-1
	/// + 4) % 4 = 3, and "next" from 3 gives 0. The length is added first because C#'s % keeps the
	/// sign of a negative left side.
	/// </summary>
	private void BrowseWeapons(bool isNext, bool isPrimary)
	{
		if (isPrimary)
		{
			if (isNext)
				shopPrimaryWeaponIndex = (shopPrimaryWeaponIndex + 1) % primaryWeaponTextures.Length;
			else
				shopPrimaryWeaponIndex = (((shopPrimaryWeaponIndex - 1) + primaryWeaponTextures.Length) % primaryWeaponTextures.Length);

			// The browse index is kept per slot, so switching slots returns to the weapon last
			// viewed there.
			shopWeaponIndex = shopPrimaryWeaponIndex;
		}
		else
		{
			if (isNext)
				shopSecondaryWeaponIndex = (shopSecondaryWeaponIndex + 1) % secondaryWeaponTextures.Length;
			else
				shopSecondaryWeaponIndex = (((shopSecondaryWeaponIndex - 1) + secondaryWeaponTextures.Length) % secondaryWeaponTextures.Length);

			shopWeaponIndex = shopSecondaryWeaponIndex;
		}
	}

	/// <summary>
	/// Deducts the price, marks the weapon owned and equips it, which already stores the slot
	/// indices and refreshes the shop. The coin total and slot indices are then written, and
	/// weaponAttributes.Save() stores the new owned flag.
	/// </summary>
	private void BuyWeapon(int shopIndex, bool isPrimary)
	{
		LevelManager.instance.coins -= shopWeapons[shopIndex].Price;

		shopWeapons[shopIndex].IsOwned = true;
		EquipWeapon(shopIndex, isPrimary);
		PlayerPrefs.SetInt("Coins", LevelManager.instance.coins);

		if (isPrimary)
		{
			PlayerPrefs.SetInt("EquippedPrimaryShopIndex", shopIndex);
			PlayerPrefs.SetInt("EquippedPrimaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
		}
		else
		{
			PlayerPrefs.SetInt("EquippedSecondaryShopIndex", shopIndex);
			PlayerPrefs.SetInt("EquippedSecondaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
		}

		LevelManager.PlayClipAtPoint(buySoundFX, Camera.main.transform.position, 1);
		LevelManager.instance.weaponAttributes.Save();
	}

	/// <summary>
	/// Passes the new and the currently equipped WeaponArrayIndex to EquipNewWeapon, both looked up
	/// in shopWeapons. So shopWeapons must be the list for the slot named by isPrimary. The flag
	/// stops recursion: ModifyShop calls back here with it set to true.
	/// </summary>
	private void EquipWeapon(int shopIndex, bool isPrimary, bool isFromModifyShop = false)
	{
		if (isPrimary)
		{
			LevelManager.instance.playerWeapons.EquipNewWeapon(shopWeapons[shopIndex].WeaponArrayIndex,
				shopWeapons[equippedPrimaryShopIndex].WeaponArrayIndex, true);
			equippedPrimaryShopIndex = shopIndex;
			PlayerPrefs.SetInt("EquippedPrimaryShopIndex", equippedPrimaryShopIndex);
			PlayerPrefs.SetInt("EquippedPrimaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
		}
		else
		{
			LevelManager.instance.playerWeapons.EquipNewWeapon(shopWeapons[shopIndex].WeaponArrayIndex,
				shopWeapons[equippedSecondaryShopIndex].WeaponArrayIndex, false);
			equippedSecondaryShopIndex = shopIndex;
			PlayerPrefs.SetInt("EquippedSecondaryShopIndex", equippedSecondaryShopIndex);
			PlayerPrefs.SetInt("EquippedSecondaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
		}

		// A normal equip refreshes shopEquippedIndex through ModifyShop. That re-equips the same
		// weapon once with the flag set, and the call chain stops there.
		if (!isFromModifyShop)
		{
			ModifyShop();
		}
	}

	/// <summary>
	/// Coins are charged only if the carry cap still allows more. The int cast truncates the price,
	/// so 12.9 costs 12. One clip, ClipSize rounds, is added to the weapon at the shop index.
	/// </summary>
	private void BuyAmmo(int shopIndex, float price, float ammoAmount)
	{
		if (CanCarryAmmo(shopIndex))
		{
			LevelManager.instance.coins -= (int)price;
			LevelManager.instance.playerWeapons.AddAmmo(shopWeapons[shopIndex].WeaponArrayIndex, (int)shopWeapons[shopIndex].ClipSize);

			LevelManager.PlayClipAtPoint(buyAmmoSoundFX, Camera.main.transform.position, 1);
			PlayerPrefs.SetInt("Coins", LevelManager.instance.coins);
		}
	}

	/// <summary>
	/// Charges the truncated price without a coin check, relying on the disabled button. It
	/// upgrades the attribute entry, applies the factor it returns to the matching WeaponBehavior
	/// in weaponOrder, then saves attributes and coins.
	/// </summary>
	private void UpgradeWeapon(int shopIndex, UpgradeType upgradeType, float price)
	{
		LevelManager.instance.coins -= (int)price;

		float additionalFactor = shopWeapons[shopIndex].Upgrade(upgradeType);

		LevelManager.instance.playerWeapons.weaponOrder[shopWeapons[shopIndex].WeaponArrayIndex].GetComponent<WeaponBehavior>().Upgrade(upgradeType, additionalFactor);

		LevelManager.instance.weaponAttributes.Save();
		LevelManager.PlayClipAtPoint(buySoundFX, Camera.main.transform.position, 1);
		PlayerPrefs.SetInt("Coins", LevelManager.instance.coins);
	}

	/// <summary>
	/// Points the shared fields at the slot's list, textures, browse index and equipped index. By
	/// default it also re-equips that slot's stored weapon; ToggleShop skips this with false.
	/// </summary>
	private void ModifyShop(bool equipWeapon = true)
	{
		if (buySlot == 0)
		{
			shopWeapons = LevelManager.instance.weaponAttributes.PrimaryWeapons;
			shopWeaponIndex = shopPrimaryWeaponIndex;
			shopTextures = primaryWeaponTextures;
			shopEquippedIndex = equippedPrimaryShopIndex;
			if (equipWeapon)
				EquipWeapon(shopEquippedIndex, true, true);
		}
		else
		{
			shopWeapons = LevelManager.instance.weaponAttributes.SecondaryWeapons;
			shopWeaponIndex = shopSecondaryWeaponIndex;
			shopTextures = secondaryWeaponTextures;
			shopEquippedIndex = equippedSecondaryShopIndex;
			if (equipWeapon)
				EquipWeapon(shopEquippedIndex, false, true);
		}
	}

	/// <summary>
	/// The cap is ten clips per ten waves reached. With ClipSize 30 at wave 14, floor(1.4) + 1 = 2
	/// gives a cap of 600, so buying is allowed while the current weapon holds under 600 rounds.
	/// </summary>
	private bool CanCarryAmmo(int shopIndex)
	{
		return LevelManager.instance.playerWeapons.CurrentWeaponBehaviorComponent.ammo < (10 * (int)shopWeapons[shopIndex].ClipSize) * (Mathf.FloorToInt(
								LevelManager.instance.currentWave / 10f) + 1);
	}
}
