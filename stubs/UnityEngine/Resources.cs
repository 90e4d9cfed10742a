// Stand-in for Unity's Resources (UnityEngine): registered assets, else files under Resources/ as TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static void Register(string path, Object asset) { assets[path] = asset; } // stand-in only
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			Object o;
			if (assets.TryGetValue(path, out o))
			{
				var g = o as GameObject;
				return type.IsInstanceOfType(o) ? o : g != null && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
			}
			var file = Find(path);
			// Files on disk load only as TextAsset, so asking for a texture or prefab by path
			// gives null here, whereas Unity loads any asset type kept in Resources.
			if (file == null || !type.IsAssignableFrom(typeof(TextAsset))) return null;
			return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
		}

		static string Find(string path)
		{
			var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
			var parts = path.Split('/');
			for (int i = 0; i < parts.Length && dir != null; i++)
			{
				if (!Directory.Exists(dir)) return null;
				var part = parts[i];
				dir = i < parts.Length - 1
					? Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase))
					: Directory.GetFiles(dir).FirstOrDefault(f => !f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), part, StringComparison.OrdinalIgnoreCase));
			}
			return dir;
		}
	}
}
