/*
 * Splits a barrier's 0–100 health into a row of physics pieces. Falling health knocks pieces down
 * one at a time, rising health puts them back, and each change is passed to LevelManager unless it
 * came from the network. barrierIndex tracks the most recently dropped piece, so RemoveBarrier and
 * RestoreBarrier walk it up and down in strict order. Update drives a held repair by adding health
 * each frame, while DamageBarrier subtracts it, and both go through SetBarrierHealth. Repair is
 * started and stopped by EasyButton events or a joystick button, and only inside the repair area.
 */
using UnityEngine;
using System.Xml;
using System.Text;

public class BarrierManager : MonoBehaviour
{
	public int barrierId;
	public int belongsToLevel;
	
	public GameObject[] barriers;

	public AudioClip[] dropClips;
	public AudioClip[] hitClips;
	public AudioClip[] restoreClips;

	public AudioClip repairClip;
	
	/// <summary>
	/// Index of the last piece knocked down; -1 means every piece is standing, so the standing
	/// count is barriers.Length - (barrierIndex + 1).
	/// </summary>
	int barrierIndex = -1;
	/// <summary>
	/// Cleared once the final piece has dropped, which stops RemoveBarrier from stepping past the
	/// end of barriers.
	/// </summary>
	bool isBreakable = true;
	AudioClip targetClipToPlay;
	AudioSource barrierAS;

	Vector3[] barrierPositions;
	Vector3[] barrierForwards;
	Quaternion[] barrierRotations;

	GameObject currentBarrier;
	Rigidbody currentRigidbody;
	
	float barrierHealth = 100f;		// From 100 to 0.
	bool isInRepairArea;
	bool isInBreakArea;
	bool isRepairing;

	float lerpTimer;
	Vector3 fromPosition;
	Vector3 toPosition;
	Quaternion fromRotation;
	Quaternion toRotation;
	RepairState repairState;
	
	
	public float Health
	{
		get
		{
			return barrierHealth;
		}
	}
	
	void Start ()
	{
		barrierAS = GetComponent<AudioSource>();
		
		barrierPositions = new Vector3[barriers.Length];
		barrierForwards = new Vector3[barriers.Length];
		barrierRotations = new Quaternion[barriers.Length];
		for (int i = 0; i < barriers.Length; i++)
		{
			barrierPositions[i] = barriers[i].transform.position;
			// Stores each piece's backward direction, opposite its forward axis, scaled to three
			// units.
			barrierForwards[i] = -barriers[i].transform.forward * 3f;
			barrierRotations[i] = barriers[i].transform.rotation;
			barriers[i].GetComponent<Collider>().enabled = true;
		}
	}
	
	void Update ()
	{
		if (isRepairing)
		{
			// Repair adds RepairSpeed health per second, clamped to 100; score is awarded only on
			// frames where that gain stands a piece back up.
			if (SetBarrierHealth(Mathf.Clamp(barrierHealth + Time.deltaTime * Constants.RepairSpeed, 0f, 100f)))
			{
				LevelManager.instance.ScoreUpdate(Constants.BarrierRepairScore, 0);
			}
		}
		
		// Mirrors the on-screen RepairButton with a joystick button, so both inputs share the same
		// press and release handlers.
		if (Input.GetKeyDown("joystick button " + Constants.JKeyRepair))
		{
			On_ButtonDown("RepairButton");
		}
		if (Input.GetKeyUp("joystick button " + Constants.JKeyRepair))
		{
			On_ButtonUp("RepairButton");
		}
	}
	
	void RemoveBarrier ()
	{
		if (isBreakable)
		{
			barrierIndex++;
			
			currentBarrier = barriers[barrierIndex];
			currentRigidbody = currentBarrier.GetComponent<Rigidbody>();
			// Handing the piece to physics lets the impulse and torque below push it backward and
			// tip it over.
			currentRigidbody.isKinematic = false;
			currentRigidbody.useGravity = true;
			
			currentRigidbody.AddForce(-currentBarrier.transform.forward * 5, ForceMode.Impulse);
			
			currentRigidbody.AddTorque(transform.right, ForceMode.Impulse);
			
			PlaySoundFX(BarrierSoundFX.Drop);
			
			if (barrierIndex == barriers.Length - 1)
			{
				isBreakable = false;
			}
		}
	}
	
	void RestoreBarrier ()
	{
		if (barrierIndex != -1)
		{
			// Pieces come back in reverse order of dropping: the most recent one is made kinematic
			// again and its BarrierRepairer component is enabled.
			currentBarrier = barriers[barrierIndex];
			currentRigidbody = currentBarrier.GetComponent<Rigidbody>();
			currentRigidbody.isKinematic = true;
			currentRigidbody.useGravity = false;
			currentBarrier.GetComponent<BarrierRepairer>().enabled = true;
			
			barrierIndex--;
			
			PlaySoundFX(BarrierSoundFX.Restore);
			
			if (barrierIndex > -1)
			{
				isBreakable = true;
			}
		}
	}
	
	#region Interactions
	
