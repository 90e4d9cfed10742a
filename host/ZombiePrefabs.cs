using UnityEngine;

// The zombie prefabs of Strings.ZombiePrefabNames (boss: ZombieBossPrefabNames), with the field
// values their inspectors would hold. A boss is half as large again, slower and hits harder. The head
// collider sits above the body's, so a shot at the head hits it first.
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

		CapsuleCollider body = g.AddComponent<CapsuleCollider>();
		body.center = new Vector3(0f, 0.75f * size, 0f);
		body.radius = 0.4f * size;
		body.height = 1.5f * size;

		GameObject head = new GameObject("BodyPartHead");
		head.transform.parent = g.transform;
		head.transform.localPosition = new Vector3(0f, 1.65f * size, 0f);
		head.AddComponent<SphereCollider>().radius = 0.15f * size;

		NetworkZombie z = g.AddComponent<NetworkZombie>();
		z.isBoss = boss;
		z.damage = boss ? 25f : 10f;
		z.attackDistance = 2.5f * size;
		z.blood = Blood();
		z.attackClip = Art.Clip("attackClip");
		z.deathClip = Art.Clip("deathClip");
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
