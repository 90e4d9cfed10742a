using UnityEngine;

/// <summary>
/// Realistic FPS Prefab's world recentering; the levels here are small, so it has nothing to do.
/// </summary>
public class WorldRecenter : MonoBehaviour
{
}
