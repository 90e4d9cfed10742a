// Stand-in for Unity's Animator and NavMeshAgent (UnityEngine): parameters are kept without clips; agents walk straight to their destination.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		Dictionary<int, object> values = new Dictionary<int, object>();
		int ownerId;

		public bool isInitialized { get { return true; } }
		public float speed { get; set; } = 1f;

		public static int StringToHash(string name) // stand-in only
		{
			return (int)(Texture2D.Crc32(Encoding.UTF8.GetBytes(name), 0xFFFFFFFF, 0) ^ 0xFFFFFFFF);
		}

		/// <summary>
		/// Does nothing here, whereas Unity's version moves the current state to the given
		/// normalized time.
		/// </summary>
		public void ForceStateNormalizedTime(float normalizedTime) { }

		public void SetFloat(string name, float value) { Set(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Set(id, value); }
		public float GetFloat(string name) { return Get(StringToHash(name), 0f); }
		public float GetFloat(int id) { return Get(id, 0f); }
		public void SetInteger(string name, int value) { Set(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Set(id, value); }
		public int GetInteger(string name) { return Get(StringToHash(name), 0); } // stand-in only
		public int GetInteger(int id) { return Get(id, 0); } // stand-in only
		public void SetBool(string name, bool value) { Set(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Set(id, value); }
		public bool GetBool(string name) { return Get(StringToHash(name), false); }
		public bool GetBool(int id) { return Get(id, false); }
		/// <summary>
		/// A trigger is stored as a bool that stays true, because no state machine runs here to
		/// consume it the way Unity's transitions do.
		/// </summary>
		public void SetTrigger(string name) { Set(StringToHash(name), true); }
		public void SetTrigger(int id) { Set(id, true); }

		// A copied Animator (Instantiate) gets its own parameters on its first write.
		void Set(int id, object value)
		{
			if (ownerId != GetInstanceID())
			{
				values = new Dictionary<int, object>(values);
				ownerId = GetInstanceID();
			}
			values[id] = value;
		}

		T Get<T>(int id, T none)
		{
			object v;
			return values.TryGetValue(id, out v) && v is T ? (T)v : none;
		}
	}

	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshAgent : Behaviour
	{
		bool hasPath;

		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; } // stand-in only
		public Vector3 destination { get; private set; } // stand-in only
		public Vector3 velocity { get; private set; } // stand-in only
		public float remainingDistance { get; private set; } // stand-in only
		bool isStopped;
		/// <summary>
		/// This is always PathComplete, and SetDestination always returns true whatever the target,
		/// whereas Unity reports partial or invalid paths.
		/// </summary>
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
		public bool isOnNavMesh { get { return true; } } // stand-in only

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			hasPath = true;
			remainingDistance = Vector3.Distance(transform.position, target);
			return true;
		}

		public void Stop()
		{
			isStopped = true;
			velocity = Vector3.zero;
		}

		public void Resume()
		{
			isStopped = false;
		}

		void Update()
		{
			if (!hasPath)
			{
				return;
			}
			Vector3 to = destination - transform.position;
			remainingDistance = to.magnitude;
			if (isStopped || remainingDistance <= stoppingDistance || remainingDistance < 1e-4f)
			{
				velocity = Vector3.zero;
				return;
			}
			float step = Mathf.Min(speed * Time.deltaTime, remainingDistance - stoppingDistance);
			Vector3 dir = to / remainingDistance;
			transform.position = transform.position + dir * step;
			remainingDistance -= step;
			velocity = Time.deltaTime > 0f ? dir * speed : Vector3.zero;
			if (dir.x != 0f || dir.z != 0f)
			{
				transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.z));
			}
		}
	}
}
