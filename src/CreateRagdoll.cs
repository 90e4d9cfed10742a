/*
 * Turns a spawned ragdoll copy into a dying body. Instantiate optionally applies an outfit.
 * Ragdollize poses each collider bone to match the same-named bone on targetCharacter, makes it
 * dynamic and kicks the hit limb. A random death clip then plays, and the object is destroyed
 * after 6 seconds. Dissolve fades it over those last 2 seconds, and OnDestroy frees its material
 * copies.
 */
using UnityEngine;
using System;
using System.Collections;

public class CreateRagdoll : MonoBehaviour {

	private AudioSource ragdollAS;

	public bool isSwat;
	public AudioClip[] deathClips;

	public Vector3 hitDirection = Vector3.forward;
	public Transform targetCharacter;
	public string hitLimb;
	public int force;
	
	public Material[] outfits;
	public SkinnedMeshRenderer[] meshRenderers; //tshirt jeans pants head body
	public Material dissovleMaterial;
	private Material[] dissolveMaterials;
	private void Ragdollize () {

		if(targetCharacter != null) {
			Collider[] colliders = GetComponentsInChildren<Collider>();
			foreach(Collider collider in colliders) {
				Transform t = collider.transform;
				Transform currentTransform = FindChildInChildren(targetCharacter, t.name);
				t.position = currentTransform.position;
				t.rotation = currentTransform.rotation;
				t.GetComponent<Rigidbody>().isKinematic = false;
				t.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
				t.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
			}
		
			Rigidbody hitRigidbody = null;
			
			// An unknown or missing limb falls back to a spine bone chosen by isSwat. The impulse
			// is hitDirection × force × 2.75, e.g. force 10 gives 27.5.
			if(hitLimb != null && FindChildInChildren(transform, hitLimb) != null) {
				hitRigidbody = FindChildInChildren(transform, hitLimb).GetComponent<Rigidbody>();
			}
			
			if(hitRigidbody == null) {
				if(isSwat) {
					hitRigidbody = FindChildInChildren(transform, "mixamorig:Spine1").GetComponent<Rigidbody>();
				} else {
					hitRigidbody = FindChildInChildren(transform, "mixamorig:Spine2").GetComponent<Rigidbody>();
				}
			}
		
			hitRigidbody.AddForce(hitDirection * force * 2.75f, ForceMode.Impulse);

		}
		
	}
	
	/// <summary>
	/// Returns parent if its name matches, else the first same-named transform under it, or null.
	/// </summary>
	private Transform FindChildInChildren(Transform parent, string name) {
		if(parent.name == name) {
			return parent;
		} else {
			Transform[] children = parent.GetComponentsInChildren<Transform>();
			foreach(Transform c in children) {
				if(c.name == name) {
					return c;
				}
			}
		}
		return null;
	}

	public void Instantiate(int outfit = -1, int flag = 0) {

		if(outfit != -1) {
			SetOutfit(outfit, flag);
		}
		
		ragdollAS = GetComponent<AudioSource>();
		Ragdollize ();
		
		// Integer Random.Range excludes the upper bound, so any clip index can be picked.
		ragdollAS.clip = deathClips[(UnityEngine.Random.Range(0,deathClips.Length))];
		ragdollAS.Play ();
		
		Destroy(gameObject,6f);

		StartCoroutine(Dissolve());
	}

	IEnumerator Dissolve() {
		yield return new WaitForSeconds(4);

		Renderer[] rs = GetComponentsInChildren<Renderer>();
		Material[] mats = new Material[rs.Length];
		dissolveMaterials = mats;
		int i = 0;
		// One random offset is shared by all renderers so every part dissolves in the same
		// pattern.
		Vector2 o = new Vector2(UnityEngine.Random.Range(0.0f,1.0f),UnityEngine.Random.Range(0.0f,1.0f));

		foreach(Renderer r in rs) {
			// A Material argument resolves to UnityEngine.Object.Instantiate, not this class's
			// Instantiate(int,int). Each renderer gets its own copy that keeps its texture and
			// colour.
			Material nm = Instantiate(dissovleMaterial);
			nm.mainTexture = r.material.mainTexture;
			nm.color = r.material.color;
			nm.SetTextureOffset("_DissolveTex",o);

			r.material = nm;
			mats[i] = nm;

			i++;
		}

		float t = 0;
		bool noShadow = false;
		// _Phase falls from 1 to 0 over 2 seconds, e.g. 0.5 at t = 1. Shadows switch off once t
		// passes 1.5.
		while(t < 2) {
			foreach(Material mat in mats) {
				mat.SetFloat("_Phase",(2-t)/2);
			}

			t += Time.deltaTime;

			if(t > 1.5f && !noShadow) {
				foreach(Renderer r in rs) {
					r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				}	
				noShadow = true;
			}

			yield return null;
		}
	}

	void OnDestroy() {
		if(dissolveMaterials != null) {
			foreach(Material mat in dissolveMaterials) {
				Destroy(mat);
			}
		}
	}

	public void SetOutfit(int outfit, int f) {
		for( int i = 0; i < 5;i++ ) {
			meshRenderers[i].material = outfits[outfit];
			meshRenderers[i].materials[1].SetTextureOffset("_MainTex",Utility.GetFlagOffset(f));
		}
	}
}
