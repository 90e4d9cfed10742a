/*
 * Attached to a camera, this sweeps rays across the camera's view every frame. It records the
 * instance IDs of objects with a Renderer that the rays reach, and clears their textures the first
 * time each is seen. Pressing F2 writes the IDs of every MeshRenderer object that has a Collider
 * but was never hit to ObjectsToDelete.txt under the data path, separated by commas. The
 * visibleObjects list is the only state, and it keeps growing for the whole session.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections.Generic;

public class VisibilityCheck : MonoBehaviour
{
	
	private Camera myCamera;		
	private List<int> visibleObjects = new List<int>();
	
	void Awake()
	{		
		myCamera = GetComponent<Camera>();
		// The far plane also caps ray length in Update, so objects farther than 55 units are never
		// recorded.
		myCamera.farClipPlane = 55F;
		RenderSettings.ambientLight = Color.black;
	}
	
	void Update()
	{
		if(myCamera != null)
		{
			float fov = myCamera.fieldOfView;
			float farPlane = myCamera.farClipPlane;
			Transform tr = transform;
			
			// Both axes step by two degrees across the vertical field of view, so a 60° view casts
			// 30 × 30 = 900 rays each frame.
			for(float x = -fov / 2; x < fov / 2; x+=2)
			{
				for(float y = -fov / 2; y < fov / 2; y+=2)
				{
					Quaternion r = Quaternion.Euler(y, x, 0);
					Ray ray = new Ray(tr.position, (r * tr.forward).normalized);
					RaycastHit[] raycast = Physics.RaycastAll(ray, farPlane);
					if(raycast.Length > 0)
					{
						Vector3 p = Vector3.zero;
						foreach(RaycastHit rh in raycast)
						{
							if(rh.transform.GetComponent<Renderer>())
							{
								bool transparent = false;
								Material[] mats = rh.transform.GetComponent<Renderer>().sharedMaterials;
								for(int i = 0; i < mats.Length; i++)
								{
									string shaderName = mats[i].shader.name;
									// A material counts as see-through if its shader name contains
									// either word. The ray then moves on to later hits, and it
									// stops at the first renderer with no such material.
									transparent = shaderName.Contains("Transparent") || shaderName.Contains("Particle");
									if(transparent) break;
								}
								int id = rh.collider.gameObject.GetInstanceID();
								if(!visibleObjects.Contains(id))
								{
									visibleObjects.Add(id);	
									for(int j = 0; j < rh.transform.GetComponent<Renderer>().materials.Length; j++)
									{
										// Writing through materials changes the renderer's own
										// material instances, not the shared assets.
										rh.transform.GetComponent<Renderer>().materials[j].mainTexture = null;
										
									}
								}
								p = rh.point;
								if(!transparent) break;
							}
						}
						
						// If no hit has a Renderer, p stays at zero and the debug line runs to the
						// world origin.
						Debug.DrawLine(tr.position, p, Color.green);
					}
				}
			}
		}
		
		if(Input.GetKeyDown(KeyCode.F2))
		{
			StringBuilder objectIDs = new StringBuilder();
			int iterations = 0;
			
			int id;
			MeshRenderer[] renderers = FindObjectsOfType<MeshRenderer>();
			for(int i = 0; i < renderers.Length; i++)
			{
				id = renderers[i].gameObject.GetInstanceID();
				if(!visibleObjects.Contains(id))
				{
					if(renderers[i].GetComponent<Collider>() != null)
					{
						if(iterations > 0)
						{
							objectIDs.Append(",");
						}
						objectIDs.Append(id);
						iterations++;
					}
				}
			}
			
			Debug.Log(iterations + " Objects Collected...");
			File.WriteAllText(Path.Combine(Application.dataPath, "ObjectsToDelete.txt"), objectIDs.ToString());
		}
	}
}
