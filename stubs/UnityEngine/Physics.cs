// Stand-in for Unity's physics (UnityEngine): colliders with world bounds, raycasts, trigger enter/exit; bodies do not move.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public virtual Bounds bounds { get { return WorldBox(transform, Vector3.zero, Vector3.one); } }

		internal bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }

		// Distance along the ray to where it enters the collider, or -1 (also when the ray starts inside).
		internal virtual float Cast(Vector3 origin, Vector3 dir)
		{
			Bounds b = bounds;
			Vector3 min = b.min, max = b.max;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = At(origin, i), d = At(dir, i), lo = At(min, i), hi = At(max, i);
				if (Mathf.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi)
					{
						return -1f;
					}
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return near <= far && near >= 0f ? near : -1f;
		}

		// World axis-aligned box of a local box (center, size) under the transform's rotation and scale.
		internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 s = t.lossyScale;
			Quaternion r = t.rotation;
			Vector3 ex = Abs(r * new Vector3(size.x * s.x * 0.5f, 0f, 0f)) + Abs(r * new Vector3(0f, size.y * s.y * 0.5f, 0f)) + Abs(r * new Vector3(0f, 0f, size.z * s.z * 0.5f));
			return new Bounds(t.TransformPoint(center), ex * 2f);
		}

		internal static float At(Vector3 v, int i)
		{
			return i == 0 ? v.x : i == 1 ? v.y : v.z;
		}

		static Vector3 Abs(Vector3 v)
		{
			return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds { get { return WorldBox(transform, center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius)); } }

		internal override float Cast(Vector3 origin, Vector3 dir)
		{
			Vector3 m = origin - transform.TransformPoint(center);
			float r = WorldRadius, b = m.x * dir.x + m.y * dir.y + m.z * dir.z, c = m.sqrMagnitude - r * r;
			float disc = b * b - c;
			if (c <= 0f || disc < 0f)
			{
				return -1f;
			}
			float t = -b - Mathf.Sqrt(disc);
			return t >= 0f ? t : -1f;
		}
	}

	// Upright (Y axis) capsule; raycasts test its bounds.
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		public override Bounds bounds { get { return WorldBox(transform, center, new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius)); } }
	}

	// No mesh data: a unit box around the transform, as for a primitive cube.
	public class MeshCollider : Collider { }

	public class Collider2D : Behaviour
	{
		/// <summary>
		/// Bounds here is a unit box around the transform whatever the shape, while Unity's
		/// Collider2D reports the bounds of its actual shape.
		/// </summary>
		public Bounds bounds { get { return Collider.WorldBox(transform, Vector3.zero, Vector3.one); } }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }

		/// <summary>
		/// AddForce and AddTorque have empty bodies here, so nothing moves; in Unity they change
		/// the body's velocity or spin on the next physics step.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { }

		public void AddTorque(Vector3 torque, ForceMode mode) { }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; } // stand-in only
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }

		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		static readonly bool[,] ignored = new bool[32, 32];
		static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignored[layer1, layer2] = ignore;
			ignored[layer2, layer1] = ignore;
		}

		internal static void Reset()
		{
			Array.Clear(ignored, 0, ignored.Length);
			touching.Clear();
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) // stand-in only
		{
			return ignored[layer1, layer2];
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = Cast(origin, direction, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		// Every hit, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, maxDistance, layerMask).ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, maxDistance, layerMask).ToArray();
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
			{
				return hits;
			}
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				float t = c.Cast(origin, dir);
				if (t >= 0f && t <= maxDistance)
				{
					Vector3 p = origin + dir * t;
					hits.Add(new RaycastHit { collider = c, point = p, distance = t, normal = Normal(c, p) });
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		static Vector3 Normal(Collider c, Vector3 p)
		{
			Bounds b = c.bounds;
			if (c is SphereCollider)
			{
				return (p - b.center).normalized;
			}
			// The normal points along the world axis on which the hit lies furthest out relative
			// to the world bounds, so on a rotated box or a capsule it differs from the surface
			// normal Unity returns.
			Vector3 d = p - b.center, e = b.extents;
			int axis = 0;
			float best = -1f;
			for (int i = 0; i < 3; i++)
			{
				float f = Collider.At(e, i) > 0f ? Mathf.Abs(Collider.At(d, i)) / Collider.At(e, i) : 0f;
				if (f > best)
				{
					best = f;
					axis = i;
				}
			}
			float sign = Mathf.Sign(Collider.At(d, axis));
			return axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
		}

		// Called by the engine after each FixedUpdate step: trigger enter/exit for overlapping pairs.
		internal static void Step()
		{
			Collider[] all = Object.FindObjectsOfType<Collider>();
			var live = new List<Collider>();
			var box = new List<Bounds>();
			foreach (Collider c in all)
			{
				if (c.Live)
				{
					live.Add(c);
					box.Add(c.bounds);
				}
			}
			var now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					// Pairs are tested by world bounding boxes only and need no Rigidbody, while
					// Unity tests the real shapes and needs a Rigidbody on one side; Unity also
					// sends OnTriggerStay and collision messages, which this step never sends.
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && !ignored[a.gameObject.layer, b.gameObject.layer] && box[i].Intersects(box[j]))
					{
						int ia = a.GetInstanceID(), ib = b.GetInstanceID();
						now[ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia] = new[] { a, b };
					}
				}
			}
			var old = touching;
			touching = now;
			foreach (var pair in now)
			{
				if (!old.ContainsKey(pair.Key))
				{
					Send("OnTriggerEnter", pair.Value);
				}
			}
			foreach (var pair in old)
			{
				if (!now.ContainsKey(pair.Key) && pair.Value[0].Live && pair.Value[1].Live)
				{
					Send("OnTriggerExit", pair.Value);
				}
			}
		}

		// Like Unity's collision messages: to every Behaviour of the object (enabled or not), no "no receiver" log.
		static void Send(string message, Collider[] pair)
		{
			for (int k = 0; k < 2; k++)
			{
				if (!pair[0].Live || !pair[1].Live)
				{
					return;
				}
				foreach (Component c in pair[k].gameObject.components.ToArray())
				{
					MethodInfo m = c is Behaviour ? Handler(c.GetType(), message) : null;
					if (m != null)
					{
						try
						{
							m.Invoke(c, new object[] { pair[1 - k] });
						}
						catch (Exception e)
						{
							Engine.LogException(e);
						}
					}
				}
			}
		}

		static readonly Dictionary<string, MethodInfo> handlers = new Dictionary<string, MethodInfo>();

		static MethodInfo Handler(Type type, string message)
		{
			string key = type.FullName + ":" + message;
			MethodInfo found;
			if (!handlers.TryGetValue(key, out found))
			{
				for (Type t = type; t != null && found == null; t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						ParameterInfo[] ps = m.GetParameters();
						if (m.Name == message && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(typeof(Collider)))
						{
							found = m;
						}
					}
				}
				handlers[key] = found;
			}
			return found;
		}
	}
}
