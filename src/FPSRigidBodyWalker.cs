using UnityEngine;

/// <summary>
/// Moves the player on the ground plane along its own facing (SmoothMouseLook turns it) and tells
/// a barrier when the player enters or leaves its repair trigger.
/// </summary>
public class FPSRigidBodyWalker : MonoBehaviour
{
	public float walkSpeed = 4f;

	[HideInInspector]
	public float inputX;
	[HideInInspector]
	public float inputY;
	[HideInInspector]
	public bool cancelSprint;
	[HideInInspector]
	public bool proneMove;
	[HideInInspector]
	public bool hideWeapon;
	[HideInInspector]
	public bool drowning;

	private FPSPlayer fpsPlayer;
	private InputControl inputComponent;

	private void Start()
	{
		fpsPlayer = GetComponent<FPSPlayer>();
		inputComponent = GetComponent<InputControl>();
	}

	private void Update()
	{
		// A dead player keeps the zero input Die gave it until Revive.
		if (fpsPlayer.hitPoints >= 1f)
		{
			bool paused = LevelManager.instance.isPaused;
			inputX = paused ? 0f : inputComponent.moveX;
			inputY = paused ? 0f : inputComponent.moveY;
		}
	}

	private void FixedUpdate()
	{
		Vector3 forward = transform.forward;
		forward.y = 0f;
		Vector3 right = transform.right;
		right.y = 0f;
		Vector3 move = forward.normalized * inputY + right.normalized * inputX;
		if (move.sqrMagnitude > 1f)
			move = move.normalized;
		transform.position += move * walkSpeed * Time.fixedDeltaTime;
	}

	private void OnTriggerEnter(Collider other)
	{
		ToggleRepairArea(other, true);
	}

	private void OnTriggerExit(Collider other)
	{
		ToggleRepairArea(other, false);
	}

	private void ToggleRepairArea(Collider other, bool isOn)
	{
		if (other.CompareTag(Strings.TagRepairTrigger) || other.name == Strings.TagRepairTrigger)
		{
			BarrierManager barrier = other.GetComponentInParent<BarrierManager>();
			if (barrier != null)
				barrier.ToggleRepairArea(isOn);
		}
	}

	public void Revive()
	{
		inputX = 0f;
		inputY = 0f;
		cancelSprint = false;
		drowning = false;
	}
}
