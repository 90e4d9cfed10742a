using UnityEngine;

/// <summary>
/// Fades the screen from (fadeIn) or to (fade out) a colour. A finished fade-in removes itself.
/// A finished fade-out is the player's death: solo play shows the end screen, online play starts
/// the respawn; the black stays until LevelManager calls DestroyFade.
/// </summary>
public class LevelLoadFade : MonoBehaviour
{
	public static LevelLoadFade me;

	public Texture2D fadeTexture;

	private Color fadeColor = Color.black;
	private float fadeLength = 1f;
	private bool fadeIn;
	private float startTime;
	private float alpha;
	private bool fading;

	private void Awake()
	{
		me = this;
	}

	public void FadeAndLoadLevel(Color color, float fadeLength, bool fadeIn)
	{
		me = this;
		fadeColor = color;
		this.fadeLength = fadeLength;
		this.fadeIn = fadeIn;
		startTime = Time.time;
		alpha = fadeIn ? 1f : 0f;
		fading = true;
	}

	private void Update()
	{
		if (!fading)
			return;
		float t = Mathf.Clamp((Time.time - startTime) / fadeLength, 0f, 1f);
		alpha = fadeIn ? 1f - t : t;
		if (t >= 1f)
		{
			fading = false;
			if (fadeIn)
				DestroyFade();
			else if (LevelManager.instance.isSinglePlayer)
				LevelManager.instance.EndGame();
			else
				LevelManager.instance.StartRespawn();
		}
	}

	private void OnGUI()
	{
		Color color = fadeColor;
		color.a = alpha;
		GUI.depth = 1;
		GUI.color = color;
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), fadeTexture);
		GUI.color = Color.white;
	}

	public void DestroyFade()
	{
		Destroy(gameObject);
	}
}
