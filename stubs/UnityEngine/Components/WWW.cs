// Stand-in for UnityEngine's WWW (AssetBundle, Caching) and Gizmos: file:// URLs are read from disk, any other URL fails at once (no network); gizmos draw nothing.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : System.IDisposable
	{
		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string text { get { return bytes != null ? Encoding.UTF8.GetString(bytes) : ""; } }
		public AudioClip audioClip { get { return GetAudioClip(true); } }
		public AssetBundle assetBundle { get { return null; } }
		public Texture2D texture
		{
			// A fresh 1x1 texture is returned without decoding the downloaded bytes.
			get { Texture2D t = new Texture2D(); t.name = Path.GetFileNameWithoutExtension(url); return t; }
		}

		public WWW(string url)
		{
			this.url = url;
			bytes = new byte[0];
			if (!url.StartsWith("file:", System.StringComparison.OrdinalIgnoreCase)) { error = "network not available (stand-in)"; return; }
			string path = url.Substring(5).TrimStart('/');
			if (!(path.Length > 1 && path[1] == ':')) path = "/" + path;
			path = System.Uri.UnescapeDataString(path);
			try { bytes = File.ReadAllBytes(path); }
			catch (System.Exception) { error = "Couldn't open file " + path; }
		}

		public AudioClip GetAudioClip(bool threeD)
		{
			AudioClip c = new AudioClip();
			c.name = Path.GetFileNameWithoutExtension(url);
			return c;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public void Dispose() { }
	}

	public class AssetBundle : Object { }

	public static class Caching
	{
		public static bool IsVersionCached(string url, int version) { return false; }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