	public bool SetBarrierHealth (float health, bool fromNetwork = false)
	{
		bool isRepaired = false;
		
		// Values above 100 change nothing locally, though they still reach the sync call below
		// when not from the network.
		if (health <= 100f)
		{
			// Worked example with 4 pieces: each piece covers 100 / 4 = 25 health. Dropping from
			// 100 to 60 gives CeilToInt(2.4) = 3 standing, so one piece falls; repairing from 60
			// to 76 gives FloorToInt(3.04) = 3, so none returns until health reaches 100.
			int previousBarrierCount = barriers.Length - (barrierIndex + 1);
			int currentBarrierCount = previousBarrierCount;
			
			// Rounding leans toward fewer pieces both ways: a piece falls as soon as health leaves
			// its band and returns only once the band is full. Unchanged health leaves the count
			// alone.
			if (health > barrierHealth)
			{
				currentBarrierCount = Mathf.FloorToInt(health / (100 / barriers.Length));
			}
			else if (health < barrierHealth)
			{
				currentBarrierCount = Mathf.CeilToInt(health / (100 / barriers.Length));
			}
			
			if (previousBarrierCount != currentBarrierCount)
			{
				for (int i = 0; i < Mathf.Abs(previousBarrierCount - currentBarrierCount); i++)
				{
					if (previousBarrierCount > currentBarrierCount)
					{
						// While repairing, pieces are never knocked down; DamageBarrier clears
						// isRepairing first so hits still drop them.
						if (!isRepairing)
						{
							RemoveBarrier();
						}
					}
					else
					{
						RestoreBarrier();
						isRepaired = true;
					}
				}
			}
			
			barrierHealth = health;
		}
		
		if (barrierHealth >= 100f && isRepairing)
		{
			ToggleRepair(false);
		}

		// fromNetwork stops a value received from another client from being sent straight back
		// out.
		if (!fromNetwork)
		{
			LevelManager.instance.SyncBarrierHealth(barrierId, health);
		}

		return isRepaired;
	}
	
	public void ToggleRepairArea (bool isOn)
	{
		isInRepairArea = isOn;
		LevelManager.instance.ToggleSwitchRepair(isInRepairArea);
	}
	
	public void ToggleBreakArea (bool isOn)
	{
		isInBreakArea = isOn;
	}
	
	public void ToggleRepair (bool isOn)
	{
		isRepairing = isOn;
		LevelManager.instance.isRepairing = isOn;
		FPSPlayer.me.ToggleRepairSound(isOn);
	}
	
	/// <summary>
	/// Restores full health and returns every piece to the pose recorded in Start, without playing
	/// sounds or syncing.
	/// </summary>
	public void ResetBarrier ()
	{
		barrierHealth = 100f;
		barrierIndex = -1;
		isBreakable = true;
		
		// Every piece stands again, held in place as at the start.
		for (int i = 0; i < barriers.Length; i++)
		{
			barriers[i].transform.position = barrierPositions[i];
			barriers[i].transform.rotation = barrierRotations[i];
			barriers[i].GetComponent<Rigidbody>().isKinematic = true;
			barriers[i].GetComponent<Rigidbody>().useGravity = false;
		}
	}
	
	public void DamageBarrier (float damage)
	{
		isRepairing = false;
		PlaySoundFX(BarrierSoundFX.Hit);
		// Health is clamped at 0, so further damage to a flattened barrier drops nothing more.
		SetBarrierHealth(Mathf.Clamp(barrierHealth - damage, 0f, 100f));
	}
	
	void PlaySoundFX (BarrierSoundFX sfx)
	{
		switch (sfx)
		{
			case BarrierSoundFX.Drop:
				// Random.Range with int bounds excludes the upper bound, so any clip in the array
				// can be picked.
				targetClipToPlay = dropClips[Random.Range(0, dropClips.Length)];
				break;
				
			case BarrierSoundFX.Hit:
				targetClipToPlay = hitClips[Random.Range(0, hitClips.Length)];
				break;
				
			case BarrierSoundFX.Restore:
				targetClipToPlay = restoreClips[Random.Range(0, restoreClips.Length)];
				break;
		}
		
		barrierAS.clip = targetClipToPlay;
		barrierAS.Play();
	}
	
	#endregion
	
	
	#region Touch Events
	
	void OnEnable ()
	{
		EasyButton.On_ButtonDown += On_ButtonDown;
		EasyButton.On_ButtonUp += On_ButtonUp;
		EasyTouch.On_TouchUp += On_TouchUp;
	}
	
	void OnDisable ()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
		EasyButton.On_ButtonUp -= On_ButtonUp;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}
	
	void OnDestroy ()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
		EasyButton.On_ButtonUp -= On_ButtonUp;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}
	
	void On_ButtonDown(string buttonName)
	{
		// Repair can start only inside the repair area, with at least one piece down and no repair
		// already running.
		if (buttonName == "RepairButton" && isInRepairArea && barrierIndex > -1 && !isRepairing)
		{
			ToggleRepair(true);
		}
	}
	
	void On_ButtonUp(string buttonName)
	{
		if (buttonName == "RepairButton")
		{
			ToggleRepair(false);
		}
	}
	
	void On_TouchUp(Gesture g)
	{
	}
	
	#endregion
	
	
	public string Serialize ()
	{
		StringBuilder builder = new StringBuilder();
		
		// Produces <data><health>N</health></data>, the shape DeSerialize reads back.
		builder.Append("<data>");
		
		builder.Append("<health>" + barrierHealth + "</health>");
		
		builder.Append("</data>");
		
		return builder.ToString();
	}

	public void DeSerialize (string data)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(data);

		// Goes through SetBarrierHealth without fromNetwork, so loaded health also moves pieces
		// and is synced.
		SetBarrierHealth(float.Parse(doc.DocumentElement.SelectSingleNode("health").InnerText));
	}

	Vector3 StrToVec3 (string data)
	{
		// Expects three comma-separated floats, such as "1,2.5,0".
		string[] parts = data.Split(new char[] {','});
		Vector3 output = new Vector3(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]));
		return output;
	}

	/// <summary>
	/// Linear search that returns the first manager whose barrierId matches, or null when none
	/// does.
	/// </summary>
	public static BarrierManager GetBarrierById (BarrierManager[] barriers, int id)
	{
		for (int i = 0; i < barriers.Length; i++)
		{
			if (barriers[i].barrierId == id)
			{
				return barriers[i];
			}
		}
		return null;
	}
}
