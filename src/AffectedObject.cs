/*
 * Groups a game object with one renderer and a material array.
 */
using UnityEngine;

public class AffectedObject
{
	public GameObject g;
	public Renderer r;
	public Material[] m;
}
