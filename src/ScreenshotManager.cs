/*
 * Saves a screenshot whenever the Z key or right mouse button is pressed. The first active
 * instance persists across scenes, and any others destroy themselves. Files are grouped in a
 * folder per resolution and numbered by a counter kept in PlayerPrefs.
 */
using System.IO;
using System.Collections;
using UnityEngine;

public class ScreenshotManager : MonoBehaviour {

    public static ScreenshotManager me;

    public bool active = true;

    void Start () 
    {
        if (me == null && active == true)
        {
            me = this;
            DontDestroyOnLoad(gameObject);
        }
        else  Destroy(gameObject);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Z) || Input.GetMouseButtonDown(1))
            StartCoroutine(SaveScreenshot());
    }

    IEnumerator SaveScreenshot()
    {
        // Waits for the end of the frame so the capture contains the fully rendered frame.
        yield return new WaitForEndOfFrame();

        // filepath for game screenshots
        const string filepath = "C:\\Screenshots\\\\";

        // For example, at 1920x1080 with pId 3, the screenshot goes into folder "Res1920x1080" as
        // S3.png, and pId becomes 4.
        var path     = filepath + "Res" + Screen.width.ToString() + 'x' + Screen.height.ToString();
        var pId      = PlayerPrefs.GetInt("pId", 1);
        var filename = "S" + pId.ToString() + ".png";

        // Creates the folder if it is missing and does nothing if it already exists.
        Directory.CreateDirectory(path);
        Application.CaptureScreenshot(path + '\\' + filename);

        Debug.Log("Screenshot captured by name " + filename);

        pId++;
        PlayerPrefs.SetInt("pId", pId);
    }
}
