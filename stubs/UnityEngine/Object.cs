// Stand-in for Unity's Object (UnityEngine): ids, names, destroyed-equals-null, Destroy, Instantiate, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		string objName = "";

		public string name
		{
			get { var c = this as Component; return c != null && (object)c.gameObject != null ? c.gameObject.name : objName; }
			set { var c = this as Component; if (c != null && (object)c.gameObject != null) c.gameObject.name = value; else objName = value; }
		}

		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object o) { var other = o as Object; return (o == null || (object)other != null) && this == other; }

		internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool la = Alive(a), lb = Alive(b); return la && lb ? ReferenceEquals(a, b) : la == lb; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t) { if (Alive(o)) Engine.DestroyLater(o, t); }
		public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }

		public static void DontDestroyOnLoad(Object o)
		{
			var c = o as Component;
			var g = c != null ? c.gameObject : o as GameObject;
			if (g != null) g.transform.root.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return Find<T>(true).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Find<T>(false).ToArray(); }
		public static Object FindObjectOfType(Type t) { return FindObjectsOfType(t).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type t) { return Find<Object>(false).Where(t.IsInstanceOfType).ToArray(); }

		static List<T> Find<T>(bool first) where T : Object
		{
			var list = new List<T>();
			var all = Engine.objects;
			for (int i = 0; i < all.Count && !(first && list.Count > 0); i++)
			{
				var g = all[i];
				if (g.destroyed || !g.activeInHierarchy) continue;
				if (g is T) list.Add((T)(Object)g);
				var cs = g.components;
				for (int j = 0; j < cs.Count; j++) if (cs[j] is T) list.Add((T)(Object)cs[j]);
			}
			return list;
		}

		public static Object Instantiate(Object original) { return Copy(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Copy(original, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Copy(original, false, Vector3.zero, Quaternion.identity); }

		static Object Copy(Object original, bool place, Vector3 pos, Quaternion rot)
		{
			var comp = original as Component;
			var go = comp != null ? comp.gameObject : original as GameObject;
			if (go == null)
			{
				// Anything that is neither a GameObject nor a Component is cloned member by
				// member, so arrays, lists and other reference fields stay shared with the
				// original; Unity's Instantiate copies serialized fields by value instead.
				var o = (Object)original.MemberwiseClone();
				o.id = ++nextId;
				o.objName = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<object, object>(RefEq.I);
			var pairs = new List<Component>();
			GameObject copy;
			Engine.buildDepth++;
			try
			{
				copy = CopyTree(go, null, map, pairs);
				foreach (var c in pairs)
				{
					var n = (Component)map[c];
					CopyFields(c, n, map);
					var b = c as Behaviour;
					if (b != null) ((Behaviour)n).on = b.on;
				}
				copy.name = go.name + "(Clone)";
				copy.transform.position = place ? pos : go.transform.position;
				copy.transform.rotation = place ? rot : go.transform.rotation;
			}
			finally { Engine.buildDepth--; }
			Engine.FlushPending();
			return comp != null ? (Object)map[comp] : copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> pairs)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			g.active = src.active;
			var t = g.transform;
			map[src] = g;
			map[src.transform] = t;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (parent != null) t.SetParent(parent, false);
			foreach (var c in src.components)
				if (!(c is Transform)) { map[c] = g.AddComponent(c.GetType()); pairs.Add(c); }
			foreach (var ch in src.transform.children) CopyTree(ch.gameObject, t, map, pairs);
			return g;
		}

		static void CopyFields(object s, object d, Dictionary<object, object> map)
		{
			// Copies every instance field declared below the engine base types, private and
			// unserialized ones included, while Unity's Instantiate copies only serialized fields
			// and leaves the rest at the values a new instance gets.
			for (var t = s.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(d, CopyValue(f.GetValue(s), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
			object m;
			if (map.TryGetValue(v, out m)) return m;
			if (v is Object) return v;
			var ty = v.GetType();
			var a = v as Array;
			if (a != null)
			{
				var n = (Array)a.Clone();
				map[v] = n;
				if (a.Rank == 1 && !ty.GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (ty.IsGenericType)
			{
				var def = ty.GetGenericTypeDefinition();
				if (def == typeof(List<>))
				{
					var l = (IList)Activator.CreateInstance(ty);
					map[v] = l;
					foreach (var e in (IList)v) l.Add(CopyValue(e, map));
					return l;
				}
				// Dictionary and HashSet fields get a new collection holding the same entries;
				// Unity does not serialize these types, so its copy does not take their contents
				// from the original.
				if (def == typeof(Dictionary<,>) || def == typeof(HashSet<>)) return map[v] = Activator.CreateInstance(ty, v);
			}
			if (ty.IsSerializable && ty.Assembly != typeof(object).Assembly)
			{
				var n = FormatterServices.GetUninitializedObject(ty);
				map[v] = n;
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}

		class RefEq : IEqualityComparer<object>
		{
			public static readonly RefEq I = new RefEq();
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}
