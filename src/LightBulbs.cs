/*
 * Tints a set of renderers from a baked 3D grid of light colors stored as a Resources text asset
 * named after the loaded level. The grid and its placement are static, so all instances share one
 * copy, and the asset is parsed again only when the level name changes. Each LateUpdate, the
 * light's position is turned into grid coordinates. The eight surrounding cells are blended by
 * distance, and the result is written to the color of every collected material.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LightBulbs : MonoBehaviour
{
    public GameObject[] affectedObjects;
    public Vector3 offset = Vector3.zero;
    /// <summary>
    /// Resource path of the grid currently in the static fields. It lets later instances in the
    /// same level skip parsing.
    /// </summary>
    private static string loadedFile;
    /// <summary>
    /// Indexed [x, y, z]. It is null when the level has no light data, and then objects are tinted
    /// plain white.
    /// </summary>
    private static Color[,,] lights = null;
    private Transform t;
    private List<AffectedObject> gos;
    private static Vector3 rootPos;
    private static float cellSize;
    private static int xi;
    private static int yi;
    private static int zi;
    /// <summary>
    /// Reused buffer for the base cell index, to avoid allocating each frame.
    /// </summary>
    private int[] index = new int[3];

    void Start()
    {
        t = transform;
        GetAffectedMaterials();
        LoadLightData();
    }

    /// <summary>
    /// Collects renderers that are enabled at call time under each listed object, including
    /// inactive children. Renderer.materials returns per-renderer material instances, so the tint
    /// affects only these renderers. It runs from both OnEnable and Start, rebuilding the list each
    /// time.
    /// </summary>
    public void GetAffectedMaterials()
    {
        gos = new List<AffectedObject>();
        foreach (GameObject g in affectedObjects)
        {
            if (g != null)
            {
                Renderer[] r = g.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer ren in r)
                {
                    if (ren.enabled)
                    {
                        AffectedObject a = new AffectedObject();
                        a.g = ren.gameObject;
                        a.r = ren;
                        a.m = ren.materials;
                        gos.Add(a);
                    }
                }
            }
        }
    }

    void OnEnable()
    {
        GetAffectedMaterials();
    }

    void LoadLightData()
    {
        string fileName = "LightData/" + Application.loadedLevelName;
        if (fileName != loadedFile || lights == null)
        {
            TextAsset f = Resources.Load<TextAsset>(fileName);
            loadedFile = fileName;
            if (f != null)
            {
                // Format: root x, y, z; cell counts x, y, z; cell size; then one string of
                // six-hex-digit colors. The colors are ordered x outermost, then y, then z
                // innermost.
                string[] data = f.text.Split(',');
                xi = int.Parse(data[3]);
                yi = int.Parse(data[4]);
                zi = int.Parse(data[5]);
                lights = new Color[xi, yi, zi];
                cellSize = float.Parse(data[6]);
                rootPos = new Vector3(float.Parse(data[0]), float.Parse(data[1]), float.Parse(data[2]));

                string colorData = data[7];
                int j = 0;
                for (int i = 0; i < xi; i++)
                {
                    for (int k = 0; k < yi; k++)
                    {
                        for (int l = 0; l < zi; l++)
                        {
                            // Cell j reads characters j*6 to j*6+5. The string must hold
                            // xi*yi*zi*6 characters or Substring throws.
                            string hColor = "#" + colorData.Substring(j * 6, 6);
                            Color c = Color.gray;
                            ColorUtility.TryParseHtmlString(hColor, out c);
                            lights[i, k, l] = c;
                            j++;
                        }
                    }
                }
            }
            else
            {
                lights = null;
                Debug.Log("Light data does not exist in Resources folder!");
            }
        }
    }

    /// <summary>
    /// Draws the grid as one cube per cell, tinted with that cell's color, for visual inspection.
    /// It needs light data loaded and a material "m" in Resources.
    /// </summary>
    void Draw()
    {
        Material m = (Material)Resources.Load("m", typeof(Material));
        for (int i = 0; i < xi; i++)
        {
            for (int j = 0; j < yi; j++)
            {
                for (int k = 0; k < zi; k++)
                {
                    Color c = lights[i, j, k];
                    GameObject g = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    Destroy(g.GetComponent<Collider>());
                    Renderer r = g.GetComponent<Renderer>();
                    r.material = m;
                    r.material.color = c;
                    r.receiveShadows = false;
                    r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    g.transform.position = rootPos + (new Vector3(i, j, k) * cellSize);
                    g.transform.localScale = Vector3.one;
                }
            }
        }
    }

    void LateUpdate()
    {
        float il = 1.75f;
        Color total = Color.white;
        if (lights != null)
        {
            Vector3 p = t.position;
            // Converts world position into fractional cell coordinates relative to the grid root.
            Vector3 ip = (p + offset - rootPos) / cellSize;
            Vector3 ipc = new Vector3(Mathf.Clamp(ip.x, 0, xi), Mathf.Clamp(ip.y, 0, yi), Mathf.Clamp(ip.z, 0, zi));
            Vector3 fraction = new Vector3(ipc.x % 1.0f, ipc.y % 1.0f, ipc.z % 1.0f);
            index[0] = Mathf.Clamp(Mathf.FloorToInt(ipc.x), 0, xi);
            index[1] = Mathf.Clamp(Mathf.FloorToInt(ipc.y), 0, yi);
            index[2] = Mathf.Clamp(Mathf.FloorToInt(ipc.z), 0, zi);
            Vector3 tot = Vector3.zero;
            float lt = 0.0f;
            for (int i = 0; i <= 1; i++)
            {
                for (int j = 0; j <= 1; j++)
                {
                    for (int k = 0; k <= 1; k++)
                    {
                        // Each of the eight corners is weighted by 1 minus its distance, floored
                        // at 0. The nearest corner is always within √0.75 ≈ 0.87, so lt stays
                        // positive. At fraction (0,0,0), only the base cell has weight 1, and the
                        // result is exactly its color.
                        float e = (1.0f - Mathf.Min((new Vector3(i - fraction.x, j - fraction.y, k - fraction.z)).magnitude, 1.0f));
                        // Neighbor indices are clamped to the last cell, so the grid edges repeat
                        // their border colors.
                        Color c = lights[Mathf.Clamp(index[0] + i, 0, xi - 1), Mathf.Clamp(index[1] + j, 0, yi - 1), Mathf.Clamp(index[2] + k, 0, zi - 1)];
                        tot += new Vector3(c.r, c.g, c.b) * e;
                        lt += e;
                    }
                }
            }
            // The average is brightened by 1.5, lifted by 0.115, capped at 1, and then scaled by
            // 1.75. Final channels therefore range from about 0.2 to 1.75.
            total = new Color(Mathf.Min((tot.x / lt * 1.5f) + 0.115f, 1.0f), Mathf.Min((tot.y / lt * 1.5f) + 0.115f, 1.0f), Mathf.Min((tot.z / lt * 1.5f) + 0.115f, 1.0f)) * il;
        }
        foreach (AffectedObject ao in gos)
        {
            if (ao.g != null && ao.g.activeInHierarchy && ao.r != null)
            {
                foreach (Material m in ao.m)
                {
                    m.color = total;
                }
            }
        }
    }
}
