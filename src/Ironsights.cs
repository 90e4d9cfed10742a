using UnityEngine;

/// <summary>
/// Zoom settings read by FPSPlayer, and whether the held weapon is reloading (WeaponBehavior sets
/// it).
/// </summary>
public class Ironsights : MonoBehaviour
{
	public enum zoomType
	{
		both,
		hold,
		toggle
	}

	public zoomType zoomMode = zoomType.both;
	[HideInInspector]
	public bool reloading;
}
