/*
 * Runs the main-menu shop. It draws an immediate-mode GUI for browsing and buying primary and
 * secondary weapons with in-game coins, upgrading them, and buying misc items and credit packs
 * through Google Play billing via the GoogleIAB plugin. Awake loads or seeds PlayerPrefs and
 * registers with GUIDrawer, which then calls OnDGUI. Start points the shared browse fields at the
 * primary list and starts billing, whose callbacks fill productList and set isOk so product panels
 * can draw. ActivateShop opens and closes the shop and hooks rewarded-ad events. Store purchases
 * flow through Purchase, the billing events and Purchased, which applies the effect and sets
 * purchaseState for the result overlay.
 */
using Mivalix.Ads;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

/// <summary>
/// Implements IGUI so GUIDrawer can call OnDGUI on each GUI pass; the registration lasts from Awake
/// until OnDestroy.
/// </summary>
public class MenuShopManager : MonoBehaviour, IGUI
{
    private GUIStyle clearstyle = new GUIStyle();

    /// <summary>
    /// True after a normal open from the menu and false after an open with a defaultShop or a
    /// close; it decides whether the camouflage entry shows a BROWSE button or a store buy button.
    /// </summary>
    private bool isComingFromMenu = true;

    /// <summary>
    /// Outfit index read from the BuyOutfit pref when ActivateShop gets a defaultShop; Purchased
    /// uses it to mark that outfit owned and selected when the outfit product completes. It is -1
    /// until then.
    /// </summary>
    private int outfitToBuy = -1;
	
	/// <summary>
	/// Filled by Purchased for each product and shown under the thank-you line while purchaseState
	/// is Completed.
	/// </summary>
	private string purchaseMessage = string.Empty;
    
	/// <summary>
	/// Weapon models indexed by the same shop index used for the primary weapon list. ShowGun
	/// activates one entry and hides every other model in both arrays.
	/// </summary>
	public GameObject[] primaryWeapons;
    
	public GameObject[] secondaryWeapons;
    
	/// <summary>
	/// One display object per misc item, indexed like itemIdentifiers; entry 7 is the camouflage
	/// model whose material SetOutfit swaps.
	/// </summary>
	public GameObject[] miscBuyables;
    
	public GameObject gunContainer;
    
	public GameObject itemsContainer;
    
	public MenuManager menuManager;

    //Style
    public GUISkin skin;
    
	public GUITexture background;
    
	/// <summary>
	/// Materials indexed by outfit number, parallel to Strings.PKeyOutfits and outfitsOwned.
	/// </summary>
	public Material[] outfits;

    //Icons
    public Texture2D rightArrow;
    
	public Texture2D leftArrow;
    
	public Texture2D progressBar;
    
	public Texture2D progressBarPossible;
    
	public Texture2D progressBarBg;
    
	public Texture2D videoTex;
    
	public Texture2D boxBackTex;

    //Shop weapon textures
    public Texture2D[] primaryWeaponTextures;
    
	public Texture2D[] secondaryWeaponTextures;

    //Sound effects
    public AudioClip buySound;

    /// <summary>
    /// While true, OnDGUI draws the "short on money" popup; a failed coin check in BuyWeapon or
    /// UpgradeWeapon sets it.
    /// </summary>
    [HideInInspector]
    public bool isBuyOn;
    
	[HideInInspector]
    public bool isShopOn;
    
	/// <summary>
	/// Balance mirrored in the Coins pref; every change in this class is written back to the pref
	/// straight away.
	/// </summary>
	[HideInInspector]
    public int coins;
    
	[HideInInspector]
    public Vector2 buyScroll = Vector2.zero;
    
	/// <summary>
	/// Read from prefs in Awake; Start copies the primary value into shopEquippedIndex.
	/// </summary>
	private int equippedPrimaryShopIndex;
    
	private int equippedSecondaryShopIndex;

    //For browsing reasons
    private int shopWeaponIndex;
    
	/// <summary>
	/// Browse positions are kept per slot, so switching tabs returns to where each list was left;
	/// shopWeaponIndex copies whichever one is active.
	/// </summary>
	private int shopPrimaryWeaponIndex;
    
	private int shopSecondaryWeaponIndex;
    
	private int shopMiscItemIndex;

    //Equipped weapon index
    private int shopEquippedIndex;

    //Weapon list currently using
    private List<WeaponAttribute> shopWeapons;

    //Texture currently using
    private Texture2D[] shopTextures;

    //Misc setup
    private string[] buySlotNames = new string[]
    {
        "PRIMARY",
        "SECONDARY",
        "MISC"
    };

    /// <summary>
    /// None lets the buy buttons draw. Failed or Completed makes OnDGUI draw a result overlay until
    /// its OK button sets the state back to None.
    /// </summary>
    [HideInInspector]
    public PurchaseState purchaseState;

    //IAP In-App Purchases
    [HideInInspector]
    public bool removeAds;
    
	/// <summary>
	/// Ownership flags loaded in Awake and copied by value into oneTimeBuys; Purchased updates the
	/// field, the map and the pref together.
	/// </summary>
	private bool doubleScore;
    
	private bool armor;
    
	private bool piercingBullet;
    
	/// <summary>
	/// One flag per outfit key, filled in Awake; SetOutfit only records a selection for owned
	/// outfits.
	/// </summary>
	private bool[] outfitsOwned;

    private WeaponAttributes weaponAttributes;

    /// <summary>
    /// Shortfall set by CanPlayerBuy and shown as "YOU NEED" in the popup.
    /// </summary>
    private int youNeed;

    /// <summary>
    /// Tab chosen in the selection grid: 0 is primary, 1 is secondary, 2 is misc.
    /// </summary>
    [HideInInspector]
    public int buySlot = 1;

    /// <summary>
    /// Selection from the previous pass. It is fed back into SelectionGrid so the tab persists
    /// between passes, and it is compared with the grid's result to detect a click. ActivateShop
    /// may set it so the shop opens on a given tab.
    /// </summary>
    private int buySlotPrev;

    // Boolean to keep track of ad's state.
    private bool isRewardAdAvailable;

    //GUI Rects
    private Rect mainContainerBox;

    private Rect coinsLabel;

    private Rect weaponSelectionGrid;

    private Rect equippedWeaponLabel;

    //Equipped weapon stats
    private Rect equippedDamageLabel;

    private Rect equippedDamageProgressBar;

    private Rect equippedDamageProgressBarBg;

    private Rect damageUpgradeButton;

    private Rect equippedClipSizeLabel;

    private Rect equippedClipSizeProgressBar;

    private Rect equippedClipSizeProgressBarBg;

    private Rect clipSizeUpgradeButton;

    private Rect equippedRangeLabel;

    private Rect equippedRangeProgressBar;

    private Rect equippedRangeProgressBarBg;

    private Rect rangeUpgradeButton;

    private Rect currentAmmoLabel;

    private Rect nextWeaponButton;

    private Rect previousWeaponButton;

