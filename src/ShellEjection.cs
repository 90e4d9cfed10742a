/*
 * On start, runs a coroutine that adds frame time toward randomly chosen bounce intervals, plays
 * one random shell sound when the first interval elapses, and destroys the object once four
 * intervals have passed.
 */
using UnityEngine;
using System.Collections;

public class ShellEjection : MonoBehaviour {

	[HideInInspector] public GameObject gunObj;
	
	public AudioClip[] shellSounds;

	private Transform myTransform;

	private int numberOfBounces;
	/// <summary>
	/// Four intervals of 0.1 to 0.3 seconds give a lifetime of roughly 0.4 to 1.2 seconds.
	/// </summary>
	private int numberOfBouncesMax = 4;
	private float bounceInterval;
	private float bounceIntervalMin = 0.1f;
	private float bounceIntervalMax = 0.3f;

	private float bounceTimer;
	/// <summary>
	/// Cleared after the first interval, so each shell plays at most one sound.
	/// </summary>
	private bool soundState = true;

	void Start () {
		StartCoroutine(Kill());
	}
	
	IEnumerator Kill () {

		bounceInterval = Random.Range(bounceIntervalMin, bounceIntervalMax);
	
		while(numberOfBounces < numberOfBouncesMax) {
		
			bounceTimer += Time.deltaTime;
			
			if(bounceTimer >= bounceInterval) {
			
				if(soundState) {
					if(shellSounds.Length > 0) LevelManager.PlayClipAtPoint(shellSounds[Random.Range(0, shellSounds.Length)], transform.position, 0.75f);
					soundState = false;
				}
			
				bounceTimer = 0;
				bounceInterval = Random.Range(bounceIntervalMin, bounceIntervalMax);
				numberOfBounces++;
			}
			
			yield return null;
		}
	
		GameObject.Destroy(gameObject);
	}
}
