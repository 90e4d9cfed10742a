using UnityEngine;

// The zombie prefabs of Strings.ZombiePrefabNames (boss: ZombieBossPrefabNames), with the field
// values their inspectors would hold. A boss is half as large again, slower and hits harder. The head
// collider sits above the body's, so a shot at the head hits it first. The death ragdoll has the same
// body parts, which CreateRagdoll matches by name.
public static class ZombiePrefabs
{
	public static GameObject Build(string name, bool boss)
	{
		float size = boss ? 1.5f : 1f;
		GameObject g = Engine.Prefab(name);
		g.tag = Strings.TagZombie;
		g.AddComponent<PhotonView>();
		g.AddComponent<Animator>();
		g.AddComponent<AudioSource>();
		g.AddComponent<AnimEvents>().scream = Art.Clip("scream");
		g.AddComponent<NavMeshAgent>().speed = boss ? 2.5f : 3f;

		Body(g, size);

		NetworkZombie z = g.AddComponent<NetworkZombie>();
		z.isBoss = boss;
		z.damage = boss ? 25f : 10f;
		z.attackDistance = 2.5f * size;
		z.blood = Blood();
		z.deathPrefab = Ragdoll(size);
		z.attackClip = Art.Clip("attackClip");
		z.deathClip = Art.Clip("deathClip");
		return g;
	}

	// The hit zones, named after the body's bones; WeaponBehavior passes the name on as the hit limb.
	static Collider[] Body(GameObject g, float size)
	{
		CapsuleCollider body = Part(g, "mixamorig:Spine2", 0.75f * size).AddComponent<CapsuleCollider>();
		body.radius = 0.4f * size;
		body.height = 1.5f * size;
		SphereCollider head = Part(g, "BodyPartHead", 1.65f * size).AddComponent<SphereCollider>();
		head.radius = 0.15f * size;
		return new Collider[] { body, head };
	}

	static GameObject Part(GameObject g, string name, float height)
	{
		GameObject part = new GameObject(name);
		part.transform.parent = g.transform;
		part.transform.localPosition = new Vector3(0f, height, 0f);
		return part;
	}

	// The stand-in's bodies do not fall, so the ragdoll stands where the zombie died: on the Ignore
	// Raycast layer it does not stop the bullets aimed at the zombies behind it.
	static GameObject Ragdoll(float size)
	{
		GameObject g = Engine.Prefab("ZombieRagdoll");
		g.AddComponent<AudioSource>();
		CreateRagdoll r = g.AddComponent<CreateRagdoll>();
		r.deathClips = new AudioClip[] { Art.Clip("deathClips0"), Art.Clip("deathClips1") };
		r.dissovleMaterial = Art.Mat("dissovleMaterial");
		foreach (Collider c in Body(g, size))
		{
			c.gameObject.layer = PlayerPrefab.IgnoreRaycastLayer;
			c.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		}
		return g;
	}

	static GameObject Blood()
	{
		GameObject g = Engine.Prefab("ZombieBlood");
		g.AddComponent<ParticleSystem>();
		g.AddComponent<ShurikenAutoDestruct>();
		return g;
	}
}