    //Shop Rects
    private Rect shopContainerBox;

    private Rect shopWeaponTextureLabel;

    private Rect shopDamageLabel;

    private Rect shopDamageProgressBar;

    private Rect shopDamageProgressBarBg;

    private Rect shopClipSizeLabel;

    private Rect shopClipSizeProgressBar;

    private Rect shopClipSizeProgressBarBg;

    private Rect shopRangeLabel;

    private Rect shopRangeProgressBar;

    private Rect shopRangeProgressBarBg;

    private Rect buyWeaponButton;

    private Rect buyItemButton;

    private Rect rewardAdButton;

    private Rect closeShopButton;

    private Rect openShopButton;

    //BuyInGameMoneyRects
    private Rect buyInGameMoneyBox;

    private Rect buyInGameMoneyLabel;

    private Rect buyInGameMoneyOK;

    private Rect buyInGameMoneyCancel;

    private Rect descriptionLabel;

    //Google inapp billing
    private string[] productIdentifiers;
    
	/// <summary>
	/// Subset of productIdentifiers listed on the buy page, in display order.
	/// </summary>
	private string[] creditIdentifiers;
    
	/// <summary>
	/// Misc shop ids; index i pairs with itemNames[i], itemDescriptions[i] and miscBuyables[i].
	/// </summary>
	private string[] itemIdentifiers;

    private string[] itemNames;
    
	private string[] itemDescriptions;
    
	/// <summary>
	/// Set when any product info arrives, or when the shop opens with a defaultShop. It gates the
	/// misc panel, the credit list and the misc models.
	/// </summary>
	private bool isOk;
    
	/// <summary>
	/// Stops Purchase from starting a second billing flow. It is cleared on completion, on a failed
	/// purchase, on a failed query and at the end of a successful inventory query.
	/// </summary>
	private bool purchasing;

    private static Dictionary<string, int> fp;

    /// <summary>
    /// Maps a product id to {id, name, price} as received from the store; the name slot holds the
    /// sku description.
    /// </summary>
    private Dictionary<string, string[]> productList;
    
	/// <summary>
	/// One-time product ids mapped to an owned flag. Ids present here are never consumed; any id
	/// missing from it is consumed after purchase.
	/// </summary>
	private Dictionary<string, bool> oneTimeBuys;

    /// <summary>
    /// Each missing pref is seeded before it is read, so later reads see a stored value rather than
    /// GetInt's zero fallback.
    /// </summary>
    private void Awake()
    {
        // Loaded here so Start can point shopWeapons at its lists.
        weaponAttributes = WeaponAttributes.Load(false, string.Empty);
        purchaseState = PurchaseState.None;

        //Preload ad
        AdManager.LoadRewardAd(false);

        if (!PlayerPrefs.HasKey("EquippedPrimaryShopIndex"))
            PlayerPrefs.SetInt("EquippedPrimaryShopIndex", 0);

        if (!PlayerPrefs.HasKey("EquippedSecondaryShopIndex"))
            PlayerPrefs.SetInt("EquippedSecondaryShopIndex", 0);

        if (!PlayerPrefs.HasKey("EquippedPrimaryWeaponsIndex"))
            PlayerPrefs.SetInt("EquippedPrimaryWeaponsIndex", Constants.DefaultPrimaryWeapon);

        if (!PlayerPrefs.HasKey("EquippedSecondaryWeaponsIndex"))
            PlayerPrefs.SetInt("EquippedSecondaryWeaponsIndex", Constants.DefaultSecondaryWeapon);

        equippedPrimaryShopIndex = PlayerPrefs.GetInt("EquippedPrimaryShopIndex");

        equippedSecondaryShopIndex = PlayerPrefs.GetInt("EquippedSecondaryShopIndex");

        coins = PlayerPrefs.GetInt("Coins");
        // A negative stored balance is clamped to zero and written back.
        if (coins < 0)
        {
            coins = 0;
            PlayerPrefs.SetInt("Coins", 0);
        }

        if (!PlayerPrefs.HasKey("RemoveAds"))
            PlayerPrefs.SetInt("RemoveAds", 0);

        removeAds = PlayerPrefs.GetInt("RemoveAds") == 1 ? true : false;

        if (!PlayerPrefs.HasKey("DoubleScore"))
            PlayerPrefs.SetInt("DoubleScore", 0);

        doubleScore = PlayerPrefs.GetInt("DoubleScore") == 1 ? true : false;

        if (!PlayerPrefs.HasKey("Armor"))
            PlayerPrefs.SetInt("Armor", 0);

        armor = PlayerPrefs.GetInt("Armor") == 1 ? true : false;

        if (!PlayerPrefs.HasKey("PiercingBullet"))
            PlayerPrefs.SetInt("PiercingBullet", 0);

        piercingBullet = PlayerPrefs.GetInt("PiercingBullet") == 1 ? true : false;

        // Consumable counts start above zero for a new save; Purchased adds 20 to these keys per
        // purchase.
        if (!PlayerPrefs.HasKey("InstaRevive"))
            PlayerPrefs.SetInt("InstaRevive", 1);

        if (!PlayerPrefs.HasKey("HealthPack"))
            PlayerPrefs.SetInt("HealthPack", 2);

        if (!PlayerPrefs.HasKey("LastAdShown"))
            PlayerPrefs.SetString("LastAdShown", "0");

        // Outfits 0 and 1 start owned and the rest start unowned; ownership is stored as 1 or 0
        // under each outfit key.
        outfitsOwned = new bool[Strings.PKeyOutfits.Length];
        for (int i = 0; i < Strings.PKeyOutfits.Length; i++)
        {
            if (!PlayerPrefs.HasKey(Strings.PKeyOutfits[i]))
            {
                if (i == 0 || i == 1)
                    PlayerPrefs.SetInt(Strings.PKeyOutfits[i], 1);
                else
                    PlayerPrefs.SetInt(Strings.PKeyOutfits[i], 0);
            }

            outfitsOwned[i] = PlayerPrefs.GetInt(Strings.PKeyOutfits[i]) == 1 ? true : false;
        }

        // Kept hidden until ActivateShop opens the shop.
        background.enabled = false;

        GUIDrawer.Register(this);
    }

    /// <summary>
    /// Sets up the primary list to match buySlotPrev's initial 0, then starts billing. This needs
    /// Awake to have loaded weaponAttributes first.
    /// </summary>
    private void Start()
    {
        shopWeapons = weaponAttributes.PrimaryWeapons;
        shopWeaponIndex = shopPrimaryWeaponIndex;
        shopTextures = primaryWeaponTextures;
        shopEquippedIndex = equippedPrimaryShopIndex;

        StartPurchaseFunctions();
    }

    /// <summary>
    /// Removing a handler that was never added has no effect in C#, so this teardown works whether
    /// or not the shop was left open.
    /// </summary>
    private void OnDestroy()
    {
        GUIDrawer.Unregister(this);

        AdManager.OnRewardAdFecthed -= AdManager_OnRewardAdFecthed;
        AdManager.OnRewardAdComplete -= AdManager_OnRewardAdViewed;

        FinalizeIt();
    }

