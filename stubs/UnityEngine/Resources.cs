// Stand-in for UnityEngine.Resources and its assets (Unity engine): Resources.Load over files and registered assets; Sprite, Texture2D, AudioClip, ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> files = new Dictionary<string, Object>();

		internal static string Norm(string path) => path.Replace('\\', '/').Trim('/');

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
		{
			path = Norm(path);
			if (Engine.assets.TryGetValue(path, out var asset)) return As(asset, type);
			string dir = Path.Combine(Engine.ResourcesRoot, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
				.OrderBy(f => f, StringComparer.Ordinal).Select(f => As(FromFile(f), type)).FirstOrDefault(a => a != null);
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			path = Norm(path);
			var found = new List<T>();
			string dir = Path.Combine(Engine.ResourcesRoot, path);
			if (Directory.Exists(dir))
				found.AddRange(Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(f => As(FromFile(f), typeof(T))).OfType<T>());
			found.AddRange(Engine.assets.Where(a => a.Key == path || a.Key.StartsWith(path + "/")).OrderBy(a => a.Key, StringComparer.Ordinal)
				.Select(a => As(a.Value, typeof(T))).OfType<T>());
			if (found.Count == 0 && Load(path, typeof(T)) is T one) found.Add(one);
			return found.ToArray();
		}

		// A registered prefab answers for its components too.
		static Object As(Object asset, Type type)
		{
			if (asset == null) return null;
			if (type.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			if (asset is Sprite s && type == typeof(Texture2D)) return s.texture;
			return null;
		}

		// Images load as Sprites (with their Texture2D), sounds as AudioClips; the same file gives the same asset.
		static Object FromFile(string file)
		{
			if (files.TryGetValue(file, out var a)) return a;
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".png": a = new Sprite(name, Texture2D.FromPng(file, name)); break;
				case ".wav": case ".mp3": case ".ogg": a = new AudioClip { name = name }; break;
				default: return null;
			}
			return files[file] = a;
		}

		internal static void Clear()
		{
			foreach (var a in files.Values) a.destroyed = true;
			files.Clear();
		}
	}

	public class Texture2D : Object
	{
		public int width { get; }
		public int height { get; }
		internal Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Width and height from the PNG's IHDR chunk (big-endian, at bytes 16..23).
		internal static Texture2D FromPng(string file, string name)
		{
			var b = new byte[24];
			using (var f = File.OpenRead(file)) f.Read(b, 0, 24);
			int Be(int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
			return new Texture2D(Be(16), Be(20)) { name = name };
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; }
		internal Sprite(string name, Texture2D texture) { this.name = name; this.texture = texture; }
	}

	public class AudioClip : Object { }

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Unity's CreateInstance also runs Awake and OnEnable; this stub only calls the
		/// constructor, non-public ones included.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
	}
}
