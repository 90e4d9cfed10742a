using UnityEngine;

/// <summary>
/// Realistic FPS Prefab's impact effects holder; hits here need no effect objects.
/// </summary>
public class WeaponEffects : MonoBehaviour
{
}