    // Subscribe for applications event and set reward variable accordingly.
    void AdManager_OnRewardAdFecthed(string obj)
    {
        // Lets OnDGUI show the free-coins button beside the buy button for weapons the player
        // doesn't own.
        isRewardAdAvailable = true;
    }

    protected void AdManager_OnRewardAdViewed(string adId)
    {
        // Grants 200 coins through PurchaseCoins, which also saves them, and hides the ad button
        // until another ad is fetched.
        PurchaseCoins(200);
        isRewardAdAvailable = false;
    }

    /// <summary>
    /// Builds every layout rect in DGUI grid units; for example, the main box starts one cell in
    /// and spans 38 by 18 cells. OnDGUI calls this on each shop draw, so the rects follow the
    /// current grid units.
    /// </summary>
    private void CalculateRects()
    {
        mainContainerBox = new Rect(DGUI.GridWidth * 1, DGUI.GridHeight * 1, DGUI.GridWidth * 38, DGUI.GridHeight * 18);
        coinsLabel = new Rect(DGUI.GridWidth * 1.5f, DGUI.GridHeight * 2f, DGUI.GridWidth * 8, DGUI.GridHeight * 2);
        weaponSelectionGrid = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 2, DGUI.GridWidth * 24, DGUI.GridHeight * 2);

        previousWeaponButton = new Rect(DGUI.GridWidth * 3.4f, DGUI.GridHeight * 7f, DGUI.GridWidth * 3, DGUI.GridHeight * 3);
        nextWeaponButton = new Rect(DGUI.GridWidth * 33.8f, DGUI.GridHeight * 7f, DGUI.GridWidth * 3, DGUI.GridHeight * 3);

