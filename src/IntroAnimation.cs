/*
 * Plays a timed intro scene and then hands over to the menu scene. Start either jumps straight to
 * the menu when the SkipIntro preference is set, or readies the scene, the text styles and an
 * animator held before its start. Update starts the animation once the music is playing. It also
 * eases the time scale and the fade alphas toward targets held in the public fields and set by the
 * Set... methods. OnDGUI then draws the flicker, the fades, the title, the logo and the two skip
 * buttons from that state.
 */
using Mivalix.Ads;
using UnityEngine;

public class IntroAnimation : MonoBehaviour, IGUI
{
	public GameObject scene;
	public Texture2D screen;
	public Font titleFont;
	public AudioClip[] clips;
	/// <summary>
	/// The *AlphaTo fields are targets only: Update eases the matching private alphas toward them,
	/// so a change fades in or out rather than jumping.
	/// </summary>
	public float screenAlphaTo = 1.0f;
	public float titleAlphaTo = 0.0f;
	/// <summary>
	/// Seconds between toggles of the black flicker frame; zero turns the flicker off.
	/// </summary>
	public float flash = 0.0f;
	public Texture2D logo;
	public float logoAlphaTo = 0.0f;
	
	public AudioSource music;
	
	private float alpha = 1.0f;
	private float lastFlash = 0.0f;
	private bool flick = false;
	private float titleAlpha = 0.0f;
	private string titleText = string.Empty;
	private Vector2 screenSize;
	private GUIStyle titleTextStyle;
	private GUIStyle titleTextStyleSkip;
	private GUIStyle titleTextStyleSkipForever;
	private float logoAlpha = 0.0f;
	
	private Animator animator;
	private bool started = false;
	
	private float toSpeed = 1.0f;
	private float speed = 1.0f;
	
	private void Awake()
	{
		GUIDrawer.Register(this);
	}

	private void Start()
	{
		AdManager.Start();
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// The sound preference defaults to 1 (on); 0 pauses all audio through the listener.
		if (PlayerPrefs.GetInt("IsSoundOn", 1) == 0)
		{
			AudioListener.pause = true;
		}
		else
		{
			AudioListener.pause = false;
		}
		
		// With SkipIntro set the scene is never shown: the time scale is reset to 1 and the menu
		// loads at once.
		if (PlayerPrefs.GetInt("SkipIntro", 0) == 1)
		{
			gameObject.SetActive(false);
			Time.timeScale = 1.0f;
			Application.LoadLevel("menu");
		}
		else
		{
			screenSize = new Vector2(Screen.width, Screen.height);
			
			Application.targetFrameRate = 60;
			scene.SetActive(true);
			StaticBatchingUtility.Combine(scene);
			
			titleTextStyle = new GUIStyle();
			titleTextStyle.font = titleFont;
			// Font sizes follow screen height, so on a 1080-pixel screen the title is 108 px and
			// the Skip Forever text is 54 px.
			titleTextStyle.fontSize = (int)(screenSize.y / 10.0f);
			titleTextStyle.alignment = TextAnchor.MiddleCenter;
			titleTextStyle.normal.textColor = Color.white;
			
			titleTextStyleSkip = new GUIStyle(titleTextStyle);
			titleTextStyleSkip.alignment = TextAnchor.LowerRight;
			
			titleTextStyleSkipForever = new GUIStyle(titleTextStyle);
			titleTextStyleSkipForever.fontSize = (int)(screenSize.y / 20.0f);
			titleTextStyleSkipForever.alignment = TextAnchor.UpperRight;
			
			animator = GetComponent<Animator>();
			// Holds the animation at a negative normalized time; Update resets it to 0 once the
			// music has started, so picture and sound begin together.
			animator.ForceStateNormalizedTime(-5.0f);
		}
	}

	private void OnDestroy()
	{
		GUIDrawer.Unregister(this);
	}
	
	private void SetTitleText(string text)
	{
		titleText = text;
	}
	
	private void SetAnimParamInt(string param)
	{
		// param is comma-separated: child name, Animator parameter, value, so "Door,State,2" sets
		// State to 2 on the direct child named Door; a missing field or a non-number throws.
		string[] split = param.Split(new char[]{','});
		
		transform.FindChild(split[0]).GetComponent<Animator>().SetInteger(split[1], int.Parse(split[2]));
	}
	
	private void SetAnimParamFloat(string param)
	{
		string[] split = param.Split(new char[]{','});
		
		transform.FindChild(split[0]).GetComponent<Animator>().SetFloat(split[1], float.Parse(split[2]));
	}
	
