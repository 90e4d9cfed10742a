using UnityEngine;

/// <summary>
/// Sits on the camera rig beside the player object. Its local rotation holds the look (yaw and
/// pitch); the player object gets the yaw, so walking follows the view. It follows the player's
/// position at eye height.
/// </summary>
public class SmoothMouseLook : MonoBehaviour
{
	public Transform playerObj;
	public Transform cameraObj;
	public float eyeHeight = 0.7f;
	public float minimumY = -70f;
	public float maximumY = 70f;
	[HideInInspector]
	public float sensitivity = 2f;
	[HideInInspector]
	public float rotationX;
	[HideInInspector]
	public float rotationY;

	private void Start()
	{
		sensitivity = PlayerPrefs.GetFloat("Sensitivity", Constants.DefaultSensitivitySetting);
		CorrectLook();
	}

	private void LateUpdate()
	{
		if (!LevelManager.instance.isPaused && Time.timeScale > 0f)
		{
			rotationX += Input.GetAxis("Mouse X") * sensitivity;
			rotationY += Input.GetAxis("Mouse Y") * sensitivity;
		}
		// The pain kick FPSPlayer gives the camera settles back.
		cameraObj.localRotation = Quaternion.Slerp(cameraObj.localRotation, Quaternion.identity, Time.deltaTime * 4f);
		ApplyLook();
	}

	private void ApplyLook()
	{
		rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
		transform.localRotation = Quaternion.Euler(-rotationY, rotationX, 0f);
		playerObj.rotation = transform.parent.rotation * Quaternion.Euler(0f, rotationX, 0f);
		transform.position = playerObj.position + Vector3.up * eyeHeight;
	}

	/// <summary>
	/// Takes the look after the player object (yaw) or the camera (pitch) was turned from outside,
	/// e.g. after the player was placed at a spawn point.
	/// </summary>
	public void CorrectLook()
	{
		Quaternion toLocal = Quaternion.Inverse(transform.parent.rotation);
		rotationX = (toLocal * playerObj.rotation).eulerAngles.y;
		float pitch = Quaternion.LookRotation(toLocal * cameraObj.forward).eulerAngles.x;
		rotationY = pitch > 180f ? 360f - pitch : -pitch;
		cameraObj.localRotation = Quaternion.identity;
		ApplyLook();
	}
}
