/*
 * Converts colors to and from six-digit uppercase RGB hex strings, and turns a vector's components
 * into color bytes. Alpha is always dropped on output and set to 255 on input.
 */
using UnityEngine;

public static class ExtensionMethods
{
    public static string ToHex(this Color color)
    {
        Color32 c = color;
        // Produces six digits with no '#', for example "FF8000". Alpha is not included.
        return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
    }

    public static Color ToColor(this string hex)
    {
        // Expects at least six hex digits with no leading '#'. Shorter input makes Substring
        // throw.
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    public static Color ToColor(this Vector3 v)
    {
        // Each component wraps modulo 256 and its fraction is truncated by the byte cast, so 300.7
        // becomes 44.
        return new Color32((byte)(v.x % 256),
                    (byte)(v.y % 256),
                    (byte)(v.z % 256),
                    255);
    }
}
