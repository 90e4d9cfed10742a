/*
 * Maps a world position onto normalized map-texture coordinates using two corner points. World X
 * is measured from leftTop.x, and world Z from rightBottom.y. Each is divided by the span between
 * the corners, and a fixed -0.25 offset is then applied to both axes.
 */
using UnityEngine;


[System.Serializable]
public class MapSizeData : ScriptableObject
{
    public Texture2D mapTexture;
    public Vector2 leftTop;
    public Vector2 rightBottom;

    public float scale = 0.0007f;
    public float distanceLimit = 50.0f;

    private Vector2 defaultOffset = new Vector2(-0.25f, -0.25f);

    public Vector2 GetTile(Vector3 position)
    {
        // World Z becomes the map's Y. Example: with leftTop.x = 0 and rightBottom.x = 100, x = 50
        // gives 0.5, then 0.25 after the offset.
        return new Vector2(GetTileX(position.x), GetTileY(position.z)) + defaultOffset;
    }

    public float GetTileX(float positionX)
    {
        // Abs makes the span positive whichever corner is larger. Values outside the map fall
        // below 0 or above 1.
        return (positionX - leftTop.x) / Mathf.Abs(rightBottom.x - leftTop.x);
    }

    public float GetTileY(float positionY)
    {
        return (positionY - rightBottom.y) / Mathf.Abs(rightBottom.y - leftTop.y);
    }
}