	private void PlaySFX(string param)
	{
		// param is a child name followed by an index into clips; that clip is put on the child's
		// AudioSource and played.
		string[] split = param.Split(new char[]{','});
		
		transform.FindChild(split[0]).GetComponent<AudioSource>().clip = clips[int.Parse(split[1])];
		transform.FindChild(split[0]).GetComponent<AudioSource>().Play();
	}
	
	private void SetAnimSpeed(float newSpeed)
	{
		// Only stores the target; Update moves the time scale toward it over several frames.
		toSpeed = newSpeed;
	}
	
	private void SetObjectAnimSpeed(string param)
	{
		string[] split = param.Split(new char[]{','});
		
		transform.FindChild(split[0]).GetComponent<Animator>().speed = float.Parse(split[1]);
	}
	
	private void SetAnimParamTrigger(string param)
	{
		string[] split = param.Split(new char[]{','});
		
		transform.FindChild(split[0]).GetComponent<Animator>().SetTrigger(split[1]);
	}

	public void OnDGUI()
	{
		// The flicker frame is an opaque black full-screen draw, made before the other layers.
		if (flick)
		{
			GUI.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
			GUI.DrawTexture(new Rect(0.0f, 0.0f, screenSize.x, screenSize.y), screen);
		}
		// Alphas at or below 0.01 are skipped, since the Lerp in Update only approaches a target
		// of 0 and never quite reaches it.
		if (alpha > 0.01f)
		{
			GUI.color = new Color(0.0f, 0.0f, 0.0f, alpha);
			GUI.DrawTexture(new Rect(0.0f, 0.0f, screenSize.x, screenSize.y), screen);
		}
		if (titleAlpha > 0.01f)
		{
			GUI.color = new Color(1.0f, 1.0f, 1.0f, titleAlpha);
			GUI.Label(new Rect(0.0f, 0.0f, screenSize.x, screenSize.y), titleText, titleTextStyle);
		}
		if (logoAlpha > 0.01f)
		{
			GUI.color = new Color(1.0f, 1.0f, 1.0f, logoAlpha);
			// The logo is a centered square half the screen height: on 1920x1080 it is 540 px at
			// (690, 270).
			float size = screenSize.y / 2.0f;
			GUI.DrawTexture(new Rect(screenSize.x / 2.0f - size / 2.0f, screenSize.y / 2.0f - size / 2.0f, size, size), logo);
		}
		
		GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
		GUI.backgroundColor = Color.clear;
		
		// Time.time runs on the scaled clock, so a slowed intro delays the buttons past 5 and 10
		// seconds; both exits reset the time scale to 1 before the menu loads.
		if (Time.time > 5.0f && GUI.Button(new Rect(screenSize.x * 0.7f, screenSize.y * 0.78f, screenSize.x * 0.25f, screenSize.y * 0.1f), "Skip >>", titleTextStyleSkip))
		{
			scene.SetActive(false);
			gameObject.SetActive(false);
			Time.timeScale = 1.0f;
			Application.LoadLevel("menu");
		}
		
		if (Time.time > 10.0f && GUI.Button(new Rect(screenSize.x * 0.7f, screenSize.y * 0.91f, screenSize.x * 0.25f, screenSize.y * 0.1f), "Skip Forever >>", titleTextStyleSkipForever))
		{
			scene.SetActive(false);
			gameObject.SetActive(false);
			Time.timeScale = 1.0f;
			// The saved flag makes Start skip the intro on later runs.
			PlayerPrefs.SetInt("SkipIntro", 1);
			Application.LoadLevel("menu");
		}
		
		GUI.color = Color.white;
	}
	
	private void Update()
	{
		// music.time stays at 0 until the source plays, so this fires once, on the first frame
		// with playback.
		if (started == false && music.time > 0.0f)
		{
			started = true;
			animator.ForceStateNormalizedTime(0.0f);
		}
		
		// With flash set, flick toggles every flash seconds of scaled time.
		if (flash != 0 && Time.time > lastFlash + flash)
		{
			lastFlash = Time.time;
			flick = !flick;
		}
		else if (flash == 0)
		{
			flick = false;
		}
		
		// A fixed 25% step per frame, not per second: from 1 toward 0.2 it gives 0.8, then 0.65,
		// then about 0.54.
		speed = Mathf.Lerp(speed, toSpeed, 0.25f);
		Time.timeScale = speed;
		
		// These fades use deltaTime, which the time scale scales, so a slowed intro also fades
		// more slowly.
		alpha = Mathf.Lerp(alpha, screenAlphaTo, Time.deltaTime * 2.0f);
		
		titleAlpha = Mathf.Lerp(titleAlpha, titleAlphaTo, Time.deltaTime * 2.0f);
		logoAlpha = Mathf.Lerp(logoAlpha, logoAlphaTo, Time.deltaTime * 2.0f);
	}
}
