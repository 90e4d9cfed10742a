/*
 * Lays out immediate-mode GUI on a virtual 40 × 20 grid, so positions and sizes given in grid
 * cells scale with the screen. CalculateSizes must run first, and again after a resolution change.
 * It fills the cell sizes, the font sizes derived from them, and the screen center. The Rect,
 * Square and AspectByHeight helpers then turn grid units into pixel rectangles, and the Button,
 * Box and Label wrappers pass those rectangles straight to Unity's GUI calls.
 */
using UnityEngine;

public class DGUI {

    public static float GridWidth { get; private set; }
    public static float GridHeight { get; private set; }
    public static float SquareWidth { get; private set; }
    
    public static int FontSizeXSmall { get; private set; }
    public static int FontSizeSmall { get; private set; }
    public static int FontSizeMedium { get; private set; }
    public static int FontSizeLarge { get; private set; }
    public static int FontSizeXLarge { get; private set; }
    public static int FontSizeXXLarge { get; private set; }
    public static int FontSize3XLarge { get; private set; }
    public static int FontSize4XLarge { get; private set; }
    public static int FontSize5XLarge { get; private set; }

    public static int NumberOfGridsWidth { get { return 40; } }
    public static int NumberOfGridsHeight { get { return 20; } }

    public static Vector3 ScreenCenter { get; private set; }

    public enum HAlign
    {
        CENTER,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Until this runs, GridWidth and GridHeight are 0, so every rectangle built from them has zero
    /// size.
    /// </summary>
    public static void CalculateSizes()
    {
        // At 1920×1080 this gives GridWidth = 48 and GridHeight = 54, so SquareWidth ≈ 71.98.
        GridWidth = Screen.width * (1.0f / NumberOfGridsWidth);
        GridHeight = Screen.height * (1.0f / NumberOfGridsHeight);
        SquareWidth = GridHeight * 1.333f;

        // Every other font size scales from this one with a floor. At 1080 px tall: Medium =
        // floor(19.98) = 19, XSmall = 9, Small = 14, Large = 23 and XXLarge = 38.
        FontSizeMedium = Mathf.FloorToInt(GridHeight * 0.37f);
        FontSizeXSmall = Mathf.FloorToInt(FontSizeMedium * 0.5f);
        FontSizeSmall = Mathf.FloorToInt(FontSizeMedium * 0.75f);
        FontSizeLarge = Mathf.FloorToInt(FontSizeMedium * 1.25f);
        FontSizeXLarge = Mathf.FloorToInt(FontSizeMedium * 1.5f);
        FontSizeXXLarge = Mathf.FloorToInt(FontSizeMedium * 2.0f);
		FontSize3XLarge = Mathf.FloorToInt(FontSizeMedium * 2.5f);
		FontSize4XLarge = Mathf.FloorToInt(FontSizeMedium * 3.0f);
		FontSize5XLarge = Mathf.FloorToInt(FontSizeMedium * 3.5f);

        // Integer division drops the half pixel on odd sizes; for example, a width of 1921 gives
        // 960.
        ScreenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0.0f);
    }

    /// <summary>
    /// Left and width are in horizontal cells, top and height in vertical cells. The alignment
    /// shifts the left edge by the width: Rect(20, 0, 10, 2, CENTER) starts at cell 15, which is
    /// 720 px at 1920 wide.
    /// </summary>
    public static Rect Rect(float left, float top, float width, float height, HAlign hAlign = HAlign.LEFT)
    {
        return new Rect(GridWidth * GetLeft(left, width, hAlign), GridHeight * top, GridWidth * width, GridHeight * height);
    }

    /// <summary>
    /// Both sides use GridHeight so the result stays square, but left is still in horizontal cells.
    /// </summary>
    public static Rect Square(float left, float top, float size)
    {
        return new Rect(GridWidth * left, GridHeight * top, GridHeight * size, GridHeight * size);
    }

    /// <summary>
    /// Width is derived from height × aspect and measured in GridHeight units, so the shape keeps
    /// its aspect on any screen.
    /// </summary>
    public static Rect AspectByHeight(float left, float top, float height, float aspect, HAlign align)
    {
        var tarW = height * aspect;

        var dx = 0f;
        switch (align)
        {
            case DGUI.HAlign.CENTER: dx = -tarW * 0.5f; break;
            case DGUI.HAlign.LEFT: dx = 0; break;
            case DGUI.HAlign.RIGHT: dx = -tarW; break;
        }

        // Left is in GridWidth units while the alignment shift is in GridHeight units. Example:
        // height 2 and aspect 1.5 give tarW = 3, and CENTER moves x back by 1.5 × GridHeight.
        return new Rect(GridWidth * left + dx * GridHeight, GridHeight * top, GridHeight * tarW, GridHeight * height);
    }

    /// <summary>
    /// Sizes larger than the grid are clamped to it, so the rectangle never extends past the
    /// screen. A width of 10 gives x = 15 × GridWidth.
    /// </summary>
    public static Rect CenteredRect(float width, float height)
    {
        width = Mathf.Min(width, NumberOfGridsWidth);
        height = Mathf.Min(height, NumberOfGridsHeight);
        return new Rect(GridWidth * (NumberOfGridsWidth - width) * 0.5f,
                GridHeight * (NumberOfGridsHeight - height) * 0.5f,
                GridWidth * width,
                GridHeight * height);
    }

    public static bool Button(float left, float top, float width, float height, string content, HAlign hAlign = HAlign.LEFT)
    {
        return GUI.Button(Rect(left, top, width, height, hAlign), content);
    }

    public static bool Button(float left, float top, float width, float height, GUIContent content, HAlign hAlign = HAlign.LEFT)
    {
        return GUI.Button(Rect(left, top, width, height, hAlign), content);
    }

    public static void Box(float left, float top, float width, float height, string content, HAlign hAlign = HAlign.LEFT)
    {
        GUI.Box(Rect(left, top, width, height, hAlign), content);
    }
    public static void Box(float left, float top, float width, float height, string content, GUIStyle customStyle, HAlign hAlign = HAlign.LEFT)
    {
        GUI.Box(Rect(left, top, width, height, hAlign), content, customStyle);
    }

    public static void Label(float left, float top, float width, float height, string content, HAlign hAlign = HAlign.LEFT)
    {
        GUI.Label(Rect(left, top, width, height, hAlign), content);
    }

    public static void Label(float left, float top, float width, float height, string content, GUIStyle customStyle, HAlign hAlign = HAlign.LEFT)
    {
        GUI.Label(Rect(left, top, width, height, hAlign), content, customStyle);
    }

    /// <summary>
    /// NOTE: SCREEN CENTER BECOMES CENTER OF WHOLE GAME WHEN ANY SAFE AREA MODIFICATION IS MADE!
    /// </summary>
    public static Vector3 ScreenCenterToWorld(Camera cam)
    {
        return cam.ScreenToWorldPoint(ScreenCenter);
    }

    /// <summary>
    /// CENTER subtracts half the width and RIGHT the full width; LEFT uses left unchanged.
    /// </summary>
    static float GetLeft(float left, float width, HAlign hAlign)
    {
        var dx = 0f;
        switch (hAlign)
        {
            case DGUI.HAlign.CENTER: dx = -width * 0.5f; break;
            case DGUI.HAlign.LEFT: dx = 0; break;
            case DGUI.HAlign.RIGHT: dx = -width; break;
        }

        return left + dx;
    }
}
