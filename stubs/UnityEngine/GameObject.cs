// Stand-in for Unity's GameObject (UnityEngine): a named, tagged, activatable holder of components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, isAsset, keep;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get
			{
				for (var t = transform; (object)t != null; t = t.p) if (!t.gameObject.active) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c;
			Engine.adding = this;
			try { c = (Component)Activator.CreateInstance(type, true); }
			finally { Engine.adding = null; }
			c.gameObject = this;
			components.Add(c);
			if (!isAsset) Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			for (int i = 0; i < components.Count; i++) if (components[i] is T) return (T)(object)components[i];
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			for (int i = 0; i < components.Count; i++) if (type.IsInstanceOfType(components[i])) return components[i];
			return null;
		}

		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject g, bool all, List<T> list)
		{
			if (!all && !g.activeInHierarchy) return;
			list.AddRange(g.components.OfType<T>());
			foreach (var ch in g.transform.children) Collect(ch.gameObject, all, list);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				var c = t.gameObject.GetComponents<T>();
				if (c.Length > 0) return c[0];
			}
			return default(T);
		}

		public void SendMessage(string message) { Engine.SendMessage(this, message, null); }
		public void SendMessage(string message, object value) { Engine.SendMessage(this, message, value); }
		public bool CompareTag(string t) { return tag == t; }

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var g in Engine.Live())
				{
					if (g.transform.parent != null || g.name != parts[0]) continue;
					var t = parts.Length > 1 ? g.transform.Find(parts[1]) : g.transform;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from FindWithTag; Unity
		/// throws a UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Live().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

		/// <summary>
		/// Every primitive gets a BoxCollider and a MeshRenderer and no MeshFilter; Unity gives
		/// each shape a MeshFilter and its own collider, such as a SphereCollider for a sphere.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var g = new GameObject(type.ToString());
			g.AddComponent<BoxCollider>();
			g.AddComponent<MeshRenderer>();
			return g;
		}
	}
}
