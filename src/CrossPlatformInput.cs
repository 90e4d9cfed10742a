/*
 * Answers per-frame touch questions about a single GameObject: whether a finger went down on it,
 * lifted on it, is held on it, or is held somewhere off it. Each public query feeds one InputEvent
 * kind into a shared loop over the current touches. A hit test converts the touch to world space
 * through a lazily found GUI camera and checks the object's Renderer or Collider2D bounds. Only
 * touches count; mouse input is never checked.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

/// <summary>
/// Basically inverted DGUI for easier and faster tweaking. 
/// </summary>
public class CrossPlatformInput
{
	/// <summary>
	/// Scratch world position, static and overwritten by every hit test, so it carries no meaning
	/// between calls.
	/// </summary>
	private static Vector3 inputPosition;
	private static bool isEventOn;
	private static bool isInputOnObject;
	/// <summary>
	/// Cached camera used for screen-to-world conversion. It is set explicitly or found lazily on
	/// the first hit test.
	/// </summary>
	private static Camera guiCam;

	public static void SetGUICamera(Camera c)
	{
		guiCam = c;
	}

	public static bool IsObjectClickedCanceled(GameObject gameObject, bool isRenderer = true)
	{
		return IsClickEventTriggeredOnObject(gameObject, InputEvent.Canceled, isRenderer);
	}

	public static bool IsObjectClickedDown(GameObject gameObject, bool isRenderer = true)
	{
		return IsClickEventTriggeredOnObject(gameObject, InputEvent.Down, isRenderer);
	}

	public static bool IsObjectClickedUp(GameObject gameObject, bool isRenderer = true)
	{
		return IsClickEventTriggeredOnObject(gameObject, InputEvent.Up, isRenderer);
	}

	public static bool IsObjectClicked(GameObject gameObject, bool isRenderer = true)
	{
		return IsClickEventTriggeredOnObject(gameObject, InputEvent.On, isRenderer);
	}

	private static bool IsClickEventTriggeredOnObject(GameObject gameObject, InputEvent inputEvent, bool isRenderer)
	{
		// With no touches this returns false for every event kind, including Canceled.
		if (Input.touchCount > 0)
		{
			bool isEventOnObject = false;

			// The loop stops at the first touch that satisfies the test, so one matching finger is
			// enough.
			for (int i = 0; i < Input.touchCount; i++)
			{
				isEventOn = false;
				switch (inputEvent)
				{
					case InputEvent.Down: isEventOn = Input.touches[i].phase == TouchPhase.Began; break;
					case InputEvent.Up: isEventOn = Input.touches[i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled; break;
					case InputEvent.On: isEventOn = Input.touches[i].phase == TouchPhase.Stationary || Input.touches[i].phase == TouchPhase.Moved; break;
					// Canceled matches the same held phases as On but inverts the hit test below.
					// It is true when some held finger is off the object.
					case InputEvent.Canceled: isEventOn = Input.touches[i].phase == TouchPhase.Stationary || Input.touches[i].phase == TouchPhase.Moved; break;
				}

				// Canceled I only care when touch is not on object in that frame and
				// Down, Up and On I only care if they are on object in that frame
				if (inputEvent == InputEvent.Canceled)
				{
					if (isEventOn && !IsInputOnObject(gameObject, Input.touches[i].position, isRenderer))
					{
						isEventOnObject = true;
						break;
					}
				}
				else if (isEventOn && IsInputOnObject(gameObject, Input.touches[i].position, isRenderer))
				{
					isEventOnObject = true;
					break;
				}
			}

			return isEventOnObject;
		}

		return false;
	}

	private static bool IsInputOnObject(GameObject gameObject, Vector3 inputPosition, bool isRenderer)
	{
		// Prefers a camera tagged "GUICamera" and falls back to Camera.main. Once found, the
		// camera stays cached for later calls.
		if (guiCam == null)
		{
			foreach (var tmpCam in Camera.allCameras)
			{
				if (tmpCam.CompareTag("GUICamera"))
				{
					guiCam = tmpCam;
					break;
				}
			}

			if (guiCam == null)
			{
				guiCam = Camera.main;
			}
		}
		CrossPlatformInput.inputPosition = guiCam.ScreenToWorldPoint(inputPosition);
		// Forcing z to the object's depth makes the bounds check an effective 2D test in the XY
		// plane.
		CrossPlatformInput.inputPosition.z = gameObject.transform.position.z;

		if (isRenderer)
		{
			// The object needs the matching component: a Renderer when isRenderer is true,
			// otherwise a Collider2D. Inactive objects never count as hit.
			return gameObject.GetComponent<Renderer>().bounds.Contains(CrossPlatformInput.inputPosition) && gameObject.activeSelf;
		}

		return gameObject.GetComponent<Collider2D>().bounds.Contains(CrossPlatformInput.inputPosition) && gameObject.activeSelf;
	}
}
