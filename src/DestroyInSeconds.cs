using UnityEngine;

public class DestroyInSeconds : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Removes the object one second after it starts.
		Destroy(gameObject,1f);
	}
}
