/*
 * Shows a loading screen while the scene "level" plus the saved LevelToBeLoaded number loads in
 * the background. Start begins the load with scene activation held back. Update keeps the highest
 * progress seen, eases a displayed value toward it and picks a progress bar sprite from that
 * value. Once the displayed value reaches 0.9 it allows activation and drops the operation
 * reference. Awake chooses the caption and shifts the bar and caption on screens that are not
 * 16:9.
 */
using UnityEngine;

public class LoadingScreenManager : MonoBehaviour, IGUI
{
    public TextMesh loading;
    public SpriteRenderer progressBar;
    public Sprite[] progressBars;
    public Texture2D logo;
    public GUISkin skin;

    private float progress;
    private float shownProgress;
    private int numberOfDots;
    private AsyncOperation asyncOp;

	private float moveButtonsOffset = 5f;
    private string hintText = string.Empty;
    private string defaultText = "Adjust camera look speed in options!";
	private GUIStyle clearstyle = new GUIStyle();

	private void Awake()
    {
        Time.timeScale = 1f;
        hintText = Strings.Hints[Random.Range(0,Strings.Hints.Length)];

		//Ratio non 16:9
		if(!Mathf.Approximately(((float)Screen.width/(float)Screen.height), 16f/9f)){
			// On a 4:3 screen dRatio is 1.778 - 1.333 = 0.444, so each object moves 0.444 * 5 =
			// 2.2 units toward x = 0. On a wider screen dRatio is negative and the objects move
			// outward instead.
			float dRatio = 16f/9f -((float)Screen.width/(float)Screen.height);
			progressBar.gameObject.transform.position += new Vector3(-Mathf.Sign(progressBar.gameObject.transform.position.x) * dRatio * moveButtonsOffset,0f,0f);
			loading.gameObject.transform.position += new Vector3(-Mathf.Sign(loading.gameObject.transform.position.x) * dRatio * moveButtonsOffset,0f,0f);
		}

        GUIDrawer.Register(this);

        // This is checked once. For example, at 5 s since startup 5 % 4 = 1 shows the green
        // default text, and at 7 s 7 % 4 = 3 shows the white hint.
        if (Time.realtimeSinceStartup % 4f < 2f)
        {
            loading.color = Color.green;
            loading.text = defaultText;
        }
        else
        {
            loading.color = Color.white;
            loading.text = hintText;
        }
    }
    private void OnDestroy()
    {
        GUIDrawer.Unregister(this);
    }
    public void OnDGUI()
    {
        // The box is 9 squares wide and 9 grid rows tall. Its right edge sits one grid width
        // inside column 40, and its top is at grid row 12.
        GUI.Box(new Rect(DGUI.GridWidth * 40f - DGUI.GridWidth - DGUI.SquareWidth * 9f, DGUI.GridHeight * 22 - DGUI.GridHeight * 10, DGUI.SquareWidth * 9, DGUI.GridHeight * 9), string.Empty, skin.customStyles[7]);
    }

    private System.Collections.IEnumerator Start()
    {
        Application.backgroundLoadingPriority = ThreadPriority.High;
        // PlayerPrefs.GetInt returns 0 when the key is missing, which gives "level0".
        asyncOp = Application.LoadLevelAsync("level" + PlayerPrefs.GetInt("LevelToBeLoaded").ToString());
        // While activation is off, Unity stops progress at 0.9. This is why Update hands over at
        // 0.9 rather than 1.
        asyncOp.allowSceneActivation = false;
        progress = Mathf.Max(progress, asyncOp.progress);
        yield return asyncOp;
        progress = Mathf.Max(progress, asyncOp.progress);
    }

    void Update()
    {
        if (asyncOp != null)
        {
            progress = Mathf.Max(progress, asyncOp.progress);
            // Moves shownProgress toward progress by at most 0.5 per second without overshooting.
            // At 60 fps that is about 0.008 per frame, so reaching 0.9 takes about 1.8 s.
            shownProgress += Mathf.Min(progress - shownProgress, Mathf.Sign(progress - shownProgress) * 0.5f * Time.deltaTime);
            // At shownProgress 0.9 the index is 12. The array needs enough sprites for the highest
            // shownProgress reached.
            progressBar.sprite = progressBars[Mathf.FloorToInt(shownProgress * 14f)];

            if (shownProgress >= 0.9f)
            {
                // Setting asyncOp to null stops Update from touching the sprite or progress
                // afterwards.
                asyncOp.allowSceneActivation = true;
                asyncOp = null;
            }
        }
    }
}
