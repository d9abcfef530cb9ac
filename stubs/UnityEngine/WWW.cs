// Plain stand-in for the Unity engine API: WWW. Finishes in its constructor: file:// URLs read the file, http(s) URLs
// are answered in-process by GameServer.Handle (error when offline or when nothing answers).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW
	{
		string m_url, m_error;
		byte[] m_bytes;

		public WWW(string url)
		{
			m_url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = url.Substring(7);
				while (path.StartsWith("//")) path = path.Substring(1);
				if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
				else m_error = "Couldn't open file " + path;
			}
			else if (!Host.Online) m_error = "no connection";
			else
			{
				string body = GameServer.Handle(url);
				if (body == null) m_error = "404 Not Found";
				else m_bytes = Encoding.UTF8.GetBytes(body);
			}
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return true; } }
		public string error { get { return m_error; } }
		public byte[] bytes { get { return m_bytes ?? new byte[0]; } }
		public string text { get { return m_bytes == null ? "" : Encoding.UTF8.GetString(m_bytes); } }
		public Texture2D texture
		{
			get
			{
				string path = m_url.Split('?')[0];
				string name = Path.GetFileNameWithoutExtension(path);
				return Texture2D.FromPng(m_bytes, name);
			}
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}
}
