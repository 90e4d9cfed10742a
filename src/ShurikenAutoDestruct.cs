using UnityEngine;

public class ShurikenAutoDestruct : MonoBehaviour
{
	private ParticleSystem ps;
	
	// Use this for initialization
	public void Start()
	{
		ps = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	public void Update()
	{
		// Destroys the object once every particle has died; without a ParticleSystem it is never
		// destroyed.
		if (ps && !ps.IsAlive())
		{
			Destroy(gameObject);
		}
	}
}
