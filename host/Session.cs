using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

// One run of the game: the command reader of DESIGN.md §6. Execute returns the log lines raised since the
// last command and the screen when it changed.
public class Session
{
	const BindingFlags All = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	static bool registered;
	static Session current;
	static readonly Action<string> onLog = s => current.log.Add(s);
	readonly List<string> log = new List<string>();
	int sentShown;
	string shown;

	public bool Ended { get; private set; }
	/// <summary>--offline: the Photon cloud cannot be reached, every connect fails; every ad fetch fails.</summary>
	public bool Offline;

	public Session(string dataDir, int seed)
	{
		Engine.Reset();
		ResetStatics();
		PhotonNetwork.Reset();
		PhotonNetwork.InstantiationCache = Spawn;
		Directory.CreateDirectory(dataDir);
		Application.persistentDataPath = Path.GetFullPath(dataDir);
		Directory.SetCurrentDirectory(dataDir);
		PlayerPrefs.Reload();
		UnityEngine.Random.InitState(seed);
		if (!registered)
		{
			registered = true;
			Scenes.RegisterAll();
		}
		current = this;
		Engine.Logged -= onLog;
		Engine.Logged += onLog;
		Application.LoadLevel("intro");
	}

	// A new session is a new app start: the statics of the game and of the plug-in stand-ins go back to
	// their first values.
	static void ResetStatics()
	{
		foreach (var t in typeof(MenuManager).Assembly.GetTypes().Concat(typeof(EasyButton).Assembly.GetTypes()).Where(t => !t.ContainsGenericParameters))
		{
			foreach (var f in t.GetFields(All).Where(f => f.IsStatic && !f.IsLiteral && !f.IsInitOnly))
				f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer != null) t.TypeInitializer.Invoke(null, null);
		}
	}

	public string Screen()
	{
		var sb = new StringBuilder("--- " + Application.loadedLevelName + " ---\n");
		foreach (var c in GUI.Controls)
		{
			var text = (c.Text ?? "").Replace("\n", " ");
			string on = c.On ? " (on)" : c.Kind == "Toggle" ? " (off)" : "";
			if (c.Clickable) sb.Append("[" + c.Kind + (c.Enabled ? "" : "-disabled") + "] " + text + on + "\n");
			else if (text.Trim() != "") sb.Append(c.Kind + ": " + text + "\n");
		}
		foreach (var t in Object.FindObjectsOfType<GUIText>()) if (t.enabled && t.text != "") sb.Append("GUIText: " + t.text.Replace("\n", " ") + "\n");
		foreach (var t in Object.FindObjectsOfType<TextMesh>()) if (t.text != "") sb.Append("TextMesh: " + t.text.Replace("\n", " ") + "\n");
		foreach (var r in Object.FindObjectsOfType<SpriteRenderer>()) if (r.sprite != null) sb.Append("Sprite: " + r.sprite.name + "\n");
		var buttons = Object.FindObjectsOfType<EasyButton>().Where(b => b.enable).Select(b => b.name).ToArray();
		if (buttons.Length > 0) sb.Append("Buttons: " + string.Join(" ", buttons) + "\n");
		if (FPSPlayer.me != null) { var p = FPSPlayer.me.transform.position; sb.Append(string.Format(Inv, "Player at {0:F1} {1:F1}\n", p.x, p.z)); }
		return sb.ToString();
	}

	public string Execute(string line)
	{
		line = line.Trim();
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		string note = null;
		bool always = cmd == "screen";
		if (Offline) PhotonNetwork.FailNextConnect = Heyzap.HeyzapAds.Offline = true;
		try
		{
			note = Run(cmd, arg);
		}
		catch (Exception e)
		{
			note = cmd + ": " + e.GetType().Name + ": " + e.Message;
		}
		if (Engine.QuitRequested && !Ended) Quit();
		var sb = new StringBuilder();
		foreach (var l in log) sb.Append(l + "\n");
		log.Clear();
		if (note != null) sb.Append(note + "\n");
		var screen = Screen();
		if (always || screen != shown) sb.Append(screen);
		shown = screen;
		return sb.ToString();
	}

	string Run(string cmd, string arg)
	{
		var a = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (cmd)
		{
			case "": case "screen": return null;
			case "wait": Engine.Run(F(a[0])); return null;
			case "click": return Click(() => GUI.PostClick(arg), arg);
			case "tap": return Click(() => GUI.PostTap(F(a[0]) * UnityEngine.Screen.width / 40f, F(a[1]) * UnityEngine.Screen.height / 20f), arg);
			case "type": GUI.PostText(arg); return Frames(2);
			case "slide": GUI.PostSlider(F(a[0])); return Frames(2);
			case "key": Input.PressKey(arg); return Frames(3);
			case "press": { var b = Find(arg).GetComponent<EasyButton>(); bool on = b.enable; b.Press(); Frames(2); return on ? null : arg + " is disabled"; }
			case "release": Find(arg).GetComponent<EasyButton>().Release(); return Frames(2);
			case "move": Find("MoveJoystick").GetComponent<EasyJoystick>().JoystickAxis = new Vector2(F(a[0]), F(a[1])); return Frames(1);
			case "look": return Look(F(a[0]), F(a[1]));
			case "drag": return Drag(F(a[0]), F(a[1]), F(a[2]), F(a[3]));
			case "aim": return Aim(arg);
			case "goto": return Goto(arg);
			case "join": return PhotonNetwork.inRoom ? JoinRoom(arg) : CreateRoom(a);
			case "leave": PhotonNetwork.SimulateLeave(arg); return Frames(2);
			case "remote": return Remote(a);
			case "walk": return Walk(a[0], arg.Substring(a[0].Length).Trim());
			case "sent": return Sent(arg);
			case "pause":
				Engine.Broadcast("OnApplicationFocus", false);
				Engine.Broadcast("OnApplicationPause", true);
				return Frames(1);
			case "resume":
				Engine.Broadcast("OnApplicationPause", false);
				Engine.Broadcast("OnApplicationFocus", true);
				return Frames(1);
			case "notify": Prime31.EtceteraAndroid.DeliverDueNotifications(); return Frames(1);
			case "quit": Quit(); return null;
		}
		return "unknown command: " + cmd;
	}

	void Quit()
	{
		Engine.Broadcast("OnApplicationQuit");
		Ended = true;
	}

	static float F(string s)
	{
		return float.Parse(s, Inv);
	}

	static string Frames(int n)
	{
		for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame();
		return null;
	}

	// Posts the click again each frame until a control takes it (a blinking button may be missing
	// for a few frames), then lets the result show.
	static string Click(Action post, string what)
	{
		for (int i = 0; i < 30; i++)
		{
			post();
			Engine.Frame();
			if (GUI.LastClickHit) return Frames(2);
		}
		return "nothing to click: " + what;
	}

	// The mouse axes move for one frame, as a finger or mouse moving would.
	static string Look(float dx, float dy)
	{
		Input.SetAxis("Mouse X", dx);
		Input.SetAxis("Mouse Y", dy);
		Frames(1);
		Input.SetAxis("Mouse X", 0);
		Input.SetAxis("Mouse Y", 0);
		return null;
	}

	// Button 0 goes down at grid cell (x1, y1), moves to (x2, y2) over 10 frames and comes up there.
	static string Drag(float x1, float y1, float x2, float y2)
	{
		for (int i = 0; i <= 10; i++)
		{
			float t = i / 10f;
			Input.SetMouse(Mouse(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t), 0, true);
			Engine.Frame();
		}
		Input.SetMouse(Mouse(x2, y2), 0, false);
		return Frames(2);
	}

	// A grid cell as a mouse position (origin bottom left).
	static Vector3 Mouse(float x, float y)
	{
		return new Vector3(x * UnityEngine.Screen.width / 40f, UnityEngine.Screen.height * (1 - y / 20f), 0);
	}

	static GameObject Find(string name)
	{
		var go = GameObject.Find(name);
		if (go == null) throw new ArgumentException("no object " + name);
		return go;
	}

	static FPSPlayer Player()
	{
		if (FPSPlayer.me == null) throw new InvalidOperationException("no player");
		return FPSPlayer.me;
	}

	static Transform Target(string name)
	{
		if (name == "zombie head") return Target("zombie").Find("BodyPartHead");
		if (name != "zombie") return Find(name).transform;
		var p = Player().transform.position;
		var z = Object.FindObjectsOfType<NetworkZombie>().OrderBy(n => (n.transform.position - p).sqrMagnitude).FirstOrDefault();
		if (z == null) throw new ArgumentException("no zombie");
		return z.transform;
	}

	static Vector3 Centre(Transform t)
	{
		var c = t.GetComponentInChildren<Collider>();
		return c != null ? c.bounds.center : t.position;
	}

	string Aim(string name)
	{
		var look = Player().MouseLookComponent;
		var d = Centre(Target(name)) - look.cameraObj.position;
		look.playerObj.rotation = Quaternion.Euler(0, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
		look.cameraObj.rotation = Quaternion.LookRotation(d);
		look.CorrectLook();
		return Frames(1);
	}

	// Into a trigger (a repair area), else 1.5 m short of the object, at the player's height.
	string Goto(string name)
	{
		var p = Player().transform;
		var t = Target(name);
		var c = t.GetComponentInChildren<Collider>();
		var at = Centre(t);
		if (c == null || !c.isTrigger)
		{
			var away = p.position - at;
			away.y = 0;
			at += (away.sqrMagnitude > 0.01f ? away.normalized : Vector3.back) * 1.5f;
		}
		at.y = p.position.y;
		p.position = at;
		return Frames(2);
	}

	// In a room the remote player, once the callback is out, spawns its avatar at a spawn point as its own client would.
	static string JoinRoom(string name)
	{
		var p = PhotonNetwork.SimulateJoin(name);
		Frames(1);
		Spawn(p);
		return Frames(1);
	}

	// The avatar and walkie-talkie at a spawn point; the instantiation cache brings them this way too, for the players
	// already in a room this client comes into.
	static void Spawn(PhotonPlayer p)
	{
		var spawns = GameObject.Find("Player Spawn Points");
		if (spawns != null)
		{
			var s = spawns.transform.GetChild(p.ID % spawns.transform.childCount);
			PhotonNetwork.SimulateInstantiate(p, "FpsPUN", s.position, s.rotation);
			PhotonNetwork.SimulateInstantiate(p, "WalkieTalkie", Vector3.zero, Quaternion.identity);
		}
	}

	// join NAME [WAVE] outside a room: NAME creates a room named NAME in the current lobby, with the properties the
	// menu's first Create row sets and made visible as its ToggleRoom does; WAVE is the wave its game has reached.
	static string CreateRoom(string[] a)
	{
		var menu = MenuManager.me;
		bool survival = menu.gameMode == GameMode.Survival;
		var props = new ExitGames.Client.Photon.Hashtable { { "full", 0 }, { "level", survival ? 0 : menu.levelTextures.Length - 1 } };
		if (survival) props.Add("wave", a.Length > 1 ? int.Parse(a[1]) : 1);
		PhotonNetwork.SimulateCreateRoom(a[0], a[0], new RoomOptions { cleanupCacheOnLeave = false, customRoomProperties = props,
			maxPlayers = (byte)(survival ? 4 : 12), customRoomPropertiesForLobby = new[] { "level", "wave" } }, PhotonNetwork.lobby);
		return Frames(2);
	}

	// RPCs the game sends to a view's owner: from NAME they reach this client's own objects (its avatar, its zombies).
	static readonly string[] ToOwner = { "ReceiveDamageFromPlayerRPC", "Reaction", "TakeDamage" };

	// sent [RPC]: the RPCs this client sent to remote players since the last `sent` (only that RPC if named).
	string Sent(string method)
	{
		var l = PhotonNetwork.SentRPCs.Skip(sentShown).Where(r => method == "" || r.method == method).Select(r => "sent: " + r);
		sentShown = PhotonNetwork.SentRPCs.Count;
		return string.Join("\n", l.ToArray());
	}

	// remote NAME RPC ARGS: the RPC goes to NAME's avatar when it has that method (a ToOwner one to this client's
	// object that has it), else to NetworkManager. Arguments as Arg reads them.
	string Remote(string[] a)
	{
		var from = PhotonNetwork.playerList.FirstOrDefault(p => p.name == a[0]);
		if (from == null) return "no player " + a[0];
		int owner = ToOwner.Contains(a[1]) ? PhotonNetwork.player.ID : from.ID;
		var view = Object.FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.ownerId == owner
			&& v.GetComponents<MonoBehaviour>().Any(m => m.GetType().GetMethod(a[1], All & ~BindingFlags.DeclaredOnly) != null))
			?? NetworkManager.me.GetComponent<PhotonView>();
		PhotonNetwork.SimulateRPC(from, view, a[1], a.Skip(2).Select(Arg).ToArray());
		return Frames(2);
	}

	// {k=v,...} a Hashtable with int keys, True/False a bool, a;b;c a float[], x,y,z a Vector3, then int, float or string.
	static object Arg(string s)
	{
		int i;
		float f;
		if (s.StartsWith("{") && s.EndsWith("}"))
		{
			var h = new ExitGames.Client.Photon.Hashtable();
			foreach (var kv in s.Substring(1, s.Length - 2).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				h[int.Parse(kv.Substring(0, kv.IndexOf('=')), Inv)] = Arg(kv.Substring(kv.IndexOf('=') + 1));
			return h;
		}
		if (s == "True" || s == "False") return s == "True";
		if (s.Contains(';')) return s.Split(';').Select(F).ToArray();
		var v3 = s.Split(',');
		if (v3.Length == 3) return new Vector3(F(v3[0]), F(v3[1]), F(v3[2]));
		if (int.TryParse(s, NumberStyles.Integer, Inv, out i)) return i;
		if (float.TryParse(s, NumberStyles.Float, Inv, out f)) return f;
		return s;
	}

	// walk NAME TARGET: NAME's client sends its avatar at TARGET (an object's position or x,y,z) in the serialize
	// stream NetworkSWAT reads; the frames run until the avatar stands there.
	static string Walk(string name, string target)
	{
		var from = PhotonNetwork.playerList.FirstOrDefault(p => p.name == name);
		var swat = Object.FindObjectsOfType<NetworkSWAT>().FirstOrDefault(n => from != null && n.photonView.ownerId == from.ID);
		if (swat == null) return "no avatar of " + name;
		var v = Arg(target);
		var at = v is Vector3 ? (Vector3)v : Target(target).position;
		PhotonNetwork.SimulateSerialize(from, swat.photonView, at, Quaternion.identity, 0f, 0, 0f, 0f, false, false, false, 1, swat.health, false);
		Frames(1);
		for (int i = 0; i < 60 && (swat.transform.position - at).sqrMagnitude > 0.01f; i++) Frames(1);
		return Frames(2);
	}
}
