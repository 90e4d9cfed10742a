/*
 * Receives animation events; only Scream acts, playing its clip after 1 − Time.timeScale seconds,
 * e.g. 0.5 s at half speed.
 */
using UnityEngine;

public class AnimEvents : MonoBehaviour {

	public AudioClip scream;

	void ClimbTopCheck() {
	}

	void ClifCheck() {
	}
	
	void JumpInTheAir(int addForce) {
	}

	void Scream() {
		GetComponent<AudioSource>().clip = scream; 
		GetComponent<AudioSource>().PlayDelayed(1 - Time.timeScale);

	}
	void AttackPlayer(int force) {
	}
	
	void DeathAnimFinish() {
	}
}