        shopWeaponTextureLabel = new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 4, DGUI.GridWidth * 36, DGUI.GridHeight * 9);
        buyWeaponButton = new Rect(DGUI.GridWidth * 13, DGUI.GridHeight * 17, DGUI.GridWidth * 14, DGUI.GridHeight * 2.5f);
        buyItemButton = new Rect(DGUI.GridWidth * 13, DGUI.GridHeight * 17, DGUI.GridWidth * 14, DGUI.GridHeight * 2.5f);
        rewardAdButton = new Rect(DGUI.GridWidth * 5.5f, DGUI.GridHeight * 17, DGUI.GridWidth * 14, DGUI.GridHeight * 2.5f);
        closeShopButton = new Rect(DGUI.GridWidth * 33, DGUI.GridHeight * 2, DGUI.GridWidth * 4, DGUI.GridHeight * 2);
        descriptionLabel = new Rect(DGUI.GridWidth * 10, DGUI.GridHeight * 12, DGUI.GridWidth * 20, DGUI.GridHeight * 5);

        shopContainerBox = new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 4.5f, DGUI.GridWidth * 36, DGUI.GridHeight * 14);

        shopDamageLabel = new Rect(DGUI.GridWidth * 9, DGUI.GridHeight * 11.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 1);

        shopClipSizeLabel = new Rect(DGUI.GridWidth * 9, DGUI.GridHeight * 13.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 1);

        shopRangeLabel = new Rect(DGUI.GridWidth * 9, DGUI.GridHeight * 15.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 1);

        shopDamageProgressBarBg = new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 11.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 0.75f);
        shopDamageProgressBar = new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 11.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 0.75f);

        shopClipSizeProgressBarBg = new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 13.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 0.75f);
        shopClipSizeProgressBar = new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 13.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 0.75f);

        shopRangeProgressBarBg = new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 15.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 0.75f);
        shopRangeProgressBar = new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 15.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 0.75f);

        damageUpgradeButton = new Rect(DGUI.GridWidth * 26, DGUI.GridHeight * 11, DGUI.GridWidth * 10, DGUI.GridHeight * 1.75f);
        clipSizeUpgradeButton = new Rect(DGUI.GridWidth * 26, DGUI.GridHeight * 13, DGUI.GridWidth * 10, DGUI.GridHeight * 1.75f);
        rangeUpgradeButton = new Rect(DGUI.GridWidth * 26, DGUI.GridHeight * 15, DGUI.GridWidth * 10, DGUI.GridHeight * 1.75f);

        buyInGameMoneyBox = new Rect(DGUI.GridWidth * 5, DGUI.GridHeight * 2, DGUI.GridWidth * 30, DGUI.GridHeight * 16);
        buyInGameMoneyLabel = new Rect(DGUI.GridWidth * 7, DGUI.GridHeight * 4, DGUI.GridWidth * 26, DGUI.GridHeight * 8);
        buyInGameMoneyOK = new Rect(DGUI.GridWidth * 9, DGUI.GridHeight * 14, DGUI.GridWidth * 10, DGUI.GridHeight * 3);
        buyInGameMoneyCancel = new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 14, DGUI.GridWidth * 10, DGUI.GridHeight * 3);

        // The inset is offset by half its size (20 by 10 cells), so the 40 by 20-cell background
        // is centred on the texture's position.
        background.pixelInset = new Rect(-DGUI.GridWidth * 20, -DGUI.GridHeight * 10, 40 * DGUI.GridWidth, 20 * DGUI.GridHeight);
    }

    /// <summary>
    /// The shop draws only while isShopOn is set and the menu is in the Shop state. The purchase
    /// result overlay at the end is drawn outside that check, so billing results show on any menu
    /// page.
    /// </summary>
    public void OnDGUI()
    {
        if (isShopOn && menuManager.menuState == MenuState.Shop)
        {
            // Rects are rebuilt before drawing; some of them, such as the progress bar widths and
            // buyWeaponButton, are changed during the draw below.
            CalculateRects();

            GUI.skin = skin;			

            background.enabled = true;

            GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
            GUI.skin.button.fontSize = DGUI.FontSizeXXLarge;
            GUI.skin.box.fontSize = DGUI.FontSizeXXLarge;

			if (isShopOn)
			{
				GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
				GUI.skin.label.alignment = TextAnchor.UpperLeft;
				GUI.Label(coinsLabel, "©" + coins.ToString());

				GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;

				// Passing buySlotPrev keeps the chosen tab across passes. A different result means
				// a new tab was clicked, so ModifyShop swaps the weapon list and models before the
				// panel below reads shopWeapons.
				buySlot = GUI.SelectionGrid(weaponSelectionGrid, buySlotPrev, buySlotNames, 3);
				if (buySlot != buySlotPrev)
				{
					ModifyShop(true);
				}
				buySlotPrev = buySlot;

				GUI.skin.button.fontSize = DGUI.FontSizeXXLarge;
				if (GUI.Button(closeShopButton, "BACK"))
					ActivateShop(false);

				// Tabs 0 and 1 share one weapon panel, driven by shopWeapons and shopWeaponIndex.
				if (buySlot == 0 || buySlot == 1)
				{
					GUI.skin.label.alignment = TextAnchor.UpperCenter;
					GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
					GUI.Label(shopContainerBox, shopWeapons[shopWeaponIndex].Name);

					GUI.skin.label.alignment = TextAnchor.UpperLeft;

					GUI.skin.button.fontSize = DGUI.FontSize5XLarge;
					// buySlot == 0 tells BrowseWeapons which per-slot index to step.
					if (GUI.Button(previousWeaponButton, leftArrow, clearstyle))
					{
						BrowseWeapons(false, buySlot == 0);
					}

					if (GUI.Button(nextWeaponButton, rightArrow, clearstyle))
					{
						BrowseWeapons(true, buySlot == 0);
					}

					GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;

					//Draw weapon current stat values
					GUI.skin.button.fontSize = DGUI.FontSizeLarge;

					//+++++++++++++++++++++++++++Damage++++++++++++++++++++++++++++++++++
					GUI.Label(shopDamageLabel, "Damage");
					GUI.DrawTexture(shopDamageProgressBarBg, progressBarBg);

					// Two bars share one 10-cell track. progressBarPossible shows the weapon's
					// ceiling and progressBar, drawn on top, its current value, each scaled by the
					// best value across all weapons; a ratio of 0.5 gives 5 cells.
					shopDamageProgressBar.width = DGUI.GridWidth * 10 * (shopWeapons[shopWeaponIndex].DamageMax / weaponAttributes.MaxDamage);
					GUI.DrawTexture(shopDamageProgressBar, progressBarPossible);

					shopDamageProgressBar.width = DGUI.GridWidth * 10 * (shopWeapons[shopWeaponIndex].Damage / weaponAttributes.MaxDamage);
					GUI.DrawTexture(shopDamageProgressBar, progressBar);

					GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
					// An upgrade button is disabled for unowned weapons and reads Full when no
					// upgrade is left. GUI.enabled is restored right after, so later controls stay
					// clickable.
					if (shopWeapons[shopWeaponIndex].IsDamageUpgradeable)
					{
						if (!shopWeapons[shopWeaponIndex].IsOwned)
							GUI.enabled = false;
						if (GUI.Button(damageUpgradeButton, "©" + shopWeapons[shopWeaponIndex].DamageUpgradePrice.ToString()))
							UpgradeWeapon(shopWeaponIndex, UpgradeType.Damage, shopWeapons[shopWeaponIndex].DamageUpgradePrice);
						GUI.enabled = true;
					}
					else
					{
						GUI.enabled = false;
						GUI.Button(damageUpgradeButton, "Full");
						GUI.enabled = true;
					}

					//+++++++++++++++++++++++++++Clip Size++++++++++++++++++++++++++++++++++
					GUI.Label(shopClipSizeLabel, "Clip Size");
					GUI.DrawTexture(shopClipSizeProgressBarBg, progressBarBg);

					shopClipSizeProgressBar.width = DGUI.GridWidth * 10 * (shopWeapons[shopWeaponIndex].ClipSizeMax / weaponAttributes.MaxClipSize);
					GUI.DrawTexture(shopClipSizeProgressBar, progressBarPossible);

					shopClipSizeProgressBar.width = DGUI.GridWidth * 10 * (shopWeapons[shopWeaponIndex].ClipSize / weaponAttributes.MaxClipSize);
					GUI.DrawTexture(shopClipSizeProgressBar, progressBar);

					if (shopWeapons[shopWeaponIndex].IsClipSizeUpgradeable)
					{
						if (!shopWeapons[shopWeaponIndex].IsOwned)
							GUI.enabled = false;
						if (GUI.Button(clipSizeUpgradeButton, "©" + shopWeapons[shopWeaponIndex].ClipSizeUpgradePrice.ToString()))
							UpgradeWeapon(shopWeaponIndex, UpgradeType.ClipSize, shopWeapons[shopWeaponIndex].ClipSizeUpgradePrice);
						GUI.enabled = true;
					}
					else
					{
						GUI.enabled = false;
						GUI.Button(clipSizeUpgradeButton, "Full");
						GUI.enabled = true;
					}

					//+++++++++++++++++++++++++++Range++++++++++++++++++++++++++++++++++
					GUI.Label(shopRangeLabel, "Range");
					GUI.DrawTexture(shopRangeProgressBarBg, progressBarBg);

					shopRangeProgressBar.width = DGUI.GridWidth * 10 * (shopWeapons[shopWeaponIndex].RangeMax / weaponAttributes.MaxRange);
					GUI.DrawTexture(shopRangeProgressBar, progressBarPossible);

					shopRangeProgressBar.width = DGUI.GridWidth * 10 * (shopWeapons[shopWeaponIndex].Range / weaponAttributes.MaxRange);
					GUI.DrawTexture(shopRangeProgressBar, progressBar);

					if (shopWeapons[shopWeaponIndex].IsRangeUpgradeable)
					{
						if (!shopWeapons[shopWeaponIndex].IsOwned)
							GUI.enabled = false;
						if (GUI.Button(rangeUpgradeButton, "©" + shopWeapons[shopWeaponIndex].RangeUpgradePrice.ToString()))
							UpgradeWeapon(shopWeaponIndex, UpgradeType.Range, shopWeapons[shopWeaponIndex].RangeUpgradePrice);
						GUI.enabled = true;
					}
					else
					{
						GUI.enabled = false;
						GUI.Button(rangeUpgradeButton, "Full");
						GUI.enabled = true;
					}

					//Buy current button bar
					GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
					// Owned weapons show a disabled IN INVENTORY button at the centred position in
					// place of a buy button.
					if (shopWeapons[shopWeaponIndex].IsOwned)
					{
						GUI.enabled = false;
						buyWeaponButton = new Rect(DGUI.GridWidth * 13, DGUI.GridHeight * 17, DGUI.GridWidth * 14, DGUI.GridHeight * 2.5f);
						GUI.Button(buyWeaponButton, "IN INVENTORY");
						GUI.enabled = true;
					}
					else
					{
						// When an ad is ready, the buy button moves right to 20.5 cells so the ad
						// button at 5.5 cells fits beside it. The flag is cleared on click, hiding
						// the button until the next fetch.
						if (isRewardAdAvailable)
						{
							buyWeaponButton = new Rect(DGUI.GridWidth * 20.5f, DGUI.GridHeight * 17, DGUI.GridWidth * 14, DGUI.GridHeight * 2.5f);
							if (GUI.Button(rewardAdButton, new GUIContent(" EARN FREE ©" + 200, videoTex)))
							{
								AdManager.ShowRewarded(string.Empty);
								isRewardAdAvailable = false;
							}
						}
						else
						{
							buyWeaponButton = new Rect(DGUI.GridWidth * 13, DGUI.GridHeight * 17, DGUI.GridWidth * 14, DGUI.GridHeight * 2.5f);
						}

						//Must wait for purchase to complete before buy button is clicked
						if (purchaseState == PurchaseState.None)
						{
							if (GUI.Button(buyWeaponButton, "Buy for " + "©" + shopWeapons[shopWeaponIndex].Price))
							{
								// The slot decides which pair of equipped-index prefs BuyWeapon
								// writes.
								BuyWeapon(shopWeaponIndex, buySlot == 0);
							}
						}
					}
				}
				else
				{
					// The misc tab needs product info: isOk gates it, and each entry's button
					// reads productList.
					if (isOk)
					{
						GUI.skin.label.alignment = TextAnchor.UpperCenter;
						GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
						GUI.Label(shopContainerBox, itemNames[shopMiscItemIndex]);

						GUI.skin.label.alignment = TextAnchor.UpperLeft;

						GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
						if (GUI.Button(previousWeaponButton, leftArrow, clearstyle))
						{
							// With 8 misc objects, stepping back from 0 gives (0 - 1 + 8) % 8 = 7,
							// so browsing wraps both ways.
							shopMiscItemIndex = (shopMiscItemIndex - 1 + miscBuyables.Length) % miscBuyables.Length;
							ShowItem(shopMiscItemIndex);
						}

						if (GUI.Button(nextWeaponButton, rightArrow, clearstyle))
						{
							shopMiscItemIndex = (shopMiscItemIndex + 1) % miscBuyables.Length;
							ShowItem(shopMiscItemIndex);
						}

						GUI.skin.button.fontSize = DGUI.FontSizeLarge;

						GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
						GUI.skin.label.alignment = TextAnchor.UpperCenter;
						GUI.Label(descriptionLabel, itemDescriptions[shopMiscItemIndex]);

						GUI.skin.button.fontSize = DGUI.FontSize3XLarge;

						// One-time items marked true show a disabled ALREADY BOUGHT button;
						// consumables have no map entry and never take this branch.
						if (oneTimeBuys.ContainsKey(itemIdentifiers[shopMiscItemIndex]) && oneTimeBuys[itemIdentifiers[shopMiscItemIndex]])
						{
							GUI.enabled = false;
							GUI.Button(buyWeaponButton, "ALREADY BOUGHT");
							GUI.enabled = true;
						}
						else if (isComingFromMenu && shopMiscItemIndex == 7)
						{
							//Show camouflage personalize button
							if (GUI.Button(buyItemButton, "BROWSE"))
							{
								// When opened from the menu, the camouflage entry loads the
								// customize scene instead of selling. The outfit is bought only
								// when the shop is opened with a defaultShop.
								Application.LoadLevel("customize");
							}
						}
						else
						{
							if (purchaseState == PurchaseState.None)
							{
								// The button shows the store price string ([2]) and buys by the
								// stored id ([0]); the lookup needs the item's id to be in
								// productList.
								if (GUI.Button(buyItemButton, productList[itemIdentifiers[shopMiscItemIndex]][2]))
								{
									Purchase(productList[itemIdentifiers[shopMiscItemIndex]][0]);
								}
							}
						}
					}
					else
					{
						GUI.skin.label.alignment = TextAnchor.MiddleCenter;
						GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
						GUI.Label(new Rect(shopContainerBox), "PRODUCT LIST IS LOADING. PLEASE WAIT.");
					}
				}
			}

			// The popup is drawn after the panel, so it sits on top of it.
			if (isBuyOn)
			{
				GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
				GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
				GUI.skin.label.alignment = TextAnchor.UpperCenter;
				GUI.Box(buyInGameMoneyBox, string.Empty);
				GUI.Label(buyInGameMoneyLabel, "YOU SEEM TO BE SHORT ON IN-GAME MONEY, WHY NOT BUY SOME?" + "\n\n YOU HAVE: ©" + coins + "\nYOU NEED: ©" + youNeed);
				// OK closes the shop, moves the menu to the Buy state and re-enables the menu
				// objects.
				if (GUI.Button(buyInGameMoneyOK, "OK"))
				{
					isBuyOn = false;
					ActivateShop(false);
					menuManager.menuState = MenuState.Buy;
					menuManager.ToggleDisableObjects(false);
				}
				if (GUI.Button(buyInGameMoneyCancel, "CANCEL"))
				{
					isBuyOn = false;
				}
			}
        }

		// Sets its own skin and alignments because the shop draw above may have been skipped.
		if (purchaseState != PurchaseState.None)
		{

			GUI.skin = skin;
			GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
			GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.skin.button.alignment = TextAnchor.MiddleCenter;
			GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 1, DGUI.GridWidth * 36, DGUI.GridHeight * 18), string.Empty);
			
			if (purchaseState == PurchaseState.Failed)
				GUI.Label(buyInGameMoneyLabel, "YOUR PURCHASE HAS FAILED." + "\nYOUR CREDIT CARD HAS NOT BEEN CHARGED." + "\nPLEASE TRY AGAIN LATER.");

			if(purchaseState == PurchaseState.Completed)
				GUI.Label(buyInGameMoneyLabel, "THANK YOU FOR YOUR PURCHASE." + "\n" + purchaseMessage);

			// OK only dismisses the overlay; the purchase has already been applied.
			if (GUI.Button(new Rect(DGUI.GridWidth * 16, DGUI.GridHeight * 15, 8 * DGUI.GridWidth, 2 * DGUI.GridHeight), "OK"))
				purchaseState = PurchaseState.None;
		}
    }

    //Buy page
    public void DrawBuyGUI()
    {
        // Draws the credit-pack page. It sets only font sizes and alignment on the current
        // GUI.skin and uses the field skin only for the row box style.
        GUI.skin.box.fontSize = DGUI.FontSize3XLarge;
        GUI.Box(mainContainerBox, "BUY CREDITS");

        GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
        GUI.skin.label.alignment = TextAnchor.UpperLeft;
        GUI.Label(coinsLabel, "©" + coins.ToString());

        GUI.skin.button.fontSize = DGUI.FontSizeXXLarge;
        if (GUI.Button(closeShopButton, "BACK"))
            ActivateShop(false);

        GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
        // Content height is 3.5 cells per credit id, so the 13-cell view scrolls once there are
        // more than three packs (3 x 3.5 = 10.5, 4 x 3.5 = 14).
        buyScroll = GUI.BeginScrollView(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 5, DGUI.GridWidth * 36, DGUI.GridHeight * 13),
            buyScroll, new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 5, DGUI.GridWidth * 36, DGUI.GridHeight * creditIdentifiers.Length * 3.5f), GUIStyle.none, GUIStyle.none);
        GUI.skin.label.fontSize = DGUI.FontSize3XLarge;

        if (isOk)
        {
            // j counts only the rows drawn, so ids the store didn't return leave no gaps; row j
            // sits at 5 + 3.5j cells, e.g. the third row at 12 cells.
            int j = 0;
            for (int i = 0; i < creditIdentifiers.Length; i++)
            {
                string key = creditIdentifiers[i];
                if (productList.ContainsKey(key))
                {
                    string[] values = productList[key];
                    GUI.Box(new Rect(DGUI.GridWidth * 3, j * DGUI.GridHeight * 3.5f + DGUI.GridHeight * 5, 34 * DGUI.GridWidth, 3 * DGUI.GridHeight), string.Empty, skin.customStyles[1]);
                    GUI.skin.label.alignment = TextAnchor.MiddleLeft;
                    GUI.Label(new Rect(DGUI.GridWidth * 3, j * DGUI.GridHeight * 3.5f + DGUI.GridHeight * 5, 36 * DGUI.GridWidth, 3 * DGUI.GridHeight), values[1]);
                    // values[2] is the price label and values[0] the id passed to Purchase.
                    if (GUI.Button(new Rect(DGUI.GridWidth * 27, j * DGUI.GridHeight * 3.5f + DGUI.GridHeight * 5.5f, DGUI.GridWidth * 10, 2 * DGUI.GridHeight), values[2]))
                        Purchase(values[0]);
                    j++;
                }
            }
        }

        GUI.EndScrollView();
    }

    /// <summary>
    /// Steps one slot's index with wrap-around modulo that slot's texture count, copies it into
    /// shopWeaponIndex for OnDGUI and shows the matching model.
    /// </summary>
    private void BrowseWeapons(bool isNext, bool isPrimary)
    {
        if (isPrimary)
        {
            if (isNext)
            {
                // With 4 textures, stepping forward from 3 gives (3 + 1) % 4 = 0.
                shopPrimaryWeaponIndex = (shopPrimaryWeaponIndex + 1) % primaryWeaponTextures.Length;
            }
            else
            {
                //To avoid negative numbers
                shopPrimaryWeaponIndex = (shopPrimaryWeaponIndex - 1 + primaryWeaponTextures.Length) % primaryWeaponTextures.Length;
            }

            shopWeaponIndex = shopPrimaryWeaponIndex;
            ShowGun(shopPrimaryWeaponIndex);
        }
        else
        {
            if (isNext)
            {
                shopSecondaryWeaponIndex = (shopSecondaryWeaponIndex + 1) % secondaryWeaponTextures.Length;
            }
            else
            {
                //To avoid negative numbers
                shopSecondaryWeaponIndex = (shopSecondaryWeaponIndex - 1 + secondaryWeaponTextures.Length) % secondaryWeaponTextures.Length;
            }

            shopWeaponIndex = shopSecondaryWeaponIndex;
            ShowGun(shopSecondaryWeaponIndex, false);
        }
    }

    //To indicate if the weapon is inside of the list of weapons owned by the player and save it
    private void BuyWeapon(int shopIndex, bool isPrimary)
    {
        // With enough coins, it deducts the price, marks the weapon owned and stores it as
        // equipped for its slot, both by shop index and by WeaponArrayIndex. Otherwise it opens
        // the popup, using the youNeed that CanPlayerBuy set.
        if (CanPlayerBuy(shopWeapons[shopIndex].Price))
        {
            // Clamped at zero so the stored balance never goes negative.
            coins = Mathf.Max(coins - shopWeapons[shopIndex].Price, 0);

            shopWeapons[shopIndex].IsOwned = true;

            AudioSource.PlayClipAtPoint(buySound, Camera.main.transform.position);

            PlayerPrefs.SetInt("Coins", coins);

            if (isPrimary)
            {
                PlayerPrefs.SetInt("EquippedPrimaryShopIndex", shopIndex);
                //Keep track of what index the gun is on the gun list in Game scene
                PlayerPrefs.SetInt("EquippedPrimaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
            }
            else
            {
                PlayerPrefs.SetInt("EquippedSecondaryShopIndex", shopIndex);
                //Keep track of what index the gun is on the gun list in Game scene
                PlayerPrefs.SetInt("EquippedSecondaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
            }

            weaponAttributes.Save();
        }
        else
        {
            isBuyOn = true;
        }
    }

    //To indicate which part of the weapon is selected to upgrade and save it and modify the upgraded value
    private void UpgradeWeapon(int shopIndex, UpgradeType upgradeType, float price)
    {
        // The price arrives as a float and is truncated to int for the deduction; Upgrade applies
        // the step to the weapon entry before the save.
        if (CanPlayerBuy(price))
        {
            coins = Mathf.Max(coins - (int)price, 0);

            float upgradeAmount = shopWeapons[shopIndex].Upgrade(upgradeType);

            AudioSource.PlayClipAtPoint(buySound, Camera.main.transform.position);

            PlayerPrefs.SetInt("Coins", coins);

            weaponAttributes.Save();
        }
        else
        {
            isBuyOn = true;
        }
    }

    /// <summary>
    /// Points the browse fields and the visible 3D container at the current buySlot; OnDGUI calls
    /// this when the tab changes.
    /// </summary>
    private void ModifyShop(bool equipWeapon = true)
    {
        if (buySlot == 0)
        {
            shopWeapons = weaponAttributes.PrimaryWeapons;
            shopWeaponIndex = shopPrimaryWeaponIndex;
            shopTextures = primaryWeaponTextures;

            ShowGun(shopPrimaryWeaponIndex);

            gunContainer.SetActive(true);
            itemsContainer.SetActive(false);
        }
        else if (buySlot == 1)
        {
            shopWeapons = weaponAttributes.SecondaryWeapons;
            shopWeaponIndex = shopSecondaryWeaponIndex;
            shopTextures = secondaryWeaponTextures;

            ShowGun(shopSecondaryWeaponIndex, false);

            gunContainer.SetActive(true);
            itemsContainer.SetActive(false);
        }
        else
        {
            itemsContainer.SetActive(true);
            gunContainer.SetActive(false);
            ShowItem(shopMiscItemIndex);
        }
    }

    /// <summary>
    /// youNeed is set even when the check passes, and is then zero or negative; price 1500 with
    /// 1000 coins gives youNeed 500 and false.
    /// </summary>
    private bool CanPlayerBuy(float price)
    {
        Debug.Log(price + "; " + coins);
        youNeed = (int)price - coins;
        return price <= coins;
    }

    /// <summary>
    /// Opening hooks the ad events, moves the menu to the Shop state and shows the models for the
    /// starting tab. Closing unhooks the events, hides both containers and returns the menu to the
    /// Menu state.
    /// </summary>
    public void ActivateShop(bool isOn, int defaultShop = -1)
    {
        if (isOn)
        {
            AdManager.OnRewardAdFecthed += AdManager_OnRewardAdFecthed;
            AdManager.OnRewardAdComplete += AdManager_OnRewardAdViewed;

            isShopOn = true;
            menuManager.menuState = MenuState.Shop;
            background.enabled = true;
            isBuyOn = false;
            buyScroll = Vector2.zero;

            menuManager.ToggleDisableObjects(false);

            // Hidden until the freshly requested ad reports that it was fetched.
            isRewardAdAvailable = false;

            //Preload ad
            AdManager.LoadRewardAd(false);

            // A defaultShop sets the starting tab and goes straight to the camouflage entry,
            // previewing the outfit whose index was stored in BuyOutfit.
            if (defaultShop != -1)
            {
                //Coming from an interstitial purchase
                isOk = true;
                isComingFromMenu = false;

                buySlotPrev = defaultShop;
                // 7 is the "outfit" entry in itemIdentifiers and the camouflage model in
                // miscBuyables.
                shopMiscItemIndex = 7;
                outfitToBuy = PlayerPrefs.GetInt("BuyOutfit");
                ShowItem(shopMiscItemIndex);
                SetOutfit(outfitToBuy);
                // Cleared after reading, so the stored choice is used only once.
                PlayerPrefs.SetInt("BuyOutfit", -1);
            }
            else
            {
                // A normal open previews the outfit already selected.
                SetOutfit(PlayerPrefs.GetInt("SelectedOutfit"));
                isComingFromMenu = true;
            }

            // Shows the model for the tab the grid will start on.
            if (buySlotPrev == 0)
            {
                gunContainer.SetActive(true);
                ShowGun(shopPrimaryWeaponIndex);
            }
            else if (buySlotPrev == 1)
            {
                gunContainer.SetActive(true);
                ShowGun(shopSecondaryWeaponIndex, false);
            }
            else
            {
                itemsContainer.SetActive(true);
                ShowItem(shopMiscItemIndex);
            }
        }
        else
        {
            AdManager.OnRewardAdFecthed -= AdManager_OnRewardAdFecthed;
            AdManager.OnRewardAdComplete -= AdManager_OnRewardAdViewed;

            isShopOn = false;
            // Set false so that only the next normal open, which sets it true again, shows BROWSE.
            isComingFromMenu = false;

            menuManager.menuState = MenuState.Menu;
            background.enabled = false;

            gunContainer.SetActive(false);
            itemsContainer.SetActive(false);

            // Hands the menu objects back once the shop is hidden.
            menuManager.ToggleDisableObjects(true);
        }
    }

    /// <summary>
    /// Hides every weapon model of both slots, then shows one; a negative index leaves all of them
    /// hidden.
    /// </summary>
    private void ShowGun(int index, bool isPrimary = true)
    {	
        for (int i = 0; i < primaryWeapons.Length; i++)
            primaryWeapons[i].SetActive(false);
        
		for (int i = 0; i < secondaryWeapons.Length; i++)
            secondaryWeapons[i].SetActive(false);

        if (index >= 0)
        {
            if(isPrimary)
                primaryWeapons[index].SetActive(true);
            else
                secondaryWeapons[index].SetActive(true);
        }
    }

    /// <summary>
    /// Hides every misc model, then shows the chosen one only after product info has arrived.
    /// </summary>
    private void ShowItem(int index)
    {
        for (int i = 0; i < miscBuyables.Length; i++)
            miscBuyables[i].SetActive(false);

        if (isOk)
            miscBuyables[index].SetActive(true);
    }

    /// <summary>
    /// Sets purchaseState to None. Purchased sets Completed first, so credit packs and rewarded ads
    /// end without the result overlay.
    /// </summary>
    private void PurchaseCoins(int amount)
    {
        coins += amount;
        PlayerPrefs.SetInt("Coins", coins);
        AudioSource.PlayClipAtPoint(buySound, Vector3.zero);
		purchaseState = PurchaseState.None;
    }

    /// <summary>
    /// Always previews material i on the camouflage model, but records it as the selected outfit
    /// only when it is owned.
    /// </summary>
    private void SetOutfit(int i)
    {
        miscBuyables[7].GetComponent<Renderer>().material = outfits[i];

        if (outfitsOwned[i] == true)
            PlayerPrefs.SetInt("SelectedOutfit", i);
    }


    /// <summary>
    /// Reloads the balance from the pref.
    /// </summary>
    public void UpdateCoins()
    {
        coins = PlayerPrefs.GetInt("Coins");
    }

    /// <summary>
    /// Builds the id and display tables and the one-time map, hooks the billing events, then starts
    /// billing. The events are hooked before init so billingSupportedEvent is heard.
    /// </summary>
    private void StartPurchaseFunctions()
    {
        productIdentifiers = new string[]
        {
            //In app purchases
            "removeads",
            "multiplekill",
            "doublescore",
            "xpupgrade",
            "instantrevive",
            "armor",
            "healthpack",

            //Credits
            "credits10000",
            "credits25000",
            "credits50000",
            "credits100000",
            "credits500000",
            "credits1000000",

            //Camouflage
            "outfit"
        };

        creditIdentifiers = new string[]
        {
            //Credits
            "credits10000",
            "credits25000",
            "credits50000",
            "credits100000",
            "credits500000",
            "credits1000000",
        };

        itemIdentifiers = new string[]
        {
            //In app purchases
            "removeads",
            "multiplekill",
            "doublescore",
            "xpupgrade",
            "instantrevive",
            "armor",
            "healthpack",

            //Camouflage
            "outfit"
        };

        // Parallel to itemIdentifiers; the misc panel shows these names, while productList's name
        // is shown only on the buy page.
        itemNames = new string[]
        {
            "Remove Adds",
            "Piercing Bullet",
            "Double Score",
            "Level Up",
            "Instant Revive x 20",
            "Armor",
            "Health Pack x 20",
            "Camouflage"
        };

        itemDescriptions = new string[]
        {
            "Remove all adds",
            "Shoot through zombies",
            "Earn double score",
            "Instantly gain a level to join higher wave games",
            "Use to revive in Co-op Play",
            "Gain extra resistance against zombie attacks",
            "Heal yourself when you are low on health",
            "Give your character a unique look"
        };

        productList = new Dictionary<string, string[]>();

        // The flags are copied at this point, so later changes to the fields don't reach the map
        // unless Purchased writes both.
        oneTimeBuys = new Dictionary<string, bool>();
        oneTimeBuys.Add("removeads", removeAds);
        oneTimeBuys.Add("multiplekill", piercingBullet);
        oneTimeBuys.Add("doublescore", doubleScore);
        oneTimeBuys.Add("armor", armor);

        StartIt();

        RequestProductsInfo();
    }

    private void ShowMessage(string error)
    {
        Debug.Log("Error: " + error);
    }

    /// <summary>
    /// Ignored while another purchase is in flight.
    /// </summary>
    private void Purchase(string productId)
    {
        if (!purchasing)
        {
            purchasing = true;
            PurchaseIt(productId);
        }
    }

    /// <summary>
    /// Also replayed for each owned purchase returned by an inventory query, so a one-time id may
    /// arrive more than once; those cases only set flags and prefs to 1 again.
    /// </summary>
    private void Purchased(string productId)
    {
        purchaseState = PurchaseState.Completed;

        //Customize for each purchase
        switch (productId)
        {
            case "removeads":
                PlayerPrefs.SetInt("RemoveAds", 1);
                removeAds = true;
                oneTimeBuys["removeads"] = true;
                purchaseMessage = "YOU WILL NO LONGER SEE ADS.";
                break;
            case "multiplekill":
                PlayerPrefs.SetInt("PiercingBullet", 1);
                piercingBullet = true;
                oneTimeBuys["multiplekill"] = true;
                purchaseMessage = "YOU CAN NOW SHOOT THROUGH ZOMBIES.";
                break;
            case "doublescore":
                PlayerPrefs.SetInt("DoubleScore", 1);
                doubleScore = true;
                oneTimeBuys["doublescore"] = true;
                purchaseMessage = "YOUR SCORE WILL BE DOUBLED FROM NOW ON.";
                break;
            case "armor":
                PlayerPrefs.SetInt("Armor", 1);
                armor = true;
                oneTimeBuys["armor"] = true;
                purchaseMessage = "YOU ARE NOW MORE POWERFUL AGAINST ZOMBIE ATTACKS."; 
                break;
            case "instantrevive":
                // Adds 20 to the stored count instead of overwriting it.
                PlayerPrefs.SetInt("InstaRevive", PlayerPrefs.GetInt("InstaRevive") + 20);
                purchaseMessage = "YOU ARE NOW ABLE TO INSTANTLY REVIVE ON CO-OP PLAY."; 
                break;
            case "healthpack":
                PlayerPrefs.SetInt("HealthPack", PlayerPrefs.GetInt("HealthPack") + 20);
                purchaseMessage = "YOU CAN NOW USE YOUR HEALTHPACKS IN GAME."; 
                break;
            case "xpupgrade":
				menuManager.LevelUp();
                purchaseMessage = "YOU LEVELED UP."; 
                break;
            case "credits10000":
                PurchaseCoins(10000);
                purchaseMessage = "©10000 HAS BEEN ADDED TO YOUR SHOP ACCOUNT."; 
                break;
            case "credits25000":
                PurchaseCoins(25000);
                purchaseMessage = "©25000 HAS BEEN ADDED TO YOUR SHOP ACCOUNT."; 
                break;
            case "credits50000":
                PurchaseCoins(50000);
                purchaseMessage = "©50000 HAS BEEN ADDED TO YOUR SHOP ACCOUNT."; 
                break;
            case "credits100000":
                PurchaseCoins(100000);
                purchaseMessage = "©100000 HAS BEEN ADDED TO YOUR SHOP ACCOUNT."; 
                break;
            case "credits500000":
                PurchaseCoins(500000);
                purchaseMessage = "©500000 HAS BEEN ADDED TO YOUR SHOP ACCOUNT."; 
                break;
            case "credits1000000":
                PurchaseCoins(1000000);
                purchaseMessage = "©1000000 HAS BEEN ADDED TO YOUR SHOP ACCOUNT."; 
                break;
            case "outfit":
                // Relies on outfitToBuy, set when the shop opened with a defaultShop, then loads
                // the customize scene.
                PlayerPrefs.SetInt(Strings.PKeyOutfits[outfitToBuy], 1);
                PlayerPrefs.SetInt("SelectedOutfit", outfitToBuy);
                Application.LoadLevel("customize");
                purchaseMessage = "YOU CAN NOW USE CUSTOMIZATION MENU TO SEE YOUR NEW CAMOUFLAGE"; 
                break;
        }

        // Clears the guard so Purchase can start a new flow.
        purchasing = false;
    }

    /// <summary>
    /// Dictionary.Add throws on an id already present, so each product id can be received only once
    /// into productList.
    /// </summary>
    private void ProductInfoReceived(string productId, string productName, string price)
    {
        productList.Add(productId, new string[] { productId, productName, price });

        isOk = true;
    }

    /// <summary>
    /// Releases the purchase guard; isOk and productList are left unchanged.
    /// </summary>
    private void ProductInfoError(string error)
    {
        purchasing = false;
    }

	void StartIt()
	{
		// listen for events or you will not hear back from your purchase attempt
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;

		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
	}

	/// <summary>
	/// Shows the Failed overlay and frees Purchase for another try.
	/// </summary>
	void purchaseFailedEvent(string error, int response)
	{
		purchasing = false;

		purchaseState = PurchaseState.Failed;
		ShowMessage("Purchase Failed : " + error);
	}


	void queryInventoryFailedEvent(string error)
	{
		ProductInfoError(error);
	}

	/// <summary>
	/// Ids outside oneTimeBuys are consumed so the store lets them be bought again; one-time ids
	/// stay owned and come back in later inventory queries.
	/// </summary>
	void purchaseSucceededEvent(GooglePurchase purchase)
	{
		Purchased(purchase.productId);

		//Consume if it is not a one-time use
		if (!oneTimeBuys.ContainsKey(purchase.productId))
			GoogleIAB.consumeProduct(purchase.productId);
	}

	void billingSupportedEvent()
	{
		//make sure you try to restore any previous non-consumable purchases
		GoogleIAB.queryInventory(productIdentifiers);
	}
	/// <summary>
	/// Replays owned purchases through Purchased, consuming the repeatable ones, then records each
	/// returned sku so the shop can list it.
	/// </summary>
	void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		//Go through any items that they bought but the app never finished executing the code for
		//This occurs when the app gets closed in the middle of an in-app purchase
		try
		{
			for (var i = 0; i < purchases.Count; i++)
			{
				GooglePurchase tempPurchase = purchases[i];
				Purchased(tempPurchase.productId);
				
				if (!oneTimeBuys.ContainsKey(tempPurchase.productId))
					GoogleIAB.consumeProduct(tempPurchase.productId);
			}

			// Reset after the replay so restored purchases don't leave a thank-you overlay open.
			purchaseState = PurchaseState.None;

			// An empty sku list only clears the guard; isOk stays false and the product panels
			// keep waiting.
			if (skus.Count == 0)
			{
				ProductInfoError("No Product List");
			}

			for (var i = 0; i < skus.Count; i++)
			{
				GoogleSkuInfo tempSku = skus[i];
				ProductInfoReceived(tempSku.productId, tempSku.description, tempSku.price);
			}

			purchasing = false;
		}
		catch
		{
		}
	}

	/// <summary>
	/// Turns on plugin logging, starts billing with the license key and turns on signature checks;
	/// success raises billingSupportedEvent, which queries the inventory.
	/// </summary>
	void RequestProductsInfo()
	{
		try
		{
			GoogleIAB.enableLogging(true);
			GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");
			GoogleIAB.setAutoVerifySignatures(true);
		}
		catch (System.Exception e)
		{
			Debug.Log(e.Message);
		}
	}

	/// <summary>
	/// Unhooks every billing handler added in StartIt, then releases the billing service.
	/// </summary>
	void FinalizeIt()
	{
		// Remove event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;

		GoogleIAB.unbindService();
	}

	void PurchaseIt(string product)
	{
		GoogleIAB.purchaseProduct(product);
	}

	/// <summary>
	/// Runs the same inventory query as billingSupportedEvent, so its results go through
	/// queryInventorySucceededEvent again.
	/// </summary>
	void Restore()
	{
		GoogleIAB.queryInventory(productIdentifiers);
	}
}
