/*
 * Turns this object about its up axis by -rotateSpeed degrees per second.
 */
using UnityEngine;

public class GunContainerRotator : MonoBehaviour
{
	public float rotateSpeed = 10.0f;

	void Start ()
	{
	    
	}
	
	void Update ()
	{
	    transform.Rotate(Vector3.up, Time.deltaTime * -rotateSpeed);
	}
}
