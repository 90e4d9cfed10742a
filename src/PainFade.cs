using UnityEngine;

/// <summary>
/// A full-screen texture in the pain colour that fades out, then removes its object.
/// </summary>
public class PainFade : MonoBehaviour
{
	private Color painColor;
	private Texture2D painTexture;
	private float fadeLength = 1f;
	private float startTime;

	public void FadeIn(Color color, Texture2D texture, float fadeLength)
	{
		painColor = color;
		painTexture = texture;
		this.fadeLength = fadeLength;
		startTime = Time.time;
	}

	private void Update()
	{
		if (Time.time - startTime >= fadeLength)
			Destroy(gameObject);
	}

	private void OnGUI()
	{
		Color color = painColor;
		color.a = painColor.a * Mathf.Clamp(1f - (Time.time - startTime) / fadeLength, 0f, 1f);
		GUI.depth = 1;
		GUI.color = color;
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), painTexture);
		GUI.color = Color.white;
	}
}
