/*
 * Keeps a static list of IGUI objects and draws them from one persistent GUIDrawer object, created
 * by the first Register or Initialize call. OnGUI recomputes DGUI sizes whenever the screen size
 * changes, then calls each OnDGUI in registration order.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIDrawer : MonoBehaviour{
    static List<IGUI> drawable = new List<IGUI>();
    public bool isOn = true;
    /// <summary>
    /// These start at 0, so the first OnGUI always runs CalculateSizes.
    /// </summary>
    private static int width, height;
    private static bool init = true; 
    public static void Initialize()
    {
        if (init)
        {
            init = false;

            GameObject gObj = new GameObject("GUIDrawer");
            DontDestroyOnLoad(gObj);
            gObj.AddComponent<GUIDrawer>();
        }
    }
    void OnGUI()
    {
        if (isOn)
        {
            if (Screen.width != width || Screen.height != height)
            {
                width = Screen.width;
                height = Screen.height;

                DGUI.CalculateSizes();
            }

            foreach (IGUI gui in drawable)
            {
                // The matrix is reset to identity before each drawer, so scaling set by one does
                // not affect the next.
                GUI.matrix = Matrix4x4.Scale(Vector3.one);
                gui.OnDGUI();
            }
        }
    }
    protected void Update_()
    {
        if (Input.GetKeyDown(KeyCode.G))
        {
            isOn = !isOn;
        }
	if(Input.GetKeyDown(KeyCode.Tab)) {
		Application.CaptureScreenshot("ScreenShot" + (int)(Time.time) + ".png", 2);
	}
    }
    public static void Register(IGUI gui)
    {
        Initialize();
        drawable.Add(gui);
    }

    public static void Unregister(IGUI gui)
    {
        drawable.Remove(gui);
    }
}
