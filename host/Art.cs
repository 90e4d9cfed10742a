/*
 * Makes tiny in-memory Unity assets on request, each carrying the name it is given: 4x4 textures,
 * one-second mono clips (44100 samples at 44100 Hz), Standard-shader materials with their own
 * texture, fonts, sprites and a GUI skin. The plural helpers number their items from zero.
 */
using UnityEngine;

// Blank placeholder art, each named after the inspector field that holds it.
public static class Art
{
	public static Texture2D Tex(string name)
	{
		return new Texture2D(4, 4) { name = name };
	}

	/// <summary>
	/// Texs("x", 3) yields textures named x0, x1 and x2, and a count of zero gives an empty array.
	/// </summary>
	public static Texture2D[] Texs(string name, int count)
	{
		var a = new Texture2D[count];
		for (int i = 0; i < count; i++) a[i] = Tex(name + i);
		return a;
	}

	public static AudioClip Clip(string name)
	{
		return AudioClip.Create(name, 44100, 1, 44100, false);
	}

	public static Material Mat(string name)
	{
		return new Material(Shader.Find("Standard")) { name = name, mainTexture = Tex(name) };
	}

	public static Material[] Mats(string name, int count)
	{
		var a = new Material[count];
		for (int i = 0; i < count; i++) a[i] = Mat(name + i);
		return a;
	}

	public static Font Font(string name)
	{
		return new Font(name);
	}

	public static Sprite Sprite(string name)
	{
		// The rect covers the whole 4x4 texture, and the pivot sits at its center.
		var s = UnityEngine.Sprite.Create(Tex(name), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	// MenuManager, MenuShopManager, CustomizeManager and LoadingScreenManager index customStyles up to 7.
	public static GUISkin Skin()
	{
		var skin = new GUISkin();
		skin.name = "skin";
		skin.customStyles = new GUIStyle[8];
		for (int i = 0; i < 8; i++) skin.customStyles[i] = new GUIStyle();
		return skin;
	}
}
