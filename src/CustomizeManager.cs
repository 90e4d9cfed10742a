/*
 * Runs the outfit and flag customization screen. It loads ownership, name, outfit, flag and music
 * settings from PlayerPrefs, then draws immediate-mode GUI through GUIDrawer to browse outfits,
 * send unowned ones to the menu scene to buy, change the flag and edit the name. Outfit swaps play
 * a one-second dissolve: SetOutfit copies the old texture into _AlterTex and resets _Phase, and
 * Update ramps _Phase back to 1. Choices are written to PlayerPrefs as they change, except that an
 * unowned outfit is previewed but not saved as selected.
 */
using UnityEngine;

public class CustomizeManager : MonoBehaviour, IGUI
{
	public Texture2D editIcon;
	public Texture2D flags;
	public Texture2D rightArrow;
	public Texture2D leftArrow;
	
	public GUISkin skin;
	public GameObject swat;
	public SkinnedMeshRenderer meshRenderer;
	public Material[] outfits;
	public Light swatLight;
	public Texture2D logo;
	public AudioSource musicAS;
	
	/// <summary>
	/// Ownership per outfit, read from the PlayerPrefs keys in Strings.PKeyOutfits, where a stored
	/// 1 means owned.
	/// </summary>
	bool[] isOwned;
	
	/// Index of the current outfit.
	int currentOutfit;
	/// Index of the current flag.
	int flag;
	
	/// The player name.
	string playerName = "Player";
	/// The player name in previous update tick.
	string playerNamePrev = string.Empty;
	
	/// <summary>
	/// Toggled by the edit icon; while on, the name is shown as a text field instead of a label.
	/// </summary>
	bool isNameEditModeOn;
	/// The time of the material change.
	float lastChange = 0f;
	
	/// Null GUISytle for hiding the default handlers.
	GUIStyle clearstyle = new GUIStyle();
	
	void Awake ()
	{
		isOwned = new bool[outfits.Length];
		for (int i = 0; i < isOwned.Length; i++)
		{
			isOwned[i] = PlayerPrefs.GetInt(Strings.PKeyOutfits[i]) == 1;
		}
		// Default name for the first start
		if (!PlayerPrefs.HasKey("PlayerName"))
		{
			// A first start gets a name such as "Player 48213", with a random number below one
			// million.
			PlayerPrefs.SetString("PlayerName", "Player " + Random.Range(0, 1000000));
		}
		playerName = PlayerPrefs.GetString("PlayerName");
		playerNamePrev = PlayerPrefs.GetString("PlayerName");

		/// Outfit
		
		currentOutfit = PlayerPrefs.GetInt("SelectedOutfit", 0);
		SetOutfit(currentOutfit);
		
		flag = PlayerPrefs.GetInt("Flag", 63);
		SetFlag(flag);
		
		var position = swat.transform.position;
		// Moves the model sideways to the world x under screen x GridWidth * 10, keeping its
		// height and depth.
		position.x = Camera.main.ScreenToWorldPoint(new Vector3(DGUI.GridWidth * 10, 0f, 0f)).x;
		swat.transform.position = position;
		
		// Music
		
		if (PlayerPrefs.GetInt("IsMusicOn") == 0)
		{
			musicAS.Pause();
		}
		else
		{
			musicAS.Play();
		}
		
		GUIDrawer.Register(this);
	}
	
