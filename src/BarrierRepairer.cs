/*
 * Returns an object to the pose recorded at Start. Start stores that pose and disables the
 * component. Each later enable captures the current pose, which Update then blends back before
 * disabling itself.
 */
using UnityEngine;

public class BarrierRepairer : MonoBehaviour {

	private Vector3 originalPosition;
	private Vector3 fromPosition;
	private Quaternion originalRotation;
	private Quaternion fromRotation;
	private float lerpTimer;

	// Use this for initialization
	void Start () {
	
		lerpTimer = 0;
		originalPosition = transform.position;
		originalRotation = transform.rotation;

		enabled = false;

	}
	
	void Update () {
	
		if(enabled) {
			// The timer advances ten units per second, so the blend finishes in 0.1 s, about six
			// frames at 60 fps.
			lerpTimer += Time.deltaTime*10f;
			if(lerpTimer >= 1) {
				lerpTimer = 1f;
				enabled = false;
			}

			transform.position = Vector3.Lerp(fromPosition,originalPosition,lerpTimer);
			transform.rotation = Quaternion.Slerp(fromRotation,originalRotation,lerpTimer);

		}
	}

	void OnEnable() {
		fromPosition = transform.position;
		fromRotation = transform.rotation;
		lerpTimer = 0f;
	}
}
