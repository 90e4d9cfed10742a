// Stand-in only: drives the engine stand-in (frame loop, messages, coroutines, scenes, destroy, log), the work Unity's player loop does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each Frame advances game time by exactly this times Time.timeScale and realtime by
		/// exactly this, whereas Unity measures each frame's real duration.
		/// </summary>
		internal const double FrameDt = 1.0 / 60;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static GameObject adding;
		internal static int buildDepth, frameCount;
		internal static double time, realtime, fixedTime, levelStart;
		internal static bool inFrame, inFixed, loading;
		static readonly List<Component> pending = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		static readonly List<KeyValuePair<string, bool>> loads = new List<KeyValuePair<string, bool>>();
		static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly string[] loop = { "Start", "FixedUpdate", "Update", "LateUpdate", "OnGUI" };
		static readonly Dictionary<(Type, string), MethodInfo> calls = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<(Type, string), MethodInfo[]> overloads = new Dictionary<(Type, string), MethodInfo[]>();

		public static event Action<string> Logged;
		public static bool QuitRequested;

		public static void Log(string line) { var h = Logged; if (h != null) h(line); }
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static bool HasScene(string name) { return scenes.ContainsKey(name); }

		public static void Reset()
		{
			foreach (var g in objects) Kill(g, false);
			objects.Clear(); pending.Clear(); coroutines.Clear(); doomed.Clear(); loads.Clear(); asyncOps.Clear();
			time = realtime = fixedTime = levelStart = 0;
			frameCount = buildDepth = 0;
			inFrame = inFixed = loading = QuitRequested = false;
			Time.timeScale = 1;
			Application.loadedLevelName = "";
			Input.Reset();
			AudioListener.pause = false;
			AudioListener.volume = 1;
			Physics.Reset();
			GUI.Reset();
			Microphone.Reset();
		}

		public static GameObject Prefab(string name)
		{
			var g = new GameObject(name);
			MakeAsset(g);
			return g;
		}

		public static void Run(float seconds)
		{
			// Frames are counted rather than timed: seconds are rounded to a whole number of 1/60
			// s frames, so Run(0.5f) runs 30 frames.
			for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Frame();
		}

		public static void Frame()
		{
			inFrame = true;
			try
			{
				Input.BeginFrame();
				FlushPending();
				foreach (var b in Behaviours(-1))
					if (!b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled)
					{
						b.started = true;
						if (Calls(b)[0] != null) Run(b, Calls(b)[0]);
					}
				inFixed = true;
				// FixedUpdate and the physics step repeat until fixed time passes game time, with
				// no cap on steps per frame like the one Unity's maximumDeltaTime sets.
				for (; fixedTime <= time + 1e-9; fixedTime += Time.fixedDeltaTime)
				{
					Pass(1);
					Guard(Physics.Step);
				}
				inFixed = false;
				Pass(2);
				RunCoroutines(false);
				Pass(3);
				Guard(GUI.BeginPass);
				// OnGUI is called once per frame here, whereas Unity calls it several times per
				// frame, once for each GUI event such as layout and repaint.
				Pass(4);
				Guard(GUI.EndPass);
				RunCoroutines(true);
				for (List<Object> due; (due = doomed.Where(d => d.Value <= time).Select(d => d.Key).ToList()).Count > 0; )
				{
					doomed.RemoveAll(d => d.Value <= time);
					foreach (var o in due) DestroyNow(o);
				}
				foreach (var op in asyncOps.ToArray())
				{
					// Progress is faked: it rises by 0.3 each frame and stops at 0.9, so with
					// allowSceneActivation left true an operation is done on its third Frame and
					// its level loads at the end of that frame.
					op.progress = Math.Min(0.9f, op.progress + 0.3f);
					if (op.progress >= 0.9f && op.allowSceneActivation)
					{
						asyncOps.Remove(op);
						op.progress = 1;
						op.isDone = true;
						loads.Add(new KeyValuePair<string, bool>(op.level, false));
					}
				}
			}
			finally { inFixed = inFrame = false; }
			ProcessLoads();
			objects.RemoveAll(g => g.destroyed);
			time += FrameDt * Time.timeScale;
			realtime += FrameDt;
			frameCount++;
		}

		public static void Broadcast(string message, params object[] args)
		{
			foreach (var g in Live().ToArray())
				if (g.activeInHierarchy)
					foreach (var b in g.components.OfType<Behaviour>().ToArray())
						if (b.on && !b.destroyed) Invoke(b, message, args);
		}

		internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed); }

		static List<Behaviour> Behaviours(int message)
		{
			var list = new List<Behaviour>();
			var all = objects;
			for (int i = 0; i < all.Count; i++)
			{
				var g = all[i];
				if (g.destroyed || !g.activeInHierarchy) continue;
				var cs = g.components;
				for (int j = 0; j < cs.Count; j++)
				{
					var b = cs[j] as Behaviour;
					if ((object)b != null && (message < 0 || Calls(b)[message] != null)) list.Add(b);
				}
			}
			return list;
		}

		static Delegate[] Calls(Component c)
		{
			return c.calls ?? (c.calls = BindAll(c));
		}

		static Delegate[] BindAll(Component c)
		{
			return Array.ConvertAll(loop, m => Bind(c, m));
		}

		static void Pass(int message)
		{
			var list = Behaviours(message);
			for (int i = 0; i < list.Count; i++)
			{
				var b = list[i];
				if (b.started && !b.destroyed && b.on && b.gameObject.activeInHierarchy) Run(b, b.calls[message]);
			}
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception ex) { LogException(ex); }
		}

		internal static void LogException(Exception ex)
		{
			if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
			var first = (ex.StackTrace ?? "").Split('\n')[0].Trim();
			// Only the exception type, the message and the first stack line are logged, whereas
			// Unity logs the full stack trace.
			Log(ex.GetType().Name + ": " + ex.Message + (first.Length > 0 ? " " + first : ""));
		}

		// Messages

		static MethodInfo Method(Type type, string name)
		{
			var key = (type, name);
			MethodInfo m;
			if (!calls.TryGetValue(key, out m)) calls[key] = m = Overloads(type, name).FirstOrDefault(x => x.GetParameters().Length == 0);
			return m;
		}

		static Delegate Bind(Component c, string name)
		{
			var m = Method(c.GetType(), name);
			if (m == null) return null;
			if (m.ReturnType == typeof(void)) return Delegate.CreateDelegate(typeof(Action), c, m);
			if (m.ReturnType == typeof(IEnumerator)) return Delegate.CreateDelegate(typeof(Func<IEnumerator>), c, m);
			return (Func<object>)(() => m.Invoke(c, null));
		}

		static MethodInfo[] Overloads(Type type, string name)
		{
			var key = (type, name);
			MethodInfo[] ms;
			if (overloads.TryGetValue(key, out ms)) return ms;
			var list = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name && !m.IsAbstract));
			return overloads[key] = list.ToArray();
		}

		internal static bool Send(Component c, string message)
		{
			var m = Method(c.GetType(), message);
			if (m == null) return false;
			try { Started(c, m.Invoke(c, null)); }
			catch (Exception ex) { LogException(ex); }
			return true;
		}

		static void Run(Component c, Delegate d)
		{
			try
			{
				var a = d as Action;
				if (a != null) a();
				else Started(c, d is Func<IEnumerator> ? ((Func<IEnumerator>)d)() : ((Func<object>)d)());
			}
			catch (Exception ex) { LogException(ex); }
		}

		static void Started(Component c, object result)
		{
			var e = result as IEnumerator;
			var m = c as MonoBehaviour;
			if (e != null && m != null) StartCoroutine(m, e);
		}

		static bool Invoke(Component c, string message, object[] args)
		{
			if (args == null || args.Length == 0) return Send(c, message);
			var m = Overloads(c.GetType(), message).FirstOrDefault(x => Fits(x.GetParameters(), args));
			if (m == null) return false;
			try { Started(c, m.Invoke(c, args)); }
			catch (Exception ex) { LogException(ex); }
			return true;
		}

		static bool Fits(ParameterInfo[] ps, object[] args)
		{
			if (ps.Length != args.Length) return false;
			for (int i = 0; i < ps.Length; i++)
				if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
			return true;
		}

		internal static void SendMessage(GameObject g, string message, object value)
		{
			if (!g.activeInHierarchy) return;
			bool found = false;
			foreach (var c in g.components.ToArray())
				found |= value != null && Invoke(c, message, new[] { value }) || Send(c, message);
			if (!found) Log("SendMessage " + message + " has no receiver!");
		}

		// Life cycle

		internal static void Wake(Component c)
		{
			if (buildDepth > 0) { if (!pending.Contains(c)) pending.Add(c); return; }
			if (c.destroyed || c.gameObject.isAsset || !c.gameObject.activeInHierarchy) return;
			bool first = !c.awoken;
			if (first) { c.awoken = true; Send(c, "Awake"); }
			var b = c as Behaviour;
			if (b != null && b.on && !b.onState && !b.destroyed && b.gameObject.activeInHierarchy) { b.onState = true; Send(b, "OnEnable"); }
			// As Unity does, a script hears OnApplicationPause(false) once it has woken.
			if (first && b != null && b.onState && !b.destroyed) Invoke(b, "OnApplicationPause", new object[] { false });
		}

		internal static void FlushPending()
		{
			while (buildDepth == 0 && pending.Count > 0)
			{
				var c = pending[0];
				pending.RemoveAt(0);
				Wake(c);
			}
		}

		static void Sleep(Component c)
		{
			var b = c as Behaviour;
			if (b != null && b.onState) { b.onState = false; Send(b, "OnDisable"); }
			var m = c as MonoBehaviour;
			if (m != null) StopAll(m);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.on) Wake(b);
			else if (b.onState) { b.onState = false; Send(b, "OnDisable"); }
		}

		internal static void ActiveChanged(GameObject g, bool on)
		{
			if (g.isAsset) return;
			foreach (var c in g.components.ToArray()) if (on) Wake(c); else Sleep(c);
			foreach (var ch in g.transform.children.ToArray()) if (ch.gameObject.active) ActiveChanged(ch.gameObject, on);
		}

		internal static void MakeAsset(GameObject g)
		{
			g.isAsset = true;
			objects.Remove(g);
			pending.RemoveAll(c => c.gameObject == g);
			foreach (var ch in g.transform.children) MakeAsset(ch.gameObject);
		}

		internal static void DestroyLater(Object o, float delay) { doomed.Add(new KeyValuePair<Object, double>(o, time + delay)); }

		internal static void DestroyNow(Object o)
		{
			if (!Object.Alive(o)) return;
			var g = o as GameObject;
			var c = o as Component;
			if (g != null)
			{
				Kill(g, !g.isAsset);
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
			}
			else if (c is Transform) Log("Destroying the transform component is not allowed.");
			else if (c != null) { KillComponent(c, true); c.gameObject.components.Remove(c); }
			else o.destroyed = true;
		}

		static void Kill(GameObject g, bool messages)
		{
			foreach (var c in g.components.ToArray()) KillComponent(c, messages);
			foreach (var ch in g.transform.children.ToArray()) Kill(ch.gameObject, messages);
			g.destroyed = true;
		}

		static void KillComponent(Component c, bool messages)
		{
			if (messages)
			{
				Sleep(c);
				if (c.awoken) Send(c, "OnDestroy");
			}
			c.destroyed = true;
			var m = c as MonoBehaviour;
			if (m != null) StopAll(m);
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator routine)
		{
			var c = new Coroutine { owner = m };
			if (!m.gameObject.activeInHierarchy)
			{
				Log("Coroutine couldn't be started because the the game object '" + m.name + "' is inactive!");
				c.done = true;
				return c;
			}
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopAll(MonoBehaviour m) { foreach (var c in coroutines) if (c.owner == (object)m) c.done = true; }

		internal static IEnumerator InvokeLater(MonoBehaviour m, string method, float delay)
		{
			yield return new WaitForSeconds(delay);
			Send(m, method);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done || c.wait is WaitForEndOfFrame != endOfFrame) continue;
				if (c.owner.destroyed) c.done = true;
				else if (Ready(c)) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static bool Ready(Coroutine c)
		{
			var w = c.wait;
			if (w is WaitForEndOfFrame) return true;
			if (c.frame == frameCount) return false;
			if (w is WaitForSeconds) return time >= c.until - 1e-9;
			var www = w as WWW;
			if (www != null) return www.isDone;
			var op = w as AsyncOperation;
			if (op != null) return op.isDone;
			var co = w as Coroutine;
			return co == null || co.done;
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				var e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { LogException(ex); c.done = true; return; }
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				var inner = e.Current as IEnumerator;
				if (inner != null) { c.stack.Push(inner); continue; }
				c.wait = e.Current;
				c.frame = frameCount;
				var ws = c.wait as WaitForSeconds;
				if (ws != null) c.until = time + ws.seconds;
				return;
			}
		}

		// Scenes

		internal static void RequestLoad(string name, bool additive)
		{
			loads.Add(new KeyValuePair<string, bool>(name, additive));
			// When called outside Frame, the scene is built before this returns, whereas Unity
			// finishes a LoadLevel only at the end of the frame.
			if (!inFrame && !loading) ProcessLoads();
		}

		internal static AsyncOperation LoadAsync(string name)
		{
			var op = new AsyncOperation { level = name };
			asyncOps.Add(op);
			return op;
		}

		static void ProcessLoads()
		{
			loading = true;
			try
			{
				while (loads.Count > 0)
				{
					var l = loads[0];
					loads.RemoveAt(0);
					LoadNow(l.Key, l.Value);
				}
			}
			finally { loading = false; }
		}

		static void LoadNow(string name, bool additive)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Log("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (var g in objects.ToArray())
					if (!g.destroyed && g.transform.parent == null && !g.keep) DestroyNow(g);
				objects.RemoveAll(g => g.destroyed);
				Application.loadedLevelName = name;
				levelStart = time;
			}
			buildDepth++;
			try { build(); }
			catch (Exception ex) { LogException(ex); }
			finally { buildDepth--; }
			FlushPending();
		}
	}
}