	void OnDestroy ()
	{
		GUIDrawer.Unregister(this);
	}
	
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.LoadLevel("menu");
		}
		
		// Phase rises from 0 to 1 over one second after the last change: a change at 5.0 s gives
		// 0.4 at 5.4 s, and it stays at 1 after that.
		meshRenderer.material.SetFloat("_Phase", Mathf.Clamp(Time.time - lastChange, 0f, 1f));
	}
	
	public void OnDGUI ()
	{
		GUI.skin = skin;
		
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
		GUI.skin.textField.fontSize = DGUI.FontSizeXXLarge;
		GUI.skin.button.alignment = TextAnchor.MiddleCenter;
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		
		/// Box
		
		GUI.Box(new Rect(DGUI.GridWidth * 40 - DGUI.GridWidth - DGUI.SquareWidth * 9, -DGUI.GridHeight * 1, DGUI.SquareWidth * 9, DGUI.GridHeight * 9), string.Empty, this.skin.customStyles[7]);
		
		if (GUI.Button(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 1, DGUI.GridWidth * 5, DGUI.GridHeight * 2), "BACK"))
		{
			Application.LoadLevel("menu");
		}
		
		/// Outfit Buttons
		
		if (GUI.Button(new Rect(DGUI.GridWidth * 3, DGUI.GridHeight * 11, DGUI.GridWidth * 3, DGUI.GridHeight * 2), leftArrow, clearstyle))
		{
			BrowseOutfits(false);
		}
		if (GUI.Button(new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 11, DGUI.GridWidth * 3, DGUI.GridHeight * 2), rightArrow, clearstyle))
		{
			BrowseOutfits(true);
		}
		
		// BUY appears only for unowned outfits; it records the index under BuyOutfit and loads the
		// menu scene.
		if (!isOwned[currentOutfit])
		{
			if (GUI.Button(new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 11, DGUI.GridWidth * 5, DGUI.GridHeight * 2), "BUY"))
			{
				PlayerPrefs.SetInt("BuyOutfit", currentOutfit);
				Application.LoadLevel("menu");
			}
		}
		
		/// Flag Buttons
		
		GUI.DrawTextureWithTexCoords(new Rect(DGUI.GridWidth * 28 - DGUI.SquareWidth * 1, DGUI.GridHeight * 11, DGUI.GridWidth * 6, DGUI.GridWidth * 3), flags, Utility.GetFlag(flag));
		if (GUI.Button(new Rect(DGUI.GridWidth * 23, DGUI.GridHeight * 11, DGUI.GridWidth * 3, DGUI.GridHeight * 2), leftArrow, clearstyle))
		{
			// Each arrow moves the flag index by one and saves it at once through SetFlag.
			flag--;
			SetFlag(flag);
		}
		if (GUI.Button(new Rect(DGUI.GridWidth * 34, DGUI.GridHeight * 11, DGUI.GridWidth * 3, DGUI.GridHeight * 2), rightArrow, clearstyle))
		{
			flag++;
			SetFlag(flag);
		}
		
		/// Name Edit Button
		
		if (GUI.Button(new Rect(DGUI.GridWidth * 21.5f, DGUI.GridHeight * 15, DGUI.GridWidth * 4, DGUI.GridHeight * 2), editIcon))
		{
			isNameEditModeOn = !isNameEditModeOn;
			if (isNameEditModeOn)
			{
				GUI.FocusControl("PlayerName");
			}
		}
		
		/// Name Display / Edit
		
		GUI.SetNextControlName("PlayerName");
		
		// The control name set just above lets the edit button's FocusControl call put the caret
		// in this field.
		if (isNameEditModeOn)
		{
			// The field is fed playerNamePrev and limited to 20 characters; any edit is written to
			// PlayerPrefs right below, and Return leaves edit mode.
			this.playerName = GUI.TextField(new Rect(DGUI.GridWidth * 26.5f, DGUI.GridHeight * 15, DGUI.GridWidth * 13, DGUI.GridHeight * 2), this.playerNamePrev, 20);
			if (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Return)
			{
				isNameEditModeOn = false;
			}
			
			if (this.playerName != this.playerNamePrev)
			{
				PlayerPrefs.SetString("PlayerName", this.playerName);
				this.playerNamePrev = this.playerName;
			}
		}
		else
		{
			GUI.Box(new Rect(DGUI.GridWidth * 25.5f, DGUI.GridHeight * 14.5f, DGUI.GridWidth * 13.5f, DGUI.GridHeight * 2.25f), string.Empty);
			GUI.Label(new Rect(DGUI.GridWidth * 27, DGUI.GridHeight * 15, DGUI.GridWidth * 10, DGUI.GridHeight * 2), this.playerName);
		}
	}
	
	void BrowseOutfits (bool next)
	{
		if (next)
		{
			// The index wraps around both ways; with 5 outfits, stepping back from 0 gives (0 - 1
			// + 5) % 5 = 4.
			currentOutfit = (currentOutfit + 1 + outfits.Length) % outfits.Length;
		}
		else
		{
			currentOutfit = (currentOutfit - 1 + outfits.Length) % outfits.Length;
		}
		
		SetOutfit(currentOutfit);
	}
	
	void SetOutfit (int i)
	{
		lastChange = Time.time;
		// Keeps the outgoing texture in _AlterTex so the shader can blend from it while _Phase
		// climbs, starting from a random dissolve offset.
		meshRenderer.material.SetTexture("_AlterTex", meshRenderer.material.GetTexture("_MainTex"));
		meshRenderer.material.SetTexture("_MainTex", outfits[i].mainTexture);
		meshRenderer.material.SetFloat("_Phase", 0f);
		meshRenderer.material.SetTextureOffset("_DissolveTex", new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)));
		
		// Previewing an unowned outfit leaves the saved selection unchanged.
		if (isOwned[i])
		{
			PlayerPrefs.SetInt("SelectedOutfit", i);
		}
	}
	
	void SetFlag (int f)
	{
		// The flag is shown on the second material as an offset into the flags atlas, using the
		// same index as the GUI preview.
		meshRenderer.materials[1].SetTextureOffset("_MainTex", Utility.GetFlagOffset(f));
		PlayerPrefs.SetInt("Flag", f);
	}
}
