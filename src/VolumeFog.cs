/*
 * Scrolls the texture of this renderer's own material along slow sine and cosine curves. Each
 * object gets a random phase, so instances drift out of step.
 */
using UnityEngine;

public class VolumeFog : MonoBehaviour
{
	private Material mat;
	
	private float fluc;
	
	private void Start()
	{
		mat = GetComponent<Renderer>().material;
		fluc = Random.Range(0.0f, 3.14f);
	}
	
	private void Update()
	{
		mat.mainTextureOffset = new Vector2(Mathf.Sin(Time.time / 21.0f + fluc), Mathf.Cos(Time.time / 17.0f + fluc));
	}
}
