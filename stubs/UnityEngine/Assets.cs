// Plain stand-in for the Unity engine API: assets (Texture, Texture2D, Sprite, TextAsset, AudioClip, Material) and
// Resources.Load, which reads <app folder>/Resources/<path>.xml|.txt|.json as text and <path>.png as a size-only texture.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_width, m_height;
		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	// Only the size is kept (from the PNG header); there are no pixels.
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_width = width; m_height = height; }

		// A texture sized from a PNG's IHDR header, or null when the bytes are not a PNG.
		internal static Texture2D FromPng(byte[] bytes, string name)
		{
			if (bytes == null || bytes.Length < 24 || bytes[0] != 0x89 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G') return null;
			Texture2D t = new Texture2D(BigEndian(bytes, 16), BigEndian(bytes, 20));
			t.name = name;
			return t;
		}
		static int BigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
	}

	public sealed class Sprite : Object
	{
		Texture2D m_texture;
		Rect m_rect;
		Vector2 m_pivot;
		public Texture2D texture { get { return m_texture; } }
		public Rect rect { get { return m_rect; } }
		public Vector2 pivot { get { return m_pivot; } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite s = new Sprite();
			s.m_texture = texture; s.m_rect = rect; s.m_pivot = pivot;
			s.name = texture == null ? "" : texture.name;
			return s;
		}
	}

	public class TextAsset : Object
	{
		string m_text;
		public TextAsset(string text) { m_text = text; }
		public string text { get { return m_text; } }
	}

	public sealed class AudioClip : Object { }

	public class Material : Object { }

	public sealed class Resources
	{
		static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] TextExtensions = { ".xml", ".txt", ".json" };

		internal static void Clear() { s_cache.Clear(); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		/// <summary>
		/// Only .xml, .txt and .json text and .png images under the app's Resources folder are
		/// found here. An AudioClip or Material therefore always loads as null, unlike Unity. A
		/// missing asset gives null in both.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + "|" + path;
			Object cached;
			if (s_cache.TryGetValue(key, out cached)) return cached;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object result = null;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (string ext in TextExtensions)
				{
					if (File.Exists(file + ext)) { result = new TextAsset(File.ReadAllText(file + ext)); break; }
				}
			}
			if (result == null && File.Exists(file + ".png"))
			{
				Texture2D tex = Texture2D.FromPng(File.ReadAllBytes(file + ".png"), name);
				if (tex != null && type.IsAssignableFrom(typeof(Texture2D))) result = tex;
				else if (tex != null && type == typeof(Sprite)) result = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), 0.5f * Vector2.one);
			}
			if (result == null) return null;
			result.name = name;
			s_cache[key] = result;
			return result;
		}
	}
}
