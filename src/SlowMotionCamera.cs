/*
 * Plays a brief slow-motion camera effect and then removes itself. On start it hides the player's
 * weapon camera, matches its background to the fog color, and enables vignetting above the lowest
 * graphics setting. Each frame it drifts forward and down while lowering the time scale. After 0.6
 * s of game time it destroys itself, and OnDestroy restores normal time and the weapon camera.
 */
using UnityEngine;

public class SlowMotionCamera : MonoBehaviour
{
	private float timeStarted;
	
	private void Start()
	{
		timeStarted = Time.time;
		
		if (LevelManager.instance.fpsPlayer.weaponCam != null)
		{
			LevelManager.instance.fpsPlayer.weaponCam.enabled = false;
		}
		
		GetComponent<Camera>().backgroundColor = RenderSettings.fogColor;
		
		if (PlayerPrefs.GetInt("GraphicsSetting") > 0)
		{
			GetComponent<Vignetting>().enabled = true;
		}
	}
	
	private void Update()
	{
		// Time.deltaTime is scaled, so the drift slows down along with the time scale.
		transform.position += (transform.forward + Vector3.down * 0.4f) * Time.deltaTime * 2.0f;
	
        if (Time.time < timeStarted + 0.6f)
        {
            // The time scale drops by 2 per scaled second, down to 0.2. Since Time.time is also
            // scaled, the 0.6 s limit stretches in real time.
            Time.timeScale = Mathf.Max(0.2f, Time.timeScale - Time.deltaTime * 2.0f);
        }
        else
        {
            Destroy(gameObject);
        }
	}
	
	private void OnDestroy()
	{
		// Time scale is restored here, so it also returns to normal if the object is destroyed
		// early.
		Time.timeScale = 1.0f;
		
		if (LevelManager.instance.fpsPlayer.weaponCam != null)
		{
			LevelManager.instance.fpsPlayer.weaponCam.enabled = true;
		}
	}
}
